/*
 * A partial view model, derived from SchedulerViewModelBase, that holds the BI report screen's
 * state and hands it to a WPF and Telerik view through bindable properties. Most properties store
 * a new value only when it differs from the stored one and then raise NotifyPropertyChanged under
 * their own name. The result counters and check flags notify on every set, a few properties notify
 * through SetDirtyProperty as well, and some store silently. Command properties mostly hand back
 * whatever command was assigned to their field. CreateOrViewBenchmarkCommand instead builds its
 * own command on first read and sends a ReportModel either to the view path or to the benchmark
 * path.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using ChartModel = Selvivik.CommonControls.Model.PowerBI.ChartModel;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Helper;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        #region Members

        /// <summary>
        /// Written with the full System.Timers name because System.Threading is imported too and
        /// also defines Timer, so the short name would be ambiguous. A System.Timers.Timer raises
        /// Elapsed on a thread-pool thread unless SynchronizingObject is set, so a handler that
        /// touches bound properties or collections has to marshal back to the UI dispatcher.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// A second, separate Timer instance, so its interval, Elapsed handlers, start and stop are
        /// independent of timer's.
        /// </summary>
        private System.Timers.Timer bm_timer;

        /// <summary>
        /// Backing store for RadWizard_SelectedPageIndex. As an int field it starts at 0 until the
        /// setter is called.
        /// </summary>
        private int _radwizard_selectedpageindex;
        private LabelView _labelControl;
        /// <summary>
        /// A CancellationTokenSource stays cancelled once Cancel has been called, so tokens taken
        /// from it afterwards are already cancelled and new work needs a fresh source.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Backing store for Is_busyModel. Only replacing the whole IsBusyModel raises a
        /// notification from this class.
        /// </summary>
        private IsBusyModel _Is_busyModel;
        private bool _isNext;
        /// <summary>
        /// Backing flag for dirty tracking. It is declared here, but no setter shown here writes to
        /// it directly.
        /// </summary>
        private bool _isDirty;

        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
        private TestPlan _testPlan;
        private ReportModel _reportModel;
        private string _t_site;


        private Visibility _TabDropdown_Visibility;
        private BIModel _bIModelR;
        private BIModel _bIModel;

        private BIModelCollection _userCollection;
        private BISoftwareTypeCollection _BISoftwareTypes_Selected;

        private ProgressBarItem _selectedProgressItem;


        /// <summary>
        /// Plain DelegateCommand in this class means Telerik.Windows.Controls.DelegateCommand
        /// through the alias at the top, which wins over the imported Selvivik.Common.Command
        /// namespace. Fields written out as Selvivik.Common.Command.DelegateCommand are a different
        /// type, so a command built for one kind of field cannot be stored in the other.
        /// </summary>
        private DelegateCommand _benchmarkReportsCommand;
        private DelegateCommand _SendEmailCommand;
        private DelegateCommand _DownloadFilesCommand;
        private DelegateCommand _ViewRunSettingsCommand;
        /// <summary>
        /// The UpdateSelectorsCommand and createOrViewSelectorsCommand properties store into these
        /// two fields without raising a change notification. A view that has already read them does
        /// not pick up a later assignment.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _UpdateSelectorsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _createOrViewSelectorsCommand;
        private DelegateCommand _ViewErrorMessageCommand;
        private DelegateCommand _runCommand;
        private bool _isStopEnable;
        private Selvivik.Common.Command.DelegateCommand _stopCommand;

        private bool _displayLogPanel;

        private DelegateCommand _removeTestPlanRunsCommand;
        private DelegateCommand _viewBrowseReportCommand;
        private DelegateCommand _differencesCommand;
        private DelegateCommand _filterDifferencesCommand;
        private DelegateCommand _viewDefaultFilterDifferencesCommand;
        private DelegateCommand _ViewReportXMLDifferencesCommand;
        private DelegateCommand _ViewLogQueryDifferencesCommand;
        private DelegateCommand _viewBenchMarkDataCommand;
        private DelegateCommand _viewTargetDataCommand;


        /// <summary>
        /// The Tableau commands are all the generic
        /// Selvivik.Common.Command.DelegateCommand&lt;object&gt;, so each receives the bound
        /// CommandParameter as an untyped object.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _viewTableauMarksCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewTableauFiltersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewTableauDefaultFiltersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauParametersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauMarksCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauFiltersCommand;

        private ReportSettings _settings;
        private ResultDataType _data_ResultSet;
        private ObservableCollection<ValueSelectionPair<ResultDataType>> _resultSetOptions;
        private ReportModelCollection _reportModelCollection;
        private ReportRunModelCollection _runModelCollection;
        private DelegateCommand _selectedRunHistoryChangeCommand;
        private ReportRunHistoryCollection _reportsRunHistoryCollection;

        /// <summary>
        /// Counts read through All_Value, Pass_Value, Fail_Value, Warning_Value, Error_Value and
        /// Running_Value. Each of those setters notifies on every assignment, even when the count
        /// is unchanged.
        /// </summary>
        private string _Final_Status;
        private int _All_Value;
        private int _Pass_Value;
        private int _Fail_Value;
        private int _Warning_Value;
        private int _Error_Value;
        private int _Running_Value;

        /// <summary>
        /// Each filter flag is stored on its own. None of the setters below clears the other flags
        /// when one is set, so any one-at-a-time behaviour has to come from the bound controls or
        /// from code outside these setters.
        /// </summary>
        private bool _Is_All_Checked; 
        private bool _Is_Pass_Checked;
        private bool _Is_Fail_Checked;
        private bool _Is_Warning_Checked;
        private bool _Is_Error_Checked;
        private bool _Is_Running_Checked;
        private Selvivik.Common.Command.DelegateCommand<string> _resultsSelectionCommand;

        /// <summary>
        /// Backing store for PieChartCollection. Its type is the ChartModelCollection from the
        /// PowerBI namespace, fixed by the alias at the top.
        /// </summary>
        private ChartModelCollection _pieChartCollection;

        private AccessGroupsModelCollection _groupsCollection;

        private DelegateCommand _importGoUrlsCommand;
        private DelegateCommand _exportGoUrlsCommand;

        private CefBrowserView _selectedBrowserTab;

        private Selvivik.Common.Command.DelegateCommand _refreshBenchmarkCommand;
        private DelegateCommand _refreshGroupsCommand;
        private DelegateCommand _addReportsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _TableauSearchCommand;

        private DelegateCommand _viewOrEditParametersCommand;

        private DelegateCommand _showBrowserCommand;

        /// <summary>
        /// Resolved once, while the view model is being constructed. Application.Current must
        /// therefore exist and hold a resource keyed mappings1. WPF's FindResource throws when the
        /// key is missing, and the cast throws if the resource is not a SeriesMappingCollection, so
        /// either case fails construction.
        /// </summary>
        private SeriesMappingCollection _diagramMappings = (SeriesMappingCollection)Application.Current.FindResource("mappings1");

        private ChartModelCollection _chartCollection;

        /// <summary>
        /// The report, user and format lists are plain List&lt;string&gt;. Their properties notify
        /// only when a different list instance is assigned; adding to or removing from the same
        /// list raises nothing, because List&lt;T&gt; has no change events.
        /// </summary>
        private List<string> _availableReports;
        private string _selectedReport;

        private List<string> _availableUsers;
        private string _selectedReportUser;
        private List<string> _availableFormats;
        private string _selectedFormat;

        private List<string> _statisticsUsers;
        private string _selectedUser;
        /// <summary>
        /// Backing store for StatisticsRunModelCollection, which raises its notification under the
        /// property's name.
        /// </summary>
        private ReportRunModelCollection _statistcsRunModelCollection;
        private DelegateCommand _scheduleCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _onScheduleOpenCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;

        private bool disposed;

        private bool popup;
        private Selvivik.Common.Command.DelegateCommand<object> _EditParameters;
        /// <summary>
        /// Backing store for Param_Collection. Item additions and removals are reported by the
        /// ObservableCollection itself, not by this class.
        /// </summary>
        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
        /// <summary>
        /// Backing store for Parameters_Collection. Its setter raises no notification.
        /// </summary>
        private ICollectionView _Parameters_Collection;
        private UserControl _browserControl;
        private Visibility _almConnection_Visibilty;
        private ALMConnectionModel _SelectedALMConnection;
        private Selvivik.Common.Command.DelegateCommand _browseCommand;
        /// <summary>
        /// A public field, not a property, so assigning it raises no change notification. WPF data
        /// binding only binds to properties, so the view cannot bind to it directly.
        /// </summary>
        public Visibility _ALMVisibilty;

        private ChartModelCollection _reportAvarageDataCollection;
        private ChartModelCollection _reportHistoryCollection;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenStatisticsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;
        private Selvivik.Common.Command.DelegateCommand _PropertiesCommand;
        private RCMenuItem _root;
        private RCMenuItem _SelectedDCITEM;
        private bool _from_properties;
        private bool _is_BreadCrumClick;
        /// <summary>
        /// A public field that any caller can read or overwrite. Assignments raise no notification.
        /// </summary>
        public int currentRunId;
        private RadWindow _window;
        /// <summary>
        /// Backing store for notifyCollectionView. It is stored without notification.
        /// </summary>
        private ICollectionView notify;
        private Selvivik.Common.Command.DelegateCommand _saveNotifyCommand;
        private Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _captureCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _RadMenuGroupCommand;
        private List<string> _browser_list;

        #endregion

        /// <summary>
        /// Null until some caller assigns it, so any invocation has to handle the unassigned case.
        /// </summary>
        public RefreshUiControl RefreshBrowsersListBoxDelegate = null;

        #region Properties

        #region TestPlanSteps


        #endregion

        #region TestPlanSteps_Tab


        #endregion

        #region RadWizard_SelectedPageIndex

        public int RadWizard_SelectedPageIndex
        {
            get { return _radwizard_selectedpageindex; }
            // Only stores the index when it differs. No change notification is raised, so a bound
            // wizard sees a new value only when it reads the property again.
            set
            {
                if (_radwizard_selectedpageindex != value)
                {
                    _radwizard_selectedpageindex = value;
                }
            }
        }

        #endregion        

        #region TestPlanCommand


        #endregion

        #region ViewReportPathCommand


        #endregion


        #region TestPlan


        #endregion

        #region ReportModel

        public ReportModel ReportModel
        {
            get { return _reportModel; }
            set
            {
                // Uses ReportModel's != operator, which is reference inequality unless that type
                // overloads it. Assigning the instance already held raises no ReportModel
                // notification.
                if (_reportModel != value)
                {
                    _reportModel = value;
                    NotifyPropertyChanged("ReportModel");
                }
            }
        }

        #endregion


        #region T_Site
        public string T_Site
        {
            get { return _t_site; }
            set
            {
                // The value goes through the base class's SetDirtyProperty helper first. The next
                // line then raises the T_Site notification on every assignment, including one that
                // leaves the value unchanged.
                SetDirtyProperty(ref _t_site, value, "T_Site");
                NotifyPropertyChanged("T_Site");
            }
        }
        #endregion

        #region TabDropdown_Visibility
        #endregion

        #region BIModelR
        #endregion

        #region BIModel
        #endregion


        #region BISoftwareTypes_Selected


        #endregion       

        #region UserCollection


        #endregion        

        #region IsNext

        public bool IsNextEnable
        {
            get { return _isNext; }
            set
            {
                if (_isNext != value)
                {
                    // The backing field is _isNext, but the notification is raised as
                    // IsNextEnable, the property name the view binds to.
                    _isNext = value;

                    NotifyPropertyChanged("IsNextEnable");
                }
            }
        }

        #endregion

        #region IsDirty


        #endregion

        #region SelectedProgressItem


        #endregion        

        #region Startnavigation

        public Selvivik.Common.Command.DelegateCommand<string> StartnavigationCommand
        {
            // The backing field _startnavigationCommand is declared in another part of this
            // partial class.
            get { return _startnavigationCommand; }
            set
            {
                // Replacing the command raises no notification, so a control that has already read
                // the property keeps the earlier command.
                if (_startnavigationCommand != value)
                {
                    _startnavigationCommand = value;
                }
            }
        }

        #endregion

        #region NavigationCommand


        #endregion               

        #region AddConnectionCommand


        #endregion

        #region SaveDataCommand


        #endregion      

        #region SaveCommand



        #endregion

        #region RemoveCommand

        #endregion

        #region CreateOrViewBenchmarkCommand

        /// <summary>
        /// Create or View Benchmark Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _createOrViewBenchmarkCommand = null;
        public Telerik.Windows.Controls.DelegateCommand CreateOrViewBenchmarkCommand
        {
            get
            {
                // Created lazily on the first read and reused on every later read. The property
                // has no setter, so the command bound to CreateOrViewBenchmark cannot be swapped
                // for another one.
                if (_createOrViewBenchmarkCommand == null)
                {
                    _createOrViewBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(CreateOrViewBenchmark);
                }
                return _createOrViewBenchmarkCommand;
            }
        }

        /// <summary>
        /// Opens the stored benchmark of a report whose benchmark reads View; else benchmarks the
        /// report given and saves it; one typed in the grid runs as the plan's user, as its run
        /// does, and its path is the content URL a Tableau view is fetched by.
        /// </summary>
        private void CreateOrViewBenchmark(object m)
        {
            // The as cast gives null for a null parameter or any object that is not a ReportModel,
            // for example a row of another type. The command then does nothing and no error is
            // raised.
            ReportModel report = m as ReportModel;
            if (report == null)
                return;
            // Only gaps are filled: a report that already carries its own BIModel or TestPlan
            // keeps it, and a missing one takes the view model's current BIModel or TestPlan.
            report.BIModel = report.BIModel ?? BIModel;
            report.TestPlan = report.TestPlan ?? TestPlan;
            // Overwritten on every invocation, so a tableau_content_url set earlier on the report
            // is replaced by whatever ReportPath holds now.
            report.tableau_content_url = report.ReportPath;
            // A null BenchmarkResult counts as empty. The comparison trims the text first and is
            // case-sensitive and ordinal, so " View " takes the ExecuteStatus branch while "view"
            // or "VIEW" fall through to LoadModel.
            if ((report.BenchmarkResult ?? string.Empty).Trim().Equals("View"))
                ExecuteStatus(report);
            else
                LoadModel(report);
        }

        #endregion

        #region UpdateBenchmarkCommand


        #endregion


        #region CreateOrViewReportXMLBenchmarkCommand


        #endregion



        #region CreateOrViewLogQueryBenchmarkCommand

        #endregion


        #region UpdateLogQueryBenchmarkCommand

        #endregion


        #region UpdateReportXMLBenchmarkCommand

        #endregion

        #region SendEmailCommand


        #endregion


        #region DownloadFilesCommand

        #endregion

        #region ViewRunSettingsCommand

        public DelegateCommand ViewRunSettingsCommand
        {
            get { return _ViewRunSettingsCommand; }
            set
            {
                // Assigning the same command instance again is skipped and raises no notification.
                if (_ViewRunSettingsCommand != value)
                {
                    _ViewRunSettingsCommand = value;
                    NotifyPropertyChanged("ViewRunSettingsCommand");
                }
            }
        }
        #endregion

        #region UpdateSelectorsCommand

        public Selvivik.Common.Command.DelegateCommand<object> UpdateSelectorsCommand
        {
            get { return _UpdateSelectorsCommand; }
            set
            {
                // Stores the command without raising a notification, unlike most command
                // properties in this class.
                if (_UpdateSelectorsCommand != value)
                {
                    _UpdateSelectorsCommand = value;
                }
            }
        }

        #endregion

        #region createOrViewSelectorsCommand

        public Selvivik.Common.Command.DelegateCommand<object> createOrViewSelectorsCommand
        {
            get { return _createOrViewSelectorsCommand; }
            set
            {
                // Like UpdateSelectorsCommand, a new command is stored silently. The lower-case
                // property name is also the name any binding has to use.
                if (_createOrViewSelectorsCommand != value)
                {
                    _createOrViewSelectorsCommand = value;
                }
            }
        }


        #endregion

        #region ViewErrorMessage

        public DelegateCommand ViewErrorMessageCommand
        {
            get { return _ViewErrorMessageCommand; }
            set
            {
                if (_ViewErrorMessageCommand != value)
                {
                    _ViewErrorMessageCommand = value;
                    NotifyPropertyChanged("ViewErrorMessageCommand");
                }
            }
        }
        #endregion

        #region RunCommand

        public DelegateCommand RunCommand
        {
            get { return _runCommand; }
            set
            {
                // The notification name matches the property, so a bound run button rebinds to a
                // replacement command.
                if (_runCommand != value)
                {
                    _runCommand = value;
                    NotifyPropertyChanged("RunCommand");
                }
            }
        }

        #endregion        

        #region IsStopEnable        

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                // A bool guard, so setting false twice in a row raises a single notification at
                // most.
                if (_isStopEnable != value)
                {
                    _isStopEnable = value;
                    NotifyPropertyChanged("IsStopEnable");
                }
            }
        }

        #endregion

        #region StopCommand
        /// <summary>
        /// Gets the stop command.
        /// </summary>
        /// <value>The stop command.</value>
        public Selvivik.Common.Command.DelegateCommand StopCommand
        {
            get { return _stopCommand; }
            set
            {
                // The command is publicly settable as well as readable. Replacing it raises
                // StopCommand so a bound stop control picks up the new instance.
                if (_stopCommand != value)
                {
                    _stopCommand = value;
                    NotifyPropertyChanged("StopCommand");
                }
            }
        }

        #endregion

        #region DisplayLogPanel

        public bool DisplayLogPanel
        {
            get { return _displayLogPanel; }
            set
            {
                // Raises DisplayLogPanel only on an actual change between true and false.
                if (_displayLogPanel != value)
                {
                    _displayLogPanel = value;
                    NotifyPropertyChanged("DisplayLogPanel");
                }
            }
        }

        #endregion

        #region Is_busyModel        

        public IsBusyModel Is_busyModel
        {
            get { return _Is_busyModel; }
            set
            {
                // Only swapping in a different IsBusyModel object is reported here. Changes to the
                // properties of the current instance must be announced by that instance itself.
                if (_Is_busyModel != value)
                {
                    _Is_busyModel = value;
                    NotifyPropertyChanged("Is_busyModel");
                }
            }
        }

        #endregion

        #region Settings

        public ReportSettings Settings
        {
            get { return _settings; }
            set
            {
                // Passes through SetDirtyProperty and then raises the Settings notification on
                // every assignment, whether or not the ReportSettings reference changed.
                SetDirtyProperty(ref _settings, value, "Settings");
                NotifyPropertyChanged("Settings");
            }
        }

        #endregion

        #region RemoveTestPlanRunsCommand

        public DelegateCommand RemoveTestPlanRunsCommand
        {
            get { return _removeTestPlanRunsCommand; }
            set
            {
                if (_removeTestPlanRunsCommand != value)
                {
                    _removeTestPlanRunsCommand = value;
                    NotifyPropertyChanged("RemoveTestPlanRunsCommand");
                }
            }
        }

        #endregion

        #region ViewBrowseReportCommand

        public DelegateCommand ViewBrowseReportCommand
        {
            get { return _viewBrowseReportCommand; }
            set
            {
                if (_viewBrowseReportCommand != value)
                {
                    _viewBrowseReportCommand = value;
                    NotifyPropertyChanged("ViewBrowseReportCommand");
                }
            }
        }

        #endregion

        #region result_set
        public ResultDataType Data_ResultSet
        {
            get { return _data_ResultSet; }
            set
            {
                // The new result type is stored and announced only when it differs from the
                // current one under ResultDataType's != operator.
                if (_data_ResultSet != value)
                {
                    _data_ResultSet = value;

                    NotifyPropertyChanged("Data_ResultSet");
                }
            }
        }

        public ObservableCollection<ValueSelectionPair<ResultDataType>> ResultSetOptions
        {
            get { return _resultSetOptions; }
            set
            {
                // Replacing the options collection is announced here. Items added to or removed
                // from the current collection are reported through the ObservableCollection's own
                // CollectionChanged event.
                if (_resultSetOptions != value)
                {
                    _resultSetOptions = value;
                    NotifyPropertyChanged("ResultSetOptions");
                }
            }
        }

        #endregion

        #region ReportModelCollection

        public ReportModelCollection ReportModelCollection
        {
            get { return _reportModelCollection; }
            set
            {
                // The guard compares collection instances, not contents, so refilling the same
                // ReportModelCollection raises nothing here.
                if (_reportModelCollection != value)
                {
                    _reportModelCollection = value;
                    NotifyPropertyChanged("ReportModelCollection");
                }
            }
        }

        #endregion

        #region RunModelCollection

        public ReportRunModelCollection RunModelCollection
        {
            get { return _runModelCollection; }
            set
            {
                // Announced only when a different collection instance is assigned. Reloading the
                // same instance in place raises no RunModelCollection notification.
                if (_runModelCollection != value)
                {
                    _runModelCollection = value;
                    NotifyPropertyChanged("RunModelCollection");
                }
            }
        }


        #endregion

        #region SelectedRunHistoryChangeCommand

        public DelegateCommand SelectedRunHistoryChangeCommand
        {
            get { return _selectedRunHistoryChangeCommand; }
            set
            {
                if (_selectedRunHistoryChangeCommand != value)
                {
                    // Stored and announced only when a different command instance is assigned.
                    _selectedRunHistoryChangeCommand = value;
                    NotifyPropertyChanged("SelectedRunHistoryChangeCommand");
                }
            }
        }

        #endregion       


        #region ReportsRunHistoryCollection
        public ReportRunHistoryCollection ReportsRunHistoryCollection
        {
            get { return _reportsRunHistoryCollection; }
            set
            {
                if (_reportsRunHistoryCollection != value)
                {
                    // Reference guard like the other collection properties: refilling the same
                    // history collection raises nothing here.
                    _reportsRunHistoryCollection = value;
                    NotifyPropertyChanged("ReportsRunHistoryCollection");
                }
            }
        }

        #endregion

        #region Radiobuttons View
        public string Final_Status
        {
            get { return _Final_Status; }
            set
            {
                // Set without an equality check, so every assignment, even of the same status
                // text, raises Final_Status.
                _Final_Status = value;
                NotifyPropertyChanged("Final_Status");
            }
        }

        public int All_Value
        {
            get { return _All_Value; }
            set
            {
                // The status counts are set without a guard. Writing the same value, for example 0
                // over 0, still raises a notification, so listeners refresh on every recount.
                _All_Value = value;
                NotifyPropertyChanged("All_Value");
            }
        }
        public int Pass_Value
        {
            get { return _Pass_Value; }
            set
            {
                // Same unguarded pattern as All_Value: each write raises Pass_Value.
                _Pass_Value = value;
                NotifyPropertyChanged("Pass_Value");
            }
        }
        public int Fail_Value
        {
            get { return _Fail_Value; }
            set
            {
                // Same unguarded pattern: each write raises Fail_Value.
                _Fail_Value = value;
                NotifyPropertyChanged("Fail_Value");
            }
        }
        public int Warning_Value
        {
            get { return _Warning_Value; }
            set
            {
                // Same unguarded pattern: each write raises Warning_Value.
                _Warning_Value = value;
                NotifyPropertyChanged("Warning_Value");
            }
        }
        public int Error_Value
        {
            get { return _Error_Value; }
            set
            {
                // Same unguarded pattern: each write raises Error_Value.
                _Error_Value = value;
                NotifyPropertyChanged("Error_Value");
            }
        }

        public int Running_Value
        {
            get { return _Running_Value; }
            set
            {
                // Same unguarded pattern: each write raises Running_Value.
                _Running_Value = value;
                NotifyPropertyChanged("Running_Value");
            }
        }
        public bool Is_All_Checked
        {
            get { return _Is_All_Checked; }
            set
            {
                // Setting this flag leaves the other Is_*_Checked flags untouched. Any flags that
                // are still set stay set until they are written separately.
                _Is_All_Checked = value;
                NotifyPropertyChanged("Is_All_Checked");
            }
        }
        public bool Is_Pass_Checked
        {
            get { return _Is_Pass_Checked; }
            set
            {
                // Unguarded, so re-setting true still raises Is_Pass_Checked.
                _Is_Pass_Checked = value; 
                NotifyPropertyChanged("Is_Pass_Checked");
            }
        }

        public bool Is_Fail_Checked
        {
            get { return _Is_Fail_Checked; }
            set
            {
                // Unguarded, so re-setting the same value still raises Is_Fail_Checked.
                _Is_Fail_Checked = value;
                NotifyPropertyChanged("Is_Fail_Checked");
            }
        }
        public bool Is_Warning_Checked
        {
            get { return _Is_Warning_Checked; }
            set
            {
                // Unguarded, so re-setting the same value still raises Is_Warning_Checked.
                _Is_Warning_Checked = value;
                NotifyPropertyChanged("Is_Warning_Checked");
            }
        }

        public bool Is_Error_Checked
        {
            get { return _Is_Error_Checked; }
            set
            {
                // Unguarded, so re-setting the same value still raises Is_Error_Checked.
                _Is_Error_Checked = value; 
                NotifyPropertyChanged("Is_Error_Checked");
            }
        }

        public bool Is_Running_Checked
        {
            get { return _Is_Running_Checked; }
            set
            {
                // Unguarded, so re-setting the same value still raises Is_Running_Checked.
                _Is_Running_Checked = value;
                NotifyPropertyChanged("Is_Running_Checked");
            }
        }

        #endregion

        #region ResultsSelectionCommand

        public Selvivik.Common.Command.DelegateCommand<string> ResultsSelectionCommand
        {
            get { return _resultsSelectionCommand; }
            set
            {
                // The command takes a string parameter. A view passing a non-string
                // CommandParameter would not match this command's parameter type.
                if (_resultsSelectionCommand != value)
                {
                    _resultsSelectionCommand = value;
                    NotifyPropertyChanged("ResultsSelectionCommand");
                }
            }
        }

        #endregion






        #region PieChartCollection
        /// <summary>
        /// Gets the pie chart collection.
        /// </summary>
        /// <value>The pie chart collection.</value>
        public ChartModelCollection PieChartCollection
        {
            get { return _pieChartCollection; }
            set
            {
                // Announced only when a different chart collection instance is assigned.
                if (_pieChartCollection != value)
                {
                    _pieChartCollection = value;
                    NotifyPropertyChanged("PieChartCollection");
                }
            }
        }

        #endregion

        #region GroupsCollection

        /// <summary>
        /// Gets the groups collection.
        /// </summary>
        /// <value>The groups collection.</value>
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                // Replacing the groups collection raises GroupsCollection. Changes inside the
                // current collection are not announced here.
                if (_groupsCollection != value)
                {
                    _groupsCollection = value;
                    NotifyPropertyChanged("GroupsCollection");
                }
            }
        }

        #endregion        

        #region ImportGoUrlsCommand

        /// <summary>
        /// Gets the import go urls command.
        /// </summary>
        /// <value>The import go urls command.</value>
        public DelegateCommand ImportGoUrlsCommand
        {
            get { return _importGoUrlsCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_importGoUrlsCommand != value)
                {
                    _importGoUrlsCommand = value;
                    NotifyPropertyChanged("ImportGoUrlsCommand");
                }
            }
        }

        #endregion

        #region ExportGoUrlsCommand

        /// <summary>
        /// Gets the export go urls command.
        /// </summary>
        /// <value>The export go urls command.</value>
        public DelegateCommand ExportGoUrlsCommand
        {
            get { return _exportGoUrlsCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_exportGoUrlsCommand != value)
                {
                    _exportGoUrlsCommand = value;
                    NotifyPropertyChanged("ExportGoUrlsCommand");
                }
            }
        }
        #endregion

        #region OpenBrowserCommand

        #region SelectedBrowserTab
        /// <summary>
        /// Gets the selected browser tab.
        /// </summary>
        /// <value>The selected browser tab.</value>
        public CefBrowserView SelectedBrowserTab
        {
            get { return _selectedBrowserTab; }
            set
            {
                // Compared by reference, so re-selecting the tab already held raises no
                // SelectedBrowserTab notification.
                if (_selectedBrowserTab != value)
                {
                    _selectedBrowserTab = value;
                    NotifyPropertyChanged("SelectedBrowserTab");
                }
            }
        }

        #endregion

        #region RefreshBenchmarkCommand

        public Selvivik.Common.Command.DelegateCommand RefreshBenchmarkCommand
        {
            get { return _refreshBenchmarkCommand; }
            set
            {
                // A Selvivik.Common.Command.DelegateCommand, not the aliased Telerik one, so only
                // that type can be assigned here.
                if (_refreshBenchmarkCommand != value)
                {
                    _refreshBenchmarkCommand = value;
                    NotifyPropertyChanged("RefreshBenchmarkCommand");
                }
            }
        }
        #endregion

        #region RefreshGroupsCommand

        /// <summary>
        /// Gets the refresh groups command.
        /// </summary>
        /// <value>The refresh groups command.</value>
        public DelegateCommand RefreshGroupsCommand
        {
            get { return _refreshGroupsCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_refreshGroupsCommand != value)
                {
                    _refreshGroupsCommand = value;
                    NotifyPropertyChanged("RefreshGroupsCommand");
                }
            }
        }
        #endregion



        #region AddReportsCommand

        public DelegateCommand AddReportsCommand
        {
            get { return _addReportsCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_addReportsCommand != value)
                {
                    _addReportsCommand = value;
                    NotifyPropertyChanged("AddReportsCommand");
                }
            }
        }
        #endregion

        #region TableauSearchCommand

        public Selvivik.Common.Command.DelegateCommand<object> TableauSearchCommand
        {
            get { return _TableauSearchCommand; }
            set
            {
                // Unlike the other Tableau commands held in fields, this one is announced when it
                // is replaced.
                if (_TableauSearchCommand != value)
                {
                    _TableauSearchCommand = value;
                    NotifyPropertyChanged("TableauSearchCommand");
                }
            }
        }

        #endregion

        #region ViewOrEditParametersCommand

        public DelegateCommand ViewOrEditParametersCommand
        {
            get { return _viewOrEditParametersCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_viewOrEditParametersCommand != value)
                {
                    _viewOrEditParametersCommand = value;
                    NotifyPropertyChanged("ViewOrEditParametersCommand");
                }
            }

        }

        #endregion

        public DelegateCommand ShowBrowserCommand
        {
            get { return _showBrowserCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_showBrowserCommand != value)
                {
                    _showBrowserCommand = value;
                    NotifyPropertyChanged("ShowBrowserCommand");
                }
            }

        }

        public SeriesMappingCollection diagramMappings
        {
            get { return _diagramMappings; }
            set
            {
                // Replacing the mappings loaded from the mappings1 resource is announced under the
                // lower-case property name diagramMappings, the name bindings must use.
                if (_diagramMappings != value)
                {
                    _diagramMappings = value;
                    NotifyPropertyChanged("diagramMappings");
                }
            }

        }


        public ChartModelCollection ChartCollection
        {
            get { return _chartCollection; }
            set
            {
                // Reference guard: filling the existing ChartModelCollection in place raises
                // nothing here.
                if (_chartCollection != value)
                {
                    _chartCollection = value;
                    NotifyPropertyChanged("ChartCollection");
                }
            }
        }

        public List<string> AvailableReports
        {
            get { return _availableReports; }
            set
            {
                // Only a new List instance is announced. Calling Add on the current list leaves
                // bound views showing the old items.
                if (_availableReports != value)
                {
                    _availableReports = value;
                    NotifyPropertyChanged("AvailableReports");
                }

            }
        }

        public string SelectedReport
        { 
            get { return _selectedReport; }
            set
            {
                // String != compares contents in C#, so setting "A" when "A" is already stored
                // raises nothing, even if it is a different string instance.
                if (_selectedReport != value)
                {
                    _selectedReport = value;
                    NotifyPropertyChanged("SelectedReport");
                }
            }
        }

        public List<string> AvailableUsers
        {
            get { return _availableUsers; }
            set
            {
                // Only a new List instance is announced. Items changed in the current list are not
                // reported.
                if (_availableUsers != value)
                {
                    _availableUsers = value;
                    NotifyPropertyChanged("AvailableUsers");
                }

            }
        }

        public string SelectedReportUser
        {
            get { return _selectedReportUser; }
            set
            {
                // Compared by string contents, so an equal user name raises no notification.
                if (_selectedReportUser != value)
                {
                    _selectedReportUser = value;
                    NotifyPropertyChanged("SelectedReportUser");
                }
            }
        }

        public List<string> AvailableFormats
        {
            get { return _availableFormats; }
            set
            {
                // Only a new List instance is announced. Items changed in the current list are not
                // reported.
                if (_availableFormats != value)
                {
                    _availableFormats = value;
                    NotifyPropertyChanged("AvailableFormats");
                }

            }
        }

        public string SelectedFormat
        {
            get { return _selectedFormat; }
            set
            {
                // Compared by string contents, so an equal format name raises no notification.
                if (_selectedFormat != value)
                {
                    _selectedFormat = value;
                    NotifyPropertyChanged("SelectedFormat");
                }
            }
        }

        public List<string> StatisticsUsers
        {
            get { return _statisticsUsers; }
            set
            {
                // Only a new List instance is announced. Items changed in the current list are not
                // reported.
                if (_statisticsUsers != value)
                {
                    _statisticsUsers = value;
                    NotifyPropertyChanged("StatisticsUsers");
                }

            }
        }

        public string SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                // Compared by string contents, so re-selecting the same user raises no
                // notification.
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                    NotifyPropertyChanged("SelectedUser");
                }
            }
        }

        public ReportRunModelCollection StatisticsRunModelCollection
        {
            get { return _statistcsRunModelCollection; }
            set
            {
                // The notification uses the property name StatisticsRunModelCollection, not the
                // field name, and fires only for a new collection instance.
                if (_statistcsRunModelCollection != value)
                {
                    _statistcsRunModelCollection = value;
                    NotifyPropertyChanged("StatisticsRunModelCollection");
                }
            }

        }

        public DelegateCommand ScheduleCommand
        {
            get { return _scheduleCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_scheduleCommand != value)
                {
                    _scheduleCommand = value;
                    NotifyPropertyChanged("ScheduleCommand");
                }
            }

        }

        #region ViewTextCommand
        /// <summary>
        /// Gets the view text command.
        /// </summary>
        /// <value>The view text command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> ViewTextCommand
        {
            get { return _ViewTextCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_ViewTextCommand != value)
                {
                    _ViewTextCommand = value;
                    NotifyPropertyChanged("ViewTextCommand");
                }
            }
        }

        #endregion

        #region OnScheduleOpenCommand

        /// <summary>
        /// Gets the on schedule open command.
        /// </summary>
        /// <value>The on schedule open command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> OnScheduleOpenCommand
        {
            get { return _onScheduleOpenCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_onScheduleOpenCommand != value)
                {
                    _onScheduleOpenCommand = value;
                    NotifyPropertyChanged("OnScheduleOpenCommand");
                }
            }
        }

        #endregion

        #region TabSelectionCommand

        /// <summary>
        /// Gets the tab selection command.
        /// </summary>
        /// <value>The tab selection command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> TabSelectionCommand
        {
            get { return _TabSelectionCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_TabSelectionCommand != value)
                {
                    _TabSelectionCommand = value;
                    NotifyPropertyChanged("TabSelectionCommand");
                }
            }
        }
        #endregion

        #region EditCommand

        /// <summary>
        /// Gets the edit parameters command.
        /// </summary>
        /// <value>The edit parameters command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> EditParameters
        {
            get { return _EditParameters; }
            set
            {
                // Replacing the command raises EditParameters, the property's own name.
                if (_EditParameters != value)
                {
                    _EditParameters = value;
                    NotifyPropertyChanged("EditParameters");
                }
            }
        }

        #endregion

        #region Param_Collection
        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get { return _Param_Collection; }
            set
            {
                // Stored without a guard, so even re-assigning the same collection raises
                // Param_Collection.
                _Param_Collection = value; 
                NotifyPropertyChanged("Param_Collection");
            }
        }


        /// <summary>
        /// Gets the collection view.
        /// </summary>
        /// <value>The collection view.</value>
        public ICollectionView Parameters_Collection
        {
            get { return _Parameters_Collection; }
            // Stored silently. A view bound to Parameters_Collection keeps the old ICollectionView
            // until it reads the property again.
            set { _Parameters_Collection = value; }
        }
        #endregion

        #region Control

        #endregion


        #region ALMConnection_Visibilty
        public Visibility ALMConnection_Visibilty
        {
            get { return _almConnection_Visibilty; }
            set
            {
                // Unguarded, so setting Visible over Visible still raises ALMConnection_Visibilty.
                _almConnection_Visibilty = value;
                NotifyPropertyChanged("ALMConnection_Visibilty");
            }
        }
        #endregion

        #region SelectedALMConnection
        public ALMConnectionModel SelectedAlmConnection
        {
            get { return _SelectedALMConnection; }
            set
            {
                // Checked for a change first and only then passed to SetDirtyProperty, so an
                // unchanged selection is never handed to that helper. The explicit notification
                // then always follows it.
                if (_SelectedALMConnection != value)
                {
                    SetDirtyProperty(ref _SelectedALMConnection, value, "SelectedAlmConnection");
                    NotifyPropertyChanged("SelectedAlmConnection");
                }
            }
        }
        #endregion

        #region BrowseCommand


        #endregion

        #region ALMVisibilty
        #endregion

        #region Avarage Data Collection
        public ChartModelCollection ReportAvarageDataCollection
        {
            get { return _reportAvarageDataCollection; }
            set
            {
                // Stored and announced only when a different chart collection instance is
                // assigned.
                if (_reportAvarageDataCollection != value)
                {
                    _reportAvarageDataCollection = value;
                    NotifyPropertyChanged("ReportAvarageDataCollection");
                }
            }
        }
        #endregion

        #region ReportHistoryCollection

        /// <summary>
        /// Gets the report history collection.
        /// </summary>
        /// <value>The report history collection.</value>
        public ChartModelCollection ReportHistoryCollection
        {
            get { return _reportHistoryCollection; }
            set
            {
                // Stored and announced only when a different chart collection instance is
                // assigned.
                if (_reportHistoryCollection != value)
                {
                    _reportHistoryCollection = value;
                    NotifyPropertyChanged("ReportHistoryCollection");
                }
            }


        }

        #endregion

        #region OpenRunHistoryCommand

        /// <summary>
        /// Gets the open run history command.
        /// </summary>
        /// <value>The open run history command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> OpenRunHistoryCommand
        {
            get { return _OpenRunHistoryCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_OpenRunHistoryCommand != value)
                {
                    _OpenRunHistoryCommand = value;
                    NotifyPropertyChanged("OpenRunHistoryCommand");
                }
            }


        }
        #endregion

        #region OpenRunCommand

        /// <summary>
        /// Gets the open run command.
        /// </summary>
        /// <value>The open run command.</value>
        public Selvivik.Common.Command.DelegateCommand<object> OpenRunCommand
        {
            get { return _OpenRunCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_OpenRunCommand != value)
                {
                    _OpenRunCommand = value;
                    NotifyPropertyChanged("OpenRunCommand");
                }
            }
        }


        #endregion

        #region OpenStatisticsCommand

        public Selvivik.Common.Command.DelegateCommand<object> OpenStatisticsCommand
        {
            get { return _OpenStatisticsCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_OpenStatisticsCommand != value)
                {
                    _OpenStatisticsCommand = value;
                    NotifyPropertyChanged("OpenStatisticsCommand");
                }
            }


        }

        #endregion

        #region OpenHomeActionCommand

        public Selvivik.Common.Command.DelegateCommand<object> OpenHomeActionCommand
        {
            get { return _OpenHomeActionCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_OpenHomeActionCommand != value)
                {
                    _OpenHomeActionCommand = value;
                    NotifyPropertyChanged("OpenHomeActionCommand");
                }
            }


        }

        #endregion

        #region PropertiesCommand

        /// <summary>
        /// Gets the properties command.
        /// </summary>
        /// <value>
        /// The properties command.
        /// </value>
        public Selvivik.Common.Command.DelegateCommand PropertiesCommand
        {
            get { return _PropertiesCommand; }
            set
            {
                // A Selvivik.Common.Command.DelegateCommand without a type parameter, so only that
                // type can be assigned here, not the Telerik one.
                if (_PropertiesCommand != value)
                {
                    _PropertiesCommand = value;
                    NotifyPropertyChanged("PropertiesCommand");
                }
            }

        }
        #endregion        

        #region SelectedDCITEM
        public RCMenuItem SelectedDCITEM
        {
            get { return _SelectedDCITEM; }
            set
            {
                // Reference guard: selecting the same menu item again raises no SelectedDCITEM
                // notification.
                if (_SelectedDCITEM != value)
                {  
                    _SelectedDCITEM = value;
                    NotifyPropertyChanged("SelectedDCITEM");
                }
            }
        }
        #endregion

        #region From_Properties
        public bool From_Properties
        {
            get { return _from_properties; }
            set
            {
                // Stored without an equality check, so every assignment raises a notification.
                _from_properties = value;
                NotifyPropertyChanged("SelectedDCITEM");
            }
        }
        #endregion

        #region Is_BreadCrumClick
        public bool Is_BreadCrumClick
        {
            get { return _is_BreadCrumClick; }
            set
            {
                // Stored without an equality check, so every assignment raises a notification.
                _is_BreadCrumClick = value;
                NotifyPropertyChanged("SelectedDCITEM");
            }
        }
        #endregion

        #region notifiy
        public ICollectionView notifyCollectionView
        {
            get { return notify; }
            set
            {
                // Stored silently, with no change notification.
                notify = value;
            }
        }
        #endregion

        public Selvivik.Common.Command.DelegateCommand<object> CaptureCommand
        {
            get { return _captureCommand; }
            set
            {
                // Stored without any notification, so a control that has already bound to
                // CaptureCommand keeps the earlier command.
                if (_captureCommand != value)
                {
                    _captureCommand = value;

                }
            }

        }

        #endregion

        #region OpenBrowserCommand

        public Selvivik.Common.Command.DelegateCommand<object> RadMenuGroupCommand
        {
            get { return _RadMenuGroupCommand; }
            set
            {
                // Stored and announced only when a different command instance is assigned.
                if (_RadMenuGroupCommand != value)
                {
                    _RadMenuGroupCommand = value;
                    NotifyPropertyChanged("RadMenuGroupCommand");
                }
            }
        }
        #endregion
        #endregion
    }
}
