namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// Where a report's run stands within a plan run: waiting for its turn, running, ended, or
    /// aborted when the plan run was cancelled before it ended.
    /// </summary>
    public enum ReportRunStatus
    {
        Waiting,
        Running,
        Ended,
        Aborted
    }

    /// <summary>
    /// The report run's place in a plan run: its run state, the report (and benchmark) it runs,
    /// and the id of its saved row.
    /// </summary>
    public partial class ReportRunModel
    {
        ReportRunStatus _run_state;

        public ReportRunStatus run_state { get { return _run_state; } set { _run_state = value; OnPropertyChanged(() => run_state); } }
        /// <summary>
        /// True for a run that builds the report's benchmark rather than comparing with it.
        /// </summary>
        public bool benchmark_is { get; set; }
        /// <summary>
        /// The test case id of the report whose benchmark this run uses.
        /// </summary>
        public int report_bench_id { get; set; }
        /// <summary>
        /// The saved row of this report run (its TcRunId); 0 until the row is written.
        /// </summary>
        public int report_run_id { get { return TcRunId; } set { TcRunId = value; } }
    }
}
