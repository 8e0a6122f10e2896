/*
 * Holds the view model's backing fields and bindable properties. Each setter stores its value and
 * then raises OnPropertyChanged. Several getters create a default instance on first read, so they
 * never return null. Is_PageControl and Is_Mapping clear each other through their backing fields.
 * CurrentStep_Mapping keeps IsSelected on the step it holds. The three wizard step lists are built
 * by TestCaseSteps when first read.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Command;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;
        private ProgressBarItem _currentStep_Mapping;
        private IsBusyModel _is_BusyModel;
        private DataCompareSettings _settings;
        private DataCompareModelCollection _dataCompareModel_Collection;
        private bool _is_Mapping;
        private bool _isStopEnable;
        private bool disposed;
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Mapping;
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Mapping_PDF;
        private ObservableCollection<ProgressBarItem> _validationsSteps_Mapping;
        /// <summary>
        /// Source of the token that cancellation checks read; it is not created lazily, so it may
        /// be null.
        /// </summary>
        private CancellationTokenSource _task_Canceller;
        private ObservableCollection<Parameter_Collection_Values> _param_Collection;
        private ICollectionView _parameters_Collection;
        private List<DBModel> _etlWorkschemaCollection;
        private ObservableCollection<IETLTestCaseModel> _testSuiteCollection;
        private DataCompareModel _dc_model;
        private string _defaultFormat;
        private DelegateCommand<object> _ViewTextCommand;
        private DelegateCommand _refreshBenchmarkCommand;

        /// <summary>
        /// The step of the plan's wizard this screen shows; its parameters carry the plan's state.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// The step of the mapping wizard a test case is opened in; it is the selected one, whose
        /// connection trees load on demand.
        /// </summary>
        public ProgressBarItem CurrentStep_Mapping
        {
            get { return _currentStep_Mapping; }
            set
            {
                // The previous step is deselected only when a different one is assigned, so
                // re-assigning the same step keeps it selected. Assigning null deselects the old
                // step and leaves no step selected.
                if (_currentStep_Mapping != null && _currentStep_Mapping != value)
                    _currentStep_Mapping.IsSelected = false;
                _currentStep_Mapping = value;
                if (value != null)
                    value.IsSelected = true;
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Recreated when null, even after the setter stored null. Because the getter
                // raises no notification, a bound view sees the new instance only on its next
                // read.
                if (_is_BusyModel == null)
                {
                    _is_BusyModel = new IsBusyModel();
                }
                return _is_BusyModel;
            }
            set
            {
                _is_BusyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        public BIModel BIModel_One
        {
            get { return _bIModel_One; }
            set
            {
                _bIModel_One = value;
                OnPropertyChanged(() => BIModel_One);
            }
        }

        public BIModel BIModel_Two
        {
            get { return _bIModel_Two; }
            set
            {
                _bIModel_Two = value;
                OnPropertyChanged(() => BIModel_Two);
            }
        }

        public DBModel DBModel
        {
            get { return _dbModel; }
            set
            {
                _dbModel = value;
                OnPropertyChanged(() => DBModel);
            }
        }

        public DataCompareSettings Settings
        {
            get
            {
                // Same lazy pattern: a null setting is replaced by a fresh default on the next
                // read.
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public DataCompareModelCollection DataCompareModel_Collection
        {
            get
            {
                // A null collection is replaced by an empty one, so callers can enumerate it
                // without a null check.
                if (_dataCompareModel_Collection == null)
                {
                    _dataCompareModel_Collection = new DataCompareModelCollection();
                }
                return _dataCompareModel_Collection;
            }
            set
            {
                _dataCompareModel_Collection = value;
                OnPropertyChanged(() => DataCompareModel_Collection);
            }
        }

        /// <summary>
        /// True while the page list is shown; it and Is_Mapping are never both true.
        /// </summary>
        public bool Is_PageControl
        {
            get { return _is_PageControl; }
            set
            {
                // The other flag's backing field is written directly rather than through its
                // setter, so the two setters do not call each other. Setting false changes nothing
                // else, so both flags can be false.
                _is_PageControl = value;
                if (value)
                {
                    _is_Mapping = false;
                    OnPropertyChanged(() => Is_Mapping);
                }
                OnPropertyChanged(() => Is_PageControl);
            }
        }

        /// <summary>
        /// True while a test case is open in the mapping wizard.
        /// </summary>
        public bool Is_Mapping
        {
            get { return _is_Mapping; }
            set
            {
                // Mirrors Is_PageControl: only a true value clears the other flag.
                _is_Mapping = value;
                if (value)
                {
                    _is_PageControl = false;
                    OnPropertyChanged(() => Is_PageControl);
                }
                OnPropertyChanged(() => Is_Mapping);
            }
        }

        /// <summary>
        /// The steps of the mapping wizard for the open test case.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Mapping
        {
            // Built on first read. Ids and texts pair by position, so Report A and Report B get Id
            // 1 with Tab_id 0 and 1, and Test Run gets Id 4 with Tab_id 6.
            get { return _testPlanSteps_Mapping ?? (_testPlanSteps_Mapping = TestCaseSteps(new[] { 1, 1, 1, 1, 2, 3, 4 }, "Report A", "Report B", "Dataset", "Query", "Transform", "Mapping", "Test Run")); }
            set
            {
                _testPlanSteps_Mapping = value;
                OnPropertyChanged(() => TestPlanSteps_Mapping);
            }
        }

        /// <summary>
        /// The steps of the mapping wizard for a PDF test case.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Mapping_PDF
        {
            // Here Test Run is the third step, with Id 2 and Tab_id 2.
            get { return _testPlanSteps_Mapping_PDF ?? (_testPlanSteps_Mapping_PDF = TestCaseSteps(new[] { 1, 1, 2 }, "Report A", "Report B", "Test Run")); }
            set
            {
                _testPlanSteps_Mapping_PDF = value;
                OnPropertyChanged(() => TestPlanSteps_Mapping_PDF);
            }
        }

        /// <summary>
        /// The steps of the mapping wizard for a validation test case.
        /// </summary>
        public ObservableCollection<ProgressBarItem> ValidationsSteps_Mapping
        {
            // Report gets Id 1, Transform 2 and Test Run 4, with Tab_id 0 to 2.
            get { return _validationsSteps_Mapping ?? (_validationsSteps_Mapping = TestCaseSteps(new[] { 1, 2, 4 }, "Report", "Transform", "Test Run")); }
            set
            {
                _validationsSteps_Mapping = value;
                OnPropertyChanged(() => ValidationsSteps_Mapping);
            }
        }

        /// <summary>
        /// A test case's steps (read again after being cleared), which CurrentStepBehaviour_Mapping shows by their text.
        /// A step's Id is the one its screen's events answer to: Transform 2, Mapping 3, Test Run 4 (2 in a PDF test case).
        /// </summary>
        private static ObservableCollection<ProgressBarItem> TestCaseSteps(int[] ids, params string[] texts)
        {
            ObservableCollection<ProgressBarItem> steps = new ObservableCollection<ProgressBarItem>();
            // The loop runs over the texts, so ids must have at least as many entries or the index
            // throws; extra ids are ignored. Tab_id is simply the position, and Tag repeats the
            // text.
            for (int i = 0; i < texts.Length; i++)
                steps.Add(new ProgressBarItem() { Id = ids[i], Tab_id = i, IsEnabled = true, Tag = texts[i], Text = texts[i], Tc_Type = "TC", TPType = TPType.DataCompare, Is_MainControl = false });
            return steps;
        }

        public CancellationTokenSource Task_Canceller
        {
            get { return _task_Canceller; }
            set
            {
                _task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get
            {
                if (_param_Collection == null)
                {
                    _param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                }
                return _param_Collection;
            }
            set
            {
                _param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }

        public ICollectionView Parameters_Collection
        {
            // Not created lazily, unlike Param_Collection, so it stays null until assigned.
            get { return _parameters_Collection; }
            set
            {
                _parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);
            }
        }

        /// <summary>
        /// The work schemas of the ETL connection.
        /// </summary>
        public List<DBModel> EtlWorkschemaCollection
        {
            get { return _etlWorkschemaCollection; }
            set
            {
                _etlWorkschemaCollection = value;
                OnPropertyChanged(() => EtlWorkschemaCollection);
            }
        }
    }
}
