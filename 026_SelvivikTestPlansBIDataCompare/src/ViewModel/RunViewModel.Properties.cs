/*
 * Holds the Run screen's bindable state: the BI and database connections, the compare settings,
 * the test cases and their run records, the ETL test cases and work schemas, Run and Stop
 * enablement, and the cancellation source. Each setter stores its value and raises the change
 * notification for its property. Settings and the two data-compare collections are created empty
 * on first read, so callers of those three getters never get null. The session check takes its
 * timeout from Settings. Storing the plan runs on a worker thread and either inserts or updates
 * depending on the plan's Id.
 */
using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Threading.Tasks;
using Selvivik.Data;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private bool _isStopEnable;
        private DataCompareSettings _settings;
        private DataCompareModelCollection _dataCompareModel_Collection;
        private DataCompareRunModelCollection _dataCompareModelRun_Collection;
        private ObservableCollection<ETLTestCaseModel> _etlTestCaseCollection;
        private List<DBModel> _etlWorkschemaCollection;
        /// <summary>
        /// Stop, a stop event for this plan, and closing this plan each cancel it. SaveRunData
        /// checks it before each batch of parallel test cases, so a batch already started still
        /// finishes.
        /// </summary>
        private CancellationTokenSource _task_Canceller;

        /// <summary>
        /// Saves the run data while a run goes on; built when the screen starts.
        /// </summary>
        private System.Timers.Timer timer;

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

        /// <summary>
        /// This getter never returns null. The first read creates default settings without raising
        /// a change notification, and after null is assigned the next read creates fresh defaults.
        /// </summary>
        public DataCompareSettings Settings
        {
            get
            {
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

        /// <summary>
        /// Created empty on first read like Settings, so LINQ and bindings over it never meet null.
        /// LoadSavedTestCases replaces it with the plan's stored test cases.
        /// </summary>
        public DataCompareModelCollection DataCompareModel_Collection
        {
            get
            {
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
        /// The run records of the test cases in the current run.
        /// </summary>
        public DataCompareRunModelCollection DataCompareModelRun_Collection
        {
            // SaveRunData takes the Queued records from here to run them. The timer and the final
            // save write the whole collection under its run id.
            get
            {
                if (_dataCompareModelRun_Collection == null)
                {
                    _dataCompareModelRun_Collection = new DataCompareRunModelCollection();
                }
                return _dataCompareModelRun_Collection;
            }
            set
            {
                _dataCompareModelRun_Collection = value;
                OnPropertyChanged(() => DataCompareModelRun_Collection);
            }
        }

        /// <summary>
        /// The ETL test cases the plan's test cases compare against.
        /// </summary>
        public ObservableCollection<ETLTestCaseModel> EtlTestCaseCollection
        {
            // Unlike the collections above, this one is not created on read and stays null until
            // it is assigned.
            get { return _etlTestCaseCollection; }
            set
            {
                _etlTestCaseCollection = value;
                OnPropertyChanged(() => EtlTestCaseCollection);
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

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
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

        /// <summary>
        /// True when the users' sessions on the BI server are open (logging in where needed).
        /// </summary>
        public async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            // Settings.TimeOut is read at call time, so a settings change made before the call
            // applies to this check.
            return await BIOperationsManager.Instance.CheckConnectionSession(biConnectionType, connectionUsers, Settings.TimeOut);
        }

        /// <summary>
        /// Stores the plan: a plan without an Id is inserted, any other updated. On the server the
        /// plan is not stored from here.
        /// </summary>
        private async Task SaveTestPlanData()
        {
            // When there is no plan, or the code runs on the server, nothing is stored and the
            // returned task completes at once.
            if (Test_Plan == null || GlobalSharedData.Instance.IsServer)
            {
                return;
            }
            // The database call runs on a worker thread so a caller on the UI thread is not
            // blocked while the plan is written.
            await Task.Run(() =>
            {
                // Id 0 marks a plan not yet stored, so it is inserted. Any other Id, including a
                // negative one, is sent to update.
                if (Test_Plan.Id == 0)
                {
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
            });
        }
    }
}
