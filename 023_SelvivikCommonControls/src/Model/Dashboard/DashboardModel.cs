using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using static Selvivik.Entities.Cookie_Container;

namespace Selvivik.CommonControls.Model.Dashboard
{
    /// <summary>
    /// Every setter calls OnPropertyChanged with its own property, and the setters of Parameters,
    /// the two state XML strings, Messages, BIModel, BIModel_Two and the prompt and selector
    /// collections also set IsDirty. The getters of the identity and XML string properties turn
    /// null into an empty string and store it, so callers can call string methods on them without a
    /// null check; the benchmark text properties return their fields as they are and can be null.
    /// </summary>
    public class DashboardModel : SelvivikViewModelBase
    {
        #region Fields

        private int _id;
        private string _name;
        private string _pageName;
        private string _pagePath;
        /// <summary>
        /// Starts as true, so a newly created dashboard is selected until a caller clears the flag.
        /// </summary>
        private bool _isSelected = true;
        private string _parameters;
        /// <summary>
        /// _clientStateXML holds the page state envelope as downloaded or assigned, while
        /// _parsed_clientStateXML holds the rewritten copy with selector choices that
        /// GetDashboardUrl(DashboardModel, BIModel) appends to the export request.
        /// </summary>
        private string _clientStateXML;
        private string _parsed_clientStateXML;
        private string _sap_Report_CUID;
        private string _description;
        private string _project_id;
        private string _workbook_id;
        private string _tab_user_id;
        private string _view_id;
        private string _SiteId;
        private string _tableau_content_url;
        private string _messages;
        private BIModel _bIModel;
        private BIModel _bIModel_Two;
        private PromptModelCollection _Prompt_BM_ModelCollection;
        private SelectorModelCollection _Selector_ModelCollection;
        private MicroPromptModelCollection _MicroSelector_ModelCollection;
        /// <summary>
        /// Cache behind Prompt_BM_ModelCollection_Table; the getter rebuilds it on every read, so a
        /// table stored through the setter lasts only until the next get.
        /// </summary>
        private DataTable _Prompt_BM_ModelCollection_Table;
        private BIModelCollection _UserCollection;
        /// <summary>
        /// Stays NotVerified until Verify, Benchmark, DashboardBenchmark or DownloadFileBytes
        /// assigns a result.
        /// </summary>
        private EStatus _access = EStatus.NotVerified;
        private EStatus _dataLoadStatus;
        private DashBoardRunTypes _DashboardBenchmarkType;
        private bool _isDirty;
        private bool _isSaved;
        private byte[] _benchmarkData;
        private string _benchmarkResult;
        private string _benchmarkUpdate;
        private string _Prompt_benchmarkResult;
        private string _Prompt_benchmarkUpdate;
        private string _Selectors_benchmarkResult;
        private string _Selectors_benchmarkUpdate;
        /// <summary>
        /// Cache for the status derived in final_status; the value None means it has to be derived
        /// again on the next read.
        /// </summary>
        private EStatus _final_status;
        private EStatus _Prompt_benchmark_status;
        private string _benchmarkLocation;
        /// <summary>
        /// Both times start at construction time, so BenchmarkRunDuration reads 0 until a run sets
        /// them.
        /// </summary>
        private DateTime? _benchmarkStartTime = DateTime.Now;
        private DateTime? _benchmarkEndTime = DateTime.Now;
        private double _benchmarkRunDuration;
        /// <summary>
        /// Created here so Settings is never null unless a caller assigns null; Benchmark writes
        /// TimeOut into it and every download and export call reads Settings.TimeOut from it.
        /// </summary>
        private DashboardSettings _settings = new DashboardSettings();
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                // Id also appears in the file name that CreateBenchmarkFile builds, between
                // _Benchmark_ and the end time.
                OnPropertyChanged(() => Id);
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Null becomes an empty string and is stored, so the field itself stops being null
                // after the first read.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Gets or sets the name of the page.
        /// </summary>
        /// <value>The name of the page.</value>
        public string PageName
        {
            get
            {
                // PageName is used in every catalog lookup and page URL; a missing name is passed
                // on as an empty string rather than null.
                if (string.IsNullOrEmpty(_pageName))
                {
                    _pageName = string.Empty;
                }
                return _pageName;
            }

            set
            {
                _pageName = value;
                OnPropertyChanged(() => PageName);
            }
        }

        /// <summary>
        /// Gets or sets the page path.
        /// </summary>
        /// <value>The path.</value>
        public string PagePath
        {
            get
            {
                // PagePath is the catalog folder of the page; the URL builders strip trailing '/'
                // from it, while Verify makes sure it ends with one.
                if (string.IsNullOrEmpty(_pagePath))
                {
                    _pagePath = string.Empty;
                }
                return _pagePath;
            }

            set
            {
                _pagePath = value;
                OnPropertyChanged(() => PagePath);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public string Parameters
        {
            get
            {
                // For BISoftware.MICROSTRATEGY this holds the prompt answer text that
                // DashboardBenchmark fetches, for BISoftware.TABLEAU it is URL-decoded before use,
                // and the page URL builders append it after an '&' without encoding.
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
                // Marks the model dirty because Parameters becomes part of every export and state
                // URL built from this model.
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the ClientState XML.
        /// </summary>
        /// <value>The ClientState XML.</value>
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
                // ExtractClientStateXMLColumnSelectorsurl, ExtractReportcidOfColumnSelectors and
                // ProcessClientStateXML() write a reformatted copy back through this setter, so
                // calling them also sets IsDirty.
                IsDirty = true;
                OnPropertyChanged(() => ClientStateXML);
            }
        }

        /// <summary>
        /// Gets or sets the Parsed ClientState XML.
        /// </summary>
        /// <value>The OBIEE page prefs xml.</value>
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
                // Written by ExtractAndProcessSelectors and appended without encoding as the
                // ClientStateXML parameter in GetDashboardUrl(DashboardModel, BIModel); an empty
                // value means no state is sent.
                _parsed_clientStateXML = value;
                IsDirty = true;
                OnPropertyChanged(() => Parsed_ClientStateXML);
            }
        }


        /// <summary>
        /// Gets or sets the sap_ report_ CUID.
        /// </summary>
        /// <value>The sap_ report_ CUID.</value>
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

            set
            {
                // Sent as objectID or documentID in the export URLs and passed to the export and
                // selector service calls for BISoftware.MICROSTRATEGY.
                _sap_Report_CUID = value;
                OnPropertyChanged(() => sap_Report_CUID);
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;
                }
                return _description;
            }

            set
            {
                _description = value;
                OnPropertyChanged(() => Description);
            }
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

            set
            {
                _project_id = value;
                OnPropertyChanged(() => Project_Id);
            }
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

            set
            {
                _workbook_id = value;
                OnPropertyChanged(() => Workbook_id);
            }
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

            set
            {
                _tab_user_id = value;
                OnPropertyChanged(() => Tab_User_id);
            }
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

