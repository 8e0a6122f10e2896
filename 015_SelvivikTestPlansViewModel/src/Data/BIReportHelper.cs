using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// Runs the report plan's reports against their BI connections.
    /// </summary>
    public static class BIReportHelper
    {
        /// <summary>
        /// Runs, one after another, each report run of the collection that has not ended yet under
        /// the plan run runId; each run's row is written with its outcome once it has compared
        /// (one that stops before, its server cannot be reached say, with its final status). A
        /// cancel request stops the runs between two reports.
        /// </summary>
        public static void RunReports(ReportRunModelCollection runs, BIModel model, TestPlan testPlan, int runId, CancellationToken token)
        {
            List<ReportRunModel> pending = runs.Where(r => r.run_state == ReportRunStatus.Waiting || r.run_state == ReportRunStatus.Running).ToList();
            for (int i = 0; i < pending.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                ReportRunModel run = pending[i];
                if (run.Model.BIModel == null)
                    run.Model.BIModel = model;
                run.Test_Plan = testPlan;
                run.TestplanRunId = runId;
                run.run_state = ReportRunStatus.Running;
                run.Run(run.Settings);
                if (run.RunStatus == EStatus.Running)
                    run.RunStatus = run.final_runStatus;
                if (run.report_run_id == 0)
                    DBManager.CreateTestPlanRunData(ref run, runId);
                else
                    DBHelper.UpdateTestCaseRun(run, model, testPlan);
                run.run_state = ReportRunStatus.Ended;
            }
        }
    }
}
