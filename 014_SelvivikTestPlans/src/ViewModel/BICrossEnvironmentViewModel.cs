/*
 * Holds binding state and commands for a WPF view model built on SchedulerViewModelBase, using
 * Telerik command types alongside the Selvivik ones. Most reference-typed properties create their
 * backing object on first read, so bindings get an object instead of null. Their setters raise
 * OnPropertyChanged, sometimes through a lambda and sometimes through a string name. Command
 * properties build a DelegateCommand once around a handler method and then return that cached
 * instance. isBenchmarkChecked also writes through to the current Settings object, so the two stay
 * linked only while that Settings instance is kept.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using Selvivik.CommonControls;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Catalog;
    using Selvivik.CommonControls.Views;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        private System.Timers.Timer timer;
        private System.Timers.Timer bm_timer;
        /// <summary>
        /// Backing stores for Task_Canceller_Views and Task_Canceller. They stay null until the
        /// matching property is read, and storing null through a setter makes the next read create
        /// a new source.
        /// </summary>
        private CancellationTokenSource _Task_Canceller_Views;
        private CancellationTokenSource _Task_Canceller;
        private int _radwizard_selectedpageindex;
        private IsBusyModel _Is_busyModel;
        private bool _isNext;
        private bool _isBenchmarkChecked;
        private string _helpText;
        private CatalogSettings _settings;
        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
        /// <summary>
        /// Each command field below is null until its property getter first runs. The getters shown
        /// here then keep that one instance and return it on every later read.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand _BenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _testPlanCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _CreateOrViewCatalogXMLBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateCatalogXMLBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _CreateOrViewPermissionsBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _UpdatePermissionsBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _CreateOrViewAuditDataBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _UpdateAuditDataBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand _RemoveCatalogItemsCommand;
        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        private TestPlan _testPlan;
        private BISoftwareTypeCollection _BISoftwareTypes_Selected;
        private string _t_site;
        private BIModelCollection _bIObjects;
        private string _t_site_two;
        private Telerik.Windows.Controls.DelegateCommand _viewBIModelTextCommand;
        private Telerik.Windows.Controls.DelegateCommand _viewBIModelXmlCommand;
        private ProgressBarItem _selectedProgressItem;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;
        private Selvivik.Common.Command.DelegateCommand _saveCommand;
        private Selvivik.Common.Command.DelegateCommand _saveDataCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewDifferencesCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewPermissionsDifferencesCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewAuditDataDifferencesCommand;
        private bool _isStopEnable;
        private Selvivik.Common.Command.DelegateCommand _stopCommand;
        private Selvivik.Common.Command.DelegateCommand _runCommand;
        private AccessGroupsModelCollection _groupsCollection;
        private Selvivik.Common.Command.DelegateCommand _refreshGroupsCommand;
        private EnvRunHistoryCollection _runHistoryCollection;
        private Selvivik.Common.Command.DelegateCommand<object> _removeTestPlanRunsCommand;
        private Selvivik.Common.Command.DelegateCommand _scheduleCommand;
        private Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand _refreshBenchmarkCommand;
        private Selvivik.Common.Command.DelegateCommand _ExportDataCommand;
        private Telerik.Windows.Controls.DelegateCommand _SaveRuleCommand;
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _ViewErrorMessageRunCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _TableauSearchCommand;
        private LabelView _labelControl;
        private Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;
        private Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
        private bool disposed;
        private bool popup;
        private Visibility _almConnection_Visibilty;
        private ALMConnectionModel _SelectedALMConnection;
        private Selvivik.Common.Command.DelegateCommand _browseCommand;
        public Visibility _ALMVisibilty;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRulesCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenStatisticsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;
        private Selvivik.Common.Command.DelegateCommand _PropertiesCommand;
        private CTMenuItem _root;
        private CTMenuItem _SelectedDCITEM;
        private bool _from_properties;
        private BIModelCollection _UserCollectionOne;
        private BIModelCollection _UserCollectionTwo;
        private List<Catalog_View> _Catalog_Views;
        private Catalog_View _Catalog_Selected_View;
        private List<Catalog_Rule> _Catalog_Rules;
        private EnvRunModelCollection _preRunCollection;
        private EnvRunModelCollection _runCollection;
        private VisualRule_RunCollection _Catalog_Views_Runs;
        private VisualRule_RunCollection _Testcase_Catalog_Views_Runs;
        private VisualRule_RunCollection _Testcase_Catalog_Views_Run_History;
        private Telerik.Windows.Controls.DelegateCommand _viewRuleData;
        private Telerik.Windows.Controls.DelegateCommand _viewRunRuleData;
        private EnvRunModel _Selected_Run_tc;
        private EnvRunModel _Selected_Run_tc_RH;
        private Catalog_View_Collection _view_List;
        private Catalog_View _Selected_Catalog_view;
        private string _Status_Text_RunHistory;
        private string _Status_Text;
        private EnvRunModel _Selected_Run_History_tc;
        private ICollectionView notify;
        private Selvivik.Common.Command.DelegateCommand _saveNotifyCommand;
        private Visibility _watermark_Visibility;
        private Visibility _report_grid_Visibility;
        private ContentControl _View_Columns_Control;
        private Selvivik.Common.Command.DelegateCommand<object> _viewJsonDataCommand;
        private Visibility _Rules_Grid_Visibility;
        private Telerik.Windows.Controls.DelegateCommand _AddNewRuleCommand;

        #region Variables
        /// <summary>
        /// Has no backing field and raises no change notification. Each read returns the static
        /// TreeModelData.Instance, so a binding only sees a different object if it reads the
        /// property again.
        /// </summary>
        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }

        }
        #endregion

        /// <summary>
        /// Creates a source lazily on first read. For example, if this is set to null, the next get
        /// builds a fresh CancellationTokenSource, and calling Cancel on that new source does not
        /// reach tokens already taken from the old one.
        /// </summary>
        public CancellationTokenSource Task_Canceller_Views
        {
            get
            {
                if (_Task_Canceller_Views == null)
                {
                    _Task_Canceller_Views = new CancellationTokenSource();
                }
                return _Task_Canceller_Views;
            }
            set
            {
                _Task_Canceller_Views = value;
                OnPropertyChanged(() => Task_Canceller_Views);
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as Task_Canceller_Views but keeps a separate source, so
        /// cancelling one leaves tokens from the other untouched.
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

        /// <summary>
        /// The setter has no equality check, so assigning the current index still raises a change
        /// notification.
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
        /// Created with its default constructor on first read. The setter may store null, and the
        /// next read then builds a new IsBusyModel.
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

        /// <summary>
        /// Like the page index, every assignment notifies, even when the value is unchanged.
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

        /// <summary>
        /// The field and Settings.isBenchmarkChecked are both updated before the notification
        /// fires, so a handler that reads Settings sees the new value. Reading Settings here may
        /// itself create a CatalogSettings. A later assignment to Settings replaces that object
        /// without copying this flag into it.
        /// </summary>
        public bool isBenchmarkChecked
        {
            get { return _isBenchmarkChecked; }
            set
            {
                _isBenchmarkChecked = value;
                Settings.isBenchmarkChecked = value;
                OnPropertyChanged(() => isBenchmarkChecked);
            }
        }

        /// <summary>
        /// Plain auto-property: changes raise no notification, so bound controls are not told when
        /// it flips.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The getter turns a null or empty field into string.Empty, so callers never receive null,
        /// even after the setter has stored null. The setter keeps whatever it is given and always
        /// notifies.
        /// </summary>
        public string HelpText
        {
            get
            {
                if (string.IsNullOrEmpty(_helpText))
                {
                    // An empty field re-enters this branch on every read, because IsNullOrEmpty is
                    // true for the empty string. The result is unchanged, so it stays empty.
                    _helpText = string.Empty;
                }
                return _helpText;
            }
            set
            {
                _helpText = value;
                OnPropertyChanged(() => HelpText);
            }
        }

        /// <summary>
        /// Created lazily on first read. Replacing it notifies bindings, but _isBenchmarkChecked is
        /// not re-applied to the new object.
        /// </summary>
        public CatalogSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new CatalogSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// The setter compares references, so assigning the same collection raises nothing. Adds
        /// and removes inside the collection are reported by ObservableCollection itself, not by
        /// this property. Creating the collection in the getter raises no notification either.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                }
                return _testPlanSteps;
            }
            set
            {
                if (_testPlanSteps != value)
                {
                    _testPlanSteps = value;
                    OnPropertyChanged("TestPlanSteps");
                }
            }
        }

        /// <summary>
        /// Uses the same reference check and lazy creation as TestPlanSteps, but notifies through
        /// the expression form instead of a string name.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
        {
            get
            {
                if (_testPlanSteps_Tab == null)
                {
                    _testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();
                }
                return _testPlanSteps_Tab;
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

        /// <summary>
        /// Built from BenchmarkAction alone and then cached, so every read after the first returns
        /// the same command object.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand BenchmarkCommand
        {
            get
            {
                if (_BenchmarkCommand == null)
                {
                    _BenchmarkCommand = new Selvivik.Common.Command.DelegateCommand(BenchmarkAction);
                }
                return _BenchmarkCommand;
            }
        }

        /// <summary>
        /// Executing this command calls RunDatasourceinformation. The command is built on first
        /// read and reused after that.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RemoveCatalogItemsCommand
        {
            get
            {
                if (_RemoveCatalogItemsCommand == null)
                {
                    _RemoveCatalogItemsCommand = new Selvivik.Common.Command.DelegateCommand(RunDatasourceinformation);
                }
                return _RemoveCatalogItemsCommand;
            }
        }

        /// <summary>
        /// Uses the Telerik DelegateCommand type rather than the Selvivik one used by most other
        /// commands here, so its constructor and parameter handling follow Telerik's type.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                if (_selectedRunHistoryChangeCommand == null)
                {
                    // Built once on first read around OnRunHistorySelectionChanged_normal. A
                    // binding that reads the property again gets the same instance it already
                    // holds.
                    _selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(OnRunHistorySelectionChanged_normal);
                }
                return _selectedRunHistoryChangeCommand;
            }
        }
    }
}
