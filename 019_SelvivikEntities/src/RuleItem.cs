/*
 * Holds one rule definition as a bindable TestPlan item, plus a column descriptor type and
 * observable collections for rules and columns. Every setter stores its value and raises a change
 * notification. Most string getters turn a null field into empty text on read, so callers get ""
 * rather than null. Rule_DataModel falls back to the first entry of Rule_Data_Models when unset,
 * and Rule_Columns_JSON serializes Rule_Columns again on each read. Clone copies a rule by writing
 * it to XML with XmlHelper, reading that back and stamping TaskName on the copy.
 */
using Selvivik.Common.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Selvivik.Common.Logging;

namespace Selvivik.Entities
{
    [Serializable]
    public class RuleItem : TestPlan
    {
        #region Properties

        /// <summary>
        /// Severity, type, BI tool and object type are kept as enum member names in strings, so a
        /// new rule starts with text such as "Minor" for severity and "StyleCheck" for type.
        /// </summary>
        private string _rule_severity = RuleSeverity.Minor.ToString();

        public string Rule_severity
        {
            get { return _rule_severity; }
            set { _rule_severity = value; OnPropertyChanged(() => Rule_severity); }
        }

        /// <summary>
        /// Unlike the string-held enums around it, the failure type is stored as the enum itself
        /// and starts at that enum's zero value.
        /// </summary>
        private RuleFailureType _rule_failureType;

        public RuleFailureType Rule_FailureType
        {
            get { return _rule_failureType; }
            set { _rule_failureType = value; OnPropertyChanged(() => Rule_FailureType); }
        }

        private string _rule_type = RuleType.StyleCheck.ToString();

        public string Rule_type
        {
            get { return _rule_type; }
            set { _rule_type = value; OnPropertyChanged(() => Rule_type); }
        }

        private string _rule_bitool = BISoftware.OBIEE.ToString();

        public string Rule_bitool
        {
            get { return _rule_bitool; }
            set { _rule_bitool = value; OnPropertyChanged(() => Rule_bitool); }
        }

        private string _rule_obj_type = BIModelType.TableauWorkbook.ToString();
        public string Rule_OBJ_TYPE
        {
            get { return _rule_obj_type; }
            set { _rule_obj_type = value; OnPropertyChanged(() => Rule_OBJ_TYPE); }
        }

        /// <summary>
        /// Null means no date has been set; nothing here assigns a default.
        /// </summary>
        private DateTime? _rule_modifiedDate;
        public DateTime? Rule_ModifiedDate
        {
            get { return _rule_modifiedDate; }
            set { _rule_modifiedDate = value; OnPropertyChanged(() => Rule_ModifiedDate); }
        }

        private DateTime? _Rule_createdDate;
        public DateTime? Rule_CreatedDate
        {
            get { return _Rule_createdDate; }
            set { _Rule_createdDate = value; OnPropertyChanged(() => Rule_CreatedDate); }
        }

        private string _owner_Created;
        public string Owner_Created
        {
            // Null and empty are folded into string.Empty on read without raising a change
            // notification; the other string getters in this file that share this pattern behave
            // the same way.
            get { if (string.IsNullOrEmpty(_owner_Created)) { _owner_Created = string.Empty; } return _owner_Created; }
            set { _owner_Created = value; OnPropertyChanged(() => Owner_Created); }
        }

        private string _owner_updated;
        public string Owner_updated
        {
            get { if (string.IsNullOrEmpty(_owner_updated)) { _owner_updated = string.Empty; } return _owner_updated; }
            set { _owner_updated = value; OnPropertyChanged(() => Owner_updated); }
        }

        private bool _rule_is_active;

        public bool Rule_Is_Active
        {
            get { return _rule_is_active; }
            set { _rule_is_active = value; OnPropertyChanged(() => Rule_Is_Active); }
        }

        private int _metadata_obj_id;
        public int Metadata_OBJ_ID
        {
            get { return _metadata_obj_id; }
            set { _metadata_obj_id = value; OnPropertyChanged(() => Metadata_OBJ_ID); }
        }
        #region CUSTOM RULES

        private bool _rule_is_custom;
        public bool Rule_Is_Custom
        {
            get { return _rule_is_custom; }
            set { _rule_is_custom = value; OnPropertyChanged(() => Rule_Is_Custom); }
        }

        private string _rule_Compliant;

        public string Rule_Compliant
        {
            get { if (string.IsNullOrEmpty(_rule_Compliant)) { _rule_Compliant = string.Empty; } return _rule_Compliant; }
            set { _rule_Compliant = value; OnPropertyChanged(() => Rule_Compliant); }
        }



        private string _rule_NonCompliant;