            set
            {
                _view_id = value;
                OnPropertyChanged(() => View_id);
            }
        }

        public string SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_SiteId))
                {
                    _SiteId = string.Empty;
                }
                // Only the returned copy is trimmed; the stored field keeps any surrounding spaces
                // that the setter received.
                return _SiteId.Trim();
            }

            set
            {
                _SiteId = value;
                OnPropertyChanged(() => SiteId);
            }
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

            set
            {
                _tableau_content_url = value;
                OnPropertyChanged(() => tableau_content_url);
            }
        }

        /// <summary>
        /// Last excuted messages at server.
        /// </summary>
        public string Messages
        {
            get
            {
                if (string.IsNullOrEmpty(_messages))
                {
                    _messages = string.Empty;
                }
                // Each read trims the stored text as well as the returned copy, so the field holds
                // the trimmed form after any read.
                if (!string.IsNullOrEmpty(_messages))
                {
                    _messages = _messages.Trim();
                }
                return _messages;
            }

            set
            {
                _messages = value;
                IsDirty = true;
                OnPropertyChanged(() => Messages);
            }
        }

        /// <summary>
        /// Gets or sets the bi model.
        /// </summary>
        /// <value>The bi model.</value>
        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                // A null value is ignored: the current model stays in place and only the change
                // notification runs.
                if (value != null)
                {
                    // Stored first because the UserCollection getter below loads its list from
                    // BIModel.Mapping when no list is cached, and that must be the new model's
                    // mapping.
                    _bIModel = value;
                    if (UserCollection != null)
                    {
                        // Swaps the given object for the entry of the cached user list that has
                        // the same ActualUserName, UserName and Bi_namespace; if none matches,
                        // _bIModel becomes null and the fallback below runs.
                        _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                        IsDirty = true;
                    }
                    // Fallback: reload the user list for value.Mapping and match more loosely,
                    // first on ActualUserName with UserName, then on ActualUserName alone; if no
                    // entry matches, BIModel ends up null. When no user list can be obtained at
                    // all, the given object is kept as it is.
                    if (_bIModel == null && value != null && value.Mapping != null)
                    {
                        UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (UserCollection != null)
                        {
                            _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_bIModel == null)
                            {
                                _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            }
                            IsDirty = true;
                        }
                    }
                }
                OnPropertyChanged(() => BIModel);
            }
        }

        /// <summary>
        /// Gets or sets the bi model two.
        /// </summary>
        /// <value>The bi model two.</value>
        public BIModel BIModel_Two
        {
            get { return _bIModel_Two; }

            set
            {
                if (value != null)
                {
                    // A null value is ignored, so this setter cannot clear BIModel_Two.
                    _bIModel_Two = value;
                    IsDirty = true;
                }
                OnPropertyChanged(() => BIModel_Two);
            }
        }

        /// <summary>
        /// Gets or sets the prompt_ BM_ model collection.
        /// </summary>
        /// <value>The prompt_ BM_ model collection.</value>
        public PromptModelCollection Prompt_BM_ModelCollection
        {
            get
            {
                // Created on first read, so readers never get null; Benchmark and
                // DashboardPrompts_Benchmark clear and refill this same instance.
                if (_Prompt_BM_ModelCollection == null)
                {
                    _Prompt_BM_ModelCollection = new PromptModelCollection();
                }
                return _Prompt_BM_ModelCollection;
            }

            set
            {
                _Prompt_BM_ModelCollection = value;
                IsDirty = true;
                OnPropertyChanged(() => Prompt_BM_ModelCollection);
            }
        }

        /// <summary>
        /// Gets or sets the Selector model collection.
        /// </summary>
        /// <value>The Selector model collection.</value>
        public SelectorModelCollection SelectorModel_Collection
        {
            get
            {
                // Created on first read; ExtractSelectors clears and refills it,
                // DashboardClientXML walks its selected entries, and ProcessClientStateXML looks
                // up report names in it.
                if (_Selector_ModelCollection == null)
                {
                    _Selector_ModelCollection = new SelectorModelCollection();
                }
                return _Selector_ModelCollection;
            }
            set
            {
                _Selector_ModelCollection = value;
                IsDirty = true;
                OnPropertyChanged(() => SelectorModel_Collection);
            }
        }

        /// <summary>
        /// Gets or sets the Selector model collection.
        /// </summary>
        /// <value>The Selector model collection.</value>
        public MicroPromptModelCollection MicroSelector_ModelCollection
        {
            get
            {
                // Created on first read; ExtractMicroSelectors replaces it with a new collection,
                // and a non-empty list sends the BISoftware.MICROSTRATEGY export through the
                // service call in DashboardBenchmark.
                if (_MicroSelector_ModelCollection == null)
                {
                    _MicroSelector_ModelCollection = new MicroPromptModelCollection();
                }
                return _MicroSelector_ModelCollection;
            }
            set
            {
                _MicroSelector_ModelCollection = value;
                IsDirty = true;
                OnPropertyChanged(() => MicroSelector_ModelCollection);
            }
        }

        public DataTable Prompt_BM_ModelCollection_Table
        {
            get
            {
                // Rebuilds the table from the prompt collection on each read: Clone copies only
                // the columns, ImportRow copies each row, and the name is PageName followed by a
                // new Guid, so two reads give two separate tables with different names.
                if (Prompt_BM_ModelCollection != null)
                {
                    var tempTable = Prompt_BM_ModelCollection.PromptModelCollectionToDataTable();
                    _Prompt_BM_ModelCollection_Table = tempTable.Clone();
                    _Prompt_BM_ModelCollection_Table.TableName = PageName + Guid.NewGuid().ToString();
                    foreach (DataRow row in tempTable.Rows)
                    {
                        _Prompt_BM_ModelCollection_Table.ImportRow(row);
                    }
                }
                else
                {
                    _Prompt_BM_ModelCollection_Table = new DataTable(PageName + Guid.NewGuid().ToString());
                }
                return _Prompt_BM_ModelCollection_Table;
            }

            set
            {
                _Prompt_BM_ModelCollection_Table = value;
                OnPropertyChanged(() => Prompt_BM_ModelCollection_Table);
            }
        }

        /// <summary>
        /// Gets or sets the user collection.
        /// </summary>
        /// <value>The user collection.</value>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public BIModelCollection UserCollection
        {
            get
            {
                // Loaded lazily from TreeModelData for the current BIModel.Mapping and stays null
                // while BIModel or its Mapping is null; being left out of JSON and XML
                // serialization, it is loaded again here after a model is read back.
                if (_UserCollection == null && BIModel != null && BIModel.Mapping != null)
                {
                    _UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                }
                return _UserCollection;
            }

            set
            {
                _UserCollection = value;
                OnPropertyChanged(() => UserCollection);
            }
        }

        /// <summary>
        /// Gets or sets the access.
        /// </summary>
        /// <value>The access.</value>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public EStatus Access
        {
            // Left out of JSON and XML; Verify sets Found or NotFound, Benchmark and
            // DashboardBenchmark set Running, Pass, Fail or Error, and final_status combines it
            // with Prompt_benchmark_status.
            get { return _access; }
            set
            {
                _access = value;
                OnPropertyChanged(() => Access);
            }
        }

        /// <summary>
        /// Gets or sets the load status.
        /// </summary>
        /// <value>The status.</value>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public EStatus DataLoadStatus
        {
            get { return _dataLoadStatus; }

            set
            {
                _dataLoadStatus = value;
                OnPropertyChanged(() => DataLoadStatus);
            }
        }

        /// <summary>
        /// Gets or sets the dashboard benchmark type.
        /// </summary>
        /// <value>The report benchmark type.</value>
        public DashBoardRunTypes DashboardBenchmarkType
        {
            get
            {
                // Read by Benchmark: OnlyDashboard and OnlyPrompts limit the run to one step,
                // Default runs both, and any other value runs neither the export nor the prompt
                // step.
                return _DashboardBenchmarkType;
            }
            set
            {
                _DashboardBenchmarkType = value;
                OnPropertyChanged(() => DashboardBenchmarkType);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirty
        {
            get
            {
                // Set to true by content setters and at the end of the benchmark steps; no method
                // in this class sets it back to false.
                return _isDirty;
            }
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
            }
        }

        /// <summary>
        /// Indicates whether report has been saved.
        /// </summary>
        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }

        /// <summary>
        /// Gets or sets the report benchmark data.
        /// </summary>
        /// <value>The report benchmark data.</value>
        public byte[] BenchmarkData
        {
            get
            {
                // Raw bytes of the last export reply; DashboardBenchmark fills it and classifies
                // it, CreateBenchmarkFile writes it to disk.
                return _benchmarkData;
            }
            set
            {
                _benchmarkData = value;
                OnPropertyChanged(() => BenchmarkData);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark result.
        /// </summary>
        /// <value>The benchmark result.</value>
        public string BenchmarkResult
        {
            get
            {
                // Holds a message looked up by code in ErrorMessageCodeCollection, "Creating...."
                // while a run is in progress, or an empty string after a failed export step.
                return _benchmarkResult;
            }
            set
            {
                _benchmarkResult = value;
                OnPropertyChanged(() => BenchmarkResult);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark update.
        /// </summary>
        /// <value>The benchmark update.</value>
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
        /// Gets or sets the benchmark result.
        /// </summary>
        /// <value>The benchmark result.</value>
        public string Prompt_BenchmarkResult
        {
            get
            {
                return _Prompt_benchmarkResult;
            }
            set
            {
                _Prompt_benchmarkResult = value;
                OnPropertyChanged(() => Prompt_BenchmarkResult);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark update.
        /// </summary>
        /// <value>The benchmark update.</value>
        public string Prompt_BenchmarkUpdate
        {
            get
            {
                return _Prompt_benchmarkUpdate;
            }
            set
            {
                _Prompt_benchmarkUpdate = value;
                OnPropertyChanged(() => Prompt_BenchmarkUpdate);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark result.
        /// </summary>
        /// <value>The benchmark result.</value>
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

        /// <summary>
        /// Gets or sets the benchmark update.
        /// </summary>
        /// <value>The benchmark update.</value>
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
        /// Gets or sets the final_status.
        /// </summary>
        /// <value>The final_status .</value>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public EStatus final_status
        {
            get
            {
                // Derived only while the cache holds None. The two source states are joined as
                // text and the first rule that matches wins: Running without Stopped, then
                // Stopped, Error, Fail, Warning, None, otherwise Pass. Example:
                // Prompt_benchmark_status Pass with Access Error gives "Pass,Error", which yields
                // Error; "Pass,Found" matches no rule and yields Pass.
                if (_final_status == EStatus.None)
                {
                    var status = string.Empty;
                    status = Prompt_benchmark_status.ToString() + "," + Access.ToString();
                    if (status.Contains(EStatus.Running.ToString()) && !status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_status = EStatus.Running;
                    }
                    else if (status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_status = EStatus.Stopped;
                    }
                    else if (status.Contains(EStatus.Error.ToString()))
                    {
                        _final_status = EStatus.Error;
                    }
                    else if (status.Contains(EStatus.Fail.ToString()))
                    {
                        _final_status = EStatus.Fail;
                    }
                    else if (status.Contains(EStatus.Warning.ToString()))
                    {
                        _final_status = EStatus.Warning;
                    }
                    else if (status.Contains(EStatus.None.ToString()))
                    {
                        // A derived None leaves the cache at None, so the next read derives the
                        // value again.
                        _final_status = EStatus.None;
                    }
                    else
                    {
                        _final_status = EStatus.Pass;
                    }
                }
                return _final_status;
            }

            set
            {
                // Benchmark sets Running and then Pass or Error here while it runs, and None in
                // its finally block so that later reads derive the status from Access and
                // Prompt_benchmark_status.
                _final_status = value;
                OnPropertyChanged(() => final_status);
            }
        }

        /// <summary>
        /// Gets or sets the Prompt_benchmark_status.
        /// </summary>
        /// <value>The Selector status.</value>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public EStatus Prompt_benchmark_status
        {
            // Set by Benchmark and DashboardPrompts_Benchmark; left out of JSON and XML like
            // Access.
            get { return _Prompt_benchmark_status; }

            set
            {
                _Prompt_benchmark_status = value;
                OnPropertyChanged(() => Prompt_benchmark_status);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark location.
        /// </summary>
        /// <value>The benchmark location.</value>
        public string BenchmarkLocation
        {
            get
            {
                // Path of the file that CreateBenchmarkFile writes; Benchmark empties it when the
                // export step is skipped.
                return _benchmarkLocation;
            }
            set
            {
                _benchmarkLocation = value;
                OnPropertyChanged(() => BenchmarkLocation);
            }
        }

        /// <summary>
        /// Gets or sets the benchmark duration.
        /// </summary>
        /// <value>The benchmark duration.</value>
        [Newtonsoft.Json.JsonIgnore]
        public double BenchmarkRunDuration
        {
            get
            {
                // Recomputed from the two times on each read and rounded to two decimals, so an
                // end 3.4567 seconds after the start reads as 3.46.
                if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                {
                    _benchmarkRunDuration = Math.Round((BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds, 2);
                }
                return _benchmarkRunDuration;
            }
            set
            {
                _benchmarkRunDuration = value;
                // Moves BenchmarkEndTime to the start plus the given seconds, so assigning the
                // measured span, as Benchmark does, leaves the end time where it already was.
                BenchmarkEndTime = BenchmarkStartTime.Value.AddSeconds(value);
                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        private void SetDuration()
        {
            if (BenchmarkEndTime != null && BenchmarkStartTime != null)
            {
                BenchmarkRunDuration = (BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds;
            }
        }

        /// <summary>
        /// Gets or sets the benchmark start time.
        /// </summary>
        /// <value>The benchmark start time.</value>
        [Newtonsoft.Json.JsonIgnore]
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

        /// <summary>
        /// Gets or sets the benchmark end time.
        /// </summary>
        /// <value>The benchmark end time.</value>
        [Newtonsoft.Json.JsonIgnore]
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
            }
        }

        /// <summary>
        /// Gets or sets the settings for the dashboard
        /// </summary>
        public DashboardSettings Settings
        {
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

        #endregion Properties

        /// <summary>
        /// Gets the dashboard URL.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>dashboard URL.</returns>
        public string GetDashboardUrl(string action)
        {
            // Uses the part of BIModel.Url before '?', or of Additional_url when both
            // IsSeleniumConnection and UseCustomCredentials are true. PortalPath and Page go
            // through HttpUtility.UrlEncode, but Parameters and action are appended as given, with
            // action placed right after Parameters, so any separator between them must be part of
            // one of those strings. Example: base "x?y", PagePath "/a b" and PageName "P" give
            // "x?Dashboard&PortalPath=%2fa+b&ReportType=Dashboard&Page=P&" followed by Parameters
            // and action.
            string url = string.Empty;

            if (BIModel.IsSeleniumConnection == false || BIModel.UseCustomCredentials == false)
            {
                url = BIModel.Url.Split('?').FirstOrDefault() + "?Dashboard&PortalPath=" + System.Web.HttpUtility.UrlEncode(this.PagePath) + "&ReportType=Dashboard&Page=" + System.Web.HttpUtility.UrlEncode(this.PageName) + "&" + Parameters + action;
            }
            else
            {
                url = BIModel.Additional_url.Split('?').FirstOrDefault() + "?Dashboard&PortalPath=" + System.Web.HttpUtility.UrlEncode(this.PagePath) + "&ReportType=Dashboard&Page=" + System.Web.HttpUtility.UrlEncode(this.PageName) + "&" + Parameters + action;
            }
            return url;
        }

        /// <summary>
        /// Verifies if the dashboard exists under the specified path.
        /// </summary>
        public void Verify()
        {
            try
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Verifying " + this.PageName);
                // Ensures one '/' between folder and name; Path.Combine then joins them without
                // adding another separator.
                string page_path = this.PagePath.EndsWith("/") ? this.PagePath : this.PagePath + "/";
                var reportname = this.PageName;
                // Escapes the name for the catalog path: backslashes are doubled before slashes
                // are escaped, because the other order would double the backslashes just added for
                // the slashes. Example: A\B/C becomes A\\B\/C.
                if (reportname.Contains("\\"))
                {
                    reportname = reportname.Replace("\\", "\\\\");
                }
                if (reportname.Contains("/"))
                {
                    reportname = reportname.Replace("/", "\\/");
                }
                // Version5 selects the 10G catalog call and every other web service version the
                // 11G one; either way Access records only whether a catalog object came back.
                if (this.BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Selvivik.Data.Service_10G.CatalogObject catalogObject = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(this.BIModel, Path.Combine(page_path, reportname));
                    Access = catalogObject != null ? EStatus.Found : EStatus.NotFound;
                }
                else
                {
                    Selvivik.Data.Service_12C.CatalogObject catalogObject = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(this.BIModel, Path.Combine(page_path, reportname));
                    Access = catalogObject != null ? EStatus.Found : EStatus.NotFound;
                }

                if (this.Access == EStatus.Found)
                {
                    BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                else
                {
                    BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                Logger4Net.Write(LogLevel.Debug, this.PageName + " verified.");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                this.Access = EStatus.NotFound;
                BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            }
        }

        /// <summary>
        /// Benchmarks the specified timeout.
        /// </summary>
        /// <param name="timeOut">The timeout.</param>
        public void Benchmark(int timeOut)
        {
            // Resets the statuses and result texts to a running state before any work, so results
            // of an earlier run are not shown next to the new one.
            IsDirty = true;
            Messages = string.Empty;
            Access = EStatus.Running;
            Prompt_benchmark_status = EStatus.Running;
            // Forcing Running here also keeps the final_status getter from deriving a value until
            // the finally block sets None.
            final_status = EStatus.Running;
            BenchmarkResult = "Creating....";
            BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            this.Prompt_BenchmarkResult = "Creating....";
            this.Selectors_benchmarkResult = "Creating....";
            this.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            this.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Debug, "Benchmarking " + PageName);
                // Stored in Settings because the download and export calls read Settings.TimeOut
                // rather than this argument.
                Settings.TimeOut = timeOut;
                // Both times start equal, so a skipped export step yields a duration of 0 unless a
                // later step moves the end time.
                BenchmarkStartTime = DateTime.Now;
                BenchmarkEndTime = DateTime.Now;
                try
                {
                    // For BISoftware.OBIEE the selector state is prepared before the export so
                    // that GetDashboardUrl can append Parsed_ClientStateXML;
                    // BISoftware.MICROSTRATEGY runs its selector step inside DashboardBenchmark
                    // instead.
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        ExtractAndProcessSelectors();
                    }
                    if (this.DashboardBenchmarkType == DashBoardRunTypes.OnlyDashboard ||
                        this.DashboardBenchmarkType == DashBoardRunTypes.Default)
                    {
                        DashboardBenchmark();
                    }
                    else
                    {
                        // Any other run type skips the export but reports it as passed, and drops
                        // BenchmarkData and BenchmarkLocation from an earlier run.
                        this.BenchmarkData = null;
                        this.BenchmarkLocation = string.Empty;
                        this.Access = EStatus.Pass;
                        this.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        Messages += "Skipped dashboard benchmark." + Environment.NewLine;
                    }
                }
                catch (Exception)
                {
                    // A failure in the selector step or the export stays inside the run: Access
                    // becomes Error, the result text is cleared, and the prompt step below still
                    // runs.
                    this.BenchmarkResult = string.Empty;
                    this.Access = EStatus.Error;
                }
                finally
                {
                    // DashboardBenchmark sets BenchmarkEndTime after its download or export
                    // returns, so this duration covers the export; it is assigned through the
                    // setter, which recomputes the same end time from the start.
                    if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                    {
                        BenchmarkRunDuration = (BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds;
                    }
                }
                // Prompts are read only for BISoftware.OBIEE; every other server type is marked as
                // passed without a prompt step.
                if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (this.DashboardBenchmarkType == DashBoardRunTypes.OnlyPrompts ||
                        this.DashboardBenchmarkType == DashBoardRunTypes.Default)
                    {
                        DashboardPrompts_Benchmark();
                    }
                    else
                    {
                        // Skipping clears the prompt list, so prompts from an earlier run are not
                        // kept next to this run's result.
                        this.Messages += "Skipped prompts benchmark." + Environment.NewLine;
                        this.Prompt_BM_ModelCollection.Clear();
                        this.Prompt_benchmark_status = EStatus.Pass;
                        this.Prompt_BenchmarkResult = string.Empty;
                    }
                }
                else
                {
                    this.Prompt_benchmark_status = EStatus.Pass;
                    this.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                // With OnlyPrompts the export was skipped and both times were equal, so the end
                // time moves to now and the duration covers the prompt step instead.
                if (this.DashboardBenchmarkType == DashBoardRunTypes.OnlyPrompts)
                {
                    BenchmarkEndTime = DateTime.Now;
                    if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                    {
                        BenchmarkRunDuration = (BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds;
                    }
                }
                this.final_status = EStatus.Pass;
                Logger4Net.Write(LogLevel.Debug, PageName + " benchmarked.");
            }
            catch (Exception ex)
            {
                // Reached only when something outside the inner try fails, such as culture setup
                // or the prompt branch; Messages is replaced by the 0xBIV216 message followed by
                // the exception text.
                Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Logger4Net.WriteException(ex);
                this.final_status = EStatus.Error;
                // The alert is shown only when GlobalSharedData.Instance.IsServer is false, so a
                // server run only logs; it is handed to ApplicationDispatcher together with the
                // log entry.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV057").ToString());
                    });
                }
            }
            finally
            {
                // Sets None so that the next read of final_status derives the outcome from Access
                // and Prompt_benchmark_status, replacing the Pass or Error set above.
                this.final_status = EStatus.None;
                Messages = Messages.Trim();
                OnPropertyChanged(() => final_status);
            }
        }

        /// <summary>
        /// Dashboards the ClientState xml.
        /// </summary>
        public string DashboardClientXML(bool reprocess)
        {
            // Starts from the stored ClientStateXML and, for each selected choice three levels
            // down (selected column selector view, its selected selectors, their selected
            // choices), requests the page with the current state plus the choice's url_string,
            // then takes the state envelope of the reply as the state for the next request. The
            // choices are thus applied one after another and the result is the state after the
            // last one; with no selected choices the stored XML comes back unchanged.
            string url_string = String.Empty;
            string clientstatexml = ClientStateXML;
            byte[] data = null;
            foreach (SelectorModel report_name in this.SelectorModel_Collection)
            {

                foreach (ColumnViewSelector main_C_SelectorModel in report_name.ColumnViewSelector_Collection.Where(r => r.Is_Selected).AsEnumerable())
                {

                    foreach (ColumnViewSelector main_viewSelectorModel in main_C_SelectorModel.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                    {

                        foreach (ColumnViewSelector main_SelectorModel in main_viewSelectorModel.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                        {
                            data = null;
                            url_string = GetTempUrl(this, BIModel, clientstatexml, main_SelectorModel.url_string);
                            // Only BISoftware.OBIEE downloads anything; for other types data stays
                            // null and the branch below empties the state.
                            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                // Each request carries BIModel.Cookie and Settings.TimeOut and is
                                // sent with BIModelType.Dashboard.
                                data = Cookie_Container.Download11GFileBytes(url_string, BIModel.Cookie, this.Settings.TimeOut, BIModel, BIModelType.Dashboard);
                            }
                            if (data != null)
                            {
                                try
                                {
                                    using (var sr = new StreamReader(new MemoryStream(data), Encoding.UTF8))
                                    {
                                        string result = sr.ReadToEnd();
                                        result = result.Replace("\\u003c", "<").ToString();
                                        string envelopeStart = "sawst:envState";
                                        string opentag = "<" + envelopeStart;
                                        // envStart points just past "<sawst:envState", at its
                                        // attributes; if the tag is missing, IndexOf gives -1 and
                                        // envStart becomes 14, the tag length minus one.
                                        var envStart = result.IndexOf(opentag) + opentag.Length;
                                        var envEnd = result.IndexOf("</" + envelopeStart + ">", envStart);
                                        // With both tags found, the text between them has its \"
                                        // sequences unescaped and is wrapped again in the open and
                                        // close tags, giving a complete envState element.
                                        if (envEnd > envStart)
                                        {
                                            clientstatexml = result.Substring(envStart, envEnd - envStart).Replace("\\\"", "\"");
                                            clientstatexml = opentag + clientstatexml + "</" + envelopeStart + ">";
                                        }
                                        else
                                        {
                                            clientstatexml = opentag + clientstatexml + "</" + envelopeStart + ">";
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    continue;
                                }
                            }
                            else
                            {
                                // A failed download empties the state, so following requests in
                                // the loop go out without a ClientStateXML parameter until one
                                // succeeds.
                                clientstatexml = string.Empty;
                                continue;
                            }
                        }
                    }
                }
            }
            return clientstatexml;
        }

        /// <summary>
        /// Dashboards the ClientState xml.
        /// </summary>
        public string DashboardClientXML()
        {
            // Fetches the current state envelope of the page: GetTempUrl(this, BIModel) asks for
            // an extract with an empty format, and the sawst:envState element is cut out of the
            // reply as in the overload above. A reply without the closing tag makes Substring
            // throw, which is logged and leaves the result empty; non-OBIEE types also get an
            // empty result.
            byte[] data = null;
            var XmlData = string.Empty;

            var url_string = GetTempUrl(this, BIModel);

            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                data = Cookie_Container.Download11GFileBytes(url_string, BIModel.Cookie, this.Settings.TimeOut, BIModel, BIModelType.Dashboard);
            }
            if (data != null)
            {
                try
                {
                    using (var sr = new StreamReader(new MemoryStream(data), Encoding.UTF8))
                    {
                        string result = sr.ReadToEnd();
                        result = result.Replace("\\u003c", "<").ToString();
                        string envelopeStart = "sawst:envState";

                        string opentag = "<" + envelopeStart;
                        var envStart = result.IndexOf(opentag) + opentag.Length;
                        var envEnd = result.IndexOf("</" + envelopeStart + ">", envStart);
                        XmlData = result.Substring(envStart, envEnd - envStart).Replace("\\\"", "\"");
                        XmlData = opentag + XmlData + "</" + envelopeStart + ">";
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            else
            {
                XmlData = string.Empty;
            }

            return XmlData;
        }

        /// <summary>
        /// Dashboards the benchmark.
        /// </summary>
        private void DashboardBenchmark()
        {
            // Built before the branches; the BISoftware.TABLEAU branch does not use it, and for
            // that type GetDashboardUrl returns an empty string.
            string url_string = GetDashboardUrl(this, BIModel);

            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Uses BIModel.Cookie; the BISoftware.MICROSTRATEGY fallback below uses
                // Additional_cookie instead.
                BenchmarkData = Cookie_Container.Download11GFileBytes(url_string, BIModel.Cookie, this.Settings.TimeOut, BIModel, BIModelType.Dashboard);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                // The config value must name a MicroApi member exactly, since Enum.Parse is
                // case-sensitive; otherwise it throws and Benchmark records the export step as
                // Error.
                string webModel = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                MicroApi name = (MicroApi)Enum.Parse(typeof(MicroApi), webModel);
                // Prompt answers are fetched only when Parameters is blank. The URL was built
                // while Parameters was still empty, so the answers are appended here, with
                // promptAnswerMode=1 for the non-REST API; the text returned through promtxml is
                // added to Messages.
                if (string.IsNullOrEmpty(this.Parameters.Trim()))
                {
                    string promtxml = string.Empty;
                    // Assigned through the setter, so the answers are stored and later runs send
                    // them without fetching again.
                    this.Parameters = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(BIModel, true, this.sap_Report_CUID, ref promtxml);
                    this.Messages += promtxml;
                    if (name.ToString() == MicroApi.REST.ToString())
                    {
                        if (this.Parameters != null && !string.IsNullOrEmpty(this.Parameters.ToString()))
                        {
                            url_string = url_string + "&promptsAnswerXML=" + this.Parameters;
                        }
                    }
                    else if (this.Parameters != null && !string.IsNullOrEmpty(this.Parameters.ToString()))
                    {
                        url_string = url_string + "&promptAnswerMode=1&promptsAnswerXML=" + this.Parameters;
                    }
                }
                // Selector extraction runs before the clock restarts, so BenchmarkStartTime
                // measures only the export below.
                ExtractAndProcessSelectors();
                BenchmarkStartTime = DateTime.Now;
                bool microststrategy_Java_Export = false;
                // A value that bool.TryParse cannot read leaves the flag false.
                var result = bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroStrategyExportUsingJava"].ToString(), out microststrategy_Java_Export);
                if (microststrategy_Java_Export)
                {
                    var msg = string.Empty;
                    BenchmarkData = MicroStrategyServiceContext.Instance.GetMicroStrategyExportData(BIModel, true, this.sap_Report_CUID, ref msg, false, this.Parameters, this.MicroSelector_ModelCollection, "PDF");
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, msg);
                }
                else if (this.MicroSelector_ModelCollection.Count > 0)
                {
                    // The service export runs when the flag is set or any selectors exist, with
                    // the same arguments in both cases; only otherwise is the URL downloaded with
                    // Additional_cookie.
                    var msg = string.Empty;
                    BenchmarkData = MicroStrategyServiceContext.Instance.GetMicroStrategyExportData(BIModel, true, this.sap_Report_CUID, ref msg, false, this.Parameters, this.MicroSelector_ModelCollection, "PDF");
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, msg);
                }
                else
                {
                    BenchmarkData = Cookie_Container.Download11GFileBytes(url_string, BIModel.Additional_cookie, Settings.TimeOut, BIModel, BIModelType.Dashboard);
                }
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // With an empty PagePath nothing is exported here and the checks below run on
                // whatever BenchmarkData holds.
                if (!string.IsNullOrEmpty(this.PagePath))
                {
                    string[] delimiters_1 = new string[] { "/" };
                    string[] pagepath_delim_1 = this.PagePath.Split(delimiters_1, System.StringSplitOptions.None);
                    // A site shown as DEFAULT, in any letter case and with surrounding spaces, is
                    // passed as an empty site id.
                    string siteid = BIModel.Bi_namespace_display;
                    if (siteid.ToUpper().Trim() == "DEFAULT")
                    {
                        siteid = string.Empty;
                    }
                    string workbookid = string.Empty;
                    // The view path comes from the third and fifth '/'-separated parts of
                    // PagePath. Example: "/p/Book/v/Sheet" splits into "", "p", "Book", "v",
                    // "Sheet", giving "Book/Sheet" and then "Book/Sheet?:refresh=yes". With fewer
                    // than three parts workbookid stays empty and gets no suffix.
                    for (int count = 0; count < pagepath_delim_1.Length; count++)
                    {
                        if (count == 2)
                        {
                            workbookid = pagepath_delim_1[count];
                        }
                        if (count == 4)
                        {
                            workbookid = workbookid + "/" + pagepath_delim_1[count];
                        }
                    }
                    if (!string.IsNullOrEmpty(workbookid))
                    {
                        workbookid += "?:refresh=yes";
                    }

                    // Parameters are URL-decoded and appended after '&', so they are stored
                    // encoded; the same value is assigned back after the export, which sets
                    // IsDirty.
                    var tempPara = this.Parameters;
                    if (!string.IsNullOrEmpty(tempPara))
                    {
                        workbookid += "&" + HttpUtility.UrlDecode(tempPara);
                    }
                    var tempPath = string.Empty;
                    // The export goes to a new Guid-named .pdf in the Dashboard folder under
                    // ConfigurationHelper.AppDirectory, created when missing, so each run writes
                    // its own file.
                    var path_Dashboard = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                    if (!Directory.Exists(path_Dashboard))
                    {
                        Directory.CreateDirectory(path_Dashboard);
                    }
                    string ext = ".pdf";
                    Guid g = Guid.NewGuid();
                    var fileName = g.ToString() + ext;
                    tempPath = Path.Combine(path_Dashboard, fileName);
                    Uri uriBuilder = new Uri(BIModel.Url);

                    // Same choice as in the URL builders: Additional_url only when both
                    // IsSeleniumConnection and UseCustomCredentials are true.
                    if (BIModel.IsSeleniumConnection == false || BIModel.UseCustomCredentials == false)
                    {
                        uriBuilder = new Uri(BIModel.Url);
                    }
                    else
                    {
                        uriBuilder = new Uri(BIModel.Additional_url);
                    }
                    string address2 = uriBuilder.Scheme + Uri.SchemeDelimiter + uriBuilder.Host + ":" + uriBuilder.Port;


                    // Arguments go through QuoteCommandArgument; the logged copies put
                    // "<password>" where the password goes, so the log line differs from the
                    // command that actually runs.
                    string loginCommand = "tabcmd login -s " + address2 + " -u " + QuoteCommandArgument(BIModel.UserName) + " -p " + QuoteCommandArgument(BIModel.Password);
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "tabcmd login -s " + address2 + " -u " + QuoteCommandArgument(BIModel.UserName) + " -p " + "<password>" + " ");
                    string exportCommand = "tabcmd export -t " + QuoteCommandArgument(siteid) + " " + QuoteCommandArgument(workbookid) + " --fullpdf " + " -f " + "\"" + tempPath + "\"" + " --password " +
                            QuoteCommandArgument(BIModel.Password) + " --timeout " + this.Settings.TimeOut;

                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "tabcmd export -t " + QuoteCommandArgument(siteid) + " " + QuoteCommandArgument(workbookid) + " --fullpdf " + " -f " + "\"" + tempPath + "\"" + " --password " +
                            "\"" + "<password>" + "\"" + " --timeout " + this.Settings.TimeOut);
                    string logFile = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "TabCMD Log :");
                    // Both commands run in one cmd /C call joined by '&', which starts the export
                    // whether or not the login succeeded; their output is appended to Log.log in
                    // ConfigurationHelper.ExecutingDirectory, and TabCmdPath of the selected
                    // repository is passed on.
                    TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + loginCommand + " >> " + "\"" + logFile + "\"" + " & " + exportCommand + " >> " + "\"" + logFile + "\"" + " &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "TabCMD Log :");

                    // Throws when the export wrote no file, and Benchmark's inner catch then
                    // records Access as Error.
                    BenchmarkData = File.ReadAllBytes(tempPath);
                    this.Parameters = tempPara;
                }
            }

            // Set before the checks, so the duration Benchmark computes covers the download or
            // export but not the classification below.
            this.BenchmarkEndTime = DateTime.Now;

            if (BenchmarkData != null)
            {

                try
                {
                    // The bytes are decoded as UTF-8 text only to look at how the content starts.
                    using (var sr = new StreamReader(new MemoryStream(BenchmarkData), Encoding.UTF8))
                    {
                        string result = sr.ReadToEnd();
                        this.Access = EStatus.Pass;
                        // A reply that starts as an HTML document or a taskResponse, or that
                        // CheckHtml.ContainsHTML flags for BISoftware.OBIEE, counts as Error; with
                        // EnableHtmlWrite set to true in the config, the whole reply text is also
                        // logged at Info level.
                        if ((result.Trim().StartsWith("<!DOCTYPE")) || (result.Trim().StartsWith("<taskResponse")) ||
                            (BIModel.BI_Type.softwareType == BISoftware.OBIEE && CheckHtml.ContainsHTML(result.ToString().Trim())))
                        {
                            bool _enableHtmlWrite = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out _enableHtmlWrite);
                            if (_enableHtmlWrite)
                            {
                                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, result.ToString());
                            }
                            Access = EStatus.Error;
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        }
                        else if (result.StartsWith("%PDF"))
                        {
                            // Text extracted from the PDF is checked by CheckHtml.CheckPDFErrors;
                            // when extraction yields nothing, the decoded file text is checked
                            // instead. A match marks Fail and appends the 0xBIV374 message,
                            // otherwise the PDF passes.
                            string text = PDFText.GetTextFromPDF(BenchmarkData);
                            if (string.IsNullOrEmpty(text))
                            {
                                text = result;
                            }
                            if (CheckHtml.CheckPDFErrors(text))
                            {
                                Access = EStatus.Fail;
                                Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                            }
                            else
                            {
                                Access = EStatus.Pass;
                            }
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else
                        {
                            // Anything that is neither an error page nor a PDF also counts as
                            // Error, with the same optional logging of the reply text.
                            bool _enableHtmlWrite = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out _enableHtmlWrite);
                            if (_enableHtmlWrite)
                            {
                                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, result.ToString());
                            }
                            Access = EStatus.Error;
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while decoding or checking the data counts as Error, and the
                    // exception message is appended to the 0xBIV216 message in Messages.
                    Logger4Net.WriteException(ex);
                    this.Access = EStatus.Error;
                    BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + ex.Message;
                }
            }
            else
            {
                // No data at all counts as Error as well.
                Access = EStatus.Error;
                BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
            }
            BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            IsDirty = true;
        }

        /// <summary>
        /// Wraps a value in double quotes after removing any double quotes inside it; null becomes
        /// an empty pair of quotes. Example: a"b c becomes "ab c" with the outer quotes.
        /// </summary>
        private static string QuoteCommandArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }

        private string CompareTextCommand(string comamnd, string argument)
        {
            string result = string.Empty;
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo("\"" + comamnd + "\"", argument);
                result = RunCommands.GetCommandOutputSimple(processStartInfo, true);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Dashboards the prompts_ benchmark.
        /// </summary>
        public void DashboardPrompts_Benchmark()
        {
            try
            {
                // Rebuilds Prompt_BM_ModelCollection: reads the dashboard page, finds each
                // sawd:globalFilterView, loads the prompt object named by its path attribute,
                // takes the filter view's saw:text as display name, and adds what ParsePrompt
                // returns. The Version5 branch uses the 10G catalog calls, the other branch the
                // 11G ones.
                ApplicationDispatcher.Instance.Dispatch(() => { Prompt_BM_ModelCollection.Clear(); });
                var reportname = this.PageName;
                // Same name escaping as Verify: backslashes are doubled first, then slashes are
                // escaped.
                if (reportname.Contains("\\"))
                {
                    reportname = reportname.Replace("\\", "\\\\");
                }
                if (reportname.Contains("/"))
                {
                    reportname = reportname.Replace("/", "\\/");
                }
                if (BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Selvivik.Data.Service_10G.CatalogObject pageCatalogObject = null;
                    pageCatalogObject = BIServiceContext.Instance.GetCatalogObject_10G(BIModel, System.IO.Path.Combine(PagePath, reportname));
                    var xmlData = string.Empty;
                    if (pageCatalogObject != null)
                    {
                        xmlData = pageCatalogObject.catalogObject;
                        xmlData = ReAlignxml(xmlData);
                        Logger4Net.Write(LogLevel.Debug, "Xml while getting dashboard prompts benchmark : " + "\r\n");
                        Logger4Net.Write(LogLevel.Debug, ReAlignxml(xmlData));
                        // Entity expansion is limited to 1024 characters; a document that expands
                        // further makes the reader throw, which ends the step as Error in the
                        // catch below.
                        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                        settings.XmlResolver = null;
                        settings.ProhibitDtd = false;
                        settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                        settings.MaxCharactersFromEntities = 1024;
                        // Every '&' becomes the reference &#38; so raw ampersands can be parsed. A
                        // stored "&amp;" becomes "&#38;amp;", reads back as "&amp;", and the
                        // Replace calls on each value turn it into "&"; a raw "R&D" reads back
                        // directly as "R&D".
                        xmlData = xmlData.Replace("&", "&#38;");
                        var xmlReader = System.Xml.XmlReader.Create(new StringReader(xmlData), settings);
                        Prompt_BM_ModelCollection.Clear();
                        // ReadOuterXml in the match branch moves the reader past the whole
                        // element, so only the other branch calls Read; MoveToContent skips
                        // declarations, comments and whitespace before each test.
                        while (!xmlReader.EOF)
                        {
                            xmlReader.MoveToContent();
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "sawd:globalFilterView")
                            {
                                if (xmlReader.HasAttributes)
                                {
                                    // tempDisplay ends up as the last saw:text inside the filter
                                    // view, or empty if there is none, and is given to ParsePrompt
                                    // as the page name of every prompt it finds.
                                    var tempDisplay = string.Empty;
                                    var path = System.Convert.ToString(xmlReader.GetAttribute("path")).Replace("&#38", "&").Replace("&amp;", "&");
                                    var sreader = System.Xml.XmlReader.Create(new StringReader(xmlReader.ReadOuterXml()), settings);
                                    using (var textReader = sreader)
                                    {
                                        while (textReader.Read())
                                        {
                                            if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "saw:text")
                                            {
                                                string label = textReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                tempDisplay = label;
                                            }
                                        }
                                    }
                                    Selvivik.Data.Service_10G.CatalogObject reportCatalogObject = null;
                                    // A prompt object that cannot be loaded is skipped; only a
                                    // missing dashboard page fails the step.
                                    reportCatalogObject = BIServiceContext.Instance.GetCatalogObject_10G(BIModel, path);

                                    var promptsxml = string.Empty;
                                    if (reportCatalogObject != null)
                                    {
                                        promptsxml = reportCatalogObject.catalogObject;
                                        promptsxml = ReAlignxml(promptsxml);
                                        Logger4Net.Write(LogLevel.Debug, "Xml while getting dashboard prompts benchmark : " + "\r\n");
                                        Logger4Net.Write(LogLevel.Debug, ReAlignxml(promptsxml));
                                        if (!string.IsNullOrEmpty(promptsxml))
                                        {
                                            var _tempCollection = ParsePrompt(promptsxml, tempDisplay);
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                Prompt_BM_ModelCollection.Add(_tempCollection);
                                                OnPropertyChanged(() => Prompt_BM_ModelCollection);
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                    else
                    {
                        // Without the page object nothing can be read, so the step is marked
                        // Error, a line is added to Messages and the method returns.
                        Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        Prompt_benchmark_status = EStatus.Error;
                        Messages = Messages + Environment.NewLine + "Unable to benchmark prompts.";
                        return;
                    }
                }
                else
                {
                    Selvivik.Data.Service_12C.CatalogObject pageCatalogObject = null;
                    pageCatalogObject = BIServiceContext.Instance.GetCatalogObject_11G(BIModel, System.IO.Path.Combine(PagePath, reportname));
                    var xmlData = string.Empty;
                    if (pageCatalogObject != null)
                    {
                        xmlData = pageCatalogObject.catalogObject;
                        xmlData = ReAlignxml(xmlData);
                        Logger4Net.Write(LogLevel.Debug, "Xml while getting dashboard prompts benchmark : " + "\r\n");
                        Logger4Net.Write(LogLevel.Debug, ReAlignxml(xmlData));
                        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                        settings.XmlResolver = null;
                        settings.ProhibitDtd = false;
                        settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                        settings.MaxCharactersFromEntities = 1024;
                        xmlData = xmlData.Replace("&", "&#38;");
                        var xmlReader = System.Xml.XmlReader.Create(new StringReader(xmlData), settings);
                        ApplicationDispatcher.Instance.Dispatch(() => { Prompt_BM_ModelCollection.Clear(); });
                        while (!xmlReader.EOF)
                        {
                            xmlReader.MoveToContent();
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "sawd:globalFilterView")
                            {
                                if (xmlReader.HasAttributes)
                                {
                                    var tempDisplay = string.Empty;
                                    var path = System.Convert.ToString(xmlReader.GetAttribute("path")).Replace("&#38", "&").Replace("&amp;", "&");
                                    var sreader = System.Xml.XmlReader.Create(new StringReader(xmlReader.ReadOuterXml()), settings);
                                    using (var textReader = sreader)
                                    {
                                        while (textReader.Read())
                                        {
                                            if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "saw:text")
                                            {
                                                string label = textReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                tempDisplay = label;
                                            }
                                        }
                                    }
                                    Selvivik.Data.Service_12C.CatalogObject reportCatalogObject = null;
                                    reportCatalogObject = BIServiceContext.Instance.GetCatalogObject_11G(BIModel, path);

                                    var promptsxml = string.Empty;
                                    if (reportCatalogObject != null)
                                    {
                                        promptsxml = reportCatalogObject.catalogObject;
                                        promptsxml = ReAlignxml(promptsxml);
                                        Logger4Net.Write(LogLevel.Debug, "Xml while getting dashboard prompts benchmark : " + "\r\n");
                                        Logger4Net.Write(LogLevel.Debug, ReAlignxml(promptsxml));
                                        if (!string.IsNullOrEmpty(promptsxml))
                                        {
                                            var _tempCollection = ParsePrompt(promptsxml, tempDisplay);
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                Prompt_BM_ModelCollection.Add(_tempCollection);
                                                OnPropertyChanged(() => Prompt_BM_ModelCollection);
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                    else
                    {
                        Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        Prompt_benchmark_status = EStatus.Error;
                        Messages = Messages + Environment.NewLine + "Unable to benchmark prompts.";
                        return;
                    }
                }
                // Reached once the page was read, even if no filter view or prompt was found.
                Prompt_benchmark_status = EStatus.Pass;
                Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                IsDirty = true;
            }
            catch (Exception ex)
            {
                // Also catches what ParsePrompt rethrows when prompt data cannot be fetched, so a
                // single failing query marks the whole prompt step as Error.
                Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                Prompt_benchmark_status = EStatus.Error;
                Logger4Net.WriteException(ex);
            }
            Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
        }

        public async void CreateSelectorsBenchmark()
        {
            // Rebuilds the selector lists on demand, outside Benchmark. The method contains no
            // await, so it runs to the end on the caller's thread before returning; its failures
            // are caught below and never reach the caller.
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            this.Selectors_benchmarkResult = "Creating....";
            this.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            try
            {
                if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // The state is fetched only when none is stored, and a failure there is only
                    // logged before ExtractSelectors runs.
                    if (string.IsNullOrEmpty(this.ClientStateXML))
                    {
                        try
                        {
                            this.ClientStateXML = this.DashboardClientXML();
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }
                    ExtractSelectors();
                }
                else
                {
                    // Every server type other than BISoftware.OBIEE goes to ExtractMicroSelectors.
                    ExtractMicroSelectors();
                }
                IsDirty = true;
            }
            catch (Exception exe)
            {
                Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + exe.Message;
                Logger4Net.WriteException(exe);
            }
        }

        public void ExtractAndProcessSelectors()
        {
            // Prepares Parsed_ClientStateXML for the export. An existing selector list is kept, so
            // choices marked with Is_Selected survive; selectors are extracted only when the list
            // is empty and a ClientStateXML is stored.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (!string.IsNullOrEmpty(ClientStateXML))
                {

                    if (this.SelectorModel_Collection.Count <= 0)
                    {
                        ExtractSelectors();
                    }
                    else
                    {
                        this.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        this.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    }
                }
                else
                {
                    // Without stored state no selectors are extracted and the 0xBIV257 message
                    // becomes the selector result.
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                    Selectors_benchmarkUpdate = string.Empty;
                }
                // With selectors present, DashboardClientXML(true) applies each selected choice on
                // the server and ProcessClientStateXML rewrites the resulting state with the
                // chosen views and columns; if that throws, the stored ClientStateXML is rewritten
                // instead.
                if (SelectorModel_Collection.Count > 0)
                {
                    try
                    {
                        string myxml = DashboardClientXML(true);
                        Parsed_ClientStateXML = ProcessClientStateXML(myxml);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        Parsed_ClientStateXML = ProcessClientStateXML();
                    }
                }
                else
                {
                    // No selectors means GetDashboardUrl adds no ClientStateXML parameter.
                    Parsed_ClientStateXML = string.Empty;
                }
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                // Extracted only when the list is empty, so existing choices survive.
                if (this.MicroSelector_ModelCollection.Count <= 0)
                {
                    ExtractMicroSelectors();
                }
                else
                {
                    this.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    this.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
            }
        }

        /// <summary>
        /// Extracts the selectors.
        /// </summary>
        public void ExtractSelectors()
        {
            try
            {
                // Clears the list and rebuilds it from the catalog: the page object is resolved as
                // in Verify, GetDashboardChildren lists the page's children, and each child's XML
                // is scanned for view selectors (saw:viewSelector) and column selector views
                // (saw:columnSelectorView). A child becomes a SelectorModel only if it yields at
                // least one of either.
                ApplicationDispatcher.Instance.Dispatch(() => { SelectorModel_Collection.Clear(); });
                object catalogObject = null;
                var reportname = PageName;
                if (reportname.Contains("\\"))
                {
                    reportname = reportname.Replace("\\", "\\\\");
                }
                if (reportname.Contains("/"))
                {
                    reportname = reportname.Replace("/", "\\/");
                }
                if (BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    catalogObject = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(BIModel, System.IO.Path.Combine(this.PagePath, reportname));
                }
                else
                {
                    catalogObject = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(BIModel, System.IO.Path.Combine(this.PagePath, reportname));
                }
                Selvivik.Entities.BIModel CollectionChildren = Selvivik.Data.BIServiceContext.Instance.GetDashboardChildren(this.BIModel, catalogObject);

                int Selector_count = 0;
                // A page without children leaves the list empty and the selector result empty, and
                // the method returns.
                if (CollectionChildren.Children.Count > 0)
                {
                    foreach (Selvivik.Entities.BIModel child in CollectionChildren.Children)
                    {
                        SelectorModel Selector_Model = new SelectorModel();
                        Selector_Model.Id = Selector_count;
                        Selector_Model.Report_Name = child.Name;
                        string page_xml = string.Empty;
                        if (BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                        {
                            // Each child is loaded by its Paths value with the same version
                            // switch; a child that cannot be loaded leaves page_xml empty.
                            var dashboard = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(BIModel, child.Paths);
                            if (dashboard != null)
                            {
                                page_xml = dashboard.catalogObject;
                            }
                        }
                        else
                        {
                            var dashboard = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(BIModel, child.Paths);
                            if (dashboard != null)
                            {
                                page_xml = dashboard.catalogObject;
                            }
                        }
                        // The child XML is reformatted and every '&' becomes &#38;, as in
                        // DashboardPrompts_Benchmark, so values are cleaned with the same Replace
                        // calls after reading.
                        page_xml = ReAlignxml(page_xml);

                        var settings = new System.Xml.XmlReaderSettings();
                        settings.XmlResolver = null;
                        settings.ProhibitDtd = false;
                        settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                        settings.MaxCharactersFromEntities = 1024;
                        page_xml = page_xml.Replace("&", "&#38;");

                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Xml while getting selectors : " + "\r\n");
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, ReAlignxml(page_xml));
                        var spagexml = System.Xml.XmlReader.Create(new StringReader(page_xml), settings);

                        // viewSelector_Collection gathers the view items of this child,
                        // main_ColumnviewSelector_Collection its column selector views.
                        ViewSelectorCollection viewSelector_Collection = new ViewSelectorCollection();
                        ColumnViewSelectorCollection main_ColumnviewSelector_Collection = new ColumnViewSelectorCollection();

                        while (!spagexml.EOF)
                        {
                            spagexml.MoveToContent();
                            // Element names are compared trimmed and lower-cased, so saw:view,
                            // saw:viewItem and the others match in any letter case.
                            if (spagexml.NodeType == XmlNodeType.Element && (spagexml.Name.Trim().ToLower() == "saw:view"))
                            {
                                if (spagexml.HasAttributes)
                                {
                                    var tempView = string.Empty;
                                    tempView = System.Convert.ToString(spagexml.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                    if (tempView != null && tempView.Trim().ToLower() == "saw:viewselector")
                                    {
                                        // Each saw:viewItem inside the view selector becomes a
                                        // ViewSelector; the copied element is read node by node
                                        // with Read after each test.
                                        var espagexml = System.Xml.XmlReader.Create(new StringReader(spagexml.ReadOuterXml()), settings);

                                        while (!espagexml.EOF)
                                        {
                                            espagexml.MoveToContent();
                                            if (espagexml.NodeType == XmlNodeType.Element && (espagexml.Name.Trim().ToLower() == "saw:viewitem"))
                                            {
                                                if (espagexml.HasAttributes)
                                                {
                                                    ViewSelector viewSelectorModel = new ViewSelector();
                                                    viewSelectorModel.Id = System.Convert.ToString(espagexml.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                                    viewSelectorModel.ViewName = viewSelectorModel.Id;

                                                    // The part before the first '!' is looked up by enum
                                                    // description in ViewSelectorType, and items that
                                                    // map to NONE are left out. Example: an item named
                                                    // tableView!1 gives tableView; the whole name stays
                                                    // as Id and ViewName, which ProcessClientStateXML
                                                    // writes as selectedView.
                                                    var viewTypeString = viewSelectorModel.Id.Split(new string[] { "!" }, StringSplitOptions.RemoveEmptyEntries)[0].ToString();
                                                    viewSelectorModel.ViewSelector_Type = EnumHelper.GetEnumValueFromDescription<ViewSelectorType>(viewTypeString);

                                                    if (viewSelectorModel.ViewSelector_Type != ViewSelectorType.NONE)
                                                    {
                                                        // The label is "<type>--<caption>" when
                                                        // ExtractViewLabel finds a caption for the view with
                                                        // that id, otherwise just the type name.
                                                        string viewLabel = ExtractViewLabel(page_xml, viewSelectorModel.Id);

                                                        if (!string.IsNullOrEmpty(viewLabel.Trim()))
                                                        {
                                                            viewSelectorModel.Label = viewSelectorModel.ViewSelector_Type.ToString() + "--" + viewLabel.ToString();
                                                        }
                                                        else
                                                        {
                                                            viewSelectorModel.Label = viewSelectorModel.ViewSelector_Type.ToString();
                                                        }

                                                        viewSelector_Collection.Add(viewSelectorModel);
                                                    }
                                                }
                                            }
                                            espagexml.Read();
                                        }
                                    }
                                    else if (tempView != null && tempView.Trim().ToLower() == "saw:columnselectorview")
                                    {
                                        // One ColumnViewSelector per column selector view; its
                                        // children are the selectors, and each selector's children
                                        // are the column choices.
                                        ColumnViewSelector main_ViewSelector = new ColumnViewSelector();
                                        var label = string.Empty;

                                        if (spagexml.HasAttributes)
                                        {
                                            // The name attribute becomes both ColumnViewName and
                                            // Label; the Label is reused in the choice URLs and as
                                            // the v: container id that ProcessClientStateXML
                                            // writes.
                                            var tempName = System.Convert.ToString(spagexml.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                            main_ViewSelector.ColumnViewName = tempName;
                                            main_ViewSelector.Label = tempName;
                                        }


                                        var temp_positionCounter = 0;
                                        var espagexml = System.Xml.XmlReader.Create(new StringReader(spagexml.ReadOuterXml()), settings);

                                        while (!espagexml.EOF)
                                        {
                                            espagexml.MoveToContent();
                                            if (espagexml.NodeType == XmlNodeType.Element && (espagexml.Name.Trim().ToLower() == "saw:selector"))
                                            {
                                                if (espagexml.HasAttributes)
                                                {
                                                    ColumnViewSelector C_SelectorModel = new ColumnViewSelector();
                                                    ColumnViewSelectorCollection viewSelector_Collection_Cv = new ColumnViewSelectorCollection();
                                                    // label holds the selector's columnID; labelval
                                                    // becomes the last saw:value or saw:text inside its
                                                    // saw:caption, or Label_<n>, where n counts the
                                                    // selectors of this view from 0. Example: a second
                                                    // selector without caption gets Label_1.
                                                    label = System.Convert.ToString(espagexml.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&");
                                                    string labelval = string.Empty;
                                                    var mxpagexml = System.Xml.XmlReader.Create(new StringReader(espagexml.ReadOuterXml()), settings);

                                                    while (mxpagexml.Read())
                                                    {
                                                        if (mxpagexml.NodeType == XmlNodeType.Element && (mxpagexml.Name.Trim().ToLower() == "saw:caption"))
                                                        {
                                                            var has = mxpagexml.HasAttributes;
                                                            var exmpagexml = System.Xml.XmlReader.Create(new StringReader(mxpagexml.ReadOuterXml()), settings);

                                                            while (exmpagexml.Read())
                                                            {
                                                                if (exmpagexml.NodeType == XmlNodeType.Element)
                                                                {
                                                                    if (exmpagexml.Name == "saw:value" || exmpagexml.Name == "saw:text")
                                                                    {
                                                                        string comp_name = exmpagexml.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                        labelval = comp_name;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if (string.IsNullOrEmpty(labelval))
                                                    {
                                                        labelval = "Label_" + temp_positionCounter.ToString();
                                                    }
                                                    C_SelectorModel.Id = label;
                                                    C_SelectorModel.ColumnViewName = labelval;
                                                    C_SelectorModel.Parent_Label = main_ViewSelector.Label;
                                                    C_SelectorModel.Label = labelval;
                                                    temp_positionCounter = temp_positionCounter + 1;
                                                    // Scans the whole page again for the saw:column
                                                    // whose columnID equals the selector's, and takes
                                                    // each nested saw:column whose sawx:expr is a
                                                    // sawx:sqlExpression as one choice.
                                                    var kspagexml = System.Xml.XmlReader.Create(new StringReader(page_xml), settings);

                                                    while (!kspagexml.EOF)
                                                    {
                                                        kspagexml.MoveToContent();
                                                        if (kspagexml.NodeType == XmlNodeType.Element && (kspagexml.Name.Trim().ToLower() == "saw:column"))
                                                        {
                                                            if (kspagexml.HasAttributes)
                                                            {
                                                                var columnid = System.Convert.ToString(kspagexml.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&");
                                                                if (columnid == label)
                                                                {
                                                                    var col_position = 0;
                                                                    var lxpagexml = System.Xml.XmlReader.Create(new StringReader(kspagexml.ReadInnerXml()), settings);

                                                                    while (!lxpagexml.EOF)
                                                                    {
                                                                        lxpagexml.MoveToContent();
                                                                        if (lxpagexml.NodeType == XmlNodeType.Element && (lxpagexml.Name.Trim().ToLower() == "saw:column"))
                                                                        {
                                                                            var input = lxpagexml.ReadOuterXml();
                                                                            var xpagexml = System.Xml.XmlReader.Create(new StringReader(input), settings);

                                                                            while (!xpagexml.EOF)
                                                                            {
                                                                                xpagexml.MoveToContent();
                                                                                if (xpagexml.NodeType == XmlNodeType.Element && (xpagexml.Name.Trim().ToLower() == "sawx:expr"))
                                                                                {
                                                                                    if (xpagexml.HasAttributes)
                                                                                    {
                                                                                        var scolxml = System.Convert.ToString(xpagexml.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                                                                        if (!string.IsNullOrEmpty(scolxml) && scolxml.ToLower().Trim() == "sawx:sqlexpression")
                                                                                        {
                                                                                            ColumnViewSelector viewSelectorModel_Cv = new ColumnViewSelector();
                                                                                            viewSelectorModel_Cv.Id = label;
                                                                                            // col_position counts only accepted choices,
                                                                                            // starting at 0; the URL sends it plus one as P5.
                                                                                            viewSelectorModel_Cv.position = col_position;
                                                                                            var ColumnViewName = xpagexml.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                                            viewSelectorModel_Cv.ColumnViewName = ColumnViewName;
                                                                                            // A choice's Parent_Label is "<view label>_<selector
                                                                                            // label>".
                                                                                            viewSelectorModel_Cv.Parent_Label = main_ViewSelector.Label + "_" + labelval;
                                                                                            // The choice URL is the SelectColumnChoice prefix
                                                                                            // from the stored state, the cid of this child's
                                                                                            // container, the compound view path, the selector's
                                                                                            // column id and position. Example: prefix
                                                                                            // "&Action=SelectColumnChoice&ViewID=t~p~", cid "c",
                                                                                            // view label "csv!1", column "k" and position 0 give
                                                                                            // "&Action=SelectColumnChoice&ViewID=t~p~c~v:compoundView!1~v:csv!1&P4=k&P5=1".
                                                                                            // With an empty prefix the URL stays empty.
                                                                                            string urlstring = ExtractClientStateXMLColumnSelectorsurl();
                                                                                            if (!string.IsNullOrEmpty(urlstring))
                                                                                            {
                                                                                                urlstring = urlstring + ExtractReportcidOfColumnSelectors(child.Name);
                                                                                                urlstring = urlstring + "~v:compoundView!1~v:" + main_ViewSelector.Label + "&P4=" + viewSelectorModel_Cv.Id + "&P5=" + (viewSelectorModel_Cv.position + 1);
                                                                                            }

                                                                                            viewSelectorModel_Cv.url_string = urlstring;
                                                                                            // The label comes from the column heading text;
                                                                                            // without one it is the last dot-separated part of
                                                                                            // the expression with quotes trimmed, so "T"."Year"
                                                                                            // gives Year.
                                                                                            var ResultPattern = GetLabel(input);
                                                                                            if (!string.IsNullOrEmpty(ResultPattern))
                                                                                            {
                                                                                                viewSelectorModel_Cv.Label = ResultPattern;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                string[] delimiter = { "." };
                                                                                                string[] spli = ColumnViewName.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                                                                                                if (spli.Length > 0)
                                                                                                {
                                                                                                    viewSelectorModel_Cv.Label = spli[spli.Length - 1].Trim(new char[] { '"' });
                                                                                                }
                                                                                            }
                                                                                            // Choices with a blank label are dropped and do not
                                                                                            // advance col_position.
                                                                                            if (!string.IsNullOrEmpty(viewSelectorModel_Cv.Label.Trim()))
                                                                                            {
                                                                                                viewSelector_Collection_Cv.Add(viewSelectorModel_Cv);
                                                                                                col_position = col_position + 1;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                xpagexml.Read();
                                                                            }
                                                                        }
                                                                        lxpagexml.Read();
                                                                    }
                                                                }
                                                            }
                                                            kspagexml.Read();
                                                        }
                                                        else
                                                        {
                                                            kspagexml.Read();
                                                        }
                                                    }
                                                    // The first choice of each selector, and below the
                                                    // first selector of each view, is marked selected,
                                                    // so ProcessClientStateXML has a choice to write
                                                    // without user input.
                                                    if (viewSelector_Collection_Cv.Count > 0)
                                                    {
                                                        viewSelector_Collection_Cv.FirstOrDefault().Is_Selected = true;
                                                    }
                                                    C_SelectorModel.Child_Collection = viewSelector_Collection_Cv;
                                                    main_ViewSelector.Child_Collection.Add(C_SelectorModel);
                                                }
                                                if (main_ViewSelector.Child_Collection.Count > 0)
                                                {
                                                    main_ViewSelector.Child_Collection.FirstOrDefault().Is_Selected = true;
                                                }
                                            }
                                            espagexml.Read();
                                        }
                                        main_ColumnviewSelector_Collection.Add(main_ViewSelector);
                                    }
                                }
                                spagexml.Read();
                            }
                            else
                            {
                                spagexml.Read();
                            }
                        }

                        // The lists are finished inside the dispatched action, where the first
                        // view item and the first column selector view are marked selected and the
                        // child is added only if it has any of them; Selector_count, and with it
                        // the next model's Id, advances only for added children.
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            if (viewSelector_Collection.Count > 0)
                            {
                                viewSelector_Collection.FirstOrDefault().Is_Selected = true;
                            }
                            Selector_Model.ViewSelector_Collection = viewSelector_Collection;
                            if (main_ColumnviewSelector_Collection.Count > 0)
                            {
                                main_ColumnviewSelector_Collection.FirstOrDefault().Is_Selected = true;
                            }
                            Selector_Model.ColumnViewSelector_Collection = main_ColumnviewSelector_Collection;
                            if (Selector_Model.ViewSelector_Collection.Count > 0 ||
                                Selector_Model.ColumnViewSelector_Collection.Count > 0)
                            {
                                SelectorModel_Collection.Add(Selector_Model);
                                Selector_count = Selector_count + 1;
                            }
                        });
                    }
                }
                else
                {
                    Selectors_benchmarkResult = string.Empty;
                    return;
                }
                // The result text tells whether any child was added.
                if (SelectorModel_Collection.Count > 0)
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                else
                {
                    Selectors_benchmarkResult = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Any failure keeps the selectors added so far and empties the result text.
                Selectors_benchmarkResult = string.Empty;
                Logger4Net.WriteException(ex);
            }
            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
        }

        public void ExtractMicroSelectors()
        {
            try
            {
                // Replaces MicroSelector_ModelCollection with a copy of what the service returns
                // for sap_Report_CUID and the current Parameters; the prompt text returned
                // alongside is logged at Debug level.
                ApplicationDispatcher.Instance.Dispatch(() => { MicroSelector_ModelCollection.Clear(); });
                var tempPromptParamaters = string.Empty;
                MicroPromptModelCollection microPromptModelCollection = new MicroPromptModelCollection();
                microPromptModelCollection = MicroStrategyServiceContext.Instance.GetMicroStrategySelectorsData(BIModel, true, sap_Report_CUID, ref tempPromptParamaters, true, Parameters);
                Logger4Net.Write(LogLevel.Debug, tempPromptParamaters);
                // An empty answer leaves the cleared list and an empty result, and the method
                // returns.
                if (microPromptModelCollection.Count > 0)
                {
                    MicroSelector_ModelCollection = new MicroPromptModelCollection(microPromptModelCollection);
                }
                else
                {
                    Selectors_benchmarkResult = string.Empty;
                    return;
                }
                if (microPromptModelCollection.Count > 0)
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                else
                {
                    Selectors_benchmarkResult = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Selectors_benchmarkResult = string.Empty;
                Logger4Net.WriteException(ex);
            }
            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
        }

        private static string GetLabel(string columnoption_xml)
        {
            // Returns the first saw:text of a saw:columnHeading in the given column XML; break
            // leaves only the inner loop, so a later heading overwrites it. Any parse error yields
            // an empty string.
            string labelResult = string.Empty;
            try
            {
                var settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                var coloption = System.Xml.XmlReader.Create(new StringReader(columnoption_xml), settings);

                while (!coloption.EOF)
                {
                    coloption.MoveToContent();
                    if (coloption.NodeType == XmlNodeType.Element && (coloption.Name.Trim().ToLower() == "saw:columnheading"))
                    {
                        var labelvalue = System.Xml.XmlReader.Create(new StringReader(coloption.ReadOuterXml()));

                        while (!labelvalue.EOF)
                        {
                            labelvalue.MoveToContent();
                            if (labelvalue.NodeType == XmlNodeType.Element && (labelvalue.Name.Trim().ToLower() == "saw:text"))
                            {
                                labelResult = labelvalue.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                break;
                            }
                            labelvalue.Read();
                        }
                    }
                    coloption.Read();
                }
            }
            catch
            {
            }
            return labelResult;
        }

        private string ExtractViewLabel(string data, string selector_id)
        {
            // Finds the saw:view whose name matches selector_id, ignoring case and surrounding
            // spaces, and whose xsi:type is one of the listed content view types, then returns the
            // last saw:value or saw:text inside its saw:viewCaption. No match or a parse error
            // gives an empty string.
            string result = string.Empty;
            try
            {
                var settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                data = data.Replace("&", "&#38;");

                var xmlReader = System.Xml.XmlReader.Create(new StringReader(data), settings);

                while (!xmlReader.EOF)
                {
                    xmlReader.MoveToContent();
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.Trim().ToLower() == "saw:view" && xmlReader.HasAttributes)
                    {
                        var type = string.Empty;
                        var id = string.Empty;

                        type = System.Convert.ToString(xmlReader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                        id = System.Convert.ToString(xmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                        var validType =
                            (type.Trim().ToLower() == "saw:compoundview" ||
                            type.Trim().ToLower() == "saw:pivottableview" ||
                            type.Trim().ToLower() == "saw:htmlview" ||
                            type.Trim().ToLower() == "saw:trellisview" ||
                            type.Trim().ToLower() == "saw:mapview" ||
                            type.Trim().ToLower() == "saw:headlineview" ||
                            type.Trim().ToLower() == "saw:tableview" ||
                            type.Trim().ToLower() == "saw:dvtchart" ||
                            type.Trim().ToLower() == "saw:titleview");
                        if (type != null && validType && id != null && id.ToLower().Trim() == selector_id.ToLower().Trim())
                        {
                            var xReader = System.Xml.XmlReader.Create(new StringReader(xmlReader.ReadOuterXml()), settings);
                            while (xReader.Read())
                            {
                                if (xReader.NodeType == XmlNodeType.Element && (xReader.Name.Trim().ToLower() == "saw:viewcaption"))
                                {
                                    var has = xReader.HasAttributes;
                                    var exmpagexml = System.Xml.XmlReader.Create(new StringReader(xReader.ReadOuterXml()), settings);

                                    while (exmpagexml.Read())
                                    {
                                        if (exmpagexml.NodeType == XmlNodeType.Element)
                                        {
                                            if (exmpagexml.Name == "saw:value" || exmpagexml.Name == "saw:text")
                                            {
                                                string comp_name = exmpagexml.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                result = comp_name;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    xmlReader.Read();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        public string ExtractClientStateXMLColumnSelectorsurl()
        {
            // Builds the "&Action=SelectColumnChoice&ViewID=<top>~<page>~" prefix from the cid
            // attributes of the sawst:container elements typed sawst:topLevelStateContainer and
            // sawst:page; later matches overwrite earlier ones.
            var settings = new System.Xml.XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            string s_url = string.Empty;
            // Writes the reformatted state back through the setter, which also sets IsDirty.
            ClientStateXML = ReAlignxml(ClientStateXML);
            Logger4Net.Write(LogLevel.Debug, "Xml while getting client state xml column selectors url : " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(ClientStateXML));
            var reportname = string.Empty;
            var pagename = string.Empty;
            try
            {
                using (var clientxmlReader = System.Xml.XmlReader.Create(new StringReader(ClientStateXML), settings))
                {
                    while (!clientxmlReader.EOF)
                    {
                        clientxmlReader.MoveToContent();
                        if (clientxmlReader.NodeType == XmlNodeType.Element && clientxmlReader.Name.Trim().ToLower() == "sawst:container")
                        {
                            if (clientxmlReader.HasAttributes)
                            {
                                string xml_type = System.Convert.ToString(clientxmlReader.GetAttribute("xsi:type"));
                                if (xml_type == "sawst:topLevelStateContainer")
                                {
                                    reportname = System.Convert.ToString(clientxmlReader.GetAttribute("cid"));
                                }
                                if (xml_type == "sawst:page")
                                {
                                    pagename = System.Convert.ToString(clientxmlReader.GetAttribute("cid"));
                                }
                            }
                        }
                        clientxmlReader.Read();
                    }
                }
                // Built even when no container matched; both ids are then empty, giving
                // "&Action=SelectColumnChoice&ViewID=~~".
                s_url = "&Action=SelectColumnChoice&ViewID=" + reportname + "~" + pagename + "~";
            }
            catch (Exception ex)
            {
                // If the state is not well-formed, the exception and the state text are logged and
                // the prefix is empty, so ExtractSelectors leaves its choice URLs empty.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Recieved XML is :" + ClientStateXML);
            }
            return s_url;
        }

        public string ExtractReportcidOfColumnSelectors(string reportName)
        {
            // Returns the cid of the last sawst:container whose itemName equals reportName,
            // ignoring case and surrounding spaces, or an empty string; like the method above it
            // writes the reformatted state back into ClientStateXML.
            string result_cid = string.Empty;
            ClientStateXML = ReAlignxml(ClientStateXML);
            try
            {
                var settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                using (var clientxmlReader = System.Xml.XmlReader.Create(new StringReader(ClientStateXML), settings))
                {
                    while (!clientxmlReader.EOF)
                    {
                        clientxmlReader.MoveToContent();
                        if (clientxmlReader.NodeType == XmlNodeType.Element && clientxmlReader.Name.Trim().ToLower() == "sawst:container")
                        {

                            if (clientxmlReader.HasAttributes)
                            {
                                var itemName = System.Convert.ToString(clientxmlReader.GetAttribute("itemName"));
                                var cid = System.Convert.ToString(clientxmlReader.GetAttribute("cid"));
                                if (!string.IsNullOrEmpty(itemName) && itemName.ToLower().Trim() == reportName.ToLower().Trim())
                                {
                                    result_cid = cid;
                                }
                            }
                        }
                        clientxmlReader.Read();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result_cid;
        }

        /// <summary>
        /// Processes the ClientState xml.
        /// </summary>
        public string ProcessClientStateXML(string newxml)
        {
            // Rewrites a state document node by node through WriteShallowNode, changing only
            // sawst:container start tags. A container whose itemName names a SelectorModel that
            // has selectors keeps its tag and attributes and receives new state markup for the
            // selected choices; other nodes are copied.
            string clientstatexml = string.Empty;
            newxml = ReAlignxml(newxml);
            clientstatexml = newxml;
            Logger4Net.Write(LogLevel.Debug, "Xml while processing new client state xml : " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(clientstatexml));
            // Blank input comes back as given after reformatting.
            if (string.IsNullOrEmpty(newxml.Trim()))
            {
                return clientstatexml;
            }
            try
            {
                var xws = new System.Xml.XmlWriterSettings();
                xws.Indent = true;
                var settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;

                var sb = new StringBuilder("");
                using (var reader = System.Xml.XmlReader.Create(new StringReader(newxml), settings))
                {
                    using (var writer = System.Xml.XmlWriter.Create(sb, xws))
                    {
                        while (!reader.EOF)
                        {
                            reader.MoveToContent();
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "sawst:container")
                            {
                                if (reader.HasAttributes)
                                {
                                    var report_name = System.Convert.ToString(reader.GetAttribute("itemName"));
                                    string xml_type = System.Convert.ToString(reader.GetAttribute("xsi:type"));
                                    string CId = System.Convert.ToString(reader.GetAttribute("cid"));
                                    // iswrite is cleared when a sawst:view container whose cid
                                    // mentions compoundview or viewselector holds a nested
                                    // container whose cid mentions viewselector; it only matters
                                    // for containers whose itemName has no matching SelectorModel.
                                    var iswrite = true;
                                    if (xml_type == "sawst:view")
                                    {
                                        if (CId.ToLower().Contains("compoundview") || CId.ToLower().Contains("viewselector"))
                                        {
                                            var rreader = System.Xml.XmlReader.Create(new StringReader(ReAlignxml(reader.ReadOuterXml())), settings);
                                            while (!rreader.EOF)
                                            {
                                                rreader.MoveToContent();
                                                if (rreader.NodeType == XmlNodeType.Element && rreader.Name.Trim().ToLower() == "sawst:container" && rreader.HasAttributes)
                                                {
                                                    var rCId = System.Convert.ToString(rreader.GetAttribute("cid"));
                                                    if (rCId.ToLower().Contains("viewselector"))
                                                    {
                                                        iswrite = false;
                                                    }
                                                }
                                                rreader.Read();
                                            }
                                        }
                                    }
                                    // A non-empty itemName is looked up among the SelectorModels
                                    // by Report_Name, ignoring case and surrounding spaces.
                                    if (report_name != null && report_name != string.Empty)
                                    {
                                        var sselectormodel = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                        if (sselectormodel != null && (sselectormodel.ColumnViewSelector_Collection.Count > 0 || sselectormodel.ViewSelector_Collection.Count > 0))
                                        {
                                            // The matched container's start tag and attributes are
                                            // copied; its children and end tag are then copied by
                                            // the loop as usual.
                                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                            writer.WriteAttributes(reader, true);
                                            // Case 1, a selected column selector view but no
                                            // selected view item: a compoundView!1 container wraps
                                            // a container for the view label with one
                                            // columnSelectorStateChoiceElement per selected
                                            // selector, naming its first selected choice by Id and
                                            // position. Example: choice Id k at position 1 gives
                                            // <sawst:columnSelectorStateChoiceElement columnID="k"
                                            // choice="1"/>.
                                            var sCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (sCount > 0)
                                            {
                                                var vCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (vCount <= 0)
                                                {
                                                    var label = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label;
                                                    string choiceresult = string.Empty;
                                                    var selectedcolumn = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    var selectedColumnIndividualColection = new ColumnViewSelectorCollection();
                                                    if (selectedcolumn != null)
                                                    {
                                                        selectedColumnIndividualColection = new ColumnViewSelectorCollection(selectedcolumn.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    // Every selected selector must have a selected
                                                    // choice; otherwise FirstOrDefault gives null, the
                                                    // .Id access throws, and the outer catch makes the
                                                    // method return its reformatted input.
                                                    foreach (var individual in selectedColumnIndividualColection)
                                                    {
                                                        var temp_columnname = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        var temp_columnposition = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string colpos = (temp_columnposition).ToString();
                                                        choiceresult = choiceresult + "<sawst:columnSelectorStateChoiceElement columnID=" + '"' + temp_columnname + '"' + " choice=" + '"' + colpos + '"' + "/>";
                                                    }
                                                    if (!string.IsNullOrEmpty(choiceresult))
                                                    {
                                                        // WriteString escapes '<' and '>' as &lt; and &gt;;
                                                        // they are turned back after writing, which makes
                                                        // the injected text real markup in the result.
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:" + label + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + " " + choiceresult + " " + "</sawst:container>" + "</sawst:container>");
                                                    }
                                                }
                                            }
                                            // Case 2, a selected view item but no selected column
                                            // selector view: only a viewSelector!1 container with
                                            // selectedView set to the item's ViewName.
                                            var viewCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (viewCount > 0)
                                            {
                                                var cCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (cCount <= 0)
                                                {
                                                    var viewName = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                    writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + viewName + '"' + " />" + "</sawst:container>");
                                                }
                                            }
                                            // Case 3, both selected: the column choices and the
                                            // selected view in one compoundView!1 container; with
                                            // no column choices only the view part is written.
                                            var columnCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (columnCount > 0)
                                            {
                                                var selectedViewCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (selectedViewCount > 0)
                                                {
                                                    var label = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label;
                                                    string choiceresult = string.Empty;
                                                    var selectedcolumn = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    var selectedColumnIndividualColection = new ColumnViewSelectorCollection();
                                                    if (selectedcolumn != null)
                                                    {
                                                        selectedColumnIndividualColection = new ColumnViewSelectorCollection(selectedcolumn.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    foreach (var individual in selectedColumnIndividualColection)
                                                    {
                                                        var temp_columnname = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        var temp_columnposition = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string colpos = (temp_columnposition).ToString();
                                                        choiceresult = choiceresult + "<sawst:columnSelectorStateChoiceElement columnID=" + '"' + temp_columnname + '"' + " choice=" + '"' + colpos + '"' + "/>";
                                                    }
                                                    if (!string.IsNullOrEmpty(choiceresult))
                                                    {
                                                        var selectedView = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:" + label + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + choiceresult + "</sawst:container>" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + selectedView + '"' + " />" + "</sawst:container>");
                                                    }
                                                    else
                                                    {
                                                        var selectedView = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + selectedView + '"' + " />" + "</sawst:container>");
                                                    }
                                                }
                                            }
                                            // A self-closing container is closed here, because the
                                            // loop will see no EndElement for it.
                                            if (reader.IsEmptyElement)
                                            {
                                                writer.WriteEndElement();
                                            }
                                        }
                                        else
                                        {
                                            if (iswrite)
                                            {
                                                WriteShallowNode(reader, (XmlWriter)writer);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Containers without itemName are copied as they are.
                                        WriteShallowNode(reader, (XmlWriter)writer);
                                    }
                                }
                                else
                                {
                                    WriteShallowNode(reader, (XmlWriter)writer);
                                }
                                reader.Read();
                            }
                            else
                            {
                                // Every node other than a container start tag, including end tags,
                                // text and whitespace, is copied unchanged.
                                WriteShallowNode(reader, (XmlWriter)writer);
                                reader.Read();
                            }
                        }
                    }
                    // Turns &lt; and &gt; anywhere in the output back into angle brackets, then
                    // reformats; if the result is not well-formed, ReAlignxml returns it
                    // unformatted.
                    clientstatexml = ReAlignxml(sb.ToString().Replace("&lt;", "<").Replace("&gt;", ">"));
                }
            }
            catch (Exception ex)
            {
                // On any error the exception is logged and the method returns its reformatted
                // input.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, "Xml after processing new client state xml : " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(clientstatexml));
            return clientstatexml;
        }

        /// <summary>
        /// Processes the ClientState xml.
        /// </summary>
        public string ProcessClientStateXML()
        {
            // Applies the same rewrite rules as the overload above to the stored ClientStateXML;
            // this is the fallback ExtractAndProcessSelectors uses when the server round trip
            // fails.
            string clientstatexml = string.Empty;
            // Writes the reformatted state back first, which sets IsDirty; blank state makes the
            // reader throw, which is logged, and the result is then empty.
            ClientStateXML = ReAlignxml(ClientStateXML);
            clientstatexml = ClientStateXML;
            Logger4Net.Write(LogLevel.Debug, "Xml while processing new client state xml : " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(clientstatexml));
            try
            {
                var xws = new System.Xml.XmlWriterSettings();
                xws.Indent = true;
                var settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;

                var sb = new StringBuilder("");
                using (var reader = System.Xml.XmlReader.Create(new StringReader(ClientStateXML), settings))
                {
                    using (var writer = System.Xml.XmlWriter.Create(sb, xws))
                    {
                        while (!reader.EOF)
                        {
                            reader.MoveToContent();
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "sawst:container")
                            {
                                if (reader.HasAttributes)
                                {
                                    var report_name = System.Convert.ToString(reader.GetAttribute("itemName"));
                                    string xml_type = System.Convert.ToString(reader.GetAttribute("xsi:type"));
                                    string CId = System.Convert.ToString(reader.GetAttribute("cid"));
                                    var iswrite = true;
                                    if (xml_type == "sawst:view")
                                    {
                                        if (CId.ToLower().Contains("compoundview") || CId.ToLower().Contains("viewselector"))
                                        {
                                            var rreader = System.Xml.XmlReader.Create(new StringReader(ReAlignxml(reader.ReadOuterXml())), settings);

                                            while (!rreader.EOF)
                                            {
                                                rreader.MoveToContent();
                                                if (rreader.NodeType == XmlNodeType.Element && rreader.Name.Trim().ToLower() == "sawst:container" && rreader.HasAttributes)
                                                {
                                                    var rCId = System.Convert.ToString(rreader.GetAttribute("cid"));
                                                    if (rCId.ToLower().Contains("viewselector"))
                                                    {
                                                        iswrite = false;
                                                    }
                                                }
                                                rreader.Read();
                                            }
                                        }
                                    }
                                    if (report_name != null && report_name != string.Empty)
                                    {
                                        var sselectormodel = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                        if (sselectormodel != null && (sselectormodel.ColumnViewSelector_Collection.Count > 0 || sselectormodel.ViewSelector_Collection.Count > 0))
                                        {
                                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                            writer.WriteAttributes(reader, true);
                                            var sCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (sCount > 0)
                                            {
                                                var vCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (vCount <= 0)
                                                {
                                                    var label = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label;
                                                    string choiceresult = string.Empty;
                                                    var selectedcolumn = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    var selectedColumnIndividualColection = new ColumnViewSelectorCollection();
                                                    if (selectedcolumn != null)
                                                    {
                                                        selectedColumnIndividualColection = new ColumnViewSelectorCollection(selectedcolumn.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    foreach (var individual in selectedColumnIndividualColection)
                                                    {
                                                        var temp_columnname = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        var temp_columnposition = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string colpos = (temp_columnposition).ToString();
                                                        choiceresult = choiceresult + "<sawst:columnSelectorStateChoiceElement columnID=" + '"' + temp_columnname + '"' + " choice=" + '"' + colpos + '"' + "/>";
                                                    }
                                                    if (!string.IsNullOrEmpty(choiceresult))
                                                    {
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:" + label + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + " " + choiceresult + " " + "</sawst:container>" + "</sawst:container>");
                                                    }
                                                }
                                            }
                                            var viewCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (viewCount > 0)
                                            {
                                                var cCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (cCount <= 0)
                                                {
                                                    var viewName = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                    writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + viewName + '"' + " />" + "</sawst:container>");
                                                }
                                            }
                                            var columnCount = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                            if (columnCount > 0)
                                            {
                                                var selectedViewCount = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count();
                                                if (selectedViewCount > 0)
                                                {
                                                    var label = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label;
                                                    string choiceresult = string.Empty;
                                                    var selectedcolumn = sselectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    var selectedColumnIndividualColection = new ColumnViewSelectorCollection();
                                                    if (selectedcolumn != null)
                                                    {
                                                        selectedColumnIndividualColection = new ColumnViewSelectorCollection(selectedcolumn.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    foreach (var individual in selectedColumnIndividualColection)
                                                    {
                                                        var temp_columnname = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        var temp_columnposition = individual.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string colpos = (temp_columnposition).ToString();
                                                        choiceresult = choiceresult + "<sawst:columnSelectorStateChoiceElement columnID=" + '"' + temp_columnname + '"' + " choice=" + '"' + colpos + '"' + "/>";
                                                    }
                                                    if (!string.IsNullOrEmpty(choiceresult))
                                                    {
                                                        var selectedView = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:" + label + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + choiceresult + "</sawst:container>" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + selectedView + '"' + " />" + "</sawst:container>");
                                                    }
                                                    else
                                                    {
                                                        var selectedView = sselectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=" + '"' + "v:compoundView!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + ">" + "<sawst:container cid=" + '"' + "v:viewSelector!1" + '"' + " xsi:type=" + '"' + "sawst:view" + '"' + " selectedView=" + '"' + selectedView + '"' + " />" + "</sawst:container>");
                                                    }
                                                }
                                            }
                                            if (reader.IsEmptyElement)
                                            {
                                                writer.WriteEndElement();
                                            }
                                        }
                                        else
                                        {
                                            if (iswrite)
                                            {
                                                WriteShallowNode(reader, (XmlWriter)writer);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        WriteShallowNode(reader, (XmlWriter)writer);
                                    }
                                }
                                else
                                {
                                    WriteShallowNode(reader, (XmlWriter)writer);
                                }
                                reader.Read();
                            }
                            else
                            {
                                WriteShallowNode(reader, (XmlWriter)writer);
                                reader.Read();
                            }
                        }
                    }
                    clientstatexml = ReAlignxml(sb.ToString().Replace("&lt;", "<").Replace("&gt;", ">"));
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, "Xml after processing new client state xml : " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(clientstatexml));
            return clientstatexml;
        }

        public void WriteShallowNode(System.Xml.XmlReader reader, System.Xml.XmlWriter writer)
        {
            try
            {
                // The ArgumentNullException thrown here is caught by the method's own handler, so
                // callers only get a log entry.
                if (reader == null)
                {
                    throw new ArgumentNullException("reader");
                }
                if (writer == null)
                {
                    throw new ArgumentNullException("writer");
                }
                switch (reader.NodeType)
                {
                    // Copies the reader's current node only: an element gets its start tag and
                    // attributes and is closed here only if empty, leaving the EndElement case to
                    // close it later with a full end tag.
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        writer.WriteAttributes(reader, true);
                        if (reader.IsEmptyElement)
                        {
                            writer.WriteEndElement();
                        }
                        break;
                    case XmlNodeType.Text:
                        writer.WriteString(reader.Value);
                        break;
                    case XmlNodeType.CDATA:
                        writer.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.EntityReference:
                        writer.WriteEntityRef(reader.Name);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                    case XmlNodeType.XmlDeclaration:
                        writer.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        writer.WriteComment(reader.Value);
                        break;
                    // For a DOCTYPE node the reader exposes PUBLIC and SYSTEM as attributes and
                    // the internal subset as Value.
                    case XmlNodeType.DocumentType:
                        writer.WriteDocType(reader.Name, Convert.ToString(reader.GetAttribute("PUBLIC")), Convert.ToString(reader.GetAttribute("SYSTEM")), reader.Value);
                        break;
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        writer.WriteWhitespace(reader.Value);
                        break;
                    // WriteFullEndElement always writes a separate end tag, even for an element
                    // that turned out to have no content.
                    case XmlNodeType.EndElement:
                        writer.WriteFullEndElement();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Parses the prompt.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>prompt model collection.</returns>
        public PromptModelCollection ParsePrompt(string data, string pagename)
        {
            // Turns prompt definition XML into PromptModel objects: each saw:prompt inside a
            // saw:prompts element gives one model, filled from its attributes and child elements,
            // given a query built from its expressions and a Prompt_Data set, and tagged with
            // pagename and this BIModel.
            var settings = new System.Xml.XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            PromptModelCollection collection = new PromptModelCollection();
            PromptModel promptModel = null;
            // Same ampersand handling as DashboardPrompts_Benchmark; values below are cleaned with
            // the same Replace calls.
            data = data.Replace("&", "&#38;");
            Logger4Net.Write(LogLevel.Debug, "Xml while processing prompt: " + "\r\n");
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(data));
            var xmlReader = System.Xml.XmlReader.Create(new StringReader(data), settings);

            while (!xmlReader.EOF)
            {
                xmlReader.MoveToContent();
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "saw:prompts")
                {
                    var subject = string.Empty;
                    var scope = string.Empty;
                    if (xmlReader.HasAttributes)
                    {
                        subject = System.Convert.ToString(xmlReader.GetAttribute("subjectArea")).Replace("&#38", "&").Replace("&amp;", "&");
                        scope = System.Convert.ToString(xmlReader.GetAttribute("scope")).Replace("&#38", "&").Replace("&amp;", "&");
                    }
                    // ReadOuterXml copies the saw:prompts element and moves xmlReader past it, so
                    // the outer loop calls Read only in its else branch.
                    var xReader = System.Xml.XmlReader.Create(new StringReader(xmlReader.ReadOuterXml()), settings);

                    while (!xReader.EOF)
                    {
                        xReader.MoveToContent();
                        if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "saw:prompt")
                        {
                            // Each saw:prompt adds one model to the collection, whether or not its
                            // body parsed completely.
                            promptModel = new PromptModel();
                            promptModel.Prompt_PageName = pagename;
                            promptModel.BIModel = this.BIModel;
                            if (xReader.HasAttributes)
                            {
                                string[] delminter = new string[] { "saw:" };
                                // A prompt's own subjectArea wins; when it is blank, the
                                // saw:prompts value is used, while scope always comes from
                                // saw:prompts.
                                promptModel.Prompt_SubjectArea = System.Convert.ToString(xReader.GetAttribute("subjectArea") ?? string.Empty).Replace("&#38", "&").Replace("&amp;", "&");
                                if (string.IsNullOrEmpty(promptModel.Prompt_SubjectArea.Trim()))
                                {
                                    promptModel.Prompt_SubjectArea = subject;
                                }
                                promptModel.Prompt_Scope = scope;
                                string type = System.Convert.ToString(xReader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                // The type name is the xsi:type with "saw:" removed and
                                // lower-cased, so "saw:columnFilterPrompt" gives
                                // "columnfilterprompt". Enum.Parse is case-sensitive, so
                                // PromptType needs a member spelled exactly that, or the
                                // ArgumentException leaves ParsePrompt, this line being outside
                                // the inner try.
                                promptModel.Prompt_Type = (PromptType)Enum.Parse(typeof(PromptType), type.Split(delminter, StringSplitOptions.RemoveEmptyEntries)[0].ToLower());
                                var req = System.Convert.ToString(xReader.GetAttribute("required") ?? string.Empty).Replace("&#38", "&").Replace("&amp;", "&");
                                var reqq = false;
                                // Only "true" in any letter case makes the prompt required; a
                                // missing or other value gives false.
                                bool.TryParse(req, out reqq);
                                promptModel.Prompt_Required = reqq;
                            }
                            try
                            {
                                // The prompt body is read from a reformatted copy; a failure
                                // anywhere in it is logged and the prompt is kept with whatever
                                // was filled so far.
                                var eReader = System.Xml.XmlReader.Create(new StringReader(ReAlignxml(xReader.ReadOuterXml())), settings);

                                while (!eReader.EOF)
                                {
                                    eReader.MoveToContent();
                                    var delminter = new string[] { "saw:" };
                                    // A sawx:sqlExpression formula sets both the code and the
                                    // display expression; otherwise each saw:columnFormula sets
                                    // the display expression when formulaUse is display and the
                                    // code expression for any other use.
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:formula")
                                    {
                                        string type = string.Empty;
                                        var formulareader = System.Xml.XmlReader.Create(new StringReader(eReader.ReadOuterXml()), settings);
                                        while (formulareader.Read())
                                        {
                                            if (formulareader.NodeType == XmlNodeType.Element && formulareader.Name == "sawx:expr")
                                            {
                                                if (formulareader.HasAttributes)
                                                {
                                                    type = System.Convert.ToString(formulareader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                                }
                                                if (type.Trim().ToLower() == "sawx:sqlexpression")
                                                {
                                                    var check = formulareader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                    promptModel.Prompt_Expression_Code = check;
                                                    promptModel.Prompt_Expression_Display = check;
                                                }
                                                else
                                                {
                                                    var scheck = string.Empty;
                                                    var rcheck = System.Xml.XmlReader.Create(new StringReader(formulareader.ReadOuterXml()), settings);
                                                    while (rcheck.Read())
                                                    {
                                                        if (rcheck.NodeType == XmlNodeType.Element && rcheck.Name == "saw:columnFormula")
                                                        {
                                                            if (rcheck.HasAttributes)
                                                            {
                                                                scheck = System.Convert.ToString(rcheck.GetAttribute("formulaUse")).Replace("&#38", "&").Replace("&amp;", "&");
                                                            }
                                                            if (scheck.Trim().ToLower() == "display")
                                                            {
                                                                var drcheck = System.Xml.XmlReader.Create(new StringReader(rcheck.ReadOuterXml()), settings);
                                                                while (drcheck.Read())
                                                                {
                                                                    if (drcheck.NodeType == XmlNodeType.Element && drcheck.Name == "sawx:expr")
                                                                    {
                                                                        var labl = drcheck.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                        promptModel.Prompt_Expression_Display = labl;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                var drcheck = System.Xml.XmlReader.Create(new StringReader(rcheck.ReadOuterXml()), settings);
                                                                while (drcheck.Read())
                                                                {
                                                                    if (drcheck.NodeType == XmlNodeType.Element && drcheck.Name == "sawx:expr")
                                                                    {
                                                                        var lab = drcheck.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                        promptModel.Prompt_Expression_Code = lab;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:promptOperator" && eReader.HasAttributes)
                                    {
                                        // The operator is the op text without "saw:", upper-cased
                                        // and parsed into PromptOperator, so "saw:in" would give
                                        // IN.
                                        string promoperator = System.Convert.ToString(eReader.GetAttribute("op")).Replace("&#38", "&").Replace("&amp;", "&");
                                        promptModel.Prompt_Operator = (PromptOperator)Enum.Parse(typeof(PromptOperator), promoperator.Split(delminter, StringSplitOptions.RemoveEmptyEntries)[0].ToUpper());
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:promptUIControl")
                                    {
                                        if (eReader.HasAttributes)
                                        {
                                            // The control type is parsed like the prompt type,
                                            // lower-cased; the last saw:value or saw:text inside
                                            // the control becomes Prompt_UIControl_Label.
                                            string type = System.Convert.ToString(eReader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                            promptModel.Prompt_UIControl = (PromptUIControl)Enum.Parse(typeof(PromptUIControl), type.Split(delminter, StringSplitOptions.RemoveEmptyEntries)[0].ToLower());
                                        }
                                        var promtpUIvalue = System.Xml.XmlReader.Create(new StringReader(eReader.ReadOuterXml()), settings);

                                        while (promtpUIvalue.Read())
                                        {
                                            if (promtpUIvalue.NodeType == XmlNodeType.Element)
                                            {
                                                if (promtpUIvalue.Name == "saw:value" || promtpUIvalue.Name == "saw:text")
                                                {
                                                    var comp = promtpUIvalue.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                    promptModel.Prompt_UIControl_Label = comp;
                                                }
                                            }
                                        }
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:promptSource")
                                    {
                                        if (eReader.HasAttributes)
                                        {
                                            string type = System.Convert.ToString(eReader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                            promptModel.Prompt_Source_Type = (PromptSourceType)Enum.Parse(typeof(PromptSourceType), type.Split(delminter, StringSplitOptions.RemoveEmptyEntries)[0].ToLower());
                                        }
                                        var promtpSource = System.Xml.XmlReader.Create(new StringReader(eReader.ReadOuterXml()), settings);
                                        // For sqlpromptsource and imagemap the source is an
                                        // attribute of the promptSource element itself,
                                        // sourceFormula or imageURL, read on the first node; other
                                        // types collect each saw:value and saw:text into a comma
                                        // list.
                                        if (promptModel.Prompt_Source_Type == PromptSourceType.sqlpromptsource || promptModel.Prompt_Source_Type == PromptSourceType.imagemap)
                                        {
                                            while (promtpSource.Read())
                                            {
                                                if (promptModel.Prompt_Source_Type == PromptSourceType.sqlpromptsource)
                                                {
                                                    var source = System.Convert.ToString(promtpSource.GetAttribute("sourceFormula")).Replace("&#38", "&").Replace("&amp;", "&");
                                                    promptModel.Prompt_Source = source;
                                                    break;
                                                }
                                                if (promptModel.Prompt_Source_Type == PromptSourceType.imagemap)
                                                {
                                                    var source = System.Convert.ToString(promtpSource.GetAttribute("imageURL")).Replace("&#38", "&").Replace("&amp;", "&");
                                                    promptModel.Prompt_Source = source;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            while (promtpSource.Read())
                                            {
                                                if (promtpSource.NodeType == XmlNodeType.Element)
                                                {
                                                    if (promtpSource.Name == "saw:value" || promtpSource.Name == "saw:text")
                                                    {
                                                        var res = promtpSource.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                        promptModel.Prompt_Source += res + ",";
                                                    }
                                                }
                                            }
                                        }
                                        // The trailing comma is removed: values A and B give
                                        // "A,B," and then "A,B".
                                        promptModel.Prompt_Source = promptModel.Prompt_Source.Trim();
                                        if (promptModel.Prompt_Source.EndsWith(","))
                                        {
                                            promptModel.Prompt_Source = promptModel.Prompt_Source.Remove(promptModel.Prompt_Source.Length - 1);
                                        }
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element)
                                    {
                                        // Default values are joined the same way, and the type
                                        // attribute of the outer element picks
                                        // PromptDefaultValueType with the lower-casing rule used
                                        // for the prompt type.
                                        if (eReader.Name == "saw:promptDefaultValues" || eReader.Name == "saw:promptDefaultValue")
                                        {
                                            var dvalues = System.Xml.XmlReader.Create(new StringReader(eReader.ReadOuterXml()), settings);
                                            if (dvalues.HasAttributes)
                                            {
                                                string type = System.Convert.ToString(dvalues.GetAttribute("type")).Replace("&#38", "&").Replace("&amp;", "&");
                                                promptModel.Prompt_DefaultValue_Type = (PromptDefaultValueType)Enum.Parse(typeof(PromptDefaultValueType), type.Split(delminter, StringSplitOptions.RemoveEmptyEntries)[0].ToLower());
                                            }
                                            while (dvalues.Read())
                                            {
                                                if (dvalues.NodeType == XmlNodeType.Element)
                                                {
                                                    if (dvalues.Name == "saw:promptDefaultValue" || dvalues.Name == "saw:value" || dvalues.Name == "saw:text")
                                                    {
                                                        var val = dvalues.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                        promptModel.Prompt_DefaultValues += val + ",";
                                                    }
                                                }
                                            }
                                            promptModel.Prompt_DefaultValues = promptModel.Prompt_DefaultValues.Trim();
                                            if (promptModel.Prompt_DefaultValues.EndsWith(","))
                                            {
                                                promptModel.Prompt_DefaultValues = promptModel.Prompt_DefaultValues.Remove(promptModel.Prompt_DefaultValues.Length - 1);
                                            }
                                        }
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:label")
                                    {
                                        // The label fills both Prompt_Label and Prompt_For.
                                        var label = System.Xml.XmlReader.Create(new StringReader(eReader.ReadInnerXml()), settings);
                                        while (label.Read())
                                        {
                                            if (label.NodeType == XmlNodeType.Element)
                                            {
                                                if (label.Name == "saw:value" || label.Name == "saw:text")
                                                {
                                                    var res = label.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                    promptModel.Prompt_Label = res;
                                                    promptModel.Prompt_For = res;
                                                }
                                            }
                                        }
                                    }
                                    if (eReader.NodeType == XmlNodeType.Element && eReader.Name == "saw:description")
                                    {
                                        var desc = System.Xml.XmlReader.Create(new StringReader(eReader.ReadInnerXml()), settings);
                                        while (desc.Read())
                                        {
                                            if (desc.NodeType == XmlNodeType.Element)
                                            {
                                                if (desc.Name == "saw:value" || desc.Name == "saw:text")
                                                {
                                                    var res = desc.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                    promptModel.Prompt_Description = res;
                                                }
                                            }
                                        }
                                    }
                                    eReader.Read();
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                            string tempquery = string.Empty;
                            // One leading and one trailing double quote are removed, so "S" with
                            // quotes becomes S; the query below adds the quotes back.
                            if (promptModel.Prompt_SubjectArea.Trim().StartsWith("\""))
                            {
                                promptModel.Prompt_SubjectArea = promptModel.Prompt_SubjectArea.Remove(0, 1);
                            }
                            if (promptModel.Prompt_SubjectArea.Trim().EndsWith("\""))
                            {
                                promptModel.Prompt_SubjectArea = promptModel.Prompt_SubjectArea.Remove(promptModel.Prompt_SubjectArea.Length - 1);
                            }
                            // When display and code expressions differ, ignoring case and
                            // surrounding spaces, both are selected: display "T"."Name", code
                            // "T"."Id" and subject area S give Select "T"."Name","T"."Id" FROM
                            // "S". Equal non-blank expressions select one column; blank ones give
                            // no query.
                            if (!promptModel.Prompt_Expression_Display.ToLower().Trim().Equals(promptModel.Prompt_Expression_Code.ToLower().Trim()))
                            {

                                tempquery = "Select " + promptModel.Prompt_Expression_Display + "," + promptModel.Prompt_Expression_Code + " FROM " + "\"" + promptModel.Prompt_SubjectArea + "\"";
                            }
                            else if (!string.IsNullOrEmpty(promptModel.Prompt_Expression_Display.Trim()))
                            {
                                tempquery = "Select " + promptModel.Prompt_Expression_Display + " FROM " + "\"" + promptModel.Prompt_SubjectArea + "\"";
                            }
                            else
                            {
                                tempquery = string.Empty;
                            }

                            promptModel.Prompt_Query = tempquery;
                            // With Generate_Prompt_Data set, the query runs for
                            // Settings.NoOfPromptDataRecords rows; a failure is logged and noted
                            // in Messages with the query and, for a SOAP fault, its detail on one
                            // line, then rethrown, which ends ParsePrompt and fails the prompt
                            // step in DashboardPrompts_Benchmark.
                            if (!string.IsNullOrEmpty(promptModel.Prompt_Query.Trim()) && this.Settings.Generate_Prompt_Data)
                            {
                                try
                                {
                                    promptModel.ExecutePromptQuery(this.Settings.NoOfPromptDataRecords);
                                }
                                catch (SoapException ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    Logger4Net.Write(LogLevel.Info, "Exception while retrieving Prompt Data for Query :" + promptModel.Prompt_Query);
                                    Messages = Messages + Environment.NewLine + "Exception while retrieving Prompt Data for Query :" + promptModel.Prompt_Query;
                                    try
                                    {
                                        if (ex.Detail != null)
                                        {
                                            Messages = Messages + Environment.NewLine + ex.Detail.InnerText.Replace("\r", string.Empty).Replace("\n", string.Empty);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    throw ex;
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.Write(LogLevel.Info, "Exception while retrieving Prompt Data for Query :" + promptModel.Prompt_Query);
                                    Logger4Net.WriteException(ex);
                                    Messages = Messages + Environment.NewLine + "Exception while retrieving Prompt Data for Query :" + promptModel.Prompt_Query;
                                    throw ex;
                                }
                            }
                            else if (!string.IsNullOrEmpty(tempquery.Trim()))
                            {
                                // Without Generate_Prompt_Data the query still runs with its
                                // errors ignored, and the rows of the first table are then
                                // cleared, keeping only the column layout.
                                try
                                {
                                    promptModel.ExecutePromptQuery(tempquery, this.Settings.NoOfPromptDataRecords);
                                }
                                catch (Exception)
                                {
                                }
                                if (promptModel.Prompt_Data.Tables.Count > 0)
                                {
                                    promptModel.Prompt_Data.Tables[0].Rows.Clear();
                                }
                            }
                            // Every prompt leaves with at least one table, named after its label
                            // when none was produced, in a data set named Prompts_Data.
                            if (promptModel.Prompt_Data.Tables.Count <= 0)
                            {
                                DataTable newdataTable = new DataTable(promptModel.Prompt_Label);
                                promptModel.Prompt_Data.Tables.Add(newdataTable);
                            }
                            promptModel.Prompt_Data.DataSetName = "Prompts_Data";
                            promptModel.Generate_Prompt_Data = this.Settings.Generate_Prompt_Data;
                            collection.Add(promptModel);
                        }
                        else
                        {
                            xReader.Read();
                        }
                    }
                }
                else
                {
                    xmlReader.Read();
                }
            }
            return collection;
        }

        /// <summary>
        /// Aligns the xml.
        /// </summary>
        /// <param name="xmlstring">xml string to align.</param>
        /// <returns>aligned xml.</returns>
        public string ReAlignxml(string xmlstring)
        {
            // Re-indents XML with tabs and CRLF line ends by copying it node by node through
            // XmlWriter.WriteNode; Fragment reading accepts several top-level elements or bare
            // text. Any failure, including null input or a DTD that the default reader settings
            // reject, returns the input unchanged.
            string alignedxml = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");
                var xws = new System.Xml.XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "\t",
                    NewLineChars = "\r\n",
                    NewLineHandling = System.Xml.NewLineHandling.Replace,
                    ConformanceLevel = System.Xml.ConformanceLevel.Auto
                };
                using (var writer = System.Xml.XmlWriter.Create(sb, xws))
                {
                    var settings = new System.Xml.XmlReaderSettings()
                    {
                        ConformanceLevel = System.Xml.ConformanceLevel.Fragment,
                    };
                    using (var reader = System.Xml.XmlReader.Create(new StringReader(xmlstring), settings))
                    {
                        writer.WriteNode(reader, true);
                    }
                }
                // The text is taken after the writer has been disposed, which flushes everything
                // written into sb.
                return sb.ToString();
            }
            catch
            {
            }
            return alignedxml;
        }

        /// <summary>
        /// Gets the dashboard URL.
        /// </summary>
        /// <param name="dashboard">The dashboard.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>Dashboard URL.</returns>
        public string GetDashboardUrl(DashboardModel dashboard, BIModel userData)
        {
            // Builds the export request for the server type: for BISoftware.OBIEE a PDF extract of
            // the page, for BISoftware.MICROSTRATEGY a document export URL; every other type gets
            // an empty string.
            string url = string.Empty;
            if (userData.BI_Type.softwareType == BISoftware.OBIEE)
            {
                var portalUrl = string.Empty;
                if (userData.IsSeleniumConnection == false || userData.UseCustomCredentials == false)
                {
                    var baseUrl = userData.Url.Split('?').FirstOrDefault();
                    // PortalPath loses trailing slashes and is escaped with Uri.EscapeDataString,
                    // while Page goes through HttpUtility.UrlEncode, so a space becomes %20 in the
                    // path but + in the page name.
                    portalUrl = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
                }
                else
                {
                    var baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                    portalUrl = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
                }
                portalUrl = portalUrl + "&Page=" + HttpUtility.UrlEncode(dashboard.PageName);
                portalUrl += "&Action=Extract&format=pdf";
                // Parameters and Parsed_ClientStateXML are appended as they are, without encoding;
                // the state comes from this instance even when another dashboard is passed in.
                if (dashboard.Parameters != null && !string.IsNullOrEmpty(dashboard.Parameters.ToString()))
                {
                    portalUrl = portalUrl + "&" + dashboard.Parameters;
                }
                if (!string.IsNullOrEmpty(this.Parsed_ClientStateXML))
                {
                    portalUrl = portalUrl + "&ClientStateXML=" + this.Parsed_ClientStateXML;
                }
                // For Eleven_G the credentials are appended as NQUser and NQPassword, with
                // Impersonate taking precedence over RUNAS when both flags are set, and the method
                // returns at once, so these URLs skip the Dashboards replacement and the log line
                // at the end.
                if (userData.ModelVersion == BIModelVersion.Eleven_G)
                {
                    if (userData.IsImpersonate == true)
                    {
                        return portalUrl + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim()));
                    }
                    else if (userData.IsActAs == true)
                    {
                        return portalUrl + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim()));
                    }
                    return portalUrl + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()));
                }
                else
                {
                    url = portalUrl;
                    bool replaceFlag = false;
                    // With ReplaceDashboardsToPortal true, a Dashboards folder in the escaped path
                    // becomes _portal. Example: PagePath "/s/Dashboards/Main/" is trimmed and
                    // escaped to "%2Fs%2FDashboards%2FMain" and becomes "%2Fs%2F_portal%2FMain"; a
                    // last segment named Dashboards has no %2F after it and is left alone.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ReplaceDashboardsToPortal"].ToString(), out replaceFlag);
                    if (replaceFlag)
                    {
                        url = url.Replace("%2FDashboards%2F", "%2F_portal%2F");
                    }
                }
            }
            else if (userData.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                var portalUrl = string.Empty;
                if (userData.IsSeleniumConnection == false || userData.UseCustomCredentials == false)
                {
                    // The prefix is whatever comes before the first "mstrWeb" or "Main.aspx" in
                    // the URL, so "base/mstrWeb?x" gives "base/".
                    portalUrl = userData.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    portalUrl = userData.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                string webModel = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                MicroApi name = (MicroApi)Enum.Parse(typeof(MicroApi), webModel);
                // For the REST API the page comes from the MicrostrategyJSP or MicrostrategyASP
                // config value, chosen by whether userData.Url contains mstrweb, and prompt
                // answers are URL-encoded; the other API builds a fixed export event query and
                // passes the answers unencoded.
                if (name.ToString() == MicroApi.REST.ToString())
                {
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        string mstrweb_jsp = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyJSP"].ToString();
                        portalUrl += mstrweb_jsp;
                    }
                    else
                    {
                        string mstrweb_asp = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyASP"].ToString();
                        portalUrl += mstrweb_asp;
                    }

                    portalUrl = portalUrl + "?taskId=exportDocument&expandPageBy=true&taskEnv=xml&taskContentType=xml";
                    portalUrl = portalUrl + "&sessionState=" + userData.SessionId;
                    // objectID uses this instance's sap_Report_CUID, while the other API uses the
                    // passed dashboard's.
                    portalUrl = portalUrl + "&objectID=" + this.sap_Report_CUID;
                    portalUrl = portalUrl + "&executionMode=3" + "&";

                    if (dashboard.Parameters != null && !string.IsNullOrEmpty(dashboard.Parameters.ToString()))
                    {
                        portalUrl = portalUrl + "&promptsAnswerXML=" + HttpUtility.UrlEncode(dashboard.Parameters);
                    }
                }
                else
                {
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        portalUrl += "mstrWeb";
                        // The non-REST address names the server from Bi_namespace, the
                        // HTML-encoded project, the port and the document, followed by fixed
                        // export event parameters copied as they are.
                        portalUrl = portalUrl + "?server=" + userData.Bi_namespace;
                        portalUrl = portalUrl + "&project=" + WebUtility.HtmlEncode(userData.Project_Id);
                        portalUrl = portalUrl + "&port=" + userData.Port.ToString();
                        portalUrl = portalUrl + "&documentID=" + dashboard.sap_Report_CUID;
                        portalUrl = portalUrl + "&evt=2048001&src=mstrWeb.2048001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false";
                        portalUrl = portalUrl + "&evt=3103&src=mstrWeb.3103&evtOrder=2048001,3103&3103=1&2048001=1";
                    }
                    else
                    {
                        portalUrl += "Main.aspx";
                        portalUrl = portalUrl + "?server=" + userData.Bi_namespace;
                        portalUrl = portalUrl + "&project=" + WebUtility.HtmlEncode(userData.Project_Id);
                        portalUrl = portalUrl + "&port=" + userData.Port.ToString();
                        portalUrl = portalUrl + "&documentID=" + dashboard.sap_Report_CUID;
                        portalUrl = portalUrl + "&evt=2048001&src=Main.aspx.2048001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false";
                        portalUrl = portalUrl + "&evt=3103&src=Main.aspx.3103&evtOrder=2048001,3103&3103=1&2048001=1";
                    }
                    // The session id goes in as usrSmgr here, while the REST form sends it as
                    // sessionState.
                    portalUrl = portalUrl + "&usrSmgr=" + userData.SessionId;
                    if (dashboard.Parameters != null && !string.IsNullOrEmpty(dashboard.Parameters.ToString()))
                    {
                        portalUrl = portalUrl + "&promptAnswerMode=1&promptsAnswerXML=" + dashboard.Parameters;
                    }
                }
                url = portalUrl;
            }

            // Only the copy passed through HttpWebUtility.ReplaceQueryStringParam is logged; the
            // returned URL is left as built.
            string toLog = url;
            toLog = HttpWebUtility.ReplaceQueryStringParam(toLog);
            Logger4Net.Write(LogLevel.Warn, "Requesting Url : " + toLog);
            return url;
        }

        /// <summary>
        /// Gets the dashboard URL download.
        /// </summary>
        /// <param name="dashboard">The dashboard.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>Dashboard URLs.</returns>
        public string GetDashboardUrl_download(DashboardModel dashboard, BIModel userData)
        {
            // Returns the plain page address, base URL plus escaped PortalPath and Page with the
            // same Dashboards replacement, without action, parameters, state or credentials. Any
            // error and every non-OBIEE type give an empty string.
            string url = string.Empty;
            try
            {
                if (userData.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    var portalUrl = string.Empty;
                    if (userData.IsSeleniumConnection == false || userData.UseCustomCredentials == false)
                    {
                        var baseUrl = userData.Url.Split('?').FirstOrDefault();
                        portalUrl = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
                    }
                    else
                    {
                        var baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                        portalUrl = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
                    }
                    portalUrl = portalUrl + "&Page=" + HttpUtility.UrlEncode(dashboard.PageName);
                    url = portalUrl;
                    bool replaceFlag = false;
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ReplaceDashboardsToPortal"].ToString(), out replaceFlag);
                    if (replaceFlag)
                    {
                        url = url.Replace("%2FDashboards%2F", "%2F_portal%2F");
                    }
                }
            }
            catch
            {
            }
            return url;
        }

        /// <summary>
        /// Gets the dashboard URL.
        /// </summary>
        /// <param name="dashboard">The dashboard.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>Dashboard URL.</returns>
        public string GetTempUrl(DashboardModel dashboard, BIModel userData)
        {
            // Builds the request DashboardClientXML() uses to fetch the page state: like
            // GetDashboardUrl but with an empty format, the page name escaped with
            // Uri.EscapeDataString, and the stored ClientStateXML instead of
            // Parsed_ClientStateXML. It does not look at the server type.
            string url = string.Empty;
            if (userData.IsSeleniumConnection == false || userData.UseCustomCredentials == false)
            {
                var baseUrl = userData.Url.Split('?').FirstOrDefault();
                url = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
            }
            else
            {
                var baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                url = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
            }
            url = url + "&Page=" + System.Uri.EscapeDataString(dashboard.PageName);
            url += "&Action=Extract&format=";
            // Parameters and the stored state are appended without encoding, the state from this
            // instance rather than from dashboard.
            if (dashboard.Parameters != null && !string.IsNullOrEmpty(dashboard.Parameters.ToString()))
            {
                url = url + "&" + dashboard.Parameters;
            }
            if (!string.IsNullOrEmpty(this.ClientStateXML))
            {
                url = url + "&ClientStateXML=" + this.ClientStateXML;
            }
            // Same credential rule as GetDashboardUrl; the early return skips the Dashboards
            // replacement below.
            if (userData.ModelVersion == BIModelVersion.Eleven_G)
            {
                if (userData.IsImpersonate == true)
                {
                    return url + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim()));
                }
                else if (userData.IsActAs == true)
                {
                    return url + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim()));
                }
                return url + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()));
            }
            var tempurl = url;
            // A value that bool.TryParse cannot read leaves the replacement off.
            bool replaceFlag = false;
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ReplaceDashboardsToPortal"].ToString(), out replaceFlag);
            if (replaceFlag)
            {
                tempurl = url.Replace("%2FDashboards%2F", "%2F_portal%2F");
            }
            return tempurl;
        }

        /// <summary>
        /// Gets the dashboard URL.
        /// </summary>
        /// <param name="dashboard">The dashboard.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>Dashboard URL.</returns>
        public string GetTempUrl(DashboardModel dashboard, BIModel userData, string clientxmldata, string reloadurl)
        {
            // Used once per selector choice by DashboardClientXML(bool): it has no Action
            // parameter of its own, the given state goes in as ClientStateXML, and reloadurl, the
            // choice's SelectColumnChoice query, follows it.
            string url = string.Empty;
            if (userData.IsSeleniumConnection == false || userData.UseCustomCredentials == false)
            {
                var baseUrl = userData.Url.Split('?').FirstOrDefault();
                url = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
            }
            else
            {
                var baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                url = baseUrl + "?Dashboard&PortalPath=" + (System.Uri.EscapeDataString(dashboard.PagePath.TrimEnd('/')));
            }
            url = url + "&Page=" + System.Uri.EscapeDataString(dashboard.PageName);

            if (dashboard.Parameters != null && !string.IsNullOrEmpty(dashboard.Parameters.ToString()))
            {
                url = url + "&" + dashboard.Parameters;
            }
            if (!string.IsNullOrEmpty(clientxmldata))
            {
                url = url + "&ClientStateXML=" + clientxmldata;
            }
            // reloadurl is added only while this instance has a stored ClientStateXML, regardless
            // of clientxmldata.
            if (!string.IsNullOrEmpty(this.ClientStateXML))
            {
                url = url + reloadurl;
            }
            if (userData.ModelVersion == BIModelVersion.Eleven_G)
            {

                if (userData.IsImpersonate == true)
                {
                    return url + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim()));
                }
                else if (userData.IsActAs == true)
                {
                    return url + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim()));
                }
                return url + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()));
            }
            var tempurl = url;
            bool replaceFlag = false;
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ReplaceDashboardsToPortal"].ToString(), out replaceFlag);
            if (replaceFlag)
            {
                tempurl = url.Replace("%2FDashboards%2F", "%2F_portal%2F");
            }
            return tempurl;
        }

        /// <summary>
        /// Downloads the file bytes.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <returns>data bytes.</returns>
        public byte[] DownloadFileBytes(string url)
        {
            // Plain download through WebClient without cookies or timeout settings; any failure is
            // logged, sets Access to Error and returns null.
            byte[] data = null;

            try
            {
                WebClient client = new WebClient();
                data = client.DownloadData(url);
                client.Dispose();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                this.Access = EStatus.Error;
            }
            return data;
        }

        /// <summary>
        /// Creates the benchmark file.
        /// </summary>
        /// <returns>true if it is created.</returns>
        public bool CreateBenchmarkFile()
        {
            // Writes BenchmarkData to the Dashboard folder under AppDirectory and stores the path
            // in BenchmarkLocation. The extension follows the checks DashboardBenchmark uses:
            // .html for HTML or taskResponse content and for anything that is not a PDF, .pdf when
            // the trimmed text starts with %PDF or when the content cannot be decoded.
            bool isCreated = true;
            try
            {
                string userProfilePath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Dashboard");
                var ext = ".pdf";
                try
                {
                    using (var sr = new StreamReader(new MemoryStream(BenchmarkData), Encoding.UTF8))
                    {
                        string result = sr.ReadToEnd();
                        if ((result.Trim().StartsWith("<!DOCTYPE")) || (result.Trim().StartsWith("<taskResponse")) ||
                            (BIModel.BI_Type.softwareType == BISoftware.OBIEE && CheckHtml.ContainsHTML(result.ToString().Trim())))
                        {
                            ext = ".html";
                        }
                        else if (result.Trim().StartsWith("%PDF"))
                        {
                            ext = ".pdf";
                        }
                        else
                        {
                            ext = ".html";
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // The name is PageName with spaces, backslashes, slashes, colons and quotes
                // replaced by '_', then _Benchmark_, Id, '_' and BenchmarkEndTime as 18 digits
                // from the four-digit year down to ten-thousandths of a second. "//" is replaced
                // before "/", so A//B gives A_B rather than A__B; PageName "Q1/S" with Id 7 gives
                // "Q1_S_Benchmark_7_", the 18 digits and the extension.
                BenchmarkLocation = System.IO.Path.Combine(userProfilePath, (PageName.Replace(" ", "_")).Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(":", "_").Replace("'", "_").Replace("\"", "_") + "_Benchmark_" + this.Id + "_" + this.BenchmarkEndTime.Value.ToString("yyyyMMddHHmmssffff") + ext);

                // An existing file with that name is not overwritten and the result stays true;
                // the folder is created only when a new file is about to be written.
                if (!File.Exists(BenchmarkLocation))
                {
                    if (!Directory.Exists(userProfilePath))
                    {
                        Directory.CreateDirectory(userProfilePath);
                    }
                    try
                    {
                        using (FileStream stream = new FileStream(BenchmarkLocation, FileMode.Create, FileAccess.Write))
                        {
                            stream.Write(BenchmarkData, 0, BenchmarkData.Length);
                            stream.Close();
                        }
                        isCreated = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        isCreated = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the write itself, such as a BenchmarkEndTime without value, are
                // logged and reported in an alert carrying the 0xBIV058 message.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString());
                });
            }
            return isCreated;
        }

        /// <summary>
        /// Checks if benchmark is available.
        /// </summary>
        /// <returns>true if it is available.</returns>
        public bool CheckBenchmarkLocation()
        {
            // True when BenchmarkLocation names an existing file; otherwise, when data is held,
            // CreateBenchmarkFile writes it and sets a new BenchmarkLocation, and with neither the
            // result is false.
            if (!string.IsNullOrEmpty(BenchmarkLocation) && System.IO.File.Exists(BenchmarkLocation))
            {
                return true;
            }
            if (BenchmarkData != null)
            {
                return CreateBenchmarkFile();
            }
            return false;
        }
    }
}
