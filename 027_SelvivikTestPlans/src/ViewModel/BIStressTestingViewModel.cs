/*
 * Declares the private state of a partial view model derived from SchedulerViewModelBase, and
 * holds no logic of its own. The fields are command slots, run and result collections, two timers,
 * a cancellation token source, and flags for busy, saving and navigation state. A few of them get
 * their objects at construction from initializers, so they are never null at first. All the others
 * start at the default for their type: null, false or 0.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;

using Selvivik.Lib;
using Microsoft.Win32;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Data;
using System.Web;
using System.Collections;
using Selvivik.Common.Helper;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {


        #region Declarations

        /// <summary>
        /// An int field starts at 0, so the first page index is selected until something assigns
        /// another value.
        /// </summary>
        private int _radwizard_selectedpageindex;



        /// <summary>
        /// Neither enumerable has an initializer, so both stay null until assigned.
        /// </summary>
        private IEnumerable<eRun> eRunArray;
        private IEnumerable<eRunStatus> eRunStatusArray;

        LabelView _labelControl;
        /// <summary>
        /// Starts null. A token taken from a source reports cancellation only after Cancel is
        /// called on that same source instance. Replacing the field with a new source does not
        /// cancel tokens already handed out.
        /// </summary>
        System.Threading.CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Declares two System.Timers.Timer fields in one statement, and both start null. Elapsed
        /// on this timer type runs on a thread pool thread, so handlers that change WPF-bound state
        /// must marshal to the UI dispatcher.
        /// </summary>
        System.Timers.Timer timer, refreshtimer;

        /// <summary>
        /// Starts false.
        /// </summary>
        bool dataSaving = false;

        /// <summary>
        /// Created by the initializer, so the tab steps collection exists before any constructor
        /// body runs.
        /// </summary>
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();

        private bool _isStopEnable;

        private int _usersRunning;

        private Selvivik.Common.Command.DelegateCommand<string> _testPlanCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _downloadCommand;
        private TestPlan _testPlan;
        private string _t_site;
        private BIModelCollection _userCollection;

        /// <summary>
        /// Explicitly null until a selection is stored.
        /// </summary>
        private BISoftwareTypeCollection _BISoftwareTypes_Selected = null;//SPLAT-10863
        /// <summary>
        /// Each view model instance gets its own busy model at construction.
        /// </summary>
        private IsBusyModel _Is_busyModel = new IsBusyModel();

        private bool _isNext;
        private bool _isSettingsChecked;


        //SPLAT-10095,10121
        private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;
        private Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;

        //SPLAT-10962 
        private StressModelCollection _stressDataCollection = new StressModelCollection();

        private Selvivik.Common.Command.DelegateCommand<object> _addDashboardPagesCommand;
        /// <summary>
        /// The unqualified DelegateCommand resolves to the Selvivik.Common.Command type through the
        /// alias at the top of the file, not to the Telerik type.
        /// </summary>
        private DelegateCommand _importDashboardUrlsCommand;
        private DelegateCommand _exportDashboardUrlsCommand;
        private DelegateCommand _removeDashboardPagesCommand;

        /// <summary>
        /// This is the Telerik command type, chosen by its full name because the unqualified name
        /// is aliased to the Selvivik type.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;

        /// <summary>
        /// Like the other unqualified DelegateCommand fields, this resolves through the alias to
        /// the Selvivik command type.
        /// </summary>
        private DelegateCommand _saveCommand;
        private DelegateCommand _saveDataCommand;

        private DelegateCommand _saveSettingsCommand;

        private bool _from_properties;
        //SPLAT-9784
        private IsBusyModel _isBuzySetting = new IsBusyModel();

        /// <summary>
        /// The generic form is written with its full namespace, which always names the Selvivik
        /// type because the alias covers only the non-generic name.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _importUsersCommand;


        private DelegateCommand _runCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _removeTestPlanRunsCommand;
        private DelegateCommand _scheduleCommand;

        private StressRunResultCollection _stressRunsCollection;

        StressTestRunHistoryCollection _runHistoryCollection;

        /// <summary>
        /// Unlike the neighbouring fields, this one is public, and it starts as Collapsed.
        /// </summary>
        public System.Windows.Visibility _ALMVisibilty = System.Windows.Visibility.Collapsed;

        // SPLAT-9786
        RadObservableCollection<LineChartModel> _barChartData = new RadObservableCollection<LineChartModel>();

        /// <summary>
        /// Two fields share one declaration. Only the first has an initializer, and it sets null,
        /// which is also the default the second receives.
        /// </summary>
        private ChartModelCollection _chartCollection = null, _chartModeCollection;


        // SPLAT-9567
        private AccessGroupsModelCollection _groupsCollection;
        private DelegateCommand _refreshGroupsCommand;

        //SPLAT-10168
        private StressRunResultCollection _runData = new StressRunResultCollection();

        // SPLAT-10472
        private ObservableCollection<Common.Controls.ColumnDefinition> _runHistoryColumnCollection;
        /// <summary>
        /// Run history data is created up front, as the run data collection above it is.
        /// </summary>
        private StressRunResultCollection _runHistoryData = new StressRunResultCollection();

        private Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;

        private bool _is_BreadCrumClick;

        private Selvivik.Common.Command.DelegateCommand<object> _TableauSearchCommand;
        private STMenuItem _root;
        private STMenuItem _SelectedDCITEM = null;

        private DelegateCommand _refreshBenchmarkCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunSettingsCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;

        private DelegateCommand _PropertiesCommand;
        private DelegateCommand _OpenStatisticsCommand;

        /// <summary>
        /// The full name selects the Telerik command type, the same way as for
        /// _addConnectionCommand.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;


        #region Dispose flag
        /// <summary>
        /// Starts false, so an instance begins as not disposed.
        /// </summary>
        private bool disposed = false;
        #endregion


        private DelegateCommand _VerifyCommand;



        private Selvivik.Common.Command.DelegateCommand<object> _EditParameters;

        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;
        /// <summary>
        /// An ICollectionView wraps a source collection to give sorting, filtering and grouping.
        /// The source itself is not changed by these.
        /// </summary>
        private ICollectionView _Parameters_Collection;

        /// <summary>
        /// Starts Collapsed, the same initial value as the public _ALMVisibilty field.
        /// </summary>
        private System.Windows.Visibility _almConnection_Visibilty = System.Windows.Visibility.Collapsed;
        private ALMConnectionModel _SelectedALMConnection;
        private DelegateCommand _browseCommand;
        private string _avarageLoginTime;
        private DelegateCommand _stopCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;

        private Selvivik.Common.Command.DelegateCommand<object> _webResponseInfoCommand;

        /// <summary>
        /// Another collection view that starts null, like _Parameters_Collection.
        /// </summary>
        private ICollectionView notify;

        private DelegateCommand _saveNotifyCommand;

        /// <summary>
        /// Another Telerik command field, written with its full name for the same reason as
        /// _SendEmailCommand.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;

        private DelegateCommand _refreshRunHistoryCommand;

        private string _Adv_Settings;
        #endregion
    }
}
