/*
 * Holds the private state of one part of the run view model: busy and cancellation state, the test
 * plan and settings, collections of run models and results for reports, pages and visuals, chart
 * data, connection-mapping state, two timers and the backing fields for its commands. Only fields
 * are declared here, and each takes the language default unless it has an initializer.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Controls.Browser;
using Selvivik.Entities;
using LineChartModel = Selvivik.CommonControls.Model.PowerBI.LineChartModel;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;
using Selvivik.Lib;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.ComponentModel;
using Telerik.Windows.Data;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Common.Data;
using Selvivik.Controls.HeadlessBrowser;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        #region Variable
        /// <summary>
        /// The explicit zero matches the default an int field gets anyway, so the initializer
        /// changes nothing.
        /// </summary>
        int BMdata_saveTime = 0;
        private DelegateCommand<object> _importUsersCommand;

        /// <summary>
        /// Written with the full Telerik namespace because Telerik.Windows.Controls is not
        /// imported, while the unqualified DelegateCommand fields below bind to a type from the
        /// imported namespaces.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;

        private Telerik.Windows.Controls.DelegateCommand _viewBenchMarkDataCommand;

        private Telerik.Windows.Controls.DelegateCommand _viewTargetDataCommand;

        private Telerik.Windows.Controls.DelegateCommand _differencesCommand;

        private DelegateCommand<object> _OpenRunHistoryCommand;

        private Telerik.Windows.Controls.DelegateCommand _PageDifferencesCommand;

        private Telerik.Windows.Controls.DelegateCommand _filterDifferencesCommand;

        private Telerik.Windows.Controls.DelegateCommand _VisualDifferencesCommand;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject
        /// is set, so a handler that touches bound WPF state must marshal to the dispatcher.
        /// </summary>
        private System.Timers.Timer timer;
        private System.Timers.Timer refreshtimer;
        private bool dataSaving = false;
        #endregion

        #region ApplicationProperty
        private IsBusyModel _busyModel;

        /// <summary>
        /// A CancellationTokenSource cannot be reset after Cancel, so a run that starts after a
        /// cancelled one needs a fresh instance; the source is also IDisposable.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        private TestPlan _testPlan;
        private ProgressBarItem _currentStep;

        private BIModel _bIModel;

        private bool _isStopEnable;

        private PBITestCaseRunModelCollection _runModelCollection;

        private PBISettings _settings;

        private AccessGroupsModelCollection _groupsCollection;

        private DelegateCommand _stopCommand;
        private DelegateCommand _runCommand;
        private PBITestCaseBaseRunModel _PBI_selected;

        private int _usersRunning;

        private ICollectionView notify;
        private DelegateCommand _saveNotifyCommand;
        private DelegateCommand<object> _OpenRunSettingsCommand;

        private bool disposed;

        private string _avarageLoginTime;

        /// <summary>
        /// The element type resolves through the using alias at the top to the PowerBI
        /// LineChartModel, not to any same-named type in the other imported namespaces.
        /// </summary>
        private RadObservableCollection<LineChartModel> _barChartData;
        private ChartModelCollection _chartCollection;

        private PBITestRunResultCollection _runData;
        private DelegateCommand<object> _webResponseInfoCommand;

        private PBITestCaseBaseCollection _WorkspaceCollection;

        private int _TabSelectedIndex;

        private PBITestCaseRunModelCollection _ReportRunCollection;

        private PBITestCaseRunModelCollection _PageRunCollection;

        private PBITestCaseRunModelCollection _VisualWithNoDataCollection;

        private PBITestCaseRunModelCollection _VisualRunCollection;

        private VisualDataRulesRunCollection _Visual_Rule_Run_Collection;
        /// <summary>
        /// Starts Hidden, so the connection-mapping part is not shown until this changes; unlike
        /// Collapsed, Hidden still reserves its layout space.
        /// </summary>
        private Visibility _ConnectionMappingVisibility = Visibility.Hidden;
        private PBITestCaseBaseCollection _ReportsCollection;
        private DelegateCommand<object> _DisplayVisualRule_ResultCommand;
        private DelegateCommand _openConnectionMappingCommand;
        private DelegateCommand _BacktoRunCommand;
        private DelegateCommand _SaveMappingCommand;
        private BIModel _targetConnection;
        /// <summary>
        /// Starts Visible, the opposite of the connection-mapping visibility, so the two begin in
        /// opposite states.
        /// </summary>
        private Visibility _MappingGridVisibility = Visibility.Visible;
        private DelegateCommand<object> _MoveupClickCommand;
        private DelegateCommand<object> _RemoveMappingCommand;
        private DelegateCommand<object> _MovedownClickCommand;
        private DelegateCommand<object> _openCommand;        
        private string _Header_Name;

        private PBITestCaseRunModelCollection _Report_Tree_Collection;
        private DelegateCommand<object> _showBrowserCommand;
        private DelegateCommand<object> _Open_Report_Pages_Mapping_Command;
        #endregion
    }
}
