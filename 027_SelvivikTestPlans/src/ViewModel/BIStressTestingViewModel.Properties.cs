using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.Common.Behaviors;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using PageParameters = Selvivik.Entities.PageParameters;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The chart palette; run states and statuses take their brushes from it by position.
        /// </summary>
        private readonly string[] coloritems = { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926", "#FFE02D2D", "#FF8B5FBF", "#FFB0B0B0" };
        private Dictionary<eRun, SolidColorBrush> colors = new Dictionary<eRun, SolidColorBrush>();
        private Dictionary<eRunStatus, SolidColorBrush> colorsStatus;

        private Stopwatch _stopWatch = new Stopwatch();
        private string _message = string.Empty;
        private ChartModelCollection _SMCollection;
        private ChartStatusCollection _SCollection;

        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        public CancellationTokenSource Task_Canceller
        {
            get { return _Task_Canceller; }
            set { _Task_Canceller = value; }
        }

        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                // The plan's groups are the login user's, those the plan is mapped to selected, or
                // all of them while it is mapped to none.
                GroupsCollection = new AccessGroupsModelCollection(Selvivik.Data.TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
                AccessGroupsModelCollection mapped = value != null && value.Id != 0 && value.BIModel?.Repository != null ? Selvivik.Data.DBManager.GetTestPlanGroups(value) : new AccessGroupsModelCollection();
                foreach (AccessGroupsModel group in GroupsCollection)
                    group.IsSelected = mapped.Count == 0 || mapped.Any(g => g.GroupId == group.GroupId);
                OnPropertyChanged(() => TestPlan);
            }
        }

        public string Tab_Site
        {
            get { return _t_site; }
            set
            {
                _t_site = value;
                OnPropertyChanged(() => Tab_Site);
            }
        }

        public string Adv_Settings
        {
            get { return _Adv_Settings; }
            set
            {
                _Adv_Settings = value;
                OnPropertyChanged(() => Adv_Settings);
            }
        }

        private StressSettings _settings = new StressSettings();
        /// <summary>
        /// The plan's stress settings: users, admin user, parallel runs and the rest the run reads.
        /// </summary>
        public StressSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// The BI connection chosen for the plan: the plan's BIModel, which its save, dashboards
        /// and run use.
        /// </summary>
        public BIModel BIModelR
        {
            get { return BIModel; }
            set
            {
                BIModel = value;
                // A plan with no users yet takes the chosen connection's users (the admin user is
                // the first), as a plan opening with a connection does.
                if (value != null && Settings.UserCollection.Count <= 0)
                {
                    Settings.UserCollection = value.Children;
                }
                OnPropertyChanged(() => BIModelR);
            }
        }

        /// <summary>
        /// The BI connections of the connection tree.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                BIModel connections = Selvivik.Data.TreeModelData.Instance.BIConnections;
                if (connections == null || connections.Children == null)
                {
                    return new BIModelCollection();
                }
                return new BIModelCollection(connections.Children);
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps = new ObservableCollection<ProgressBarItem>();
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get { return _testPlanSteps; }
            set
            {
                _testPlanSteps = value;
                OnPropertyChanged(() => TestPlanSteps);
            }
        }

        private ProgressBarItem _selectedProgressItem;
        /// <summary>
        /// The wizard step shown.
        /// </summary>
        public ProgressBarItem SelectedProgressItem
        {
            get { return _selectedProgressItem; }
            set
            {
                _selectedProgressItem = value;
                // The Statistics step shows the chosen run's response times.
                if (value != null && value.Id == 5)
                    _ = LoadRunHistoryResultsAsync();
                OnPropertyChanged(() => SelectedProgressItem);
            }
        }

        public STMenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        public STMenuItem SelectedDCITEM
        {
            get { return _SelectedDCITEM; }
            set
            {
                _SelectedDCITEM = value;
                OnPropertyChanged(() => SelectedDCITEM);
            }
        }

        public bool IsNext
        {
            get { return _isNext; }
            set
            {
                _isNext = value;
                OnPropertyChanged(() => IsNext);
            }
        }

        public bool From_properties
        {
            get { return _from_properties; }
            set
            {
                _from_properties = value;
                OnPropertyChanged(() => From_properties);
            }
        }

        public IsBusyModel IsBuzySetting
        {
            get { return _isBuzySetting; }
            set
            {
                _isBuzySetting = value;
                OnPropertyChanged(() => IsBuzySetting);
            }
        }

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        private bool _isRunEnable = true;
        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        private Visibility _downloadVisibility = Visibility.Hidden;
        public Visibility DownloadVisibility
        {
            get { return _downloadVisibility; }
            set
            {
                _downloadVisibility = value;
                OnPropertyChanged(() => DownloadVisibility);
            }
        }

        /// <summary>
        /// The dashboards and reports of the plan.
        /// </summary>
        public StressModelCollection StressDataCollection
        {
            get { return _stressDataCollection; }
            set
            {
                _stressDataCollection = value;
                OnPropertyChanged(() => StressDataCollection);
            }
        }

        private StressRunResultCollection _resultsCollection = new StressRunResultCollection();
        /// <summary>
        /// The results of the run going on, as the users' sessions report them.
        /// </summary>
        public StressRunResultCollection resultsCollection
        {
            get { return _resultsCollection; }
            set { _resultsCollection = value; }
        }

        public StressRunResultCollection RunData
        {
            get { return _runData; }
            set
            {
                _runData = value;
                OnPropertyChanged(() => RunData);
            }
        }

        public StressRunResultCollection StressRunsCollection
        {
            get { return _stressRunsCollection; }
            set
            {
                _stressRunsCollection = value;
                OnPropertyChanged(() => StressRunsCollection);
            }
        }

        public StressTestRunHistoryCollection RunHistoryCollection
        {
            get { return _runHistoryCollection; }
            set
            {
                _runHistoryCollection = value;
                OnPropertyChanged(() => RunHistoryCollection);
            }
        }

        private StressTestRunHistory _selectedRunHistory;
        /// <summary>
        /// The run chosen in the run history.
        /// </summary>
        public StressTestRunHistory SelectedRunHistory
        {
            get { return _selectedRunHistory; }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
            }
        }

        public StressRunResultCollection RunHistoryData
        {
            get { return _runHistoryData; }
            set
            {
                _runHistoryData = value;
                OnPropertyChanged(() => RunHistoryData);
            }
        }

        public ChartModelCollection ChartCollection
        {
            get { return _chartCollection; }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => ChartCollection);
            }
        }

        public ChartModelCollection ChartModeCollection
        {
            get { return _chartModeCollection; }
            set
            {
                _chartModeCollection = value;
                OnPropertyChanged(() => ChartModeCollection);
            }
        }

        private ChartModelCollection _pieChartCollection = new ChartModelCollection();
        public ChartModelCollection PieChartCollection
        {
            get { return _pieChartCollection; }
            set
            {
                _pieChartCollection = value;
                OnPropertyChanged(() => PieChartCollection);
            }
        }

        private ChartStatusCollection _chartStatCollection = new ChartStatusCollection();
        public ChartStatusCollection ChartStatCollection
        {
            get { return _chartStatCollection; }
            set
            {
                _chartStatCollection = value;
                OnPropertyChanged(() => ChartStatCollection);
            }
        }

        private ChartStatusCollection _StatCollection = new ChartStatusCollection();
        public ChartStatusCollection StatCollection
        {
            get { return _StatCollection; }
            set
            {
                _StatCollection = value;
                OnPropertyChanged(() => StatCollection);
            }
        }

        private BarChartModelCollection _barChartCollection = new BarChartModelCollection();
        public BarChartModelCollection BarChartCollection
        {
            get { return _barChartCollection; }
            set
            {
                _barChartCollection = value;
                OnPropertyChanged(() => BarChartCollection);
            }
        }

        public RadObservableCollection<LineChartModel> BarChartData
        {
            get { return _barChartData; }
            set
            {
                _barChartData = value;
                OnPropertyChanged(() => BarChartData);
            }
        }

        private RadObservableCollection<LineChartModel> _lineChartCollection = new RadObservableCollection<LineChartModel>();
        /// <summary>
        /// The line chart's points of the run going on.
        /// </summary>
        public RadObservableCollection<LineChartModel> LineChartCollection
        {
            get { return _lineChartCollection; }
            set
            {
                _lineChartCollection = value;
                OnPropertyChanged(() => LineChartCollection);
            }
        }

        /// <summary>
        /// Raised when the run data the run view shows has changed.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnDataChange;

        public ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> RunHistoryColumnCollection
        {
            get { return _runHistoryColumnCollection; }
            set
            {
                _runHistoryColumnCollection = value;
                OnPropertyChanged(() => RunHistoryColumnCollection);
            }
        }

        public bool IsSettingsChecked
        {
            get { return _isSettingsChecked; }
            set
            {
                _isSettingsChecked = value;
                OnPropertyChanged(() => IsSettingsChecked);
            }
        }

        public string AvarageLoginTime
        {
            get { return _avarageLoginTime; }
            set
            {
                _avarageLoginTime = value;
                OnPropertyChanged(() => AvarageLoginTime);
            }
        }

        private BIModel _allConnectionCollection;
        /// <summary>
        /// The root of the BI connection tree the plan's connection is chosen from.
        /// </summary>
        public BIModel AllConnectionCollection
        {
            get { return _allConnectionCollection; }
            set
            {
                _allConnectionCollection = value;
                OnPropertyChanged(() => AllConnectionCollection);
            }
        }

        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        public int usersRunning
        {
            get { return _usersRunning; }
            set
            {
                _usersRunning = value;
                OnPropertyChanged(() => usersRunning);
            }
        }

        /// <summary>
        /// Opens the connections page to add a BI connection of the type the menu item names.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        private void AddConnectionAction(object obj)
        {
            var con = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault();
            if (con != null)
            {
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        con.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "TABLEAU":
                        con.BI_Type.softwareType = BISoftware.TABLEAU;
                        break;
                    case "BUSINESSOBJECTS":
                        con.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                    case "COGNOS":
                        con.BI_Type.softwareType = BISoftware.COGNOS;
                        break;
                    case "MICROSTRATEGY":
                        con.BI_Type.softwareType = BISoftware.MICROSTRATEGY;
                        break;
                    case "BI PUBLISHER":
                        con.BI_Type.softwareType = BISoftware.BI_PUBLISHER;
                        break;
                    case "POWER BI":
                        con.BI_Type.softwareType = BISoftware.POWER_BI;
                        break;
                }
                con.IsEnabled = true;
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                RadAlert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
            }
        }

        /// <summary>
        /// True when the event is for this plan and this plan's tab is the one selected; every open
        /// plan gets the same events.
        /// </summary>
        private bool IsThisPlanInSelectedTab(CommonEventArgs e)
        {
            TestPlan plan = e.Plan as TestPlan;
            TabModel tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            return plan != null && TestPlan != null && plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name;
        }

        /// <summary>
        /// Stops the run going on: no further run starts once the current one has finished.
        /// </summary>
        private void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            try
            {
                if (IsThisPlanInSelectedTab(e) && Task_Canceller != null)
                {
                    Task_Canceller.Cancel();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds the dashboards of the plan's connection.
        /// </summary>
        private void EventsHandler_OnAddTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(() => AddButtonFunction(BIModel));
            }
        }

        /// <summary>
        /// Removes the checked dashboards, off the UI thread: the removal dispatches its own UI work.
        /// </summary>
        private void EventsHandler_OnRemoveTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                System.Threading.Tasks.Task.Run(() => RemoveSelectedDashboards());
            }
        }

        private void EventsHandler_OnSearchTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(Search_Tableau);
            }
        }

        private void EventsHandler_OnImportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(Import_URLsFromText);
            }
        }

        private void EventsHandler_OnExportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(() => ExportDashboard(null));
            }
        }

        /// <summary>
        /// A dashboard's description or a run result's disposition edited for this plan.
        /// </summary>
        private void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            HandleDashboardUpdatedEvent(e);
        }

        /// <summary>
        /// The parameters edited for one dashboard of this plan (e.Id) are stored on it as a query
        /// string (name=value pairs joined by "&amp;", URL-encoded).
        /// </summary>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                if (IsThisPlanInSelectedTab(e) && e.Tag is ICollectionView)
                {
                    var parameters = ((ICollectionView)e.Tag).SourceCollection as IEnumerable<PageParameters>;
                    if (parameters == null)
                        return;
                    string queryParams = string.Join("&", parameters.Select(p => HttpUtility.UrlEncode(p.Parameter_Name) + "=" + HttpUtility.UrlEncode(p.Parameter_Value)));
                    StressModel model = StressDataCollection.Where(r => r.Id == e.Id).FirstOrDefault();
                    if (model != null)
                    {
                        model.Parameters = queryParams;
                        model.IsDirty = true;
                    }
                    OnPropertyChanged(() => StressDataCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// A parameter dialog's refresh for one of this plan's dashboards: the dialog's values are
        /// stored on the dashboard as they are on save.
        /// </summary>
        private void EventsHandler_OnRefreshParameters(object sender, CommonEventArgs e) => EventsHandler_OnParametersSave(sender, e);

        /// <summary>
        /// The plan's steps in order (properties, dashboards, run, run history, statistics), the
        /// run and run-history collections the run and its history fill, then the plan's event
        /// handling, timers and chart colours.
        /// </summary>
        public BIStressTestingViewModel()
        {
            AddStep(1, "Properties", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString(), new Views.StartView());
            AddStep(2, "Home", "Home", new Views.RunConfigView());
            AddStep(3, "Run", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(), new Views.RunView());
            AddStep(4, "Run History", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV252").ToString(), new Views.RunHistoryView());
            AddStep(5, "Statistics", "Statistics", new Views.StressRunReportView());
            StressRunsCollection = new StressRunResultCollection();
            RunHistoryCollection = new StressTestRunHistoryCollection();
            ChartCollection = new ChartModelCollection();
            ChartModeCollection = new ChartModelCollection();
            InitializeData();
        }

        /// <summary>
        /// The check before dashboards are saved or run: the plan's connection signs in (the
        /// dashboard browser's own models are marked changed); a failed sign-in or a stopped task
        /// ends the caller's step with an exception.
        /// </summary>
        private async Task Verify(List<StressModel> models, bool frombrowser)
        {
            Task_Canceller?.Token.ThrowIfCancellationRequested();
            Is_BusyModel.SetBusyIndicator(true, "Verifying ...");
            if (!await CheckBIUserSession())
            {
                throw new InvalidOperationException("The connection could not sign in to " + BIModel.Name + ".");
            }
            models.ForEach(m => m.IsDirty = m.IsDirty || frombrowser);
        }

        private void AddStep(int id, string tag, string text, UserControl control)
        {
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = id,
                Tab_id = id - 1,
                IsEnabled = true,
                IsSelected = id == 1,
                Tag = tag,
                Text = text,
                Control = control,
                Back = id == 1 ? Visibility.Collapsed : Visibility.Visible,
                Next = id == 5 ? Visibility.Collapsed : Visibility.Visible,
                Progress = id * 20
            });
        }

        /// <summary>
        /// Undoes InitializeData when the plan closes: the plan's events are no longer handled and
        /// the timers are stopped.
        /// </summary>
        private void UnInitializeData()
        {
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            EventsHandler.OnInitalize -= EventsHandler_OnInitalize;
            EventsHandler.OnParametersSave -= EventsHandler_OnParametersSave;
            EventsHandler.OnReplaceGridTextChanged -= EventsHandler_OnReplaceGridTextChanged;
            EventsHandler.OnRefreshParameters -= EventsHandler_OnRefreshParameters;
            EventsHandler.OnDescriptionSave -= EventsHandler_OnDescriptionSave;
            EventsHandler.OnAddTestCase -= EventsHandler_OnAddTestCase;
            EventsHandler.OnRemoveTestCase -= EventsHandler_OnRemoveTestCase;
            EventsHandler.OnSearchTestCase -= EventsHandler_OnSearchTestCase;
            EventsHandler.OnImportTestCase -= EventsHandler_OnImportTestCase;
            EventsHandler.OnExportTestCase -= EventsHandler_OnExportTestCase;
            EventsHandler.OnStopTestRun -= EventsHandler_OnStopTestRun;
            EventsHandler.OnSendEmail -= EventsHandler_OnSendEmail;
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= OnTimer;
            }
            if (refreshtimer != null)
            {
                refreshtimer.Stop();
                refreshtimer.Elapsed -= OnRefreshTimer;
            }
        }

        /// <summary>
        /// Moves the menu to the node named by the event's tag ("Home" is the root), and the plan to
        /// the step of that name, when the event is for this plan.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            TestPlan plan = e.Data as TestPlan;
            if (plan == null || TestPlan == null || plan.Id != TestPlan.Id || Root == null || e.Tag == null)
            {
                return;
            }
            string tag = e.Tag.ToString();
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                SelectedDCITEM = string.Equals(tag, Root.Header, StringComparison.OrdinalIgnoreCase)
                    ? Root
                    : Root.Children.Where(r => string.Equals(r.Header, tag, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                SelectedProgressItem = TestPlanSteps.Where(s => string.Equals(s.Tag, tag, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? SelectedProgressItem;
            });
        }

        /// <summary>
        /// The properties step's save for callers that do not wait for it.
        /// </summary>
        public async void SaveScreenOneAction_normal()
        {
            await SaveScreenOneAction();
        }

        /// <summary>
        /// True when the plan has a name and a BI connection, the fields the properties step
        /// requires.
        /// </summary>
        private bool Validate()
        {
            return TestPlan != null && !string.IsNullOrWhiteSpace(TestPlan.Name) && BIModel != null;
        }

        /// <summary>
        /// Starts the run-data save timer and the chart refresh timer.
        /// </summary>
        private void StartTimer()
        {
            timer.Start();
            refreshtimer.Start();
        }

        private void StopTimer()
        {
            timer.Stop();
            refreshtimer.Stop();
        }

        /// <summary>
        /// The save timer's tick: the run results gathered so far are saved.
        /// </summary>
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            SaveRefreshDataInBackground();
        }

        /// <summary>
        /// The refresh timer's tick: the charts are brought up to the run results gathered so far.
        /// </summary>
        private void OnRefreshTimer(object sender, ElapsedEventArgs e)
        {
            RefreshData();
        }

        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// Shows a message box over the plan, on the UI thread.
        /// </summary>
        private void RadAlert(string message)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                    Header = "Alert"
                });
            });
        }
    }
}
