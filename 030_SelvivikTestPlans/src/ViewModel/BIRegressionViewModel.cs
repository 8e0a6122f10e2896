/*
 * Holds the state and lazily created bindable members of a WPF view model that schedules and runs
 * test plans, covering dashboards, benchmarks, run history and ALM connections. Most
 * reference-type properties build their backing object on first read, so bindings never see null
 * unless a caller assigns it. Their setters store the value and raise a change notification
 * through an expression lambda that names the property. The navigation and test-plan commands are
 * built once and route their string argument to TestPlanStepAction and NavigationAction.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Selvivik.Lib;
    using Selvivik.CommonControls.Views;
    using Selvivik.Entities;
    using Selvivik.Common.Command;
    using Selvivik.CommonControls.Model.Dashboard;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        private System.Timers.Timer timer;
        private System.Timers.Timer bm_timer;
        LabelView _labelControl;


        /// <summary>
        /// Backing field for Task_Canceller. It stays null until the property is first read, which
        /// then creates the source.
        /// </summary>
        CancellationTokenSource _Task_Canceller;
        IsBusyModel _Is_busyModel;
        bool _isNext;
        ObservableCollection<ProgressBarItem> _testPlanSteps;
        ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
        int _radwizard_selectedpageindex;

        DelegateCommand<string> _testPlanCommand;
        DelegateCommand<string> _navigationCommand;
        DelegateCommand<string> _startnavigationCommand;
        private DelegateCommand<object> _ViewTextCommand;
        BISoftwareTypeCollection _BISoftwareTypes_Selected;
        TestPlan _testPlan;
        Visibility _almConnection_Visibilty;
        ALMConnectionModel _SelectedALMConnection;
        DelegateCommand _browseCommand;
        BIModel _bIModel;
        BIModelCollection _userCollection;
        private DashboardModelCollection _dashboardCollection;
        DashboardRunHistoryCollection _runHistoryCollection;
        private DashboardsRunModelCollection _dashboardsRunResultCollection;
        AccessGroupsModelCollection _groupsCollection;
        BIModelCollection _BICollectionOpt;
        BIModel _SelectedModelOpt;
        private Selvivik.CommonControls.Model.Dashboard.DashboardSettings _settings;
        ChartModelCollection _chartCollection;
        ChartModelCollection _pieChartCollection;
        public Visibility _ALMVisibilty;
        string _Final_Status;
        /// <summary>
        /// Counts shown for each run status. Each count pairs by name with one of the check flags
        /// on the next line.
        /// </summary>
        int _All_Value, _Pass_Value, _Fail_Value, _Warning_Value, _Error_Value, _Running_Value;
        bool _Is_All_Checked, _Is_Pass_Checked, _Is_Fail_Checked, _Is_Warning_Checked, _Is_Error_Checked, _Is_Running_Checked;
        DelegateCommand<string> _resultsSelectionCommand;
        DashboardsRunModelCollection _statistcsRunModelCollection;
        List<string> _statisticsUsers;
        string _selectedUser;
        List<string> _availableDashboards;
        string _selectedDashboard;
        List<string> _availableUsers;
        string _selectedDashboardUser;
        private ChartModelCollection _dashboardAvarageDataCollection;
        private ChartModelCollection _dashboardHistoryCollection;
        /// <summary>
        /// Fully qualified because Selvivik.Common.Command, imported above, also supplies a type
        /// named DelegateCommand. The other command fields here use that imported type.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        private DelegateCommand<object> _addDashboardPagesCommand;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _saveDataCommand;
        private bool _isStopEnable;
        private DelegateCommand _stopCommand;
        private DelegateCommand _removeDashboardPagesCommand;
        private DelegateCommand<object> _removeTestPlanRunsCommand;
        private DelegateCommand _benchmarkDashboardsCommand;
        private DelegateCommand _importDashboardUrlsCommand;
        private DelegateCommand _exportDashboardUrlsCommand;
        private DelegateCommand<object> _createOrViewBenchmarkCommand;
        private DelegateCommand<object> _updateBenchmarkCommand;
        private DelegateCommand<object> _createOrViewSelectorsCommand;
        private DelegateCommand<object> _UpdateSelectorsCommand;
        private DelegateCommand<object> _createOrViewPromptBenchmarkCommand;
        private DelegateCommand<object> _updatePromptBenchmarkCommand;
        private DelegateCommand _runCommand;
        private DelegateCommand<object> _viewBenchmarkDataCommand;
        private DelegateCommand<object> _viewPromptsBenchmarkDataCommand;
        private DelegateCommand<object> _viewPromptsResultDataCommand;
        private DelegateCommand<object> _viewPromptsDataCommand;
        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        private DelegateCommand<object> _viewResultCommand;
        private DelegateCommand<object> _viewDifferenceCommand;
        private DelegateCommand<object> _viewPromptsDifferenceCommand;
        private DelegateCommand _refreshGroupsCommand;
        private DelegateCommand<object> _onScheduleOpenCommand;
        private DelegateCommand _refreshRunHistoryCommand;
        private DelegateCommand _refreshBenchmarkCommand;
        private DelegateCommand<object> _EditParameters;
        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
        private ICollectionView _Parameters_Collection;

        #region LabelControl
        /// <summary>
        /// Built on first read from whatever TestPlan holds at that moment and then cached. Later
        /// changes to TestPlan do not rebuild it. Assigning null makes the next read construct a
        /// fresh LabelView from the current TestPlan.
        /// </summary>
        public Selvivik.CommonControls.Views.LabelView LabelControl
        {
            get
            {
                if (_labelControl == null)
                {
                    _labelControl = new LabelView(this.TestPlan, null);
                }
                return _labelControl;
            }
            set
            {
                _labelControl = value;
                OnPropertyChanged(() => LabelControl);
            }
        }
        #endregion LabelControl

        #region Task_Canceller, to cancel when user click stop button
        /// <summary>
        /// Created on first read. A CancellationTokenSource stays cancelled once cancelled, so a
        /// later run needs this replaced. Assigning null makes the next read create a new,
        /// uncancelled source. Code that kept the old token still sees it as cancelled.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }
        #endregion Task_Canceller
        #region ColumnsToHide
        /// <summary>
        /// The setter raises a notification on every assignment, even when the string is unchanged.
        /// </summary>
        public string ColumnsToHide
        {
            get { return _columnsToHide; }
            set
            {
                _columnsToHide = value;
                OnPropertyChanged(() => ColumnsToHide);
            }
        }
        #endregion ColumnsToHide
        #region Is_BusyModel
        /// <summary>
        /// Created on first read, so bindings can use Is_BusyModel members without a null check.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        #endregion
        #region isNext
        /// <summary>
        /// The setter raises a notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsNext
        {
            get { return _isNext; }
            set
            {
                _isNext = value;
                OnPropertyChanged(() => IsNext); ;
            }
        }
        #endregion IsNext
        #region TestPlanSteps
        /// <summary>
        /// The getter never returns null because it creates an empty collection when needed. The
        /// setter compares references, so assigning the same instance raises nothing.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                }
                return _testPlanSteps; ;
            }
            set
            {
                // Assigning null passes this check when a collection is held. It raises a
                // notification, and the next read then returns a new empty collection, not null.
                if (_testPlanSteps != value)
                {
                    _testPlanSteps = value;
                    OnPropertyChanged(() => TestPlanSteps);
                }
            }
        }
        #endregion TestPlanSteps

        #region TestPlanSteps_Tab
        /// <summary>
        /// Same lazy pattern and reference check as TestPlanSteps, with a separate collection, so
        /// changes to one do not appear in the other.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
        {
            get
            {
                if (_testPlanSteps_Tab == null)
                {
                    _testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();
                }
                return _testPlanSteps_Tab; ;
            }
            set
            {
                if (_testPlanSteps_Tab != value)
                {
                    _testPlanSteps_Tab = value;
                    OnPropertyChanged(() => TestPlanSteps_Tab);
                }
            }
        }
        #endregion

        #region Radwizard_selectedpageindex
        /// <summary>
        /// Stored and announced without any range check. Keeping it within the wizard's page count
        /// is left to whoever sets it.
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex); ;
            }
        }
        #endregion Radwizard_selectedpageindex
        #region TestPlanCommand
        /// <summary>
        /// Created once and reused, so every binding shares one instance. The string command
        /// parameter is passed straight to TestPlanStepAction.
        /// </summary>
        public DelegateCommand<string> TestPlanCommand
        {
            get
            {
                if (_testPlanCommand == null)
                {
                    _testPlanCommand = new DelegateCommand<string>(TestPlanStepAction);
                }
                return _testPlanCommand;
            }
        }
        /// <summary>
        /// Created once on first read. It forwards the string command parameter to
        /// NavigationAction.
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
        #endregion TestPlanCommand

        /// <summary>
        /// Starts false and records whether disposal has already taken place for this instance.
        /// </summary>
        private bool disposed = false;
        private DelegateCommand<object> _OpenRunHistoryCommand;
        private DelegateCommand<object> _OpenRunCommand;
        private DelegateCommand<object> _OpenStatisticsCommand;
        private DelegateCommand<object> _OpenHomeActionCommand;
        private DelegateCommand _PropertiesCommand;
        private DSMenuItem _root;
        private DSMenuItem _SelectedDCITEM;
        private DelegateCommand<object> _TabSelectionCommand;
        private bool _from_properties;
        private ICollectionView notify;
        private DelegateCommand _saveNotifyCommand;
    }
}
