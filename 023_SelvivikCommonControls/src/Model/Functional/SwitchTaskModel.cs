/*
 * Represents one Switch step in a functional test case: it switches a loaded viz to the tab given
 * by Name and then runs the selected data jobs against it. Execute loads the viz in one of two
 * ways. In Debug mode it calls Load_Switch_Viz directly; otherwise Execute_Mandatory first replays
 * the preceding Navigate task and the Switch tasks. When the load returns no message, ExecutedJobs
 * runs the jobs in SubTaskCollection whose IsSelected flag is set, and TaskStatus_Finalize then
 * folds their statuses into Status and RunLog. Testcase, cast to FunctionalTestCaseModel, supplies
 * the connection and sibling tasks, and BusyModel reports progress throughout.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using Browser = Selvivik.Common.Browser;

namespace Selvivik.CommonControls.Model.Functional
{
    public class SwitchTaskModel : ViewModelBase, IFunctionalTask
    {
        String _Message;
        Int32 _Run_id;
        string _id;
        string _name;
        IBIObject _biObject;
        bool _isVerified;

        /// <summary>
        /// Used by JSON deserialization; IsNewTask stays false here, while both public constructors
        /// set it to true, so loaded tasks can be told apart from newly created ones.
        /// </summary>
        [JsonConstructor]
        private SwitchTaskModel()
        {
        }

        public SwitchTaskModel(Guid taskId)
        {
            Id = taskId.ToString();
            IsNewTask = true;
        }

        public SwitchTaskModel(string taskId)
        {
            // Null or empty ids are rejected so a task built from a string always has a usable Id.
            if (string.IsNullOrEmpty(taskId))
            {
                throw new ArgumentException("Invalid TaskId");
            }

            Id = taskId;
            IsNewTask = true;
        }

        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }

        public int Run_Id
        {
            get
            {
                return _Run_id;
            }
            set
            {
                _Run_id = value;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }
        private string _Previous_Task_Id = string.Empty;
        public string Previous_Task_Id
        {
            get { return _Previous_Task_Id; }
            set
            {
                _Previous_Task_Id = value;
                OnPropertyChanged(() => Previous_Task_Id);
            }
        }
        public string Name
        {
            get
            {
                // Falls back to the BiObject's name while no name is stored; a non-empty result is
                // cached in _name, while an empty one is looked up again on the next read.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = BiObject != null ? BiObject.Name : string.Empty;
                }

                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        public IBIObject BiObject
        {
            get
            {
                // Filled from Testcase.BiObject.Clone() on the first read once Testcase is
                // attached; a value set or deserialized earlier is kept as it is.
                if (_biObject == null && Testcase != null)
                {
                    _biObject = Testcase.BiObject.Clone();
                }

                return _biObject;
            }
            set
            {
                _biObject = value;
                OnPropertyChanged(() => this.BiObject);
            }
        }

        public bool IsVerified
        {
            get
            {
                return _isVerified;
            }
            set
            {
                _isVerified = value;
                this.OnPropertyChanged(() => IsVerified);
            }
        }

        /// <summary>
        /// Read-only and fixed to Switch; Execute_Mandatory picks sibling tasks by this value.
        /// </summary>
        FunctionalTaskType _type = FunctionalTaskType.Switch;
        public FunctionalTaskType Type
        {
            get
            {
                return _type;
            }
        }

        RunStatus _status;
        public RunStatus Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        private string _runLog = string.Empty;
        public string RunLog
        {
            get
            {
                // The getter turns null into an empty string and stores the trimmed value, so the
                // += appends in Execute start from a trimmed log.
                if (string.IsNullOrEmpty(_runLog))
                {
                    _runLog = string.Empty;
                }

                _runLog = _runLog.Trim();

                return _runLog;
            }

            set
            {
                _runLog = value;
                OnPropertyChanged(() => this.RunLog);
            }
        }

        DateTime? _startTime;
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => this.StartTime);
            }
        }

        DateTime? _endTime;
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => this.EndTime);
                // RunDuration is derived from EndTime, so its binding is refreshed as well.
                OnPropertyChanged(() => this.RunDuration);
            }
        }

        private double _runDuration;
        [JsonIgnore]
        public double RunDuration
        {
            get
            {
                // Example: StartTime 10:00:00 and EndTime 10:00:12.5 give 12.5; while either time
                // is null, the last stored value is returned.
                if (EndTime != null && StartTime != null)
                {
                    // Stored directly in the field, so reading RunDuration leaves EndTime as it is
                    // and raises no change notifications.
                    _runDuration = (EndTime.Value - StartTime.Value).TotalSeconds;
                }

                return _runDuration;
            }
            set
            {
                _runDuration = value;
                // Moves EndTime to StartTime plus the given seconds, e.g. StartTime 10:00:00 and
                // value 90 give 10:01:30; StartTime must already be set.
                EndTime = StartTime.Value.AddSeconds(value);
                OnPropertyChanged(() => this.RunDuration);
            }
        }
        int _rank;
        public int Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                _rank = value;
                OnPropertyChanged(() => this.Rank);
            }
        }

        public bool IsNewTask { get; set; }

        IsBusyModel _busyModel;
        [JsonIgnore]
        public IsBusyModel BusyModel
        {
            get
            {
                // Created on first use because the property is JsonIgnore, so deserialized tasks
                // still get an indicator to drive.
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
        /// Set by the owning test case and not serialized; the execution methods cast it to
        /// FunctionalTestCaseModel.
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }
        ObservableCollection<VizObject> _worksheetsCollection;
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
                OnPropertyChanged(() => this.WorksheetsCollection);
            }
        }

        SwitchTaskProperties _properties;
        public SwitchTaskProperties Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new SwitchTaskProperties();
                }

                return _properties;
            }
            set
            {
                _properties = value;
                OnPropertyChanged(() => this.Properties);
            }
        }

        ObservableCollection<JobBase> _subTaskCollection;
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
        /// DataOption values that never get a default job; Source is also deselected and skipped in
        /// ExecutedJobs.
        /// </summary>
        Enum[] optionsToExclude = new Enum[]
        {
            DataOption.Functional_Validation,DataOption.Performance_Benchmarking,
            DataOption.PostDataComparisonStatus,DataOption.Select_All_Rows,DataOption.Select_Excluded_Rows,DataOption.Target,DataOption.Source
        };

        /// <summary>
        /// Builds one job per DataOption value outside optionsToExclude, skipping values for which
        /// DataJobFactory returns null, and links each job back to this task.
        /// </summary>
        public void LoadDefaultJobCollection()
        {
            ObservableCollection<JobBase> jobs = new ObservableCollection<JobBase>();
            foreach (DataOption optionEnum in Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList())
            {
                if (!optionsToExclude.Contains(optionEnum))
                {
                    JobBase job = DataJobFactory.CreateJob(optionEnum);
                    if (job != null)
                    {
                        job.ParentTask = this;
                        jobs.Add(job);
                    }
                }
            }
            // Assigned to the field, so any existing jobs and their selections are replaced
            // without a PropertyChanged for SubTaskCollection.
            _subTaskCollection = jobs;
        }

        public object GetSelectedJobs()
        {
            // Returns a snapshot List<JobBase>, typed as object, of the jobs selected at the
            // moment of the call.
            List<JobBase> selectedJobs = SubTaskCollection.Where(j => j.IsSelected).ToList();

            return selectedJobs;
        }

        public object GetSettableJobs()
        {
            List<JobBase> settedJobs = new List<JobBase>();

            return settedJobs;
        }

        /// <summary>
        /// Brings the viz to this task's tab by replaying earlier steps. It reruns the closest
        /// Navigate task ranked below this one, then each Switch task up to this one in rank order.
        /// An empty string means the viz is ready.
        /// </summary>
        public async Task<string> Execute_Mandatory(bool isLoad, bool setFilters = true)
        {
            string message = "";
            try
            {
                BusyModel.SetBusyIndicator(true, "Executing Mandatory Steps...");
                // Testcase is expected to be a FunctionalTestCaseModel holding the sibling tasks.
                var functionalTC = Testcase as FunctionalTestCaseModel;

                // Finds the highest rank among Navigate tasks ranked before this task, which is
                // the page this tab belongs to.
                var rank = functionalTC.SelectedTasksCollection.Where(p => p.Rank < Rank && p.Type.Equals(FunctionalTaskType.Navigate)).Max(p => p.Rank);

                var mandatoryTask = functionalTC.SelectedTasksCollection.Where(p => p.Rank < Rank && p.Type.Equals(FunctionalTaskType.Navigate)).FirstOrDefault(p => p.Rank.Equals(rank));

                if (mandatoryTask != null)
                {
                    // The Navigate task is replayed with isLoad false, and the filter flag is
                    // passed through unchanged.
                    message = await ((GetTaskModel)mandatoryTask).Execute_Mandatory(false, setFilters);

                    if (string.IsNullOrEmpty(message))
                    {
                        // Example: Navigate 1, Switch 2 and this Switch 3 replay Navigate 1, then
                        // Switch 2, then Switch 3. The task itself is included because of the <=
                        // comparison.
                        foreach (var task in functionalTC.SelectedTasksCollection.Where(p => p.Rank <= Rank && p.Type.Equals(FunctionalTaskType.Switch)).OrderBy(p => p.Rank))
                        {
                            // Once a switch returns a message, the remaining switches are passed
                            // over, and that message is returned.
                            if (string.IsNullOrEmpty(message))
                            {
                                message = await (task as SwitchTaskModel).Load_Switch_Viz(false);
                            }
                        }
                    }
                }

                // A message from the navigate load or from a tab switch is handed back, so callers
                // skip the jobs when the viz did not load.
                return message;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Switches the running viz to the tab named by Name through a script command table, and
        /// optionally reloads the worksheet list. It returns an empty string on success or the
        /// exception message on any failure.
        /// </summary>
        public async Task<string> Load_Switch_Viz(bool ISRUN)
        {
            try
            {
                var functionalTC = Testcase as FunctionalTestCaseModel;
                var _tableauService = new TableauDataService();
                Browser browser = Browser.EdgeHeadless;
                // The configured value must match a Browser enum name; otherwise Enum.Parse
                // throws, and the catch returns its message.
                var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                browser = (Browser)Enum.Parse(typeof(Browser), browserType);
                int waitTime = 0;
                // The timeout stays 0 when the setting does not parse as an integer.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTime);
                BrowserProperties browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, waitTime, functionalTC.BIConnection.Mapping);
                browserProp.Width = Properties.BrowserWidth;
                browserProp.Height = Properties.BrowserHeight;
                System.Data.DataTable table;

                // Each row holds a command, a script and an expected value.
                table = _tableauService.SeleniumCommandsSchemaStructure;

                // The steps run in this order: read any error message, check that the viz is
                // interactive with expected value "true", switch the tab, then wait for the data
                // to load.
                table.Rows.Add("runScript", "return window.ErrorMessage;", string.Empty);
                table.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                // JavaScriptStringEncode escapes quotes and backslashes in Name so it stays inside
                // the single-quoted script literal.
                table.Rows.Add("runScript", "window.SwitchTab('" + HttpUtility.JavaScriptStringEncode(Name) + "');", string.Empty);
                table.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);

                // CefSharp is used only on a non-server host; every other case goes through the
                // Selenium steps, even when CefSharp is configured.
                if (!GlobalSharedData.Instance.IsServer && browser == Browser.CefSharp)
                {
                    // Task.Run moves the blocking browser call onto a thread-pool thread, and the
                    // call is awaited there.
                    await System.Threading.Tasks.Task.Run(() => _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, table));
                }
                else
                {
                    await System.Threading.Tasks.Task.Run(() => _tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, table, null));
                }

                // LoadWS requests a one-time reload of the worksheets after the switch, fetched
                // through a metadata job whose parent is this task.
                if (LoadWS)
                {
                    BusyModel.SetBusyIndicator(true, "Loading Worksheets...");
                   
                    MetaDataJob job = new MetaDataJob(Guid.NewGuid());
                    job.Type = DataOption.Metadata;
                    MetaDataJob metaDataJob = job;

                    metaDataJob.ParentTask = this;
                    // GetData is expected to return a List<VizObject>; any other type throws on
                    // the cast and is reported as the returned message.
                    List<VizObject> AllSheets = (List<VizObject>)await metaDataJob.GetData(Testcase);
                    WorksheetsCollection = new ObservableCollection<VizObject>(AllSheets);
                    // Cleared so later loads skip the metadata fetch until a caller sets the flag
                    // again.
                    LoadWS = false;
                }


                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }



        bool _loadws = false;
        public bool LoadWS
        {
            get
            {
                return _loadws;
            }
            set
            {
                _loadws = value;
                OnPropertyChanged(() => LoadWS);
            }
        }




        /// <summary>
        /// Runs the whole task. It times the run, loads the viz, runs the selected jobs when
        /// loading succeeds, and always finalizes the status and clears the busy indicator.
        /// </summary>
        public async Task Execute(ExecutionMode mode = ExecutionMode.Default)
        {
            TableauDataService _tableauService = new TableauDataService();
            // Times and log are cleared first, so earlier values are gone before the new run
            // starts.
            StartTime = null;
            EndTime = null;
            RunLog = string.Empty;

            // Only Debug runs show Running while they are in progress.
            if (mode == ExecutionMode.Debug)
            {
                Status = RunStatus.Running;
            }

            string message = "";
            try
            {
                StartTime = DateTime.Now;
                BusyModel.SetBusyIndicator(true, "Loading...");
                var functionalTC = Testcase as FunctionalTestCaseModel;
                // Debug loads only this task's tab; the default mode replays the preceding
                // Navigate and Switch tasks first.
                if (mode == ExecutionMode.Debug)
                {
                    message = await Load_Switch_Viz(true);
                }
                else
                {
                    message = await Execute_Mandatory(true);
                }

                if (string.IsNullOrEmpty(message))
                {
                    await ExecutedJobs(functionalTC, mode);
                }
                else
                {
                    // The jobs are skipped when the viz could not be loaded. They are marked
                    // Skipped, so TaskStatus_Finalize gives Error instead of a status taken from
                    // the jobs' earlier runs.
                    SubTaskCollection.Where(x => x.IsSelected).ToList().ForEach(j => j.Status = RunStatus.Skipped);
                    RunLog += message;
                    // A fixed warning text is logged; the actual message goes to RunLog.
                    Logger4Net.Write(LogLevel.Warn, string.Format("{0}:{1}.", MethodBase.GetCurrentMethod().Name, "Selenium Login Failed."));
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                // The finally block then recomputes Status from the selected jobs unless Status is
                // PartialPass.
                Status = RunStatus.Error;
                RunLog += exp.Message;
            }
            finally
            {
                // EndTime is set on every path, so RunDuration covers the load and the jobs.
                EndTime = DateTime.Now;

                // A PartialPass status is left as it is, and RunLog receives no job logs.
                if(Status != RunStatus.PartialPass)
                {
                    TaskStatus_Finalize();
                }
                
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs each selected job in turn. Debug mode uses Run, and the default mode uses
        /// Benchmark. Each job's failure is recorded on that job so the loop continues.
        /// </summary>
        private async Task ExecutedJobs(FunctionalTestCaseModel functionalTC, ExecutionMode mode = ExecutionMode.Default)
        {
            DataColumnJob dataColumnJob;
            BrowserProperties browserProps ;

            try
            {
                Browser browser = Browser.EdgeHeadless;
                int waitTime = 0;
                // The timeout is read from the same setting as in Load_Switch_Viz, with
                // EdgeHeadless as the browser.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTime);
                BrowserProperties browserProp = new BrowserProperties(functionalTC.UniqueKey, browser, waitTime, functionalTC.BIConnection.Mapping);
                browserProp.Width = Properties.BrowserWidth;
                browserProp.Height = Properties.BrowserHeight;
                browserProps = browserProp;
                _ = Properties;

                browserProps.Width = Properties.BrowserWidth;
                browserProps.Height = Properties.BrowserHeight;

                foreach (var job in SubTaskCollection.Where(x => x.IsSelected))
                {
                    job.ParentTask = this;

                    try
                    {
                        // The busy text names the job type and the test case, e.g. "Downloading
                        // Metadata for <test case name>...".
                        BusyModel.SetBusyIndicator(true, string.Format("Downloading {0} for {1}...", job.Type, functionalTC.Name));

                        if (job.Type == DataOption.Source)
                        {
                            // Source jobs are deselected and not run, so they drop out of
                            // TaskStatus_Finalize.
                            job.IsSelected = false;
                            continue;
                        }
                        if (job.Type == DataOption.DataColumnComparison)
                        {
                            // A DataColumnComparison job is expected to be a DataColumnJob; it
                            // takes its request type from Properties and uses the worksheet
                            // columns from the data assertion.
                            dataColumnJob = job as DataColumnJob;
                            dataColumnJob.DataRequestType = Properties.DataRequestType;
                            dataColumnJob.Use_DataAssertion_WorksheetColumns = true;
                        }
                        if (mode == ExecutionMode.Debug)
                        {
                            // In Debug mode a job runs only when it already holds data; otherwise
                            // it gets a Warning with a message looked up from the error message
                            // collection.
                            if (job.Data != null && job.Data.Length > 0)
                            {
                                await job.Run(functionalTC);
                            }
                            else
                            {
                                job.Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString();
                                job.Status = RunStatus.Warning;
                            }
                        }
                        else
                        {
                            // In the default mode each job is benchmarked against the test case.
                            await  job.Benchmark(functionalTC);
                        }
                    }
                    catch (Exception exp)
                    {
                        // The failure is logged, the job is marked Error and the exception text is
                        // appended to its log, then the loop moves on to the next job.
                        Logger4Net.Write(LogLevel.Error, string.Format("Error Occured while downloading {0} for {1}", job.Type, functionalTC.Name));
                        job.Status = RunStatus.Error;
                        job.RunLog = job.RunLog + Environment.NewLine + exp.Message;
                        Logger4Net.WriteException(exp);
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures outside the per-job handler, such as reading the configuration, end the
                // loop and are appended to this task's RunLog.
                Logger4Net.WriteException(ex);
                RunLog = RunLog + ex.Message;

            }
            
        }

        public void Test()
        {
        }

        /// <summary>
        /// Sets the default job selection based on the provided settings string.
        /// </summary>
        /// <param name="settings">The settings string to be parsed and applied.</param>
        public void SetDefaultJobSelection(string settings)
        {
            // The default instance is kept when deserialization throws, because the catch below
            // ignores the error.
            FunctionalTestPlanSettings pSettings = new FunctionalTestPlanSettings();

            try
            {
                // TypeNameHandling.None means type names in the JSON are not used to choose which
                // types to create.
                pSettings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
            }
            catch
            {

            }

            // Jobs are only ever selected, never deselected; for each listed type, only the first
            // job of that type is selected.
            foreach (var item in pSettings.BenchmarkJobs)
            {
                var job = SubTaskCollection.Where(j => j.Type == item).FirstOrDefault();
                if (job != null)
                {
                    job.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Rolls the selected jobs into one status. All Passed, Success or NotExecuted gives Passed.
        /// Otherwise any Error gives Error, then any Failed gives Failed, then any Warning gives
        /// Warning. Logs of non-passing jobs are appended to RunLog.
        /// </summary>
        public void TaskStatus_Finalize()
        {
            // Starts at Error and stays there when no rule below matches, e.g. when all selected
            // jobs are Skipped.
            RunStatus _status = RunStatus.Error;
            List<JobBase> allTaskJobsList;

            StringBuilder builder = new StringBuilder();


            allTaskJobsList = SubTaskCollection.Where(t => t.IsSelected == true).ToList();

            var totlaSuccess = allTaskJobsList.Where(t => t.Status == RunStatus.Passed || t.Status == RunStatus.Success || t.Status == RunStatus.NotExecuted).Count();

            // An empty selection gives 0 == 0 and so counts as Passed.
            if (allTaskJobsList.Count == totlaSuccess)
            {
                _status = RunStatus.Passed;
            }
            else
            {
                var jobFailedCount = allTaskJobsList.Where(t => t.Status == RunStatus.Failed).Count();
                var jobErrorCount = allTaskJobsList.Where(t => t.Status == RunStatus.Error).Count();
                var jobwarningCount = allTaskJobsList.Where(t => t.Status == RunStatus.Warning).Count();
                // Logs are collected from every job that is not Passed, Success or NotExecuted.
                var jobMessages = allTaskJobsList.Where(t => t.Status != RunStatus.Passed && t.Status != RunStatus.Success && t.Status != RunStatus.NotExecuted).ToList();
                foreach (var job in jobMessages)
                {
                    builder.AppendLine(job.RunLog);
                }
                // Example: selected jobs Passed, Warning and Failed give no Error and one Failed,
                // so the result is Failed.
                if (jobErrorCount > 0)
                {
                    _status = RunStatus.Error;
                }
                else if (jobFailedCount > 0 && jobErrorCount == 0)
                {
                    _status = RunStatus.Failed;
                }
                else if (jobFailedCount == 0 && jobErrorCount == 0 && jobwarningCount > 0)
                {
                    _status = RunStatus.Warning;
                }
            }
            Status = _status;
            // Job logs are appended to the existing RunLog, so messages from the load step come
            // first.
            RunLog = RunLog + builder.ToString();
        }


    }
}
