/*
 * View model for one step of a functional test plan that lists the plan's test cases. When the
 * view loads, it reads the TestPlan from CurrentStep's parameters, deserializes the plan's JSON
 * settings and loads test cases from the database if none are held yet. Each new collection is
 * pushed to the explorer through EventsHandler. Static events are then handled only when their
 * plan id matches TestPlan.Id: saves, explorer selection and added test cases. CurrentStep must be
 * assigned before OnViewModelLoaded runs, because loading, and any TestCaseCollection assignment,
 * read CurrentStep.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Views;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel : SelvivikViewModelBase, IViewModel
    {
        private bool _isStopEnable;
        private DelegateCommand _stopCommand;
        private bool _isRunEnable = true;
        private IsBusyModel _busyModel;
        private bool _showDetailTemplate = true;
        /// <summary>
        /// Starts as an empty TestPlan so the event handlers can compare TestPlan.Id before
        /// loading. RefreshModelLoaded can later replace it with null if the step parameter is not
        /// a TestPlan.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        private BIModel _selectedBIConnection;
        private BIModelCollection _userCollection;
        private FunctionalTestCaseModelCollection _testCaseCollection;
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        private BIModelCollection _tableauViewsCollection;
        private ObservableCollection<JobBase> _dataOptionsCollection;
        private FunctionalTestCaseModel _selectedTestCase;
        private System.Windows.Controls.ContentControl _testCaseHostControl;
        private byte[] _viewPreviewImage;
        private ProgressBarItem _currentStep;
        private FunctionalTestPlanSettings _settings;
        public System.Action<FunctionalTestCaseModel> ManageTestCaseDiagramDesignerXml;
        private DelegateCommand<string> _navigationCommand;
        private DelegateCommand<string> _saveCommand;
        private DelegateCommand<object> _selectAllCommand;
        private DelegateCommand<object> _addViewsCommand;
        private DelegateCommand<object> _deleteTestCaseCommand;
        private DelegateCommand<object> _createTestCasesCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _benchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _benchmarkSelectedCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _openCommand;
        private Telerik.Windows.Controls.DelegateCommand _HelpClickCommand;
        private ObservableCollection<CefBrowserView> _embededBrowserCollection;
        private int _browsersTabSelectedIndex;

        /// <summary>
        /// DataOption values left out when DataOptionsCollection builds its default job list.
        /// </summary>
        private Enum[] optionsToExclude = new Enum[] {
            DataOption.DMLTest,
            DataOption.SourceLoadTest,
            DataOption.Benchmark
        };

        /// <summary>
        /// Subscribes to static events, so this instance hears events raised for every plan. Each
        /// handler filters by TestPlan.Id itself.
        /// </summary>
        public TestCasesViewModel()
        {
            EventsHandler.OnFTTestCaseSave += EventsHandler_OnFunctionalTestCaseSave;
            EventsHandler.ExplorerItemChanged += EventsHandler_ExplorerItemChanged; ;
            EventsHandler.OnAddFunctionalTestCase += EventsHandler_OnAddFunctionalTestCase;
        }

        /// <summary>
        /// Handles two cases. If e.Plan's text equals this plan's Id and the name is "Add Views",
        /// it runs SaveAction(null). Otherwise, if the sender is a TestPlan with the same Id,
        /// e.Plan is parsed as an int and passed to SaveTestCases. A null e in the second case, or
        /// a non-numeric e.Plan such as "abc", throws; the catch only logs it.
        /// </summary>
        private void EventsHandler_OnFunctionalTestCaseSave(object sender, CommonEventArgs e)
        {
            try
            {
                if (e != null && e.Plan != null && e.Plan.ToString() == TestPlan.Id.ToString() && e.Name == "Add Views")
                {
                    this.SaveAction(null);
                }
                else if (sender != null && sender is TestPlan)
                {
                    var plan = sender as TestPlan;
                    if (plan.Id == this.TestPlan.Id && !string.IsNullOrEmpty(e.Plan.ToString()))
                    {
                        this.SaveTestCases(Convert.ToInt32(e.Plan.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The "Add Views" entry clears the hosted test-case control instead of selecting a test
        /// case. Other names are matched against TestCaseCollection by exact Name, and if names
        /// repeat, the first match is used.
        /// </summary>
        private void EventsHandler_ExplorerItemChanged(object sender, ExplorerEventArgs e)
        {
            try
            {
                if (e != null && e.PlanId == this.TestPlan.Id)
                {
                    if (e.Name == "Add Views")
                    {
                        this.TestCaseHostControl = null;
                        return;
                    }
                    var item = (from x in this.TestCaseCollection
                                where x.Name == e.Name
                                select x).FirstOrDefault();
                    if (item != null)
                    {
                        if (item is FunctionalTestCaseModel)
                        {
                            // Going through the property setter also runs
                            // OnSelectedTestCaseChanged.
                            this.SelectedTestCase = item;
                        }
                        else
                        {
                            this.OpenAction(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public void DisposeViewModel()
        {
        }

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set { _isStopEnable = value; OnPropertyChanged(() => IsStopEnable); }
        }

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set { _isRunEnable = value; OnPropertyChanged(() => IsRunEnable); }
        }

        public DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new DelegateCommand(StopAction);
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Cancels the running work through Task_Canceller when one exists. It then shows "Stopping
        /// ..." and disables Stop so it cannot be pressed twice. The busy indicator and busy cursor
        /// are switched on here and are not switched off in this method.
        /// </summary>
        private void StopAction()
        {
            if (Task_Canceller != null)
            {
                Task_Canceller.Cancel();
            }
            BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });
            this.IsStopEnable = false;
        }

        /// <summary>
        /// The order matters. Checked-item preservation is enabled before the collection can be
        /// replaced, and RefreshModelLoaded must load from the database before the empty check.
        /// Checking first would create new test cases even for plans that already have saved ones.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            TestCaseCollection.PreserveCheckedItemsEnabled = true;
            CollapseProgressBarViewAction();
            RaiseProgressBarEvents();
            RefreshModelLoaded();
            HandleEmptyTestCaseCollection();
        }

        /// <summary>
        /// Creates test cases only when nothing was loaded. Exceptions are logged, not rethrown.
        /// </summary>
        public void HandleEmptyTestCaseCollection()
        {
            try
            {
                if (TestCaseCollection.Count == 0)
                {
                    this.CreateTestCasesAction(null);
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        System.Timers.Timer bm_timer;
        /// <summary>
        /// Runs the check on a thread-pool thread and stops bm_timer once the collection is null or
        /// empty.
        /// </summary>
        private async void OnBMTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            await System.Threading.Tasks.Task.Run((Action)(() =>
            {
                if (TestCaseCollection != null && TestCaseCollection.Count > 0)
                {
                   
                }
                else
                {
                    bm_timer.Stop();
                }
            }));
        }

        /// <summary>
        /// Pulls the plan from the step parameters. A value that is not a TestPlan yields null
        /// through "as", and then nothing else here runs. The raw settings JSON is written back
        /// under ConstantNames.Settings before deserialization, so a parse failure still leaves the
        /// string available.
        /// </summary>
        public void RefreshModelLoaded()
        {
            TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            if (TestPlan != null)
            {
                SelectedBIConnection = TestPlan.BIModel;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                try
                {
                    this.TestCaseHostControl = null;
                    // TypeNameHandling.Auto reads "$type" entries from the JSON, and the
                    // TestCaseTypeBinder resolves those names to types.
                    this.Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder()
                    });
                    // Loads from the database only when the collection is empty, so repeated calls
                    // keep the existing in-memory test cases and their edits.
                    if (TestCaseCollection.Count == 0)
                    {
                        var testCases = DBHelper.LoadTestCases(SelectedBIConnection, TestPlan);
                        foreach (var r in testCases.Where(r => r.IsSelected))
                        {
                            // Only selected test cases are rebound. A case whose connection
                            // differs from the plan's in Id or ActualUserName gets the plan's
                            // connection and user list; unselected cases keep their stored
                            // connection.
                            if (r.BIConnection.Id != SelectedBIConnection.Id || r.BIConnection.ActualUserName != SelectedBIConnection.ActualUserName)
                            {
                                r.UserCollection = UserCollection;
                                r.BIConnection = SelectedBIConnection;
                            }
                        }
                        // Assigning through the property also sends the loaded list to the
                        // explorer.
                        TestCaseCollection = testCases;
                        var workBookTestCase = this.TestCaseCollection.Where(t => t.IsWorkbookTestCase).FirstOrDefault();
                        if (workBookTestCase != null)
                        {
                            // The preview image is the icon of the first workbook test case; it
                            // stays unchanged when there is none.
                            this.ViewPreviewImage = this.TestCaseCollection.Where(t => t.IsWorkbookTestCase).FirstOrDefault().BiObject.Icon;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                }
            }
        }


        public bool ShowDetailTemplate
        {
            get { return _showDetailTemplate; }
            set { _showDetailTemplate = value; OnPropertyChanged(() => ShowDetailTemplate); }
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

        public IsBusyModel BusyModel
        {
            get
            {
                if (this._busyModel == null)
                {
                    this._busyModel = new IsBusyModel();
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
        /// Rebuilt on every get: the Tableau children of the first tree root, or an empty
        /// collection when the tree has no roots.
        /// </summary>
        public BIModelCollection BIContextCollection
        {
            get
            {
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    return new BIModelCollection(TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.TABLEAU).ToList());
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Falls back lazily to the plan's BIModel. The setter raises no change notification.
        /// </summary>
        public BIModel SelectedBIConnection
        {
            get
            {
                if (this._selectedBIConnection == null)
                {
                    _selectedBIConnection = this.TestPlan.BIModel;
                }
                return _selectedBIConnection;
            }
            set
            {
                _selectedBIConnection = value;
            }
        }

        /// <summary>
        /// Computed on every get from the selected connection's Mapping, so it follows changes to
        /// SelectedBIConnection.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                return TreeModelData.Instance.GetUserCollection(SelectedBIConnection.Mapping);
            }
        }

        /// <summary>
        /// The setter sends the new list to the explorer before raising the change notification.
        /// </summary>
        public FunctionalTestCaseModelCollection TestCaseCollection
        {
            get
            {
                if (_testCaseCollection == null)
                {
                    _testCaseCollection = new FunctionalTestCaseModelCollection();
                }
                return _testCaseCollection;
            }

            set
            {
                _testCaseCollection = value;
                UpdateExplorerItems();
                OnPropertyChanged(() => TestCaseCollection);
            }
        }

        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                {
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                }
                return _ViewErrorMessageCommand;
            }
        }

        /// <summary>
        /// Shows text in a modal 850x640 window centred on the main window. With isText false, it
        /// tries to parse the text as XML for an XMLViewer, and falls back to a plain wrapped
        /// TextBox if parsing throws. ShowDialog blocks until the window closes.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer scrollViewer = new ScrollViewer();

                Telerik.Windows.Controls.RadWindow window = new Telerik.Windows.Controls.RadWindow();
                window.Header = header;
                window.Height = 640;
                window.Width = 850;
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.NoResize;
                if (isText)
                {
                    TextBox textBox = new TextBox
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    };
                    textBox.Height = 600;
                    textBox.Width = 800;
                    scrollViewer.Content = textBox;
                }
                else
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xml);
                        window.Height = 640;
                        XMLViewer viewer = new XMLViewer { xmlDocument = xmlDoc };
                        scrollViewer.Content = viewer;
                    }
                    catch
                    {
                        TextBox textBox = new TextBox
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        };
                        textBox.Height = 600;
                        textBox.Width = 800;
                        scrollViewer.Content = textBox;
                    }
                }
                window.Content = scrollViewer;
                window.ShowDialog();
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// Chooses the text to show from the RunLog of a run model or a test-case model, or from
        /// the item itself when it is a string. Any other type leaves the text empty.
        /// </summary>
        private void ViewErrorMessageAction(object item)
        {
            BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });
            try
            {
                string xml = string.Empty;
                if (item is FunctionalTestCaseRunModel)
                {
                    var x = (FunctionalTestCaseRunModel)item;
                    xml = x.RunLog;
                }
                else if (item is FunctionalTestCaseModel)
                {
                    var x = (FunctionalTestCaseModel)item;
                    xml = x.RunLog;
                }
                else if (item is string)
                {
                    xml = item.ToString();
                }

                // An empty message gives an alert only for model items. An empty string argument
                // returns silently, and the finally block still clears the busy state on that
                // early return.
                if (string.IsNullOrEmpty(xml))
                {
                    if (!(item is string))
                    {
                        var dialogParameters = new Telerik.Windows.Controls.DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        };
                        Telerik.Windows.Controls.RadWindow.Alert(dialogParameters);
                    }
                    return;
                }
                // Always opens in text mode, so the XML tree view is not used for messages.
                ViewXml(true, xml, "Message");
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }


        public BIModelCollection TableauViewsCollection
        {
            get
            {
                if (_tableauViewsCollection == null)
                {
                    _tableauViewsCollection = new BIModelCollection();
                }
                return _tableauViewsCollection;
            }

            set
            {
                _tableauViewsCollection = value;
                OnPropertyChanged(() => TableauViewsCollection);
            }
        }

        /// <summary>
        /// Regenerated whenever the field is null or empty, so assigning an empty collection
        /// produces the default list again on the next get. The default list holds one job per
        /// DataOption not in optionsToExclude, each created by DataJobFactory and marked selected.
        /// Building it in the getter raises no change notification.
        /// </summary>
        public ObservableCollection<JobBase> DataOptionsCollection
        {
            get
            {
                if (_dataOptionsCollection == null || (_dataOptionsCollection != null && _dataOptionsCollection.Count <= 0))
                {

                    ObservableCollection<JobBase> collection = new ObservableCollection<JobBase>();
                    foreach (DataOption item in Enum.GetValues(typeof(DataOption)).Cast<DataOption>().ToList())
                    {
                        if (!optionsToExclude.Contains(item))
                        {
                            collection.Add(DataJobFactory.CreateJob(item));
                        }
                    }

                    collection.ToList().ForEach(r => { r.IsSelected = true; });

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

        /// <summary>
        /// Sends the whole current collection as one AddRange under this plan's Id, with
        /// CurrentStep.Text as the name. The list is a snapshot, so later changes to the collection
        /// are not reflected until the next assignment.
        /// </summary>
        private void UpdateExplorerItems()
        {
            var args = new ExplorerEventArgs()
            {
                PlanId = TestPlan.Id,
                Name = this.CurrentStep.Text,
                Items = _testCaseCollection.ToList(),
                Operation = ExplorerOperation.AddRange
            };
            EventsHandler.RaiseOnManageExplorerItems(this, args);
        }

        /// <summary>
        /// The getter defaults to the first test case without running OnSelectedTestCaseChanged.
        /// Only assignments through the setter run it, before the change notification.
        /// </summary>
        public FunctionalTestCaseModel SelectedTestCase
        {
            get
            {
                if (_selectedTestCase == null && TestCaseCollection != null)
                {
                    _selectedTestCase = TestCaseCollection.FirstOrDefault();
                }
                return _selectedTestCase;
            }
            set
            {
                _selectedTestCase = value;
                OnSelectedTestCaseChanged();
                OnPropertyChanged(() => SelectedTestCase);
            }
        }

        public ContentControl TestCaseHostControl
        {
            get
            {
                return this._testCaseHostControl;
            }
            set
            {
                this._testCaseHostControl = value;
                OnPropertyChanged(() => TestCaseHostControl);
            }
        }

        public byte[] ViewPreviewImage
        {
            get { return _viewPreviewImage; }
            set
            {
                _viewPreviewImage = value;
                OnPropertyChanged(() => ViewPreviewImage);
            }
        }


        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }
        /// <summary>
        /// Lazily created with defaults, so it is never null even before RefreshModelLoaded
        /// deserializes the plan's settings.
        /// </summary>
        public FunctionalTestPlanSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new FunctionalTestPlanSettings();
                }
                return this._settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }
        /// <summary>
        /// Each command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return _navigationCommand;
            }
        }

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

        public DelegateCommand<Object> SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new DelegateCommand<Object>(SelectAllAction);
                }
                return _selectAllCommand;
            }
        }

        public DelegateCommand<Object> AddViewsCommand
        {
            get
            {
                if (_addViewsCommand == null)
                {
                    _addViewsCommand = new DelegateCommand<Object>(AddViewsAction);
                }
                return _addViewsCommand;
            }
        }
    }
}
