/*
 * Models one "Get" step of a functional test case. It logs in to a Tableau environment through
 * Selenium, opens the visualization with the chosen filters and parameters, and then runs the
 * selected download jobs against it. Execute is the entry point: it resets job statuses and loads
 * the view through Execute_Mandatory, or through Run_Load_only_Viz in TestWS mode when a previous
 * task is set. It then calls ExecutedJobs, which runs per-worksheet jobs through Execute_DataJob
 * before the other selected jobs. TaskStatus_Finalize folds all job statuses into the task's
 * Status and RunLog. Each job created here gets this task as ParentTask, and the run paths need
 * Testcase to be a FunctionalTestCaseModel.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Property setters mostly raise change notifications for binding, and BusyModel carries the
    /// progress text shown at each stage of a run.
    /// </summary>
    public class GetTaskModel : ViewModelBase, IFunctionalTask
    {
        private int _Run_id;
        private string _Previous_Task_Id = string.Empty;
        private string _Message;
        FunctionalTaskType _type = FunctionalTaskType.Get;
        string _id;
        string _name;
        IBIObject _biObject;
        bool _isVerified;
        RunStatus _status;
        string _runLog = string.Empty;
        /// <summary>
        /// Both times start at construction time, so RunDuration reads 0 until a run sets them.
        /// </summary>
        DateTime? _startTime = DateTime.Now;
        DateTime? _endTime = DateTime.Now;
        double _runDuration;
        int _rank;
        IsBusyModel _busyModel;
        ObservableCollection<VizObject> _worksheetsCollection;
        ObservableCollection<VizObject> _worksheets_Sel_Collection;
        Visibility _showButton = Visibility.Collapsed;
        GetTaskProperties _properties;
        ObservableCollection<JobBase> _setJobsCollection;
        ObservableCollection<JobBase> _subTaskCollection;
        ObservableCollection<JobBase> _Worksheettaskcollection;
        public DelegateFactory.PostMessageDelegate BrowserPoolDelegate;

        /// <summary>
        /// Used by Json.NET so a deserialized task needs no id argument; Id, IsNewTask and the
        /// collections then come from the JSON, and IsNewTask stays false if the JSON lacks it.
        /// </summary>
        [JsonConstructor]
        private GetTaskModel()
        {
        }

        /// <summary>
        /// A new task takes the Guid's string form as its Id and is flagged new, which lets
        /// Execute_DataJob build worksheet jobs on its first run.
        /// </summary>
        public GetTaskModel(Guid taskId)
        {
            Id = taskId.ToString();
            IsNewTask = true;
        }

        /// <summary>
        /// Rejects null or empty ids with ArgumentException; any other string becomes the Id
        /// unchanged.
        /// </summary>
        public GetTaskModel(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
                throw new ArgumentException("Invalid TaskId");
            Id = taskId;
            IsNewTask = true;
        }

        #region Properties
        /// <summary>
        /// Plain backing store; setting it raises no change notification, so bindings do not see
        /// updates.
        /// </summary>
        public int Run_Id
        {
            get { return _Run_id; }
            set
            {
                _Run_id = value;
            }
        }

        /// <summary>
        /// A null message is normalized to an empty string on read, and the normalized value is
        /// written back to the field.
        /// </summary>
        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_Message))
                    _Message = string.Empty;
                return _Message;
            }
            set { _Message = value; }
        }
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Previous_Task_Id
        {
            get { return _Previous_Task_Id; }
            set
            {
                _Previous_Task_Id = value;
                OnPropertyChanged(() => Previous_Task_Id);
            }
        }

        /// <summary>
        /// Reads never return null: a null name is replaced by an empty string in the field itself.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                    _name = string.Empty;
                return _name;
            }
            set { _name = value; OnPropertyChanged(() => Name); }
        }

        /// <summary>
        /// Read-only and always Get, since the field is only set by its initializer.
        /// </summary>
        public FunctionalTaskType Type
        {
            get { return _type; }

        }

        /// <summary>
        /// On first read with no object set, it takes a clone of the test case's BiObject. Setting
        /// null makes the next read clone again; without a Testcase it stays null. The run paths
        /// cast it to TableauObject and read its Path, Tag and Type.
        /// </summary>
        public IBIObject BiObject
        {
            get
            {
                if (_biObject == null && Testcase != null)
                {
                    _biObject = Testcase.BiObject.Clone();
                }
                return _biObject;
            }
            set { _biObject = value; OnPropertyChanged(() => BiObject); }
        }

        public bool IsVerified
        {
            get { return _isVerified; }
            set
            {
                _isVerified = value;
                OnPropertyChanged(() => IsVerified);
            }
        }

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
        /// Reads return the log trimmed of leading and trailing whitespace and store the trimmed
        /// text back. Example: a log of "Failed" followed by a newline reads as "Failed", so a
        /// trailing line break appended earlier is gone once TaskStatus_Finalize appends to it.
        /// </summary>
        public string RunLog
        {
            get
            {
                if (string.IsNullOrEmpty(_runLog))
                    _runLog = string.Empty;
                _runLog = _runLog.Trim();
                return _runLog;
            }
            set { _runLog = value; OnPropertyChanged(() => RunLog); }
        }
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; OnPropertyChanged(() => StartTime); }
        }

        /// <summary>
        /// Also announces RunDuration, which is derived from EndTime minus StartTime.
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => EndTime);
                OnPropertyChanged(() => RunDuration);
            }
        }

        /// <summary>
        /// Derived in the getter: when both times are set, the seconds between them are pushed
        /// through the setter, which stores them and rewrites EndTime as StartTime plus those
        /// seconds, the same instant. Example: StartTime 10:00:00 and EndTime 10:00:12.5 give 12.5.
        /// The setter needs StartTime to have a value. Left out of JSON because it is recomputed.
        /// </summary>
        [JsonIgnore]
        public double RunDuration
        {
            get
            {
                if (EndTime != null && StartTime != null)
                {
                    var timeduration = (EndTime.Value - StartTime.Value);
                    RunDuration = timeduration.TotalSeconds;
                }
                return _runDuration;
            }
            set
            {
                _runDuration = value;
                EndTime = StartTime.Value.AddSeconds(value);
                OnPropertyChanged(() => RunDuration);
            }
        }

        public int Rank
        {
            get { return _rank; }
            set { _rank = value; OnPropertyChanged(() => Rank); }
        }

        /// <summary>
        /// Set true by both public constructors; Execute_DataJob only generates worksheet jobs for
        /// new tasks.
        /// </summary>
        public bool IsNewTask { get; set; }

        /// <summary>
        /// Created on first read, so callers can call SetBusyIndicator without a null check;
        /// excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                    _busyModel = new IsBusyModel();
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        /// <summary>
        /// Excluded from JSON, so it must be assigned after deserialization before BiObject cloning
        /// or any run.
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase
        {
            get; set;
        }

        /// <summary>
        /// Worksheet list of the loaded view, filled by the metadata job in Execute_Mandatory; it
        /// is read to default the worksheet of Filters and Marks jobs and to build worksheet jobs.
        /// Never null on read.
        /// </summary>
        public ObservableCollection<VizObject> WorksheetsCollection
        {
            get
            {
                if (_worksheetsCollection == null)
                {
                    _worksheetsCollection = new ObservableCollection<VizObject>();
                }
                return _worksheetsCollection;
            }
            set
            {
                _worksheetsCollection = value;
                OnPropertyChanged(() => WorksheetsCollection);
            }
        }

        public ObservableCollection<VizObject> Worksheets_Sel_Collection
        {
            get
            {
                if (_worksheets_Sel_Collection == null)
                {
                    _worksheets_Sel_Collection = new ObservableCollection<VizObject>();
                }
                return _worksheets_Sel_Collection;
            }
            set
            {
                _worksheets_Sel_Collection = value;
                OnPropertyChanged(() => Worksheets_Sel_Collection);
            }
        }

        /// <summary>
        /// Collapsed again at the start of every Execute.
        /// </summary>
        public Visibility ShowButton
        {
            get { return _showButton; }
            set { _showButton = value; OnPropertyChanged(() => ShowButton); }
        }

        /// <summary>
        /// Supplies browser width, height and DataRequestType to the run methods; a default
        /// instance is created on first read.
        /// </summary>
        public GetTaskProperties Properties
        {
            get { if (_properties == null) { _properties = new GetTaskProperties(); } return _properties; }
            set { _properties = value; OnPropertyChanged(() => this.Properties); }
        }

        /// <summary>
        /// Set jobs applied to the view after it loads; only the selected ones feed
        /// IncludeSetFilters and the set loops.
        /// </summary>
        public ObservableCollection<JobBase> SetJobsCollection
        {
            get
            {
                if (_setJobsCollection == null)
                    _setJobsCollection = new ObservableCollection<JobBase>();
                return _setJobsCollection;
            }
            set { _setJobsCollection = value; OnPropertyChanged(() => SetJobsCollection); }
        }

        /// <summary>
        /// Main download jobs: LoadDefaultJobCollection replaces the list, SetDefaultJobSelection
        /// marks entries selected, and ExecutedJobs runs the selected ones.
        /// </summary>
        public ObservableCollection<JobBase> SubTaskCollection
        {
            get
            {
                if (_subTaskCollection == null)
                    _subTaskCollection = new ObservableCollection<JobBase>();
                return _subTaskCollection;
            }
            set { _subTaskCollection = value; OnPropertyChanged(() => SubTaskCollection); }
        }

        /// <summary>
        /// One job per worksheet, built by Execute_DataJob and matched by name case-insensitively.
        /// Status reset and finalization include its members only while the Worksheets sub job is
        /// selected or absent.
        /// </summary>
        public ObservableCollection<JobBase> WorksheetTaskcollection
        {
            get
            {
                if (_Worksheettaskcollection == null)
                    _Worksheettaskcollection = new ObservableCollection<JobBase>();
                return _Worksheettaskcollection;
            }
            set { _Worksheettaskcollection = value; OnPropertyChanged(() => WorksheetTaskcollection); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a fresh sub-job list with one job per DataOption value, in enum declaration
        /// order. Excluded options are skipped, and so is any option for which the factory returns
        /// null. With no argument, DataRowLoad, DataAssertion and WorksheetTimeReport are excluded.
        /// A supplied list replaces these defaults entirely, so an empty list includes every option
        /// the factory builds. Assigning through the property raises a change notification and
        /// drops the earlier jobs and their selections.
        /// </summary>
        public void LoadDefaultJobCollection(List<DataOption> excludeJobs = null)
        {
            if (excludeJobs == null)
            {
                excludeJobs = new List<DataOption>();
                excludeJobs.Add(DataOption.DataRowLoad);
                excludeJobs.Add(DataOption.DataAssertion);
                excludeJobs.Add(DataOption.WorksheetTimeReport);
            }
            var jobs = new ObservableCollection<JobBase>();
            foreach (var option in Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList())
            {
                if (!excludeJobs.Contains(option))
                {
                    var job = DataJobFactory.CreateJob(option);
                    if (job != null)
                    {
                        // Jobs reach back to this task through ParentTask while they run.
                        job.ParentTask = this;
                        jobs.Add(job);
                    }
                }
            }
            SubTaskCollection = jobs;
        }

        /// <summary>
        /// Builds the set jobs from Filters and SetParameter only, in enum order, with this task as
        /// parent. It writes the backing field directly, so no change notification is raised.
        /// </summary>
        public void LoadDefaultSetCollection()
        {
            var setOptions = new List<DataOption> { DataOption.Filters, DataOption.SetParameter };
            var jobs = new ObservableCollection<JobBase>();
            foreach (var option in Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList())
            {
                if (setOptions.Contains(option))
                {
                    var job = DataJobFactory.CreateJob(option);
                    if (job != null)
                    {
                        job.ParentTask = this;
                        jobs.Add(job);
                    }
                }
            }
            _setJobsCollection = jobs;
        }

        /// <summary>
        /// Logs in, loads the view, applies the set jobs and optionally reloads the worksheets.
        /// Returns an empty string on success and a message on a login or load failure. On an
        /// exception it also returns an empty string but sets Status to Error and IsVerified to
        /// false, so Execute skips both the jobs and finalization. LoadWS controls the metadata
        /// reload; setFilters controls whether selected set jobs are applied to the loaded view.
        /// </summary>
        public async Task<String> Execute_Mandatory(bool LoadWS, bool setFilters = true)
        {
            string Return_Message = "";
            var timer_SSO_Login = new Stopwatch();

            try
            {
                // Times the login or login check; the result is stored as the test case's
                // BrowserLoginDuration.
                timer_SSO_Login.Start();
                this.BusyModel.SetBusyIndicator(true, "SSO Login...");
                var tableauService = new TableauDataService();
                // The task counts as verified until a step fails.
                IsVerified = true;
                TableauLoginJob tlj = new TableauLoginJob();
                var functionalTC = (this.Testcase as FunctionalTestCaseModel);
                var browser = Browser.IE;
                // The browser comes from configuration. A name that is not a Browser member makes
                // Enum.Parse throw, which lands in the catch below; an unparsable timeout leaves
                // browserTimeOut at 0.
                var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                browser = (Browser)Enum.Parse(typeof(Browser), browserType);
                functionalTC.BIConnection.SelectedBrowser = browser;
                var browserTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                var browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, browserTimeOut, functionalTC.BIConnection.Mapping)
                {
                    Width = Properties.BrowserWidth,
                    Height = Properties.BrowserHeight
                };
                var browsercheck = false;
                // Headless and htmlunit skip the login check and are treated as already logged in,
                // so no SSO login runs for them.
                if (functionalTC.BIConnection.SelectedBrowser == Browser.Headless || functionalTC.BIConnection.SelectedBrowser == Browser.htmlunit)
                {
                    browsercheck = true;
                }
                else
                {
                    browsercheck = tlj.IsTableauLoggedIn(functionalTC.BIConnection, browserProp);
                }
                if (!browsercheck)
                {
                    // When the connection carries no Selenium scripts, they are borrowed from the
                    // connection with the same Id under the first root of the shared tree model.
                    if (functionalTC.BIConnection.Selenium_Scripts == null || (functionalTC.BIConnection.Selenium_Scripts != null && functionalTC.BIConnection.Selenium_Scripts.Rows.Count == 0))
                    {
                        var _parent = TreeModelData.Instance.Collection[0].Children;
                        var bicon = _parent.Where(c => c.Id == functionalTC.BIConnection.Id).FirstOrDefault();
                        if (bicon != null)
                        {
                            functionalTC.BIConnection.Selenium_Scripts = bicon.Selenium_Scripts;
                        }
                    }
                    // The login runs on a clone whose content URL is changed, so the test case's
                    // own connection keeps its URL. The script lookup is repeated on the clone in
                    // case it has no scripts.
                    var _biConnection = (BIModel)functionalTC.BIConnection.Clone();
                    if (_biConnection.Selenium_Scripts == null || (_biConnection.Selenium_Scripts != null && _biConnection.Selenium_Scripts.Rows.Count == 0))
                    {
                        var _parent = TreeModelData.Instance.Collection[0].Children;
                        var bicon = _parent.Where(c => c.Id == _biConnection.Id).FirstOrDefault();
                        if (bicon != null)
                        {
                            _biConnection.Selenium_Scripts = bicon.Selenium_Scripts;
                        }
                    }
                    // The content URL is the object's Path, or its Tag for a dashboard. BiObject
                    // must be a TableauObject here; otherwise the Type read fails and the catch
                    // handles it.
                    _biConnection.tableau_content_url = this.BiObject.Path;
                    var biObject = this.BiObject as TableauObject;
                    if (biObject.Type == BIModelType.Tableau_Dashboard)
                    {
                        _biConnection.tableau_content_url = this.BiObject.Tag;
                    }
                    browsercheck = await tlj.SSO_Login(functionalTC.UniqueKey, _biConnection, (int)Properties.BrowserWidth, (int)Properties.BrowserHeight);
                }
                timer_SSO_Login.Stop();
                functionalTC.BrowserLoginDuration = timer_SSO_Login.Elapsed.TotalSeconds;
                // The timing line is logged on every run, whether a full login or only a check
                // took place.
                Logger4Net.Write(LogLevel.Info, string.Format("{0}: Time Taken to Login / to check login '{1}' (s) .", System.Reflection.MethodBase.GetCurrentMethod().Name, timer_SSO_Login.Elapsed.TotalSeconds));
                timer_SSO_Login.Reset();
                if (!browsercheck)
                {
                    IsVerified = false;
                    Return_Message = "Failed to Login to tableau environment.";
                    this.RunLog = "Failed to Login to tableau environment.";
                    Logger4Net.Write(LogLevel.Info, string.Format("{0}:{1}.", System.Reflection.MethodBase.GetCurrentMethod().Name, "Selenium Login Failed."));
                    // The alert is dispatched to the UI thread and shown only when not running as
                    // a server.
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Return_Message.ToString() },
                                Header = "ERROR",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    // Execute treats this non-empty message as an error and sets Status to Error.
                    return Return_Message;
                }
                this.BusyModel.SetBusyIndicator(true, "Loading Visualization...");
                string pdfFilters = string.Empty;
                List<DataRow> steps = null;
                // Builds two things from the selected filters and parameters: a query-string form
                // for the PDF job, and launch steps that apply categorical filters while the view
                // opens. Both keep their initial values when no set job is selected.
                IncludeSetFilters(ref pdfFilters, ref steps);
                var pdfJob = SubTaskCollection.Where(j => j.Type == DataOption.PDFJob).FirstOrDefault();
                if (pdfJob != null)
                {
                    (pdfJob as PDFJob).Parameters = pdfFilters;
                }
                // Holds the row-limit argument for the launch, for example DataRowCount 500 gives
                // "maxrows=500".
                var duration = $"maxrows={functionalTC.Settings.DataRowCount}";
                var returnVal = tlj.Launch_Embed_Browser(functionalTC.UniqueKey, functionalTC.BIConnection, this.BiObject, Properties.BrowserWidth, Properties.BrowserHeight, duration, steps);
                if (!returnVal)
                {
                    IsVerified = false;
                    Return_Message = "Loading Visualization Failed";
                    this.RunLog = "Failed to Load Visualization.";
                    Logger4Net.Write(LogLevel.Info, string.Format("{0}:{1}.", System.Reflection.MethodBase.GetCurrentMethod().Name, "Selenium Visualization Load Failed."));
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Return_Message.ToString() },
                                Header = "ERROR",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    return Return_Message;
                }
                // Applies each selected set job to the loaded view. A Filters or Marks job with no
                // worksheet chosen defaults to the first name in WorksheetsCollection as it stands
                // before the reload below; when the collection is empty the worksheet stays unset.
                foreach (var job in this.SetJobsCollection.Where(x => x.IsSelected))
                {
                    BusyModel.SetBusyIndicator(true, String.Format("Setting {0}...", job.Type));
                    if (job.Type == DataOption.Filters || job.Type == DataOption.Marks)
                    {
                        if (WorksheetsCollection.Count > 0)
                        {
                            var prevWorksheet = WorksheetsCollection.FirstOrDefault().Name;
                            switch (job.Type)
                            {
                                case DataOption.Filters:
                                    if (string.IsNullOrEmpty((job as FiltersJob).CurrentWorksheet))
                                        (job as FiltersJob).CurrentWorksheet = prevWorksheet;
                                    break;
                                case DataOption.Marks:
                                    if (string.IsNullOrEmpty((job as MarksJob).CurrentWorksheet))
                                        (job as MarksJob).CurrentWorksheet = prevWorksheet;
                                    break;
                            }
                        }
                    }
                    if (setFilters)
                        await job.Set(functionalTC);
                }
                // Replaces the worksheet list with what the metadata job reads from the open view;
                // GetData must return a List<VizObject> for the cast to hold.
                if (LoadWS)
                {
                    this.BusyModel.SetBusyIndicator(true, "Loading Worksheets...");
                    var metadata = new MetaDataJob(Guid.NewGuid())
                    {
                        Type = DataOption.Metadata
                    };
                    (metadata as JobBase).ParentTask = this;
                    List<VizObject> worksheets = (List<VizObject>)await metadata.GetData(Testcase);
                    WorksheetsCollection = new ObservableCollection<VizObject>(worksheets);
                }

            }
            catch (Exception excepn)
            {
                // Any exception, including a configuration parse error, marks the task as errored,
                // yet the empty message is still returned.
                Logger4Net.WriteException(excepn);
                Status = RunStatus.Error;
                IsVerified = false;
            }
            finally
            {
                timer_SSO_Login = null;
            }
            return Return_Message;
        }

        /// <summary>
        /// Collects the selected set jobs whose Data holds UTF-8 JSON. For Filters it keeps
        /// selected categorical filters whose lower-cased name does not start with "action (" or
        /// "action(". For each one it appends "&amp;name=values", trims the filter's values to the
        /// selected ones and later builds launch steps from them. For SetParameter it appends
        /// "&amp;name=value" for each parameter with a non-empty current value. With several
        /// Filters jobs selected, steps ends up holding those of the last job that kept a filter.
        /// </summary>
        private void IncludeSetFilters(ref string pdfFilters, ref List<DataRow> steps)
        {
            var setJobs = new ObservableCollection<JobBase>(this.SetJobsCollection.Where(j => j.IsSelected));
            if (setJobs != null && setJobs.Count() > 0)
            {
                var filters = new StringBuilder("");
                foreach (var setjob in setJobs)
                {
                    if (setjob != null && setjob.Data != null && setjob.Data.Length > 0)
                    {
                        var stringToParse = Encoding.UTF8.GetString(setjob.Data);
                        if (setjob.Type == DataOption.Filters)
                        {
                            var filterValues = JsonConvert.DeserializeObject<List<TableauFilter>>(stringToParse.ToString(),  new FilterValueConverter());
                            var selectedFilters = filterValues.Where(f => f.Selected).ToList();
                            var launchFilters = new List<TableauFilter>();
                            foreach (var filter in selectedFilters)
                            {
                                if (filter.Type == "categorical" && !filter.Name.ToLower().StartsWith("action (") && !filter.Name.ToLower().StartsWith("action("))
                                {
                                    filters.Append(string.Format("&{0}={1}", filter.Name, filter.GetValues()));
                                    // Changes the deserialized filter so the launch template sees
                                    // only the selected values.
                                    filter.FilterValues = new ObservableCollection<IFilterValue>(filter.FilterValues.Where(f => f.Selected).ToList());
                                    launchFilters.Add(filter);
                                }
                            }
                            if (launchFilters.Count > 0)
                            {
                                steps = TableauTemplateService.GetLaunch_StepsTemplate(launchFilters);
                            }
                        }
                        else if (setjob.Type == DataOption.SetParameter)
                        {
                            var filterValues = JsonConvert.DeserializeObject<List<TableauParameter>>(stringToParse.ToString());
                            var selectedFilters = filterValues.Where(f => f.Selected).ToList();
                            foreach (var filter in selectedFilters)
                            {
                                if (filter.CurrentValue != null && !String.IsNullOrEmpty(Convert.ToString(filter.CurrentValue.value)))
                                    filters.Append(string.Format("&{0}={1}", filter.Name, filter.CurrentValue.value));
                            }
                        }
                    }
                }
                // Only trailing ampersands are removed and the leading one stays. Example: a
                // single parameter Top with value 10 yields "&Top=10".
                pdfFilters = filters.ToString().TrimEnd('&');
            }
        }
        /// <summary>
        /// Entry point for a run. It resets timing, the log and the selected jobs' statuses, marks
        /// the task Running and loads the view. It runs the jobs only when IsVerified holds and no
        /// message came back, and it always sets EndTime at the end. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        public async Task Execute(ExecutionMode mode = ExecutionMode.Normal)
        {
            var TableauService = new TableauDataService();

            // Setting both times to now makes RunDuration 0 until EndTime is set in the finally
            // block.
            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
            RunLog = string.Empty;
            ResetJobsStatus();
            Status = RunStatus.Running;
            string Return_Message = "";
            try
            {
                this.StartTime = DateTime.Now;
                this.BusyModel.SetBusyIndicator(true, "Loading...");
                var functionalTC = (this.Testcase as FunctionalTestCaseModel);
                ShowButton = Visibility.Collapsed;

                // In TestWS mode the worksheets are not reloaded. With a previous task id the view
                // is only re-opened through Run_Load_only_Viz; otherwise the full login path runs.
                if (mode == ExecutionMode.TestWS)
                {
                    if (string.IsNullOrEmpty(Previous_Task_Id))
                        Return_Message = await Execute_Mandatory(false);
                    else
                        Return_Message = await Run_Load_only_Viz(false);
                }
                else
                {
                    // Normal mode reloads the worksheets except for workbook test cases.
                    bool LoadWs = (Testcase as FunctionalTestCaseModel).IsWorkbookTestCase ? false : true;
                    Return_Message = await Execute_Mandatory(LoadWs);
                }
                if (!string.IsNullOrEmpty(Return_Message))
                {
                    Status = RunStatus.Error;
                }
                // IsVerified can be false with an empty message when Execute_Mandatory caught an
                // exception; the log line below still reports a login failure in that case.
                if (IsVerified && string.IsNullOrEmpty(Return_Message))
                {
                    await ExecutedJobs(functionalTC, mode);
                }
                else
                {
                    Logger4Net.Write(LogLevel.Info, string.Format("{0}:{1}.", System.Reflection.MethodBase.GetCurrentMethod().Name, "Selenium Login Failed."));
                }
            }
            catch (Exception excepn)
            {
                Logger4Net.WriteException(excepn);
            }
            finally
            {
                // An Error status is kept as it is; any other status, including Running, is
                // recomputed from the jobs.
                if (Status != RunStatus.Error)
                    TaskStatus_Finalize();
                EndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Lighter path used when a previous task exists. It only checks the login, on a background
        /// thread, and attempts no SSO, so a missing session ends with an error. Unlike
        /// Execute_Mandatory it sets Status to Error itself and does not apply Filters jobs. On an
        /// exception it clears IsVerified and returns the empty message.
        /// </summary>
        private async Task<string> Run_Load_only_Viz(bool p)
        {
            string Return_Message = "";
            try
            {
                this.BusyModel.SetBusyIndicator(true, "SSO Login...");
                var tableauService = new TableauDataService();
                IsVerified = true;
                TableauLoginJob tlj = new TableauLoginJob();
                var functionalTC = (this.Testcase as FunctionalTestCaseModel);
                var browser = Browser.IE;
                var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                browser = (Browser)Enum.Parse(typeof(Browser), browserType);
                var browserTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                var browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, browserTimeOut, functionalTC.BIConnection.Mapping)
                {
                    Width = Properties.BrowserWidth,
                    Height = Properties.BrowserHeight
                };
                // The check runs on a thread-pool thread through the data service rather than
                // through the login job.
                var browsercheck = await Task.Run<bool>(() => {
                    return tableauService.IsTableauLoggedIn(functionalTC.BIConnection, browserProp);
                });
                if (!browsercheck)
                {
                    IsVerified = false;
                    Return_Message = "Failed to Login to tableau environment.";
                    this.RunLog = "Failed to Login to tableau environment.";
                    Logger4Net.Write(LogLevel.Info, string.Format("{0}:{1}.", System.Reflection.MethodBase.GetCurrentMethod().Name, "Selenium Login Failed."));
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Return_Message.ToString() },
                        Header = "ERROR",
                        Owner = Application.Current.MainWindow
                    });
                    Status = RunStatus.Error;
                    return Return_Message;
                }
                this.BusyModel.SetBusyIndicator(true, "Loading Visualization...");
                string pdfFilters = string.Empty;
                List<DataRow> steps = null;
                IncludeSetFilters(ref pdfFilters, ref steps);
                var pdfJob = SubTaskCollection.Where(j => j.Type == DataOption.PDFJob).FirstOrDefault();
                if (pdfJob != null)
                {
                    (pdfJob as PDFJob).Parameters = pdfFilters;
                }
                var duration = $"maxrows={functionalTC.Settings.DataRowCount}";
                var returnVal = tlj.Launch_Embed_Browser(functionalTC.UniqueKey, functionalTC.BIConnection, this.BiObject, Properties.BrowserWidth, Properties.BrowserHeight, duration, steps);
                if (!returnVal)
                {
                    IsVerified = false;
                    Return_Message = "Loading Visualization Failed";
                    this.RunLog = "Failed to Load Visualization.";
                    Logger4Net.Write(LogLevel.Info, string.Format("{0}:{1}.", System.Reflection.MethodBase.GetCurrentMethod().Name, "Selenium Visualization Load Failed."));
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Return_Message.ToString() },
                        Header = "ERROR",
                        Owner = Application.Current.MainWindow
                    });
                    Status = RunStatus.Error;
                    return Return_Message;
                }
                // Set jobs other than Filters are applied after the view opens; filter selections
                // reach the view only through the launch steps built above.
                foreach (var job in this.SetJobsCollection.Where(x => x.IsSelected && x.Type != DataOption.Filters))
                {
                    BusyModel.SetBusyIndicator(true, String.Format("Setting {0}...", job.Type));
                    await job.Set(functionalTC);
                }
            }
            catch (Exception excepn)
            {
                Logger4Net.WriteException(excepn);
                IsVerified = false;
            }
            return Return_Message;
        }

        /// <summary>
        /// Runs the worksheet jobs first, then every selected sub job. A failure in one job is
        /// caught on its own: that job is marked Failed, the exception text is appended to its
        /// RunLog, and the loop moves on. In TestWS mode a job runs only when it holds Data and is
        /// otherwise Skipped with a stored message; in Normal mode jobs are benchmarked.
        /// </summary>
        private async Task ExecutedJobs(FunctionalTestCaseModel functionalTC, ExecutionMode mode = ExecutionMode.Normal)
        {
            try
            {
                var browser = Browser.IE;
                var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                browser = (Browser)Enum.Parse(typeof(Browser), browserType);
                var browserTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                var browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, browserTimeOut, functionalTC.BIConnection.Mapping)
                {
                    Width = Properties.BrowserWidth,
                    Height = Properties.BrowserHeight
                };
                {
                    var prop = Properties;
                    browserProp.Width = prop.BrowserWidth;
                    browserProp.Height = prop.BrowserHeight;
                }
                await Execute_DataJob(functionalTC, mode);
                this.BusyModel.SetBusyIndicator(true, "Downloading View Options...");
                // Ordering by the integer value of the type fixes the download order regardless of
                // the order of the list.
                foreach (var job in this.SubTaskCollection.Where(x => x.IsSelected).OrderBy(x => (int)x.Type))
                {
                    try
                    {
                        // The Worksheets job only stands for the per-worksheet jobs that
                        // Execute_DataJob already ran, so it is just marked Completed.
                        if (job.Type == DataOption.Worksheets)
                        {
                            job.Status = RunStatus.Completed;
                            continue;
                        }
                        job.ParentTask = this;

                        if (job.Type == DataOption.PDFJob)
                        {
                            this.BusyModel.SetBusyIndicator(true, String.Format("Downloading {0} for {1}...", job.Type, functionalTC.Name));
                            var prop = Properties;
                            browserProp.Width = prop.BrowserWidth;
                            browserProp.Height = prop.BrowserHeight;
                            // The PDF job gets the task's browser size; its Parameters were set
                            // from the set filters when the view loaded.
                            var pdfJob = (PDFJob)job;
                            pdfJob.BrowserWidth = prop.BrowserWidth;
                            pdfJob.BrowserHeight = prop.BrowserHeight;
                            if (mode == ExecutionMode.TestWS)
                            {
                                if (job.Data != null && job.Data.Length > 0)
                                    await pdfJob.Run(functionalTC);
                                else
                                {
                                    job.Message = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString();
                                    job.Status = RunStatus.Skipped;
                                }
                            }
                            else
                                await pdfJob.Benchmark(functionalTC);
                        }
                        else
                        {
                            this.BusyModel.SetBusyIndicator(true, String.Format("Downloading {0} for {1}...", job.Type, functionalTC.Name));
                            if (job.Type == DataOption.DataColumnJob)
                            {
                                // Column jobs use the task's request type and take their columns
                                // from the data-assertion worksheet columns.
                                var dJob = (job as DataColumnJob);
                                dJob.DataRequestType = this.Properties.DataRequestType;
                                dJob.Use_DataAssertion_WorksheetColumns = true;
                            }
                            if (mode == ExecutionMode.TestWS)
                            {
                                if (job.Data != null && job.Data.Length > 0)
                                    await job.Run(functionalTC);
                                else
                                {
                                    job.Message = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString();
                                    job.Status = RunStatus.Skipped;
                                }
                            }
                            else
                            {
                                // Same first-worksheet default as in Execute_Mandatory, using the
                                // current worksheet list.
                                if (job.Type == DataOption.Filters || job.Type == DataOption.Marks)
                                {
                                    if (WorksheetsCollection.Count > 0)
                                    {
                                        var prevWorksheet = WorksheetsCollection.FirstOrDefault().Name;
                                        switch (job.Type)
                                        {
                                            case DataOption.Filters:
                                                if (string.IsNullOrEmpty((job as FiltersJob).CurrentWorksheet))
                                                    (job as FiltersJob).CurrentWorksheet = prevWorksheet;
                                                break;
                                            case DataOption.Marks:
                                                if (string.IsNullOrEmpty((job as MarksJob).CurrentWorksheet))
                                                    (job as MarksJob).CurrentWorksheet = prevWorksheet;
                                                break;
                                        }
                                    }
                                }

                                await job.Benchmark(functionalTC);
                            }
                        }
                    }
                    catch (Exception excep)
                    {
                        Logger4Net.Write(LogLevel.Error, string.Format("Error Occured while downloading {0} for {1}", job.Type, functionalTC.Name));
                        job.Status = RunStatus.Failed;
                        job.RunLog = job.RunLog + Environment.NewLine + excep.Message;
                        Logger4Net.WriteException(excep);
                    }
                }
             

            }
            catch (Exception excepn)
            {
                // Only errors outside the per-job handling reach here, and the message replaces
                // the task's RunLog.
                this.RunLog = excepn.Message;
                Logger4Net.WriteException(excepn);
            }

        }

        /// <summary>
        /// Runs the per-worksheet jobs. On the first run of a new non-workbook task with no
        /// worksheet jobs yet, a selected Worksheets sub job in Normal mode creates one selected
        /// job per loaded worksheet. An unselected Worksheets sub job instead marks itself and the
        /// worksheet jobs Completed. Selected worksheet jobs then run when the Worksheets sub job
        /// is selected or absent. Jobs left out are marked Completed: all of them if the sub job is
        /// unselected, only the unselected ones if it is absent.
        /// </summary>
        private async Task Execute_DataJob(FunctionalTestCaseModel functionalTC, ExecutionMode mode)
        {
            this.BusyModel.SetBusyIndicator(true, String.Format("Loading Worksheets for {0}...", functionalTC.Name));
            var worksheetJob = this.SubTaskCollection.Where(x => x.Type == DataOption.Worksheets).FirstOrDefault();

            if (!functionalTC.IsWorkbookTestCase && IsNewTask && WorksheetTaskcollection.Count == 0)
            {
                if (worksheetJob != null && worksheetJob.IsSelected)
                {
                    if (mode == ExecutionMode.Normal)
                    {

                        foreach (var model in this.WorksheetsCollection)
                        {
                            try
                            {
                                // Skips worksheets whose name already has a job, compared
                                // case-insensitively, so duplicate names in the list yield one
                                // job.
                                if (WorksheetTaskcollection.Where(p => p.Name.Equals(model.Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                                {
                                    var job = DataJobFactory.CreateJob(DataOption.Worksheets);
                                    job.IsSelected = true;
                                    job.Name = model.Name;
                                    job.IsSelected = true;
                                    job.ParentTask = this;
                                    WorksheetTaskcollection.Add(job);
                                    // Also flags the worksheet entry itself as selected.
                                    model.Selected = true;
                                }
                            }
                            catch (Exception excep)
                            {
                                Logger4Net.WriteException(excep);
                            }
                        }
                    }
                }
                else if (worksheetJob != null && !worksheetJob.IsSelected)
                {
                    worksheetJob.Status = RunStatus.Completed;
                    WorksheetTaskcollection.ToList().ForEach(w => { w.Status = RunStatus.Completed; });
                }
            }

            var jobtobedone = new List<JobBase>();

            // With the Worksheets sub job present but unselected, nothing runs here.
            if (worksheetJob != null && worksheetJob.IsSelected)
            {
                jobtobedone = WorksheetTaskcollection.Where(x => x.IsSelected).ToList();
            }
            else if (worksheetJob == null)
            {
                jobtobedone = WorksheetTaskcollection.Where(x => x.IsSelected).ToList();
            }
            foreach (var job in jobtobedone)
            {
                try
                {
                    this.BusyModel.SetBusyIndicator(true, string.Format("Retrieving {0} data for {1}...", job.Name, functionalTC.Name));
                    job.ParentTask = this;
                    (job as DataJob).DataRequestType = this.Properties.DataRequestType;
                    if (mode == ExecutionMode.TestWS)
                        await job.Run(functionalTC);
                    else
                        await job.Benchmark(functionalTC);
                }
                catch (Exception excep)
                {
                    Logger4Net.Write(LogLevel.Error, string.Format("Error Occured while downloading {0} for {1}", job.Type, functionalTC.Name));
                    job.Status = RunStatus.Failed;
                    job.RunLog = job.RunLog + Environment.NewLine + excep.Message;
                    Logger4Net.WriteException(excep);
                }
            }

            // When the Worksheets sub job is selected, nothing is closed here and unselected
            // worksheet jobs keep their status; finalization ignores them anyway.
            var notselected = new List<JobBase>();
            if (worksheetJob != null && !worksheetJob.IsSelected)
            {
                notselected = WorksheetTaskcollection.ToList();
            }
            else if (worksheetJob == null)
            {
                notselected = WorksheetTaskcollection.Where(x => !x.IsSelected).ToList();
            }
            foreach (var p in notselected)
            {
                p.Status = RunStatus.Completed;
                p.RunLog = "Worksheet not selected for run.";
            }
        }

        public void Test()
        {

        }

        /// <summary>
        /// Selects the sub jobs whose type appears in the settings' BenchmarkJobs, taking the first
        /// job of each type; it never deselects anything. Type names embedded in the JSON are not
        /// honored. Malformed or empty settings are ignored, and a default settings object is used
        /// instead.
        /// </summary>
        public void SetDefaultJobSelection(string settings)
        {
            FunctionalTestPlanSettings funSettings = new FunctionalTestPlanSettings();
            try
            {
                funSettings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(settings,
        new JsonSerializerSettings
        {
        TypeNameHandling = TypeNameHandling.None
        }) ?? funSettings;
            }
            catch
            {
            }
            foreach (var benchmarkjob in funSettings.BenchmarkJobs)
            {

                var matchedjob = this.SubTaskCollection.Where(j => j.Type == benchmarkjob).FirstOrDefault();
                if (matchedjob != null)
                {
                    matchedjob.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Returns a List&lt;JobBase&gt; snapshot of the selected sub jobs, typed as object.
        /// </summary>
        public object GetSelectedJobs()
        {
            var jobs = SubTaskCollection.Where(j => j.IsSelected).ToList();
            return jobs;
        }

        /// <summary>
        /// Returns a List&lt;JobBase&gt; snapshot of the selected set jobs, typed as object.
        /// </summary>
        public object GetSettableJobs()
        {
            var jobs = SetJobsCollection.Where(j => j.IsSelected).ToList();
            return jobs;
        }

        /// <summary>
        /// Sets the selected sub jobs to Waiting, plus the selected worksheet jobs while the
        /// Worksheets sub job is selected or absent. This stops TaskStatus_Finalize from seeing
        /// results of an earlier run, and the membership rule matches the one it uses.
        /// </summary>
        private void ResetJobsStatus()
        {
            var jobs = SubTaskCollection.Where(t => t.IsSelected).ToList();
            var wsJob = SubTaskCollection.Where(x => x.Type == DataOption.Worksheets).FirstOrDefault();
            if (wsJob == null || (wsJob != null && wsJob.IsSelected))
            {
                jobs.AddRange(WorksheetTaskcollection.Where(j => j.IsSelected).ToList());
            }
            foreach (var job in jobs)
            {
                job.Status = RunStatus.Waiting;
            }
        }

        /// <summary>
        /// Folds the job statuses into the task status. If all counted jobs are Completed or
        /// Passed, the result is Completed, which includes an empty list. Otherwise any Failed
        /// gives Failed, else any Warning gives Warning, else any Skipped gives Skipped; jobs still
        /// Waiting leave the result at Failed. Example: Completed, Warning and Skipped give
        /// passCount 1 of 3 with one warning, so Warning. The RunLog of each job not Completed or
        /// Passed is appended to the task's RunLog.
        /// </summary>
        public void TaskStatus_Finalize()
        {
            RunStatus status = RunStatus.Failed;
            StringBuilder errorLog = new StringBuilder();
            if (!(Testcase as FunctionalTestCaseModel).IsWorkbookTestCase)
            {
                // For non-workbook test cases every DataAssertion job is deselected, so it is not
                // counted here, and the deselection stays after this call.
                SubTaskCollection.Where(x => x.Type == DataOption.DataAssertion).ToList().ForEach(j => { j.IsSelected = false; });
            }

            // Marks and SetParameter jobs are left out of the count whatever their status.
            var jobs = SubTaskCollection.Where(t => t.IsSelected && t.Type != DataOption.Marks && !(t.Type == DataOption.SetParameter)).ToList();
            var wsJob = SubTaskCollection.Where(x => x.Type == DataOption.Worksheets).FirstOrDefault();
            if (wsJob == null || (wsJob != null && wsJob.IsSelected))
            {
                jobs.AddRange(WorksheetTaskcollection.Where(j => j.IsSelected).ToList());
            }
            var passCount = jobs.Where(t => t.Status == RunStatus.Completed || t.Status == RunStatus.Passed).Count();
            if (jobs.Count == passCount)
            {
                status = RunStatus.Completed;
            }
            else
            {
                var warningCount = jobs.Where(t => t.Status == RunStatus.Warning).Count();
                var exceptionCount = jobs.Where(t => t.Status == RunStatus.Failed).Count();
                var skippedCount = jobs.Where(t => t.Status == RunStatus.Skipped).Count();
                foreach (var job in jobs.Where(t => t.Status != RunStatus.Completed && t.Status != RunStatus.Passed).ToList())
                {
                    errorLog.AppendLine(job.RunLog);
                }

                if (exceptionCount > 0)
                {
                    status = RunStatus.Failed;
                }
                else if (warningCount > 0 && exceptionCount == 0)
                {
                    status = RunStatus.Warning;
                }
                else if (warningCount == 0 && exceptionCount == 0 && skippedCount > 0)
                {
                    status = RunStatus.Skipped;
                }
            }
            Status = status;
            RunLog += errorLog.ToString();
        }

        #endregion
    }
}
