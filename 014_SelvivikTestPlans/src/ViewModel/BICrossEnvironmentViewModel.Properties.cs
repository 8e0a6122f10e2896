using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The bound state of the cross-environment plan's screens, over the backing fields declared in
    /// BICrossEnvironmentViewModel.cs.
    /// </summary>
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The plan edited on this screen; setting it selects the groups it is shared with.
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                OnPropertyChanged(() => TestPlan);
                SetGroupsSelection();
            }
        }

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
                OnStepSelected(value);
            }
        }

        private BIModel _bIConnectionOne;
        /// <summary>
        /// The first environment's connection; the plan's catalog, runs and rules are kept in its repository.
        /// </summary>
        public BIModel BIConnectionOne
        {
            get { return _bIConnectionOne; }
            set
            {
                _bIConnectionOne = value;
                OnPropertyChanged(() => BIConnectionOne);
                OnPropertyChanged(() => BIConnectionOneR);
            }
        }

        private BIModel _bIConnectionTwo;
        /// <summary>
        /// The second environment's connection, compared with the first.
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
        /// The Tableau site of the first connection.
        /// </summary>
        public string Tab_Site
        {
            get { return _t_site; }
            set
            {
                _t_site = value;
                OnPropertyChanged(() => Tab_Site);
            }
        }

        /// <summary>
        /// The Tableau site of the second connection.
        /// </summary>
        public string Tab_Site_Two
        {
            get { return _t_site_two; }
            set
            {
                _t_site_two = value;
                OnPropertyChanged(() => Tab_Site_Two);
            }
        }

        /// <summary>
        /// The users of the first connection.
        /// </summary>
        public BIModelCollection UserCollectionOne
        {
            get
            {
                if (_UserCollectionOne == null)
                    _UserCollectionOne = new BIModelCollection();
                return _UserCollectionOne;
            }
            set
            {
                _UserCollectionOne = value;
                OnPropertyChanged(() => UserCollectionOne);
            }
        }

        /// <summary>
        /// The access groups the plan can be shared with; the selected ones are saved with it.
        /// </summary>
        public AccessGroupsModelCollection GroupsCollection
        {
            get
            {
                if (_groupsCollection == null)
                    _groupsCollection = new AccessGroupsModelCollection();
                return _groupsCollection;
            }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        /// <summary>
        /// The test case runs of the current run.
        /// </summary>
        public EnvRunModelCollection RunCollection
        {
            get
            {
                if (_runCollection == null)
                    _runCollection = new EnvRunModelCollection();
                return _runCollection;
            }
            set
            {
                _runCollection = value;
                OnPropertyChanged(() => RunCollection);
            }
        }

        /// <summary>
        /// The plan's past runs.
        /// </summary>
        public EnvRunHistoryCollection RunHistoryCollection
        {
            get
            {
                if (_runHistoryCollection == null)
                    _runHistoryCollection = new EnvRunHistoryCollection();
                return _runHistoryCollection;
            }
            set
            {
                _runHistoryCollection = value;
                OnPropertyChanged(() => RunHistoryCollection);
            }
        }

        private EnvRunHistory _selectedRunHistory;
        /// <summary>
        /// The past run chosen in the run history; choosing one loads its test cases and rule runs.
        /// </summary>
        public EnvRunHistory SelectedRunHistory
        {
            get { return _selectedRunHistory; }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
                SelectedRunHistoryChangeCommand.Execute(value);
            }
        }

        /// <summary>
        /// The catalog views of the plan, with their rules.
        /// </summary>
        public List<Catalog_View> Catalog_Views
        {
            get
            {
                if (_Catalog_Views == null)
                    _Catalog_Views = new List<Catalog_View>();
                return _Catalog_Views;
            }
            set
            {
                _Catalog_Views = value;
                OnPropertyChanged(() => Catalog_Views);
            }
        }

        /// <summary>
        /// The catalog view chosen; its columns and rules are shown.
        /// </summary>
        public Catalog_View Catalog_Selected_View
        {
            get { return _Catalog_Selected_View; }
            set
            {
                _Catalog_Selected_View = value;
                OnPropertyChanged(() => Catalog_Selected_View);
            }
        }

        /// <summary>
        /// The rule runs of the current run.
        /// </summary>
        public VisualRule_RunCollection Catalog_Views_Runs
        {
            get
            {
                if (_Catalog_Views_Runs == null)
                    _Catalog_Views_Runs = new VisualRule_RunCollection();
                return _Catalog_Views_Runs;
            }
            set
            {
                _Catalog_Views_Runs = value;
                OnPropertyChanged(() => Catalog_Views_Runs);
            }
        }

        /// <summary>
        /// The run settings of the chosen catalog view.
        /// </summary>
        public ContentControl View_Columns_Control
        {
            get { return _View_Columns_Control; }
            set
            {
                _View_Columns_Control = value;
                OnPropertyChanged(() => View_Columns_Control);
            }
        }

        /// <summary>
        /// Shows the report grid of the run step.
        /// </summary>
        public Visibility Report_grid_Visibility
        {
            get { return _report_grid_Visibility; }
            set
            {
                _report_grid_Visibility = value;
                OnPropertyChanged(() => Report_grid_Visibility);
            }
        }

        private Visibility _catalogViews_result_Visibility = Visibility.Collapsed;
        /// <summary>
        /// Shows the catalog views' results of the run step.
        /// </summary>
        public Visibility CatalogViews_result_Visibility
        {
            get { return _catalogViews_result_Visibility; }
            set
            {
                _catalogViews_result_Visibility = value;
                OnPropertyChanged(() => CatalogViews_result_Visibility);
            }
        }

        private Visibility _rules_regression_Visibility = Visibility.Collapsed;
        /// <summary>
        /// Shows the rules' regression results.
        /// </summary>
        public Visibility Rules_regression_Visibility
        {
            get { return _rules_regression_Visibility; }
            set
            {
                _rules_regression_Visibility = value;
                OnPropertyChanged(() => Rules_regression_Visibility);
            }
        }

        /// <summary>
        /// Shows the grid of the view's rules.
        /// </summary>
        public Visibility Rules_Grid_Visibility
        {
            get { return _Rules_Grid_Visibility; }
            set
            {
                _Rules_Grid_Visibility = value;
                OnPropertyChanged(() => Rules_Grid_Visibility);
            }
        }

        private Visibility _new_Rule_Visibility = Visibility.Collapsed;
        /// <summary>
        /// Shows the form of a new rule.
        /// </summary>
        public Visibility New_Rule_Visibility
        {
            get { return _new_Rule_Visibility; }
            set
            {
                _new_Rule_Visibility = value;
                OnPropertyChanged(() => New_Rule_Visibility);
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
        /// The "Home" node of the plan's menu.
        /// </summary>
        public CTMenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        /// <summary>
        /// The menu node chosen.
        /// </summary>
        public CTMenuItem SelectedDCITEM
        {
            get { return _SelectedDCITEM; }
            set
            {
                _SelectedDCITEM = value;
                OnPropertyChanged(() => SelectedDCITEM);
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
        /// The run of each test case of the current run, by test case id (a test case listed
        /// twice keeps its last run).
        /// </summary>
        public Dictionary<int, int> tc_run_mapping
        {
            get
            {
                Dictionary<int, int> mapping = new Dictionary<int, int>();
                foreach (EnvRunModel run in RunCollection)
                {
                    mapping[run.Id] = run.tc_run_id;
                }
                return mapping;
            }
        }
    }
}
