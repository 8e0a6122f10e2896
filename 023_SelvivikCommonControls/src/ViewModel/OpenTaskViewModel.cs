/*
 * Edits or runs one task of a functional test case through a tabbed view. OnViewModelLoaded reads
 * the test plan, test case, task id and run flag from CurrentStep parameters. It then assigns
 * OpenTask, whose setter reads the plan settings, copies data from the previous task and may start
 * a benchmark, fills ViewsCollection and picks the first tab. Changing TabSelectedIndex validates
 * the target tab in design mode, then OnTabIndexChanged makes sure the task is in the test case's
 * selected tasks and builds a TaskAssertionView, for set jobs on tab 1 or for sub tasks on tab 2
 * and above. The benchmark and refresh commands check the BI connection session before executing
 * the task or reloading the view list, so testcase, _testPlan and OpenTask must be loaded first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.CommonControls.Model.Functional;
using System.Runtime.Remoting.Messaging;
using Selvivik.Data;
using Selvivik.Common.Events;
using Selvivik.Controls.Browser;
using Selvivik.Controls.EdgeBrowser;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using System.Linq.Expressions;
using Microsoft.PowerBI.Api.Models;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Holds one task of a functional test case and drives which editor control the view shows for
    /// it.
    /// </summary>
    public class OpenTaskViewModel : SchedulerViewModelBase, IViewModel
    {
        private OpenTaskModel _openTask;
        /// <summary>
        /// The getter never returns null: it creates a placeholder task with a fresh Guid, which is
        /// not in the test case's task list until a tab change adds it.
        /// </summary>
        public OpenTaskModel OpenTask
        {
            get
            {
                if (_openTask == null)
                {
                    _openTask = new OpenTaskModel(Guid.NewGuid());
                }
                return _openTask;
            }
            set
            {
                _openTask = value;
                if (value != null)
                {
                    // The task gets the current test case before anything else, so the test case
                    // must already be set when a task is assigned.
                    _openTask.Testcase = Testcase;
                    try
                    {
                        // Plan settings are read again from the _testPlan JSON on every non-null
                        // assignment, with TypeNameHandling.None so type names in the JSON never
                        // choose the created types; if reading throws, the earlier Settings stay.
                        Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(_testPlan.Settings, new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.None
                        });
                    }
                    catch
                    {
                        // ignored
                    }

                    // Only runs the first time a new task is assigned; clearing IsNewTask
                    // afterwards stops a later reassignment from copying previous data or
                    // benchmarking again.
                    if (value.IsNewTask)
                    {
                        LoadPreviousTaskData();
                        if (Settings.AutoBenchmark)
                        {
                            // Runs BenchmarkDataAction, which shows an alert and stops if the task
                            // has no selected sub task.
                            BenchmarkDataCommand.Execute();
                        }

                        value.IsNewTask = false;
                    }
                }
            }
        }

        private FunctionalTestPlanSettings _settings;

        /// <summary>
        /// The getter never returns null; assigning null makes the next read create default
        /// settings.
        /// </summary>
        public FunctionalTestPlanSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new FunctionalTestPlanSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        private int _tabSelectedIndex;
        /// <summary>
        /// In run mode any index is accepted; in design mode ValidateTabEntry decides, and a
        /// rejected index falls back to 0 without rebuilding controls. Example: design mode, no sub
        /// task selected, setting 2 shows an alert and leaves the index at 0. The change notice is
        /// raised either way so the bound tab control snaps back.
        /// </summary>
        public int TabSelectedIndex
        {
            get
            {
                return _tabSelectedIndex;
            }
            set
            {
                bool tabValid = true;
                if (!IsRun)
                {
                    tabValid = ValidateTabEntry(value);
                }
                if (tabValid)
                {
                    _tabSelectedIndex = value;
                    OnTabIndexChanged(value);
                }
                else
                {
                    _tabSelectedIndex = 0;
                }
                OnPropertyChanged(() => TabSelectedIndex);
            }
        }

        /// <summary>
        /// Index 0 does nothing, index 1 builds SetTaskControl from the set jobs and any index of 2
        /// or more builds TaskAssertionsControl from the sub tasks; testcase is treated as a
        /// FunctionalTestCaseModel.
        /// </summary>
        private void OnTabIndexChanged(int index)
        {
            FunctionalTestCaseModel fModel;
            if (index == 1)
            {
                fModel = (testcase as FunctionalTestCaseModel);

                fModel.SelectedTasksCollection.Where(t => t.Id == OpenTask.Id).ToList();
                // A task is added to the test case's selected tasks only when no task with the
                // same Id is there yet, so moving off tab 0 adds a new task once.
                if (fModel.SelectedTasksCollection.Where(t => t.Id == OpenTask.Id).Count() == 0)
                {
                    (testcase as FunctionalTestCaseModel).SelectedTasksCollection.Add(OpenTask);
                }

                // Each selected Parameters or Filters sub task is mirrored into SetJobsCollection:
                // a new set job copies its type, data and selection when none of that type exists,
                // otherwise the existing set job takes the data only if its own is null or has
                // length 2 or less.
                foreach (JobBase so in OpenTask.SubTaskCollection.Where(s => s.IsSelected))
                {
                    if (settableOptions.Contains(so.Type))
                    {
                        var to = OpenTask.SetJobsCollection.Where(f => f.Type == so.Type).FirstOrDefault();
                        if (to == null)
                        {
                            JobBase setJob = DataJobFactory.CreateJob(so.Type);
                            setJob.ParentTask = OpenTask;
                            setJob.Data = so.Data;
                            setJob.IsSelected = so.IsSelected;
                            OpenTask.SetJobsCollection.Add(setJob);
                        }
                        else
                        {
                            if (to.Data == null || to.Data.Length <= 2)
                            {
                                to.Data = so.Data;
                            }
                        }
                    }
                }

                // The reverse pass fills selected set jobs that still have no data from the first
                // sub task of the same type.
                foreach (JobBase so in OpenTask.SetJobsCollection.Where(s => s.IsSelected))
                {
                    if (so.Data == null)
                    {
                        var to = OpenTask.SubTaskCollection.Where(f => f.Type == so.Type).FirstOrDefault();
                        if (to != null)
                        {
                            so.Data = to.Data;
                        }
                    }
                }

                // The step handed to the view hides Back and Next and carries the plan, test case,
                // task id and run flag; tab 1 always opens in Edit mode, even in a run.
                var pcstep1 = new ProgressBarItem
                {
                    Id = 1,
                    Text = CurrentStep.Text,
                    Back = Visibility.Collapsed,
                    Next = Visibility.Collapsed
                };
                pcstep1.Parameters.Add(ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan));
                pcstep1.Parameters.Add(ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase));
                pcstep1.Parameters.Add("TaskId", OpenTask.Id);
                pcstep1.Parameters.Add("IsRun", IsRun);
                pcstep1.Parameters.SetParameterValue("DesignMode", DesignViewMode.Edit);
                // ToList hands the view a new list, so adding or removing items in it does not
                // change SetJobsCollection, though the job objects are shared.
                SetTaskControl = new TaskAssertionView(OpenTask.SetJobsCollection.ToList(), pcstep1);
            }
            else if (index >= 2)
            {
                fModel = (testcase as FunctionalTestCaseModel);

                fModel.SelectedTasksCollection.Where(t => t.Id == OpenTask.Id).ToList();
                if (fModel.SelectedTasksCollection.Where(t => t.Id == OpenTask.Id).Count() == 0)
                {
                    (testcase as FunctionalTestCaseModel).SelectedTasksCollection.Add(OpenTask);
                }

                var pcstep = new ProgressBarItem
                {
                    Id = 1,
                    Text = CurrentStep.Text,
                    Back = Visibility.Collapsed,
                    Next = Visibility.Collapsed
                };
                pcstep.Parameters.Add(ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan));
                // Unlike tab 1, the test case comes from the Testcase property rather than from
                // the CurrentStep parameters.
                pcstep.Parameters.Add(ConstantNames.TestCase, Testcase);
                pcstep.Parameters.Add("IsRun", IsRun);
                pcstep.Parameters.Add("TaskId", OpenTask.Id);
                // A run shows the sub tasks in Run mode; outside a run they open in View mode.
                if (IsRun)
                    pcstep.Parameters.SetParameterValue("DesignMode", DesignViewMode.Run);
                else
                    pcstep.Parameters.SetParameterValue("DesignMode", DesignViewMode.View);

                TaskAssertionsControl = new TaskAssertionView(OpenTask.SubTaskCollection.ToList(), pcstep);
            }
        }


        /// <summary>
        /// Index 0 is always valid and indexes other than 0, 1 and 2 are rejected without an alert.
        /// Index 1 needs existing set jobs or a selected Parameters or Filters sub task; index 2
        /// needs any selected sub task. Each failure shows an alert owned by the main window and
        /// logs a warning.
        /// </summary>
        private bool ValidateTabEntry(int index)
        {
            var bReturn = false;

            if (index == 0)
            {
                bReturn = true;
            }
            else if (index == 1)
            {
                var drRows = OpenTask.SetJobsCollection.Count > 0 ? true : false;
                if (!drRows)
                {
                    var subTasks = OpenTask.SubTaskCollection.Where(s => s.IsSelected).ToList();
                    // Stops at the first settable type that has a selected sub task. Example:
                    // selected sub tasks Views and Filters fail the Parameters check, match
                    // Filters and break.
                    foreach (var v in settableOptions)
                    {
                        drRows = subTasks.FindAll(f => f.Type == v).Count > 0 ? true : false;
                        if (drRows)
                        {
                            break;
                        }
                    }
                }

                if (!drRows)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "There are no options to perform set.\n  Please select FILTERS or PARAMETERS from options list.".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });

                    Logger4Net.Write(LogLevel.Warn, "There are no options to perform set." +
                        "Please select FILTERS or PARAMETERS from options list.");
                }

                bReturn = drRows;
            }
            else if (index == 2)
            {
                var selectedSubTask = OpenTask.SubTaskCollection.Where(s => s.IsSelected).Count() > 0 ? true : false;
                if (!selectedSubTask)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "There are no options selected.\n Please select atleast one option from list.".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });

                    Logger4Net.Write(LogLevel.Warn, "There are no options selected.Please select atleast one option from list.");
                }
                bReturn = selectedSubTask;
            }

            return bReturn;
        }


        #region Props
        /// <summary>
        /// Wraps the testcase field without raising a change notice.
        /// </summary>
        public ITestCaseModel Testcase
        {
            get { return testcase; }
            set { testcase = value; }
        }

        private string _viewName;
        /// <summary>
        /// The getter turns a null name into an empty string, so bindings never see null.
        /// </summary>
        public string ViewName
        {
            get
            {
                if (string.IsNullOrEmpty(_viewName))
                {
                    _viewName = string.Empty;
                }
                return _viewName;
            }
            set
            {
                _viewName = value;
                OnPropertyChanged(() => ViewName);
            }
        }

        private byte[] _viewPreviewImage;
        public byte[] ViewPreviewImage
        {
            get { return _viewPreviewImage; }
            set
            {
                _viewPreviewImage = value;
                OnPropertyChanged(() => ViewPreviewImage);
            }
        }

        private string _reportPath;
        /// <summary>
        /// Like ViewName, a null path is turned into an empty string on read.
        /// </summary>
        public string ReportPath
        {
            get
            {
                if (string.IsNullOrEmpty(_reportPath))
                {
                    _reportPath = string.Empty;
                }
                return _reportPath;
            }
            set
            {
                _reportPath = value;
                OnPropertyChanged(() => ReportPath);
            }
        }

        private BIModelCollection _viewsCollection;
        /// <summary>
        /// The getter creates an empty collection when none exists. The setter also raises
        /// SelectedView so bindings read it again, but it keeps any view already chosen.
        /// </summary>
        public BIModelCollection ViewsCollection
        {
            get
            {
                if (_viewsCollection == null)
                {
                    _viewsCollection = new BIModelCollection();
                }
                return _viewsCollection;
            }
            set
            {
                _viewsCollection = value;
                OnPropertyChanged(() => ViewsCollection);
                OnPropertyChanged(() => SelectedView);
            }
        }

        private BIModel _selectedView;
        /// <summary>
        /// With nothing chosen, the getter picks the view whose name equals the task's BiObject
        /// name, else the first view, else null when the list is empty.
        /// </summary>
        public BIModel SelectedView
        {
            get
            {
                if (_selectedView == null && ViewsCollection != null)
                {
                    var vm = (from v in ViewsCollection
                              where v.Name == OpenTask.BiObject.Name
                              select v).FirstOrDefault();
                    if (vm != null)
                    {
                        _selectedView = vm;
                    }
                    else
                    {
                        _selectedView = ViewsCollection.FirstOrDefault();
                    }
                }
                return _selectedView;
            }
            set
            {
                // A non-null view rebuilds the task's BiObject through
                // TableauObject.CreateBiObject and renames the task and its CurrentView to the
                // view name. Null only clears the choice, so the next read picks the default
                // again.
                _selectedView = value;
                if (value != null)
                {
                    OpenTask.BiObject = TableauObject.CreateBiObject(value);
                    OpenTask.Name = value.Name;
                    OpenTask.Properties.CurrentView = value.Name;
                }
                OnPropertyChanged(() => SelectedView);
            }
        }

        private ObservableCollection<JobBase> _dataOptionsCollection;
        /// <summary>
        /// Rebuilt whenever it is null or empty, with one job per DataOption value from
        /// DataJobFactory in the order Enum.GetValues returns them. Rebuilding raises no change
        /// notice, and assigning an empty collection causes a rebuild on the next read.
        /// </summary>
        public ObservableCollection<JobBase> DataOptionsCollection
        {
            get
            {
                if (_dataOptionsCollection == null || (_dataOptionsCollection != null && _dataOptionsCollection.Count <= 0))
                {
                    var collection = new ObservableCollection<JobBase>();
                    var dOptions = Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList();

                    foreach (var data in dOptions)
                    {
                        collection.Add(DataJobFactory.CreateJob(data));
                    }
                    _dataOptionsCollection = collection;
                }
                return _dataOptionsCollection;
            }
            set
            {
                _dataOptionsCollection = value;
                OnPropertyChanged(() => DataOptionsCollection);
            }
        }

        private UserControl _taskAssertionsControl;
        public UserControl TaskAssertionsControl
        {
            get
            {
                return _taskAssertionsControl;
            }
            set
            {
                _taskAssertionsControl = value;
                OnPropertyChanged(() => TaskAssertionsControl);
            }
        }

        private UserControl _setControl;
        public UserControl SetTaskControl
        {
            get { return _setControl; }
            set
            {
                _setControl = value;
                OnPropertyChanged(() => SetTaskControl);
            }
        }
        #endregion

        /// <summary>
        /// The only option types that tab 1 can set and that are mirrored between sub tasks and set
        /// jobs.
        /// </summary>
        private DataOption[] settableOptions = new DataOption[] { DataOption.Parameters, DataOption.Filters };

        public OpenTaskViewModel()
        {
            // Each ForcePDFRefresh event rebuilds the control for the current tab.
            EventsHandler.ForcePDFRefresh += EventsHandler_ForcePDFRefresh;
        }

        private void EventsHandler_ForcePDFRefresh(object sender, CommonEventArgs e)
        {
            // Calls OnTabIndexChanged directly, skipping validation, so tabs 1 and 2 are rebuilt
            // from the current jobs and tab 0 is left as it is.
            OnTabIndexChanged(TabSelectedIndex);
        }

        #region Method
        private DelegateCommand _refreshViewsCommand;
        /// <summary>
        /// Created on first read and reused after that; BenchmarkDataCommand follows the same
        /// pattern.
        /// </summary>
        public DelegateCommand RefreshViewsCommand
        {
            get
            {
                if (_refreshViewsCommand == null)
                {
                    _refreshViewsCommand = new DelegateCommand(RefreshViewsAction);
                }

                return _refreshViewsCommand;
            }
        }

        private DelegateCommand _benchmarkDataCommand;
        public DelegateCommand BenchmarkDataCommand
        {
            get
            {
                if (_benchmarkDataCommand == null)
                {
                    _benchmarkDataCommand = new DelegateCommand(BenchmarkDataAction);
                }

                return _benchmarkDataCommand;
            }
        }

        /// <summary>
        /// _testPlan supplies the settings JSON, testcase backs Testcase, and browserProp is passed
        /// to SSO_Login in ExecuteTask.
        /// </summary>
        private TestPlan _testPlan;
        private ITestCaseModel testcase;
        private string testCaseUniqueKey;
        private bool _isRun;
        public bool IsRun
        {
            get { return _isRun; }
            set
            {
                _isRun = value;
                OnPropertyChanged(() => IsRun);
            }
        }

        private ProgressBarItem _currentStep;
        private BrowserProperties browserProp;

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        /// <summary>
        /// BenchmarkDataAction swaps this for the task's own busy model while the task runs.
        /// </summary>
        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }
        private IsBusyModel _busyModel;

        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Order matters: _testPlan and Testcase are set before OpenTask because its setter reads
        /// the settings JSON and copies the test case, and views are loaded before the tab is
        /// chosen. The early returns still pass through finally, which clears the indicator.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");

                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }

                _testPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                Testcase = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                if (Testcase == null)
                {
                    return;
                }

                bool isRunParse = false;
                // The run flag is turned into text and parsed, so a value that doesn't parse
                // leaves IsRun false.
                bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isRunParse);
                IsRun = isRunParse;

                ViewName = Testcase.BiObject.Name;
                ViewPreviewImage = (Testcase as FunctionalTestCaseModel).BiObject.Icon;

                testCaseUniqueKey = (Testcase as FunctionalTestCaseModel).UniqueKey;
                ReportPath = testcase.BiObject.Path;

                // Task ids are compared with the parameter's string form; with no match, OpenTask
                // stays as it was, for example the placeholder.
                var taskId = CurrentStep.Parameters.GetParameterValue("TaskId");
                var task = (Testcase as FunctionalTestCaseModel).SelectedTasksCollection
                    .Where(t => t.Id == taskId.ToString()).FirstOrDefault();


                if (task != null)
                {
                    if (task != null)
                    {
                        OpenTask = (OpenTaskModel)task;
                    }
                }


                var functionalTC = (Testcase as FunctionalTestCaseModel);
                // The views are copied into a new collection; an empty list is replaced by a
                // single entry named after the task's BiObject so the selector always has an item.
                ViewsCollection = new BIModelCollection(functionalTC.ViewsList);

                if (ViewsCollection == null || ViewsCollection.Count == 0)
                {
                    var viewsList = new BIModelCollection();
                    viewsList.Add(new BIModel { Name = OpenTask.BiObject.Name });
                    ViewsCollection = viewsList;
                }

                // A run opens straight on tab 2, skipping validation; design mode starts on tab 0.
                // Either assignment runs OnTabIndexChanged.
                if (IsRun)
                {
                    TabSelectedIndex = 2;
                }
                else
                {
                    TabSelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        public void RefreshModelLoaded()
        {
        }

        /// <summary>
        /// Finds the test case task whose Id equals OpenTask.Previous_Task_Id and copies each of
        /// its selected jobs' Data into the first sub task of the same type. Selection flags are
        /// not copied, unmatched types are skipped, and errors are logged, not rethrown, so
        /// assigning the task goes on.
        /// </summary>
        private void LoadPreviousTaskData()
        {
            try
            {
                var fModel = testcase as FunctionalTestCaseModel;
                IFunctionalTask task = (fModel.SelectedTasksCollection.Where(t => t.Id == OpenTask.Previous_Task_Id).FirstOrDefault());
                if (task != null)
                {
                    // The cast needs GetSelectedJobs to return a List<JobBase>; any other result
                    // throws and is logged by the catch below.
                    List<JobBase> taskJobs = (List<JobBase>)task.GetSelectedJobs();
                    foreach (var tJob in taskJobs)
                    {
                        var taskJob = OpenTask.SubTaskCollection.Where(s => s.Type == tJob.Type).FirstOrDefault();
                        if (taskJob != null)
                        {
                            taskJob.Data = tJob.Data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds a set job for each selected Parameters or Filters sub task that has none yet,
        /// copying data and browser size and marking it selected; existing set jobs are left
        /// unchanged.
        /// </summary>
        private void HandleSetOptions()
        {
            foreach (var job in OpenTask.SubTaskCollection)
            {
                if (settableOptions.Contains(job.Type) && job.IsSelected)
                {
                    if (OpenTask.SetJobsCollection.Where(s => s.Type == job.Type).Count() == 0)
                    {
                        var newJob = DataJobFactory.CreateJob(job.Type);
                        newJob.IsSelected = true;
                        newJob.Data = job.Data;
                        newJob.ParentTask = OpenTask;
                        newJob.BrowserHeight = job.BrowserHeight;
                        newJob.BrowserWidth = job.BrowserWidth;

                        OpenTask.SetJobsCollection.Add(newJob);
                    }
                }
            }
        }

        /// <summary>
        /// Refresh views
        /// </summary>
        private async void RefreshViewsAction()
        {
            // The connection is found by matching the test case's namespace in the user collection
            // for its mapping, and its session is checked before a Views MetaDataJob fetches the
            // view list. Because the method is async void, every failure has to be caught and
            // logged here.
            try
            {
            var tc = (FunctionalTestCaseModel)testcase;
            var tObj = (TableauObject)tc.BiObject;

            var collection = TreeModelData.Instance.GetUserCollection(tc.BIConnection.Mapping);
            BIModel tcon = collection.Where(r => r.Bi_namespace == tc.BIConnection.Bi_namespace).FirstOrDefault();

            var val = await BIOperationsManager.Instance.CheckConnectionSession(tcon.BI_Type.softwareType, new List<BIModel> { tcon });

            if (val)
            {
                var desinerJob = new MetaDataJob(Guid.NewGuid());

                desinerJob.Type = DataOption.Views;

                dynamic data = await desinerJob.GetData(tc);
                if (data != null)
                {
                    BIModelCollection collect = new BIModelCollection(data);
                    ViewsCollection = collect;
                    // If no fetched view matches the task name, this sets null, so the next read
                    // of SelectedView falls back to the first view.
                    SelectedView = ViewsCollection.Where(r => r.Name == OpenTask.BiObject.Name).FirstOrDefault();
                }
            }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the SSO busy message and starts SSO_Login with the test case connection and
        /// browserProp.
        /// </summary>
        private void ExecuteTask()
        {
            BusyModel.SetBusyIndicator(true, "SSO Login ...");

            var tc = testcase as FunctionalTestCaseModel;
            TableauDataService tObj = new TableauDataService();
            tObj.SSO_Login(tc.BIConnection, browserProp, true);

        }

        /// <summary>
        /// Benchmark data
        /// </summary>
        private async void BenchmarkDataAction()
        {
            // Alerts and stops when no sub task is selected, stops quietly when the connection
            // session check returns false, and otherwise executes the task. Because it is async
            // void, errors are logged instead of rethrown.
            try
            {
                BusyModel.SetBusyIndicator(true, "Benchmark Started ...");
                var runSelectedTask = OpenTask.SubTaskCollection.Where(p => p.IsSelected).Count() > 0 ? true : false;
                if (!runSelectedTask)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Select atleast one View option to Benchmark".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    BusyModel.SetBusyIndicator(false);
                    return;
                }
                var functionalTC = testcase as FunctionalTestCaseModel;

                var collection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                BIModel tcon = collection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();

                var val = await BIOperationsManager.Instance.CheckConnectionSession(tcon.BI_Type.softwareType, new List<BIModel> { tcon });

                if (!val)
                {
                    BusyModel.SetBusyIndicator(false);
                    return;
                }

                try
                {
                    BusyModel.SetBusyIndicator(true, "");
                    // From here the view's indicator is bound to the task's own busy model while
                    // Execute runs, and the finally below clears that model, not the earlier one.
                    BusyModel = OpenTask.BusyModel;
                    await OpenTask.Execute();
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    BusyModel.SetBusyIndicator(false, "Benchmark Completed");
                }
            }
            catch (Exception ex)
            {
                // Catches failures before execution, such as the connection lookup or session
                // check, and clears the indicator on the current model.
                Logger4Net.WriteException(ex);
                BusyModel.SetBusyIndicator(false);
            }
            finally
            {
            }
        }

        #endregion
    }
}
