/*
 * Saves Power BI test-run results to the repository database through stored procedures.
 * UpdateTestPlanRunStress adds up counts from a collection of run results and derives a plan-level
 * status. It then writes both with UPDATE_TESTPLAN_RUN and, when a status was set, adds an audit
 * entry. SaveTestCaseRun inserts one test-case run with INSERT_POWERBI_TC_RUN, reads back the new
 * run id and calls itself for each child, so every child row points at its parent's id. Both
 * methods register the repository database with DBManager and then look it up by display name;
 * failures inside their try blocks are logged and not rethrown.
 */
namespace Selvivik.TestPlans.Data {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Data;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.PowerBI;
    using Selvivik.Entities;

    public partial class DBHelper {
        /// <summary>
        /// Writes the totals of a stress run for a test plan. Each result adds the sum of its
        /// EXECUTION_CHANGES values to the total, its TIMED_OUT_WAITING_TO_FINISH values to the
        /// timeouts and its NOT_EXECUTED values to the errors. Success is then total minus
        /// timeouts, and the fail count equals the timeout count.
        /// </summary>
        public static void UpdateTestPlanRunStress(BIModel model, TestPlan testPlan, PBITestRunResultCollection results, int runId) {
            // The user name is resolved outside the try block, so an exception thrown here reaches
            // the caller instead of being logged.
            String loginUsername = String.Empty;
            ConfigurationHelper.SetCultureSettings();
            // Server runs are credited to the scheduling user, and interactive runs to the user
            // who is logged in.
            if (GlobalSharedData.Instance.IsServer) {
                loginUsername = GlobalSharedData.Instance.ScheduleUser;
            } else {
                loginUsername = Selvivik.Data.TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try {
                // The database must be registered before the indexer lookup below, which finds it
                // by the repository's display name.
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN")) {
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (Int32)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);

                    Int32 Total_TC_Count = 0;
                    Int32 Success_TC_Count = 0;
                    Int32 Fail_TC_Count = 0;
                    Int32 Error_TC_Count = 0;
                    Int32 Timeout_TC_Count = 0;
                    // The match is exact and case-sensitive, so only a dashboard named exactly
                    // "Average Login Time" is left out of the counts. A result with a null
                    // DashboardModel or Name throws, and the whole update is then logged and
                    // skipped.
                    var listToFilter = results.Where(r => !r.DashboardModel.Name.Equals("Average Login Time")).ToList();
                    foreach (var result in listToFilter) {
                        // Each Value is parsed with Int32.Parse. For example, EXECUTION_CHANGES
                        // values "3" and "2" add 5 to the total. A value that is not numeric
                        // throws FormatException, and nothing is written for the plan.
                        Total_TC_Count += result.RunCollection.Where(w => w.GroupType == eGroup.EXECUTION_CHANGES).Select(s => Int32.Parse(s.Value)).Sum();
                        Timeout_TC_Count += result.RunCollection.Where(w => w.GroupType == eGroup.TIMED_OUT_WAITING_TO_FINISH).Select(s => Int32.Parse(s.Value)).Sum();
                        Error_TC_Count += result.RunCollection.Where(w => w.GroupType == eGroup.NOT_EXECUTED).Select(s => Int32.Parse(s.Value)).Sum();
                    }

                    // Example: a total of 10, 2 timeouts and 1 error gives success 8 and fail 2.
                    // Total and success differ and the error count is above zero, so the status is
                    // Error. With 0 timeouts and 3 errors, success equals the total of 10 and the
                    // status is Pass.
                    Success_TC_Count = Total_TC_Count - Timeout_TC_Count;
                    Fail_TC_Count = Timeout_TC_Count;

                    PBIEStatus TP_run_Status = PBIEStatus.None;
                    // The checks run in order, and the first match wins. A run with no timeouts is
                    // PASSED even if errors were counted. When there are timeouts, an error count
                    // above zero makes it Error ahead of Fail.
                    if (Total_TC_Count == Success_TC_Count) {
                        TP_run_Status = PBIEStatus.Pass;
                    } else if (Error_TC_Count > 0) {
                        TP_run_Status = PBIEStatus.Error;
                    } else if (Error_TC_Count == 0 && Fail_TC_Count > 0) {
                        TP_run_Status = PBIEStatus.Fail;
                    } else if (Error_TC_Count == 0 && Fail_TC_Count == 0 && Timeout_TC_Count > 0) {
                        TP_run_Status = PBIEStatus.TimedOut;
                    }

                    command.SetParameter("V_TOTAL_TC", Total_TC_Count);
                    command.SetParameter("V_SUCCESS_TC", Success_TC_Count);
                    command.SetParameter("V_FAILED_TC", Fail_TC_Count);
                    command.SetParameter("V_ERROR_TC", Error_TC_Count);
                    command.SetParameter("V_TIMEOUT_TC", Timeout_TC_Count);
                    command.SetParameter("V_STATUS", (Int32)TP_run_Status);
                    command.SetParameter("V_RUN_USER", loginUsername);
                    // The server-run flag is passed as the character 'Y' or 'N', not as a boolean.
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    //ALM Integration
                    command.SetParameter("V_ALM_STATUS", String.Empty);
                    // The ALM fields are sent empty, and the ALM run id goes as the string "0"
                    // rather than a number.
                    command.SetParameter("V_ALM_MESSAGE", String.Empty);
                    command.SetParameter("V_ALM_RUN_ID","0");

                    // The command is executed and closed before the audit insert, so the audit
                    // call does not share this command.
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    // The audit entry is written only when one of the status branches above was
                    // taken.
                    if (TP_run_Status != PBIEStatus.None) {
                        // The audit uses the logged-in user's UserId even on server runs, while
                        // V_RUN_USER above uses the scheduling user. The status is stored by its
                        // enum name, for example "Fail".
                        Selvivik.Data.DBManager.Insert_Audit_Information(model.Repository, Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId, Selvivik.Entities.EVENT_TYPE.Run, testPlan.Id, TP_run_Status.ToString());
                    }
                }
            } catch (Exception ex) {
                // The exception and its stack trace are both logged, the trace at Fatal level.
                // Nothing is rethrown, so the caller cannot tell that the update failed.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.StackTrace);
            }
        }

