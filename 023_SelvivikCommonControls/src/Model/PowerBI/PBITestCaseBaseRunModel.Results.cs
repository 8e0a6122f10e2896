/*
 * Declares the state one Power BI test-case run node carries: ids that tie it to its test-plan run
 * and parent run, a child collection, the target and benchmark captures as bytes or text, a
 * status, count and data text for each comparison category, and the timings and responses that
 * stress summaries read. Only declarations live here. PBITestRunResult.GetValue reads TotalTime,
 * TimeOut, Login_Status, Message, ResponseCode and WebResponseModelCollection from each run when
 * it aggregates.
 */
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// What one run node holds and stores: its ids, its children, the comparison results by
    /// category, the captured data and the timings the stress summaries read.
    /// </summary>
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        private int _ReportCount;
        private int _PageCount;
        private int _VisualCount;
        private ObservableCollection<SummaryInfo> _VisualFailList;
        private ObservableCollection<SummaryInfo> _VisualSuccessList;
        private ObservableCollection<SummaryInfo> _VisualRunningList;
        private ObservableCollection<SummaryInfo> _VisualQueuedList;
        private ObservableCollection<SummaryInfo> _ReportFailList;
        private ObservableCollection<SummaryInfo> _ReportSuccessList;
        private ObservableCollection<SummaryInfo> _ReportRunningList;
        private ObservableCollection<SummaryInfo> _ReportQueuedList;
        private ObservableCollection<SummaryInfo> _PageFailList;
        private ObservableCollection<SummaryInfo> _PageSuccessList;
        private ObservableCollection<SummaryInfo> _PageRunningList;

        /// <summary>
        /// Starts as an empty collection, so Children is non-null unless a caller assigns null.
        /// </summary>
        public PBITestCaseRunModelCollection Children { get; set; } = new PBITestCaseRunModelCollection();
        public TestPlan Test_Plan { get; set; }
        public PBISettings Settings { get; set; }
        public string Name { get; set; }
        /// <summary>A target table named by the test case; the benchmark side is then its "_BM" table.</summary>
        public string Table_Name { get; set; }
        public int TcRunId { get; set; }
        public int TestplanRunId { get; set; }
        public int Parent_RunId { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// A single status for the whole comparison, kept apart from the per-category statuses
        /// below.
        /// </summary>
        public RunStatus Differences { get; set; }
        public bool IgnoreDataDifferences { get; set; }
        public double LoadTime { get; set; }
        public string RLSUserList { get; set; }

        /// <summary>
        /// Captures stay as raw bytes. Their format is set by whoever fills them, not by this
        /// class.
        /// </summary>
        public byte[] TargetData { get; set; }
        public string targetdataString { get; set; }
        public byte[] BenchmarkData { get; set; }
        public string BenchmarkResult { get; set; }
        public DateTime? BenchmarkStartTime { get; set; }
        public DateTime? BenchmarkEndTime { get; set; }
        public byte[] TargetFiltersData { get; set; }
        public byte[] BenchmarkFiltersData { get; set; }
        public byte[] TargetPageListData { get; set; }
        public byte[] BenchmarkPageListData { get; set; }
        public byte[] TargetVisualListData { get; set; }
        public byte[] BenchmarkVisualListData { get; set; }
        public bool HasPageValidationErrors { get; set; }
        public bool HasVisualValidationErrors { get; set; }
        public bool HasFiltersErrors { get; set; }

        /// <summary>
        /// Each comparison category has three members: a status, a row count and the rows as text.
        /// The duplicate categories spell theirs CNT and DATA.
        /// </summary>
        public RunStatus ONLY_IN_SRC_STATUS { get; set; }
        public int ONLY_IN_SRC_Count { get; set; }
        public string ONLY_IN_SRC_Data { get; set; }
        public RunStatus ONLY_IN_TGT_STATUS { get; set; }
        public int ONLY_IN_TGT_Count { get; set; }
        public string ONLY_IN_TGT_Data { get; set; }
        public RunStatus KEY_DATA_DIFF_STATUS { get; set; }
        public int KEY_DATA_DIFF_Count { get; set; }
        public string KEY_DATA_DIFF_Data { get; set; }
        public RunStatus MATCHED_VAL_STATUS { get; set; }
        public int MATCHED_VAL_Count { get; set; }
        public string MATCHED_VAL_Data { get; set; }
        public RunStatus DUPLICATE_SOURCE_STATUS { get; set; }
        public int DUPLICATE_SOURCE_CNT { get; set; }
        public string DUPLICATE_SOURCE_DATA { get; set; }
        public RunStatus DUPLICATE_TARGET_STATUS { get; set; }
        public int DUPLICATE_TARGET_CNT { get; set; }
        public string DUPLICATE_TARGET_DATA { get; set; }

        /// <summary>
        /// GetValue averages this and takes its minimum and maximum. A value of 0 is treated as a
        /// run that never finished, so MinimumRuntime skips it.
        /// </summary>
        public double TotalTime { get; set; }
        /// <summary>
        /// Only a positive value counts. A run is a time-out in the summary when TotalTime is above
        /// it, e.g. TimeOut 30 and TotalTime 31.5, but not 30.0.
        /// </summary>
        public int TimeOut { get; set; }
        /// <summary>
        /// A Failed value here counts the run under LoginTimeOuts.
        /// </summary>
        public RunStatus Login_Status { get; set; }
        /// <summary>
        /// Maps response-code text to a count. CountText sums these across runs, so {"200":3} and
        /// {"200":1,"500":1} give "200(4),500(1)".
        /// </summary>
        public Dictionary<string, int> ResponseCode { get; set; }
        /// <summary>
        /// Collected, when non-null, into the WebResponseDetails figure.
        /// </summary>
        public WebResponseModelCollection WebResponseModelCollection { get; set; }
        public int ByteCount { get; set; }
    }
}