        public string Rule_NonCompliant
        {
            get { if (string.IsNullOrEmpty(_rule_NonCompliant)) { _rule_NonCompliant = string.Empty; } return _rule_NonCompliant; }
            set { _rule_NonCompliant = value; OnPropertyChanged(() => Rule_NonCompliant); }
        }


        private string _rule_Query;
        public string Rule_Query
        {
            get { if (string.IsNullOrEmpty(_rule_Query)) { _rule_Query = string.Empty; } return _rule_Query; }
            set { _rule_Query = value; OnPropertyChanged(() => Rule_Query); }
        }

        /// <summary>
        /// Starts as an empty DataTable rather than null; XmlIgnore makes XmlSerializer leave it
        /// out of the XML form.
        /// </summary>
        private DataTable _Rule_QueryData = new DataTable();
        [XmlIgnore]
        public DataTable Rule_QueryData
        {
            get { return _Rule_QueryData; }
            set { _Rule_QueryData = value; OnPropertyChanged(() => Rule_QueryData); }
        }
        private string _rule_Condition;
        public string Rule_Condition
        {
            get { if (string.IsNullOrEmpty(_rule_Condition)) { _rule_Condition = string.Empty; } return _rule_Condition; }
            set { _rule_Condition = value; OnPropertyChanged(() => Rule_Condition); }
        }


        private string _rule_XMLBasePath;

        public string Rule_XMLBasePath
        {
            get { if (string.IsNullOrEmpty(_rule_XMLBasePath)) { _rule_XMLBasePath = string.Empty; } return _rule_XMLBasePath; }
            set { _rule_XMLBasePath = value; OnPropertyChanged(() => Rule_XMLBasePath); }
        }

        private string _rule_XML;
        public string Rule_XML
        {
            get { if (string.IsNullOrEmpty(_rule_XML)) { _rule_XML = string.Empty; } return _rule_XML; }
            set { _rule_XML = value; OnPropertyChanged(() => Rule_XML); }
        }

        /// <summary>
        /// Starts empty, never null, and is kept out of the XML form by XmlIgnore.
        /// </summary>
        private RuleColumnCollection _rule_Columns = new RuleColumnCollection();
        [XmlIgnore]
        public RuleColumnCollection Rule_Columns
        {
            get { return _rule_Columns; }
            set { _rule_Columns = value; OnPropertyChanged(() => Rule_Columns); }
        }
        private RuleDataModel _rule_Model;

        public RuleDataModel Rule_DataModel
        {
            get
            {
                // Only a null field triggers the fallback. If Rule_Data_Models is empty,
                // FirstOrDefault gives null, so the getter keeps returning null and retries on
                // each read. The fallback writes the field directly and raises no change
                // notification.
                if (_rule_Model == null)
                {
                    _rule_Model = Rule_Data_Models.FirstOrDefault();
                }
                return _rule_Model;
            }
            set { _rule_Model = value; OnPropertyChanged(() => Rule_DataModel); }
        }

        /// <summary>
        /// Replacing this collection does not reset Rule_DataModel, so a model picked earlier stays
        /// selected even if the new collection does not contain it.
        /// </summary>
        private RuleDataModelCollection _rule_Data_models = new RuleDataModelCollection();
        [XmlIgnore]
        public RuleDataModelCollection Rule_Data_Models
        {
            get { return _rule_Data_models; }
            set {  _rule_Data_models = value; OnPropertyChanged(() => Rule_Data_Models); }
        }


        private string _rule_Columns_json;

        public string Rule_Columns_JSON
        {
            get {
                try {
                    // Serialized anew on every read. If serialization fails, the warning and
                    // exception are logged and the last JSON built successfully is returned, or
                    // null if none was ever built.
                    _rule_Columns_json = JsonConvert.SerializeObject(Rule_Columns);
                } catch( Exception ex) {
                    Logger4Net.Write(LogLevel.Warn, "Unable to sereliaze rule columns to json format");
                    Logger4Net.WriteException(ex);
                }
                return _rule_Columns_json;
            }
        }

        #endregion
        #endregion

        public RuleItem Clone()
        {
            // The copy is rebuilt from the XML text rather than sharing this instance's objects.
            string strXML = XmlHelper.Serialize(this);
            RuleItem ruleItemObj = XmlHelper.Deserialize<RuleItem>(strXML);
            // Only the copy gets TaskName "RULE"; the source keeps its own value.
            ruleItemObj.TaskName = "RULE";
            return ruleItemObj;
        }
    }
    [Serializable]
    public class RuleColumn : Telerik.Windows.Controls.ViewModelBase
    {
        private string _rule_Attribute;
        public string Rule_Attribute
        {
            get
            {
                if (string.IsNullOrEmpty(_rule_Attribute))
                {
                    _rule_Attribute = string.Empty;
                }
                return _rule_Attribute;
            }
            set
            {
                _rule_Attribute = value;
                OnPropertyChanged(() => Rule_Attribute);
            }
        }

