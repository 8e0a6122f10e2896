/*
 * Holds the bindable state of a report test case: report identity and URL parameters, export
 * format, filter and parameter payloads, and the results and timings of its benchmark runs (report
 * XML, log query and selector checks). Most setters store the value and raise a change
 * notification so bound views update, and several also set IsDirty. Some getters lazily build
 * defaults: the format list from the shared export-format catalog, the name from the report path,
 * or empty collections. Setting SelectedFormat drives much of the rest: it rebuilds the format
 * list, appends Tableau URL parameters through setParameters, toggles run settings and resets the
 * benchmark result, update text and data. Filter and parameter payloads are inspected when
 * assigned, which keeps HasFiltersErrors and HasParameterErrors in step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Collections.ObjectModel;
using System.Data;
using System.Security;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Selvivik.Controls;
using Selvivik.Common;
using Selvivik.Common.JSONConverter;
using Selvivik.Data;
using Microsoft.PowerBI.Api.Models;
using Selvivik.Entities;
using RunStatus = Selvivik.Entities.RunStatus;
using Selvivik.Entities.Interfaces;
using Selvivik.CommonControls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Controls;
using Selvivik.Lib;
using System.Collections;
using Selvivik.Common.Data;
using Selvivik.CommonControls.Converter;


namespace Selvivik.CommonControls.Model.Report 
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {

        #region  Field declarations
        /// <summary>
        /// Most string backing fields start as empty strings. _selectedFormat starts null, so the
        /// SelectedFormat getter picks a default on first read.
        /// </summary>
        private string _dashboard = string.Empty;
        private string _page = string.Empty;
        private string _parameters = string.Empty;
        private string _name = string.Empty;
        private string _message = string.Empty;
        private string _progressMessage = string.Empty;
        private string _selectedFormat;
        private TestCaseProperties _properties = null;
        private TestCaseMetaData _runMetaData = null;
        private bool _isSaved = false;
        private bool _is_new = false;
        /// <summary>
        /// One overall status plus one status per benchmark kind (report XML and log query). Each
        /// is paired with its own result and update text fields below.
        /// </summary>
        EStatus _final_status;
        EStatus _REPORTXML_BENCHMARK_STATUS;
        EStatus _LOGQUERY_BENCHMARK_STATUS;
        string _ReportXML_benchmarkResult;
        string _ReportXML_benchmarkUpdate;
        string _LogQuery_benchmarkResult;
        string _LogQuery_benchmarkUpdate;
        string _benchmarkUpdate;
        private string _clientStateXML = string.Empty;
        private string _parsed_clientStateXML = string.Empty;
        private bool _hasChildren;
        string _Selectors_benchmarkResult;
        string _Selectors_benchmarkUpdate;
        private SelectorModelCollection _Selector_ModelCollection = null;
        private string _benchmarkResult;
        /// <summary>
        /// Run duration in seconds. The BenchmarkRunDuration getter overwrites it from the start
        /// and end times whenever both are set.
        /// </summary>
        private double _benchmarkRunDuration = 0.0;
        private DateTime? _benchmarkStartTime = null;
        private DateTime? _benchmarkEndTime = null;
        /// <summary>
        /// Raw payloads kept as bytes. FiltersData holds UTF-8 JSON that is parsed on assignment to
        /// detect filter errors.
        /// </summary>
        private byte[] _benchmarkData = null;
        private byte[] _marksData = null;
        private byte[] _parametersData = null;
        private byte[] _filtersData = null;
        private byte[] _ReportXML_benchmarkData = null;
        private byte[] _LogQuery_benchmarkData = null;
        private bool _hasParameterErrors;
        private bool _hasMarksErrors = false;
        private bool _hasFiltersErrors;
        ObservableCollection<string> _formatCollection = new ObservableCollection<string>();
        private bool _Is_RunSettings_Enabled;
        private bool _refreshReportData = false;
        private RelayCommand<Window> _OpenReportWithSelectedFieldsAsParameters;
        private ResultDataType _Data_ResultSet;
        /// <summary>
        /// Defaults to "create", so CreateOrView reads that value until a caller changes it.
        /// </summary>
        private string _createView = "create";
        private string _ReportXML_benchmarkValidationResult;
        private string _LogQuery_benchmarkValidationResult;
        /// <summary>
        /// Start and end times for the report XML and log query benchmarks. They are kept apart
        /// from the general benchmark times that feed BenchmarkRunDuration.
        /// </summary>
        private DateTime? _ReportXML_BenchmarkStartTime = null;
        private DateTime? _ReportXML_BenchmarkEndTime = null;
        private DateTime? _LogQuery_BenchmarkStartTime = null;
        private DateTime? _LogQuery_BenchmarkEndTime = null;
        #endregion

        /// <summary>
        /// The setter notifies on every assignment, with no equality check, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }

        /// <summary>
        /// Same notify-on-every-set pattern as IsSaved, with no dirty marking.
        /// </summary>
        public bool Is_New
        {
            get
            {
                return _is_new;
            }
            set
            {
                _is_new = value;
                OnPropertyChanged(() => Is_New);
            }
        }

        /// <summary>
        /// JsonIgnore keeps the benchmark bytes out of serialized output. SelectedFormat clears
        /// this to null whenever a format is assigned.
        /// </summary>
        [JsonIgnore]
        public byte[] BenchmarkData
        {
            get
            {
                return _benchmarkData;
            }
            set
            {
                _benchmarkData = value;
                OnPropertyChanged(() => BenchmarkData);
            }
        }

        /// <summary>
        /// Unlike most properties here, the setter raises no change notification and does not touch
        /// HasMarksErrors. That flag changes only through its own property.
        /// </summary>
        public byte[] MarksData
        {
            get
            {
                return _marksData;
            }
            set
            {
                _marksData = value;
            }
        }
        public bool HasMarksErrors
        {
            get
            {
                return _hasMarksErrors;
            }
            set
            {
                _hasMarksErrors = value;
                OnPropertyChanged(() => HasMarksErrors);
            }
        }

        /// <summary>
        /// May be null until the ParametersCollection getter first runs. LoadSystemParams reads
        /// this field directly, so it needs the list already created.
        /// </summary>
        private List<TableauParameter> _parametersCollection;
        /// <summary>
        /// The getter lazily creates an empty list, so callers never receive null from it, even
        /// after null was assigned.
        /// </summary>
        public List<TableauParameter> ParametersCollection
        {
            get
            {
                if (_parametersCollection == null)
                {
                    _parametersCollection = new List<TableauParameter>();
                }

                return _parametersCollection;
            }
            set
            {
                // Only a non-null assignment recomputes HasParameterErrors. Assigning null leaves
                // the flag as it was and clears the stored list.
                if (value != null)
                {
                    // A parameter counts as an error only when it is both in Error status and
                    // selected. Example: three parameters where the single Error one is unselected
                    // give a count of 0, so HasParameterErrors becomes false.
                    int count = value.Where(s => s.Status == RunStatus.Error && s.Selected == true).Count();
                    if (count > 0)
                        HasParameterErrors = true;
                    else
                        HasParameterErrors = false;
                }
                _parametersCollection = value;
            }

        }

        #region Load existing params 
        /// <summary>
        /// Assign system params in Data
        /// </summary>
        private void LoadSystemParams()
        {
            // Two option lists for the system parameters below. The true/false list is attached to
            // includeallcolumns and the summary/fulldata list to resultset; valueformat gets no
            // list and uses a range type.
            ObservableCollection<DataValue> ValueFormat = new ObservableCollection<DataValue>();
            ValueFormat.Add(new DataValue { value = "true", formattedValue = "True" });
            ValueFormat.Add(new DataValue { value = "false", formattedValue = "False" });

            ObservableCollection<DataValue> resultset = new ObservableCollection<DataValue>();
            resultset.Add(new DataValue { value = "summary", formattedValue = "summary" });
            resultset.Add(new DataValue { value = "fulldata", formattedValue = "fulldata" });

            // Each system parameter is added only if no system parameter with that exact name
            // exists, so repeated calls do not create duplicates. A non-system parameter with the
            // same name does not count, because IsSystemParam must be true.
            var valueFormat = _parametersCollection.Where(p => p.IsSystemParam && p.Name == "valueformat").Count();
            if (valueFormat == 0)//Check whether it is already defined/entertained
            {
                // valueformat defaults to "formattedValue" for both its value and its display
                // text.
                _parametersCollection.Add(new TableauParameter
                {
                    IsSystemParam = true,
                    Name = "valueformat",
                    DataType = "String",
                    CurrentValue = new DataValue() { formattedValue = "formattedValue", value = "formattedValue"},
                    AllowableValuesType = "range"
                });
            }

            var resultSet = _parametersCollection.Where(p => p.IsSystemParam && p.Name == "resultset").Count();
            if (resultSet == 0)//Check whether it is already defined/entertained
            {
                // resultset defaults to summary, the first of its two allowed values.
                _parametersCollection.Add(new TableauParameter
                {
                    IsSystemParam = true,
                    Name = "resultset",
                    DataType = "String",
                    CurrentValue = new DataValue() { formattedValue = "summary", value = "summary" },
                    AllowableValues = resultset,
                    AllowableValuesType = "list",
                });
            }

            var includeAllColumns = _parametersCollection.Where(p => p.IsSystemParam && p.Name == "includeallcolumns").Count();
            if (includeAllColumns == 0)//Check whether it is already defined/entertained
            {
                // includeallcolumns is typed String, so its default and allowed values are the
                // texts "true" and "false" rather than booleans.
                _parametersCollection.Add(new TableauParameter
                {
                    IsSystemParam = true,
                    Name = "includeallcolumns",
                    DataType = "String",
                    CurrentValue = new DataValue() { formattedValue = "false", value = "false" },
                    AllowableValues = ValueFormat,
                    AllowableValuesType = "list",
                });
            }
        }
        #endregion

        /// <summary>
        /// Assigning filter bytes stores them first and then recomputes HasFiltersErrors.
        /// DefaultFiltersData falls back to this value while its own store is empty.
        /// </summary>
        public byte[] FiltersData
        {
            get
            {
                return _filtersData;
            }
            set
            {
                _filtersData = value;
                Check_If_Filters_HasErrors(value);
            }
        }

        private void Check_If_Filters_HasErrors(Byte[] value)
        {
            // Null or empty input returns without touching HasFiltersErrors, so clearing the
            // filters keeps the previous error flag.
            if (value != null && value.Length > 0)
            {

                List<TableauFilter> _FiltersCollection = new List<TableauFilter>();

                // The bytes are decoded as UTF-8 JSON. If deserialization throws, nothing here
                // catches it, so the exception reaches the FiltersData setter's caller after the
                // field has already been stored.
                string filtersJson = Encoding.UTF8.GetString(value);

                // Two JSON shapes are accepted. A container object is detected when either
                // collection key appears anywhere in the text; otherwise the text is read as a
                // bare array of filters. For the container, only applied filters are checked, and
                // a missing applied list leaves the collection empty so the flag becomes false.
                if (filtersJson.Contains("DefaultFiltersCollection") || filtersJson.Contains("AppliedFiltersCollection"))
                {
                    TableauFiltersContainer filtersContainer = JsonConvert.DeserializeObject<TableauFiltersContainer>(filtersJson, new FilterValueConverter());
                    if (filtersContainer.AppliedFiltersCollection != null)
                    {
                        _FiltersCollection = filtersContainer.AppliedFiltersCollection.ToList();
                    }
                }
                else
                {
                    _FiltersCollection = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersJson, new FilterValueConverter());
                }

                // Filter status uses the RunStatus enum from Selvivik.ArchitectedInterfaces, a
                // different type from the Selvivik.Entities alias used for parameters. Any filter
                // in Error sets the flag; unlike parameters, selection is not considered.
                var count = _FiltersCollection.Where(s => s.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();
                if (count > 0)
                    HasFiltersErrors = true;
                else
                    HasFiltersErrors = false;
            }
        }



        /// <summary>
        /// Newtonsoft settings. TypeNameHandling.Auto writes a $type name when an object's runtime
        /// type differs from its declared type. Null and default-valued members are omitted, dates
        /// are read as DateTimeOffset and output is indented.
        /// </summary>
        JsonSerializerSettings _defaultsettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            DateParseHandling = DateParseHandling.DateTimeOffset,
            Formatting = Newtonsoft.Json.Formatting.Indented,
            Converters = (IList<JsonConverter>)new List<JsonConverter>()
                    {
                        // Registers four custom converters; their behaviour is defined in the
                        // converter namespaces imported above.
                        new BoolObjectConverter(),
                        new DoubleConverter(),
                        new DecimalConverter(),
                        new IntConverter()
                    }
        };

        /// <summary>
        /// Stored default filters. The getter treats null and zero-length arrays alike as unset.
        /// </summary>
        private byte[] _defaultFiltersData;
        public byte[] DefaultFiltersData
        {
            get
            {
                // While unset, the getter copies the current FiltersData reference into the field.
                // Once a non-empty value is cached, later FiltersData changes no longer reach it.
                // Example: FiltersData = A, then reading gives A; FiltersData = B afterwards still
                // reads A.
                if (_defaultFiltersData == null || (_defaultFiltersData != null && _defaultFiltersData.Length <= 0))
                {
                    _defaultFiltersData = FiltersData;
                }
                return _defaultFiltersData;
            }
            set
            {
                _defaultFiltersData = value;
            }
        }

        /// <summary>
        /// Set by Check_If_Filters_HasErrors when FiltersData receives non-empty bytes.
        /// </summary>
        public bool HasFiltersErrors
        {
            get
            {
                return _hasFiltersErrors;
            }
            set
            {
                _hasFiltersErrors = value;
                OnPropertyChanged(() => HasFiltersErrors);
            }
        }

        /// <summary>
        /// Set from the ParametersCollection setter by counting selected parameters in Error
        /// status.
        /// </summary>
        public bool HasParameterErrors
        {
            get
            {
                return _hasParameterErrors;
            }
            set
            {
                _hasParameterErrors = value;
                OnPropertyChanged(() => HasParameterErrors);
            }
        }

        /// <summary>
        /// Report XML benchmark bytes, excluded from JSON like the other benchmark payloads.
        /// </summary>
        [JsonIgnore]
        public byte[] ReportXML_benchmarkData
        {
            get
            {
                return _ReportXML_benchmarkData;
            }
            set
            {
                _ReportXML_benchmarkData = value;
                OnPropertyChanged(() => ReportXML_benchmarkData);
            }
        }

        /// <summary>
        /// Log query benchmark bytes; also excluded from serialized output by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public byte[] LogQuery_benchmarkData
        {
            get
            {
                return _LogQuery_benchmarkData;
            }
            set
            {
                _LogQuery_benchmarkData = value;
                OnPropertyChanged(() => LogQuery_benchmarkData);
            }
        }
        /// <summary>
        /// Starts as "create". The setter notifies but does not mark the model dirty.
        /// </summary>
        public string CreateOrView
        {
            get
            {
                return _createView;
            }
            set
            {
                _createView = value;
                OnPropertyChanged(() => CreateOrView);
            }
        }
        /// <summary>
        /// Selector benchmark result text. It is a plain notify-on-set property with no paired
        /// status among these properties.
        /// </summary>
        public string Selectors_benchmarkResult
        {
            get
            {
                return _Selectors_benchmarkResult;
            }
            set
            {
                _Selectors_benchmarkResult = value;
                OnPropertyChanged(() => Selectors_benchmarkResult);
            }
        }

        public string Selectors_benchmarkUpdate
        {
            get
            {
                return _Selectors_benchmarkUpdate;
            }
            set
            {
                _Selectors_benchmarkUpdate = value;
                OnPropertyChanged(() => Selectors_benchmarkUpdate);
            }
        }

        /// <summary>
        /// The getter turns null into an empty string and caches it, so readers never receive null.
        /// Every assignment marks the model dirty.
        /// </summary>
        public string ClientStateXML
        {
            get
            {
                if (string.IsNullOrEmpty(_clientStateXML))
                {
                    _clientStateXML = string.Empty;
                }
                return _clientStateXML;
            }
            set
            {
                _clientStateXML = value;
                IsDirty = true;
                OnPropertyChanged(() => ClientStateXML);
            }
        }

        /// <summary>
        /// Same null-to-empty rule and dirty marking as ClientStateXML.
        /// </summary>
        public string Parsed_ClientStateXML
        {
            get
            {
                if (string.IsNullOrEmpty(_parsed_clientStateXML))
                {
                    _parsed_clientStateXML = string.Empty;
                }
                return _parsed_clientStateXML;
            }
            set
            {
                _parsed_clientStateXML = value;
                IsDirty = true;
                OnPropertyChanged(() => Parsed_ClientStateXML);
            }
        }

        /// <summary>
        /// HasChildren is sticky. While SheetModelCollection has items, the getter forces the field
        /// to true, so an assigned false only holds while the collection is empty. An empty
        /// collection also does not reset an earlier true.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                if (this.SheetModelCollection.Count > 0)
                {
                    _hasChildren = true;
                }
                return _hasChildren;
            }
            set
            {
                _hasChildren = value;
                OnPropertyChanged(() => HasChildren);
            }
        }

        /// <summary>
        /// Lazily creates an empty selector collection on first read. Assigning a new collection
        /// marks the model dirty.
        /// </summary>
        public SelectorModelCollection SelectorModel_Collection
        {
            get
            {
                if (_Selector_ModelCollection == null)
                {
                    _Selector_ModelCollection = new SelectorModelCollection();
                }
                return _Selector_ModelCollection;
            }
            set
            {
                _Selector_ModelCollection = value; IsDirty = true;
                OnPropertyChanged(() => SelectorModel_Collection);
            }
        }

        /// <summary>
        /// Derived from the benchmark start and end times; JsonIgnore keeps it out of serialized
        /// output.
        /// </summary>
        [JsonIgnore]
        public double BenchmarkRunDuration
        {
            get
            {
                if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                {
                    // Seconds between end and start, rounded to two decimals. Example: start
                    // 10:00:00.000 and end 10:00:05.678 give 5.678, rounded to 5.68. If either
                    // time is null, the last stored value is returned.
                    _benchmarkRunDuration = Math.Round((BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds, 2);
                }
                return _benchmarkRunDuration;
            }
            set
            {
                _benchmarkRunDuration = value;
                // Setting a duration moves the end time to start plus that many seconds, which
                // keeps the getter's recomputation consistent. BenchmarkStartTime must be set
                // first, because .Value on a null DateTime? throws InvalidOperationException.
                BenchmarkEndTime = BenchmarkStartTime.Value.AddSeconds(value);

                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        [JsonIgnore]
        public DateTime? BenchmarkStartTime
        {
            get
            {
                return _benchmarkStartTime;
            }
            set
            {
                _benchmarkStartTime = value;
                OnPropertyChanged(() => BenchmarkStartTime);
            }
        }

        [JsonIgnore]
        public DateTime? BenchmarkEndTime
        {
            get
            {
                return _benchmarkEndTime;
            }
            set
            {
                _benchmarkEndTime = value;
                OnPropertyChanged(() => BenchmarkEndTime);
                // Also notifies for BenchmarkRunDuration, since that getter is computed from this
                // end time.
                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        /// <summary>
        /// Overall benchmark result text. SelectedFormat resets it to a catalog message whenever a
        /// format is assigned.
        /// </summary>
        public string BenchmarkResult
        {
            get
            {
                return _benchmarkResult;
            }
            set
            {
                _benchmarkResult = value;
                OnPropertyChanged(() => BenchmarkResult);
            }
        }
        /// <summary>
        /// JsonIgnore keeps this overall status, and the two per-benchmark statuses, out of
        /// serialized output.
        /// </summary>
        [JsonIgnore]
        public EStatus final_status
        {
            get
            {
                return _final_status;
            }
            set
            {
                _final_status = value;
                OnPropertyChanged(() => final_status);
            }
        }

        [JsonIgnore]
        public EStatus REPORTXML_BENCHMARK_STATUS
        {
            get
            {
                return _REPORTXML_BENCHMARK_STATUS;
            }
            set
            {
                _REPORTXML_BENCHMARK_STATUS = value;
                OnPropertyChanged(() => REPORTXML_BENCHMARK_STATUS);
            }
        }
        
        /// <summary>
        /// Report XML result text. Unlike its status, it is serialized.
        /// </summary>
        public string ReportXML_benchmarkResult
        {
            get
            {
                return _ReportXML_benchmarkResult;
            }
            set
            {
                _ReportXML_benchmarkResult = value;
                OnPropertyChanged(() => ReportXML_benchmarkResult);
            }
        }

        public string ReportXML_BenchmarkUpdate
        {
            get
            {
                return _ReportXML_benchmarkUpdate;
            }
            set
            {
                _ReportXML_benchmarkUpdate = value;
                OnPropertyChanged(() => ReportXML_BenchmarkUpdate);
            }
        }

        [JsonIgnore]
        public EStatus LOGQUERY_BENCHMARK_STATUS
        {
            get
            {
                return _LOGQUERY_BENCHMARK_STATUS;
            }
            set
            {
                _LOGQUERY_BENCHMARK_STATUS = value;
                OnPropertyChanged(() => LOGQUERY_BENCHMARK_STATUS);
            }
        }

        /// <summary>
        /// Log query result and update texts are serialized, while their status is not.
        /// </summary>
        public string LogQuery_benchmarkResult
        {
            get
            {
                return _LogQuery_benchmarkResult;
            }
            set
            {
                _LogQuery_benchmarkResult = value;
                OnPropertyChanged(() => LogQuery_benchmarkResult);
            }
        }

        public string LogQuery_BenchmarkUpdate
        {
            get
            {
                return _LogQuery_benchmarkUpdate;
            }
            set
            {
                _LogQuery_benchmarkUpdate = value;
                OnPropertyChanged(() => LogQuery_BenchmarkUpdate);
            }
        }

        /// <summary>
        /// Overall benchmark update text. SelectedFormat overwrites it together with
        /// BenchmarkResult.
        /// </summary>
        public string BenchmarkUpdate
        {
            get
            {
                return _benchmarkUpdate;
            }
            set
            {
                _benchmarkUpdate = value;
                OnPropertyChanged(() => BenchmarkUpdate);
            }
        }

        /// <summary>
        /// Dashboard.
        /// </summary>
        public string Dashboard
        {
            // Null becomes an empty string on read. The setter does not mark the model dirty,
            // unlike Parameters and Name.
            get
            {
                if (string.IsNullOrEmpty(_dashboard))
                {
                    _dashboard = string.Empty;
                }
                return _dashboard;
            }
            set
            {
                _dashboard = value;
                OnPropertyChanged(() => Dashboard);
            }
        }

        /// <summary>
        /// Page.
        /// </summary>
        public string Page
        {
            // Same null-to-empty pattern as Dashboard.
            get
            {
                if (string.IsNullOrEmpty(_page))
                {
                    _page = string.Empty;
                }
                return _page;
            }
            set
            {
                _page = value;
                OnPropertyChanged(() => Page);
            }
        }

        /// <summary>
        /// Parameters.
        /// </summary>
        public string Parameters
        {
            // Holds the URL query text that SelectedFormat and setParameters append to. Each
            // assignment notifies and then marks the model dirty, so every appended fragment
            // dirties the model.
            get
            {
                if (string.IsNullOrEmpty(_parameters))
                {
                    _parameters = string.Empty;
                }
                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Report Model Name.
        /// </summary>
        public string Name
        {
            // The name is derived from ReportPath only while no name is stored. Any exception
            // during derivation, such as from a null BIModel or ReportPath, is swallowed, and the
            // getter then returns an empty string instead of throwing.
            get
            {
                try
                {
                    // For COGNOS, the last path segment may be a search-path expression, which is
                    // reduced to the bare report name.
                    if (BIModel.BI_Type.softwareType.Equals(BISoftware.COGNOS))
                    {
                        if (string.IsNullOrEmpty(_name))
                        {
                            _name = ReportPath.Split('/').LastOrDefault();
                            if (_name.Contains("report[@name='"))
                            {
                                // Strips the 14-character prefix report[@name=' and the closing
                                // two characters. Example: the segment report[@name='Sales']
                                // becomes Sales'] and then Sales.
                                _name = _name.Substring(14);
                                _name = _name.Substring(0, _name.Length - 2);
                            }
                        }

                    }
                    else if (string.IsNullOrEmpty(_name))
                    {
                        // Other BI software uses the last slash-separated segment as is; a path
                        // with no slash yields the whole path.
                        _name = ReportPath.Split('/').LastOrDefault();
                    }
                }
                catch { }

                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }

                return _name;
            }
            set
            {
                // An explicit name replaces the derived one and marks the model dirty. Assigning
                // null or empty makes the getter derive the name again on the next read.
                _name = value;
                OnPropertyChanged(() => Name);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Report Model Settings.
        /// </summary>
        public ReportSettings Settings
        {
            // Plain notify-on-set property without dirty marking.
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Report Model Properties.
        /// </summary>
        public TestCaseProperties Properties
        {
            // Lazily created on first read. The setter raises no change notification.
            get
            {
                if (_properties == null)
                {
                    _properties = new TestCaseProperties();
                }
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }

        /// <summary>
        ///RunMetaData.
        /// </summary>
        public TestCaseMetaData RunMetaData
        {
            // Lazily created like Properties, but this setter does notify.
            get
            {
                if (_runMetaData == null)
                {
                    _runMetaData = new TestCaseMetaData();
                }
                return _runMetaData;
            }
            set
            {
                _runMetaData = value;
                OnPropertyChanged(() => RunMetaData);
            }
        }

        /// <summary>
        /// Message.
        /// </summary>
        public string Message
        {
            get
            {
                // Each read normalises null to empty, trims the stored message and keeps the
                // trimmed copy. Surrounding whitespace assigned here therefore never comes back
                // out.
                if (string.IsNullOrEmpty(_message))
                {
                    _message = string.Empty;
                }
                if (!string.IsNullOrEmpty(_message))
                {
                    _message = _message.Trim();
                }
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// ProgressMessage.
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                // Returned as stored with no null-to-empty step, so it is null if null was
                // assigned.
                return _progressMessage;
            }
            set
            {
                _progressMessage = value;
                OnPropertyChanged(() => ProgressMessage);
            }
        }

        /// <summary>
        /// Format Collection.
        /// </summary>
        public ObservableCollection<string> FormatCollection
        {

            set
            {
                _formatCollection = value;
                OnPropertyChanged(() => FormatCollection);
            }
            // Filled lazily while empty and BIModel is set. It takes format names from the shared
            // export-format catalog that match this model's BI software type and model type,
            // excludes HTML in any letter case, orders them by ID and removes duplicates. With no
            // BIModel, it stays empty and is tried again on a later read.
            get
            {
                if (_formatCollection.Count <= 0)
                {
                    if (BIModel != null)
                    {
                        _formatCollection = new ObservableCollection<string>((from t in TreeModelData.Instance.Export_Format_collection
                                                                               where t.Soft_type.Equals(BIModel.BI_Type.softwareType)
                                                                                && t.Format.ToUpper() != "HTML" && t.Model_Type == ModelType
                                                                               orderby t.ID
                                                                               select t.Format).Distinct().ToArray());
                    }
                }
                return _formatCollection;
            }
        }


        public ObservableCollection<BIModelType> ReportTypeCollection
        {

            set
            {
                _ReportTypeCollection = value;
                OnPropertyChanged(() => ReportTypeCollection);
            }
            get
            {
                return _ReportTypeCollection;
            }
        }
        /// <summary>
        /// Selected Format.
        /// </summary>
        public string SelectedFormat
        {
            // Defaults to the first entry of FormatCollection. That is null when the collection is
            // empty, and the getter then retries on the next read.
            get
            {
                if (string.IsNullOrEmpty(_selectedFormat))
                {
                    _selectedFormat = FormatCollection.FirstOrDefault();
                }
                return _selectedFormat;
            }
            set
            {
                string resolution;
                try
                {
                    // A non-null value forces a fresh format list from the catalog, then matches
                    // the requested format case-insensitively. Example: "pdf" against ["PDF",
                    // "DATA"] selects "PDF". A null value skips this step and keeps the previous
                    // selection.
                    if (value != null)
                    {
                        FormatCollection = new ObservableCollection<string>((from t in TreeModelData.Instance.Export_Format_collection
                                                                              where t.Soft_type.Equals(BIModel.BI_Type.softwareType)
                                                                               && t.Format.ToUpper() != "HTML" && t.Model_Type == ModelType
                                                                              orderby t.ID
                                                                              select t.Format).Distinct().ToArray());
                        OnPropertyChanged(() => FormatCollection);
                        _selectedFormat = FormatCollection.Where(r => r.ToUpper() == value.ToUpper()).FirstOrDefault();
                    }
                    // If nothing matched, PDF is chosen when the list offers it; otherwise the
                    // selection stays null. Exceptions in this block, such as from a null BIModel,
                    // are swallowed and the rest of the setter still runs.
                    if (_selectedFormat == null)
                    {
                        _selectedFormat = FormatCollection.Where(r => r.ToUpper() == "PDF").FirstOrDefault();
                    }
                    OnPropertyChanged(() => SelectedFormat);
                }
                catch { }

                // The TableauResolution setting is read from shared configuration on every
                // assignment, even for non-Tableau models.
                resolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                if (BIModel != null && BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {

                    // Checks use the URL-decoded, lower-cased parameter text, so encoded or
                    // differently cased keys count as present. The size fragment with the
                    // resolution is appended only when :size is absent, and the toolbar fragment
                    // only when toolbar is absent. Repeated format changes therefore do not stack
                    // them.
                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(":size".ToLower()))
                    {
                        Parameters = Parameters + standardParameters_one + resolution;
                    }

                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("toolbar".ToLower())))
                    {
                        Parameters += standardParameters_two;
                    }
                }

                // The DATA format enables data-oriented settings. Any other format, or a null
                // selection, turns run settings off.
                if (_selectedFormat != null && _selectedFormat.ToUpper().Equals("DATA"))
                {
                    // setParameters runs here and again after run settings are enabled for
                    // non-TableauView models. Its contains checks stop the second call from
                    // appending the same keys again.
                    setParameters();

                    if (ModelType != BIModelType.TableauView)
                    {
                        Is_RunSettings_Enabled = true;

                        setParameters();
                    }

                    // A Tableau view in DATA format turns on ChildGridBinding instead of run
                    // settings.
                    if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && ModelType == BIModelType.TableauView)
                    {
                        ChildGridBinding = true;
                    }
                }
                else
                {
                    Is_RunSettings_Enabled = false;
                }

                // Every format assignment marks the model dirty and resets the benchmark. The
                // result and update texts go back to the catalog messages 0xBIV218 and 0xBIV217,
                // and the stored benchmark bytes are cleared.
                IsDirty = true;
                BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

                BenchmarkData = null;
            }
        }

        /// <summary>
        /// Appends Tableau data-export query keys to Parameters only for a TEXT_VIEW Tableau model
        /// whose format is DATA; in every other case it returns without change. It needs
        /// _selectedFormat to be non-null, which the SelectedFormat setter checks before calling.
        /// </summary>
        void setParameters()
        {
            if (BIModel != null && _selectedFormat.ToUpper().Equals("DATA") && BIModel.BI_Type.softwareType == BISoftware.TABLEAU && ModelType == BIModelType.TEXT_VIEW)
            {
                if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("valueformat".ToLower())))
                {
                    Parameters = Parameters + tableauDataParameters_one;
                }

                // valueformat and includeallcolumns are handled the same way in both branches.
                // Only the resultset fragment differs: the default result set uses one fragment,
                // and any other ResultDataType uses another.
                if (Data_ResultSet == ResultDataType.Default)
                {
                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("includeallcolumns".ToLower())))
                    {
                        Parameters = Parameters + tableauDataParameters_two;
                    }

                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("resultset".ToLower())))
                    {
                        Parameters = Parameters + tableauDataParameters_three;
                    }
                }
                else
                {
                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("includeallcolumns".ToLower())))
                    {
                        Parameters = Parameters + tableauDataParameters_two;
                    }

                    if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("resultset".ToLower())))
                    {
                        Parameters = Parameters + tableauDataParameters_five;
                    }
                }

                // iframeSizedToWindow=true is appended literally, again only when the decoded text
                // lacks the key.
                if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains(("iframeSizedToWindow".ToLower())))
                {
                    Parameters = Parameters + "&iframeSizedToWindow=true";
                }
            }
        }
        /// <summary>
        /// Set by SelectedFormat: true for DATA on non-TableauView models, false for any non-DATA
        /// format.
        /// </summary>
        public bool Is_RunSettings_Enabled
        {
            get
            {

                return _Is_RunSettings_Enabled;
            }
            set
            {
                _Is_RunSettings_Enabled = value;
                OnPropertyChanged(() => Is_RunSettings_Enabled);
            }
        }
        /// <summary>
        /// Plain notify-on-set flag.
        /// </summary>
        public bool RefreshReportData
        {
            get
            {
                return _refreshReportData;
            }
            set
            {
                _refreshReportData = value;
                OnPropertyChanged(() => RefreshReportData);
            }
        }

        /// <summary>
        /// Chooses which resultset fragment setParameters appends. Changing it does not rewrite
        /// Parameters by itself, and the new value takes effect only when resultset is not already
        /// present in Parameters.
        /// </summary>
        public ResultDataType Data_ResultSet
        {

            get
            {
                return _Data_ResultSet;
            }
            set
            {
                _Data_ResultSet = value;
                OnPropertyChanged(() => Data_ResultSet);
            }
        }

        public string RunSettings_Xml
        {
            get
            {
                // While Run_Settings has any entries, each read regenerates the XML through
                // ExtractRunSettings_XML and overwrites the stored value. A value assigned through
                // the setter is therefore returned only when there are no run settings.
                if (Run_Settings.AsEnumerable<RunSettings>().Count() > 0)
                {
                    _RunSettings_Xml = ExtractRunSettings_XML();
                }
                return _RunSettings_Xml;
            }
            set
            {
                _RunSettings_Xml = value;
                OnPropertyChanged(() => RunSettings_Xml);
            }
        }
    }
}
