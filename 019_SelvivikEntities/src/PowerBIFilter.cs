/*
 * Bindable model classes describe a report filter and turn it into a filter request string.
 * PowerBIFilter carries a filterType, a Target and type-specific data. FilterData and
 * FilterData_New read filterType and cast this to the matching subclass (BasicFilter,
 * AdvancedFilter, TopNFilter, RelativeDateFilter or RelativeTimeFilter) to build the text. Clone
 * uses the same filterType to choose the type that an XML round trip is read back as. Target
 * derives its Type from Column and Hierarchy and fills SelectedTable from Table and Column,
 * because the builders read the column name from SelectedTable. OrderBy, conditions and
 * FilterDisplaySettings hold the remaining parts, their setters raise change notifications, and
 * each Dispose here has an empty body.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    /// <summary>
    /// Supplies the table and measure that the TOPN branch of both builders writes under orderBy. A
    /// TopNFilter must have a non-null instance, or the builders throw NullReferenceException.
    /// </summary>
    public class OrderBy : ViewModelBase, System.IDisposable
    {
        private string _table;

        public string Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged(() => Table);
            }
        }

        private string _measure;

        public string Measure
        {
            get { return _measure; }
            set
            {
                _measure = value;
                OnPropertyChanged(() => Measure);
            }
        }

        public void Dispose()
        {
        }

    }

    /// <summary>
    /// conditions class for the advanced filter
    /// </summary>
    public class conditions : ViewModelBase, System.IDisposable
    {
		/// <summary>
		/// One operator/value pair of an advanced filter. Both members are plain bindable fields
		/// with no validation.
		/// </summary>
		private AdvancedFilterConditionOperators _operator;

        /// <summary>
        /// Get or sets the operator
        /// </summary>
        public AdvancedFilterConditionOperators Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
                OnPropertyChanged(() => Operator);
            }
        }

		private string _value;

        /// <summary>
        /// Get or sets for the filter value
        /// </summary>
        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged(() => this.value);
            }
        }

        /// <summary>
        /// Produces a detached copy by serializing this condition to XML with XmlHelper and reading
        /// it back as a new conditions object. Only members that the XML round trip writes and
        /// reads are carried over.
        /// </summary>
        public object Clone()
        {
            conditions objCopy = new conditions();

            // First we need to serialize the source object to an xml string
            string serializedObject = XmlHelper.Serialize(this);

            // Now I am deserializing to a different object
            conditions cloneCopy = XmlHelper.Deserialize<conditions>(serializedObject);

            return cloneCopy;
        }

        public void Dispose()
        {
        }

	}

    /// <summary>
    /// Target class for the filter. Has details about the filter target
    /// </summary>
    public class Target : ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// The target names a table plus at most one of column, measure or hierarchy. Type decides
        /// which of these the builders emit.
        /// </summary>
        private string _table;

        /// <summary>
        /// Get or sets for the target table
        /// </summary>
        public string Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged(() => Table);
            }
        }

        private string _Column;

        /// <summary>
        /// Get or sets for the target column
        /// </summary>
        public string Column
        {
            get { return _Column; }
            set
            {
                _Column = value;
                OnPropertyChanged(() => Column);
            }
        }

        private DataSetTables _SelectedTable;

        /// <summary>
        /// It is the SelvivikViewModelBase instance of SelectedTable
        /// </summary>
        public DataSetTables SelectedTable
        {
            // The table object is created on first read, so this getter never returns null.
            get
            {
                if (_SelectedTable == null)
                {
                    _SelectedTable = new DataSetTables();
                }
                // The table object is synced from Table and Column only while its ID is the string
                // "0" and Table is set. For example, with Table "Sales" and Column "Region", Name
                // becomes "Sales" and SelectedColumn.ExplicitName becomes "Region". These writes
                // raise no notification on Target. Column is copied only when it is non-empty.
                if (_SelectedTable.ID == "0" && !string.IsNullOrEmpty(Table))
                {
                    _SelectedTable.Name = Table;
                    if (!string.IsNullOrEmpty(Column))
                    {
                        _SelectedTable.SelectedColumn.ExplicitName = Column;
                    }
                }
                return _SelectedTable;
            }
            set
            {
                // A table assigned here with any ID other than "0" is returned untouched, so later
                // changes to Table or Column no longer reach it.
                _SelectedTable = value;
                OnPropertyChanged(() => SelectedTable);
            }
        }

        private string _measure;

        /// <summary>
        /// Get or sets for the target measure
        /// </summary>
        public string Measure
        {
            get { return _measure; }
            set
            {
                _measure = value;
                OnPropertyChanged(() => Measure);
            }
        }

        private string _hierarchy;

        /// <summary>
        /// Get or sets for the target hierarchy
        /// </summary>
        public string Hierarchy
        {
            get { return _hierarchy; }
            set
            {
                _hierarchy = value;
                OnPropertyChanged(() => Hierarchy);
            }
        }

        private string _hierarchyLevel;

        /// <summary>
        /// Get or sets for the target hierarchlevel
        /// </summary>
        public string HierarchyLevel
        {
            get { return _hierarchyLevel; }
            set
            {
                _hierarchyLevel = value;
                OnPropertyChanged(() => HierarchyLevel);
            }
        }

        private TargetType _Type;

        /// <summary>
        /// Get or sets for the target type
        /// </summary>
        public TargetType Type
        {
            // Column wins over Hierarchy, and the stored value is used only when both are empty.
            // For example, if Type is set to Measure while Column is "Region", reading it gives
            // Column. Setting Measure sticks only while Column and Hierarchy are empty. The
            // derived value is written back to the field without a notification.
            get
            {
                if (!string.IsNullOrEmpty(Column))
                {
                    _Type = TargetType.Column;
                }
                else if (!string.IsNullOrEmpty(Hierarchy))
                {
                    _Type = TargetType.Hierarchy;
                }
                return _Type;
            }
            set
            {
                _Type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Filter display settings
    /// </summary>
    public class FilterDisplaySettings : ViewModelBase, System.IDisposable
    {

		/// <summary>
		/// The lock and hide flags are kept as text, not bool, so whatever string is assigned is
		/// stored unchanged.
		/// </summary>
		private string _isLockedInViewMode;

        /// <summary>
        /// Get or sets for whether is locked in view mode or not
        /// </summary>
        public string IsLockedInViewMode
        {
            get
            {
                return _isLockedInViewMode;
            }
            set
            {
                _isLockedInViewMode = value;
                OnPropertyChanged(() => IsLockedInViewMode);
            }
        }

		private string _isHiddenInViewMode;

        /// <summary>
        /// Get or sets for whether is hidden in view mode or not
        /// </summary>
        public string IsHiddenInViewMode
        {
            get
            {
                return _isHiddenInViewMode;
            }
            set
            {
                _isHiddenInViewMode = value;
                OnPropertyChanged(() => IsHiddenInViewMode);
            }
        }

        private string _displayName;

        /// <summary>
        /// Get or sets for the display name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public void Dispose()
        {
        }
    }

	/// <summary>
    /// Used to filter
    /// </summary>
    [XmlRoot("PowerBIFilter"), System.Serializable]
    public class PowerBIFilter : ViewModelBase, IPBIFilterValue
    {
        /// <summary>
        /// Creates a deep copy of the filter as its concrete filter type
        /// </summary>
        /// <returns>The copied filter</returns>
        public object Clone()
        {
            // This fresh filter is returned only when filterType matches none of the five cases
            // below, so in that case the caller gets an empty filter, not a copy.
            object objCopy = new PowerBIFilter();   // Create the new object

            // First we need to serialize the source object to an xml string
            string serializedObject = XmlHelper.Serialize(this);

            // Now I am deserializing to a different object
            switch (filterType)
            {
                // The serialized XML is read back as the concrete class named by filterType, so
                // the copy comes back as, say, a TopNFilter even though it is typed as object. The
                // XML must therefore be readable as that class.
                case PowerBIFilterType.BASIC:
                    BasicFilter basicCopy = XmlHelper.Deserialize<BasicFilter>(serializedObject);
                    return basicCopy;

                case PowerBIFilterType.ADVANCED:
                    AdvancedFilter advancedCopy = XmlHelper.Deserialize<AdvancedFilter>(serializedObject);
                    return advancedCopy;

                case PowerBIFilterType.TOPN:
                    TopNFilter topNCopy = XmlHelper.Deserialize<TopNFilter>(serializedObject);
                    return topNCopy;

                case PowerBIFilterType.RELATIVETIME:
                    RelativeTimeFilter relativeTimeCopy = XmlHelper.Deserialize<RelativeTimeFilter>(serializedObject);
                    return relativeTimeCopy;

                case PowerBIFilterType.RELATIVEDATE:
                    RelativeDateFilter relativeDateCopy = XmlHelper.Deserialize<RelativeDateFilter>(serializedObject);
                    return relativeDateCopy;
            }

            return objCopy;
        }

        /// <summary>
        /// Using this method the concrete value will bind to the filter. It will return the api request.
        /// </summary>
        /// <returns>It will retuen API request for the filter.</returns>
        public string FilterData()
        {
            // Builds a JSON request by string concatenation. Each case writes the schema URL, then
            // a target object, then its own fields. filterType must match the object's real
            // subclass, or the cast in that case throws InvalidCastException. Target must be
            // non-null, or the first target line throws NullReferenceException. A filterType
            // outside the five cases yields an empty string.
            string filterData = string.Empty;

            switch (filterType)
            {
                #region BASIC
                case PowerBIFilterType.BASIC:
                    filterData = "{\"$schema\": \"http://powerbi.com/product/schema#basic\",";

                    filterData += " \"target\": {";
                    filterData += " \"table\": \"" + this.Target.SelectedTable.Name + "\",";
                    // The column name comes from SelectedTable.SelectedColumn.ExplicitName, not
                    // from Target.Column. It matches Column only while the SelectedTable getter is
                    // still copying from it.
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += " \"column\": \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += " \"measure\": \"" + this.Target.Measure + "\"";
                            break;
                        // Only the basic branch adds hierarchyLevel next to the hierarchy. The
                        // advanced and TOPN branches write the hierarchy alone.
                        case TargetType.Hierarchy:
                            filterData += " \"hierarchy\": \"" + this.Target.Hierarchy + "\",";
                            filterData += " \"hierarchyLevel\": \"" + this.Target.HierarchyLevel + "\"";
                            break;
                    }

                    filterData += "},";
                    // Operator is written through its ToString, and values comes from
                    // valuesString, which already has its square brackets. Example result:
                    // {"$schema": ..., "target": { "table": "Product", "column": "Category"},
                    // "operator": "In", "values": ["Bikes","Caps"]}.
                    filterData += " \"operator\": \"" + ((BasicFilter)this).Operator + "\",";
                    filterData += " \"values\": " + ((BasicFilter)this).valuesString + "}";
                    break;

                #endregion

                #region ADVANCED
                case PowerBIFilterType.ADVANCED:
                    filterData = "{\"$schema\": \"http://powerbi.com/product/schema#advanced\",";

                    filterData += " \"target\": {";
                    filterData += " \"table\": \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += " \"column\": \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += " \"measure\": \"" + this.Target.Measure + "\"";
                            break;
                        case TargetType.Hierarchy:
                            filterData += " \"hierarchy\": \"" + this.Target.Hierarchy + "\"";
                            break;
                    }

                    filterData += "},";
                    // The square brackets are added here, so conditionString only has to supply
                    // the items that go between them.
                    filterData += " \"logicalOperator\": \"" + ((AdvancedFilter)this).LogicalOperator + "\",";
                    filterData += " \"conditions\":[" + ((AdvancedFilter)this).conditionString + "]}";
                    break;
                #endregion

                #region TOPN
                case PowerBIFilterType.TOPN:
                    filterData = "{\"$schema\": \"http://powerbi.com/product/schema#topN\",";

                    filterData += " \"target\": {";
                    filterData += " \"table\": \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += "\"column\": \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += " \"measure\": \"" + this.Target.Measure + "\"";
                            break;
                        case TargetType.Hierarchy:
                            filterData += " \"hierarchy\": \"" + this.Target.Hierarchy + "\"";
                            break;
                    }

                    filterData += "},";
                    // itemCount is written without quotes, as a number. The orderBy object takes
                    // its table and measure from Orderby and closes the request with "filterType":
                    // 5.
                    filterData += " \"operator\": \"" + ((TopNFilter)this).Operator + "\",";
                    filterData += " \"itemCount\": " + ((TopNFilter)this).ItemCount + ",";
                    filterData += "\"orderBy\": {";
                    filterData += " \"table\": \"" + ((TopNFilter)this).Orderby.Table + "\",";
                    filterData += " \"measure\": \"" + ((TopNFilter)this).Orderby.Measure + "\",\"filterType\": 5}";
                    break;
                #endregion

                #region RELATIVEDATE
                case PowerBIFilterType.RELATIVEDATE:
                    filterData = "{\"$schema\": \"http://powerbi.com/product/schema#relativeDate\",";

                    filterData += " \"target\": {";
                    filterData += " \"table\": \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        // Only a column target adds a key here, so for any other Type the target
                        // object holds just the table entry.
                        case TargetType.Column:
                            filterData += "\"column\": \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                    }
                    filterData += "},";

                    // The operator and time unit are written as the enums' integer values, not
                    // their names. includeToday is lowercased because bool.ToString gives
                    // "True"/"False" while JSON expects true/false. The request ends with
                    // "filterType":4.
                    filterData += " \"operator\": " + (int)((RelativeDateFilter)this).Operator + ",";
                    filterData += " \"timeUnitType\": " + (int)((RelativeDateFilter)this).TimeUnitType + ",";
                    filterData += " \"timeUnitsCount\": " + ((RelativeDateFilter)this).TimeUnitsCount + ",";
                    filterData += " \"includeToday\": " + ((RelativeDateFilter)this).IncludeToday.ToString().ToLower() + ",\"filterType\":4}";
                    break;
                #endregion

                #region RELATIVETIME
                case PowerBIFilterType.RELATIVETIME:
                    filterData = "{\"$schema\": \"http://powerbi.com/product/schema#relativeTime\",";

                    filterData += " \"target\": {";
                    filterData += " \"table\": \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += "\"column\": \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                    }
                    filterData += "},";

                    // This is the same shape as the relative-date branch minus includeToday, and
                    // it ends with "filterType":7.
                    filterData += " \"operator\": " + (int)((RelativeTimeFilter)this).Operator + ",";
                    filterData += " \"timeUnitType\": " + (int)((RelativeTimeFilter)this).TimeUnitType + ",";
                    filterData += " \"timeUnitsCount\": " + ((RelativeTimeFilter)this).TimeUnitsCount + ",\"filterType\":7}";
                    break;
                    #endregion
            }
            return filterData;
        }
        /// <summary>
        /// Using this method the concrete value will bind to the filter. It will return the api request.
        /// </summary>
        /// <example> "{$schema: \"http://powerbi.com/product/schema#basic\",", " filters: [{$schema: \"http://powerbi.com/product/schema#basic\", target: { table: \"Product\", column: \"Category\"}, operator: \"In\", values: [\"Bikes\",\"Caps\"]}]"; </example>
        /// <returns>It will retuen API request for the filter.</returns>
        public string FilterData_New()
        {
            // Builds the same requests as FilterData with the same preconditions. The difference
            // is that keys are written bare (target: instead of "target":), as in a JavaScript
            // object literal. In the TOPN, relative-date and relative-time branches, the appended
            // "filterType" key is the only quoted key.
            string filterData = string.Empty;
            switch (filterType)
            {
                #region BASIC
                case PowerBIFilterType.BASIC:

                    filterData = "{$schema: \"http://powerbi.com/product/schema#basic\",";

                    filterData += " target: {";
                    filterData += " table: \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += " column: \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += " measure: \"" + this.Target.Measure + "\"";
                            break;
                        // Unlike the FilterData basic branch, this one writes no hierarchyLevel
                        // for a hierarchy target.
                        case TargetType.Hierarchy:
                            filterData += " hierarchy: \"" + this.Target.Hierarchy + "\"";
                            break;
                    }

                    filterData += "},";
                    filterData += " operator: \"" + ((BasicFilter)this).Operator + "\",";
                    filterData += " values: " + ((BasicFilter)this).valuesString + "}";

                    break;
                #endregion

                #region ADVANCED
                case PowerBIFilterType.ADVANCED:

                    filterData = "{$schema: \"http://powerbi.com/product/schema#advanced\",";

                    filterData += " target: {";
                    filterData += " table: \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += " column: \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += " measure: \"" + this.Target.Measure + "\"";
                            break;
                        case TargetType.Hierarchy:
                            filterData += " hierarchy: \"" + this.Target.Hierarchy + "\"";
                            break;
                    }

                    filterData += "},";
                    filterData += " logicalOperator: \"" + ((AdvancedFilter)this).LogicalOperator + "\",";
                    filterData += " conditions:[" + ((AdvancedFilter)this).conditionString + "]}";

                    break;
                #endregion

                #region TOPN
                case PowerBIFilterType.TOPN:

                    filterData = "{$schema: \"http://powerbi.com/product/schema#topN\",";

                    filterData += " target: {";
                    filterData += " table: \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += "column: \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                        case TargetType.Measure:
                            filterData += "measure: \"" + this.Target.Measure + "\"";
                            break;
                        case TargetType.Hierarchy:
                            filterData += "hierarchy: \"" + this.Target.Hierarchy + "\"";
                            break;
                    }

                    filterData += "},";
                    filterData += " operator: \"" + ((TopNFilter)this).Operator + "\",";
                    // itemCount stays unquoted, and in this branch the Column, Measure and
                    // Hierarchy keys are written with no leading space.
                    filterData += " itemCount: " + ((TopNFilter)this).ItemCount + ",";
                    filterData += "orderBy: {";
                    filterData += " table: \"" + ((TopNFilter)this).Orderby.Table + "\",";
                    filterData += " measure: \"" + ((TopNFilter)this).Orderby.Measure + "\",\"filterType\": 5}";

                    break;
                #endregion

                #region RELATIVEDATE
                case PowerBIFilterType.RELATIVEDATE:

                    filterData = "{$schema: \"http://powerbi.com/product/schema#relativeDate\",";

                    filterData += " target: {";
                    filterData += " table: \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += "column: \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                    }
                    filterData += "},";

                    // The operator and time unit are written as integer enum values. includeToday
                    // is lowercased to true/false for the same reason as in FilterData.
                    filterData += " operator: " + (int)((RelativeDateFilter)this).Operator + ",";
                    filterData += " timeUnitType: " + (int)((RelativeDateFilter)this).TimeUnitType + ",";
                    filterData += " timeUnitsCount: " + ((RelativeDateFilter)this).TimeUnitsCount + ",";
                    filterData += " includeToday: " + ((RelativeDateFilter)this).IncludeToday.ToString().ToLower() + ",\"filterType\":4}";

                    break;
                #endregion

                #region RELATIVETIME
                case PowerBIFilterType.RELATIVETIME:

                    filterData = "{$schema: \"http://powerbi.com/product/schema#relativeTime\",";

                    filterData += " target: {";
                    filterData += " table: \"" + this.Target.SelectedTable.Name + "\",";
                    switch (this.Target.Type)
                    {
                        case TargetType.Column:
                            filterData += "column: \"" + this.Target.SelectedTable.SelectedColumn.ExplicitName + "\"";
                            break;
                    }
                    filterData += "},";

                    // The operator and time unit are written as integer enum values, with no
                    // includeToday. The quoted "filterType":7 closes the request.
                    filterData += " operator: " + (int)((RelativeTimeFilter)this).Operator + ",";
                    filterData += " timeUnitType: " + (int)((RelativeTimeFilter)this).TimeUnitType + ",";
                    filterData += " timeUnitsCount: " + ((RelativeTimeFilter)this).TimeUnitsCount + ",\"filterType\":7}";

                    break;
                    #endregion
            }
            // The result is empty when filterType matches none of the five cases.
            return filterData;
        }

		private PowerBIFilterType __filterType;

        /// <summary>
        /// Get or sets for the PowerBIFilterType
        /// </summary>
        public PowerBIFilterType filterType
        {
            // This value drives Clone and both builders, and it must name the object's actual
            // subclass for their casts and deserialization to succeed.
            get { return __filterType; }
            set
            {
                __filterType = value;
                OnPropertyChanged(() => filterType);
            }
        }

        private Target _target;

        /// <summary>
        /// Get or sets for the filter Target
        /// </summary>
        public Target Target
        {
            // Unlike SelectedTable on Target, this is not created on demand, so it stays null
            // until assigned, and the builders dereference it.
            get { return _target; }
            set
            {
                _target = value;
                OnPropertyChanged(() => Target);
            }
        }

        private bool _isExcluded;

        /// <summary>
        /// Get or sets to determine whether is not applied for the concrete filter
        /// </summary>
        public bool IsExcluded
        {
            get { return _isExcluded; }
            set
            {
                _isExcluded = value;
                OnPropertyChanged(() => IsExcluded);
            }
        }

        private bool _selected;

        /// <summary>
        /// Get or sets for is selected or not
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged(() => Selected);
            }
        }

		private bool _isReadOnly;

        /// <summary>
        /// Get or sets for is readonly or not
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                OnPropertyChanged(() => IsReadOnly);
            }
        }

		private string _Schema;

        /// <summary>
        /// Get or sets for the schema
        /// </summary>
        public string Schema
        {
            get
            {
                return _Schema;
            }
            set
            {
                _Schema = value;
                OnPropertyChanged(() => Schema);
            }
        }

        private string _FilterLevel;

        /// <summary>
        /// Get or Sets for the FilterLevel
        /// </summary>
        public string FilterLevel
        {
            get
            {
                return _FilterLevel;
            }
            set
            {
                _FilterLevel = value;
                OnPropertyChanged(() => FilterLevel);
            }
        }

		private FilterDisplaySettings _Displaysettings;

        /// <summary>
        /// Get or Sets for the FilterDisplaySettings
        /// </summary>
        public FilterDisplaySettings Displaysettings
        {
            get
            {
                return _Displaysettings;
            }
            set
            {
                _Displaysettings = value;
                OnPropertyChanged(() => Displaysettings);
            }
        }

        private RunStatus _status;

        /// <summary>
        /// Get or sets for the RunStatus
        /// </summary>
        public RunStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Starts as an empty string, so a filter that has never been run shows no message rather
        /// than null.
        /// </summary>
        private string _statusMessage = string.Empty;

        /// <summary>
        /// Get or sets for the Status Message
        /// </summary>
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        #region Properties
		private ObservableCollection<string> _values;

        /// <summary>
        /// Get or sets for the values
        /// </summary>
        public ObservableCollection<string> values
        {
            // The collection is created on first read, so assigning null simply leads to a new
            // empty collection on the next read.
            get
            {
                if (_values == null)
                {
                    _values = new ObservableCollection<string>();
                }
                return _values;
            }
            set
            {
                _values = value;
                OnPropertyChanged(() => values);
            }
        }

		string _valuesString;

        /// <summary>
        /// Get or sets for the values string for API request
        /// </summary>
        public string valuesString
        {
            // The text is rebuilt from values on every read, and because it has no setter or
            // notification of its own, a binding sees changes only when it reads again. For
            // example, values "Bikes" and "10", if IsNumber accepts "10", give ["Bikes",10], and
            // an empty list gives [].
            get
            {
                _valuesString = string.Empty;
                foreach (string value in values)
                {
                    // A value that IsNumber accepts is written bare. Any other value is quoted,
                    // with backslashes doubled before quotes are escaped so that the backslashes
                    // added for quotes are not doubled again: a"b\c becomes "a\"b\\c".
                    if (value.IsNumber())
                    {
                        _valuesString = _valuesString + value + ",";
                    }
                    else
                    {
                        // Quotes and backslashes inside a value are escaped.
                        _valuesString = _valuesString + "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
                    }
                }

                // Removes the comma left after the last item before wrapping the list in brackets.
                _valuesString = "[" + _valuesString.TrimEnd(',') + "]";

                return _valuesString;
            }
        }

        #endregion

        private void FilterValues_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // during addition or deletion

            var newItems = e.NewItems;
            var action = e.Action;

        }

        public void Dispose()
        {
        }
    }
}
