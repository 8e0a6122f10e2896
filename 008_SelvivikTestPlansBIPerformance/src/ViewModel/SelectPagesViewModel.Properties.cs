using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common.Command;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Collections.Generic;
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
        private PerformanceSettings _settings;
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
    }
}
