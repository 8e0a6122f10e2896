using System;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// One report's logical query benchmark, rebuilt off the UI thread by the plan's update command.
    /// </summary>
    internal class LogicalQueryBenchmark
    {
        public ReportModel _model;

        /// <summary>
        /// Shows the report's logical query benchmark as running (a bound status: UI thread).
        /// </summary>
        public void MarkRunning()
        {
            _model.LOGQUERY_BENCHMARK_STATUS = EStatus.Running;
        }

        public void Run()
        {
            _model.LogQuery_Benchmark();
        }
    }

    /// <summary>
    /// A failed logical query benchmark's exception, logged through the dispatcher.
    /// </summary>
    internal class LogicalQueryBenchmarkError
    {
        public Exception ex;

        public void LogException()
        {
            Logger4Net.WriteException(ex);
        }
    }
}
