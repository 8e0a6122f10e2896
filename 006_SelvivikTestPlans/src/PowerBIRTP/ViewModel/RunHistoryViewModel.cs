/*
 * Holds the bindable state behind a run-history view for report test plans: the selected run and
 * its results, status text, filter flags and values, busy and progress state, and the test plan
 * with its BIModel. Each setter stores its value and raises a property-changed notification so WPF
 * bindings refresh. Choosing a different run through SelectedRunHistory calls LoadData for it,
 * updates the status text, moves PBI_selected to the run's first entry and re-evaluates the ALM
 * message visibility. Several models are created lazily on first read so bindings never see null.
 * Test_Plan should be assigned before BIModel, because the BIModel setter writes into whichever
 * plan Test_Plan holds at that moment.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Controls;
using Telerik.Windows.Controls;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunHistoryViewModel : SchedulerViewModelBase, Selvivik.Entities.IViewModel
    {
        CommonControls.Model.VisualDataRulesRunCollection _Visual_Rule_Run_Collection;
        /// <summary>
        /// Starts as an empty run rather than null, so SelectedRunHistory is non-null before any
        /// selection, and the first real run assigned differs from it and so triggers LoadData.
        /// </summary>
        PBITestCaseRunHistory _selectedRunHistory = new PBITestCaseRunHistory();
        public Selvivik.CommonControls.Model.VisualDataRulesRunCollection Visual_Rule_Run_Collection
        {
            get
            {
                // The first read, or a read after null was assigned through the setter, builds a
                // new empty collection, so this getter never returns null.
                if (_Visual_Rule_Run_Collection == null)
                {
                    _Visual_Rule_Run_Collection = new Selvivik.CommonControls.Model.VisualDataRulesRunCollection();
                }
                return _Visual_Rule_Run_Collection;
            }
            set
            {
                _Visual_Rule_Run_Collection = value;
                this.OnPropertyChanged(() => this.Visual_Rule_Run_Collection);
            }
        }
        public PBITestCaseRunHistory SelectedRunHistory
        {
            get
            {
                return _selectedRunHistory;
            }

            set
            {
                // Another run chosen (in the runs grid) has its results loaded.
                if (value != null && value != _selectedRunHistory) { var loading = LoadData(value); }
                // LoadData receives the new run before this field is updated, and what it returns
                // is kept only in a local that nothing here waits on; assigning null or the run
                // already selected skips LoadData but still runs the steps below.
                _selectedRunHistory = value;
                // A null selection clears the status text to empty; otherwise it shows the run's
                // Status in text form.
                Final_Status1 = _selectedRunHistory != null ? _selectedRunHistory.Status.ToString() : string.Empty;
                // PBI_selected moves to the run's first entry only when the run has entries; a run
                // with an empty Collection leaves the previous PBI_selected in place.
                if (_selectedRunHistory != null && _selectedRunHistory.Collection.Count() > 0)
                {
                    PBI_selected = _selectedRunHistory.Collection[0];
                }

                OnPropertyChanged(() => this.SelectedRunHistory);
                // ALMVisibilty is computed from SelectedRunHistory, so it has to be re-announced
                // whenever the selection changes or the view keeps the old visibility.
                OnPropertyChanged(() => this.ALMVisibilty);
            }
        }
        public System.Windows.Visibility ALMVisibilty
        {
            get
            {
                // Visible only when a run is selected and it carries a non-empty ALM_Message; a
                // null selection or a null or empty message collapses it.
                if (SelectedRunHistory == null || System.String.IsNullOrEmpty(SelectedRunHistory.ALM_Message))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }

            }
            set
            {
                _ALMVisibilty = value;
                OnPropertyChanged(() => this.ALMVisibilty);
            }
        }
        public System.Windows.Visibility _ALMVisibilty;
        PBITestCaseBaseRunModel _PBI_selected;

        string _Final_Status;
        string _Final_Status1;
        public string Final_Status
        {
            get
            {
                // Null is turned into an empty string on read, so bindings to Final_Status never
                // receive null.
                if (string.IsNullOrEmpty(_Final_Status))
                {
                    _Final_Status = string.Empty;
                }
                return _Final_Status;
            }
            set
            {
                _Final_Status = value;
                OnPropertyChanged(() => this.Final_Status);
            }
        }
        /// <summary>
        /// Carries the selected run's status text; the SelectedRunHistory setter rewrites it on
        /// every selection, including to empty when the selection is null.
        /// </summary>
        public string Final_Status1
        {
            get
            {
                if (string.IsNullOrEmpty(_Final_Status1))
                {
                    _Final_Status1 = string.Empty;
                }
                return _Final_Status1;
            }
            set
            {
                _Final_Status1 = value;
                OnPropertyChanged(() => this.Final_Status1);
            }
        }
        /// <summary>
        /// Created up front so History_collection is non-null from construction; unlike the lazy
        /// properties, a null assigned through the setter stays null because this getter does not
        /// recreate it.
        /// </summary>
        PBITestCaseRunModelCollection _history_collection = new PBITestCaseRunModelCollection();
        public PBITestCaseRunModelCollection History_collection
        {
            get
            {
                return _history_collection;
            }
            set
            {
                _history_collection = value;
                OnPropertyChanged(() => this.History_collection);
            }
        }

        /// <summary>
        /// Status filter flags, one per outcome plus All; these setters only store and notify, and
        /// nothing here keeps All in step with the individual flags.
        /// </summary>
        bool _Is_All_Checked;
        bool _Is_Pass_Checked;
        bool _Is_Fail_Checked;
        bool _Is_Warning_Checked;
        bool _Is_Error_Checked;
        bool _Is_Running_Checked;

        /// <summary>
        /// Per-status integer values that read as 0 until assigned; setting one raises its
        /// notification even when the value is unchanged.
        /// </summary>
        int _All_Value;
        int _Pass_Value;
        int _Fail_Value;
        int _Warning_Value;
        int _Error_Value;
        int _Running_Value;

        public bool Is_All_Checked
        {
            get
            {
                return _Is_All_Checked;
            }
            set
            {
                _Is_All_Checked = value;
                OnPropertyChanged(() => this.Is_All_Checked);
            }
        }
        public bool Is_Pass_Checked
        {
            get
            {
                return _Is_Pass_Checked;
            }
            set
            {
                _Is_Pass_Checked = value;
                OnPropertyChanged(() => this.Is_Pass_Checked);
            }
        }
        public bool Is_Fail_Checked
        {
            get
            {
                return _Is_Fail_Checked;
            }
            set
            {
                _Is_Fail_Checked = value;
                OnPropertyChanged(() => this.Is_Fail_Checked);
            }
        }
        public bool Is_Warning_Checked
        {
            get
            {
                return _Is_Warning_Checked;
            }
            set
            {
                _Is_Warning_Checked = value;
                OnPropertyChanged(() => this.Is_Warning_Checked);
            }
        }
        public bool Is_Error_Checked
        {
            get
            {
                return _Is_Error_Checked;
            }
            set
            {
                _Is_Error_Checked = value;
                OnPropertyChanged(() => this.Is_Error_Checked);
            }
        }
        public bool Is_Running_Checked
        {
            get
            {
                return _Is_Running_Checked;
            }
            set
            {
                _Is_Running_Checked = value;
                OnPropertyChanged(() => this.Is_Running_Checked);
            }
        }
        public int All_Value
        {
            get
            {
                return _All_Value;
            }
            set
            {
                _All_Value = value;
                OnPropertyChanged(() => this.All_Value);
            }
        }
        public int Pass_Value
        {
            get
            {
                return _Pass_Value;
            }
            set
            {
                _Pass_Value = value;
                OnPropertyChanged(() => this.Pass_Value);
            }
        }
        public int Fail_Value
        {
            get
            {
                return _Fail_Value;
            }
            set
            {
                _Fail_Value = value;
                OnPropertyChanged(() => this.Fail_Value);
            }
        }
        public int Warning_Value
        {
            get
            {
                return _Warning_Value;
            }
            set
            {
                _Warning_Value = value;
                OnPropertyChanged(() => this.Warning_Value);
            }
        }
        public int Error_Value
        {
            get
            {
                return _Error_Value;
            }
            set
            {
                _Error_Value = value;
                OnPropertyChanged(() => this.Error_Value);
            }
        }
        public int Running_Value
        {
            get
            {
                return _Running_Value;
            }
            set
            {
                _Running_Value = value;
                OnPropertyChanged(() => this.Running_Value);
            }
        }
        private IsBusyModel _busyModel;
        ProgressBarItem _currentStep;
        public IsBusyModel BusyModel
        {
            get
            {
                // Created on first read so bindings to the busy state always have an object; a
                // null assigned through the setter is replaced on the next read.
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => this.BusyModel);
            }
        }
        /// <summary>
        /// Plain notifying property with no lazy creation, so it reads as null until a step is
        /// assigned.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => this.CurrentStep);
            }
        }
        ChartModelCollection _chartCollection;
        public ChartModelCollection ChartCollection
        {
            get
            {
                // Lazy creation as with the other collections: first read, or a read after a null
                // assignment, yields a fresh empty collection.
                if (_chartCollection == null)
                {
                    _chartCollection = new ChartModelCollection();
                }
                return _chartCollection;
            }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => this.ChartCollection);
            }
        }

        PBITestCaseRunHistoryCollection _reportsRunHistoryCollection;
        public PBITestCaseRunHistoryCollection ReportsRunHistoryCollection
        {
            get
            {
                // Never returns null; a fresh empty history collection is built on first read or
                // after null was assigned.
                if (_reportsRunHistoryCollection == null)
                {
                    _reportsRunHistoryCollection = new PBITestCaseRunHistoryCollection();
                }
                return _reportsRunHistoryCollection;
            }
            set
            {
                _reportsRunHistoryCollection = value;
                OnPropertyChanged(() => this.ReportsRunHistoryCollection);
            }
        }

        private BIModel _bIModel;
        public BIModel BIModel
        {
            get
            {
                // A BIModel created here on first read is not attached to Test_Plan; only the
                // setter copies a model into Test_Plan.BIModel.
                if (_bIModel == null)
                {
                    _bIModel = new BIModel();
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                // Only a non-null model is pushed into the plan; assigning null clears this view
                // model's reference but leaves the plan's BIModel as it was, and the next read
                // then creates a new model not linked to the plan.
                if (value != null)
                {
                    // Writes into the plan held right now, so a later Test_Plan assignment
                    // replaces the plan without carrying this BIModel over; assign Test_Plan
                    // first.
                    Test_Plan.BIModel = _bIModel;
                }
                OnPropertyChanged(() => this.BIModel);
            }
        }

        int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => this.Id);
            }
        }

        CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Starts with an empty plan, so the BIModel setter has a plan to write into even before
        /// Test_Plan is assigned.
        /// </summary>
        Selvivik.Entities.TestPlan _testPlan = new Selvivik.Entities.TestPlan();

        public Selvivik.Entities.TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                // Mirrors the same plan object into TestPlan_Details so both properties refer to
                // one instance.
                this.TestPlan_Details = _testPlan;
                OnPropertyChanged(() => this.Test_Plan);
            }
        }

        public RunHistoryViewModel()
        {
            InitializeData();
        }

        private void InitializeData()
        {
            // Each constructed instance adds its own handlers, and the event holds a reference to
            // this instance for as long as the subscription stays.
            EventsHandler.OnTPClosed += new EventHandler<CommonEventArgs>(EventsHandler_OnTPClosed);
            EventsHandler.OnSendEmail += new EventHandler<CommonEventArgs>(EventsHandler_OnSendEmail);

            if (true)
            {
                int temp = 0;
                // TryParse leaves temp at 0 when the configured text is null or not an integer,
                // for example "abc", so a malformed setting does not throw here.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["BenchmarkDataSaveTimer"], out temp);
            }
        }

        public CancellationTokenSource Task_Canceller
        {
            get
            {
                // One token source is created on first read and returned on every later read until
                // the setter replaces it; after a null assignment the next read creates another.
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => this.Task_Canceller);
            }
        }

        Selvivik.CommonControls.Model.PowerBI.PBISettings _settings;

        /// <summary>
        /// The Telerik command type is written out in full because the alias at the top binds the
        /// bare name DelegateCommand to the Selvivik.Common.Command type; these fields stay null
        /// until assigned.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _viewBenchMarkDataCommand;
        Telerik.Windows.Controls.DelegateCommand _viewTargetDataCommand;
        Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        Telerik.Windows.Controls.DelegateCommand _differencesCommand;
        Telerik.Windows.Controls.DelegateCommand _VisualDifferencesCommand;
        Telerik.Windows.Controls.DelegateCommand _PageDifferencesCommand;
        Telerik.Windows.Controls.DelegateCommand _filterDifferencesCommand;


        /// <summary>
        /// Defaults to 0, the first index, until a value is assigned.
        /// </summary>
        int _TabSelectedIndex;
        
        string _Header_Name;

        Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
        private DelegateCommand<object> _DisplayVisualRule_ResultCommand;

        /// <summary>
        /// Column definitions for the run-history grid, null until assigned.
        /// </summary>
        private ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> _runHistoryColumnCollection;

        Selvivik.CommonControls.Model.PowerBI.PBITestRunResultCollection _runHistoryData;

        private DelegateCommand<object> _webResponseInfoCommand;
        private DelegateCommand<string> _resultsSelectionCommand;
        Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
        /// <summary>
        /// Unlike _history_collection, these four run collections have no initializer and stay null
        /// until assigned.
        /// </summary>
        private PBITestCaseRunModelCollection _ReportRunCollection;
        private PBITestCaseRunModelCollection _PageRunCollection;
        private PBITestCaseRunModelCollection _VisualWithNoDataCollection;
        private PBITestCaseRunModelCollection _VisualRunCollection;
        /// <summary>
        /// Declared with the Selvivik.Common.Command type, unlike the Telerik commands above, so
        /// the two kinds of command are not interchangeable in assignments.
        /// </summary>
        Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
        Telerik.Windows.Controls.DelegateCommand _removeTestPlanRunsCommand;

        DelegateCommand<object> _openCommand;

        /// <summary>
        /// Initialised to empty strings so text bound to them starts blank instead of null.
        /// </summary>
        string _VisualwithDataText = string.Empty;
        string _VisualwithoutDataText = string.Empty;
    }
}
