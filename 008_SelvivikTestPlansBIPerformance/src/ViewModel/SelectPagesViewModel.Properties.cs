using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common.Command;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private BIModel _bIModel;
        private BIModel _selectedBIModel;
        private PerformanceSettings _settings = new PerformanceSettings();
        private PerformanceModelCollection _performanceModel_Collection;
        private CancellationTokenSource _task_Canceller;
        private ObservableCollection<Parameter_Collection_Values> _param_Collection;
        private ICollectionView _parameters_Collection;
        private List<string> _browser_list;
        private DelegateCommand _viewOrEditParametersCommand;
        private DelegateCommand<object> _viewTableauFiltersCommand;
        private DelegateCommand _showBrowserCommand;
        private bool _isExcelLoad;
        private bool _isKeyColumn;

        /// <summary>
        /// The header names of the page file read last, in the order of its columns.
        /// </summary>
        private List<string> columnsNames = new List<string>();

        /// <summary>
        /// The connection of the plan's pages.
        /// </summary>
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
            }
        }

        /// <summary>
        /// The connection chosen for pages added from a file.
        /// </summary>
        public BIModel SelectedBIModel
        {
            get { return _selectedBIModel; }
            set
            {
                _selectedBIModel = value;
                OnPropertyChanged(() => SelectedBIModel);
            }
        }

        public PerformanceSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public PerformanceModelCollection PerformanceModel_Collection
        {
            get
            {
                if (_performanceModel_Collection == null)
                {
                    _performanceModel_Collection = new PerformanceModelCollection();
                }
                return _performanceModel_Collection;
            }
            set
            {
                _performanceModel_Collection = value;
                OnPropertyChanged(() => PerformanceModel_Collection);
            }
        }

        /// <summary>
        /// Cancels the benchmarks running; a new run assigns a fresh source.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_task_Canceller == null)
                {
                    _task_Canceller = new CancellationTokenSource();
                }
                return _task_Canceller;
            }
            set
            {
                _task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// The parameters of the page being edited.
        /// </summary>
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
            get { return _parameters_Collection; }
            set
            {
                _parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);
            }
        }

        /// <summary>
        /// Pages are read from an Excel sheet rather than a delimited file.
        /// </summary>
        public bool IsExcelLoad
        {
            get { return _isExcelLoad; }
            set
            {
                _isExcelLoad = value;
                OnPropertyChanged(() => IsExcelLoad);
            }
        }

        /// <summary>
        /// The sheet read gives the key columns rather than pages.
        /// </summary>
        public bool IsKeyColumn
        {
            get { return _isKeyColumn; }
            set
            {
                _isKeyColumn = value;
                OnPropertyChanged(() => IsKeyColumn);
            }
        }
        /// <summary>
        /// The users of the plan's connection.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get { return TreeModelData.Instance.GetUserCollection(BIModel.Mapping); }
        }

        /// <summary>
        /// Checks the sessions of the users given (all users of the plan's connection when none
        /// are given) through the service of the connection's BI kind; other kinds count as connected.
        /// </summary>
        private async Task<bool> CheckConnections(List<BIModel> users = null)
        {
            bool flag = true;
            List<BIModel> usersList = users ?? UserCollection.ToList();
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                flag = await BIServiceContext.Instance.CheckBISession(usersList);
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                flag = await SAPBOServiceContext.Instance.CheckBISession(usersList);
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                flag = await CognosServiceContext.Instance.CheckBISession(usersList);
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                flag = await TableauServiceContext.Instance.CheckBISession(usersList, false);
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                flag = await BIPublisherServiceContext.Instance.CheckBISession(usersList);
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                flag = await MicroStrategyServiceContext.Instance.CheckBISession(usersList);
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                await Cookie_Container.CreateUsersCookie(usersList, Settings.TimeOut, false);
            return flag;
        }

        /// <summary>
        /// The first connection user of each distinct user Id among the pages, in order of first
        /// appearance; pages without one are skipped.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<PerformanceModel> models)
        {
            return models.Where(m => m.BIModel != null)
                .GroupBy(m => m.BIModel.Id)
                .Select(g => g.First().BIModel)
                .ToList();
        }

        private bool VerifyCancellationToken()
        {
            return _task_Canceller != null && _task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// New pages (TestCaseId 0) are inserted and saved ones updated, several at once as the
        /// SaveRecordsInParallel setting allows.
        /// </summary>
        private async Task SaveTestCases()
        {
            int maxDegreeOfParallelism = 0;
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDegreeOfParallelism);
            var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism == 0 ? 1 : maxDegreeOfParallelism };
            TestPlan testPlan = TestPlan_Details;
            BIModel biModel = BIModel;
            await Task.Run(() => Parallel.ForEach(PerformanceModel_Collection.ToList(), parallelOptions, model =>
            {
                if (model.TestCaseId == 0)
                {
                    DBHelper.SavePages(testPlan, biModel, model);
                }
                else if (model.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(testPlan, biModel, model);
                    model.IsDirty = false;
                }
            }));
            testPlan.Has_UnsavedData = false;
        }
        /// <summary>
        /// The plan's pages as stored for its connection.
        /// </summary>
        private async Task LoadSavedTestCases()
        {
            PerformanceModel_Collection = await Task.Run(() => LoadPagesFromDatabase());
        }
    }
}
