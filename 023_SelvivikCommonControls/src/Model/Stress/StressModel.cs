/*
 * Holds one stress-test target: a BI report's identifiers, the chosen BI user, report type, export
 * format and URL query parameters, plus timing and status values from a run, all raising change
 * notifications through the base view model. Setting BIModel, Model_type or SelectedFormat
 * rebuilds FormatCollection from TreeModelData's export format table through the application
 * dispatcher, filtered by the user's software type and the current model type. The SelectedFormat
 * setter then appends standard Tableau query parameters to Parameters when they are missing, and
 * data-export ones for Tableau image reports. TotalTime derives the run duration from StartTime
 * and EndTime, less Ignore_time.
 */
#region Imports
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml.Serialization;
#endregion
namespace Selvivik.CommonControls.Model.Stress
{
    #region Model
    public partial class StressModel : SelvivikViewModelBase
    {
        #region properties

        /// <summary>
        /// Used only for Tableau users by the SelectedFormat setter. The first is followed by the
        /// TableauResolution config value, giving "&amp;:size=" plus that value. The second is
        /// appended when no toolbar key is present yet.
        /// </summary>
        private const string standardParameters_one = "&:size=";
        private const string standardParameters_two = "&toolbar=no";
        /// <summary>
        /// Appended by setParameters for Tableau image reports in DATA format, each one only when
        /// its key is not already in the decoded Parameters.
        /// </summary>
        private const string tableauDataParameters_one = "&valueformat=formattedValue";
        private const string tableauDataParameters_two = "&includeallcolumns=false";
        private const string tableauDataParameters_three = "&resultset=summary";
        /// <summary>
        /// Backing field for Is_New; a freshly built model starts out as new.
        /// </summary>
        private bool _is_new = true;
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged(() => this.Id);
            }
        }

        /// <summary>
        /// Backing field for IsSelected, which defaults to true.
        /// </summary>
        private bool _isSelected = true;
        /// <summary>
        /// This run status, like the other run statuses and times below, carries JsonIgnore, so
        /// JSON serialization skips it.
        /// </summary>
        private EStatus _dataLoadStatus;
        [JsonIgnore]
        public EStatus DataLoadStatus
        {
            get { return _dataLoadStatus; }
            set
            {
                _dataLoadStatus = value;
                this.OnPropertyChanged(() => this.DataLoadStatus);
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                // Null is replaced by string.Empty and stored, so readers never get null. The
                // other string properties below follow the same rule.
                if (string.IsNullOrEmpty(_description))
                    _description = string.Empty;
                return _description;
            }
            set
            {
                _description = value;
                this.OnPropertyChanged(() => this.Description);
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                    _name = string.Empty;
                return _name;
            }
            set
            {
                _name = value;
                this.OnPropertyChanged(() => this.Name);
            }
        }

        private string _tableau_sitename;
        public string Tableau_sitename
        {
            get
            {
                if (string.IsNullOrEmpty(_tableau_sitename))
                    _tableau_sitename = string.Empty;
                return _tableau_sitename;
            }
            set
            {
                _tableau_sitename = value;
                this.OnPropertyChanged(() => this.Tableau_sitename);
            }
        }

        private Dictionary<string, CookieContainer> _tableau_cookies;
        /// <summary>
        /// Excluded from XML serialization only. The getter creates an empty dictionary on first
        /// read, so callers can add containers without a null check.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, CookieContainer> Tableau_Cookies
        {
            get
            {
                if (_tableau_cookies == null)
                    _tableau_cookies = new Dictionary<string, CookieContainer>();
                return _tableau_cookies;
            }
            set
            {
                _tableau_cookies = value;
                this.OnPropertyChanged(() => this.Tableau_Cookies);
            }
        }

        private string _pageName;
        public string PageName
        {
            get
            {
                if (string.IsNullOrEmpty(_pageName))
                    _pageName = string.Empty;
                return _pageName;
            }
            set
            {
                _pageName = value;
                this.OnPropertyChanged(() => this.PageName);
            }
        }

        private string _pagePath;
        public string PagePath
        {
            get
            {
                if (string.IsNullOrEmpty(_pagePath))
                    _pagePath = string.Empty;
                return _pagePath;
            }
            set
            {
                _pagePath = value;
                this.OnPropertyChanged(() => this.PagePath);
            }
        }

        public bool Is_New
        {
            get { return _is_new; }
            set
            {
                _is_new = value;
                this.OnPropertyChanged(() => this.Is_New);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.OnPropertyChanged(() => this.IsSelected);
            }
        }

        private string _parameters;

        public string Parameters
        {
            get
            {
                if (string.IsNullOrEmpty(_parameters))
                    _parameters = string.Empty;
                return _parameters;
            }
            // Unlike most setters here, this one marks the model dirty. The SelectedFormat setter
            // and setParameters append through this setter, so each append raises a notification
            // and sets IsDirty.
            set
            {
                _parameters = value;
                this.OnPropertyChanged(() => this.Parameters);
                this.IsDirty = true;
            }
        }

        private ObservableCollection<string> _formatCollection = new ObservableCollection<string>();
        public ObservableCollection<string> FormatCollection
        {
            // Lazily fills the list on first read with the distinct formats allowed for this
            // software type and model type, in export-table ID order, leaving out JAVASCRIPT. The
            // fill runs through the application dispatcher and reads BIModel.BI_Type, so the list
            // stays empty until BIModel is set.
            get
            {
                // The fill assigns the field directly rather than going through the setter, so no
                // FormatCollection notification is raised here. The return reads the field after
                // Dispatch has been called.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // A list that is already filled skips the query. A query that yields nothing
                    // leaves the list empty, so the query runs again on the next read.
                    if (_formatCollection.Count <= 0 && BIModel != null)
                        _formatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection
                           .Where(r => r.Soft_type == BIModel.BI_Type.softwareType && r.Model_Type == this.Model_type && r.Format.ToUpper() != "JAVASCRIPT")
                           .OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());

                });
                return _formatCollection;
            }
            set
            {
                _formatCollection = value;
                OnPropertyChanged(() => this.FormatCollection);
            }
        }

        private string _selectedFormat;
        public string SelectedFormat
        {
            get
            {
                // An empty selection falls back to the first listed format. Reading
                // FormatCollection can trigger its lazy fill, and the result is null when the list
                // stays empty.
                if (string.IsNullOrEmpty(_selectedFormat))
                    _selectedFormat = FormatCollection.FirstOrDefault();
                return _selectedFormat;
            }
            set
            {
                // Without a BI user there is no format list yet, so the given format is kept.
                if (value != null && BIModel == null)
                {
                    _selectedFormat = value;
                }
                else if (value != null)
                {
                    // The rebuild goes through the FormatCollection setter, so it uses the current
                    // Model_type and the user's software type.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        FormatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection
                            .Where(r => r.Soft_type == BIModel.BI_Type.softwareType && r.Model_Type == this.Model_type && r.Format.ToUpper() != "JAVASCRIPT")
                            .OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                    });
                    OnPropertyChanged(() => this.FormatCollection);
                    // The match ignores case and keeps the list's own spelling, so "pdf" becomes
                    // "PDF" if the list holds "PDF". A format that is not in the list yields null
                    // here.
                    _selectedFormat = FormatCollection.Where(r => r.ToUpper() == value.ToUpper()).FirstOrDefault();
                }
                // Falls back to PDF when no match was found, or when value was null and nothing
                // had been selected before. It stays null if the list has no PDF entry.
                if (_selectedFormat == null)
                    _selectedFormat = FormatCollection.Where(r => r.ToUpper() == "PDF").FirstOrDefault();
                OnPropertyChanged(() => this.SelectedFormat);

                // The resolution setting is read on every set, whatever the software type.
                string Tableau_imageresolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                // Parameters is URL-decoded and lower-cased before the check, so an encoded
                // "%3Asize" also counts as present. For example, empty Parameters for a Tableau
                // user end up as "&:size=" plus the resolution, followed by "&toolbar=no".
                if (this.BIModel != null && BIModel.BI_Type.softwareType == BISoftware.TABLEAU && !HttpUtility.UrlDecode(this.Parameters).ToLower().Contains(":size".ToLower()))
                {
                    this.Parameters = this.Parameters + standardParameters_one + Tableau_imageresolution;
                }
                if (this.BIModel != null && BIModel.BI_Type.softwareType == BISoftware.TABLEAU && !HttpUtility.UrlDecode(this.Parameters).ToLower().Contains("toolbar".ToLower()))
                {
                    this.Parameters = this.Parameters + standardParameters_two;
                }

                // Only the DATA format leads to the data-export parameters; setParameters then
                // checks again for a Tableau user and the IMAGE model type.
                if (_selectedFormat != null && _selectedFormat.ToUpper().Equals("DATA"))
                {
                    setParameters();
                }
                // Set on every assignment, including null.
                this.IsDirty = true;

            }
        }

        /// <summary>
        /// Needs _selectedFormat to be non-null, because it is upper-cased once BIModel is known to
        /// be set; the only caller checks this first. Each part is added only when its key is
        /// missing from the decoded Parameters, so repeated calls add nothing twice. For example,
        /// "&amp;valueformat=raw" gains only the includeallcolumns and resultset parts.
        /// </summary>
        private void setParameters()
        {
            if (this.BIModel != null && _selectedFormat.ToUpper().Equals("DATA") && BIModel.BI_Type.softwareType == BISoftware.TABLEAU && this.Model_type==BIModelType.IMAGE)
            {
                if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains("valueformat".ToLower()))
                {
                    Parameters = Parameters + tableauDataParameters_one;
                }
                if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains("includeallcolumns".ToLower()))
                {
                    this.Parameters = this.Parameters + tableauDataParameters_two;
                }
                if (!HttpUtility.UrlDecode(Parameters).ToLower().Contains("resultset".ToLower()))
                {
                    Parameters = Parameters + tableauDataParameters_three;
                }
            }
        }

        private BIModel _bIModel;

        /// <summary>
        /// The setter replaces the given value with the matching entry from UserCollection, so
        /// BIModel holds that collection's instance rather than the value itself. The field is set
        /// to value before UserCollection is read, which lets the UserCollection getter load the
        /// collection from the value's Mapping when none is cached.
        /// </summary>
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                // A null value leaves the current BIModel unchanged, but both notifications below
                // are still raised.
                if (value != null)
                {
                    _bIModel = value;
                    if (this.UserCollection != null)
                    {
                        // The exact match needs the actual user name, user name and namespace to
                        // agree. If none matches, the field becomes null here and the fallback
                        // below runs.
                        _bIModel = this.UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                        this.IsDirty = true;
                    }

                    // When no exact match exists, the user collection is reloaded from the value's
                    // mapping and matched by actual user name plus user name, then by actual user
                    // name only. If nothing matches, BIModel ends up null even though a value was
                    // given.
                    if (_bIModel == null && value != null && value.Mapping != null)
                    {
                        this.UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (this.UserCollection != null)
                        {
                            _bIModel = this.UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_bIModel == null)
                                _bIModel = this.UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            this.IsDirty = true;
                        }
                    }
                    // Formats are rebuilt from the matched user's software type; with no match,
                    // the old list is kept.
                    if (_bIModel != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            FormatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection
                            .Where(r => r.Soft_type == _bIModel.BI_Type.softwareType && r.Model_Type == this.Model_type && r.Format.ToUpper() != "JAVASCRIPT")
                            .OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                        });
                    }
                }
                // Both notifications are raised whether or not a user was matched.
                this.OnPropertyChanged(() => this.FormatCollection);
                this.OnPropertyChanged(() => this.BIModel);

            }
        }

        private string _SAP_REPORT_CUID;
        public string SAP_REPORT_CUID
        {
            get
            {
                if (string.IsNullOrEmpty(_SAP_REPORT_CUID))
                    _SAP_REPORT_CUID = string.Empty;
                return _SAP_REPORT_CUID;
            }
            set
            { _SAP_REPORT_CUID = value; OnPropertyChanged(() => this.SAP_REPORT_CUID); }
        }

        [XmlIgnore]
        BIModelCollection _UserCollection;
        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection UserCollection
        {
            // Loaded from TreeModelData by BIModel's Mapping and cached on first read. It stays
            // null while there is no BIModel or no Mapping. It is excluded from both JSON and XML.
            get
            {
                if (_UserCollection == null && this.BIModel != null && this.BIModel.Mapping != null)
                {
                    _UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                }
                return _UserCollection;
            }
            set
            {
                _UserCollection = value;
                this.OnPropertyChanged(() => UserCollection);
            }
        }

        private string _project_id;
        public string Project_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_project_id))
                    _project_id = string.Empty;
                return _project_id;
            }
            set
            {
                _project_id = value;
                this.OnPropertyChanged(() => this.Project_Id);
            }
        }

        private string _workbook_id;
        public string Workbook_id
        {
            get
            {
                if (string.IsNullOrEmpty(_workbook_id))
                    _workbook_id = string.Empty;
                return _workbook_id;
            }
            set
            {
                _workbook_id = value;
                this.OnPropertyChanged(() => this.Workbook_id);
            }
        }

        private string _tab_user_id;
        public string Tab_User_id
        {
            get
            {
                if (string.IsNullOrEmpty(_tab_user_id))
                    _tab_user_id = string.Empty;
                return _tab_user_id;
            }
            set
            {
                _tab_user_id = value;
                this.OnPropertyChanged(() => this.Tab_User_id);
            }
        }

        private string _view_id;
        public string View_id
        {
            get
            {
                if (string.IsNullOrEmpty(_view_id))
                    _view_id = string.Empty;
                return _view_id;
            }
            set
            {
                _view_id = value;
                this.OnPropertyChanged(() => this.View_id);
            }
        }

        private string _worksheet_id;
        public string Worksheet_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_worksheet_id))
                    _worksheet_id = string.Empty;
                // The value is trimmed on read, but the stored value keeps its whitespace.
                return _worksheet_id.Trim();
            }
            set
            {
                _worksheet_id = value;
                this.OnPropertyChanged(() => this.Worksheet_Id);
            }
        }

        private string _tableau_content_url;
        public string tableau_content_url
        {
            get
            {
                if (string.IsNullOrEmpty(_tableau_content_url))
                    _tableau_content_url = string.Empty;
                return _tableau_content_url;
            }
            set
            {
                _tableau_content_url = value;
                this.OnPropertyChanged(() => this.tableau_content_url);
            }
        }

        private string _SiteId;
        public string SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_SiteId))
                    _SiteId = string.Empty;
                // Trimmed on read like Worksheet_Id; the stored value is left untrimmed.
                return _SiteId.Trim();
            }
            set
            {
                _SiteId = value;
                this.OnPropertyChanged(() => this.SiteId);
            }
        }

        /// <summary>
        /// Access stays NotVerified until it is set.
        /// </summary>
        private EStatus _access = EStatus.NotVerified;
        [JsonIgnore]
        public EStatus Access
        {
            get { return _access; }
            set
            {
                _access = value;
                this.OnPropertyChanged(() => this.Access);
            }
        }

        private bool _isDirty;
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                this.OnPropertyChanged(() => this.IsDirty);
            }
        }

        private bool _isSaved;
        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                _isSaved = value;
                this.OnPropertyChanged(() => this.IsSaved);
            }
        }

        private DateTime? _startTime = null;
        [JsonIgnore]
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.OnPropertyChanged(() => this.StartTime);
            }
        }


        private ObservableCollection<BIModelType> _ReportTypeCollection = new ObservableCollection<BIModelType>();
        public ObservableCollection<BIModelType> ReportTypeCollection
        {
            get { return _ReportTypeCollection; }
            set { _ReportTypeCollection = value; this.OnPropertyChanged(() => this.ReportTypeCollection); }
        }

        private BIModelType _model_type;
        public BIModelType Model_type
        {
            get
            {
                return _model_type;
            }
            set
            {
                // The rebuild below filters on this new value. Without a BIModel the old format
                // list is kept. SelectedFormat is not checked against the new list.
                _model_type = value;
                if (BIModel != null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    FormatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection
                       .Where(r => r.Soft_type == BIModel.BI_Type.softwareType && r.Model_Type == _model_type && r.Format.ToUpper() != "JAVASCRIPT").OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                    });
                }
                this.OnPropertyChanged(() => this.FormatCollection);
                this.OnPropertyChanged(() => this.Model_type);
                // The constructor assigns Model_type, so every new instance starts with IsDirty
                // true.
                this.IsDirty = true;
            }
        }

        //Settings model
        private StressSettings _settings = new StressSettings();
        public StressSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                this.OnPropertyChanged(() => this.Settings);
            }
        }
        /// <summary>
        /// Default result, and also the lower bound TotalTime clamps to.
        /// </summary>
        private double _toatalTime = 0.1;
        /// <summary>
        /// Static, so one instance is shared by every StressModel.
        /// </summary>
        public static StressRunDetails StressRun_Details;

        /// <summary>
        /// Fills the report-type choices in a fixed order and selects the first, Pdf. BIModel is
        /// still null here, so the Model_type setter does not rebuild FormatCollection.
        /// </summary>
        public StressModel()
        {
            ReportTypeCollection.Clear();
            ReportTypeCollection.Add(BIModelType.Pdf);
            ReportTypeCollection.Add(BIModelType.IMAGE);
            ReportTypeCollection.Add(BIModelType.DYNAMIC_HTML);
            ReportTypeCollection.Add(BIModelType.STATIC_HTML);
            ReportTypeCollection.Add(BIModelType.IMAGE_HTML);
            ReportTypeCollection.Add(BIModelType.FLASH);
            ReportTypeCollection.Add(BIModelType.TEXT);
            Model_type = ReportTypeCollection.FirstOrDefault();
        }

        private DateTime? _endTime = null;
        [JsonIgnore]
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.OnPropertyChanged(() => this.EndTime);
            }
        }

        private double _initialResponseTime = 0;
        public double InitialResponseTime
        {
            get { return _initialResponseTime; }
            set
            {
                _initialResponseTime = value;
                this.OnPropertyChanged(() => this.InitialResponseTime);
            }
        }
        /// <summary>
        /// When both times are set, each read recomputes the value: the seconds between them minus
        /// Ignore_time, rounded to two decimals, and stored. A start of 10:00:00 and an end of
        /// 10:00:05.5 with Ignore_time 1.25 give 4.25. With Ignore_time 6 the result is -0.5, which
        /// is clamped to 0.1. A value set through the setter is overwritten on the next read once
        /// both times exist.
        /// </summary>
        public double TotalTime
        {
            get
            {
                if (StartTime != null && EndTime != null)
                    _toatalTime = Math.Round((EndTime.Value - StartTime.Value).TotalSeconds - Ignore_time, 2);
                if (_toatalTime <= 0)
                    _toatalTime = 0.1;
                return _toatalTime;
            }
            set
            {
                _toatalTime = value;
                this.OnPropertyChanged(() => this.TotalTime);
            }
        }

        /// <summary>
        /// Login_Status starts as Pass until it is set otherwise.
        /// </summary>
        private EStatus _Login_Status = EStatus.Pass;
        [JsonIgnore]
        public EStatus Login_Status
        {
            get { return _Login_Status; }
            set
            {
                _Login_Status = value;
                this.OnPropertyChanged(() => this.Login_Status);
            }
        }
        


        private double _ignoreTime = 0;
        public double Ignore_time
        {
            get { return _ignoreTime; }
            // The setter raises no notification, so a binding to TotalTime is not told when
            // Ignore_time changes.
            set
            {
                _ignoreTime = value;
            }
        }

        private WebResponseModelCollection _webResponseModelCollection = new WebResponseModelCollection();

        private string _message;

        /// <summary>
        /// Static, so all StressModel instances share one count.
        /// </summary>
        private static int LoginTrialCount = 0;

        private int _timeOut;
        public int TimeOut
        {
            // A zero timeout makes the getter read CommonTimeOut from config. A failed parse
            // leaves zero, so the config is read again on the next get, and setting zero restores
            // the config value.
            get
            {
                if (_timeOut == 0)
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                OnPropertyChanged(() => this.TimeOut);
            }
        }

        private int _byteCount = 0;
        public int ByteCount
        {
            get { return _byteCount; }
            set { _byteCount = value; OnPropertyChanged(() => this.ByteCount); }
        }
        private Dictionary<string, int> _responseCode = new Dictionary<string, int>();

        private EStatus _runStatus;
        [JsonIgnore]
        public EStatus RunStatus
        {
            get { return _runStatus; }
            set
            {
                _runStatus = value;
                this.OnPropertyChanged(() => this.RunStatus);
            }
        }

        #endregion
    }

    #endregion
}
