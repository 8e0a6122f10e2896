/*
 * Holds the state of one report-comparison entry as a bindable view model: report identifiers, two
 * connection models with their statuses, selector and client-state data, and a tree of child
 * entries. Most string properties turn a null or empty backing field into string.Empty on first
 * read, so bindings never see null. Every setter shown raises a change notification through
 * OnPropertyChanged. Some setters also act on related state: ModelType rebuilds the export format
 * list, IsSelected cascades to children, and the client-state and selector setters mark the entry
 * dirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Data;
using static Selvivik.Common.DelegateFactory;
using System.Windows;
using System.Collections.Concurrent;
using Selvivik.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Forms;
using Selvivik.CommonControls.Model.Upgrade;
using Newtonsoft.Json;
namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Each constant is a query-string fragment starting with '&amp;'. This one ends at '=' and
        /// carries no value, so a value has to be appended after it.
        /// </summary>
        private const string standardParameters_one = "&:size=";
        private const string standardParameters_two = "&toolbar=no";
        /// <summary>
        /// Some of these fragments set the same key to opposite values. Fragments two and four both
        /// set includeallcolumns (false versus true). Fragments three and five both set resultset
        /// (summary versus fulldata).
        /// </summary>
        private const string tableauDataParameters_one = "&valueformat=formattedValue";
        private const string tableauDataParameters_two = "&includeallcolumns=false";
        private const string tableauDataParameters_three = "&resultset=summary";
        private const string tableauDataParameters_four = "&includeallcolumns=true";
        private const string tableauDataParameters_five = "&resultset=fulldata";
        private int _testCaseId;
        private string _description;
        private TestPlan _testPlan;
        private BIModelType _modelType;
        private string _name;
        private string _project_id;
        private string _workbook_id;
        private string _tab_user_id;
        private string _view_id;
        private string _worksheet_id;
        private string _SiteId;
        private string _tableau_content_url;
        private bool _isSaved;
        private bool _isDirty;
        private string _reportPath;
        private string _sap_Report_CUID;
        private bool _Is_RunSettings_Enabled;
        private string _Selectors_benchmarkResult;
        private string _Selectors_benchmarkUpdate;
        private string _clientStateXML;
        private string _parsed_clientStateXML;
        private SelectorModelCollection _Selector_ModelCollection;
        private byte[] _marksData;
        private List<Selvivik.Entities.TableauParameter> _parametersCollection;
        private byte[] _filtersData;
        private bool _hasFiltersErrors;
        private bool _hasParameterErrors;
        private String _type;
        /// <summary>
        /// Each connection has its own status, model and user collection. The One fields pair with
        /// each other, and so do the Two fields.
        /// </summary>
        private EStatus _connectionOneStatus;
        private BIModel _connectionOneModel;
        private BIModel _connectionTwoModel;
        private BIModelCollection _UserCollectionOne;
        private BIModelCollection _UserCollectionTwo;
        private EStatus _connectionTwoStatus;
        private string _error;
        private string _dashboard;
        private string _page;
        private string _parameters;
        private bool _ChildGridBinding;
        private string _selectedFormat;
        private bool _refreshReportData;
        private Selvivik.ArchitectedInterfaces.ResultDataType _data_ResultSet;
        private int _parent_Id;
        private UpgradeCompareModelCollection _children;
        private string _uniqueId;
        private EventHandler<CommonEventArgs> _handlerOfDataImg;
        private TestCaseProperties _properties;
        private EStatus _DataLoadStatus;
        /// <summary>
        /// Public delegate fields rather than events, so whoever holds the model can assign them
        /// directly.
        /// </summary>
        public PostMessageDelegate PostCallBack;
        public PostMessageDelegate BrowserPoolDelegate;
        private Object _browserControl;
        public int TestCaseId
        {
            get { return _testCaseId; }
            set
            {
                _testCaseId = value;
                OnPropertyChanged((() => TestCaseId));
            }
        }
        public String Description
        {
            get
            {
                // Lazily normalizes null to empty and stores it, so after the first read the field
                // itself is never null until a setter assigns null again.
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;
                }

                return _description;
            }
            set { _description = value; OnPropertyChanged(() => Description); }
        }

        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set { _testPlan = value; OnPropertyChanged(() => TestPlan); }
        }

        public BIModelType ModelType
        {
            get { return _modelType; }
            // Stores the new type before filtering, because the filter closure reads _modelType.
            set
            {
                _modelType = value;
                // The format list is rebuilt only when connection one is set; otherwise the
                // previous FormatCollection stays as it was, though the change is still announced.
                if (ConnectionOneModel != null)
                {
                    // Keeps only formats whose software type matches connection one and whose
                    // model type matches this one, and drops HTML in any letter case. The rest are
                    // ordered by ID and duplicates are removed. For example, rows PDF(ID 3),
                    // html(ID 1) and PDF(ID 5) yield a single PDF.
                    FormatCollection = new ObservableCollection<string>(Data.TreeModelData.Instance.Export_Format_collection.Where(r => r.Soft_type == ConnectionOneModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Model_Type == _modelType).OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                }
                OnPropertyChanged((() => FormatCollection));
                OnPropertyChanged((() => ModelType));
            }
        }

        public String Name
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_name))
                    {
                        // Derives the name from the last '/' segment of ReportPath, for example
                        // "/Sales/Quarterly" gives "Quarterly". The result is cached in _name, so
                        // a later ReportPath change does not alter Name while it is non-empty. A
                        // path ending in '/' yields an empty segment, and the derivation is then
                        // retried on the next read.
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
            set { _name = value; OnPropertyChanged(() => Name); }
        }

        public string Project_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_project_id))
                {
                    _project_id = string.Empty;
                }
                return _project_id;
            }
            set { _project_id = value; OnPropertyChanged(() => Project_Id); }
        }

        public string Workbook_id
        {
            get
            {
                if (string.IsNullOrEmpty(_workbook_id))
                {
                    _workbook_id = string.Empty;
                }
                return _workbook_id;
            }
            set { _workbook_id = value; OnPropertyChanged(() => Workbook_id); }
        }

        public string Tab_User_id
        {
            get
            {
                if (string.IsNullOrEmpty(_tab_user_id))
                {
                    _tab_user_id = string.Empty;
                }
                return _tab_user_id;
            }
            set { _tab_user_id = value; OnPropertyChanged(() => Tab_User_id); }
        }

        public string View_id
        {
            get
            {
                if (string.IsNullOrEmpty(_view_id))
                {
                    _view_id = string.Empty;
                }
                return _view_id;
            }
            set { _view_id = value; OnPropertyChanged(() => View_id); }
        }

        public string Worksheet_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_worksheet_id))
                {
                    _worksheet_id = string.Empty;
                }
                // Trimming happens only on read; the stored value keeps any surrounding
                // whitespace.
                return _worksheet_id.Trim();
            }
            set { _worksheet_id = value; OnPropertyChanged(() => Worksheet_Id); }
        }


        public bool Is_New
        {
            get { return _is_new; }
            set { _is_new = value; OnPropertyChanged(() => Is_New); }
        }

        public String SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_SiteId))
                {
                    _SiteId = string.Empty;
                }
                // As with Worksheet_Id, whitespace is removed from the returned value but not from
                // the field.
                return _SiteId.Trim();
            }
            set { _SiteId = value; OnPropertyChanged(() => SiteId); }
        }

        public string tableau_content_url
        {
            get
            {
                if (string.IsNullOrEmpty(_tableau_content_url))
                {
                    _tableau_content_url = string.Empty;
                }
                return _tableau_content_url;
            }
            set { _tableau_content_url = value; OnPropertyChanged(() => tableau_content_url); }
        }


        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigns the value to every child before notifying. Each child's own setter then
                // cascades further, so a whole subtree follows one click.
                _isSelected = value;
                Children.ToList().ForEach(c => { c.IsSelected = value; });
                OnPropertyChanged(() => IsSelected);
            }
        }

        public bool IsSaved
        {
            get { return _isSaved; }
            set { _isSaved = value; OnPropertyChanged(() => IsSaved); }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; OnPropertyChanged(() => IsDirty); }
        }

        public String ReportPath
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_reportPath))
                    {
                        // Because empty is replaced with string.Empty, this getter never returns
                        // null, which lets Name call Split on it.
                        _reportPath = string.Empty;
                    }
                }
                catch { }
                return _reportPath;
            }
            set { _reportPath = value; OnPropertyChanged(() => ReportPath); }
        }

        public string sap_Report_CUID
        {
            get
            {
                if (string.IsNullOrEmpty(_sap_Report_CUID))
                {
                    _sap_Report_CUID = string.Empty;
                }
                return _sap_Report_CUID;
            }
            set { _sap_Report_CUID = value; OnPropertyChanged(() => sap_Report_CUID); }
        }

        public bool Is_RunSettings_Enabled
        {
            get { return _Is_RunSettings_Enabled; }
            set { _Is_RunSettings_Enabled = value; OnPropertyChanged(() => Is_RunSettings_Enabled); }
        }

        public string RunSettings_Xml
        {
            get
            {
                // When Run_Settings has any rows, each read regenerates the XML through
                // ExtractRunSettings_XML and overwrites whatever was last set. The setter's value
                // is returned only while Run_Settings is empty.
                if (Run_Settings.AsEnumerable().Count() > 0)
                {
                    _RunSettings_Xml = ExtractRunSettings_XML();
                }
                return _RunSettings_Xml;
            }
            set { _RunSettings_Xml = value; OnPropertyChanged(() => RunSettings_Xml); }
        }

        public string Selectors_benchmarkResult
        {
            get { return _Selectors_benchmarkResult; }
            set { _Selectors_benchmarkResult = value; OnPropertyChanged(() => Selectors_benchmarkResult); }
        }

        public string Selectors_benchmarkUpdate
        {
            get { return _Selectors_benchmarkUpdate; }
            set { _Selectors_benchmarkUpdate = value; OnPropertyChanged(() => Selectors_benchmarkUpdate); }
        }

        public String ClientStateXML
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
                // Marks the entry dirty on every assignment, even when the new value equals the
                // old one.
                IsDirty = true;
                OnPropertyChanged(() => ClientStateXML);
            }
        }

        public String Parsed_ClientStateXML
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
                // Same rule as ClientStateXML: any assignment flags the entry as dirty.
                IsDirty = true;
                OnPropertyChanged(() => Parsed_ClientStateXML);
            }
        }

        public SelectorModelCollection SelectorModel_Collection
        {
            get
            {

                // Created on demand, so callers can add selectors without a null check. Assigning
                // null is accepted, and the next read replaces it with a fresh empty collection.
                if (_Selector_ModelCollection == null)
                {
                    _Selector_ModelCollection = new SelectorModelCollection();
                }
                return _Selector_ModelCollection;
            }
            set
            {
                // Replacing the whole collection marks the entry dirty. Changes made inside the
                // existing collection do not go through this setter.
                _Selector_ModelCollection = value; IsDirty = true; OnPropertyChanged(() => SelectorModel_Collection);
            }
        }
    }
}
