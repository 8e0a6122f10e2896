/*
 * Records test plan runs in the repository database through two stored procedures. The insert
 * writes a run row with zeroed counters and a status of 1, and returns the run id that the
 * procedure hands back. The update rewrites that row with counts and an overall status worked out
 * from the comparison results. Both methods pick the run user the same way, register the model's
 * repository and look it up by display name before building the command. Failures in either method
 * are logged and swallowed rather than thrown.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Returns the run id read back from V_TP_RUN_ID after the insert. If anything throws
        /// before that read, newRunId is returned unchanged, and it is 0 by default. The results
        /// list is not read here.
        /// </summary>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<DataCompareRunModel> results, int newRunId = 0)
        {
            var runId = newRunId;
            var runUser = string.Empty;
            // Scheduled server runs are credited to the schedule user and interactive runs to the
            // logged-in user. The same flag also sets V_IS_SERVER_RUN to 'Y' or 'N'.
            if (GlobalSharedData.Instance.IsServer)
            {
                runUser = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                runUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The repository must be registered before it can be looked up in
                // DBManager.Databases by its display name on the next line.
                DBManager.AddDatabase(model.Repository);
                var database = DBManager.Databases[model.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);
                    command.SetParameter("V_TOTAL_TC", 0);
                    command.SetParameter("V_SUCCESS_TC", 0);
                    command.SetParameter("V_FAILED_TC", 0);
                    command.SetParameter("V_ERROR_TC", 0);
                    command.SetParameter("V_TIMEOUT_TC", 0);
                    command.SetParameter("V_STATUS", 1);
                    command.SetParameter("V_RUN_USER", runUser);
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    // The starting id is sent in this parameter and then read back after execution
                    // to get the run id.
                    command.SetParameter("V_TP_RUN_ID", runId);
                    command.ExecuteNonQuery();
                    // int.Parse throws if the returned value is not a number. That exception is
                    // caught below, so the caller gets the starting id back.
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
        /// Overwrites the run row for runId with the final counts and status, then writes an audit
        /// entry holding the status name. The audit uses the login user's id even on server runs.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<DataCompareRunModel> results, int runId)
        {
            var runUser = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                runUser = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                runUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                var database = DBManager.Databases[model.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);

                    // WARNING results count as passed, so a plan whose comparisons all end in PASS
                    // or WARNING is recorded as PASS overall; the compare's validation statuses
                    // count as their pass, warning and fail.
                    var testsPassed = results.Where((r) => r.RunStatus == EStatus.Pass || r.RunStatus == EStatus.Warning || r.RunStatus == EStatus.ValidationSuccess || r.RunStatus == EStatus.ValidationWarning).Count();
                    var testsCount = results.Count;
                    // FAILWARNING results count as failures, not warnings.
                    var testsFailed = results.Where((r) => r.RunStatus == EStatus.Fail || r.RunStatus == EStatus.FAILWARNING || r.RunStatus == EStatus.ValidationFailure).Count();
                    var testsError = results.Where((r) => r.RunStatus == EStatus.Error).Count();
                    // Aborted results are reported in the timeout counter.
                    var testsTimeout = results.Where((r) => r.RunStatus == EStatus.Aborted).Count();

                    // Status stays Running if no branch matches, for example when a result has a
                    // status that none of the counters include. With 5 results, 4 Pass plus 1
                    // Error gives Error, 4 Pass plus 1 Fail gives Fail, and 4 Pass plus 1 Aborted
                    // gives Aborted. An empty list gives 0 == 0 and so Pass.
                    var status = EStatus.Running;
                    if (testsCount == testsPassed)
                    {
                        status = EStatus.Pass;
                    }
                    else if (testsError > 0)
                    {
                        status = EStatus.Error;
                    }
                    else if (testsError == 0 && testsFailed > 0)
                    {
                        status = EStatus.Fail;
                    }
                    else if (testsError == 0 && testsFailed == 0 && testsTimeout > 0)
                    {
                        status = EStatus.Aborted;
                    }

                    command.SetParameter("V_TOTAL_TC", testsCount);
                    command.SetParameter("V_SUCCESS_TC", testsPassed);
                    command.SetParameter("V_FAILED_TC", testsFailed);
                    command.SetParameter("V_ERROR_TC", testsError);
                    command.SetParameter("V_TIMEOUT_TC", testsTimeout);
                    command.SetParameter("V_STATUS", (int)status);
                    command.SetParameter("V_RUN_USER", runUser);
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    // ALM fields are always sent empty, with an ALM run id of "0".
                    command.SetParameter("V_ALM_STATUS", string.Empty);
                    command.SetParameter("V_ALM_MESSAGE", string.Empty);
                    command.SetParameter("V_ALM_RUN_ID", "0");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    // The audit call runs inside the try, so a failure there is logged and the run
                    // update has already been written.
                    DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, status.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The stack trace is written as a separate error entry after the exception itself.
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }
    }
}
