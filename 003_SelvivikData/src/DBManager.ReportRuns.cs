using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;

namespace Selvivik.Data
{
    /// <summary>
    /// The run records of a report plan: the plan run and the rows of its report runs.
    /// </summary>
    public static partial class DBManager
    {
        /// <summary>
        /// Creates the plan run record with status Running, its counts taken from the report runs
        /// given, and returns its id (0 when the insert fails; the failure is logged).
        /// </summary>
        public static int CreateNewTestPlanRun(TestPlan testPlan, BIModel model, List<ReportRunModel> results)
        {
            int runId = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string runUser = GlobalSharedData.Instance.IsServer ? GlobalSharedData.Instance.ScheduleUser : TreeModelData.Instance.LoginCredentials.LoginUserName;
                AddDatabase(model.Repository);
                Database database = Databases[model.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);
                    command.SetParameter("V_TOTAL_TC", results.Count);
                    command.SetParameter("V_SUCCESS_TC", results.Count(r => r.final_runStatus == EStatus.Pass));
                    command.SetParameter("V_FAILED_TC", results.Count(r => r.final_runStatus == EStatus.Fail || r.final_runStatus == EStatus.Warning));
                    command.SetParameter("V_ERROR_TC", results.Count(r => r.final_runStatus == EStatus.Error));
                    command.SetParameter("V_TIMEOUT_TC", results.Count(r => r.final_runStatus == EStatus.TimedOut));
                    command.SetParameter("V_STATUS", (int)EStatus.Running);
                    command.SetParameter("V_RUN_USER", runUser);
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    command.SetParameter("V_TP_RUN_ID", runId);
                    command.ExecuteNonQuery();
                    runId = int.Parse(command.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runId;
        }

        /// <summary>
        /// Writes the report run's row under the plan run runId; the new row's id is kept on the
        /// run (report_run_id). A row that cannot be written marks that run Error, with the
        /// reason, and the plan run goes on.
        /// </summary>
        public static void CreateTestPlanRunData(ref ReportRunModel runModel, int runId)
        {
            runModel.TestplanRunId = runId;
            try
            {
                ReportRunModel.SaveTestCaseRun(runModel, runModel.Test_Plan.BIModel, runModel.Test_Plan);
            }
            catch (Exception ex)
            {
                runModel.final_runStatus = EStatus.Error;
                runModel.Message += ex.Message;
            }
        }
    }
}
