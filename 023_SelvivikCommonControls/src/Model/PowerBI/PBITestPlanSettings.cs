/*
 * Holds the options for one test-plan run: how many data rows to use, whether to benchmark
 * automatically and with which jobs, how many runs go in parallel, the source and target
 * workbooks, the view mappings, and whether all columns are included.
 */
using System.Collections.Generic;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.ArchitectedInterfaces;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class PBITestPlanSettings:DataModelBase
    {
			/// <summary>
			/// Defaults to 10000 rows until a caller sets it.
			/// </summary>
			private int _dataRowCount=10000;
			public int DataRowCount
			{
				get { return _dataRowCount; }
				set { _dataRowCount = value;
				OnPropertyChanged(() => DataRowCount);
				}
			}
		
			private bool _autoBenchmark;
			public bool AutoBenchmark
			{
				get { return _autoBenchmark; }
				set { _autoBenchmark = value; 
				OnPropertyChanged(() => AutoBenchmark);
				}
			}
		
			List<DataOption> _benchmarkJobs;
			public List<DataOption> BenchmarkJobs
			{
				get { 
					// Created on first read so callers can add to the list directly; assigning
					// null makes the next read create a new empty list.
					if(_benchmarkJobs==null){
						_benchmarkJobs=new List<DataOption> ();
					}
					return _benchmarkJobs; 
				}
				set { _benchmarkJobs = value; }
			}

        /// <summary>
        /// Defaults to 3 parallel runs, and no lower or upper bound is enforced.
        /// </summary>
        private int _parallelRunCount=3;

        public int ParallelRunCount
        {
            get { return _parallelRunCount; }
            set { _parallelRunCount = value;
            OnPropertyChanged(() => ParallelRunCount);
            }
        }
		
			private TableauObject _workbook;

			public TableauObject Workbook
			{
				get { return _workbook; }
				set { _workbook = value;
				OnPropertyChanged(() => Workbook);
				}
			}
			
			
			/// <summary>
			/// Unlike Workbook, this setter raises no change notification, and neither do the list
			/// setters or includeAllColumns.
			/// </summary>
			private TableauObject _targetWorkbook;
			public TableauObject TargetWorkbook
			{
				get { return _targetWorkbook; }
				set { _targetWorkbook = value; }
			}
			
			List<ViewsMappingModel> _runViewsMapping;
			public List<ViewsMappingModel> RunViewsMapping
			{
				get { 
					if(_runViewsMapping==null){
						_runViewsMapping=new List<ViewsMappingModel> ();
					}
					return _runViewsMapping; 
				}
				set { _runViewsMapping = value; }
			}
			
			private bool _includeAllColumns;

			public bool includeAllColumns
			{
				get { return _includeAllColumns; }
				set { _includeAllColumns = value; }
			}
			
			


    }

}
