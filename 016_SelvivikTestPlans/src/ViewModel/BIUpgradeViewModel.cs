/*
 * Declares the private state of a partial view model derived from SchedulerViewModelBase. The
 * state covers a wizard page index, upgrade settings, BI and ALM connection models, run and report
 * collections, per-status result counters with matching filter flags, chart collections and many
 * command fields. It holds declarations only and sets no call order of its own. Its using
 * directives bring in both the Selvivik and the Telerik command namespaces, so which
 * DelegateCommand each field means depends on its qualification.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Command;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Resolves to System.Timers.Timer, since System.Timers is imported and System.Threading is
        /// not. That timer raises Elapsed on a thread-pool thread unless a SynchronizingObject is
        /// set, so any UI update made from its handler has to be marshalled to the dispatcher.
        /// </summary>
        private Timer timer;
        private int _radwizard_selectedpageindex;
        /// <summary>
        /// Written fully qualified instead of importing System.Threading, because that import would
        /// make the unqualified Timer above ambiguous between System.Threading.Timer and
        /// System.Timers.Timer.
        /// </summary>
        private System.Threading.CancellationTokenSource _Task_Canceller;
        private LabelView _labelControl;
        private IsBusyModel _Is_busyModel;
        private bool _isNext;
        private string _helpText;
        private UpgradeSettings _settings;
        private ResultDataType _data_ResultSet;
        /// <summary>
        /// ObservableCollection raises CollectionChanged when items are added or removed. Assigning
        /// a new instance to one of these fields raises nothing by itself, so bound lists see a
        /// replacement only if the change is announced separately.
        /// </summary>
        private ObservableCollection<ValueSelectionPair<ResultDataType>> _resultSetOptions;
        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
        /// <summary>
        /// The using alias maps only the non-generic DelegateCommand name. Every generic command
        /// field in this declaration therefore names the Selvivik namespace in full, which keeps
        /// the chosen type explicit.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<string> _testPlanCommand;
        private TestPlan _testPlan;
        private UpgradeCompareModelCollection _reportsCollection;
        public Visibility _ALMVisibilty;
        private Visibility _almConnection_Visibilty;
        private ALMConnectionModel _SelectedALMConnection;
        /// <summary>
        /// Unqualified DelegateCommand binds to Selvivik.Common.Command.DelegateCommand through the
        /// using alias. Without that alias, the imports of Selvivik.Common.Command and
        /// Telerik.Windows.Controls would make this name ambiguous.
        /// </summary>
        private DelegateCommand _browseCommand;
        private BIModel _bIConnectionOne;
        private BIModel _bIConnectionTwo;
        private string _BIConnectinOne_header;
        private string _BIConnectinTwo_header;
        private UpgradeRunHistoryCollection _runHistoryCollection;
        private UpgradeRunModelCollection _history_collection;
        private string _Final_Status;
        /// <summary>
        /// Counters come one per status (All, Pass, Fail, Warning, Error, Running), and each has a
        /// matching _Is_..._Checked flag below. A new status needs both a counter and a flag to
        /// stay in step with the rest.
        /// </summary>
        private int _All_Value;
        private int _Pass_Value;
        private int _Fail_Value;
        private int _Warning_Value;
        private int _Error_Value;
        private int _Running_Value;
        private bool _Is_All_Checked;
        private bool _Is_Pass_Checked;
        private bool _Is_Fail_Checked;
        private bool _Is_Warning_Checked;
        private bool _Is_Error_Checked;
        private bool _Is_Running_Checked;
        private Selvivik.Common.Command.DelegateCommand<string> _resultsSelectionCommand;
        private ChartModelCollection _chartCollection;
        private ChartModelCollection _pieChartCollection;
        /// <summary>
        /// Telerik's DelegateCommand, not the aliased one. Its full namespace must stay here, or
        /// the field silently becomes the Selvivik type and its construction and bindings no longer
        /// match.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _addReportsCommand;
        private DelegateCommand _removeReportsCommand;
        private DelegateCommand _importGoUrlsCommand;
        private DelegateCommand _exportGoUrlsCommand;
        private DelegateCommand _verifyReportsCommand;
        private bool _isRunSettingsEditable;
        private UpgradeRunModel _reportModel;
        /// <summary>
        /// Another Telerik command like _addConnectionCommand. If the namespace is dropped, the
        /// name rebinds to the aliased Selvivik type.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ViewRunSettingsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _browseReportsCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _saveDataCommand;
        private DelegateCommand _saveSettingsCommand;
        private bool _isStopEnable;
        private DelegateCommand _stopCommand;
        private DelegateCommand _runCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _AddReportPagesCommand;
        private UpgradeRunModelCollection _runModelCollection;
        private Selvivik.Common.Command.DelegateCommand<object> _removeTestPlanRunsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewResultsFileCommandPre;
        private Selvivik.Common.Command.DelegateCommand<object> _viewResultsFileCommandPro;
        private Selvivik.Common.Command.DelegateCommand<object> _viewDifferencesCommand;
        private AccessGroupsModelCollection _groupsCollection;
        private DelegateCommand _refreshGroupsCommand;
        private DelegateCommand _scheduleCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _onScheduleOpenCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _UpdateSelectorsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _createOrViewSelectorsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;
        /// <summary>
        /// Telerik command type, unlike the generic Selvivik command used for the per-run variant
        /// just below.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _ViewErrorMessageRunCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;
        private bool disposed;
        private Selvivik.Common.Command.DelegateCommand<object> _TableauSearchCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _EditParameters;
        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
        private ICollectionView _Parameters_Collection;
        /// <summary>
        /// Public delegate field with no initializer, so it stays null until something assigns it.
        /// Code that invokes it must allow for null, and any code holding this object can replace
        /// it.
        /// </summary>
        public PostMessageDelegate LogCallBack;
        private DelegateCommand _refreshBenchmarkCommand;
        private ICollectionView notify;
        private DelegateCommand _saveNotifyCommand;
        /// <summary>
        /// Telerik command again, unlike the aliased refresh command declared just after it. Keep
        /// the full namespace so the two types stay distinct.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        private DelegateCommand _refreshRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenStatisticsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;
        private DelegateCommand _PropertiesCommand;
        private UPGMenuItem _root;
        private UPGMenuItem _SelectedDCITEM;
        private bool _from_properties;
        private Selvivik.Common.Command.DelegateCommand<object> _viewTableauMarksCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewTableauFiltersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauParametersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauMarksCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _updateTableauFiltersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewOrEditParametersCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _viewCommand;
    }
}
