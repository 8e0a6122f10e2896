using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The bound state of the upgrade plan's screens, over the backing fields declared in
    /// BIUpgradeViewModel.cs. Its lists are created on first read, so they are never null.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The plan edited on this screen.
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                // The plan the schedule panel schedules (SchedulerViewModelBase.StartScheduleJob).
                TestPlan_Details = value;
                OnPropertyChanged(() => TestPlan);
            }
        }

        /// <summary>
        /// The connection of the version upgraded from (the source).
        /// </summary>
        public BIModel BIConnectionOne
        {
            get { return _bIConnectionOne; }
            set
            {
                _bIConnectionOne = value;
                OnPropertyChanged(() => BIConnectionOne);
            }
        }

        /// <summary>
        /// The connection of the version upgraded to (the target).
        /// </summary>
        public BIModel BIConnectionTwo
        {
            get { return _bIConnectionTwo; }
            set
            {
                _bIConnectionTwo = value;
                OnPropertyChanged(() => BIConnectionTwo);
            }
        }

        /// <summary>
        /// The connection whose time zone and formats the results are shown in.
        /// </summary>
        public BIModel DataModel { get; set; }

        /// <summary>
        /// The plan's report pairs, each compared between the two connections; a pair removed from
        /// it is handled by ReportsCollection_CollectionChanged.
        /// </summary>
        public UpgradeCompareModelCollection ReportsCollection
        {
            get { return _reportsCollection; }
            set
            {
                if (_reportsCollection != null)
                    _reportsCollection.CollectionChanged -= ReportsCollection_CollectionChanged;
                _reportsCollection = value;
                if (_reportsCollection != null)
                    _reportsCollection.CollectionChanged += ReportsCollection_CollectionChanged;
                OnPropertyChanged(() => ReportsCollection);
            }
        }

        /// <summary>
        /// The wizard's steps.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                return _testPlanSteps;
            }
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
                OnPropertyChanged(() => SelectedProgressItem);
            }
        }

        /// <summary>
        /// The page index of the start screen's wizard.
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        /// <summary>
        /// True while a Next step runs.
        /// </summary>
        public bool IsNext
        {
            get { return _isNext; }
            set
            {
                _isNext = value;
                OnPropertyChanged(() => IsNext);
            }
        }

        private bool _can_navigate = true;
        /// <summary>
        /// False while a check keeps the wizard on its step.
        /// </summary>
        public bool Can_navigate
        {
            get { return _can_navigate; }
            set
            {
                _can_navigate = value;
                OnPropertyChanged(() => Can_navigate);
            }
        }

        /// <summary>
        /// True while the properties step is shown from the menu rather than from the wizard.
        /// </summary>
        public bool From_properties
        {
            get { return _from_properties; }
            set
            {
                _from_properties = value;
                OnPropertyChanged(() => From_properties);
            }
        }

        /// <summary>
        /// The guidance shown above the step.
        /// </summary>
        public string HelpText
        {
            get { return _helpText; }
            set
            {
                _helpText = value;
                OnPropertyChanged(() => HelpText);
            }
        }

        /// <summary>
        /// Cancels the run in progress.
        /// </summary>
        public System.Threading.CancellationTokenSource Task_Canceller
        {
            get { return _Task_Canceller; }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private bool _isRunEnable = true;
        /// <summary>
        /// False while a run is in progress.
        /// </summary>
        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        /// <summary>
        /// True while a run is in progress and can be stopped.
        /// </summary>
        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        private bool _isProgressVisible;
        /// <summary>
        /// True while a run's progress is shown.
        /// </summary>
        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set
            {
                _isProgressVisible = value;
                OnPropertyChanged(() => IsProgressVisible);
            }
        }

        /// <summary>
        /// The report runs of the current run.
        /// </summary>
        public UpgradeRunModelCollection RunModelCollection
        {
            get
            {
                if (_runModelCollection == null)
                    _runModelCollection = new UpgradeRunModelCollection();
                return _runModelCollection;
            }
            set
            {
                _runModelCollection = value;
                OnPropertyChanged(() => RunModelCollection);
            }
        }

        /// <summary>
        /// The report run chosen on the run settings screen.
        /// </summary>
        public UpgradeRunModel ReportModel_Selected
        {
            get { return _reportModel; }
            set
            {
                _reportModel = value;
                OnPropertyChanged(() => ReportModel_Selected);
            }
        }

        /// <summary>
        /// The plan's past runs.
        /// </summary>
        public UpgradeRunHistoryCollection RunHistoryCollection
        {
            get
            {
                if (_runHistoryCollection == null)
                    _runHistoryCollection = new UpgradeRunHistoryCollection();
                return _runHistoryCollection;
            }
            set
            {
                _runHistoryCollection = value;
                OnPropertyChanged(() => RunHistoryCollection);
            }
        }

        private UpgradeRunHistoryModel _selectedRunHistory;
        /// <summary>
        /// The past run chosen in the run history.
        /// </summary>
        public UpgradeRunHistoryModel SelectedRunHistory
        {
            get { return _selectedRunHistory; }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
            }
        }

        /// <summary>
        /// The run history chart's points, one per run and status.
        /// </summary>
        public ChartModelCollection ChartCollection
        {
            get
            {
                if (_chartCollection == null)
                    _chartCollection = new ChartModelCollection();
                return _chartCollection;
            }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => ChartCollection);
            }
        }

        /// <summary>
        /// The pie chart of the chosen run's results.
        /// </summary>
        public ChartModelCollection PieChartCollection
        {
            get
            {
                if (_pieChartCollection == null)
                    _pieChartCollection = new ChartModelCollection();
                return _pieChartCollection;
            }
            set
            {
                _pieChartCollection = value;
                OnPropertyChanged(() => PieChartCollection);
            }
        }

        /// <summary>
        /// The ALM connection the run's results are sent to.
        /// </summary>
        public ALMConnectionModel SelectedALMConnection
        {
            get { return _SelectedALMConnection; }
            set
            {
                _SelectedALMConnection = value;
                OnPropertyChanged(() => SelectedALMConnection);
            }
        }

        /// <summary>
        /// The prompts of the report whose parameters are edited, one entry each.
        /// </summary>
        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get
            {
                if (_Param_Collection == null)
                    _Param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                return _Param_Collection;
            }
            set
            {
                _Param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }

        /// <summary>
        /// The view of Param_Collection shown in the parameter editor, one entry a parameter; built
        /// on first read, and again after it is set to null.
        /// </summary>
        public ICollectionView Parameters_Collection
        {
            get
            {
                if (_Parameters_Collection == null)
                    _Parameters_Collection = new Telerik.Windows.Data.QueryableCollectionView(new ObservableCollection<PageParameters>(Param_Collection.Select(item => new PageParameters(item.Parameter_Name, item.Parameter_Value, item.Parameter_Type, item.Prompt_Data_List, item.Cognos_Parameter_Value, item.Selected_Cognos_PromptValueType, item.Parameter_Crystal_Type, item.Parameter_Attribute_Type, item.BIP_Parameter_Type, item.Prompt_Data_List_MS, item.MS_Parameter_Value, item.Selected_MS_PromptValueType, item.Prompt_Data_List_MS_Key, item.Is_Required))));
                return _Parameters_Collection;
            }
            set
            {
                _Parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);
            }
        }

        /// <summary>
        /// The access groups the plan can be shared with; the selected ones are saved with it.
        /// </summary>
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }
    }
}
