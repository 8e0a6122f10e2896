/*
 * Holds the state of one task in a test plan that opens a Tableau visualization in a browser and
 * then runs a set of data sub-tasks against it, with every bindable property raising change
 * notifications for the UI. LoadDefaultJobCollection builds the sub-tasks, and
 * SetDefaultJobSelection marks some of them selected from a settings JSON string. Execute resets
 * timing and status, then calls Execute_Mandatory to log in, launch the embedded view and load
 * worksheets. If that succeeds it calls ExecutedJobs, which applies the settable jobs and runs or
 * benchmarks each selected sub-task. IncludeSetFilters is shared by both steps: it turns a
 * selected filter job into a parameter string and launch steps, and Execute then derives the final
 * Status from the sub-task results.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Microsoft.PowerBI.Api;
using Microsoft.Rest;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Selvivik.Common;
using System.Data;
using Selvivik.Common.Logging;
using static Selvivik.Common.ConfigSharedData;
using Selvivik.CommonControls.Converter;

/// <summary>
/// Class to represent the task model for a test plan
/// </summary>

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Represent the task model for a test plan
    /// </summary>
    public class OpenTaskModel : ViewModelBase, IFunctionalTask
    {
        #region //private properties

        private string _Message;
        private int _Run_id;
        private string _id;
        private string _name;
        private IBIObject _biObject;
        private bool _isVerified;
        /// <summary>
        /// A task starts as Initialized; Execute moves it through Running to a final Passed,
        /// Warning or Error.
        /// </summary>
        private RunStatus _status = RunStatus.Initialized;
        private double _runDuration;
        private String _openSize;
        private int _rank;
        private IsBusyModel _busyModel;
        private String _Previous_Task_Id = string.Empty;
        private ITestCaseModel _Testcase;
        /// <summary>
        /// Only read through Type, which has no setter, so every instance reports
        /// LoadVizWorksheets.
        /// </summary>
        private FunctionalTaskType _type = FunctionalTaskType.LoadVizWorksheets;
        private String _runLog = string.Empty;
        private ObservableCollection<VizObject> _worksheetsCollection;
        private OpenTaskProperties _properties;
        private ObservableCollection<JobBase> _subTaskCollection;
        private ObservableCollection<JobBase> _setJobsCollection;

        /// <summary>
        /// Both times are set to the current time when the instance is created, so RunDuration
        /// reads about zero until a run sets them.
        /// </summary>
        private DateTime? _startTime = DateTime.Now;
        private DateTime? _endTime = DateTime.Now;

        /// <summary>
        /// DataOption values that LoadDefaultJobCollection never turns into sub-tasks. Contains
        /// works on this Enum[] because a boxed enum equals another of the same type and value.
        /// </summary>
        private Enum[] optionsToExclude = { DataOption.Undefined, DataOption.Recency, DataOption.Security, DataOption.MaxUnusedContent };

        #endregion


        #region //constructors

        /// <summary>
        /// Non-public constructor used by Newtonsoft.Json when deserializing; unlike the public
        /// constructors it leaves IsNewTask false and Id empty until the JSON fills them.
        /// </summary>
        [JsonConstructor]
        OpenTaskModel()
        {

        }

        /// <summary>
        /// New Instance of Task
        /// </summary>
        /// <param name="taskId"></param>
        public OpenTaskModel(Guid taskId)
        {
            // Guid.ToString() gives the hyphenated 36-character form, so a Guid-created task and a
            // string-created task share the same Id format only if the string uses that form.
            this.Id = taskId.ToString();
            this.IsNewTask = true;
        }

        /// <summary>
        /// Message received by executing run for this task
        /// </summary>
        public String Message
        {
            get
            {
                // Null is normalized to an empty string, so readers never get null; the setter
                // raises no change notification.
                if (string.IsNullOrEmpty(_Message))
                {
                    _Message = string.Empty;
                }
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }

        /// <summary>
        /// Constructor with string format taskId
        /// </summary>
        /// <param name="taskId"></param>
        public OpenTaskModel(string taskId)
        {

            // Null or empty ids are rejected here, so an instance built through this constructor
            // always has a non-empty Id.
            if (string.IsNullOrEmpty(taskId))
            {
                throw new ArgumentException("Invalid TaskId");
            }
            this.Id = taskId;
            // Marks the instance as created in code rather than loaded from JSON.
            this.IsNewTask = true;
        }

        #endregion

        #region //public properties

        /// <summary>
        /// Run ID of the task execution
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
        /// Unique Id of the task
        /// </summary>
        public string Id
        {
            get
            {
                // Same null-to-empty rule as Message; the setter below does not notify bindings.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }
                return _id;
            }
            set { _id = value; }
        }

        /// <summary>
        /// Unique Id of the task
        /// </summary>
        public string Previous_Task_Id
        {
            get { return _Previous_Task_Id; }
            set
            {
                _Previous_Task_Id = value;
                // Notifies bindings through the ViewModelBase expression overload, which takes the
                // property name from the lambda.
                OnPropertyChanged(() => this.Previous_Task_Id);
            }
        }

        /// <summary>
        /// Name of the task that can be used for ease of identification and management
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Functional Task Type of Open 
        /// </summary>
        public FunctionalTaskType Type { get { return _type; } }

        /// <summary>
        /// BI Object for this task
        /// </summary>
        public IBIObject BiObject
        {
            get
            {
                // Lazily takes Testcase.BiObject.Clone() on first read and caches it. Once cached,
                // reassigning Testcase does not replace it. While Testcase is null it returns null
                // and tries again on the next read.
                if (_biObject == null && this.Testcase != null)
                {
                    _biObject = this.Testcase.BiObject.Clone();
                }
                return _biObject;
            }
            set
            {
                _biObject = value;
                OnPropertyChanged(() => this.BiObject);
            }
        }

        /// <summary>
        /// Whether the Task is verified after the execution
        /// </summary>
        public bool IsVerified
        {
            get { return _isVerified; }
            set
            {
                _isVerified = value;
                OnPropertyChanged(() => this.IsVerified);
            }
        }

        /// <summary>
        /// Run Status of this task
        /// </summary>
        public RunStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// RunLog of the task execution
        /// </summary>
        public string RunLog
        {
            get
            {
                if (string.IsNullOrEmpty(_runLog))
                {
                    _runLog = string.Empty;
                }
                // Every read trims the stored log and writes the trimmed text back without
                // notification, so a log of "Error x \n" is read as "Error x".
                _runLog = _runLog.Trim();
                return _runLog;
            }
            set
            {
                _runLog = value;
                OnPropertyChanged(() => this.RunLog);
            }
        }

        /// <summary>
        /// Start time of Task Execution
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => this.StartTime);
            }
        }

        /// <summary>
        /// End Time of Task Execution
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => this.EndTime);
                // RunDuration is derived from the two times, so it is re-announced whenever
                // EndTime changes.
                OnPropertyChanged(() => this.RunDuration);
            }
        }

        /// <summary>
        /// Run Duration of this task
        /// </summary>
        [JsonIgnore]
        public double RunDuration
        {
            get
            {
                // Only computed when both times exist; otherwise the last cached value is
                // returned, which is what the UI sees while a run is still in progress.
                if( EndTime != null && StartTime != null)
                {
                    var ts = ((DateTime)EndTime - (DateTime)StartTime);
                    // Assigns through the setter, which rebuilds EndTime from StartTime and raises
                    // EndTime and RunDuration notifications. For example, a start of 10:00:00 and
                    // an end of 10:00:05.5 give 5.5 seconds, and EndTime is set back to
                    // 10:00:05.5.
                    RunDuration = ts.TotalSeconds;
                }
                return _runDuration;
            }
            set
            {
                _runDuration = value;
                // StartTime.Value requires StartTime to be non-null when RunDuration is assigned;
                // with a null StartTime this throws InvalidOperationException.
                this.EndTime = this.StartTime.Value.AddSeconds(value);
                OnPropertyChanged(() => this.RunDuration);
            }
        }

        /// <summary>
        /// Worksheet or Webpage Size of the Open Report
        /// </summary>
        public string OpenSize
        {
            get
            {
                if (string.IsNullOrEmpty(_openSize))
                {
                    _openSize = string.Empty;
                }
                return _openSize;
            }
            set
            {
                _openSize = value;
                OnPropertyChanged(() => this.OpenSize);
            }
        }

        /// <summary>
        /// Priority of the Task
        /// </summary>
        public int Rank
        {
            get { return _rank; }
            set
            {
                _rank = value;
                OnPropertyChanged(() => this.Rank);
            }
        }

        /// <summary>
        /// True only for instances made through the public constructors; JSON-loaded tasks keep
        /// false unless the JSON sets it.
        /// </summary>
        public bool IsNewTask { get; set; }

        /// <summary>
        /// Busy Model of the Task execution
        /// </summary>
        [JsonIgnore]
        public IsBusyModel BusyModel
        {
            get
            {
                // Created on first use, so callers can always call SetBusyIndicator. It is
                // excluded from JSON because it only reflects live execution.
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => this.BusyModel);
            }
        }

        /// <summary>
        /// Testcase of the task
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase
        {
            // Not serialized, so it must be assigned after loading. Execute and Execute_Mandatory
            // expect a FunctionalTestCaseModel here.
            get { return _Testcase; }
            set
            {
                _Testcase = value;
                OnPropertyChanged(() => this.Testcase);
            }
        }
        /// <summary>
        /// Worksheet collection of Open Task Model
        /// </summary>
        public ObservableCollection<VizObject> WorksheetsCollection
        {
            get
            {
                // Lazily created so bindings and callers never see null; Execute_Mandatory
                // replaces it as a whole when worksheets are loaded.
                if (this._worksheetsCollection == null)
                {
                    this._worksheetsCollection = new ObservableCollection<VizObject>();
                }
                return this._worksheetsCollection;
            }
            set
            {
                this._worksheetsCollection = value;
                OnPropertyChanged(() => this.WorksheetsCollection);
            }
        }

        /// <summary>
        /// Lazily created with defaults; its BrowserWidth and BrowserHeight size every browser
        /// session and PDF export this task starts.
        /// </summary>
        public OpenTaskProperties Properties
        {
            get
            {
                if (this._properties == null)
                {
                    this._properties = new OpenTaskProperties();
                }
                return this._properties;
            }
            set
            {
                this._properties = value;
                OnPropertyChanged(() => this.Properties);
            }

        }


        /// <summary>
        /// Data sub-tasks that ExecutedJobs runs or benchmarks when selected, and whose statuses
        /// decide the final Status in Execute.
        /// </summary>
        public ObservableCollection<JobBase> SubTaskCollection
        {
            get
            {
                if (_subTaskCollection == null)
                {
                    _subTaskCollection = new ObservableCollection<JobBase>();
                }
                return _subTaskCollection;
            }
            set
            {
                _subTaskCollection = value;
                OnPropertyChanged(() => this.SubTaskCollection);
            }
        }

        /// <summary>
        /// Jobs applied before the sub-tasks run. A selected FilterValue job is not applied through
        /// Set; it is read by IncludeSetFilters instead. A selected Parameters job is read by
        /// GetParametersToSet.
        /// </summary>
        public ObservableCollection<JobBase> SetJobsCollection
        {
            get
            {
                if (_setJobsCollection == null)
                {
                    _setJobsCollection = new ObservableCollection<JobBase>();
                }
                return _setJobsCollection;
            }
            set
            {
                _setJobsCollection = value;
                OnPropertyChanged(() => this.SetJobsCollection);
            }
        }

        /// <summary>
        /// Load default subtask jobs and properties for Open Task
        /// </summary>
        public void LoadDefaultJobCollection()
        {
            // Creates one sub-task per DataOption value that is not excluded and for which
            // DataJobFactory.CreateJob returns a job. Null results are dropped.
            ObservableCollection<JobBase> subTasks = new ObservableCollection<JobBase>();
            var DataOptions = Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList();
            
            foreach(DataOption type in DataOptions)
            {
                if(optionsToExclude.Contains(type))
                {
                    continue;
                }
                var obj = DataJobFactory.CreateJob(type);                    
                if (obj != null)
                {
                    // Each job gets a back-reference to this task; ExecutedJobs sets it again
                    // before running.
                    obj.ParentTask = this;
                    subTasks.Add(obj);
                }                
            }
            // Writes the field directly, bypassing the setter, so no change notification is
            // raised. Any earlier sub-tasks and their selections are discarded.
            _subTaskCollection = subTasks;
        }

        public object GetSelectedJobs()
        {
            // Returns a List<JobBase> snapshot typed as object; later selection changes do not
            // alter the returned list.
            var jobs = this.SubTaskCollection.Where(j => j.IsSelected).ToList();
            return jobs;
        }

        public object GetSettableJobs()
        {
            // Same snapshot as GetSelectedJobs, taken from the settable jobs.
            var jobs = this.SetJobsCollection.Where(j => j.IsSelected).ToList();
            return jobs;
        }

        #endregion

        #region  public Methods

        /// <summary>
        /// Initial Execution of the Open Task before applying the Jobs
        /// </summary>
        /// <param name="LoadWS"></param>
        /// <param name="setFilters"></param>
        /// <returns>Execution Status of the Task</returns>
        public async Task<string> Execute_Mandatory(bool LoadWS, bool setFilters = true)
        {
            // Stays empty on success. Execute treats an empty message together with IsVerified as
            // the signal to continue.
            string message = "";
            try
            {
                this.BusyModel.SetBusyIndicator(true, "SSO Login...");
                // Set optimistically; each failure path and the catch block reset it to false.
                this.IsVerified = true;
                TableauDataService _tableauService = new TableauDataService();
                // If Testcase is not a FunctionalTestCaseModel this is null, and the first
                // dereference below throws into the catch, which leaves message empty but
                // IsVerified false.
                var functionalTC = this.Testcase as FunctionalTestCaseModel;

                var browser = Selvivik.Common.Browser.htmlunit;

                ConfigSharedData instance = ConfigSharedData.Instance;

                var browserStr = instance.ConfigSettings["SeleniumBrowserType"].ToString();
                // The configured name must match a Browser member exactly, since Enum.Parse here
                // is case-sensitive; otherwise ArgumentException is caught below.
                browser = (Selvivik.Common.Browser)Enum.Parse(typeof(Selvivik.Common.Browser), browserStr);
                var defaultBrowserTimeOut = 0;
                // A timeout value that does not parse leaves the timeout at 0.
                int.TryParse(instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out defaultBrowserTimeOut);

                var browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, defaultBrowserTimeOut, functionalTC.BIConnection.Mapping);
                browserProp.Width = this.Properties.BrowserWidth;
                browserProp.Height = this.Properties.BrowserHeight;
                functionalTC.BIConnection.SelectedBrowser = browser;

                // The login check runs on the thread pool so the awaiting caller is not blocked
                // while the browser session is probed.
                bool isLoggedIn = await Task.Run(() => _tableauService.IsTableauLoggedIn(functionalTC.BIConnection, browserProp));
                bool IsMandatorySuccess = isLoggedIn;

                // login into the content url as part of mandatory steps execution
                TableauLoginJob _loginJob = new TableauLoginJob();
                if (!IsMandatorySuccess)
                {
                    var biconn = (BIModel)functionalTC.BIConnection.Clone();
                    biconn.tableau_content_url = this.BiObject.Path;
                    var TableauObject = this.BiObject as TableauObject;
                    if (TableauObject.Type == BIModelType.OpenLink)
                    {
                        biconn.tableau_content_url = this.BiObject.Tag;
                    }
                    // Only reached when no session exists; the SSO result decides whether the
                    // visualization is loaded.
                    IsMandatorySuccess = await Task.Run(() => _loginJob.SSO_Login(functionalTC.UniqueKey, functionalTC.BIConnection, this.Properties.BrowserWidth, this.Properties.BrowserHeight));
                }

                // message and RunLog get slightly different wording; only the message drives
                // Execute's check.
                if (!IsMandatorySuccess)
                {
                    this.IsVerified = false;
                    message = "Failed to Login to tableau environment.";
                    this.RunLog = "Failed to Login to tableau environment.";
                    Logger4Net.Write(LogLevel.Error, string.Format("{0}:{1}.", (MethodBase.GetCurrentMethod()).Name, "Selenium Login Failed."));
                }
                else
                {
                    this.BusyModel.SetBusyIndicator(true, "Loading Visualization...");
                    string tableauParameters = string.Empty;
                    List<DataRow> steps = null;
                    // Fills tableauParameters and steps from a selected FilterValue job. Without
                    // one, the string stays empty and steps stays null.
                    IncludeSetFilters(ref tableauParameters, ref steps);

                    // The PDF sub-task receives the same filter string, so its export reflects the
                    // filters used to open the view.
                    var pdfJob = this.SubTaskCollection.FirstOrDefault(j => j.Type == DataOption.PDF);
                    if(pdfJob != null)
                    {
                        (pdfJob as PDFJob).Parameters = tableauParameters;
                    }

                    // For example, a DataRowCount of 500 gives "maxrows=500".
                    var jsonData = $"maxrows={functionalTC.Settings.DataRowCount}";

                    // Unlike the login calls, this launch runs synchronously on the current
                    // thread.
                    bool isVisualizationLoaded = _loginJob.Launch_Embed_Browser(functionalTC.UniqueKey, functionalTC.BIConnection, this.BiObject, this.Properties.BrowserWidth, this.Properties.BrowserHeight, jsonData, steps);
                    if (!isVisualizationLoaded)
                    {
                        this.IsVerified = false;
                        message = "Loading Visualization Failed";
                        this.RunLog = "Failed to Load Visualization.";
                        Logger4Net.Write(LogLevel.Error, string.Format("{0}:{1}.", (MethodBase.GetCurrentMethod()).Name, "Selenium Visualization Load Failed."));
                    }
                    else
                    {
                        // Execute always passes true; other callers can skip the worksheet
                        // metadata download.
                        if (LoadWS)
                        {
                            this.BusyModel.SetBusyIndicator(true, "Loading Worksheets...");
                            var mdJob = new MetaDataJob(Guid.NewGuid());
                            mdJob.Type = DataOption.Worksheet;
                            mdJob.ParentTask = this;
                            // The metadata job's result must be a List<VizObject>; any other type
                            // throws InvalidCastException, which the catch below records as a
                            // failed verification.
                            List<VizObject> wsCollection = (List<VizObject>)await mdJob.GetData(this.Testcase);
                            this.WorksheetsCollection = new ObservableCollection<VizObject>(wsCollection);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and clears IsVerified; message may still be empty, which
                // is why Execute checks both.
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                this.IsVerified = false;
            }
            return message;
        }

        /// <summary>
        /// default(ExecutionMode) is the enum's zero value. ExecutedJobs runs sub-tasks only when
        /// the mode equals Run, and benchmarks them otherwise.
        /// </summary>
        public async Task Execute(ExecutionMode mode = default(ExecutionMode))
        {
            var tableauService = new TableauDataService();

            // Clears the previous run's times, log and status before starting, so bound views show
            // a fresh run.
            this.StartTime = null;
            this.EndTime = null;
            this.RunLog = string.Empty;
            this.Status = RunStatus.Initialized;

            try
            {
                // EndTime stays null until the finally block, so RunDuration keeps its previous
                // cached value during the run.
                this.StartTime = DateTime.Now;
                this.Status = RunStatus.Running;



                var functionalTC = this.Testcase as FunctionalTestCaseModel;
                // Always loads worksheets before the jobs run.
                var message = await Execute_Mandatory(true);
                if (this.IsVerified && string.IsNullOrEmpty(message))
                {
                    // Sub-tasks only run after a successful login and visualization load.
                    await ExecutedJobs(functionalTC, mode);
                }
                else
                {
                    Logger4Net.Write(LogLevel.Error, string.Format("{0}:{1}.", (MethodBase.GetCurrentMethod()).Name, "Selenium Login Failed."));
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                this.Status = RunStatus.Error;
                this.RunLog += e.Message;
            }
            finally
            {

                // Setting EndTime here makes the next RunDuration read compute the total run time,
                // including failed runs.
                this.EndTime = DateTime.Now;

                // The final status is decided by the sub-tasks, and it overwrites any status set
                // earlier in the run. It is Passed when the task was verified, raised no error and
                // every selected sub-task passed, succeeded or was skipped; otherwise it is Warning
                // when at least one sub-task ended in Warning, and Error when none did.
                if (this.IsVerified && this.Status != RunStatus.Error && this.SubTaskCollection.Where(j => j.IsSelected && j.Status != RunStatus.Passed && j.Status != RunStatus.Success && j.Status != RunStatus.Skipped).Count() == 0)
                {
                    this.Status = RunStatus.Passed;
                }
                else if (this.SubTaskCollection.Where(j => j.Status == RunStatus.Warning).Count() == 0)
                {
                    // The Warning lookup above counts every sub-task, selected or not, while the
                    // Passed check only considers selected ones.
                    this.Status = RunStatus.Error;
                }
                else
                {
                    this.Status = RunStatus.Warning;
                }

            }
        }

        /// <summary>
        /// Applies the selected settable jobs first, then runs the selected sub-tasks one after
        /// another in collection order. A failing sub-task is caught individually, so the remaining
        /// ones still run.
        /// </summary>
        private async Task ExecutedJobs(FunctionalTestCaseModel functionalTC, ExecutionMode mode = default(ExecutionMode))
        {
            try
            {
                string tableauParameters = string.Empty;
                List<DataRow> steps = null;
                IncludeSetFilters(ref tableauParameters, ref steps);
                var contentItem = functionalTC.BiObject;
                var biConn = (BIModel)functionalTC.BIConnection.Clone();
                var loginJob = new TableauLoginJob();

                var browser = Selvivik.Common.Browser.htmlunit;
                int defaultBrowserTimeOut = 0;

                #region //load & benchmark jobs
                // FilterValue jobs are skipped here because their effect is applied through
                // IncludeSetFilters at launch and in the PDF parameters.
                var jobsToSet = this.SetJobsCollection.Where(x => x.IsSelected && x.Type != DataOption.FilterValue);
                foreach (var job in jobsToSet)
                {
                    this.BusyModel.SetBusyIndicator(true, $"Setting {job.Type}...");
                    await job.Set(functionalTC);
                }

                this.BusyModel.SetBusyIndicator(true, "Downloading View Options...");
                foreach (var job in this.SubTaskCollection.Where(x => x.IsSelected))
                {
                    // Sub-tasks deserialized or added elsewhere get the back-reference before they
                    // run.
                    job.ParentTask = this;
                    try
                    {
                        this.BusyModel.SetBusyIndicator(true, $"Downloading {job.Type.ToString()} ...");
                        // The PDF job is run on the thread pool, while the others are awaited
                        // directly.
                        if (job.Type == DataOption.PDF)
                        {
                            var browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, defaultBrowserTimeOut, functionalTC.BIConnection.Mapping);
                            browserProp.Width = this.Properties.BrowserWidth;
                            browserProp.Height = this.Properties.BrowserHeight;

                            var pdfJob = (job as PDFJob);


                            // The export uses the same browser size as the visualization launch.
                            pdfJob.BrowserWidth = this.Properties.BrowserWidth;
                            pdfJob.BrowserHeight = this.Properties.BrowserHeight;


                            // IncludeSetFilters is evaluated again here, so the PDF gets the
                            // filters as they stand when the jobs run.
                            pdfJob.Parameters = tableauParameters;
                            if (mode == ExecutionMode.Run)
                            {
                                await Task.Run(() => pdfJob.Run(functionalTC));
                            }
                            else
                            {
                                await Task.Run(() => pdfJob.Benchmark(functionalTC));
                            }
                        }
                        else
                        {
                            if (mode == ExecutionMode.Run)
                            {
                                await job.Run(functionalTC);
                            }
                            else
                            {
                                await job.Benchmark(functionalTC);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Error Occured while downloading " + job.Type.ToString());
                        Selvivik.Common.Logging.Logger4Net.WriteException(e);
                        // A failure marks the job and the whole task as Error and appends the
                        // exception text to both logs. Execute's final check then cannot report
                        // Passed.
                        job.Status = RunStatus.Error;
                        job.RunLog = job.RunLog + Environment.NewLine + e.Message;
                        this.Status = RunStatus.Error;
                        this.RunLog += e.Message;
                    }

                }

                #endregion
            }
            catch (Exception e)
            {
                // Catches failures outside the per-job loop, such as a failing Set call, which
                // stop the remaining jobs.
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                this.Status = RunStatus.Error;
                this.RunLog += e.Message;
            }
        }

        /// <summary>
        /// Only the first selected FilterValue job is used. Its Data bytes are UTF-8 JSON for a
        /// list of TableauFilter, read with FilterValueConverter. If there is no such job or its
        /// Data is empty, both ref arguments are left unchanged.
        /// </summary>
        private void IncludeSetFilters(ref string pdfFilters, ref List<DataRow> steps)
        {
            if (this.SetJobsCollection.Where(j => j.Type == DataOption.FilterValue && j.IsSelected).Count() > 0)
            {
                var filterJob = this.SetJobsCollection.Where(j => j.Type == DataOption.FilterValue && j.IsSelected).FirstOrDefault();
                if (filterJob != null)
                {
                    if (filterJob.Data != null && filterJob.Data.Length > 0)
                    {
                        var jValue = Encoding.UTF8.GetString(filterJob.Data);

                        var filtersMasterList = JsonConvert.DeserializeObject<List<TableauFilter>>(jValue.ToString(), new FilterValueConverter());

                        var filterList = filtersMasterList.Where(f => f.Selected).ToList();

                        var jobParameters = new StringBuilder("");
                        foreach (var filter in filterList)
                        {
                            // Each selected filter adds "Name=values&&". Two filters A and B give
                            // "A=x&&B=y&&", which the TrimEnd below turns into "A=x&&B=y".
                            jobParameters.Append(string.Format("{0}={1}&&", filter.Name, filter.GetValues()));
                            // The string for this filter is built before the narrowing; the
                            // narrowed list of selected values is what the launch steps receive.
                            filter.FilterValues = new ObservableCollection<IFilterValue>(filter.FilterValues.Where(f => f.Selected).ToList());
                        }
                        pdfFilters = jobParameters.ToString().TrimEnd('&');
                        if (filterList.Count > 0)
                        {
                            // Steps are only produced when at least one filter is selected;
                            // otherwise steps keeps its incoming value.
                            steps = TableauTemplateService.GetLaunch_StepsTemplate(filterList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same "Name=value&amp;&amp;" string as IncludeSetFilters from the first
        /// selected Parameters job, using each selected parameter's formatted current value. It
        /// returns an empty string when there is no such job or no data.
        /// </summary>
        private string GetParametersToSet()
        {
            var jobParameters = new StringBuilder("");
            if (this.SetJobsCollection.Where(j => j.Type == DataOption.Parameters && j.IsSelected).Count() > 0)
            {
                var parameterJob = this.SetJobsCollection.Where(j => j.Type == DataOption.Parameters && j.IsSelected).FirstOrDefault();
                if (parameterJob != null)
                {
                    if (parameterJob.Data != null && parameterJob.Data.Length > 0)
                    {
                        var jValue = Encoding.UTF8.GetString(parameterJob.Data);

                        var parameterMasterList = JsonConvert.DeserializeObject<List<TableauParameter>>(jValue.ToString());

                        var parameterList = parameterMasterList.Where(f => f.Selected).ToList();

                        foreach (var param in parameterList)
                        {
                            jobParameters.Append(string.Format("{0}={1}&&", param.Name, param.CurrentValue.formattedValue));
                        }
                    }
                }
            }

            return jobParameters.ToString().TrimEnd('&');
        }

        #endregion

        public void Test()
        {
        }

        /// <summary>
        /// Selects sub-tasks named in a FunctionalTestPlanSettings JSON string. Malformed JSON is
        /// swallowed and the defaults are used, and TypeNameHandling.None stops the JSON from
        /// choosing types. It only ever sets IsSelected to true and never clears earlier
        /// selections.
        /// </summary>
        public void SetDefaultJobSelection(string settings)
        {
            var fpSettings = new FunctionalTestPlanSettings();
            try
            {
                fpSettings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(settings, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.None
                });
            }
            catch
            { }

            // Input such as "null" deserializes to null, so defaults are substituted.
            if (fpSettings == null)
            {
                fpSettings = new FunctionalTestPlanSettings();
            }

            foreach(var job in fpSettings.BenchmarkJobs)
            {
                // SubTaskCollection must already be loaded, for example by
                // LoadDefaultJobCollection; if it is empty, nothing is selected. When duplicates
                // exist, only the first job of each type is marked.
                var subTask = this.SubTaskCollection.Where(j => j.Type == job)
                              .FirstOrDefault();
                if (subTask != null)
                {
                    subTask.IsSelected = true;
                }
            }
        }
    }
}
