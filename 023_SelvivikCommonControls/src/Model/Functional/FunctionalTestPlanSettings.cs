/*
 * Holds the options for a functional test plan: whether to benchmark automatically and against
 * which jobs, the source and target workbooks, how views map between runs, and limits on row count
 * and concurrency. Values default to 10000 rows, one parallel run and false for each flag. Both
 * lists are created on first read, so callers never get null. Only some setters call
 * OnPropertyChanged, and no value is range-checked.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using System.Collections.Generic;

namespace Selvivik.CommonControls.Model.Functional
{
    public class FunctionalTestPlanSettings : DataModelBase
    {
        private bool _autoBenchmark;
        private List<DataOption> _benchmarkJobs;
        private TableauObject _workbook;
        private TableauObject _targetWorkbook;
        private List<ViewsMappingModel> _runViewsMapping;
        /// <summary>
        /// These defaults apply until a caller sets a value. The setters do not check their input,
        /// so zero or negative values are stored as given.
        /// </summary>
        private int _dataRowCount = 10000;
        private bool _includeAllColumns;
        private int _parallelRunCount = 1;
        private bool _globalFilters;

        public FunctionalTestPlanSettings() : base()
        {

        }

        public bool AutoBenchmark
        {
            get
            {
                return _autoBenchmark;
            }
            set
            {
                _autoBenchmark = value;
                OnPropertyChanged(() => AutoBenchmark);
            }
        }

        public List<DataOption> BenchmarkJobs
        {
            get
            {
                // The list is created on first read. Items added or removed in place raise no
                // notification, and neither does assigning a new list here.
                if (_benchmarkJobs == null)
                {
                    _benchmarkJobs = new List<DataOption>();
                }
                return _benchmarkJobs;
            }
            set
            {
                _benchmarkJobs = value;
            }
        }

        public TableauObject Workbook
        {
            get
            {
                return _workbook;
            }
            set
            {
                _workbook = value;
                OnPropertyChanged(() => Workbook);
            }
        }

        public TableauObject TargetWorkbook
        {
            get
            {
                return _targetWorkbook;
            }
            // Like BenchmarkJobs, RunViewsMapping and includeAllColumns, this value is stored
            // without calling OnPropertyChanged, whereas Workbook does call it.
            set
            {
                _targetWorkbook = value;
            }
        }

        public List<ViewsMappingModel> RunViewsMapping
        {
            get
            {
                // This uses the same lazy creation as BenchmarkJobs, so settings that were never
                // given mappings still return an empty list.
                if (_runViewsMapping == null)
                {
                    _runViewsMapping = new List<ViewsMappingModel>();
                }
                return _runViewsMapping;
            }
            set
            {
                _runViewsMapping = value;
            }
        }

        public int DataRowCount
        {
            get
            {
                return _dataRowCount;
            }
            set
            {
                _dataRowCount = value;
                OnPropertyChanged(() => DataRowCount);
            }
        }

        public bool includeAllColumns
        {
            get
            {
                return _includeAllColumns;
            }
            set
            {
                _includeAllColumns = value;
            }
        }

        public int ParallelRunCount
        {
            get
            {
                return _parallelRunCount;
            }
            set
            {
                _parallelRunCount = value;
                OnPropertyChanged(() => ParallelRunCount);
            }
        }

        public bool GlobalFilters
        {
            get
            {
                return _globalFilters;
            }
            set
            {
                _globalFilters = value;
                OnPropertyChanged(() => GlobalFilters);
            }
        }
    }
}