        /// <summary>
        /// Inserts one test-case run together with its comparison buckets and queries, then saves
        /// its children. The run id returned by the procedure is stored on runResult.TcRunId, and
        /// each child's Parent_RunId is set from it before that child is saved.
        /// </summary>
        public static void SaveTestCaseRun(PBITestCaseBaseRunModel runResult, BIModel model, TestPlan testPlan) {
            try {
                ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_POWERBI_TC_RUN")) {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", runResult.Model.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    command.SetParameter("V_RUN_STATUS", (Int32)runResult.RunStatus);
                    command.SetParameter("V_RESULT_DATA", runResult.TargetData);
                    // A missing start or end time is set to the current local time on runResult
                    // itself, so the caller also sees the filled-in value after this call.
                    if (runResult.StartTime == null) {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null) {
                        runResult.EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_DIFFERENCES", (Int32)runResult.Differences);
                    command.SetParameter("V_MODEL_TYPE", runResult.ModelType.ToString());
                    if (!String.IsNullOrEmpty(runResult.Model.RunSettings_Xml)) {
                        // The run-settings XML is stored as UTF-16 bytes (Encoding.Unicode), while
                        // the query texts further down are stored as UTF-8. Any reader must decode
                        // each column with the matching encoding.
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));

                    } else {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }
                    command.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    // The flag is passed as the string returned by ToString, not as a typed value.
                    command.SetParameter("V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (Int32)runResult.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    // Each comparison bucket (only in source, only in target, key differences,
                    // matched, and duplicates on each side) sends its status as an Int32, its
                    // count, and its data or an explicit null.
                    if (runResult.ONLY_IN_SRC_Data != null) {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    } else {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }
                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (Int32)runResult.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null) {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    } else {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }
                    command.SetParameter("V_DATA_DIFF_STATUS", (Int32)runResult.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null) {
                        command.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    } else {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }
                    command.SetParameter("V_MATCHED_DATA_STATUS", (Int32)runResult.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null) {
                        command.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    } else {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (Int32)runResult.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null) {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    } else {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (Int32)runResult.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null) {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    } else {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }
                    // Query texts are sent as UTF-8 byte arrays, and an empty or null query is
                    // sent as null.
                    if (!String.IsNullOrEmpty(runResult.Only_In_Src_Query)) {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    } else {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!String.IsNullOrEmpty(runResult.Only_In_Target_Query)) {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    } else {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!String.IsNullOrEmpty(runResult.Data_Diff_Query)) {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    } else {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!String.IsNullOrEmpty(runResult.Matched_Data_Query)) {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    } else {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }
                    if (!String.IsNullOrEmpty(runResult.DuplicateQuerySource)) {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    } else {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!String.IsNullOrEmpty(runResult.DuplicateQueryTarget)) {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    } else {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }
                    // Table names fall back to an empty string, unlike the queries, which fall
                    // back to null.
                    if (!String.IsNullOrEmpty(runResult.Source_Table_Name)) {
                        command.SetParameter("V_SOURCE_TABLE_NAME", runResult.Source_Table_Name);
                    } else {
                        command.SetParameter("V_SOURCE_TABLE_NAME", string.Empty);
                    }
                    if (!String.IsNullOrEmpty(runResult.Target_Table_Name)) {
                        command.SetParameter("V_TARGET_TABLE_NAME", runResult.Target_Table_Name);
                    } else {
                        command.SetParameter("V_TARGET_TABLE_NAME", string.Empty);
                    }
                    // The 0 is only a starting value. After execution the procedure's value for
                    // this parameter is read back as the new run's id.
                    command.SetParameter("V_TC_RUN_ID", 0);
                    command.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    command.SetParameter("V_BENCHMARKFILTERS_DATA", runResult.BenchmarkFiltersData);
                    command.SetParameter("V_PARENT_RUNID", runResult.Parent_RunId);
                    command.SetParameter("V_BENCHMARK_PAGE_LIST_DATA", runResult.BenchmarkPageListData);
                    command.SetParameter("V_PAGE_LIST_DATA", runResult.TargetPageListData);
                    command.SetParameter("V_VISUAL_LIST_DATA", runResult.TargetVisualListData);
                    command.SetParameter("V_BENCHMARK_VISUAL_LIST_DATA", runResult.BenchmarkVisualListData);
                    // This check uses the model's own ModelType, while the mapping check below
                    // uses runResult.ModelType. For a visual, V_NAME holds the VisualId and not
                    // the model name. A model that is not a PBIVisual makes the cast throw, and
                    // the exception is logged.
                    if (runResult.Model.ModelType.Equals(BIModelType.DASHBOARD_VISUAL)) {
                        command.SetParameter("V_VISUAL_TYPE", ((PBIVisual)runResult.Model).VisualType);
                        command.SetParameter("V_VISUAL_TITLE", ((PBIVisual)runResult.Model).Title);
                        command.SetParameter("V_NAME", ((PBIVisual)runResult.Model).VisualId);
                    } else {
                        command.SetParameter("V_NAME", runResult.Model.Name);
                        command.SetParameter("V_VISUAL_TYPE", String.Empty);
                        command.SetParameter("V_VISUAL_TITLE", String.Empty);
                    }
                    command.SetParameter("V_DATA_RESULTSET", runResult.Model.Data_ResultSet.ToString());
                    command.SetParameter("V_LOAD_TIME", runResult.LoadTime);
                    command.SetParameter("V_RLS_USER_LIST", runResult.RLSUserList);
                    // If the model is not a PBIReport, "as" returns null and the member access
                    // throws NullReferenceException, which is logged and stops the save.
                    if (runResult.ModelType.Equals(BIModelType.CONNECT_REPORT)) {
                        command.SetParameter("V_MAPPING_WORKSPACE", (runResult.Model as PBIReport).Mapping_WorkspaceName);
                        command.SetParameter("V_MAPPING_REPORT", (runResult.Model as PBIReport).Mapping_Name);
                        command.SetParameter("V_MAPPING_CONNECTIONID", (runResult.Model as PBIReport).Mapping_ConnectionId);
                    } else {
                        command.SetParameter("V_MAPPING_WORKSPACE", String.Empty);
                        command.SetParameter("V_MAPPING_REPORT", String.Empty);
                        // The mapping connection id defaults to the number 0, while the other two
                        // mapping fields default to empty strings.
                        command.SetParameter("V_MAPPING_CONNECTIONID", 0);
                    }
                    command.ExecuteNonQuery();
                    // The returned value is parsed with Int32.Parse, so a null or non-numeric
                    // value throws before the command is closed. The children are then skipped.
                    runResult.TcRunId = Int32.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(command);
                }
                // Children are saved only after the parent has its TcRunId, and they are skipped
                // entirely for CONNECT_DASHBOARD runs. A failure inside one child's call is logged
                // there, so the remaining siblings are still saved.
                if (!runResult.ModelType.Equals(BIModelType.CONNECT_DASHBOARD)) {
                    foreach (var child in runResult.Children) {
                        child.Parent_RunId = runResult.TcRunId;
                        SaveTestCaseRun(child, model, testPlan);
                    }
                }
            } catch (Exception ex) {
                // Only the exception is logged here, with no separate Fatal stack-trace entry.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
