/*
 * Drives the editor for one Get task of a functional test case. OnViewModelLoaded reads the test
 * plan, test case, run flag and task id from CurrentStep's parameters, selects the matching
 * GetTaskModel and fills the views list. Setting TabSelectedIndex runs OnTabIndexChanged, which
 * copies job data between the task's sub-task, set-job and worksheet collections and builds or
 * updates the TaskAssertionView of tabs 1 to 3; tab 4 holds a pooled embedded browser.
 * BenchmarkDataCommand executes the task in GET_EXPECTED mode, then SaveTestCases stores the test
 * case and every task's job data through stored procedures. CurrentStep and Testcase must be set
 * before GetTask, whose setter reads both.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Logging = Selvivik.Common.Logging;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Controls.Browser;
using Selvivik.Controls.Browser.Misc;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel {
    /// <summary>
    /// Implements IViewModel with mostly lazily created backing fields. Every settable property
    /// raises a change notification except Testcase, which only caches the test case's UniqueKey.
    /// </summary>
    public class GetTaskViewModel : ViewModelBase, IViewModel {

        Telerik.Windows.Controls.DelegateCommand _HelpClickCommand;
        /// <summary>
        /// Created on first read and cached, so bindings keep one command instance; it runs
        /// HelpClickAction with the command parameter.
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
        /// Acts only on a string parameter. The string is split on backslashes and '#', so "A\B#C"
        /// gives A, B and C. A and C become the two keys passed to GetHelpLink and the middle part
        /// is ignored. With fewer than three parts nothing happens. Any exception from the lookup
        /// or from Process.Start is logged and swallowed.
        /// </summary>
        void HelpClickAction(object obj)
        {
            if (obj is string)
            {
                try
                {
                    string parameter = obj.ToString();
                    string[] splits = parameter.Split(new char[2] { '\\', '#' });
                    if (splits.Count() > 2)
                    {
                        string link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(splits[0], splits[2] /*helpTag*/).ToString();
                        // A blank link is not opened; any other text is handed to Process.Start,
                        // which lets the shell open it.
                        if (!string.IsNullOrEmpty(link.Trim()))
                        {
                            Process.Start(link);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.Logging.Logger4Net.WriteException(ex);
                }
            }
        }        

        String testCaseUniqueKey;

        GetTaskModel _getTask;

        FunctionalTestPlanSettings _settings;

        JobBase _selectedJob;

        /// <summary>
        /// Tab contents: _setControl for tab 1, _taskAssertionsControl for tab 2,
        /// _TaskDataAssertionsControl for tab 3 and the worksheet dialog, and
        /// _cefsharpBrowserControl for tab 4. The assertion views are built once and later only fed
        /// new job lists unless reset to null. The browser control is replaced on every
        /// GetBrowserInstanceFromPool call.
        /// </summary>
        UserControl _setControl, _TaskDataAssertionsControl, _taskAssertionsControl, _cefsharpBrowserControl;

        GetTaskProperties _taskProperties;
        ObservableCollection<ValueSelectionPair<ResultDataType>> _resultSetOptions;
        /// <summary>
        /// Job types that also need a companion entry in GetTask.SetJobsCollection.
        /// OnTabIndexChanged and HandleSetOptions test membership with Contains, which compares the
        /// boxed enum values.
        /// </summary>
        Enum[] settableOptions = new Enum[3] { DataOption.TABLEAU_FILTERS, DataOption.TABLEAU_MARKS_SELECTION, DataOption.SETTABLE };
        /// <summary>
        /// Starts as an empty plan. OnViewModelLoaded replaces it with the plan found in the
        /// current step, which is null when that parameter is not a TestPlan.
        /// </summary>
        TestPlan _testPlan = new TestPlan();

        bool _isRun;

        ITestCaseModel testcase;

        ProgressBarItem _currentStep;

        IsBusyModel _busyModel;

        string _viewName;

        byte[] _viewPreviewImage;

        string _reportPath;

        BIModelCollection _viewsCollection;

        BIModel _selectedView;

        /// <summary>
        /// Index of the selected tab; assigning it through TabSelectedIndex also rebuilds the
        /// matching tab content.
        /// </summary>
        int _tabSelectedIndex;

        #region Constructors
        public GetTaskViewModel() {}

        #endregion

        #region Properties

        public GetTaskModel GetTask
        {
            get {
                // A read before any assignment creates an empty task with a fresh Guid, so the
                // getter never returns null.
                if(_getTask == null) {
                    _getTask = new GetTaskModel(Guid.NewGuid());
                }
                return _getTask;
            }
            // Assigning a task runs its side effects in this order. First the first sub-task
            // becomes SelectedJob and the task is linked to Testcase. Then the test plan is read
            // from CurrentStep. Only when that plan has non-empty Settings are the settings
            // deserialized, previous-task data loaded for new tasks, an automatic benchmark
            // started, and properties copied from the previous task. CurrentStep and Testcase must
            // already be set.
            set {
                _getTask = value;
                if (_getTask != null && _getTask.SubTaskCollection.Count > 0)
                {
                    SelectedJob = _getTask.SubTaskCollection.First();
                }
                if (value != null)
                {
                    _getTask.Testcase = Testcase;
                    // The plan comes from the step's parameters, not from TestPlan, so CurrentStep
                    // must be non-null whenever a task is assigned.
                    TestPlan tp = CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan) as TestPlan;
                    if (tp != null && !string.IsNullOrEmpty(tp.Settings))
                    {
                        try
                        {
                            // TypeNameHandling.Auto with the run-history binder resolves the type
                            // names embedded in the JSON; a failure is swallowed and leaves
                            // Settings as it was.
                            Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(_testPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                        }
                        catch
                        {
                        }

                        // For a new task, data from the previous task is copied first, so an
                        // automatic benchmark, started through the same command as the Benchmark
                        // button, already works on that data.
                        if (value.IsNewTask)
                        {
                            LoadPreviousTaskData();

                            // AutoBenchmark comes from the settings just deserialized, or from
                            // default settings when none were loaded.
                            if(Settings.AutoBenchmark)
                            {
                                BenchmarkDataCommand.Execute(null);
                            }
                        }

                        // Runs for new and existing tasks alike and replaces the task's Properties
                        // with those of the previous task.
                        if(!string.IsNullOrEmpty(value.Previous_Task_Id) )
                        {
                            SetProperties(value);
                        }
                    }
                }
                // TaskProperties is refreshed last so the binding shows whatever SetProperties may
                // have put on the task.
                TaskProperties = value.Properties;
                OnPropertyChanged(() => GetTask);
            }
        }

        /// <summary>
        /// Points the task's BiObject and CurrentView at the BI object of the task whose Id equals
        /// GetTask.Previous_Task_Id. When no such task is in SelectedTasksCollection, it uses the
        /// test case's own BI object instead.
        /// </summary>
        private void ResetViewName(GetTaskModel value)
        {
            FunctionalTestCaseModel taskModel = Testcase as FunctionalTestCaseModel;
            IFunctionalTask existingTask = taskModel.SelectedTasksCollection.Where(t => t.Id == GetTask.Previous_Task_Id).FirstOrDefault();
            if (existingTask != null)
            {
                value.BiObject = existingTask.BiObject;
                value.Properties.CurrentView = value.BiObject.Name;
            }
            else
            {
                value.BiObject = Testcase.BiObject;
                value.Properties.CurrentView = Testcase.BiObject.Name;
            }
        }


        /// <summary>
        /// Looks up the task named by Previous_Task_Id. If it is an Open, Get or Switch task, its
        /// Properties are round-tripped through JSON into a GetTaskProperties, so members with
        /// matching names carry over even though the source types differ. Any other task type, or
        /// no matching task, leaves everything unchanged.
        /// </summary>
        private void SetProperties(GetTaskModel value)
        {
            FunctionalTestCaseModel taskModel =  Testcase as FunctionalTestCaseModel;
            IFunctionalTask existingTask = taskModel.SelectedTasksCollection.Where(t => t.Id == value.Previous_Task_Id).FirstOrDefault();
            if (existingTask != null)
            {
                String properties = null;
                if (existingTask.Type ==FunctionalTaskType.Open)
                {
                    OpenTaskModel openTaskModel = (OpenTaskModel)existingTask;
                    properties = JsonConvert.SerializeObject(openTaskModel.Properties);
                }
                else if (existingTask.Type ==FunctionalTaskType.Get)
                {
                    GetTaskModel openTaskModel = (GetTaskModel)existingTask;
                    properties = JsonConvert.SerializeObject(openTaskModel.Properties);
                }
                else if (existingTask.Type == FunctionalTaskType.Switch)
                {
                    SwitchTaskModel openTaskModel = (SwitchTaskModel)existingTask;
                    properties = JsonConvert.SerializeObject(openTaskModel.Properties);
                }
                if (!string.IsNullOrEmpty(properties))
                {
                    // Newtonsoft ignores JSON members that GetTaskProperties lacks; if
                    // deserialization still throws, the error is logged and an empty property set
                    // is used.
                    try
                    {
                        TaskProperties= JsonConvert.DeserializeObject<GetTaskProperties>(properties);
                    }
                    catch (Exception e)
                    {
                        Logging.Logger4Net.WriteException(e);
                        TaskProperties = new GetTaskProperties(); 
                    }
                    finally
                    {
                        // In both outcomes the finally block hands the result, copied or fresh, to
                        // the task.
                        value.Properties = TaskProperties;
                    }
                }
            }
        }
        public FunctionalTestPlanSettings Settings
        {
            // Never null from the getter: a default FunctionalTestPlanSettings is created on first
            // read, which is what the AutoBenchmark check sees when nothing was loaded.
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

        public JobBase SelectedJob
        {
            get
            {
                return _selectedJob;
            }
            set
            {
                _selectedJob = value;
                OnPropertyChanged(() => SelectedJob);
            }
        }


        /// <summary>
        /// Content Area Control
        /// </summary>
        public UserControl SetTaskControl
        {
            get
            {
                return _setControl;
            }
            set
            {
                _setControl = value;
                OnPropertyChanged(() => SetTaskControl);
            }
        }


        /// <summary>
        /// Content Area Control
        /// </summary>
        public UserControl TaskDataAssertionsControl
        {
            get
            {
                return _TaskDataAssertionsControl;
            }
            set
            {
                _TaskDataAssertionsControl = value;
                OnPropertyChanged(() => TaskDataAssertionsControl);
            }
        }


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

        /// <summary>
        /// Content Area Control
        /// </summary>
        public UserControl CefsharpBrowserControl
        {
            get
            {
                return _cefsharpBrowserControl;
            }
            set
            {
                _cefsharpBrowserControl = value;
                OnPropertyChanged(() => CefsharpBrowserControl);
            }
        }


        public GetTaskProperties TaskProperties
        {
            get
            {
                if (_taskProperties == null)
                {
                    _taskProperties = new GetTaskProperties();
                }
                return _taskProperties;
            }
            set
            {
                _taskProperties = value;
                OnPropertyChanged(() => TaskProperties);
            }
        }

        public ObservableCollection<ValueSelectionPair<ResultDataType>> ResultSetOptions
        {
            // Built once on first read from every ResultDataType value except RECORD_COUNT. The
            // entry equal to TaskProperties.DataRequestType at that moment is marked selected.
            // Later changes to TaskProperties do not rebuild the list; SaveTestCases and
            // BenchmarkDataAction read the choice back as the first selected entry.
            get
            {
                if (_resultSetOptions == null)
                {
                    _resultSetOptions = new ObservableCollection<ValueSelectionPair<ResultDataType>>();
                    foreach (ResultDataType opt in Enum.GetValues(typeof(ResultDataType)).Cast<ResultDataType>().ToList())
                    {
                        if (opt != ResultDataType.RECORD_COUNT)
                        {//don't allow user selection of count
                            if (TaskProperties.DataRequestType == opt)
                            {
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>
                                {
                                    Content = opt,
                                    IsSelected = true
                                });
                            }
                            else
                            {
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>
                                {
                                    Content = opt
                                });
                            }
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

        public bool IsRun
        {
            get
            {
                return _isRun;
            }
            // Setting the flag also recomputes GetTask.ShowButton: visible while the task has no
            // worksheet tasks, collapsed otherwise. Reading GetTask here creates a task if none is
            // set yet.
            set
            {
                _isRun = value;

                if(GetTask.WorksheetTaskcollection.Count <= 0)
                {
                    GetTask.ShowButton = Visibility.Visible;
                }
                else
                {
                    GetTask.ShowButton = Visibility.Collapsed;
                }
                
                OnPropertyChanged(()=>IsRun);
            }
        }

        public ITestCaseModel Testcase
        {
            get
            {
                return testcase;
            }
            // Raises no change notification. A non-null value must be a FunctionalTestCaseModel,
            // because its UniqueKey is read after an as-cast.
            set
            {
                testcase = value;
                if(value != null)
                {
                    testCaseUniqueKey = (value as FunctionalTestCaseModel).UniqueKey;
                }
                
            }
        }
        
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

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

        public string ViewName
        {
            get
            {
                // Null is turned into an empty string on read, so bindings never receive null.
                if (String.IsNullOrEmpty(_viewName))
                {
                    _viewName = String.Empty;
                }
                return _viewName;
            }
            set
            {
                _viewName = value;
                OnPropertyChanged(() => ViewName);
            }
        }

        public byte[] ViewPreviewImage
        {
            get
            {
                return _viewPreviewImage;
            }
            set
            {
                _viewPreviewImage = value;
                OnPropertyChanged(() => ViewPreviewImage);
            }
        }

        public string ReportPath
        {
            get
            {
                // Same null-to-empty rule as ViewName.
                if(String.IsNullOrEmpty(_reportPath))
                {
                    _reportPath = String.Empty;
                }
                return _reportPath;
            }
            set
            {
                _reportPath = value;
                OnPropertyChanged(()=>ReportPath);
            }
        }

        public BIModelCollection ViewsCollection
        {
            get
            {
                if(_viewsCollection == null)
                {
                    _viewsCollection = new BIModelCollection();
                }
                return _viewsCollection;
            }
            // Also raises SelectedView so bindings re-read it. The SelectedView getter only
            // derives a default while its backing field is null, so an earlier choice survives a
            // new collection.
            set
            {
                _viewsCollection = value;
                OnPropertyChanged(() => ViewsCollection);
                OnPropertyChanged(() => SelectedView);
            }
        }

        public BIModel SelectedView
        {
            get
            {
                // The default is the view whose Name equals GetTask.BiObject.Name, else the first
                // view; it stays null for an empty collection.
                if (_selectedView == null && ViewsCollection != null)
                {
                    var item = ViewsCollection.Where(v => v.Name == GetTask.BiObject.Name).FirstOrDefault();
                    if (item != null)
                    {
                        _selectedView = item;
                    }
                    else
                    {
                        _selectedView = ViewsCollection.FirstOrDefault();
                    }
                }
                return _selectedView;
            }
            // Choosing a view with a different name warns the user and clears CurrentWorksheet on
            // every filter and mark set job, so those jobs no longer name a worksheet of the old
            // view. Any non-null choice then rebuilds GetTask.BiObject from the view and copies
            // its name into the task and its properties. Null only raises the notification.
            set
            {
                if (value != null)
                {                    
                    if (value.Name != _selectedView.Name)
                    {
                        RadWindow.Alert( new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Refresh Worksheets List in Set Filters and Set Marks List before proceeding."+ Environment.NewLine +
                                    "If Worksheets are not refreshed Set opertion will fail.".ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        } );                       
                                               
                        // The cast requires GetSettableJobs to return a List<JobBase>.
                        List<JobBase> settablejob = (List<JobBase>)GetTask.GetSettableJobs();

                        if (settablejob != null )
                        {
                            // Only filter and mark jobs are reset here; other settable types keep
                            // their state.
                            if (settablejob.Where(j => j.Type == DataOption.TABLEAU_FILTERS || j.Type == DataOption.TABLEAU_MARKS_SELECTION).Count() > 0)
                            {
                                foreach (JobBase sj in settablejob)
                                {
                                    if (sj.Type == DataOption.TABLEAU_FILTERS)
                                    {
                                        FiltersJob fj = sj as FiltersJob;
                                        fj.CurrentWorksheet = string.Empty;
                                    }
                                    else if (sj.Type == DataOption.TABLEAU_MARKS_SELECTION)
                                    {
                                        MarksJob mj = sj as MarksJob;
                                        mj.CurrentWorksheet = string.Empty;
                                    }

                                }
                            } 
                        }
                    }
                    _selectedView = value;
                    GetTask.BiObject = TableauObject.CreateBiObject(value);
                    GetTask.Name = value.Name;
                    GetTask.Properties.CurrentView = value.Name;
                }
                OnPropertyChanged(() => SelectedView);
            }
        }
        #endregion

        #region Methods

        public void DisposeViewModel() {
        }
        /// <summary>
        /// Persists in a fixed order. The OnSave event handles the plan, then the chosen result
        /// type and TaskProperties are pushed onto GetTask, then the test case is inserted when its
        /// Id is 0 and updated otherwise. Exceptions, including those rethrown by SaveTestCase and
        /// UpdateTestCase, are logged and not passed on. It contains no await, so it runs
        /// synchronously in whichever thread calls it.
        /// </summary>
        async Task SaveTestCases()
        {
            bool isBusy = true;
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving TestPlan");
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                // The busy text switches from plan to test-case saving once the OnSave handlers
                // have returned.
                BusyModel.SetBusyIndicator(true, "Saving TestCases");
                
                // With nothing selected, FirstOrDefault yields the default ResultDataType value.
                TaskProperties.DataRequestType = ResultSetOptions.Where(r => r.IsSelected).Select(x => x.Content).FirstOrDefault();

                GetTask.Properties = TaskProperties;

                // A new test case has Id 0 until SaveTestCase reads the generated id back from the
                // procedure.
                if (Testcase.Id == 0)
                {
                    SaveTestCase(TestPlan, TestPlan.BIModel, Testcase as FunctionalTestCaseModel);
                }
                else
                {
                    UpdateTestCase(TestPlan, TestPlan.BIModel, Testcase as FunctionalTestCaseModel);
                }

                // Writing both objects back keeps the step parameters in line with what was saved,
                // including a newly assigned test case Id; the plan's unsaved flag is cleared only
                // after that.
                CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, TestPlan);
                CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestCase, Testcase);
                TestPlan.Has_UnsavedData = false;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                if (isBusy)
                {
                    BusyModel.SetBusyIndicator(false, "Saving TestCases");
                }
            }
        }
        /// <summary>
        /// Runs once CurrentStep is set and does nothing without CurrentStep and its Parameters.
        /// Any exception is logged, and the busy indicator is always cleared.
        /// </summary>
        public void OnViewModelLoaded()
        {            
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    //Get testplan and testcase from the current step
                    TestPlan = CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan) as TestPlan;
                    // Testcase is set before GetTask below, because the GetTask setter reads
                    // Testcase and CurrentStep.
                    Testcase = CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase) as ITestCaseModel;

                    bool isRun = false;
                    // The IsRun parameter is read as text; an unparsable value leaves isRun false.
                    bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isRun);
                    IsRun = isRun;

                    testCaseUniqueKey = (Testcase as FunctionalTestCaseModel).UniqueKey;

                    // View name, preview icon and report path come from the test case's BI object,
                    // not from the task.
                    ViewName = Testcase.BiObject.Name;
                    ViewPreviewImage = (Testcase as FunctionalTestCaseModel).BiObject.Icon;
                    testCaseUniqueKey = (Testcase as FunctionalTestCaseModel).UniqueKey;
                    ReportPath = testcase.BiObject.Path;

                    FunctionalTestCaseModel tc = (FunctionalTestCaseModel)Testcase;

                    // TaskId is compared as text with each task's Id. When nothing matches,
                    // GetTask keeps its current value, which may be the empty task created on
                    // first read.
                    var taskId = CurrentStep.Parameters.GetParameterValue("TaskId");
                    var task = tc.SelectedTasksCollection.Where(t => t.Id == taskId.ToString()).FirstOrDefault();

                    if (task != null)
                    {
                        if (task != null)
                        {
                            GetTask = (GetTaskModel)task;
                        }
                    }

                    // The test case's views list is wrapped in a new collection. When it is empty,
                    // a single placeholder view named after the task's BI object is used, so
                    // SelectedView still resolves to the task's own view.
                    ViewsCollection = new BIModelCollection((Testcase as FunctionalTestCaseModel).ViewsList);

                    if (ViewsCollection == null || ViewsCollection.Count == 0)
                    {
                        BIModelCollection tempCollection = new BIModelCollection();
                        tempCollection.Add(new BIModel() { Name = GetTask.BiObject.Name });
                        ViewsCollection = tempCollection;
                    }
                    
                    // Attaches a pooled browser, if one exists, before the starting tab is chosen.
                    RefreshModelLoaded();

                    // A run opens on tab 2 (task assertions) and a design session on tab 0;
                    // setting the index runs OnTabIndexChanged.
                    if (IsRun)
                    {
                        TabSelectedIndex = 2;
                    }
                    else
                    {
                        TabSelectedIndex = 0; 
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reuses a browser only when the pool manager already holds a pool for this test case's
        /// UniqueKey; the connection stored on the test case serves as the BI model.
        /// </summary>
        public void RefreshModelLoaded()
        {
            FunctionalTestCaseModel tc = (FunctionalTestCaseModel)Testcase;
            CefBrowserPool pool = BrowserObjectPoolManager.Instance.GetPool(tc.UniqueKey);
            if(pool != null)
            {
                GetBrowserInstanceFromPool(tc, tc.BIConnection);
            }
        }
        

        public int TabSelectedIndex
        {
            get
            {
                return _tabSelectedIndex;
            }
            // Every assignment, even one to the current value, calls OnTabIndexChanged. That
            // method builds content for tabs 1 to 3; other indexes only resync selections and
            // ShowButton.
            set
            {
                _tabSelectedIndex = value;
                OnPropertyChanged(() => TabSelectedIndex);
                OnTabIndexChanged(value);
            }
        }

        Selvivik.Common.Command.DelegateCommand _refreshViewsCommand;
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

        /// <summary>
        /// Finds the user's BI model for the test case's connection by mapping and namespace,
        /// confirms a live session, and downloads the view list through a MetaDataJob of type
        /// Views. The new collection replaces ViewsCollection. The view whose name matches the
        /// task's BI object is then reselected; no match passes null, which keeps the old selection
        /// and only raises a change.
        /// </summary>
        async void RefreshViewsAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");
                FunctionalTestCaseModel tcModel = (FunctionalTestCaseModel)testcase;

                BIModelCollection models = TreeModelData.Instance.GetUserCollection(tcModel.BIConnection.Mapping);
                BIModel model = models.Where(r => r.Bi_namespace == tcModel.BIConnection.Bi_namespace).FirstOrDefault();

                bool isConnected = await BIOperationsManager.Instance.CheckConnectionSession(model.BI_Type.softwareType, new List<BIModel>() { model });
                if (isConnected)
                {
                    MetaDataJob viewsJob = new MetaDataJob(Guid.NewGuid()) { Type = DataOption.Views };
                    dynamic data = await viewsJob.GetData(tcModel);
                    if (data != null)
                    {
                        BIModelCollection collection = new BIModelCollection(data);
                        ViewsCollection = collection;
                        SelectedView = collection.Where(r => r.Name == GetTask.BiObject.Name).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Opens ManageWorksheets modally, giving it GetbrowserInstanceDelegate so it can attach a
        /// browser; ShowDialog blocks until the dialog closes. The worksheet tasks are then wrapped
        /// for the data-assertions view. The list holds a Worksheets summary job carrying the JSON
        /// list of all worksheet tasks, followed by the tasks themselves.
        /// </summary>
        void ManageWorksheetsAction(object obj)
        {
            try
            {
                // Centred on and owned by the main window and fixed in size, so it stays above it
                // while modal.
                RadWindow window = new RadWindow() { Header = "Manage Worksheets", Height = 400, Width = 550, Owner = System.Windows.Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize, VerticalAlignment = VerticalAlignment.Top }; ;
                BusyModel.SetBusyIndicator(true, "Loading ...");
                window.Content = new ManageWorksheets(GetTask, Testcase, GetbrowserInstanceDelegate);
                window.ShowDialog();


                string taskid = "";
                if (GetTask.WorksheetTaskcollection.Count > 0)
                {
                    taskid = GetTask.WorksheetTaskcollection[0].Id;
                }


                // Job_Id is the first worksheet task's id or empty. This step item is used only
                // when the data-assertions view is created for the first time.
                ProgressBarItem newItem = new ProgressBarItem()
                {
                    Id = 1,
                    Text = CurrentStep.Text,
                    Back = Visibility.Collapsed,
                    Next = Visibility.Collapsed,
                    Job_Id = taskid
                };
                newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan));
                newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase));
                newItem.Parameters.Add("IsRun", IsRun);
                newItem.Parameters.Add("TaskId", GetTask.Id);
                if (IsRun)
                {
                    newItem.Parameters.SetParameterValue("DesignMode", DesignViewMode.ViewModellingWithRun);
                }
                else
                {
                    newItem.Parameters.SetParameterValue("DesignMode", DesignViewMode.ViewModelling);
                }


                List<JobBase> jobs = new List<JobBase>();

                // The summary job reuses the task's own Id and carries the serialized worksheet
                // list as its Data.
                SummaryJob sjob = new SummaryJob()
                {
                    Id = GetTask.Id,
                    Name = "Worksheets",
                    IsSelected = true,
                    Type = DataOption.Worksheets,
                    ParentTask = GetTask

                };


                string data = JsonConvert.SerializeObject(GetTask.WorksheetTaskcollection.ToList());

                // An empty list serializes to "[]", which is stored as zero bytes instead.
                if(data.Trim() == "[]")
                {
                    data = string.Empty;
                }

                sjob.Data = System.Text.Encoding.UTF8.GetBytes(data);

                jobs.Add(sjob);
                jobs.AddRange(GetTask.WorksheetTaskcollection.ToList());

                // SaveTestCases contains no await, so this call completes the whole save before
                // the view below is built or updated.
                SaveTestCases();

                // The data-assertions view is created on first use; afterwards it only receives
                // the new job list through its TaskAssertionViewModel.
                if (TaskDataAssertionsControl == null)
                {
                    TaskDataAssertionsControl = new TaskAssertionView(jobs,newItem);
                }
                else
                {
                    if (TaskDataAssertionsControl is TaskAssertionView && (TaskDataAssertionsControl as TaskAssertionView).DataContext != null && (TaskDataAssertionsControl as TaskAssertionView).DataContext is TaskAssertionViewModel)
                    {
                        ((TaskAssertionViewModel)(TaskDataAssertionsControl as TaskAssertionView).DataContext).Update_Menu_Collection(jobs);
                    }
                }

            }
            catch(Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs only when at least one worksheet task is selected. Execute_Mandatory(false, true)
        /// runs first, and benchmarking continues only when it returns a null or empty id. Each
        /// selected worksheet task is then benchmarked in turn, with the busy text naming it.
        /// </summary>
        async void BenchmarkWorksheetsAction(object obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Benchmarking Worksheets ...");                

                if(GetTask.WorksheetsCollection!= null  && GetTask.WorksheetTaskcollection.Where(p => p.IsSelected).Count() > 0 )
                {
                    string taskId = await GetTask.Execute_Mandatory(false, true);

                    if (string.IsNullOrEmpty(taskId))                        
                    {
                        foreach (JobBase item in GetTask.WorksheetTaskcollection.Where(p => p.IsSelected))
                        {
                            BusyModel.SetBusyIndicator(true, "Getting Benchmark Data for " + item.Name + "...");
                            await item.Benchmark(Testcase);                            
                        }

                        // Dropping the view makes OnTabIndexChanged(3) build a fresh
                        // data-assertions view from the benchmarked jobs instead of updating the
                        // old one; the selected tab index itself is not changed.
                        TaskDataAssertionsControl = null;
                        OnTabIndexChanged(3);
                    }
                }                
                
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }


        /// <summary>
        /// Prepares content for the chosen tab. Tab 1 builds the set-job list, tab 2 the
        /// task-assertion list and tab 3 the worksheet data-assertion list. Each creates its
        /// TaskAssertionView once and later passes it the new list. The method is async void but
        /// awaits nothing, so it finishes inside the caller.
        /// </summary>
        async void OnTabIndexChanged(int index)
        {
            try
            {
                // Testcase is reloaded from the step each time, so a test case replaced in the
                // step parameters is picked up before any tab is built.
                Testcase = CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase) as ITestCaseModel;

                // Each selected sub-task marks the set job of the same type as selected;
                // deselected sub-tasks leave set jobs unchanged.
                List<JobBase> settableJobs = GetTask.SubTaskCollection.Where(s => s.IsSelected).ToList();
                foreach (var job in settableJobs)
                {
                    var tobj = GetTask.SetJobsCollection.FirstOrDefault(s => s.Type == job.Type);
                    if (tobj != null)
                    {
                        tobj.IsSelected = job.IsSelected;
                    }
                }

                if (index == 1)
                {
                    FunctionalTestCaseModel tc = this.testcase as FunctionalTestCaseModel;

                    // The task is added to the test case's task list when no task with its Id is
                    // present, so later saves include it.
                    if (!tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Id).Any())
                    {
                        tc.SelectedTasksCollection.Add(GetTask);
                    }

                    // For each filter, mark or settable sub-task, a missing set job is created
                    // from it with its data and selection. An existing set job takes the
                    // sub-task's data and selection only when its own data is null or at most two
                    // bytes long.
                    foreach (JobBase item in GetTask.SubTaskCollection)
                    {
                        if (settableOptions.Contains(item.Type))
                        {
                            var setjob = GetTask.SetJobsCollection.FirstOrDefault(s => s.Type == item.Type);
                            if ((setjob == null))
                            {
                                JobBase newSetJob = DataJobFactory.CreateJob(item.Type);
                                newSetJob.ParentTask = GetTask;
                                newSetJob.Data = item.Data;
                                newSetJob.IsSelected = item.IsSelected;
                                GetTask.SetJobsCollection.Add(newSetJob);
                            }
                            else
                            {
                                if (setjob.Data == null || setjob.Data.Length <= 2)
                                {
                                    setjob.Data = item.Data;
                                    setjob.IsSelected = item.IsSelected;
                                }
                            }
                        }
                    }
                    

                    // A second pass gives any selected settable set job whose data is still null
                    // the data of the first sub-task of its type.
                    var setAssertjobs = GetTask.SetJobsCollection.Where(s => s.IsSelected && s.Data == null && settableOptions.Contains(s.Type)).ToList();
                    foreach (var job in setAssertjobs)
                    {
                        var tobj = GetTask.SubTaskCollection.FirstOrDefault(s => s.Type == job.Type);
                        if (tobj != null)
                        {
                            job.Data = tobj.Data;
                        }
                    }
                    
                    //ARRANGE THE LIST
                    List<JobBase> arrangedJobs = GetTask.SetJobsCollection.OrderBy(key => key.Type.ToString()).ToList();

                    // arrangedJobs is ordered by the text of each type, so SETTABLE comes before
                    // TABLEAU_FILTERS, which comes before TABLEAU_MARKS_SELECTION.
                    if (SetTaskControl == null)
                    {
                        ProgressBarItem newItem = new ProgressBarItem()
                        {
                            Id = 1,
                            Text = CurrentStep.Text,
                            Back = Visibility.Collapsed,
                            Next = Visibility.Collapsed,
                        };
                        newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan));
                        newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase));
                        newItem.Parameters.Add("TaskId", GetTask.Id);
                        newItem.Parameters.Add("IsRun", IsRun);
                        // The set view always opens in Create mode, unlike the views of tabs 2 and
                        // 3, which follow IsRun.
                        newItem.Parameters.SetParameterValue("DesignMode", Selvivik.ArchitectedInterfaces.DesignViewMode.Create);
                        // The callback lets the assertion view ask this view model to attach a
                        // pooled browser.
                        System.Action action = new System.Action(this.GetbrowserInstanceDelegate);
                        newItem.Parameters.Add("GetBrowserInstance", action);
                        SetTaskControl = new TaskAssertionView(arrangedJobs, newItem);
                    }
                    else
                    {
                        if (SetTaskControl is TaskAssertionView && (SetTaskControl as TaskAssertionView).DataContext != null && (SetTaskControl as TaskAssertionView).DataContext is TaskAssertionViewModel)
                        {
                            ((TaskAssertionViewModel)(SetTaskControl as TaskAssertionView).DataContext).Update_Menu_Collection(arrangedJobs);
                        }
                    }

                }
                else if (index == 2)
                {
                    FunctionalTestCaseModel tc = this.testcase as FunctionalTestCaseModel;
                    // The copy of this task held in the test case, found by Id, is preferred as
                    // the data source. Before it is added, the lookup falls back to GetTask
                    // itself, so the data copy below changes nothing.
                    GetTaskModel getTask = (tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Id).FirstOrDefault() as GetTaskModel) ?? GetTask;


                    if (!tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Id).Any())
                    {
                        tc.SelectedTasksCollection.Add(GetTask);
                    }


                    // Each selected sub-task takes the data of the first sub-task of the same type
                    // in that stored copy.
                    var lookup = GetTask.SubTaskCollection.Where(s => s.IsSelected).ToList();
                    foreach (JobBase item in lookup)
                    {
                        var tobj = getTask.SubTaskCollection.FirstOrDefault(s => s.Type == item.Type);
                        if (tobj != null)
                        {
                            item.Data = tobj.Data;
                        }
                    }
                    
                    string taskId = "";
                    // Job_Id of the step item is the first sub-task's id, or empty when there are
                    // none.
                    if(GetTask.SubTaskCollection.Count()>0)
                    {
                        taskId = GetTask.SubTaskCollection[0].Id;
                    }

                    // Mark selections, settable jobs and single-worksheet jobs are kept out of the
                    // task-assertion list; filters and all other types stay in.
                    List<JobBase> jobs = GetTask.SubTaskCollection.Where(p => !p.Type.Equals(DataOption.TABLEAU_MARKS_SELECTION) && !p.Type.Equals(DataOption.SETTABLE) && !p.Type.Equals(DataOption.Worksheet)).ToList();

                    if (TaskAssertionsControl == null)
                    {
                        ProgressBarItem newItem = new ProgressBarItem()
                        {
                            Id = 1,
                            Text = CurrentStep.Text,
                            Back = Visibility.Collapsed,
                            Next = Visibility.Collapsed,
                            Job_Id = taskId
                        };
                        newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan));
                        newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase));
                        newItem.Parameters.Add("TaskId", GetTask.Id);
                        newItem.Parameters.Add("IsRun", IsRun);
                        System.Action action = new System.Action(this.GetbrowserInstanceDelegate);
                        newItem.Parameters.Add("GetBrowserInstance", action);

                        if (IsRun)
                        {
                            newItem.Parameters.SetParameterValue("DesignMode", Selvivik.ArchitectedInterfaces.DesignViewMode.ViewModellingWithRun);
                        }
                        else
                        {
                            newItem.Parameters.SetParameterValue("DesignMode", Selvivik.ArchitectedInterfaces.DesignViewMode.ViewModelling);
                        }

                        TaskAssertionsControl = new TaskAssertionView(jobs, newItem);
                    }
                    else
                    {
                        if (TaskAssertionsControl is TaskAssertionView && (TaskAssertionsControl as TaskAssertionView).DataContext != null && (TaskAssertionsControl as TaskAssertionView).DataContext is TaskAssertionViewModel)
                        {
                            ((TaskAssertionViewModel)(TaskAssertionsControl as TaskAssertionView).DataContext).Update_Menu_Collection(jobs);
                        }
                    }
                }
                else if (index == 3)
                {
                    FunctionalTestCaseModel tc = this.testcase as FunctionalTestCaseModel;
                    string taskId = "";
                    if (GetTask.WorksheetTaskcollection.Count() > 0)
                    {
                        taskId = GetTask.WorksheetTaskcollection[0].Id;
                    }
                    

                    // Same lookup and data copy as for tab 2, so the worksheet list is built from
                    // the stored task's data.
                    GetTaskModel getTask = (tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Id).FirstOrDefault() as GetTaskModel) ?? GetTask;

                    if (!tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Id).Any())
                    {
                        tc.SelectedTasksCollection.Add(GetTask);
                    }


                    var lookup = GetTask.SubTaskCollection.Where(s => s.IsSelected).ToList();

                    foreach (JobBase item in lookup)
                    {
                        var tobj = getTask.SubTaskCollection.FirstOrDefault(s => s.Type == item.Type);
                        if (tobj != null)
                        {
                            item.Data = tobj.Data;
                        }
                    }

                    List<JobBase> alljobs = new List<JobBase>();

                    // Without worksheet tasks the list stays empty and the data-assertions view is
                    // dropped. Otherwise it holds the Worksheets summary job followed by each
                    // worksheet task.
                    if (GetTask.WorksheetTaskcollection.Count > 0)
                    {
                        SummaryJob sjob = new SummaryJob()
                        {
                            Id = GetTask.Id,
                            Name = "Worksheets",
                            IsSelected = true,
                            Type = DataOption.Worksheets,
                            ParentTask = GetTask

                        };


                        string data = JsonConvert.SerializeObject(GetTask.WorksheetTaskcollection.ToList());
                        
                        if (data.Trim() == "[]")
                        {
                            data = string.Empty;
                        }

                        sjob.Data = System.Text.Encoding.UTF8.GetBytes(data);
                        alljobs.Add(sjob);
                        alljobs.AddRange(GetTask.WorksheetTaskcollection.ToList());

                    }

                    if (alljobs.Count > 0)
                    {
                        // Every job in the list is forced to selected, so all worksheets appear in
                        // the assertions view.
                        alljobs.ForEach(item => { item.IsSelected = true; });

                        if (TaskDataAssertionsControl == null)
                        {
                            ProgressBarItem newItem = new ProgressBarItem()
                            {
                                Id = 1,
                                Text = CurrentStep.Text,
                                Back = Visibility.Collapsed,
                                Next = Visibility.Collapsed,
                                Job_Id = taskId
                            };
                            newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestPlan));
                            newItem.Parameters.Add(Selvivik.Entities.ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.TestCase));
                            newItem.Parameters.Add("IsRun", IsRun);
                            newItem.Parameters.Add("TaskId", GetTask.Id);
                            if (IsRun)
                            {
                                newItem.Parameters.SetParameterValue("DesignMode", DesignViewMode.ViewModellingWithRun);
                            }
                            else
                            {
                                newItem.Parameters.SetParameterValue("DesignMode", DesignViewMode.ViewModelling);
                            }
                            System.Action action = new System.Action(this.GetbrowserInstanceDelegate);
                            newItem.Parameters.Add("GetBrowserInstance", action);
                            TaskDataAssertionsControl = new TaskAssertionView(alljobs, newItem);
                        }
                        else
                        {
                            if (TaskDataAssertionsControl is TaskAssertionView && (TaskDataAssertionsControl as TaskAssertionView).DataContext != null && (TaskDataAssertionsControl as TaskAssertionView).DataContext is TaskAssertionViewModel)
                            {
                                ((TaskAssertionViewModel)(TaskDataAssertionsControl as TaskAssertionView).DataContext).Update_Menu_Collection(alljobs);
                            }
                        }
                    }
                    else
                    {
                        TaskDataAssertionsControl = null;
                    }
                }
            }
            catch(Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // ShowButton follows the same rule as the IsRun setter, so it reflects any
                // worksheet changes made while the tab was built.
                if (GetTask.WorksheetTaskcollection.Count <= 0)
                {
                    GetTask.ShowButton = Visibility.Visible;
                }
                else
                {
                    GetTask.ShowButton = Visibility.Collapsed;
                }
                BusyModel.SetBusyIndicator(false);
            }
        }

        DelegateCommand<object> _ManageWorksheetsCommand;

        public DelegateCommand<object> ManageWorksheetsCommand
        {
            get
            {
                if (_ManageWorksheetsCommand == null)
                {
                    _ManageWorksheetsCommand = new DelegateCommand<object>(ManageWorksheetsAction);
                }
                return _ManageWorksheetsCommand;
            }
        }

        /// <summary>
        /// Executes the task in GET_EXPECTED mode. The whole test case is then marked Passed when
        /// no task in SelectedTasksCollection has status Failed, and Failed otherwise. Failures
        /// while clearing the Selenium driver pool for the test case's UniqueKey are logged and
        /// skipped before saving.
        /// </summary>
        async Task CreateBenchmark()
        {
            try
            {
                await GetTask.Execute(ExecutionMode.GET_EXPECTED);
                if (((FunctionalTestCaseModel)testcase).SelectedTasksCollection.Where(p => p.Status.Equals(ArchitectedInterfaces.RunStatus.Failed)).Count() == 0)
                {
                    ((FunctionalTestCaseModel)testcase).Status = ArchitectedInterfaces.RunStatus.Passed;
                }
                else
                {
                    ((FunctionalTestCaseModel)testcase).Status = ArchitectedInterfaces.RunStatus.Failed;
                }
                // Blocks the current thread for one second before the driver pool is cleared.
                Thread.Sleep(1000);
                try
                {
                    string id = (testcase as FunctionalTestCaseModel).UniqueKey;
                    SeleniumDriverPoolManager.Instance.ClearPool(id);
                }
                catch (Exception ex)
                {
                    Logging.Logger4Net.WriteException(ex);
                }
                // SaveTestCases awaits nothing, so the delegate runs the whole save on a
                // thread-pool thread and this await covers all of it.
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Benchmark Completed");
            }
        }

        DelegateCommand<object> _BenchmarkWorksheetsCommand;

        public DelegateCommand<object> BenchmarkWorksheetsCommand
        {
            get
            {
                if (_BenchmarkWorksheetsCommand == null)
                {
                    _BenchmarkWorksheetsCommand = new DelegateCommand<object>(BenchmarkWorksheetsAction);
                }
                return _BenchmarkWorksheetsCommand;
            }
        }





        DelegateCommand<object> _deleteWorksheetCommand;

        public DelegateCommand<object> DeleteWorksheetCommand
        {
            get
            {
                if (_deleteWorksheetCommand == null)
                {
                    _deleteWorksheetCommand = new DelegateCommand<object>(DeleteWorksheetAction);
                }
                return _deleteWorksheetCommand;
            }
        }

        void DeleteWorksheetAction(object obj)
        {
           
        }

        DelegateCommand<object> _toggleSelectionCommand;
        DelegateCommand<object> _getWorksheetsCommand;
        DelegateCommand<object> _benchmarkDataCommand;

        public DelegateCommand<object> ToggleSelectionCommand
        {
            get
            {
                if (_toggleSelectionCommand == null)
                {
                    _toggleSelectionCommand = new DelegateCommand<object>(ToggleSelectionAction);
                }
                return _toggleSelectionCommand;
            }
        }

        /// <summary>
        /// GetWorksheetsAction replaces the backing field while it runs, so this getter can return
        /// a different instance after each run.
        /// </summary>
        public DelegateCommand<object> GetWorksheetsCommand
        {
            get
            {
                if (_getWorksheetsCommand == null)
                {
                    _getWorksheetsCommand = new DelegateCommand<object>(GetWorksheetsAction);
                }
                return _getWorksheetsCommand;
            }
        }

        void ToggleSelectionAction(object obj)
        {
        }

        public System.Collections.Generic.Dictionary<string, string> UpdateTypes
        {
            // Each read builds a new two-entry dictionary and resets SelectedUpdate to its first
            // entry, the "add" pair.
            get
            {
                Dictionary<string, string> types = new Dictionary<string, string>();
                types.Add("add", "Add");
                types.Add("replace", "Replace");
                SelectedUpdate = types.FirstOrDefault();
                return types;
            }
        }

        KeyValuePair<string, string> _selectedUpdate;
        public KeyValuePair<string, string> SelectedUpdate
        {
            get
            {
                return _selectedUpdate;
            }
            set
            {
                _selectedUpdate = value;
                OnWorksheetSelectionChanged(_selectedWorkSheet);
                OnPropertyChanged(() => SelectedUpdate);
            }
        }


        /// <summary>
        /// The GetTask setter also executes this command, with a null parameter, when AutoBenchmark
        /// is on.
        /// </summary>
        public DelegateCommand<object> BenchmarkDataCommand
        {
            get
            {
                if (_benchmarkDataCommand == null)
                {
                    _benchmarkDataCommand = new DelegateCommand<object>(BenchmarkDataAction);
                }
                return _benchmarkDataCommand;
            }
        }

        /// <summary>
        /// Builds the expected data for the task. It syncs the chosen result type, reconciles
        /// worksheet jobs with the worksheet list, requires at least one selected job and a live BI
        /// session, attaches a browser, and runs GET_EXPECTED before saving. Each early return
        /// still passes through the finally block.
        /// </summary>
        async void BenchmarkDataAction(object obj)
        {
            bool isBusy = true;
            try
            {
                TaskProperties.DataRequestType = ResultSetOptions.Where(r => r.IsSelected).Select(x => x.Content).FirstOrDefault();
                GetTask.Properties = TaskProperties;

                // Worksheet jobs are reconciled by name. A selected worksheet without a job gets a
                // new selected Worksheet job; an unselected worksheet whose name matches a job has
                // that job removed. For example, A selected and B unselected, with a job only for
                // B, ends with a job for A and none for B.
                if (WorksheetsCollection != null)
                {
                    foreach (VizObject item in WorksheetsCollection)
                    {
                        PageObject page = item;
                        if (!GetTask.SubTaskCollection.Where(j => j.Name == page.Name).Any())
                        {
                            if (page.Selected)
                            {
                                JobBase worksheetJob = DataJobFactory.CreateJob(DataOption.Worksheet);
                                worksheetJob.Name = page.Name;
                                worksheetJob.IsSelected = true;
                                GetTask.SubTaskCollection.Add(worksheetJob);
                            }
                        }
                        else if (!page.Selected)
                        {
                            JobBase worksheetJob = GetTask.SubTaskCollection.Where(j => j.Name.Equals(page.Name)).FirstOrDefault();
                            GetTask.SubTaskCollection.Remove(worksheetJob);
                        }
                    }
                }

                // Nothing is executed unless at least one sub-task is selected; the user gets an
                // alert instead.
                if (!GetTask.SubTaskCollection.Where(j => j.IsSelected).Any())
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Select atleast one View option/ Worksheet to Benchmark".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }

                FunctionalTestCaseModel tc = Testcase as FunctionalTestCaseModel;
                BIModelCollection models = TreeModelData.Instance.GetUserCollection(tc.BIConnection.Mapping);
                BIModel model = models.Where(r => r.Bi_namespace == tc.BIConnection.Bi_namespace).FirstOrDefault();
                
                // Without a live BI session the method returns and the finally block still resets
                // the busy state.
                bool isConnected = await BIOperationsManager.Instance.CheckConnectionSession(model.BI_Type.softwareType, new List<BIModel>() { model });
                if (!isConnected)
                {
                    return;
                }

                // The task's own BusyModel is shown while it executes, so its progress reaches the
                // screen. The finally block installs a fresh IsBusyModel, so the view model stops
                // sharing the task's busy state.
                BusyModel = GetTask.BusyModel;

                // The browser is attached before execution using the tree's BI model, which
                // GetBrowserInstanceFromPool also updates with the task path.
                GetBrowserInstanceFromPool(tc, model);
                GetTask.RunLog = string.Empty;
                // Execution and the save run on thread-pool threads, each awaited before the next
                // starts; RunLog is emptied first so it holds only this run.
                await Task.Run(async () => await GetTask.Execute(ExecutionMode.GET_EXPECTED));
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                if (isBusy)
                {
                    BusyModel.SetBusyIndicator(false, "Benchmark Completed ...");
                    BusyModel = new IsBusyModel();
                }
            }
        }

        ObservableCollection<VizObject> _worksheetsCollection;
        VizObject _selectedWorkSheet;

        public ObservableCollection<VizObject> WorksheetsCollection
        {
            get
            {
                if(_worksheetsCollection == null)
                {
                    _worksheetsCollection = new ObservableCollection<VizObject>();
                }
                return _worksheetsCollection;
            }
            set
            {
                // A non-null collection also makes its first entry SelectedWorksheet, which is
                // null for an empty collection.
                _worksheetsCollection = value;
                if (value != null)
                {
                    SelectedWorksheet = value.FirstOrDefault();
                     
                }
                OnPropertyChanged(()=>WorksheetsCollection);
            }
        }

        public VizObject SelectedWorksheet
        {
            get
            {
                return _selectedWorkSheet;
            }
            set
            {
                _selectedWorkSheet = value;
                OnWorksheetSelectionChanged(value);
                OnPropertyChanged(() => SelectedWorksheet);
            }
        }

        void OnWorksheetSelectionChanged(VizObject value)
        {
        }

        /// <summary>
        /// A null parameter fetches the worksheets again through Execute_Mandatory(true, true); any
        /// other parameter only republishes GetTask.WorksheetsCollection. The cached command is
        /// cleared while this runs and a new one is stored in finally.
        /// </summary>
        public async void GetWorksheetsAction(object obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(false, "Downloading Worksheets Started ...");
                _getWorksheetsCommand = null;
                if (obj == null)
                {
                    await GetTask.Execute_Mandatory(true, true);
                }
                WorksheetsCollection = GetTask.WorksheetsCollection;
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Downloading Worksheets Completed ...");
                _getWorksheetsCommand = new DelegateCommand<object>(GetWorksheetsAction);
            }
        }


        BrowserProperties browserProp;

        DelegateCommand<string> _saveCommand;

        /// <summary>
        /// Only acts on a client with the embedded browser selected. It builds the dashboard
        /// address for the task's BI object through TableauDataService and TableauJSApiManager,
        /// derives a sign-on address from the model's Url, and gets a pooled CefBrowserView from a
        /// BrowserProcess. That view becomes CefsharpBrowserControl on tab 4. Exceptions are not
        /// caught here but by the callers.
        /// </summary>
        void GetBrowserInstanceFromPool(FunctionalTestCaseModel functionalTC, BIModel _model)
        {
            if (!Common.GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Selvivik.Common.Browser.Embedded)
            {
                var cookieslist = _model.GetCookiesList();
                TableauDataService service = new TableauDataService();

                TableauJSApiManager tabApiManager = new TableauJSApiManager();

                // Overwrites the content url on the model passed in, so the caller's model keeps
                // the task's path afterwards.
                _model.tableau_content_url = GetTask.BiObject.Path;

                string url = service.ConstructDashboardUrl(_model);
                tabApiManager.AddApiParameters(new ApiParameters(url, string.Empty, 1000, false, ResponseData.apiResponse), null, true);
                // The address the browser loads is read from row 0, column 1 of the API manager's
                // result table; an empty table makes this line throw.
                var value = tabApiManager.dataTable.Rows[0][1];

                string cefSharpDashboardUrl = value.ToString();

                String signonToken = "";

                // The sign-on base is the text of Url before the first "signin", with empty parts
                // dropped, plus a trailing slash if missing. "projects" is appended for an empty
                // namespace or a DEFAULT site in any case; otherwise "site/<display
                // name>/projects" is appended. With base "X/" and site "Sales" the result is
                // "X/site/Sales/projects".
                signonToken = _model.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();                
                
                if(!signonToken.EndsWith("/"))
                {
                    signonToken += "/";
                }

                if (String.IsNullOrEmpty(_model.Bi_namespace.Trim()))
                {
                    signonToken += "projects";
                }
                else
                {
                    string site = _model.Bi_namespace_display;

                    if (site.ToUpper().Trim() == "DEFAULT")
                    {
                        site = String.Empty;
                    }

                    if (!String.IsNullOrEmpty(site))
                    {
                        signonToken = signonToken + "site/" + _model.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        signonToken += "projects";
                    }
                }


                // Handed to BrowserProcess unsignalled; nothing in this method waits on it.
                AutoResetEvent initializeRunEnded = new AutoResetEvent(false);

                BrowserProcess process = new BrowserProcess(cefSharpDashboardUrl, signonToken, cookieslist, functionalTC.UniqueKey, false, initializeRunEnded, true, null);
                CefBrowserView browserView = process.GetPoolingResource();

                //To focus the browser tab in case of multiple browser instances
                Action<int> switchTab = (index) =>
                {
                    Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Focusing browser tab at index : " + index);
                    TabSelectedIndex = index;
                };
                // Registers the tab-switch callback with the value 4, the same index selected
                // below; each switch through the callback is logged.
                browserView.SetTabbedBrowserIndex(switchTab, 4);

                CefsharpBrowserControl = browserView;

                bool condition = CefsharpBrowserControl != null;
                if (condition)
                {
                    // Selecting tab 4 runs OnTabIndexChanged, which for this index only resyncs
                    // set-job selection, ShowButton and the busy indicator.
                    TabSelectedIndex = 4;
                }
                if (process != null)
                {
                    // The process is disposed after its view has been handed to
                    // CefsharpBrowserControl.
                    process.Dispose();
                }
            }
        }

        
        /// <summary>
        /// Handed to ManageWorksheets and to the assertion views. It attaches a browser for the
        /// current test case using the connection stored on it, and logs failures instead of
        /// letting them reach the caller.
        /// </summary>
        void GetbrowserInstanceDelegate()
        {
            try
            {
                FunctionalTestCaseModel tc = (FunctionalTestCaseModel)Testcase;
                GetBrowserInstanceFromPool(tc, tc.BIConnection);
            }
            catch(Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Copies state from the task named by Previous_Task_Id, skipping Switch tasks. Its
        /// worksheet list is taken over, and the data of its selected jobs and its settable jobs
        /// goes to this task's job of the same type. HandleSetOptions runs afterwards even when no
        /// previous task was found, but not when Previous_Task_Id is empty.
        /// </summary>
        void LoadPreviousTaskData()
        {
            try
            {
                if (string.IsNullOrEmpty(GetTask.Previous_Task_Id))
                {
                    return;
                }

                FunctionalTestCaseModel tc = Testcase as FunctionalTestCaseModel;
                IFunctionalTask existingTask = tc.SelectedTasksCollection.Where(t => t.Id == GetTask.Previous_Task_Id && !t.Type.Equals(FunctionalTaskType.Switch)).FirstOrDefault();

                if (existingTask != null)
                {
                    this.GetTask.WorksheetsCollection = ((GetTaskModel)existingTask).WorksheetsCollection;
                    List<JobBase> jobs = (List<JobBase>)existingTask.GetSelectedJobs();
                    foreach (var item in jobs)
                    {
                        var selectedJob = GetTask.SubTaskCollection.Where(f => f.Type == item.Type).FirstOrDefault();
                        if (selectedJob != null)
                        {
                            selectedJob.Data = item.Data;
                        }
                    }
                }

                
                if (existingTask != null)
                {
                    // Settable jobs of the previous task fill only set jobs that already exist
                    // here; missing ones are created by HandleSetOptions.
                    List<JobBase> jobs = (List<JobBase>)existingTask.GetSettableJobs();


                    foreach (var item in jobs)
                    {
                        var selectedJob = GetTask.SetJobsCollection.Where(f => f.Type == item.Type).FirstOrDefault();
                        if (selectedJob != null)
                        {
                            selectedJob.Data = item.Data;
                        }
                    }
                }

                HandleSetOptions();
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
        }

        void HandleSetOptions()
        {
            //In case of additional settable options being added to build exisitng code, setoptions will be missing in jobs. Hence creating setoption jobs again.
            foreach (JobBase job in GetTask.SubTaskCollection)
            {
                // Each missing set job is created selected and parented to GetTask, with its
                // sub-task's data and browser size. Types that already have a set job are
                // untouched.
                if (settableOptions.Contains(job.Type) && job.IsSelected)
                {
                    if (!GetTask.SetJobsCollection.Where(s => s.Type == job.Type).Any())
                    {
                        JobBase newjob = DataJobFactory.CreateJob(job.Type);
                        newjob.IsSelected = true;
                        newjob.Data = job.Data;
                        newjob.ParentTask = GetTask;
                        newjob.BrowserHeight = job.BrowserHeight;
                        newjob.BrowserWidth = job.BrowserWidth;
                        GetTask.SetJobsCollection.Add(newjob);
                    }
                }
            }
        }
        /// <summary>
        /// Stores Settings in TestPlan.Settings as JSON with TypeNameHandling.Auto, the form the
        /// GetTask setter reads back. It then puts the plan into the current step, raises OnSave,
        /// and runs SaveTestCases on a thread-pool thread, which raises OnSave for the plan again
        /// before saving the test case.
        /// </summary>
        async void SaveAction(string obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving Testplan settings");
                TestPlan.Settings = JsonConvert.SerializeObject(Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, TestPlan);
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Saved Testplan settings");
            }
        }

        /// <summary>
        /// Inserts a new functional test case through INSERT_FUNCTIONAL_TESTCASE on the repository
        /// database of the given BI model. That database is registered first and then looked up by
        /// display name. The whole test case is stored as JSON, with type names where needed,
        /// beside its diagram XML and description. SaveJobData then writes job data, and any
        /// exception is logged and rethrown.
        /// </summary>
        public static void SaveTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);

                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(db, "INSERT_FUNCTIONAL_TESTCASE"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_CONN_ID", bIModel.Id);
                    command.SetParameter("V_CONN_USER", bIModel.ActualUserName);

                    command.SetParameter("V_TCJSON", JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    }));
                    command.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    command.SetParameter("V_DESCRIPTION", tcModel.Description);
                    command.ExecuteNonQuery();

                    // The procedure's V_TC_ID output becomes the test case Id; a missing or
                    // non-numeric value throws before any job data is written.
                    tcModel.Id = int.Parse(command.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(command);
                }
                SaveJobData(tcModel);
            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
                throw;
            }
        }


        /// <summary>
        /// Writes one data-store item per job, keyed by task id and job id. Open and Get tasks
        /// store their selected sub-tasks and every set job. Get tasks also store each worksheet
        /// task, using its Source_Model_Xml as UTF-8 bytes instead of Data. Switch tasks store
        /// selected sub-tasks only, and other task types are skipped.
        /// </summary>
        private static void SaveJobData(FunctionalTestCaseModel tcModel)
        {
            foreach (IFunctionalTask functionalTask in tcModel.SelectedTasksCollection)
            {
                switch (functionalTask.Type)
                {
                    case FunctionalTaskType.Open:
                        OpenTaskModel openTask = (OpenTaskModel)functionalTask;
                        foreach (JobBase job in openTask.SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(openTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (JobBase job in openTask.SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(openTask.Id, job.Id, job.Data, job.Type);
                        }
                        break;

                    case FunctionalTaskType.Get:
                        GetTaskModel getTask = (GetTaskModel)functionalTask;
                        foreach (JobBase job in getTask.SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (JobBase job in getTask.SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (JobBase job in getTask.WorksheetTaskcollection)
                        {
                            // Worksheet tasks must be DataJob instances, since their source model
                            // XML is read after an as-cast.
                            var data = System.Text.Encoding.UTF8.GetBytes((job as DataJob).Source_Model_Xml);
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, data, job.Type);
                        }
                        break;

                    case FunctionalTaskType.Switch:
                        SwitchTaskModel switchTask = (SwitchTaskModel)functionalTask;
                        foreach (JobBase job in switchTask.SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(switchTask.Id, job.Id, job.Data, job.Type);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same flow as SaveTestCase but through UPDATE_FUNCTIONAL_TESTCASE, keyed by the existing
        /// V_TC_ID, so tcModel.Id is left as it is. The user is passed as V_USER_NAME rather than
        /// V_CONN_USER.
        /// </summary>
        public static void UpdateTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);

                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(db, "UPDATE_FUNCTIONAL_TESTCASE"))
                {
                    command.SetParameter("V_TC_ID", tcModel.Id);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_CONN_ID", bIModel.Id);
                    command.SetParameter("V_USER_NAME", bIModel.ActualUserName);

                    string jsonString = JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    });
                    command.SetParameter("V_TCJSON", jsonString);
                    command.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    command.SetParameter("V_DESCRIPTION", tcModel.Description);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }

                SaveJobData(tcModel);

            }
            catch (Exception ex)
            {
                Logging.Logger4Net.WriteException(ex);
                throw;
            }

        }

        /// <summary>
        /// Created on first read and cached; each execution runs SaveAction with the command's
        /// string parameter.
        /// </summary>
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
        #endregion
    }
}
