/*
 * Runs the test cases of a functional test plan and records each run. It loads the plan and its
 * JSON settings from the current progress-bar step, checks that the BI session is live, and clones
 * each selected test case into a run model. It then executes each test case's tasks in parallel
 * and writes plan, test case, task, job and rule records through DBHelper. Views bind to
 * RunModelCollection, SelectedRunModel, BusyModel, IsRunEnable and IsStopEnable, and busy changes
 * are also raised through EventsHandler for other views. OnViewModelLoaded must run before
 * RunAction, because it sets TestPlan, Settings and the timer that RunAction starts and stops.
 * StopAction cancels the Task_Canceller source that the parallel loop and the per-task loop poll.
 */
using Selvivik.ArchitectedInterfaces;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Controls.Browser;
using Selvivik.Controls.Browser.Misc;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;
using DBHelper = Selvivik.TestPlans.BIFunctionalTestPlan.Data.DBHelper;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    /// <summary>
    /// This class has the properties abd methods to prepare and run the functional testcases of testplans
    /// </summary>
    public class RunViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Private Members

        /// <summary>
        /// Built on first read of OpenRunHistoryCommand and reused after that.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;
        private Telerik.Windows.Controls.DelegateCommand _HelpClickCommand;
        private string _modelId;
        /// <summary>
        /// Deserialized from TestPlan.Settings JSON in OnViewModelLoaded, RefreshModelLoaded and
        /// the mapping save handler, and serialized back in SaveRunData. It holds RunViewsMapping,
        /// TargetWorkbook and ParallelRunCount, which steer PrepareRunCollection and RunAction.
        /// </summary>
        private FunctionalTestPlanSettings Settings;
        /// <summary>
        /// Saves the selected run model periodically while a run is active. OnViewModelLoaded
        /// creates it and attaches the Elapsed handler only when the configured interval is
        /// positive. RunAction starts it and stops it in its finally block.
        /// </summary>
        private System.Timers.Timer timer;
        private FunctionalHistoryModel _SelectedRun;
        private FunctionalHistoryModelCollection _testplan_History_Collection;
        /// <summary>
        /// Starts as an empty plan, so ExplorerItemChanged events that arrive before
        /// OnViewModelLoaded compare against this object's Id rather than reading a null reference.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();

        /// <summary>
        /// The step's Parameters bag is shared with the views this model creates. TestPlan,
        /// FT_TestCases, TestCase, IsRun and Mappings are passed through it, and NavigateToName
        /// chooses the next screen.
        /// </summary>
        private ProgressBarItem _currentStep;

        private IView _mappingControl;

        /// <summary>
        /// A separate source from _Task_Canceller. RunAction and StopAction both work through
        /// Task_Canceller instead.
        /// </summary>
        private CancellationTokenSource _taskCanceller;

        private FunctionalTestCaseRunModelCollection _runModelCollection;
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        /// <summary>
        /// Static, so one lock is shared by every instance. It makes parallel test cases create
        /// CefSharp browser pools one at a time in GetBrowserInstanceFromPool.
        /// </summary>
        private static readonly object resourceLock = new object();
        /// <summary>
        /// Id of the test plan run record created or reused by the latest RunAction. SaveRunData
        /// writes to this record.
        /// </summary>
        private int currentrun_id;
        private FunctionalTestCaseRunModel _selectedRunModel;
        private ContentControl _testCaseHostControl;
        private IsBusyModel _busyModel;
        /// <summary>
        /// Backing field for Task_Canceller. RunAction replaces it with a fresh source at the start
        /// of each run.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Falls back to TestPlan.BIModel on first read. After that the cached value holds until it
        /// is set again.
        /// </summary>
        private BIModel _selectedBIConnection;

        private bool _isStopEnable;

        private Selvivik.Common.Command.DelegateCommand _stopCommand;

        /// <summary>
        /// Browser views opened for CefSharp runs. They are added on the UI thread, and the
        /// collection is set to null before each new run.
        /// </summary>
        private ObservableCollection<CefBrowserView> _embededBrowserCollection;

        private int _browsersTabSelectedIndex;
        /// <summary>
        /// Starts true so the first run can be started. RunAction sets it false while executing,
        /// and the "Run Again" explorer event checks it.
        /// </summary>
        private bool _isRunEnable = true;
        private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;

        /// <summary>
        /// Comand that executes Testcase run.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _runCommand;

        private Selvivik.Common.Command.DelegateCommand _openWorkbookMappingCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _openCommand;
        private BIModelCollection _userCollection;

        #endregion Private Members

        #region Public Members

        /// <summary>
        /// Gets History list command. On execute Show HistoryView.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> OpenRunHistoryCommand
        {
            // Creates the command on first access, so every binding shares one instance.
            get
            {
                if (_OpenRunHistoryCommand == null)
                {
                    _OpenRunHistoryCommand = new Common.Command.DelegateCommand<object>(OpenRunHistoryAction);
                }
                return _OpenRunHistoryCommand;
            }
        }

        private void OpenRunHistoryAction(object obj)
        {
            try
            {
                // While a run or other busy operation is active, the history view is not opened. A
                // message from the shared message collection is shown on the UI thread, but only
                // in client mode; server mode returns silently.
                if (BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() =>
                         RadWindow.Alert(new DialogParameters
                         {
                             Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                             Header = "Alert",
                             Owner = Application.Current.MainWindow

                         }));
                    return;
                }
                // The menu change carries the current plan as Data, so the history view knows
                // which plan's runs to list.
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Run History", Data = TestPlan });
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Gets the HelpClick Command used to open the help content.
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

        private void HelpClickAction(Object obj)
        {
            // Only string parameters are handled. Any other object does nothing.
            if (obj is String)
            {
                try
                {
                    string text_ = obj.ToString();
                    // The help argument is split on backslash and '#', and at least three parts
                    // are needed. For example, "Run\Step#Topic" gives ["Run","Step","Topic"]. The
                    // lookup then uses the key softwareType + "_Run" with "Topic", and the middle
                    // part is ignored. An argument with fewer parts opens nothing.
                    string[] arr = text_.Split('\\', '#');
                    if (arr.Count() > 2)
                    {
                        string addr_ = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(TestPlan.BIModel.BI_Type.softwareType + "_" + arr[0], arr[2]).ToString();
                        // An empty or whitespace address is skipped. Otherwise Process.Start hands
                        // the address to the operating system's default handler.
                        if (!string.IsNullOrEmpty(addr_.Trim()))
                        {
                            Process.Start(addr_);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// this property used to filter the model for unique values
        /// </summary>
        public string modelId
        {
            // Set to a new GUID by the constructor. In the shown code it is only written into
            // debug log lines.
            get
            {
                return _modelId;
            }
            set
            {
                _modelId = value;
            }
        }

        #endregion Public Members

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RunViewModel()
        {
            // Each instance gets its own GUID. The explorer subscription receives events for every
            // plan, so the handler filters them by PlanId.
            modelId = Guid.NewGuid().ToString();
            EventsHandler.ExplorerItemChanged += EventsHandler_ExplorerItemChanged;
        }

        private void EventsHandler_ExplorerItemChanged(object sender, Common.Events.ExplorerEventArgs e)
        {
            try
            {
                // Events for other plans are ignored. The comparison uses the current TestPlan,
                // which before loading is the empty placeholder plan.
                if (e != null && e.PlanId == TestPlan.Id)
                {
                    if (e.Name == "Run")
                    {
                        // "Run" clears the hosted test case view so the run tab shows no test case
                        // detail.
                        TestCaseHostControl = null;
                    }
                    else if (e.Name == "Run Again")
                    {
                        // "Run Again" starts a new run only when no run is in progress. RunAction
                        // is async void, so this handler returns without waiting for the run.
                        if (IsRunEnable)
                        {
                            TestCaseHostControl = null;
                            this.RunAction(null);
                        }
                    }
                    else
                    {
                        // Any other name is treated as a run model name. With duplicate names, the
                        // first match is selected; the SelectedRunModel setter then rebuilds the
                        // hosted view.
                        var result = RunModelCollection.Where(x => x.Name == e.Name).FirstOrDefault();
                        if (result != null)
                        {
                            if (result != null)
                            {
                                SelectedRunModel = result;
                            }
                            else
                            { OpenAction(result); }
                        }
                    }
                }
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        private void EventsHandler_OnAddMapping(object sender, CommonEventArgs e)
        {
            Logger4Net.Write(LogLevel.Debug, "modelId = " + modelId);
            // Only reacts to the "RUNMAPPING" sender and to events whose plan id, compared as
            // strings, equals this plan's Id.
            if (sender != null && sender is string && sender.ToString() == "RUNMAPPING")
            {
                if (e != null && e.Plan != null)
                {
                    if (e.Plan.ToString() == TestPlan.Id.ToString())
                    {
                        // Unsubscribes on the first matching event. OpenWorkbookMappingAction
                        // subscribes again each time the mapping view is opened, so each opening
                        // is handled once.
                        EventsHandler.OnAdd -= EventsHandler_OnAddMapping;

                        // The mapping view is detached before its data is processed, so the
                        // mapping control disappears even when nothing needs saving.
                        MappingControl.DataSource = null;
                        MappingControl = null;
                        object newMappingData = e.Data;

                        // Settings are reloaded and a save is raised only when the event has data
                        // and reports unsaved changes.
                        if (newMappingData != null)
                            if (e.HasUnsavedData)
                            {
                                try
                                {
                                    BusyModel.SetBusyIndicator(true, "Saving Testplan settings");
                                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                                    try
                                    {
                                        // Reloads Settings from the plan's stored JSON. A parse
                                        // failure is swallowed, leaving the previous Settings in
                                        // place, and the save is still raised.
                                        Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                                    }
                                    catch
                                    {
                                    }
                                    EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { });
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                finally
                                {
                                    // Runs on success and on failure, so the busy indicator and
                                    // busy cursor are always cleared after the save attempt.
                                    BusyModel.SetBusyIndicator(false, "Saved Testplan settings");
                                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                                }
                            }
                    }
                }
            }
        }

        #endregion Constructor

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
            try
            {
                // The plan comes from the step parameters supplied by the navigation flow.
                // CurrentStep must be set before this call.
                TestPlan = (TestPlan)CurrentStep.Parameters.GetParameterValue("TestPlan");
                try
                {
                    // A JSON "null" yields a fresh settings object. A parse exception leaves
                    // Settings unchanged, which on a first load means it stays null.
                    Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() }) ?? new FunctionalTestPlanSettings();
                }
                catch
                {
                }

                // RunDataSaveTimer is read in seconds. For example, "30" gives a 30000 ms
                // interval. A missing or non-numeric value parses to 0, so the timer is created
                // without an Elapsed handler and RunAction's Start/Stop calls have no effect.
                int interval = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out interval);

                timer = new System.Timers.Timer();
                if (interval > 0)
                {
                    timer.Interval = interval * 1000;
                    timer.Elapsed += OnTimer_Elapsed;
                }

                // Loads the plan's test cases for the selected connection and publishes them as
                // FT_TestCases. CheckMappingCollection and other views read them from there.
                var testcaseCollection = DBHelper.LoadTestCases(SelectedBIConnection, TestPlan);

                CurrentStep.Parameters.SetParameterValue(ConstantNames.FT_TestCases, testcaseCollection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region Methods

        private void CheckMappingCollection()
        {
            try
            {
                // Builds a default mapping only when none exists, so mappings the user has already
                // edited are kept.
                if (Settings.RunViewsMapping.Count == 0)
                {
                    object tc = CurrentStep.Parameters.GetParameterValue(ConstantNames.FT_TestCases);
                    if (tc != null)
                    {
                        List<ViewsMappingModel> mappingCollection = new List<ViewsMappingModel>();
                        var collection = (FunctionalTestCaseModelCollection)tc;
                        // The first workbook test case's object becomes TargetWorkbook. The cast
                        // assumes a Tableau object; any other type throws and is logged.
                        var workbookTC = collection.Where(e => e.IsWorkbookTestCase).FirstOrDefault();
                        if (workbookTC != null)
                        {
                            Settings.TargetWorkbook = ((TableauObject)workbookTC.BiObject);
                        }
                        // Every non-workbook test case is mapped onto itself, with the same name,
                        // path, connection and view id on both sides. For example, three test
                        // cases with one workbook case give two mappings.
                        var restTC = collection.Except(collection.Where(e => e.IsWorkbookTestCase)).ToList();
                        foreach (var testcase in restTC)
                        {
                            TableauObject tobj = ((TableauObject)testcase.BiObject);
                            ViewsMappingModel newMapping = new ViewsMappingModel
                            {
                                SourceName = testcase.Name,
                                TargetName = testcase.Name,
                                SourcePath = testcase.BiObject.Path,
                                TargetPath = testcase.BiObject.Path,

                                Source_ConnectionId = testcase.BIConnection.Id,
                                Target_ConnectionId = testcase.BIConnection.Id,

                                Source_ViewId = tobj.ViewId,
                                Target_ViewId = tobj.ViewId
                            };
                            mappingCollection.Add(newMapping);
                        }
                        Settings.RunViewsMapping = mappingCollection;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread at each timer tick. The first tick creates the test case
        /// run record, because Id is still 0; later ticks update it.
        /// </summary>
        private void OnTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Reading SelectedRunModel falls back to the first run model when none has been
                // chosen.
                if (SelectedRunModel.Id == 0)
                {
                    DBHelper.Create_TC_Run(SelectedRunModel, TestPlan.BIModel, TestPlan);
                }
                else
                {
                    Selvivik.TestPlans.BIFunctionalTestPlan.Data.DBHelper.Update_TC_Run(SelectedRunModel, TestPlan.BIModel);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(LogLevel.Fatal, ex);
            }
        }

        private void Load_tc_Run_Details()
        {
            // Loads the stored run test cases for SelectedRun and makes them the displayed
            // collection.
            SelectedRun.Collection = Selvivik.TestPlans.BIFunctionalTestPlan.Data.DBHelper.LoadRunTestCases(TestPlan.BIModel, SelectedRun);
            RunModelCollection = SelectedRun.Collection;
            if (RunModelCollection != null && RunModelCollection.Count > 0)
            {
                // Selecting the first entry goes through the setter, so the hosted view is rebuilt
                // for it.
                SelectedRunModel = RunModelCollection.FirstOrDefault();
            }
        }

        #endregion Methods

        /// <summary>
        /// Reloads the plan and settings like OnViewModelLoaded, but without rebuilding the timer
        /// or reloading test cases. It clears the host control so the view is rebuilt on the next
        /// selection.
        /// </summary>
        public void RefreshModelLoaded()
        {
            TestPlan = (TestPlan)CurrentStep.Parameters.GetParameterValue("TestPlan");
            try
            {
                // A JSON "null" gives fresh settings. Parse errors are swallowed and leave the
                // previous Settings in place.
                Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() }) ?? new FunctionalTestPlanSettings();
            }
            catch
            {
            }

            TestCaseHostControl = null;
        }

        #region Public Properties

        public FunctionalHistoryModel SelectedRun
        {
            get
            {
                // Created on first read, so bindings and Load_tc_Run_Details never see null.
                if (_SelectedRun == null)
                {
                    _SelectedRun = new FunctionalHistoryModel();
                }
                return _SelectedRun;
            }
            set
            {
                _SelectedRun = value;
                OnPropertyChanged<FunctionalHistoryModel>(() => SelectedRun);
            }
        }

        public FunctionalHistoryModelCollection TestPlan_History_Collection
        {
            get
            {
                // Created on first read so bindings get an empty collection instead of null.
                if (_testplan_History_Collection == null)
                {
                    _testplan_History_Collection = new FunctionalHistoryModelCollection();
                }
                return _testplan_History_Collection;
            }
            set
            {
                _testplan_History_Collection = value;
                OnPropertyChanged<FunctionalHistoryModelCollection>(() => TestPlan_History_Collection);
            }
        }

        public TestPlan TestPlan
        {
            // Raises no change notification. It is assigned from the step parameters when the
            // model loads or refreshes.
            get { return _testPlan; }
            set { _testPlan = value; }
        }

        public ProgressBarItem CurrentStep
        {
            get
            {
                // The Parameters of this step are shared by reference with every view this model
                // creates.
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged<ProgressBarItem>(() => CurrentStep);
            }
        }

        public IView MappingControl
        {
            get
            {
                return _mappingControl;
            }

            set
            {
                // Setting null removes the mapping view. The mapping add handler does this after
                // clearing the control's DataSource.
                if (value == null)
                {
                    _mappingControl = value;
                }
                _mappingControl = value;
                OnPropertyChanged<IView>(() => MappingControl);
            }
        }

        /// <summary>
        /// Gets the linked  token source. which is used to cancel the tasks
        /// </summary>
        public CancellationTokenSource TaskCanceller
        {
            get
            {
                // Created on first read if nothing was assigned.
                if (_taskCanceller == null)
                {
                    _taskCanceller = new CancellationTokenSource();
                }
                return _taskCanceller;
            }
            set
            {
                _taskCanceller = value;
            }
        }

        /// <summary>
        /// this property will return the list of runmodels used to run testcases
        /// </summary>
        public FunctionalTestCaseRunModelCollection RunModelCollection
        {
            get
            {
                // Created on first read. RunAction and PrepareRunCollection replace it on the UI
                // thread at the start of a run.
                if (_runModelCollection == null)
                {
                    _runModelCollection = new FunctionalTestCaseRunModelCollection();
                }
                return _runModelCollection;
            }
            set
            {
                _runModelCollection = value;
                OnPropertyChanged<FunctionalTestCaseRunModelCollection>(() => RunModelCollection);
            }
        }

        /// <summary>
        /// Gets the ViewErrorMessage DelegateCommand
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                {
                    // The command passes its parameter to ViewErrorMessageAction, which accepts
                    // run models, test case models or plain strings.
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                }

                return _ViewErrorMessageCommand;
            }
        }

        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                // Builds a fixed 850 x 640 modal window, centred on the main window, whose content
                // sits in a scroll viewer.
                var cntrl = new ScrollViewer();
                var wind = new RadWindow();
                wind.Header = header;
                wind.Height = 640;
                wind.Width = 850;
                wind.Owner = Application.Current.MainWindow;
                wind.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wind.ResizeMode = ResizeMode.NoResize;
                // In text mode the content is shown in a wrapping TextBox. In the shown code the
                // only caller passes true.
                if (isText)
                {
                    var txt = new TextBox
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    txt.Height = 600;
                    txt.Width = 800;
                    cntrl.Content = txt;
                }
                else
                {
                    try
                    {
                        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                        // Otherwise the content is parsed as XML for the tree viewer. If LoadXml
                        // throws, the catch shows the raw text instead.
                        xmlDoc.LoadXml(xml);
                        wind.Height = 640;
                        var xmlcnt = new Selvivik.CommonControls.Views.XMLViewer
                        {
                            xmlDocument = xmlDoc
                        };
                        cntrl.Content = xmlcnt;
                    }
                    catch
                    {
                        var txt = new TextBox
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };
                        txt.Height = 600;
                        txt.Width = 800;
                        cntrl.Content = txt;
                    }
                }
                wind.Content = cntrl;
                // ShowDialog blocks until the user closes the window. The caller's busy indicator
                // therefore stays on while the message is open.
                wind.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void ViewErrorMessageAction(object item)
        {
            BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
            try
            {
                var log = string.Empty;
                // The log is taken from a run model, a test case model, or the string itself. Any
                // other type leaves it empty.
                if (item is FunctionalTestCaseRunModel)
                {
                    var runModel = (FunctionalTestCaseRunModel)item;
                    log = runModel.RunLog;
                }
                else if (item is FunctionalTestCaseModel)
                {
                    var runModel = (FunctionalTestCaseModel)item;
                    log = runModel.RunLog;
                }
                else if (item is string)
                {
                    log = (item.ToString());
                }
                // An empty log shows a "no message" alert for model items. An empty string closes
                // silently, since it has no model to report on.
                if (string.IsNullOrEmpty(log))
                {
                    if (!(item is string))
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    return;
                }
                ViewXml(true, log, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The finally block also runs on the early return, so the busy state is cleared in
                // every case.
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        public FunctionalTestCaseRunModel SelectedRunModel
        {
            get
            {
                if (_selectedRunModel == null)
                {
                    // Falls back to the first run model without raising change notifications or
                    // calling OnSelectedTestCaseChanged. Reading the property alone does not
                    // rebuild the hosted view.
                    _selectedRunModel = RunModelCollection.FirstOrDefault();
                }
                return _selectedRunModel;
            }
            set
            {
                _selectedRunModel = value;
                OnPropertyChanged<FunctionalTestCaseRunModel>(() => SelectedRunModel);
                // Every assignment rebuilds the hosted test case view, even when the same model is
                // assigned again.
                OnSelectedTestCaseChanged();
            }
        }

        /// <summary>
        /// content control will load the view inside run tab
        /// </summary>
        public ContentControl TestCaseHostControl
        {
            get
            {
                // Set by OnSelectedTestCaseChanged. It is cleared by "Run" explorer events,
                // refreshes and a null selection.
                return _testCaseHostControl;
            }
            set
            {
                _testCaseHostControl = value;
                OnPropertyChanged<ContentControl>(() => TestCaseHostControl);
            }
        }

        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                {
                    // Created on first read. During a run it is replaced by the running Switch or
                    // Get task's own BusyModel, so the bound indicator follows that task.
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged<IsBusyModel>(() => BusyModel);
            }
        }

        /// <summary>
        /// cancellation token used to stop the test css suite execution
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    // Created on first read if nothing was assigned. RunAction assigns a new
                    // source for every run, so a Stop from an earlier run does not cancel the next
                    // one.
                    _Task_Canceller = new CancellationTokenSource();
                }

                return _Task_Canceller;
            }

            set
            {
                _Task_Canceller = value;
                OnPropertyChanged<CancellationTokenSource>(() => Task_Canceller);
            }
        }

        /// <summary>
        /// returns a collection of reachable BI connections.
        /// </summary>
        public BIModelCollection BIContextCollection
        {
            get
            {
                // Returns the Tableau children of the first tree root. With no roots, it returns
                // an empty collection.
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    return new BIModelCollection(TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.TABLEAU).ToList());
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Selected BI connection to be used for execution.
        /// </summary>
        public BIModel SelectedBIConnection
        {
            get
            {
                // The first read after loading caches the plan's connection. Changing TestPlan
                // later does not update the cached value.
                if (_selectedBIConnection == null)
                {
                    _selectedBIConnection = TestPlan.BIModel;
                }
                return _selectedBIConnection;
            }
            set
            {
                _selectedBIConnection = value;
            }
        }

        /// <summary>
        /// stop command enabled or not
        /// </summary>
        public bool IsStopEnable
        {
            get
            {
                // True only during a run's execution phase. StopAction and RunAction's finally
                // block clear it.
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged<bool>(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get
            {
                // The "Run Again" explorer event checks this flag before starting a run.
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged<bool>(() => IsRunEnable);
            }
        }

        /// <summary>
        /// this property opens and close stop command bar
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    // StopAction cancels the current run's token; running work stops at its next
                    // cancellation check.
                    _stopCommand = new Common.Command.DelegateCommand(StopAction);
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// collection of embedded browsers used for execution
        /// </summary>
        public ObservableCollection<CefBrowserView> EmbededBrowserCollection
        {
            get
            {
                // Null until the first CefSharp browser is created in GetBrowserInstanceFromPool.
                // It is reset to null before each run.
                return _embededBrowserCollection;
            }
            set
            {
                _embededBrowserCollection = value;
                OnPropertyChanged<ObservableCollection<CefBrowserView>>(() => EmbededBrowserCollection);
            }
        }

        public int BrowsersTabSelectedIndex
        {
            get
            {
                // GetBrowserInstanceFromPool sets it to the last added browser, so the newest
                // browser tab is shown.
                return _browsersTabSelectedIndex;
            }
            set
            {
                _browsersTabSelectedIndex = value;
                OnPropertyChanged<int>(() => BrowsersTabSelectedIndex);
            }
        }

        /// <summary>
        /// Naviagtion command to load previous or next screens
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    // The string parameter is "Next" or "Back"; NavigationAction handles both.
                    _navigationCommand = new Common.Command.DelegateCommand<string>(NavigationAction);
                }

                return _navigationCommand;
            }
        }

        /// <summary>
        /// Execute run command to run test cases.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    // The command parameter is ignored by RunAction.
                    _runCommand = new Common.Command.DelegateCommand<object>(RunAction);
                }
                return _runCommand;
            }
        }

        /// <summary>
        /// Opens the workbook mapping control.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand OpenWorkbookMappingCommand
        {
            get
            {
                if (_openWorkbookMappingCommand == null)
                {
                    _openWorkbookMappingCommand = new Common.Command.DelegateCommand(OpenWorkbookMappingAction);
                }
                return _openWorkbookMappingCommand;
            }
        }

        /// <summary>
        /// Gets open TestCase Designer Comman to open test case designer.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new Common.Command.DelegateCommand<object>(OpenAction);
                }
                return _openCommand;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Navigation actions, When click on next, it will load run screen where as when click on back, it will load action filters screen.
        /// </summary>
        /// <param name="item">clicked navigation command</param>
        public async void NavigationAction(object item)
        {
            // While busy in client mode, an alert is shown and navigation is refused. In server
            // mode, navigation continues even when busy.
            if (BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow

                });
                return;
            }

            try
            {
                BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // "Next" goes to Results and "Back" to Add Views, with IsBack recording the
                // direction. Any other value publishes the step unchanged. A null item throws, is
                // caught and is logged.
                if (item.Equals("Next"))
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    CurrentStep.NavigateToName = "Results";
                }
                else if (item.Equals("Back"))
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                    CurrentStep.NavigateToName = "Add Views";
                }
                // Publishing the step through the event aggregator triggers the navigation to
                // NavigateToName.
                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Changes the content of the TestCaseHostControl when the test case in the observable collection is selected
        /// </summary>
        private void OnSelectedTestCaseChanged()
        {
            // With no selection, the hosted view is cleared, so nothing uses a run model that is
            // no longer there.
            if (SelectedRunModel == null)
            {
                TestCaseHostControl = null;
                return;
            }
            // The benchmark test case is the object RunAction executes, so the hosted view shows
            // live task states.
            var TestCase = (FunctionalTestCaseModel)SelectedRunModel.BenchmarkTestCase;
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestCase, TestCase);
            CurrentStep.Parameters.SetParameterValue("IsRun", true);
            // These values go into the shared Parameters bag that the created views read.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);

            // Dashboards, detected by report type or by the Tableau object's type, get a
            // TestCaseHostView. RunAction calls Update_Run_Status on that view to refresh task
            // states.
            if (TestCase.ReportType == BIModelType.Dashboard || ((TableauObject)TestCase.BiObject).Type == BIModelType.Dashboard)
            {
                TestCaseHostView view = new TestCaseHostView(CurrentStep.Parameters);
                TestCaseHostControl = view;
                return;
            }

            // Other objects get a WorkbookAssertionsView on a new step with back/next hidden. Id 1
            // and the test case name identify this step, and it shares the same Parameters object.
            var step = new ProgressBarItem();
            step.Id = 1;
            step.Text = TestCase.Name;
            step.Back = Visibility.Collapsed;
            step.Next = Visibility.Collapsed;
            step.Parameters = CurrentStep.Parameters;
            TestCaseHostControl = new WorkbookAssertionsView(step);
        }

        /// <summary>
        /// Verify cancellation token to get cancellation request or not.
        /// </summary>
        /// <returns>cancellation token state.</returns>
        private bool VerifyCancellationToken()
        {
            bool resultValue = false;
            if (this.Task_Canceller != null)
            {
                // Returns whether Stop has been requested for the current run. It is polled
                // between test cases and between tasks.
                return this.Task_Canceller.IsCancellationRequested;
            }
            return resultValue;
        }

        private static List<BIModel> GetDistinctBIUsers(List<FunctionalTestCaseRunModel> Models)
        {
            // Collects the distinct connection Ids of the benchmark test cases, skipping those
            // without a connection.
            List<int> ids = Models.Select(r => (FunctionalTestCaseModel)r.BenchmarkTestCase).Where(d => d.BIConnection != null).Select(s => s.BIConnection.Id).Distinct().ToList();
            List<BIModel> lst = new List<BIModel>();
            try
            {
                foreach (int item in ids)
                {
                    // For each Id, the first connection object found is kept. For example,
                    // connections with Ids 5, 5 and 7 give two models: the first object with Id 5,
                    // then the one with Id 7.
                    BIModel single_row = Models.Select(r => (FunctionalTestCaseModel)r.BenchmarkTestCase).Where(m => m.BIConnection != null && m.BIConnection.Id == item).Select(s => s.BIConnection).FirstOrDefault();
                    if (single_row != null)
                        lst.Add(single_row);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return lst;
        }

        private void DisposeBrowserInstanceCollection()
        {
            if (EmbededBrowserCollection != null && EmbededBrowserCollection.Count > 0)
            {
                // The collection is set to null on the UI thread because the browser tabs are
                // bound to it.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    EmbededBrowserCollection = null;
                });
            }
        }

        /// <summary>
        /// get or create browser instance for Browser Task
        /// </summary>
        /// <param name="functionalTC"> test case</param>
        /// <param name="_model"> BI model</param>
        private void GetBrowserInstanceFromPool(FunctionalTestCaseModel functionalTC, BIModel _model)
        {
            // Browsers are created only in client mode when the connection selects CefSharp. When
            // a pool for the test case's UniqueKey is already active, nothing is created.
            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
            {
                var hasPool = BrowserObjectPoolManager.Instance.HasActivePool(functionalTC.UniqueKey);
                if (!hasPool)
                {
                    CefBrowserView _browserControl = null;
                    BrowserProcess _process = null;
                    var browserCookies = _model.GetCookiesList();
                    // The first selected task's object path becomes the content URL for building
                    // the dashboard URL. A test case without selected tasks throws here.
                    var ft = functionalTC.SelectedTasksCollection.First();
                    var dataService = new TableauDataService();
                    var jsManager = new TableauJSApiManager();
                    _model.tableau_content_url = ft.BiObject.Path;
                    string dashboardUrl = dataService.ConstructDashboardUrl(_model);
                    jsManager.AddApiParameters(new ApiParameters(dashboardUrl, string.Empty, 1000, false, ResponseData.ColumnIndex), null, true);
                    // The visualization URL is read from row 0, column 1 of the JS API manager's
                    // data table, after AddApiParameters fills it.
                    string vizualisationUrl = jsManager.dataTable.Rows[0][1].ToString();
                    string cookieUrl = string.Empty;
                    // The cookie URL is the part of the connection URL before "signin", or the
                    // whole URL if "signin" does not occur. A trailing slash is then ensured.
                    cookieUrl = _model.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                    if (!cookieUrl.EndsWith("/"))
                    {
                        cookieUrl += "/";
                    }
                    // For example, a URL "base/signin" gives "base/projects", or
                    // "base/site/Sales/projects" when the display namespace is "Sales". A display
                    // namespace of "DEFAULT", in any case and with surrounding spaces, counts as
                    // no site.
                    if (string.IsNullOrEmpty(_model.Bi_namespace.Trim()))
                    {
                        cookieUrl += "projects";
                    }
                    else
                    {
                        var ns = _model.Bi_namespace_display;
                        if (ns.ToUpper().Trim() == "DEFAULT")
                        {
                            ns = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(ns))
                        {
                            cookieUrl += $"site/{_model.Bi_namespace_display.Trim()}/projects";
                        }
                        else
                        {
                            cookieUrl += "projects";
                        }
                    }

                    AutoResetEvent waitHandle = new AutoResetEvent(false);

                    // The browser process and view are created on the UI thread. WPF controls
                    // belong to their dispatcher thread, and the collection they are added to is
                    // bound to the UI.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        _process = new BrowserProcess(vizualisationUrl, cookieUrl, browserCookies, functionalTC.UniqueKey, false, waitHandle, true, null);
                        _browserControl = _process.GetPoolingResource();
                        if (EmbededBrowserCollection == null)
                        {
                            EmbededBrowserCollection = new ObservableCollection<CefBrowserView>();
                        }
                        EmbededBrowserCollection.Add(_browserControl);
                    });

                    // Selects the tab of the browser just added, so it is visible while the test
                    // case runs.
                    BrowsersTabSelectedIndex = EmbededBrowserCollection.Count - 1;

                    if (_browserControl != null && !_browserControl.IsResourceInitialized)
                    {
                        Logger4Net.Write(LogLevel.Debug, "Browser not initialized");
                        // Waits at most two seconds for the browser to initialize. If it is still
                        // not ready, execution continues anyway.
                        SpinWait.SpinUntil(() => _browserControl.IsResourceInitialized, TimeSpan.FromSeconds(2));
                    }

                    if (_process != null)
                    {
                        _process.Dispose();
                    }
                }
            }
        }

        #endregion Private Methods

        /// <summary>
        /// gets the user BI connection for the given server
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                // Looked up again on each read, so it follows the current SelectedBIConnection's
                // Mapping.
                return TreeModelData.Instance.GetUserCollection(SelectedBIConnection.Mapping);
            }
        }

        /// <summary>
        /// preform the pre execution work before calling execute on testcase
        /// </summary>
        /// <param name="obj">on which we call function </param>
        public async void RunAction(object obj)
        {
            bool isRunConnectionError = false;
            // A run is refused while another busy operation is active in client mode.
            if ((BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer))
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try
            {
                var ids = new List<BIModel>();
                // Clears the displayed run models on the UI thread before the explorer is updated,
                // so the explorer first receives an empty list.
                ApplicationDispatcher.Instance.Dispatch(() => RunModelCollection = new FunctionalTestCaseRunModelCollection());
                BusyModel.SetBusyIndicator(true, "Checking Connection");
                await Task.Run(() =>
                {
                    UpdateExplorerItems();
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // With view mappings and a target workbook, the session of the plan's second BI
                // model is checked. Without a second model, no session check is made. Otherwise
                // the selected connection is checked for users that match the plan's user name.
                if (Settings.RunViewsMapping != null && Settings.RunViewsMapping.Count > 0 && Settings.TargetWorkbook != null)
                {
                    if (TestPlan.BIModelTwo != null)
                    {
                        ids = TreeModelData.Instance.GetUserCollection(TestPlan.BIModelTwo.Mapping).Where(u => u.ActualUserName == TestPlan.BIModelTwo.ActualUserName).ToList();
                        bool is_Connected = true;
                        // The session check runs on a background thread and is chosen by software
                        // type. An unlisted type leaves is_Connected true, so the run proceeds.
                        await Task.Run(async () =>
                        {
                            if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                is_Connected = await BIServiceContext.Instance.CheckBISession(ids);
                            }
                            else if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                is_Connected = await SAPBOServiceContext.Instance.CheckBISession(ids);
                            }
                            else if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                is_Connected = await CognosServiceContext.Instance.CheckBISession(ids);
                            }
                            else if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                is_Connected = await TableauServiceContext.Instance.CheckBISession(ids, false);
                            }
                            else if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                is_Connected = await BIPublisherServiceContext.Instance.CheckBISession(ids);
                            }
                            else if (TestPlan.BIModelTwo.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                is_Connected = await MicroStrategyServiceContext.Instance.CheckBISession(ids);
                            }
                        });
                        // On a failed session check, the busy state is cleared and the method
                        // returns. The finally block still re-enables Run and notifies the
                        // explorer.
                        if (!is_Connected)
                        {
                            BusyModel.SetBusyIndicator(false);
                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                            return;
                        }
                    }
                }
                else
                {
                    ids = UserCollection.Where(u => u.ActualUserName == TestPlan.BIModel.ActualUserName).ToList();
                    bool is_Connected = true;
                    await Task.Run(async () =>
                    {
                        if (SelectedBIConnection.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            is_Connected = await BIServiceContext.Instance.CheckBISession(ids);
                        }
                        else if (SelectedBIConnection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            is_Connected = await SAPBOServiceContext.Instance.CheckBISession(ids);
                        }
                        else if (SelectedBIConnection.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            is_Connected = await CognosServiceContext.Instance.CheckBISession(ids);
                        }
                        else if (SelectedBIConnection.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            is_Connected = await TableauServiceContext.Instance.CheckBISession(ids, false);
                        }
                        else if (SelectedBIConnection.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            is_Connected = await BIPublisherServiceContext.Instance.CheckBISession(ids);
                        }
                        else if (SelectedBIConnection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            is_Connected = await MicroStrategyServiceContext.Instance.CheckBISession(ids);
                        }
                    });
                    if (!is_Connected)
                    {
                        BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                        return;
                    }
                }

                BusyModel.SetBusyIndicator(true, "Preparing Testcases for Run");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                IsRunEnable = false;
                // Builds the run models from fresh database copies of the selected test cases.
                // UpdateExplorerItems then shows them in the explorer.
                PrepareRunCollection();

                UpdateExplorerItems();

                ids = GetDistinctBIUsers(RunModelCollection.ToList());
                IsStopEnable = true;
                // A new cancellation source for each run, so a Stop from an earlier run does not
                // cancel this one.
                Task_Canceller = new CancellationTokenSource();
                Boolean IsLicense = !GlobalSharedData.Instance.IsServer ? TrialValidator.Instance.HasLicKey : true;

                // Only run models whose run copy is selected are executed. An empty list shows an
                // alert in client mode, and the finally block restores the UI.
                var models = RunModelCollection.Where(d => ((FunctionalTestCaseModel)d.RunTestCaseModel).IsSelected).ToList();

                if (models.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            BusyModel.SetBusyIndicator(false);
                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                        });
                    }

                    return;
                }

                int TP_Run_Id = 0;

                try
                {
                    // Every model starts as Waiting. The wait loop after the parallel phase counts
                    // Waiting models until each has finished or Stop is requested.
                    models.ForEach(t => t.Status = RunStatus.Waiting);
                    DisposeBrowserInstanceCollection();

                    timer.Start();
                    // A non-zero server run id reuses that existing run record and updates it.
                    // Otherwise a new test plan run record is created and its id used.
                    if (GlobalSharedData.Instance.Server_runid == 0)
                    {
                        TP_Run_Id = await Selvivik.TestPlans.BIFunctionalTestPlan.Data.DBHelper.CreateTestPlanRun(TestPlan.BIModel, TestPlan);
                    }
                    else
                    {
                        TP_Run_Id = GlobalSharedData.Instance.Server_runid;
                        DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, RunModelCollection, TP_Run_Id);
                    }

                    #region previous code

                    currentrun_id = TP_Run_Id;
                    ConcurrentQueue<string> _availableKeys = new ConcurrentQueue<string>();
                    List<string> _inUseKeys = new List<string>();
                    // A ParallelRunCount of 0 is treated as 1. For example, 3 allows up to three
                    // test cases at once.
                    var poolsize = Settings.ParallelRunCount == 0 ? 1 : Settings.ParallelRunCount;
                    ParallelOptions po = new ParallelOptions() { MaxDegreeOfParallelism = poolsize, CancellationToken = Task_Canceller.Token };

                    // One GUID key is queued for each parallel slot. A test case takes a key as
                    // its UniqueKey and returns it in its finally block, so no more than the pool
                    // size of keys are out at a time.
                    for (int i = 0; i < po.MaxDegreeOfParallelism; i++)
                    {
                        Guid guid = Guid.NewGuid();
                        _availableKeys.Enqueue(guid.ToString());
                    }

                    // The delay counter is shared by all parallel test cases. Before each task,
                    // the thread sleeps id seconds, then id grows by FTPDelay. With FTPDelay 4,
                    // the first task waits 0 s, the next 4 s, then 8 s, and so on. A missing or
                    // non-numeric setting parses to 0, since TryParse writes 0 on failure.
                    int id = 0;
                    int FTPDelay = 4;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["FTPDelay"].ToString(), out FTPDelay);

                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });

                    // The parallel loop runs inside a started task, so the awaiting UI thread
                    // stays free while test cases execute.
                    await Task.Factory.StartNew(() =>
                    {
                        try
                        {
                        Parallel.ForEach(models, po, (runModel, loopstate) =>
                        {
                            // A test case that starts after Stop breaks the loop. The cancelled
                            // ParallelOptions token then ends Parallel.ForEach with the
                            // OperationCanceledException caught below.
                            if (VerifyCancellationToken())
                            {
                                loopstate.Break();
                                return;
                            }
                            runModel.StartTime = DateTime.Now;
                            runModel.EndTime = DateTime.Now;
                            runModel.Status = RunStatus.Running;
                            BusyModel.SetBusyIndicator(true, "Loading ...");
                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                            var functionalTC = (FunctionalTestCaseModel)runModel.BenchmarkTestCase;
                            try
                            {
                                // Links the run model to this plan run before its own run record
                                // is created.
                                runModel.TestplanRunId = TP_Run_Id;
                                runModel.TestplanId = TestPlan.Id;
                                // Every test case in the run shares this same Settings instance.
                                functionalTC.Settings = Settings;
                                DBHelper.Create_TC_Run(runModel, TestPlan.BIModel, TestPlan);
                                string uniqueKey = string.Empty;
                                _availableKeys.TryDequeue(out uniqueKey);
                                _inUseKeys.Add(uniqueKey);
                                // Without a key, the test case is marked Failed and skipped. Its
                                // finally block still runs.
                                if (string.IsNullOrEmpty(uniqueKey))
                                {
                                    functionalTC.Status = RunStatus.Failed;
                                    functionalTC.RunLog = "Testcase Id is null.";
                                    return;
                                }
                                // The benchmark case and its run copy take the same key, which
                                // also names the browser pool in GetBrowserInstanceFromPool.
                                functionalTC.ChangeUniqueKey(uniqueKey);
                                ((FunctionalTestCaseModel)runModel.RunTestCaseModel).ChangeUniqueKey(uniqueKey);
                                if (functionalTC.BIConnection == null)
                                {
                                    functionalTC.BIConnection = TestPlan.BIModel;
                                }
                                // The static lock lets only one test case create a browser at a
                                // time.
                                lock (resourceLock)
                                {
                                    GetBrowserInstanceFromPool(functionalTC, functionalTC.BIConnection);
                                }
                                // Resets every selected task to Waiting before the task loop
                                // starts.
                                foreach (var task in functionalTC.SelectedTasksCollection.ToList())
                                {
                                    task.Status = RunStatus.Waiting;
                                }
                                if (TestCaseHostControl != null)
                                {
                                    if (functionalTC.ReportType == BIModelType.Dashboard || ((TableauObject)functionalTC.BiObject).Type == BIModelType.Dashboard)
                                        (this.TestCaseHostControl as TestCaseHostView).Update_Run_Status(runModel.BenchmarkTestCase);
                                }
                                var colection = functionalTC.SelectedTasksCollection;
                                // Tasks run one after another in collection order. Cancellation is
                                // checked before each task, so a task already running completes.
                                foreach (var TestCaseTask in colection)
                                {
                                    if (VerifyCancellationToken())
                                    {
                                        break;
                                    }
                                    TestCaseTask.Status = Selvivik.ArchitectedInterfaces.RunStatus.Running;
                                    if (this.TestCaseHostControl != null)
                                    {
                                        if (functionalTC.ReportType == BIModelType.Dashboard || ((TableauObject)functionalTC.BiObject).Type == BIModelType.Dashboard)
                                            (this.TestCaseHostControl as TestCaseHostView).Update_Run_Status(runModel.BenchmarkTestCase);
                                    }

                                    // Switch and Get tasks carry their own busy model. The view's
                                    // indicator is bound to that model while the task runs.
                                    switch (TestCaseTask.Type)
                                    {
                                        case FunctionalTaskType.Switch:
                                            BusyModel = ((SwitchTaskModel)TestCaseTask).BusyModel;
                                            break;

                                        case FunctionalTaskType.Get:
                                            BusyModel = ((GetTaskModel)TestCaseTask).BusyModel;
                                            break;

                                        default:
                                            break;
                                    }

                                    TestCaseTask.Testcase = functionalTC;
                                    Thread.Sleep(id * 1000);

                                    id = id + FTPDelay;
                                    Logger4Net.Write(LogLevel.Debug, "Main Waited for : " + id * 1000 + "");

                                    // Blocks this worker thread on the task's async Execute, so
                                    // tasks of one test case never overlap.
                                    TestCaseTask.Execute(ExecutionMode.Run).GetAwaiter().GetResult();

                                    var pdfWaitTime = 0;
                                    // In server mode, the thread waits FunctionalPDFRunWaitTime
                                    // seconds after each task. A missing or invalid setting gives
                                    // no wait.
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["FunctionalPDFRunWaitTime"].ToString(), out pdfWaitTime);
                                    if (GlobalSharedData.Instance.IsServer)
                                    {
                                        // need to give some time to PDF renderer to render the PDF
                                        Thread.Sleep(pdfWaitTime * 1000);
                                    }

                                    // Switch and Get tasks settle their own status after
                                    // execution, before their results are saved.
                                    switch (TestCaseTask.Type)
                                    {
                                        case FunctionalTaskType.Switch:
                                            ((SwitchTaskModel)TestCaseTask).TaskStatus_Finalize();
                                            break;

                                        case FunctionalTaskType.Get:
                                            ((GetTaskModel)TestCaseTask).TaskStatus_Finalize();
                                            break;

                                        default:
                                            break;
                                    }

                                    // Saves the task's run record, then refreshes the dashboard
                                    // view. Job and rule rows follow only for tasks that were not
                                    // skipped.
                                    DBHelper.Insert_Task_Run_Details(runModel, TestPlan.BIModel, TestCaseTask);
                                    if (this.TestCaseHostControl != null)
                                    {
                                        if (functionalTC.ReportType == BIModelType.Dashboard || ((TableauObject)functionalTC.BiObject).Type == BIModelType.Dashboard)
                                            (this.TestCaseHostControl as TestCaseHostView).Update_Run_Status(runModel.BenchmarkTestCase);
                                    }
                                    if (TestCaseTask.Status != RunStatus.Skipped)
                                    {
                                        switch (TestCaseTask.Type)
                                        {
                                            case FunctionalTaskType.Switch:
                                                var switchTask = TestCaseTask as SwitchTaskModel;
                                                // Only Switch jobs that are selected and have
                                                // non-empty Data are saved.
                                                foreach (var job in switchTask.SubTaskCollection.Where(p => p.IsSelected && p.Data != null && p.Data.Length > 0).ToList())
                                                {
                                                    DBHelper.Insert_Job_Run_Details(runModel, TestPlan.BIModel, TestCaseTask, job);
                                                }
                                                break;

                                            case FunctionalTaskType.Get:
                                                var getTask = TestCaseTask as GetTaskModel;
                                                foreach (var job in getTask.SubTaskCollection.Where(p => p.IsSelected && p.Data != null && p.Data.Length > 0).ToList())
                                                {
                                                    DBHelper.Insert_Job_Run_Details(runModel, TestPlan.BIModel, TestCaseTask, job);
                                                }

                                                // Selected worksheet jobs are saved even without
                                                // data. Each is cast to DataJob, and every entry in
                                                // its rule history gets its own row.
                                                foreach (var job in getTask.WorksheetTaskcollection.Where(p => p.IsSelected).ToList())
                                                {
                                                    DBHelper.Insert_Job_Run_Details(runModel, TestPlan.BIModel, TestCaseTask, job);
                                                    foreach (var rule in ((DataJob)job).RulesRunHistory)
                                                    {
                                                        DBHelper.Insert_Data_Rule_Run_Details(runModel, TestPlan.BIModel, TestCaseTask, job, rule);
                                                    }
                                                }
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                }
                                var fun = functionalTC.SelectedTasksCollection.Where(t => !t.Status.Equals(RunStatus.Cancelled)).Count();
                                // Derives the test case status from its tasks. The status and log
                                // are then copied to the run model and saved.
                                functionalTC.Finalize_Status();

                                runModel.Status = functionalTC.Status;
                                runModel.RunLog = functionalTC.RunLog;

                                DBHelper.Update_TC_Run(runModel, TestPlan.BIModel);
                            }
                            catch (Exception ex)
                            {
                                // A failing test case is marked Error with the exception message
                                // and saved. The remaining test cases continue.
                                Logger4Net.WriteException(ex);
                                runModel.Status = RunStatus.Error;
                                runModel.RunLog = ex.Message;
                                DBHelper.Update_TC_Run(runModel, TestPlan.BIModel);
                            }
                            finally
                            {
                                // Always returns the key to the queue, so another test case can
                                // take the slot.
                                runModel.EndTime = DateTime.Now;

                                _availableKeys.Enqueue(functionalTC.UniqueKey);
                                _inUseKeys.Remove(functionalTC.UniqueKey);
                            }
                        });
                        }
                        catch (OperationCanceledException oce)
                        {
                            // Stop ends the loop once the running test cases are done. Those not
                            // started stay Waiting; the browsers are still released and the run saved.
                            Logger4Net.WriteException(oce);
                        }
                    });
                    var run_count = 0;
                    // Counts models that are still Running, NotExecuted or Waiting.
                    run_count = RunModelCollection.Where(r => r.Status == RunStatus.Running || r.Status == RunStatus.NotExecuted || r.Status == RunStatus.Waiting).Count();
                    await Task.Run(() =>
                    {
                        // Polls every five seconds until no model is still pending, or until Stop
                        // is requested, which leaves unstarted models Waiting.
                        while (run_count > 0 && !VerifyCancellationToken())
                        {
                            BusyModel.SetBusyIndicator(true, "Loading ...");
                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                            Thread.Sleep(5000);
                            run_count = RunModelCollection.Where(r => r.Status == RunStatus.Running || r.Status == RunStatus.NotExecuted || r.Status == RunStatus.Waiting).Count();
                        }
                    });

                    // Each queued key is used to clear its Selenium driver pool. A failure for one
                    // key is logged and the rest are still cleared.
                    while (_availableKeys.TryDequeue(out string _key))
                    {
                        var key = _key;
                        try
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(key);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                    }

                    // Writes the final statuses of all run models to the plan run record.
                    DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, RunModelCollection, TP_Run_Id);

                    // Sets the backing field directly, so the first model becomes the selection
                    // without rebuilding the hosted view. The collection holds at least the
                    // executed models here.
                    _selectedRunModel = RunModelCollection.First();

                    #endregion previous code
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);// log it and continue the execution
                    // Even after an unexpected failure, the plan run record is updated with
                    // whatever statuses were reached.
                    DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, RunModelCollection, TP_Run_Id);
                }
            }
            catch (OperationCanceledException oce)
            {
                isRunConnectionError = true;
                Logger4Net.Write(LogLevel.Error, $"{TestPlan.Name} Test Plan Execution Aborted");
                Logger4Net.WriteException(oce);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after every exit path, including the early returns. It stops the timer,
                // re-enables Run, hides Stop and tells the explorer the step can execute again.
                timer.Stop();
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                // Re-raises the collection change so bindings refresh statuses that changed on
                // worker threads.
                OnPropertyChanged<FunctionalTestCaseRunModelCollection>(() => RunModelCollection);
                IsRunEnable = true;
                ExplorerEventArgs args;
                args = new ExplorerEventArgs { PlanId = TestPlan.Id, Name = CurrentStep.Text, Items = null, Operation = ExplorerOperation.Set, CanExecute = true };
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                EventsHandler.RaiseOnManageExplorerItems(this, args);
                IsStopEnable = false;
                BusyModel.SetBusyIndicator(false);
            }
        }

        public async Task SaveRunData()
        {
            bool IsBusySet = true;
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // Writes Settings back into the plan as JSON with automatic type names, then
                // updates the run record of the latest run.
                TestPlan.Settings = JsonConvert.SerializeObject(Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, RunModelCollection, currentrun_id);
                Logger4Net.Write(LogLevel.Debug, $"{TestPlan.Name} updated. runId:{currentrun_id}");
            }
            catch (Exception ex)
            {
                // Failures are logged with a stored message, and the busy state is still cleared
                // in the finally block.
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (IsBusySet)
                {
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                }
            }
        }

        private void PrepareRunCollection()
        {
            try
            {
                // Starts from an empty collection on the UI thread. Test cases come from the
                // database, so edits not yet saved are not part of the run.
                ApplicationDispatcher.Instance.Dispatch(() => RunModelCollection = new FunctionalTestCaseRunModelCollection());
                BusyModel.SetBusyIndicator(true, "Preparing Testcases for Run");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                List<ExplorerItem> explorerItems;
                explorerItems = new List<ExplorerItem>();
                FunctionalTestCaseModelCollection runTestCases = Selvivik.TestPlans.BIFunctionalTestPlan.Data.DBHelper.LoadTestCases(TestPlan.BIModel, TestPlan);
                if (runTestCases != null)
                {
                    foreach (var tc in runTestCases.Where(t => t.IsSelected))
                    {
                        // Selected test cases whose connection Id or user differs from the
                        // selected connection are moved onto it, with its user collection.
                        if (tc.BIConnection.Id != SelectedBIConnection.Id || tc.BIConnection.ActualUserName != SelectedBIConnection.ActualUserName)
                        {
                            tc.UserCollection = UserCollection;
                            tc.BIConnection = SelectedBIConnection;
                        }
                    }
                    foreach (var tc in runTestCases.Where(t => t.IsSelected))
                    {
                        BusyModel.SetBusyIndicator(true, "Preparing Testcases for Run");
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                        Guid myuuid = Guid.NewGuid();
                        explorerItems.Add(new ExplorerItem { Header = tc.Name, PreviewHeader = tc.Name });
                        // A JSON round trip with type names gives an independent deep copy. It
                        // becomes the run copy (RunTestCaseModel), while tc stays the benchmark
                        // case that RunAction executes.
                        var tempTestCase = JsonConvert.SerializeObject(tc, new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, TypeNameHandling = TypeNameHandling.All });
                        FunctionalTestCaseModel newTestPlanCase = new FunctionalTestCaseModel();
                        newTestPlanCase = JsonConvert.DeserializeObject<FunctionalTestCaseModel>(tempTestCase, new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, TypeNameHandling = TypeNameHandling.All });

                        newTestPlanCase.BIConnection = SelectedBIConnection;
                        // The copied tasks still point at the copied test case, so their
                        // back-reference is reset to the copy.
                        foreach (var item in newTestPlanCase.SelectedTasksCollection)
                        {
                            item.Testcase = newTestPlanCase;
                        }
                        // With mappings and a target workbook, the benchmark case is retargeted
                        // after the copy is made. The run copy keeps the original objects.
                        if (Settings.RunViewsMapping != null && Settings.RunViewsMapping.Count > 0)
                        {
                            if (Settings.TargetWorkbook != null)
                            {
                                var target_Object = Settings.TargetWorkbook;
                                var targetbiconnections = TreeModelData.Instance.GetUserCollection(TestPlan.BIModelTwo.Mapping);
                                BIModel tbiconnection = new BIModel();

                                // The target connection is looked up by the second site name if
                                // one is set, otherwise by the second model's namespace. It is
                                // null when nothing matches.
                                if (!string.IsNullOrEmpty(TestPlan.Site_Name_Two))
                                {
                                    tbiconnection = targetbiconnections.Where(r => r.Bi_namespace == TestPlan.Site_Name_Two).FirstOrDefault();
                                }
                                else
                                {
                                    tbiconnection = targetbiconnections.Where(r => r.Bi_namespace == TestPlan.BIModelTwo.Bi_namespace).FirstOrDefault();
                                }
                                if (tc.IsWorkbookTestCase == false)
                                {
                                    // A view test case uses the mapping with the same Id. Without
                                    // one, the test case keeps its source objects.
                                    var mapping = Settings.RunViewsMapping.Where(m => m.Id == tc.Id);
                                    var foundMapping = mapping.FirstOrDefault();
                                    if (foundMapping != null)
                                    {
                                        var mapping1 = foundMapping;
                                        var biConnection = mapping1.TargetConnection;
                                        // A mapping without a target connection gets the second
                                        // model's Id and uses the looked-up connection.
                                        if (biConnection == null)
                                        {
                                            (mapping1 as ViewsMappingModel).Target_ConnectionId = TestPlan.BIModelTwo.Id;
                                            biConnection = tbiconnection;
                                        }
                                        // TargetWorkbook is updated with this mapping's view id
                                        // and path, so it carries the values of the last mapped
                                        // test case.
                                        target_Object.ViewId = (mapping1 as ViewsMappingModel).Target_ViewId;
                                        target_Object.Path = (mapping1 as ViewsMappingModel).TargetPath;
                                        tc.BIConnection = biConnection;
                                        // The test case's Tableau object and every selected task
                                        // are pointed at the target path, site, workbook and view.
                                        TableauObject target = (TableauObject)tc.BiObject;
                                        target.Path = target_Object.Path;
                                        target.RestApiPath = target_Object.RestApiPath;
                                        target.SiteId = target_Object.SiteId;
                                        target.WorkBookId = target_Object.WorkBookId;
                                        target.ViewId = target_Object.ViewId;
                                        foreach (var ftask in tc.SelectedTasksCollection)
                                        {
                                            ftask.BiObject = target;
                                        }
                                    }
                                }
                                else
                                {
                                    // A workbook test case takes the target workbook's path, ids
                                    // and tag, but keeps its own view id.
                                    tc.BIConnection = tbiconnection;
                                    TableauObject target = (TableauObject)tc.BiObject;
                                    target.Path = target_Object.Path;
                                    target.RestApiPath = target_Object.RestApiPath;
                                    target.SiteId = target_Object.SiteId;
                                    target.WorkBookId = target_Object.WorkBookId;
                                    target.Tag = target_Object.Tag;
                                    foreach (var ftask in tc.SelectedTasksCollection)
                                    {
                                        ftask.BiObject = target;
                                    }
                                }
                            }
                        }

                        FunctionalTestCaseRunModel runModel = new FunctionalTestCaseRunModel()
                        {
                            Name = tc.Name,
                            BenchmarkTestCase = tc,
                            RunTestCaseModel = newTestPlanCase,
                            Description = tc.Description
                        };

                        // Each run model is added on the UI thread because the collection is bound
                        // to the view.
                        if (newTestPlanCase.IsSelected)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => RunModelCollection.Add(runModel));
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
        /// used to stop the execution
        /// </summary>
        private void StopAction()
        {
            // Cancels the run's token. Each test case and task stops at its next check, and
            // pending test cases stay Waiting.
            if (Task_Canceller != null)
            {
                Task_Canceller.Cancel(); // activates the cancellation of all tasks registered with this token soruce.
            }
            // The busy indicator stays on until RunAction's finally block clears it when the run
            // ends.
            BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
            IsStopEnable = false;
        }

        /// <summary>
        /// Gets the run selected jobs
        /// </summary>
        /// <param name="TestCaseTask"></param>
        /// <returns></returns>
        private List<JobBase> GetSelectedJobs(IFunctionalTask TestCaseTask)
        {
            List<JobBase> Jobs = new List<JobBase>();
            // For Open, Get and Switch tasks, returns the selected jobs and replaces the task's
            // sub-task collection with only those. The unselected jobs are dropped from the task.
            switch (TestCaseTask.Type)
            {
                case FunctionalTaskType.Open:
                    OpenTaskModel openTask = (OpenTaskModel)TestCaseTask;
                    var jobs = openTask.SubTaskCollection.Where(j => j.IsSelected);
                    Jobs.AddRange(jobs);
                    openTask.SubTaskCollection = new ObservableCollection<JobBase>(jobs);
                    break;

                case FunctionalTaskType.Get:
                    GetTaskModel getTask = (GetTaskModel)TestCaseTask;
                    var jobs1 = getTask.SubTaskCollection.Where(j => j.IsSelected);
                    Jobs.AddRange(jobs1);
                    getTask.SubTaskCollection = new ObservableCollection<JobBase>(jobs1);
                    break;

                case FunctionalTaskType.Switch:
                    SwitchTaskModel switchTask = (SwitchTaskModel)TestCaseTask;
                    var jobs2 = switchTask.SubTaskCollection.Where(j => j.IsSelected);
                    Jobs.AddRange(jobs2);
                    switchTask.SubTaskCollection = new ObservableCollection<JobBase>(jobs2);
                    break;

                // Other task types return an empty list and are left unchanged.
                default:
                    break;
            }

            return Jobs;
        }

        private void OpenWorkbookMappingAction()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "modelId = " + modelId);
                // The mappings are placed in the step parameters before the control gets the step
                // and its view model loads.
                CurrentStep.Parameters.SetParameterValue("Mappings", Settings.RunViewsMapping);
                RunViewsMapping control = new RunViewsMapping();
                control.InitializeViewSource();
                control.SetCurrentStep(CurrentStep);
                control.DataSource.OnViewModelLoaded();
                RunMappingsViewModel viewModel = (RunMappingsViewModel)control.DataSource;
                viewModel.OnMappingClose += _mappingViewModel_OnMappingClose;
                // The add handler saves the settings when the mapping view reports unsaved data,
                // and it unsubscribes itself after one matching event.
                EventsHandler.OnAdd += EventsHandler_OnAddMapping;
                // Assigning the control raises PropertyChanged, which shows the mapping view.
                MappingControl = control;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void _mappingViewModel_OnMappingClose(object sender, CommonEventArgs e)
        {
        }

        private void UpdateExplorerItems()
        {
            ExplorerEventArgs args;
            // Publishes the current run models to the explorer under this step's name. When called
            // on a worker thread, it reads the collection from that thread.
            args = new ExplorerEventArgs { PlanId = TestPlan.Id, Name = CurrentStep.Text, Items = RunModelCollection.ToList(), Operation = ExplorerOperation.Set };
            EventsHandler.RaiseOnManageExplorerItems(this, args);
        }

        private async void OpenAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    // Only run models are handled. The model is published to the explorer and then
                    // selected, which rebuilds the hosted view.
                    if (obj is FunctionalTestCaseRunModel)
                    {
                        FunctionalTestCaseRunModel result = obj as FunctionalTestCaseRunModel;
                        ExplorerEventArgs args;
                        args = new ExplorerEventArgs { PlanId = TestPlan.Id, Name = CurrentStep.Text, Items = result, Operation = ExplorerOperation.Set };
                        EventsHandler.RaiseOnManageExplorerItems(this, args);
                        SelectedRunModel = result;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
