/*
 * Holds the state behind a run-history screen: one history model per test type, a schedule date, a
 * group-by switch and an editable view over the shared run-history data in TreeModelData.Instance.
 * Each history model is created empty on its first read. Setting one replaces it and raises a
 * change notification so bound views pick up the new instance. Setting CurrentDate calls
 * LoadScheduleViewData and logs any exception instead of throwing. IsGroupedByCategory and
 * IsContextMenuOpen call ToggleGroupBy and CommandsInvalidateCanExecute, which are members of this
 * class not declared here.
 */
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Private variable declaration

        #region Common variables
        /// <summary>
        /// Starts ungrouped; the IsGroupedByCategory setter flips it and regroups the run-history
        /// data.
        /// </summary>
        private bool isGroupedByCategory = false;
        /// <summary>
        /// Cached view over the shared run-history data, built on the first read of
        /// EditableCollectionView and reused after that.
        /// </summary>
        private IEditableCollectionView editableCollectionView;
        private DelegateCommand gotoTodayCommand;
        private ICommand nextDateCommand;
        private ICommand prevDateCommand;
        private ICommand groupByRoomCommand;
        private DelegateCommand setFreeCommand;
        private DelegateCommand setBusyCommand;
        private DelegateCommand setOutOfOfficeCommand;
        private DelegateCommand setTentativeCommand;
        private DelegateCommand clearTimeMarkerCommand;
        /// <summary>
        /// Backing field for Selected_TpHistType; null until a value is assigned.
        /// </summary>
        private string _Selected_TpHistType;
        /// <summary>
        /// Stays null until Is_BusyModel is first read, which creates a default IsBusyModel.
        /// </summary>
        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// Overwritten with this view model on every read of Sample, so whatever the setter stored
        /// is replaced then.
        /// </summary>
        private RunHistoryViewModel _sample;
        #endregion

        #region Run History restlated Variables
        /// <summary>
        /// Each history field stays null until its property is first read; the getter then stores a
        /// new empty model here.
        /// </summary>
        private DashboardRunHistory _DashBoard_Run_History;
        private ReportRunHistory _Report_Run_History;
        /// <summary>
        /// This field and the next share one type but hold separate instances, so report and stress
        /// Power BI histories never share contents.
        /// </summary>
        private PBITestCaseRunModelCollection _PowerBIReport_Run_History;
        private PBITestCaseRunModelCollection _PowerBIStress_Run_History;
        private UpgradeRunHistoryModel _Upgrade_Run_History;
        /// <summary>
        /// Stress history has two fields of different types: one for regular stress runs and one
        /// for Power BI stress runs.
        /// </summary>
        private StressTestRunHistory _Stress_Run_History;
        private PBITestCaseRunHistory _Stress_Run_History_PBI;
        private EnvRunHistory _Catalog_Run_History;
        private PhysicalQueryHistoryModel _PhysicalQuery_Run_History;
        private SubjectAreaHistoryItem _SubjectArea_Run_History;
        private PerformanceHistoryModel _Performance_Run_History;
        private SecurityRunHistory _Security_Run_History;
        #endregion

        #region Dashboard Related variables
        #endregion

        #region Stress Rest Related variables
        /// <summary>
        /// Column definitions for the stress history grid, kept apart from the Power BI stress
        /// columns on the next line.
        /// </summary>
        private ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> _Stress_Run_HistoryColumnCollection;
        private ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> _PBIStress_Run_HistoryColumnCollection;
        #endregion

        #region TestSuite
        #endregion

        #region Dashboard Commands

        #endregion

        #region Report Commands

        #endregion

        #region Upgrade Report Commands

        #endregion

        #region Catalog Report Commands

        #endregion

        #region Dashboard Report Commands
        #endregion

        #region Physical Query Report Commands
        #endregion

        #region Subject Area Report Commands
        #endregion

        #region Stress Commands
        #endregion

        #region Security Commands
        #endregion

        #region Performance Commands
        #endregion

        #region Data Compare Commands
        #endregion

        #region Functional Commands
        /// <summary>
        /// Command and host control fields for functional test history.
        /// </summary>
        private DelegateCommand<object> _OpenFunctionalTestHistoryCommand;
        private ContentControl _FunctionaltestCaseHostControl;
        private FunctionalTestCaseRunModel _FunctionalRunModel;
        private DelegateCommand<object> _newWizardCommand;
        private DelegateCommand<object> _RefreshCommand;
        #endregion

        #region Dashboard Common Commands
        private DelegateCommand _DashboardViewErrorMessageCommand;
        #endregion

        #region Differences Common Commands
        private DelegateCommand _filterDifferencesCommand;
        private DelegateCommand _viewDefaultFilterDifferencesCommand;
        #endregion

        #region Pre/Post-QVD/QVF Commands
        private DelegateCommand<object> _viewResultsFileCommandPre;
        private DelegateCommand<object> _viewResultsFileCommandPro;
        #endregion

        #region Upgrade Commands
        #endregion

        #region Reset commands
        private DelegateCommand _ViewPhyQueryErrorMessageCommand;
        private DelegateCommand<object> _ViewMetricsCommand;
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged,
        /// unlike CurrentDate and IsGroupedByCategory, which compare first.
        /// </summary>
        public string Selected_TpHistType{get { return _Selected_TpHistType; } set
            {
                _Selected_TpHistType = value;
                OnPropertyChanged(() => Selected_TpHistType);
            }
        }
        

        /// <summary>
        /// is busy model
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Lazy creation means the getter never returns null, even after null has been
                // assigned through the setter.
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }

            set
            {
                // Assigning null is accepted here; the next read replaces it with a fresh
                // IsBusyModel.
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        public TreeModelData TreeData
        {
            // Returns the process-wide singleton, so every view model reading TreeData works on
            // the same tree.
            get { return TreeModelData.Instance; }
        }

        public RunHistoryViewModel Sample
        {
            get
            {
                // Each read stores and returns this instance, which lets a view bind to the view
                // model itself through Sample.
                _sample = this;
                return _sample;
            }
            set
            {
                _sample = value;
            }
        }

        /// <summary>
        /// get and set to load schedule run histroy data
        /// </summary>
        public DateTime CurrentDate
        {
            get { return currentDate; }
            set
            {
                // Setting the same date again does nothing: no reload and no notification.
                if (currentDate != value)
                {
                    currentDate = value;
                    // Loading runs before the notification, so bindings see the new date only
                    // after the schedule data has been reloaded or the load has failed.
                    try
                    {
                        LoadScheduleViewData();
                    }
                    catch (Exception e)
                    {
                        // The message puts a line break before the exception text, so it starts on
                        // its own line in the log.
                        Logger4Net.Write(LogLevel.Error, string.Format("Error occurred while loading schedules. exception {0}", Environment.NewLine + e.Message));
                    }

                    OnPropertyChanged(() => CurrentDate);
                }
            }
        }

        /// <summary>
        /// scheduler context menu
        /// </summary>
        private bool isContextMenuOpen;
        public bool IsContextMenuOpen
        {
            get { return isContextMenuOpen; }
            set
            {
                // This raises no property change; it makes bound commands re-query whether they
                // can run.
                isContextMenuOpen = value;
                CommandsInvalidateCanExecute();
            }
        }

        /// <summary>
        /// group by category
        /// </summary>
        public bool IsGroupedByCategory
        {
            get { return isGroupedByCategory; }
            set
            {
                // The guard stops repeated assignments of the same value from regrouping the data
                // again.
                if (this.isGroupedByCategory != value)
                {
                    this.isGroupedByCategory = value;
                    OnPropertyChanged(() => IsGroupedByCategory);

                    // ToggleGroupBy receives the same "TestPlan" key and false on every change,
                    // whichever way the flag moved. It is left to ToggleGroupBy to read the
                    // current state.
                    this.ToggleGroupBy("TestPlan", false);                    
                    // After regrouping, a notification names the shared RunHistoryData, so
                    // bindings on the run-history data re-read it.
                    OnPropertyChanged(() => TreeModelData.Instance.RunHistoryData);
                }
            }
        }

        public GroupDescriptionCollection GroupDescriptions
        {
            // Returns the groupDescriptions field as it is; nothing here creates it when it is
            // null.
            get { return this.groupDescriptions; }
        }

        protected IEditableCollectionView EditableCollectionView
        {
            get
            {
                if (editableCollectionView == null)
                {
                    // The CollectionViewSource is created only to get its default view over
                    // RunHistoryData. The as cast gives null if that view has no editing support,
                    // and then the next read tries again. Once built, the view stays bound to the
                    // collection instance it was created from.
                    editableCollectionView = new CollectionViewSource { Source = TreeModelData.Instance.RunHistoryData }.View as IEditableCollectionView;
                }
                return editableCollectionView;
            }
        }

        /// <summary>
        /// get and set dashboard history to the viewmodel
        /// </summary>
        public DashboardRunHistory DashBoard_Run_History
        {
            get
            {
                // Same lazy pattern as the other history properties: the first read creates an
                // empty model, so bindings never get null.
                if (_DashBoard_Run_History == null)
                {
                    _DashBoard_Run_History = new DashboardRunHistory();
                }
                return _DashBoard_Run_History;
            }
            set
            {
                // Replacing the model raises a notification so controls bound to the old instance
                // switch to the new one.
                _DashBoard_Run_History = value;
                OnPropertyChanged(() => DashBoard_Run_History);
            }
        }

        /// <summary>
        /// get and set report history to the viewmodel
        /// </summary>
        public ReportRunHistory Report_Run_History
        {
            get
            {
                if (_Report_Run_History == null)
                {
                    _Report_Run_History = new ReportRunHistory();
                }
                return _Report_Run_History;
            }
            set
            {
                _Report_Run_History = value;
                OnPropertyChanged(() => Report_Run_History);
            }
        }

        /// <summary>
        /// get and set powerBI file history to the viewmodel
        /// </summary>
        public PBITestCaseRunModelCollection PowerBIReport_Run_History
        {
            get
            {
                if (_PowerBIReport_Run_History == null)
                {
                    // A new empty collection on first read; its separate field keeps it apart from
                    // PowerBIStress_Run_History although the type is the same.
                    _PowerBIReport_Run_History = new PBITestCaseRunModelCollection();
                }
                return _PowerBIReport_Run_History;
            }
            set
            {
                _PowerBIReport_Run_History = value;
                OnPropertyChanged(() => PowerBIReport_Run_History);
            }
        }

        /// <summary>
        /// get and set powerBI stress file history to the viewmodel
        /// </summary>
        public PBITestCaseRunModelCollection PowerBIStress_Run_History
        {
            get
            {
                if (_PowerBIStress_Run_History == null)
                {
                    // Separate from PowerBIReport_Run_History: filling one leaves the other empty.
                    _PowerBIStress_Run_History = new PBITestCaseRunModelCollection();
                }
                return _PowerBIStress_Run_History;
            }
            set
            {
                _PowerBIStress_Run_History = value;
                OnPropertyChanged(() => PowerBIStress_Run_History);
            }
        }

        /// <summary>
        /// get and set upgrade history to the viewmodel
        /// </summary>
        public UpgradeRunHistoryModel Upgrade_Run_History
        {
            get
            {
                if (_Upgrade_Run_History == null)
                {
                    _Upgrade_Run_History = new UpgradeRunHistoryModel();
                }
                return _Upgrade_Run_History;
            }
            set
            {
                _Upgrade_Run_History = value;
                OnPropertyChanged(() => Upgrade_Run_History);
            }
        }

        /// <summary>
        /// get and set stress history to the viewmodel
        /// </summary>
        public StressTestRunHistory Stress_Run_History
        {
            get
            {
                if (_Stress_Run_History == null)
                {
                    // Regular stress runs use StressTestRunHistory; Power BI stress runs go to
                    // Stress_Run_History_PBI, which has a different type.
                    _Stress_Run_History = new StressTestRunHistory();
                }
                return _Stress_Run_History;
            }
            set
            {
                _Stress_Run_History = value;
                OnPropertyChanged(() => Stress_Run_History);
            }
        }

        /// <summary>
        /// get and set stress history to the viewmodel
        /// </summary>
        public PBITestCaseRunHistory Stress_Run_History_PBI
        {
            get
            {
                if (_Stress_Run_History_PBI == null)
                {
                    // Uses PBITestCaseRunHistory, not the collection type behind the two PowerBI
                    // properties above.
                    _Stress_Run_History_PBI = new PBITestCaseRunHistory();
                }
                return _Stress_Run_History_PBI;
            }
            set
            {
                _Stress_Run_History_PBI = value;
                OnPropertyChanged(() => Stress_Run_History_PBI);
            }
        }

        /// <summary>
        /// get and set catalog history to the viewmodel
        /// </summary>
        public EnvRunHistory Catalog_Run_History
        {
            get
            {
                if (_Catalog_Run_History == null)
                {
                    // Catalog history is held in an EnvRunHistory instance.
                    _Catalog_Run_History = new EnvRunHistory();
                }
                return _Catalog_Run_History;
            }
            set
            {
                _Catalog_Run_History = value;
                OnPropertyChanged(() => Catalog_Run_History);
            }
        }

        /// <summary>
        /// get and set physical query history to the viewmodel
        /// </summary>
        public PhysicalQueryHistoryModel PhysicalQuery_Run_History
        {
            get
            {
                if (_PhysicalQuery_Run_History == null)
                {
                    // Same pattern: the first read creates an empty PhysicalQueryHistoryModel that
                    // stays until replaced.
                    _PhysicalQuery_Run_History = new PhysicalQueryHistoryModel();
                }
                return _PhysicalQuery_Run_History;
            }
            set
            {
                _PhysicalQuery_Run_History = value;
                OnPropertyChanged(() => PhysicalQuery_Run_History);
            }
        }

        /// <summary>
        /// get and set subject area query history to the viewmodel
        /// </summary>
        public SubjectAreaHistoryItem SubjectArea_Run_History
        {
            get
            {
                if (_SubjectArea_Run_History == null)
                {
                    // Subject-area history is one SubjectAreaHistoryItem created empty on first
                    // read.
                    _SubjectArea_Run_History = new SubjectAreaHistoryItem();
                }
                return _SubjectArea_Run_History;
            }
            set
            {
                _SubjectArea_Run_History = value;
                OnPropertyChanged(() => SubjectArea_Run_History);
            }
        }

        /// <summary>
        /// get and set performance history to the viewmodel
        /// </summary>
        public PerformanceHistoryModel Performance_Run_History
        {
            get
            {
                if (_Performance_Run_History == null)
                {
                    // Same lazy pattern for PerformanceHistoryModel.
                    _Performance_Run_History = new PerformanceHistoryModel();
                }
                return _Performance_Run_History;
            }
            set
            {
                _Performance_Run_History = value;
                OnPropertyChanged(() => Performance_Run_History);
            }
        }

        /// <summary>
        /// get and set Security diff history to the viewmodel
        /// </summary>
        public SecurityRunHistory Security_Run_History
        {
            get
            {
                if (_Security_Run_History == null)
                {
                    // Same lazy pattern for SecurityRunHistory; assigning null leads to a fresh
                    // empty instance on the next read.
                    _Security_Run_History = new SecurityRunHistory();
                }
                return _Security_Run_History;
            }
            set
            {
                _Security_Run_History = value;
                OnPropertyChanged(() => Security_Run_History);
            }
        }

        #endregion

    }
}
