/*
 * Backs the editor for one switch task of a functional test case: it binds a SwitchTaskModel, lets
 * the user pick a view, benchmarks it and saves the test case. OnViewModelLoaded reads the test
 * plan, test case, task id and run flag from CurrentStep.Parameters and assigns SwitchTask, whose
 * setter pulls in plan settings, the previous task's data and the previous task's properties.
 * Confirming a new SelectedView rebuilds the task's BI object, refreshes the preview and starts
 * BenchmarkDataAction. BenchmarkDataAction checks the connection session, may attach a pooled
 * browser control, runs SwitchTask.Execute and then SaveTestCases, which inserts or updates the
 * test case and writes per-job data items. CurrentStep.Parameters, the Testcase reference and
 * BusyModel are shared by all these paths, and benchmarking swaps BusyModel for the task's own.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Views;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class SwitchTaskViewModel : ViewModelBase, IViewModel
    {
        #region Global variables

        /// <summary>
        /// Starts non-null so bindings have a plan before OnViewModelLoaded replaces it with the
        /// one from the step parameters.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        private Telerik.Windows.Controls.DelegateCommand _HelpClickCommand;
        /// <summary>
        /// Cached by the Testcase setter and used by GetImageAction to build BrowserProperties, so
        /// it follows whichever test case was assigned last.
        /// </summary>
        private string testCaseUniqueKey;
        /// <summary>
        /// Backing field for SwitchTask. The getter fills it lazily with a placeholder task under a
        /// new Guid; the setter runs the loading logic.
        /// </summary>
        private SwitchTaskModel _switchTask;
        public SwitchTaskViewModel()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// HelpClickAction Method 
        /// </summary>
        /// <param name="obj"></param>
        private void HelpClickAction(object obj)
        {
            // The command parameter is only used when it is a string. It is split on backslashes
            // and '#', and the first and third parts are passed to GetHelpLink as lookup keys. Any
            // exception, including one from opening the link, is logged and swallowed.
            try
            {
                if (obj is string)
                {
                    string helpText = obj.ToString();
                    // For example "A\B#C" splits into ["A","B","C"], and GetHelpLink("A","C") is
                    // called; "B" is not used.
                    string[] args = helpText.Split('\\', '#');
                    // Strings with fewer than three parts, such as "A#B", do nothing.
                    if (args.Count() > 2)
                    {
                        string helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(args[0], args[2]);
                        // Blank or whitespace-only links are skipped, so Process.Start only ever
                        // receives text that has content.
                        if (!string.IsNullOrEmpty(helpLink.ToString().Trim()))
                        {
                            Process.Start(helpLink.ToString());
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
        /// Created on first read and then reused, so every binding shares one command instance.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand HelpClickCommand
        {
            get
            {
                if (_HelpClickCommand == null)
                {
                    _HelpClickCommand = new Telerik.Windows.Controls.DelegateCommand(HelpClickAction);
                }
                return _HelpClickCommand;
            }
        }

        /// <summary>
        /// The setter does not raise PropertyChanged. Callers must set Testcase and CurrentStep
        /// first, because the setter attaches Testcase to the task and reads the plan from
        /// CurrentStep.Parameters. A null value only clears the field, and the next read of the
        /// getter replaces it with a fresh placeholder.
        /// </summary>
        public SwitchTaskModel SwitchTask
        {
            get
            {
                if (_switchTask == null)
                {
                    _switchTask = new SwitchTaskModel(Guid.NewGuid());
                }
                return _switchTask;
            }
            set
            {
                _switchTask = value;
                if (value != null)
                {
                    // The order matters: the task must know its test case before
                    // LoadPreviousTaskData and SetProperties look up its previous task in that
                    // test case.
                    _switchTask.Testcase = Testcase;
                    TestPlan tp = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    if (tp != null && !string.IsNullOrEmpty(tp.Settings))
                    {
                        try
                        {
                            // TypeNameHandling.Auto together with TestCaseTypeBinder restores
                            // derived types named in the JSON; this matches how SaveAction writes
                            // Settings. If deserialization fails, the error is ignored and
                            // Settings keeps its earlier value, or a fresh empty instance when
                            // none was set.
                            Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(tp.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                        }
                        catch { }
                        // Runs only when the plan has stored settings. For each benchmark
                        // DataOption, it selects the first sub-task of the same Type. Sub-tasks
                        // without a listed option keep their current IsSelected.
                        foreach (DataOption item in Settings.BenchmarkJobs)
                        {
                            JobBase job =
                                value.SubTaskCollection.Where(j => j.Type == item)
                                    .FirstOrDefault();
                            if (job != null)
                            {
                                job.IsSelected = true;
                            }
                        }
                    }
                    // Only a new task copies job data from its previous task. Properties are then
                    // copied whenever a previous task id exists, new or not.
                    if (value.IsNewTask)
                        LoadPreviousTaskData();
                    if (!string.IsNullOrEmpty(value.Previous_Task_Id))
                    {
                        SetProperties(value);
                    }
                    // TaskProperties ends up as the task's Properties after any copy from the
                    // previous task. Save and benchmark later assign it back to
                    // SwitchTask.Properties.
                    TaskProperties = value.Properties;
                }
            }
        }

        private FunctionalTestPlanSettings _settings;
        /// <summary>
        /// Created lazily so BenchmarkJobs can always be enumerated. The setter raises change
        /// notification for the settings panel.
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

        UserControl _cefsharpBrowserControl;
        public UserControl CefsharpBrowserControl
        {
            get { return _cefsharpBrowserControl; }
            set { _cefsharpBrowserControl = value; OnPropertyChanged(() => CefsharpBrowserControl); }
        }

        bool _isRun;

        /// <summary>
        /// True if run; otherwise, false.
        /// </summary>
        public bool IsRun
        {
            get { return _isRun; }
            set { _isRun = value; OnPropertyChanged(() => IsRun); }
        }

        /// <summary>
        /// The test plan.
        /// </summary>
        public TestPlan TestPlan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                OnPropertyChanged(() => TestPlan);
            }
        }

        /// <summary>
        /// Backing field for Testcase. The setter does not raise PropertyChanged.
        /// </summary>
        ITestCaseModel testcase;

        /// <summary>
        /// Gets or sets the testcase.
        /// </summary>
        /// 
        /// <value>
        /// The testcase.
        /// </value>
        public ITestCaseModel Testcase
        {
            get { return testcase; }
            set
            {
                testcase = value;
                if (value != null)
                {
                    // A non-null value must be a FunctionalTestCaseModel: the as-cast and the
                    // UniqueKey read depend on it. The key is cached here for the browser calls in
                    // GetImageAction.
                    testCaseUniqueKey = (value as FunctionalTestCaseModel).UniqueKey;
                }
            }
        }


        /// <summary>
        /// Lazily created empty, so SelectedView can query it before OnViewModelLoaded fills it.
        /// </summary>
        BIModelCollection _viewsCollection;
        /// <summary>
        /// A collection of views.
        /// </summary>
        /// 
        /// <value>
        /// The views collection.
        /// </value>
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
            }
        }

        BIModel _selectedView;
        /// <summary>
        /// The selected view.
        /// </summary>
        /// 
        /// <value>
        /// The selected view.
        /// </value>
        public BIModel SelectedView
        {
            // The default is chosen once, lazily: the view whose Name matches the task's BI object
            // name, otherwise the first view. For example, with views ["Map","Sales"] and a task
            // object named "Sales", "Sales" is chosen; with no match, "Map". An empty collection
            // leaves it null.
            get
            {
                if (_selectedView == null && ViewsCollection != null)
                {
                    var view = ViewsCollection.Where(v => v.Name == SwitchTask.BiObject.Name).FirstOrDefault();
                    if (view != null)
                        _selectedView = view;
                    else
                        _selectedView = ViewsCollection.FirstOrDefault();
                }
                return _selectedView;
            }
            set
            {
                // Assignments are ignored when the new value is null or when there is no current
                // selection, for example when the views collection is empty.
                if (value != null && SelectedView != null)
                {
                    // LoadWS is set before the confirmation, so a different view name leaves it
                    // true even if the user declines.
                    if (value.Name != SelectedView.Name)
                        SwitchTask.LoadWS = true;
                    // If the user declines, _selectedView is unchanged, but PropertyChanged is
                    // still raised below so the bound selector re-reads and shows the kept view.
                    var confirm = RadWindowConfirmation.Confirm("After changing a view current step must be Benchmarked to update the view assertions data.'" + Environment.NewLine + "'Do you want to benchmark ?");
                    if (confirm)
                    {
                        _selectedView = value;
                        if (value != null)
                        {
                            // The order is fixed: a new BI object is built from the view, the task
                            // is renamed and its CurrentView recorded, then UpdatePreviewImage
                            // runs and benchmarking starts. UpdatePreviewImage has no await, so it
                            // finishes first. BenchmarkDataAction returns to this setter at its
                            // first await.
                            SwitchTask.BiObject = TableauObject.CreateBiObject(value);
                            SwitchTask.Name = value.Name;
                            SwitchTask.Properties.CurrentView = value.Name;
                            UpdatePreviewImage();
                            BenchmarkDataAction();
                        }
                    }
                    OnPropertyChanged(() => SelectedView);
                }
            }
        }

        async void UpdatePreviewImage()
        {
            
            // The preview is fetched with the test case's connection, site id and workbook id,
            // combined with the view id of the switch task's BI object. The bytes are stored on
            // that object's Icon and shown through ViewPreviewImage. There is no await, so the
            // call runs synchronously on the caller's thread.
            try
            {
                BusyModel.SetBusyIndicator(true, "Downloading preview image...");
                var viewObject = (SwitchTask.BiObject as TableauObject);
               
               
                var tc = Testcase as FunctionalTestCaseModel;
                var testcaseBIConnObj = (tc.BiObject as TableauObject);
                string siteId = testcaseBIConnObj.SiteId;
            
                viewObject.Icon = TableauServiceContext.Instance.GetTabViewPreviewImage(tc.BIConnection, siteId, testcaseBIConnObj.WorkBookId, viewObject.ViewId);
                ViewPreviewImage = viewObject.Icon;
                BusyModel.SetBusyIndicator(false);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Lazily created. BenchmarkDataAction replaces it with the task's own busy model while
        /// running and installs a fresh one afterwards.
        /// </summary>
        IsBusyModel _busyModel;

        /// <summary>
        /// The busy model.
        /// </summary>
        /// 
        /// <value>
        /// The busy model.
        /// </value>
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

        /// <summary>
        /// Its Parameters bag is the main channel with the hosting wizard. TestPlan, TestCase,
        /// TaskId and IsRun are read from it, and TestPlan and TestCase are written back after
        /// saving.
        /// </summary>
        ProgressBarItem _currentStep;

        /// <summary>
        /// The current step.
        /// </summary>
        /// 
        /// <value>
        /// The current step.
        /// </value>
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
        /// Holds a progress item for the current job; its setter only raises change notification.
        /// </summary>
        ProgressBarItem _currentJobStep;

        /// <summary>
        /// The current job step.
        /// </summary>
        /// 
        /// <value>
        /// The current job step.
        /// </value>
		public ProgressBarItem CurrentJobStep
        {
            get { return _currentJobStep; }
            set
            {
                _currentJobStep = value;
                OnPropertyChanged(() => CurrentJobStep);
            }
        }

        byte[] _viewPreviewImage;

        /// <summary>
        /// The view preview image.
        /// </summary>
        /// 
        /// <value>
        /// The view preview image.
        /// </value>
        public byte[] ViewPreviewImage
        {
            get { return _viewPreviewImage; }
            set { _viewPreviewImage = value; OnPropertyChanged(() => ViewPreviewImage); }
        }

        /// <summary>
        /// Lazily created so ResultSetOptions can read DataRequestType before any task is bound.
        /// The SwitchTask setter normally replaces it.
        /// </summary>
        SwitchTaskProperties _taskProperties;
        /// <summary>
        /// The task properties.
        /// </summary>
        /// 
        /// <value>
        /// The task properties.
        /// </value>
        public SwitchTaskProperties TaskProperties
        {
            get
            {
                if (_taskProperties == null)
                {
                    _taskProperties = new SwitchTaskProperties();
                }
                return _taskProperties;
            }
            set
            {
                _taskProperties = value;
                OnPropertyChanged(() => TaskProperties);
            }
        }
        ObservableCollection<ValueSelectionPair<ResultDataType>> _resultSetOptions;
        public ObservableCollection<ValueSelectionPair<ResultDataType>> ResultSetOptions
        {
            // Built once, on first read. It holds every ResultDataType except None, and the entry
            // equal to TaskProperties.DataRequestType at that moment is preselected. Later changes
            // to DataRequestType do not re-mark the list.
            get
            {
                if (_resultSetOptions == null)
                {
                    _resultSetOptions = new ObservableCollection<ValueSelectionPair<ResultDataType>>();
                    // Enum.GetValues returns the values in ascending numeric order, which sets the
                    // display order.
                    List<ResultDataType> enumList = Enum.GetValues(typeof(ResultDataType)).Cast<ResultDataType>().ToList();

                    foreach (ResultDataType o in enumList)
                    {
                        if (o != ResultDataType.None)
                        {
                            if (TaskProperties.DataRequestType == o)
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>
                                {
                                    Content = o,
                                    IsSelected = true
                                });
                            else
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>
                                {
                                    Content = o
                                });
                        }
                    }


                }
                return _resultSetOptions;
            }
            set
            {
                _resultSetOptions = value;
                OnPropertyChanged(() => ResultSetOptions);
            }
        }
        #endregion

        #region Public Methods

        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Marked async but has no await, so it runs synchronously; the callers wrap it in Task.Run
        /// to keep it off the UI thread. A failure in insert or update is logged here, and the
        /// flags and parameters after it are not updated.
        /// </summary>
        async Task SaveTestCases()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving TestPlan");
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                // The first selected option becomes the request type. If none is selected,
                // FirstOrDefault gives the enum's default value.
                TaskProperties.DataRequestType =
                     ResultSetOptions.Where(r => r.IsSelected)
                        .Select(x => x.Content)
                        .FirstOrDefault();
                SwitchTask.Properties = TaskProperties;
                BusyModel.SetBusyIndicator(true, "Saving TestCases");
                // Id 0 marks a test case that is not yet stored. SaveTestCase writes the new id
                // back into the model, so the next save takes the update branch.
                if (Testcase.Id == 0)
                {
                    SaveTestCase(TestPlan, TestPlan.BIModel, Testcase as FunctionalTestCaseModel);
                }
                else
                {
                    UpdateTestCase(TestPlan, TestPlan.BIModel, Testcase as FunctionalTestCaseModel);
                }
                SwitchTask.IsNewTask = false;
                // Writes the saved plan and case back into the step so other wizard steps see the
                // saved objects.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestCase, Testcase);

                TestPlan.Has_UnsavedData = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Saving TestCases");
            }
        }

        private void SetProperties(SwitchTaskModel value)
        {
            // Looks up the previous task in the test case by Previous_Task_Id. Only Open, Get and
            // Switch tasks provide properties; for any other type, or when no task matches, the
            // current properties are kept.
            FunctionalTestCaseModel tc = Testcase as FunctionalTestCaseModel;
            IFunctionalTask task = tc.SelectedTasksCollection
                    .Where(t => t.Id == value.Previous_Task_Id)
                    .FirstOrDefault();
            if (task != null)
            {
                string prevProperties = null;
                if (task.Type == FunctionalTaskType.Open)
                {
                    OpenTaskModel otask = (OpenTaskModel)task;
                    prevProperties = JsonConvert.SerializeObject(otask.Properties);
                }
                else if (task.Type == FunctionalTaskType.Get)
                {
                    GetTaskModel gtask = (GetTaskModel)task;
                    prevProperties = JsonConvert.SerializeObject(gtask.Properties);
                }
                else if (task.Type == FunctionalTaskType.Switch)
                {
                    SwitchTaskModel stask = (SwitchTaskModel)task;
                    prevProperties = JsonConvert.SerializeObject(stask.Properties);
                }
                if (!string.IsNullOrEmpty(prevProperties))
                {
                    try
                    {
                        // The JSON round trip converts Open, Get or Switch properties into
                        // SwitchTaskProperties by member name. Members with no counterpart are
                        // dropped, and the result is a separate instance from the previous task's.
                        // A failed conversion is logged and replaced by empty properties.
                        SwitchTask.Properties = JsonConvert.DeserializeObject<SwitchTaskProperties>(prevProperties);
                    }
                    catch (Exception ex1)
                    {
                        Logger4Net.WriteException(ex1);
                        SwitchTask.Properties = new SwitchTaskProperties();
                    }
                }
            }
        }

        /// <summary>
        /// Executes the model loaded action.
        /// </summary>
		public void OnViewModelLoaded()
        {
            try
            {
                // The finally block clears the busy indicator on every path, including the early
                // return when the step has no parameters.
                BusyModel.SetBusyIndicator(true, "Loading test plan...");

                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }
                // The plan and case are read before the task is assigned, because the SwitchTask
                // setter depends on Testcase being set.
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                Testcase = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                // The task id is compared through ToString, so stored ids of any type match a task
                // whose Id has the same text.
                var taskId = CurrentStep.Parameters.GetParameterValue("TaskId");
                IFunctionalTask selectedTask = (Testcase as FunctionalTestCaseModel)
                        .SelectedTasksCollection
                        .Where(t => t.Id == taskId.ToString())
                        .FirstOrDefault();
                if (selectedTask != null)
                {
                    if (selectedTask != null)
                    {
                        // Assigning through the property runs the setter's loading of settings,
                        // previous data and properties.
                        SwitchTask = (SwitchTaskModel)selectedTask;
                    }
                }
                bool isrun = false;
                // Any value that does not parse as a boolean leaves isrun false, which means
                // design mode.
                bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isrun);
                IsRun = isrun;

                // Setting the tab index also runs OnTabIndexChanged. Run mode opens tab 1, which
                // builds the assertions view; design mode opens tab 0, which does nothing more.
                if (IsRun)
                {
                    TabSelectedIndex = 1;
                }
                else
                {
                    TabSelectedIndex = 0;
                }


                ViewsCollection = new BIModelCollection((Testcase as FunctionalTestCaseModel).ViewsList);
                // The task's own preview is preferred; without one, the test case's BI object icon
                // is shown.
                if (SwitchTask.BiObject.Icon != null)
                {
                    ViewPreviewImage = SwitchTask.BiObject.Icon;
                }
                else
                {
                    ViewPreviewImage = (Testcase as FunctionalTestCaseModel).BiObject.Icon;
                }
                ViewsCollection = new BIModelCollection((Testcase as FunctionalTestCaseModel).ViewsList);
                // Without stored views, a single entry named after the task's BI object is
                // provided, so SelectedView can still resolve to the current view.
                if (ViewsCollection == null || ViewsCollection.Count == 0)
                {
                    ViewsCollection = new BIModelCollection()
                    {
                        new BIModel() { Name = SwitchTask.BiObject.Name }
                    };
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

        /// <summary>
        /// Refreshes the views collection.
        /// </summary>
        private async void RefreshViewsAction()
        {
            // The user model whose namespace matches the connection is found, and the session is
            // checked. When the check fails, the action returns and the finally block clears the
            // busy indicator. Otherwise a Views metadata job fetches the current view list from
            // the server.
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");
                var tc = (FunctionalTestCaseModel)testcase;
                var _tabObj = (TableauObject)tc.BiObject;
                var userCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(tc.BIConnection.Mapping);
                var _model = userCollection.Where(r => r.Bi_namespace == tc.BIConnection.Bi_namespace).FirstOrDefault();

                bool check = await Selvivik.Data.BIOperationsManager.Instance.CheckConnectionSession(_model.BI_Type.softwareType, new List<Entities.BIModel>() { _model });
                if (!check)
                {
                    return;
                }

                MetaDataJob awj = new MetaDataJob(Guid.NewGuid());
                awj.Type = DataOption.Views;

                MetaDataJob wj = awj as MetaDataJob;

                var data = await wj.GetData(tc);
                if (data != null)
                {
                    ViewsCollection = new BIModelCollection((IEnumerable<BIModel>)data);
                    // Assigned to the field rather than the property, so the confirmation and
                    // benchmark in the SelectedView setter are skipped. If the task's view is not
                    // in the new list, the selection becomes null.
                    _selectedView = ViewsCollection.Where(v => v.Name == SwitchTask.BiObject.Name).FirstOrDefault();
                    OnPropertyChanged(() => SelectedView);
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

        private void LoadPreviousTaskData()
        {
            try
            {
                // Data is copied from each selected job of the previous task onto the first job of
                // the same Type in this task. Jobs with no match are ignored. If GetSelectedJobs
                // does not return a List<JobBase>, the dynamic conversion throws and the error is
                // logged.
                FunctionalTestCaseModel tc = Testcase as FunctionalTestCaseModel;
                IFunctionalTask task = tc.SelectedTasksCollection
                        .Where(t => t.Id == SwitchTask.Previous_Task_Id)
                        .FirstOrDefault();
                if (task != null)
                {
                    List<JobBase> prevMetaJobs = (dynamic)task.GetSelectedJobs();
                    foreach (JobBase mJob in prevMetaJobs)
                    {
                        JobBase swJob = SwitchTask.SubTaskCollection
                            .Where(g => g.Type == mJob.Type)
                            .FirstOrDefault();
                        if (swJob != null)
                        {
                            swJob.Data = mJob.Data;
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
        /// Executes the refresh model loaded action.
        /// </summary>
        public void RefreshModelLoaded()
        {

        }
        #endregion

        /// <summary>
        /// Holds the assertions view that OnTabIndexChanged rebuilds whenever a tab at index 1 or
        /// higher is selected.
        /// </summary>
        UserControl _taskAssertionsControl;
        /// <summary>
        /// The task assertions control.
        /// </summary>
        /// 
        /// <value>
        /// The task assertions control.
        /// </value>
        public UserControl TaskAssertionsControl
        {
            get { return _taskAssertionsControl; }
            set
            {
                _taskAssertionsControl = value;
                OnPropertyChanged(() => TaskAssertionsControl);
            }
        }

        int _tabSelectedIndex;

        /// <summary>
        /// Zero-based index of the tab selected.
        /// </summary>
        /// 
        /// <value>
        /// The tab selected index.
        /// </value>
        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set
            {
                // Every assignment, including one with the same value, raises notification and
                // reruns OnTabIndexChanged.
                _tabSelectedIndex = value; OnPropertyChanged(() => TabSelectedIndex);
                OnTabIndexChanged(value);
            }
        }

        async void OnTabIndexChanged(int index)
        {
            // There is no await, so this runs synchronously. Testcase is re-read from the step
            // each time, which also refreshes testCaseUniqueKey. Index 0 stops after that.
            try
            {
                Testcase = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                if (index >= 1)
                {
                   

                    FunctionalTestCaseModel tc = Testcase as FunctionalTestCaseModel;
                    IFunctionalTask selectedTask = (Testcase as FunctionalTestCaseModel)
                            .SelectedTasksCollection
                            .Where(t => t.Id == SwitchTask.Id)
                            .FirstOrDefault();
                    // The task is added to the test case only when no task with the same Id is
                    // present, so repeated tab switches do not add duplicates.
                    if ((Testcase as FunctionalTestCaseModel)
                            .SelectedTasksCollection
                            .Where(t => t.Id == SwitchTask.Id).Count() == 0)
                    {
                        (Testcase as FunctionalTestCaseModel)
                        .SelectedTasksCollection.Add(SwitchTask);
                    }
                               
                    // A fresh single-step progress item with Back and Next hidden carries the
                    // plan, case, task id and run flag into the nested assertions view.
                    ProgressBarItem pbar = new ProgressBarItem
                    {
                        Id = 1,
                        Text = CurrentStep.Text,
                        Back = Visibility.Collapsed,
                        Next = Visibility.Collapsed
                    };
                    pbar.Parameters.Add(ConstantNames.TestPlan,
                   CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan));
                    pbar.Parameters.Add(ConstantNames.TestCase,
                        Testcase);
                    pbar.Parameters.Add("TaskId", SwitchTask.Id);
                    pbar.Parameters.Add("IsRun", IsRun);
                    // Run mode opens the assertions in RunTime design mode; otherwise they open in
                    // ViewData mode.
                    if (IsRun)
                    {
                        pbar.Parameters.SetParameterValue("DesignMode", DesignViewMode.RunTime);
                    }
                    else
                    {
                        pbar.Parameters.SetParameterValue("DesignMode", DesignViewMode.ViewData);
                    }

                    // Lets the assertions view ask for a pooled browser without holding a
                    // reference to this view model.
                    Action GetbrowserInstance = new Action(GetbrowserInstanceDelegate);
                    pbar.Parameters.Add("GetBrowserInstance", GetbrowserInstance);
                    // The view receives a snapshot list of the sub-tasks, so tasks added later are
                    // not shown until the tab is selected again.
                    TaskAssertionsControl = new TaskAssertionView(SwitchTask.SubTaskCollection.ToList(), pbar);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
               

            }
        }
        DelegateCommand<object> _getImageCommand;
        BrowserProperties browserProp;
        public DelegateCommand<object> GetImageCommand
        {
            get
            {
                if (_getImageCommand == null)
                {
                    _getImageCommand = new DelegateCommand<object>(GetImageAction);
                }
                return _getImageCommand;
            }
        }

        private async void GetImageAction(object obj)
        {
            // The indicator is set on the calling thread. All browser work runs on a pool thread,
            // and the finally block clears the indicator there.
            BusyModel.SetBusyIndicator(true, "Loading ...");
            await Task.Run(() =>
            {
                try
                {

                    // IE is only the initial value; the configured SeleniumBrowserType replaces
                    // it. A name that is not a Browser member makes Enum.Parse throw, and the
                    // error is logged.
                    Selvivik.Common.Browser browser = Browser.IE;
                   
                    var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                    browser = (Selvivik.Common.Browser)Enum.Parse(typeof(Selvivik.Common.Browser), browserType);
                    int browserTimeout = 0;
                    // A missing or non-numeric SeleniumBrowserTimeOut leaves the timeout at 0.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                    TableauDataService tabService = new TableauDataService();
                    DataTable sel = tabService.SeleniumCommandsSchemaStructure;

                    //pick image
                    sel.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                    // JavaScriptStringEncode escapes quotes and backslashes in the view name, so
                    // it stays inside the single-quoted script literal.
                    sel.Rows.Add("runScript", "return window.SwitchTab('" + HttpUtility.JavaScriptStringEncode(SelectedView.Name) + "');", string.Empty);
                    sel.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                    //Take img 
                    sel.Rows.Add(new object[] { "runScript", "window.HideMargins();", string.Empty });
                    // The image step uses the view name as its value. The result dictionary is
                    // later searched under the URL-decoded form of that name.
                    sel.Rows.Add(new object[] { "getimage", string.Empty, SelectedView.Name });
                    sel.Rows.Add(new object[] { "runScript", "window.ShowMargins();", string.Empty });
                    var tc =testcase  as FunctionalTestCaseModel;
                    // The browser session is tied to the cached test case key, the configured
                    // browser and timeout, and the connection mapping.
                    browserProp = new BrowserProperties(testCaseUniqueKey, browser, browserTimeout, tc.BIConnection.Mapping);
                    object vizData = tabService.ExecuteSeleniumSteps(tc.BIConnection, browserProp, sel);

                    // The result is inspected on the UI thread through the application dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                   {
                       Dictionary<string, dynamic> d = vizData as Dictionary<string, dynamic>;
                       if (SelectedView != null && d.ContainsKey(HttpUtility.UrlDecode(SelectedView.Name)))
                       {
                           if (d[HttpUtility.UrlDecode(SelectedView.Name)] != null)
                           {
                           }
                       }
                   });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    BusyModel.SetBusyIndicator(false);
                }
            });
        }

        Selvivik.Common.Command.DelegateCommand _refreshViewsCommand;
        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RefreshViewsCommand
        {
            get
            {
                if (_refreshViewsCommand == null)
                {
                    _refreshViewsCommand = new Selvivik.Common.Command.DelegateCommand(RefreshViewsAction);
                }
                return _refreshViewsCommand;
            }
        }


        Selvivik.Common.Command.DelegateCommand _benchmarkDataCommand;
        /// <summary>
        /// Created on first read and then reused. SelectedView's setter also calls the action
        /// directly after a confirmed view change.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand BenchmarkDataCommand
        {
            get
            {
                if (_benchmarkDataCommand == null)
                {

                    _benchmarkDataCommand = new Selvivik.Common.Command.DelegateCommand(BenchmarkDataAction);
                }
                return _benchmarkDataCommand;
            }
        }

        private async void BenchmarkDataAction()
        {
            try
            {
                // Benchmarking requires at least one selected sub-task. Without one, an alert
                // owned by the main window is shown and nothing runs.
                BusyModel.SetBusyIndicator(true, "Loading ...");
                if (SwitchTask.SubTaskCollection.Where(j => j.IsSelected).Count() <= 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Select atleast one View option to Benchmark".ToString()},
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }
                // The chosen result type is copied into the properties before execution, the same
                // way SaveTestCases does.
                TaskProperties.DataRequestType =
                    ResultSetOptions.Where(s => s.IsSelected)
                        .Select(t => t.Content)
                        .FirstOrDefault();

                //
                // Start preparing a task to run
                // 
                SwitchTask.Properties = TaskProperties;
                FunctionalTestCaseModel functionalTC = Testcase as FunctionalTestCaseModel;
                var userCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                // The user model whose namespace matches the test case connection is used for the
                // session check. A failed check returns before any execution or save.
                var _model = userCollection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                bool check = await Selvivik.Data.BIOperationsManager.Instance.CheckConnectionSession(_model.BI_Type.softwareType, new List<Entities.BIModel>() { _model });
                if (!check)
                {
                    return;
                }

                // The task's busy model is shown during execution so its progress messages appear
                // here. The finally block replaces it with a new idle model.
                this.BusyModel = SwitchTask.BusyModel;
                // On a client set to the Headless browser, this may attach a pooled browser
                // control before execution; otherwise it does nothing.
                GetBrowserInstanceFromPool(functionalTC, _model);
                SwitchTask.RunLog = string.Empty;

                // Execution and then the save run one after the other on pool threads, so a
                // benchmark is saved only after Execute finishes without throwing.
                await Task.Run(async () => await SwitchTask.Execute());

                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel = new IsBusyModel();
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        private void GetBrowserInstanceFromPool(FunctionalTestCaseModel functionalTC, BIModel _model)
        {
            // Runs only on a client, not a server, when the connection's browser is Headless.
            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.Headless)
            {
                List<System.Net.Cookie> cookiesList = _model.GetCookiesList();
                TableauDataService dataSvc = new TableauDataService();
                TableauJSApiManager jsObj = new TableauJSApiManager();
                _model.tableau_content_url = SwitchTask.BiObject.Path;
                string u_url = dataSvc.ConstructDashboardUrl(_model);
                jsObj.AddApiParameters(new ApiParameters(u_url, "", 1000, false, ResponseData.Headers), null);
                // The data table name is read from the first row, second column of the table built
                // from the dashboard URL; an empty table makes this throw.
                string dataTableName = jsObj.dataTable.Rows[0][1].ToString();
                string projects_url = String.Empty;
                // The part of the sign-in URL before "signin" is kept, with a trailing slash
                // ensured. For example, "X/signin" becomes "X/".
                projects_url = _model.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!projects_url.EndsWith("/"))
                {
                    projects_url += "/";
                }
                string site_name = null;
                // A blank namespace, or a display name of "DEFAULT" in any case, gives
                // "X/projects"; any other display name such as "Sales" gives
                // "X/site/Sales/projects".
                if (String.IsNullOrEmpty(_model.Bi_namespace.Trim()))
                {
                    projects_url += "projects";
                }
                else
                {
                    site_name = _model.Bi_namespace_display;
                    if (site_name.ToUpper().Trim() == "DEFAULT")
                    {
                        site_name = string.Empty;
                    }
                    if (!String.IsNullOrEmpty(site_name))
                        projects_url += "site/" + _model.Bi_namespace_display.Trim() + "/projects";
                    else
                        projects_url += "projects";
                }
                System.Threading.AutoResetEvent _readyEvent = new System.Threading.AutoResetEvent(false);
                BrowserProcess bprocess = new BrowserProcess(dataTableName, projects_url, cookiesList, functionalTC.UniqueKey,
                    false, _readyEvent);
                UserControl pb = bprocess.GetPoolingResource();
                // Only the first control attached switches to tab 4. That assignment also reruns
                // OnTabIndexChanged, which rebuilds the assertions view.
                bool usercontrollreset = CefsharpBrowserControl == null;
                CefsharpBrowserControl = pb;
                if (usercontrollreset)
                    TabSelectedIndex = 4;
                
                // The process wrapper is disposed once its pooled control has been handed to the
                // view.
                if (bprocess != null)
                    bprocess.Dispose();
            }
        }

        void GetbrowserInstanceDelegate()
        {
            // Passes the connection model itself as the BI model; unlike benchmarking, it does not
            // look one up in the user collection. Errors are logged so the calling assertions view
            // is not interrupted.
            try
            {
                FunctionalTestCaseModel tc = (FunctionalTestCaseModel)Testcase;
                GetBrowserInstanceFromPool(tc, tc.BIConnection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        DelegateCommand<string> _saveCommand;
        public DelegateCommand<string> SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<string>(SaveAction);
                }
                return _saveCommand;
            }
        }

        private async void SaveAction(string obj)
        {
            try
            {
                // Settings are serialized with TypeNameHandling.Auto, the same way the SwitchTask
                // setter reads them back. The plan is then stored in the step and announced, and
                // the test case is saved on a pool thread; SaveTestCases raises the save event a
                // second time.
                BusyModel.SetBusyIndicator(true, "Saving Testplan settings");

                TestPlan.Settings =
                    JsonConvert.SerializeObject(Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Saved Testplan settings");
            }
        }

        /// <summary>
        /// Saves a testcase.
        /// </summary>
		public void SaveTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                // Culture settings are applied and the plan repository is registered before
                // lookup, because Databases is keyed by the repository's display name.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand saveCommand = DB.CreateProcedure(db, "INSERT_FUNCTIONAL_TESTCASE"))
                {

                    saveCommand.SetParameter("V_TP_ID", testPlan.Id);
                    saveCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    saveCommand.SetParameter("V_CONN_ID", bIModel.Id);
                    saveCommand.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                    // The whole test case is stored as JSON. TypeNameHandling.Auto keeps concrete
                    // task types, and non-public default constructors are allowed when it is read
                    // back.
                    saveCommand.SetParameter("V_TCJSON", JsonConvert.
                       SerializeObject(tcModel, new JsonSerializerSettings
                       {
                           ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                           TypeNameHandling = TypeNameHandling.Auto
                       }));
                    saveCommand.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);

                    saveCommand.SetParameter("V_DESCRIPTION", tcModel.Description);


                    saveCommand.ExecuteNonQuery();
                    // The insert procedure returns the new id in V_TC_ID; it is parsed as an int
                    // and stored on the model.
                    tcModel.Id = int.Parse(saveCommand.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(saveCommand);
                }
                // Job data is written only after the test case row exists. Any failure is logged
                // and rethrown so SaveTestCases skips its follow-up updates.
                SaveJobData(tcModel);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        private void SaveJobData(Model.Functional.FunctionalTestCaseModel tcModel)
        {
            // Writes one data-store item per job, keyed by task id and job id. Open tasks store
            // their selected sub-tasks and all set jobs. Get tasks store the same plus worksheet
            // jobs. Switch tasks store only their selected sub-tasks, and other task types store
            // nothing.
            foreach (IFunctionalTask iftask in tcModel.SelectedTasksCollection)
            {
                switch (iftask.Type)
                {
                    case ArchitectedInterfaces.FunctionalTaskType.Open:
                        {
                            OpenTaskModel openTask = (OpenTaskModel)iftask;
                            foreach (JobBase j in openTask.SubTaskCollection
                               .Where(j => j.IsSelected))
                            {
                                DBManager.SaveDataStoreItem(openTask.Id, j.Id, j.Data, j.Type);
                            }
                            foreach (JobBase j in openTask.SetJobsCollection)
                            {
                                DBManager.SaveDataStoreItem(openTask.Id, j.Id, j.Data, j.Type);
                            }
                        }
                        break;
                    case ArchitectedInterfaces.FunctionalTaskType.Get:
                        {
                            GetTaskModel getTask = (GetTaskModel)iftask;
                            foreach (JobBase j in getTask.SubTaskCollection
                               .Where(j => j.IsSelected))
                            {
                                DBManager.SaveDataStoreItem(getTask.Id, j.Id, j.Data, j.Type);
                            }
                            foreach (JobBase j in getTask.SetJobsCollection)
                            {
                                DBManager.SaveDataStoreItem(getTask.Id, j.Id, j.Data, j.Type);
                            }
                            foreach (JobBase j in getTask.WorksheetTaskcollection)
                            {
                                // Worksheet jobs must be DataJob instances. Their Source_Model_Xml
                                // is stored as UTF-8 bytes in place of their Data.
                                byte[] newsource = System.Text.Encoding.UTF8.GetBytes((j as DataJob).Source_Model_Xml);
                                DBManager.SaveDataStoreItem(getTask.Id, j.Id, newsource, j.Type);
                            }
                        }
                        break;
                    case ArchitectedInterfaces.FunctionalTaskType.Switch:
                        {
                            SwitchTaskModel switchTask = (SwitchTaskModel)iftask;
                            foreach (JobBase j in switchTask.SubTaskCollection
                               .Where(j => j.IsSelected))
                            {
                                DBManager.SaveDataStoreItem(switchTask.Id, j.Id, j.Data, j.Type);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the testcase described by testPlan.
        /// </summary>
		public void UpdateTestCase(TestPlan testPlan, BIModel bIModel, Model.Functional.FunctionalTestCaseModel tcModel)
        {
            try
            {
                // Mirrors SaveTestCase, but calls the update procedure with the existing V_TC_ID,
                // passes the user as V_USER_NAME and reads no output.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand saveCommand = DB.CreateProcedure(db, "UPDATE_FUNCTIONAL_TESTCASE"))
                {
                    saveCommand.SetParameter("V_TC_ID", tcModel.Id);
                    saveCommand.SetParameter("V_TP_ID", testPlan.Id);
                    saveCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    saveCommand.SetParameter("V_CONN_ID", bIModel.Id);
                    saveCommand.SetParameter("V_USER_NAME", bIModel.ActualUserName);
                    saveCommand.SetParameter("V_TCJSON", JsonConvert.
                       SerializeObject(tcModel, new JsonSerializerSettings
                       {
                           ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                           TypeNameHandling = TypeNameHandling.Auto
                       }));
                    saveCommand.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    saveCommand.SetParameter("V_DESCRIPTION", tcModel.Description);


                    saveCommand.ExecuteNonQuery();
                    DB.Close(saveCommand);
                }
                // Job data items are rewritten after every update. Failures are logged and
                // rethrown to the caller.
                SaveJobData(tcModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }
    }
}