        private string _rule_Column_name;
        public string Rule_Column_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_rule_Column_name))
                {
                    _rule_Column_name = string.Empty;
                }
                return _rule_Column_name;
            }
            set
            {
                _rule_Column_name = value;
                OnPropertyChanged(() => Rule_Column_Name);
            }
        }

        private string _rule_DataType;
        public string Rule_Datatype
        {
            get
            {
                if (string.IsNullOrEmpty(_rule_DataType))
                {
                    // With no type set, the first entry of Rule_DatatypeCollection is used. That
                    // getter rebuilds the list as "String", "Integer" on each read, so an unset
                    // column reports and stores "String".
                    _rule_DataType = Rule_DatatypeCollection.FirstOrDefault();
                }

                return _rule_DataType;
            }
            set
            {
                _rule_DataType = value;
                OnPropertyChanged(() => Rule_Datatype);
            }
        }

        private List<string> _rule_DataTypeCollection = new List<string>();

        public List<string> Rule_DatatypeCollection
        {
            get
            {
                // The list is cleared and refilled on every get, so anything assigned through the
                // setter or added by a caller is replaced by the two fixed entries on the next
                // read.
                _rule_DataTypeCollection.Clear();
                _rule_DataTypeCollection.Add("String");
                _rule_DataTypeCollection.Add("Integer");
                
                return _rule_DataTypeCollection;
            }
            set
            {
                _rule_DataTypeCollection = value;
                OnPropertyChanged(() => Rule_DatatypeCollection);
            }
        }

        private string _parentpath;
        public string Parent_Path
        {
            get
            {
                if (string.IsNullOrEmpty(_parentpath))
                {
                    _parentpath = string.Empty;
                }
                return _parentpath;
            }
            set
            {
                _parentpath = value;
                OnPropertyChanged(() => Parent_Path);
            }
        }

        private string _relativepath;
        public string Relative_Path
        {
            get
            {
                if (string.IsNullOrEmpty(_relativepath))
                {
                    _relativepath = string.Empty;
                }
                return _relativepath;
            }
            set
            {
                _relativepath = value;
                OnPropertyChanged(() => Relative_Path);
            }
        }

        private string _rule_Column_xpath;
        public string Rule_Column_xpath
        {
            get
            {
                if (string.IsNullOrEmpty(_rule_Column_xpath))
                {
                    _rule_Column_xpath = string.Empty;
                }
                return _rule_Column_xpath;
            }
            set
            {
                _rule_Column_xpath = value;
                OnPropertyChanged(() => Rule_Column_xpath);
            }
        }

        /// <summary>
        /// The arguments go through the property setters, so each one raises a change notification.
        /// A null or empty data_type leaves the data type to fall back to "String" on its first
        /// read.
        /// </summary>
        public RuleColumn(string attr, string colname, string data_type, string colxpath, string parentpath, string rpath)
        {
            Rule_Column_Name = colname;
            Rule_Column_xpath = colxpath;
            Rule_Attribute = attr;
            Rule_Datatype = data_type;
            Parent_Path = parentpath;
            Relative_Path = rpath;
            
        }
    }

    /// <summary>
    /// Constructors copy items in enumeration order. The single-item constructor skips null, while
    /// the list constructors add null entries as they come and throw if the list itself is null.
    /// </summary>
    public class RuleColumnCollection : ObservableCollection<RuleColumn>
    {
        public RuleColumnCollection()
        {

        }
        public RuleColumnCollection(List<RuleColumn> list)
        {
            foreach (RuleColumn item in list)
            {
                Add(item);
            }
        }
        public RuleColumnCollection(IEnumerable<RuleColumn> list)
        {
            foreach (RuleColumn item in list)
            {
                Add(item);
            }
        }

        public RuleColumnCollection(RuleColumn item)
        {
            if (item != null)
            {
                Add(item);
            }
        }
    }
    /// <summary>
    /// Built by the same rules as RuleColumnCollection, but for rule items.
    /// </summary>
    public class RuleItemCollection : ObservableCollection<RuleItem>
    {
        public RuleItemCollection()
        {

        }
        public RuleItemCollection(List<RuleItem> list)
        {
            foreach (RuleItem item in list)
            {
                Add(item);
            }
        }
        public RuleItemCollection(IEnumerable<RuleItem> list)
        {
            foreach (RuleItem item in list)
            {
                Add(item);
            }
        }

        public RuleItemCollection(RuleItem item)
        {
            if (item != null)
            {
                Add(item);
            }
        }
    }

}
