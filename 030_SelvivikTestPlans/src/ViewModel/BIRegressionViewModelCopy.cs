/*
 * Holds the bindable state and commands for a test-plan screen that works with BI models,
 * dashboards, run history, charts and user statistics. Each public property either keeps a backing
 * field and raises a change notification, or reads through to shared sources such as
 * TreeModelData.Instance and Settings. Commands are built on first read and wrap handler methods
 * of this class, so a view keeps getting the same command instance. Several setters cascade:
 * TestPlan is copied to TestPlan_Details and refreshes group selection, BIModel writes through to
 * TestPlan, and the statistics selectors trigger reloads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        /// <summary>
        /// System.Timers.Timer raises its Elapsed event on a thread-pool thread rather than on the
        /// UI thread.
        /// </summary>
        System.Timers.Timer timer;

        private IsBusyModel _Is_BusyModel;
        /// <summary>
        /// The getter creates the model on first read, so bindings never get null. Assigning null
        /// through the setter only lasts until the next read, which builds a fresh IsBusyModel.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_BusyModel == null)
                {
                    _Is_BusyModel = new IsBusyModel();
                }
                return _Is_BusyModel;
            }
            set
            {
                _Is_BusyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        bool _isNext;
        public bool IsNext
        {
            get
            {
                return _isNext;
            }
            set
            {
                _isNext = value;
                OnPropertyChanged(() => IsNext);
            }
        }

        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                return _testPlanSteps;
            }
            set
            {
                // This is a reference check only. Assigning the current instance again does
                // nothing, but a different collection with the same items still raises the
                // notification. Changes to items inside the collection are reported by the
                // ObservableCollection itself.
                if (_testPlanSteps == value)
                {
                    return;
                }
                _testPlanSteps = value;
                this.OnPropertyChanged(() => TestPlanSteps);
            }
        }

        private DelegateCommand<string> _testPlanCommand;

        public DelegateCommand<string> TestPlanCommand
        {
            get
            {
                // Created on first read and then cached, so every binding shares one command. The
                // string command parameter from the view is passed to TestPlanStepAction.
                if (this._testPlanCommand == null) this._testPlanCommand = new DelegateCommand<string>(TestPlanStepAction);
                return this._testPlanCommand;
            }
        }

        private DelegateCommand<string> _navigationCommand;

        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                // Uses the same lazy pattern as TestPlanCommand. The string parameter goes to
                // NavigationAction.
                if (this._navigationCommand == null) this._navigationCommand = new DelegateCommand<string>(NavigationAction);
                return this._navigationCommand;
            }
        }
        public TestPlan TestPlan
        {
            get
            {
                return _testPlan;
            }
            // The setter raises no change notification for TestPlan itself. It stores the plan,
            // mirrors it into TestPlan_Details, then calls SetGroupsSelection, so group selection
            // is worked out after the details already hold the new plan.
            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
                SetGroupsSelection();
            }
        }

        public BIModelCollection BICollection
        {
            get
            {
                // Returns the Children of the first root in the shared tree. When the tree is
                // empty, a new empty collection is built on every read, so two reads then return
                // different instances.
                if (TreeModelData.Instance.Collection.Count > 0)
                    return TreeModelData.Instance.Collection.FirstOrDefault().Children;
                else
                    return new BIModelCollection();
            }
        }
        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
                // The change notification has already gone out by this point. TestPlan must be
                // non-null before a model is selected, or this write throws
                // NullReferenceException.
                TestPlan.BIModel = value;
                // Clearing the selection is still copied to TestPlan, but only a non-null model is
                // logged.
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Info, value.Name + " selected.");
                }
            }
        }

        private BIModelCollection _userCollection;
        public BIModelCollection UserCollection
        {
            get
            {
                // Computed on every read from BIModel.Mapping, so it needs a selected BIModel.
                // With none selected, reading this property throws.
                return TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
            }
        }

        public ProgressBarItem SelectedProgressItem
        {
            get
            {
                return _selectedProgressItem;
            }
            set
            {
                _selectedProgressItem = value;
                OnPropertyChanged(() => SelectedProgressItem);
            }
        }
        public DashboardModelCollection DashboardCollection
        {
            get
            {
                return _dashboardCollection;
            }
            set
            {
                _dashboardCollection = value;
                OnPropertyChanged(() => DashboardCollection);
            }
        }

        public DashboardRunHistoryCollection RunHistoryCollection
        {
            get
            {
                return _runHistoryCollection;
            }
            set
            {
                _runHistoryCollection = value;
                OnPropertyChanged(() => RunHistoryCollection);
            }
        }

        public DashboardsRunModelCollection DashboardsRunResultCollection
        {
            get
            {
                return _dashboardsRunResultCollection;
            }
            set
            {
                _dashboardsRunResultCollection = value;
                OnPropertyChanged(() => DashboardsRunResultCollection);
            }
        }

        private AccessGroupsModelCollection _groupsCollection;
        /// <summary>
        /// _groupsCollection has no initialiser, so this reads null until something assigns it.
        /// </summary>
        public AccessGroupsModelCollection GroupsCollection
        {
            get
            {
                return _groupsCollection;
            }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        private BIModelCollection _BICollectionOpt = null;
        public BIModelCollection BICollectionOpt
        {
            get
            {
                // Every read replaces the backing field with Settings.BICollection. A value
                // assigned through the setter is only seen by the change notification it raises,
                // and Settings must be set before this is read.
                _BICollectionOpt = Settings.BICollection;
                return _BICollectionOpt;
            }
            set
            {
                _BICollectionOpt = value;
                OnPropertyChanged(() => BICollectionOpt);
            }
        }

        private BIModel _SelectedModelOpt = null;
        public BIModel SelectedModelOpt
        {
            get
            {
                // Reading this property has a side effect. Each read pushes the current selection
                // into Settings.BIModel, and the read throws if Settings is null.
                Settings.BIModel = _SelectedModelOpt;
                return _SelectedModelOpt;
            }
            set
            {
                _SelectedModelOpt = value;
                OnPropertyChanged(() => SelectedModelOpt);
            }
        }


        /// <summary>
        /// BICollectionOpt and SelectedModelOpt both go through this object on every read.
        /// Replacing it changes what the first returns and where the second writes the selection.
        /// </summary>
        public DashboardSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Starts false, so the stop state begins disabled.
        /// </summary>
        bool _isStopEnable = false;
        public bool IsStopEnable
        {
            get
            {
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get
            {
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }


        private ChartModelCollection _chartCollection;
        /// <summary>
        /// _chartCollection has no initialiser, unlike the two chart collections further down,
        /// which are created lazily.
        /// </summary>
        public ChartModelCollection ChartCollection
        {
            get
            {
                return _chartCollection;
            }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => ChartCollection);
            }
        }

        public ChartModelCollection PieChartCollection
        {
            get
            {
                return _pieChartCollection;
            }
            set
            {
                _pieChartCollection = value;
                OnPropertyChanged(() => PieChartCollection);
            }
        }

        /// <summary>
        /// Setting the selection only raises a notification and reloads nothing by itself, unlike
        /// SelectedUser, SelectedDashboard and SelectedDashboardUser.
        /// </summary>
        public DashboardRunHistory SelectedRunHistory
        {
            get
            {
                return _selectedRunHistory;
            }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                // This uses the Telerik DelegateCommand rather than the Selvivik.Common one
                // imported as DelegateCommand, so the full name is required here.
                if (this._selectedRunHistoryChangeCommand == null) this._selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(OnRunHistorySelectionChanged);
                return this._selectedRunHistoryChangeCommand;
            }
        }

        public DashboardsRunModelCollection StatistcsRunModelCollection
        {
            get
            {
                return _statistcsRunModelCollection;
            }
            set
            {
                _statistcsRunModelCollection = value;
                OnPropertyChanged(() => StatistcsRunModelCollection);
            }
        }

        public List<string> StatisticsUsers
        {
            get
            {
                return _statisticsUsers;
            }
            set
            {
                _statisticsUsers = value;
                OnPropertyChanged(() => StatisticsUsers);
            }
        }

        private string _selectedUser;

        public string SelectedUser
        {
            get
            {
                // The getter turns a null or empty field into string.Empty and stores it, so reads
                // never return null.
                if (string.IsNullOrEmpty(_selectedUser))
                {
                    _selectedUser = string.Empty;
                }
                return _selectedUser;
            }
            set
            {
                _selectedUser = value;
                OnPropertyChanged(() => SelectedUser);
                // The reload runs after the notification on every assignment, including
                // re-assigning the same user. The raw value, which may be null, is what gets
                // passed.
                LoadSelectedUserStatistics(value);
            }
        }

        public List<string> AvailableDashboards
        {
            get
            {
                return _availableDashboards;
            }
            set
            {
                _availableDashboards = value;
                OnPropertyChanged(() => AvailableDashboards);
            }
        }

        private string _selectedDashboard;

        public string SelectedDashboard
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedDashboard))
                {
                    _selectedDashboard = string.Empty;
                }
                return _selectedDashboard;
            }
            set
            {
                _selectedDashboard = value;
                OnPropertyChanged(() => SelectedDashboard);
                // The current dashboard user is read through its getter, so it is never null. For
                // example, choosing dashboard "D1" before any user is chosen calls
                // LoadSelectedDashboardStatisticsDetails("D1", "").
                LoadSelectedDashboardStatisticsDetails(value, SelectedDashboardUser);
            }
        }

        public List<string> AvailableUsers
        {
            get
            {
                return _availableUsers;
            }
            set
            {
                _availableUsers = value;
                OnPropertyChanged(() => AvailableUsers);
            }
        }

        private string _selectedDashboardUser;

        public string SelectedDashboardUser
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedDashboardUser))
                {
                    _selectedDashboardUser = string.Empty;
                }
                return _selectedDashboardUser;
            }
            set
            {
                _selectedDashboardUser = value;
                OnPropertyChanged(() => SelectedDashboardUser);
                // This mirrors SelectedDashboard, so changing both selectors loads twice. Setting
                // the dashboard and then the user calls (newDashboard, oldUser) first and
                // (newDashboard, newUser) second.
                LoadSelectedDashboardStatisticsDetails(SelectedDashboard, value);
            }
        }


        ChartModelCollection _dashboardAvarageDataCollection;
        public ChartModelCollection DashboardAvarageDataCollection
        {
            get
            {
                // Created empty on first read, so a chart can bind before any data is loaded.
                // DashboardHistoryCollection below follows the same rule.
                if (_dashboardAvarageDataCollection == null)
                {
                    _dashboardAvarageDataCollection = new ChartModelCollection();
                }
                return _dashboardAvarageDataCollection;
            }
            set
            {
                _dashboardAvarageDataCollection = value;
                OnPropertyChanged(() => DashboardAvarageDataCollection);
            }
        }

        ChartModelCollection _dashboardHistoryCollection;
        public ChartModelCollection DashboardHistoryCollection
        {
            get
            {
                if (_dashboardHistoryCollection == null)
                {
                    _dashboardHistoryCollection = new ChartModelCollection();
                }
                return _dashboardHistoryCollection;
            }
            set
            {
                _dashboardHistoryCollection = value;
                OnPropertyChanged(() => DashboardHistoryCollection);
            }
        }

        private DelegateCommand<object> _addDashboardPagesCommand;

        public DelegateCommand<object> AddDashboardPagesCommand
        {
            get
            {
                // Commands typed on object receive the view's CommandParameter unconverted. Here
                // it reaches BrowseAndAddDashboardPages as an object.
                if (this._addDashboardPagesCommand == null) this._addDashboardPagesCommand = new DelegateCommand<object>(BrowseAndAddDashboardPages);
                return this._addDashboardPagesCommand;
            }
        }

        private DelegateCommand _addConnectionCommand;

        public DelegateCommand AddConnectionCommand
        {
            get
            {
                // Parameterless commands resolve to Selvivik.Common.Command.DelegateCommand
                // through the using alias at the top, not to the Telerik type.
                if (this._addConnectionCommand == null) this._addConnectionCommand = new DelegateCommand(AddConnectionAction);
                return this._addConnectionCommand;
            }
        }

        private DelegateCommand _saveCommand;

        public DelegateCommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null) this._saveCommand = new DelegateCommand(SaveAction);
                return this._saveCommand;
            }
        }

        private DelegateCommand _saveDataCommand;

        public DelegateCommand SaveDataCommand
        {
            get
            {
                // Kept separate from SaveCommand. This one runs SaveBenchmarkedData, while
                // SaveCommand runs SaveAction.
                if (this._saveDataCommand == null) this._saveDataCommand = new DelegateCommand(SaveBenchmarkedData);
                return this._saveDataCommand;
            }
        }
        private DelegateCommand _stopRunsCommand;

        public DelegateCommand StopRunsCommand
        {
            get
            {
                if (this._stopRunsCommand == null) this._stopRunsCommand = new DelegateCommand(StopRunsAction);
                return this._stopRunsCommand;
            }
        }

        private DelegateCommand _removeDashboardPagesCommand;

        public DelegateCommand RemoveDashboardPagesCommand
        {
            get
            {
                if (this._removeDashboardPagesCommand == null) this._removeDashboardPagesCommand = new DelegateCommand(RemoveDashboardPages);
                return this._removeDashboardPagesCommand;
            }
        }

        private DelegateCommand<object> _removeTestPlanRunsCommand;

        public DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get
            {
                if (this._removeTestPlanRunsCommand == null) this._removeTestPlanRunsCommand = new DelegateCommand<object>(RemoveTestPlanRuns);
                return this._removeTestPlanRunsCommand;
            }
        }

        private DelegateCommand _benchmarkDashboardsCommand;

        public DelegateCommand BenchmarkDashboardsCommand
        {
            get
            {
                // Like the other commands, it is built on first read and cached. It runs
                // BenchmarkAction with no parameter.
                if (this._benchmarkDashboardsCommand == null) this._benchmarkDashboardsCommand = new DelegateCommand(BenchmarkAction);
                return this._benchmarkDashboardsCommand;
            }
        }

        private DelegateCommand _importDashboardUrlsCommand;

        public DelegateCommand ImportDashboardUrlsCommand
        {
            get
            {
                if (this._importDashboardUrlsCommand == null) this._importDashboardUrlsCommand = new DelegateCommand(ImportDashboardUrls);
                return this._importDashboardUrlsCommand;
            }
        }

        private DelegateCommand _exportDashboardUrlsCommand;

        public DelegateCommand ExportDashboardUrlsCommand
        {
            get
            {
                if (this._exportDashboardUrlsCommand == null) this._exportDashboardUrlsCommand = new DelegateCommand(ExportDashboardUrls);
                return this._exportDashboardUrlsCommand;
            }
        }

        private DelegateCommand<object> _createOrViewBenchmarkCommand;

        public DelegateCommand<object> CreateOrViewBenchmarkCommand
        {
            get
            {
                // The object parameter from the view is handed as is to
                // CreateOrViewBenchmarkAction, the same way UpdateBenchmarkCommand passes its
                // parameter to UpdateBenchmarkAction.
                if (this._createOrViewBenchmarkCommand == null) this._createOrViewBenchmarkCommand = new DelegateCommand<object>(CreateOrViewBenchmarkAction);
                return this._createOrViewBenchmarkCommand;
            }
        }

        private DelegateCommand<object> _updateBenchmarkCommand;

        public DelegateCommand<object> UpdateBenchmarkCommand
        {
            get
            {
                if (this._updateBenchmarkCommand == null) this._updateBenchmarkCommand = new DelegateCommand<object>(UpdateBenchmarkAction);
                return this._updateBenchmarkCommand;
            }
        }

        private DelegateCommand _runCommand;

        public DelegateCommand RunCommand
        {
            get
            {
                // RunCommand runs RunAction with no parameter, alongside the IsRunEnable flag
                // exposed earlier.
                if (this._runCommand == null) this._runCommand = new DelegateCommand(RunAction);
                return this._runCommand;
            }
        }

        private DelegateCommand<object> _viewBenchmarkDataCommand;

        public DelegateCommand<object> ViewBenchmarkDataCommand
        {
            get
            {
                if (this._viewBenchmarkDataCommand == null) this._viewBenchmarkDataCommand = new DelegateCommand<object>(ViewBenchmarkData);
                return this._viewBenchmarkDataCommand;
            }
        }

        private DelegateCommand<object> _viewResultCommand;

        public DelegateCommand<object> ViewResultCommand
        {
            get
            {
                // ViewResultCommand and ViewDifferenceCommand each pass the view's object
                // parameter unconverted to their own handler.
                if (this._viewResultCommand == null) this._viewResultCommand = new DelegateCommand<object>(ViewResultAction);
                return this._viewResultCommand;
            }
        }

        private DelegateCommand<object> _viewDifferenceCommand;

        public DelegateCommand<object> ViewDifferenceCommand
        {
            get
            {
                if (this._viewDifferenceCommand == null) this._viewDifferenceCommand = new DelegateCommand<object>(ViewDifferenceAction);
                return this._viewDifferenceCommand;
            }
        }

        private DelegateCommand _refreshGroupsCommand;

        public DelegateCommand RefreshGroupsCommand
        {
            get
            {
                // The handler name RefreshGRoups is used as it stands. Group selection is also
                // refreshed separately through SetGroupsSelection whenever TestPlan is assigned.
                if (this._refreshGroupsCommand == null) this._refreshGroupsCommand = new DelegateCommand(RefreshGRoups);
                return this._refreshGroupsCommand;
            }
        }

        private DelegateCommand _scheduleCommand;

        public DelegateCommand ScheduleCommand
        {
            get
            {
                if (this._scheduleCommand == null) this._scheduleCommand = new DelegateCommand(Schedule);
                return this._scheduleCommand;
            }
        }

        private DelegateCommand _refreshRunHistoryCommand;

        public DelegateCommand RefreshRunHistoryCommand
        {
            get
            {
                // Runs RefreshSelectedRun with no parameter. It does not depend on
                // SelectedRunHistory being non-null at the point the command is created.
                if (this._refreshRunHistoryCommand == null) this._refreshRunHistoryCommand = new DelegateCommand(RefreshSelectedRun);
                return this._refreshRunHistoryCommand;
            }
        }
        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
        /// <summary>
        /// An ICollectionView wraps a source collection and adds a current item, sorting, filtering
        /// and grouping on top of it.
        /// </summary>
        ICollectionView _Parameters_Collection;
        private DelegateCommand<object> _EditParameters;

        #region navigation
        private ICollectionView notify;

        private DelegateCommand _saveNotifyCommand;
        #endregion
    }
}
