/*
 * Reads and writes Power BI test plan data in a repository database: report load data, removal of
 * visual rules and report test cases, and the records of plan runs. Every method first registers
 * the model's repository with DBManager and then fetches the Database from DBManager.Databases by
 * its display name, so that registration must come first. CreateTestPlanRun inserts a run marked
 * in progress and returns the new run id, which UpdateTestPlanRun later uses to store the counts
 * and the overall status. Errors are logged through Logger4Net and not rethrown, so callers get
 * defaults such as a run id of 0.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Fills each report under the first collection item with stored run settings, benchmark
        /// bytes, description and page, visual and filter JSON from the GET_BYTEA_DATA procedure.
        /// Up to 50 reports load at once. Each report is marked Running, then Success once its row
        /// has been processed, even when no row came back. An exception thrown inside the loop
        /// reaches the outer catch, where it is logged, and the wait loop below is then skipped.
        /// </summary>
        public static void LoadPBIReportsData(TestPlan testPlan, BIModel model, PBITestCaseBaseCollection collection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions parallel = new ParallelOptions();
                parallel.MaxDegreeOfParallelism = 50;
                // The root item is marked Success before its children start, so it is not counted
                // by the wait loop below.
                collection[0].DataLoadStatus = PBIEStatus.Success;

                Parallel.ForEach(collection[0].Children.FindItem(c => c.Children).ToList(), parallel, (report, loopstate) =>
                {
                    // The loop body runs on pool threads, so the culture settings are applied
                    // inside each iteration and not only on the calling thread.
                    ConfigurationHelper.SetCultureSettings();
                    report.DataLoadStatus = PBIEStatus.Running;

                    using (var cmd = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "powerbireporttp");
                        cmd.SetParameter("V_TYPE", "benchmark");
                        cmd.SetParameter("V_TP_ID", testPlan.Id);
                        cmd.SetParameter("V_TC_ID", report.TestCaseId);
                        cmd.SetParameter("V_TP_RUN_ID", report.TestCaseId);
                        var DataResult = DB.CreateCachedDataSet(cmd, "Result");
                        DataTable table = DataResult.Tables[0];
                        if (table != null && table.Rows.Count > 0)
                        {
                            var row = table.Rows[0];
                            // A DBNull value gives an empty string from ToString, so a missing
                            // settings column skips decoding. A byte array gives its type name,
                            // which is not empty.
                            if (!string.IsNullOrEmpty(row["RUN_SETTINGS"].ToString()))
                            {
                                // The stored bytes are decoded as UTF-16 (Encoding.Unicode), so
                                // they must have been written with the same encoding.
                                report.RunSettings_Xml = Encoding.Unicode.GetString((byte[])row["RUN_SETTINGS"]);

                                if (report.ModelType.Equals(BIModelType.PowerBIReportServer))
                                {
                                    // Only Power BI Report Server reports get their XML parsed
                                    // into a settings object. Other model types keep just the raw
                                    // XML.
                                    report.Run_Settings = CreateRunSettings(report.RunSettings_Xml);
                                }

                            }
                            var benchmarkData = row["BENCHMARK_DATA"];
                            // BenchmarkData is assigned only when the column has a value. The two
                            // message texts, looked up by code, are set in both branches.
                            if (benchmarkData != DBNull.Value)
                            {
                                report.BenchmarkData = (byte[])benchmarkData;
                                report.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                report.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            }
                            else
                            {
                                {
                                    report.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                            }
                            try
                            {
                                // This column is read without a Columns.Contains check, so a
                                // missing column or a bad cast is swallowed by the empty catch and
                                // Description keeps its previous value.
                                var description = row["DESCRIPTION"];
                                if (description != DBNull.Value)
                                {
                                    report.Description = Encoding.Unicode.GetString((byte[])description);
                                }
                            }
                            catch { }
                            try
                            {
                                // The Contains check lets a result set without this column load
                                // without error. The same pattern guards the visual and filter
                                // columns below.
                                if (row.Table.Columns.Contains("PAGE_LIST_JSON") && row["PAGE_LIST_JSON"] != DBNull.Value)
                                {
                                    report.Page_List_Json = (byte[])row["PAGE_LIST_JSON"];
                                }
                            }
                            catch (Exception ex) { }

                            try
                            {
                                if (row.Table.Columns.Contains("VISUAL_LIST_JSON") && row["VISUAL_LIST_JSON"] != DBNull.Value)
                                {
                                    report.Visual_List_Json = (byte[])row["VISUAL_LIST_JSON"];
                                }
                            }
                            catch (Exception ex) { }

                            // load filter data bytes
                            try
                            {
                                if (row.Table.Columns.Contains("FILTERS_DATA") && row["FILTERS_DATA"] != DBNull.Value)
                                {
                                    report.FiltersData = (byte[])row["FILTERS_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                            }


                        }

                        // Success is set whether or not a row was found, so a report with no
                        // stored data still counts as loaded.
                        report.DataLoadStatus = PBIEStatus.Success;
                        DB.Close(cmd);
                    }

                });
                int result = 0;
                // The wait loop polls every 5 seconds until no item in the collection is Running
                // or Queued. It returns only when those statuses have been cleared.
                result = collection.ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.Queued).Count();
                while (result > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    result = collection.ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.Queued).Count();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }


        }

        /// <summary>
        /// Deletes the catalog rules of a visual and drops its result and benchmark tables
        /// </summary>
        public static void Drop_Visual_Rule_Table(PBITestCaseBase tcModel, BIModel model, TestPlan testPlan)
        {
            // Deletes the visual's rows in T_CATALOG_RULES by test plan, report, page and visual
            // ids, then drops the visual's result table and its "_BM" table. The report ids come
            // from the visual's grandparent and the page id from its parent. The tables are
            // dropped in the current workschema when it is a different repository from the
            // model's, otherwise in the model's repository. If the first DROP throws, the "_BM"
            // drop is skipped and the exception is only logged.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // Quoted values are passed through EscapeSqlLiteral. The numeric plan id and the
                // table names used in the DROP statements are concatenated as they stand.
                int result = Selvivik.Common.Data.DB.ExecuteNonQuery(database, "DELETE FROM T_CATALOG_RULES WHERE TESTPLAN_ID=" + testPlan.Id +
                    " AND REPORT_ID='" + EscapeSqlLiteral(((PBITestCaseBase)tcModel.Parent.Parent).ReportId) +
                    "' AND REPORT_TC_ID='" + EscapeSqlLiteral(((PBITestCaseBase)tcModel.Parent.Parent).Test_CaseId) +
                    "' AND PAGE_ID='" + EscapeSqlLiteral(((PBITestCaseBase)tcModel.Parent).Test_CaseId) + "' AND VISUAL_ID='" + EscapeSqlLiteral(tcModel.Test_CaseId) + "'");
                if (model.Repository.Id != ((Repository)TreeModelData.Instance.CurrentWorkschema).Id)
                {
                    DBManager.AddDatabase((Repository)TreeModelData.Instance.CurrentWorkschema);
                    Database workschemaDB = DBManager.Databases[((Repository)TreeModelData.Instance.CurrentWorkschema).Display_name];
                    DB.ExecuteNonQuery(workschemaDB, "DROP TABLE " + ((PBIVisual)tcModel).Table_Name);
                    DB.ExecuteNonQuery(workschemaDB, "DROP TABLE " + ((PBIVisual)tcModel).Table_Name + "_BM");
                }
                else
                {
                    int i = DB.ExecuteNonQuery(database, "DROP TABLE " + ((PBIVisual)tcModel).Table_Name);
                    DB.ExecuteNonQuery(database, "DROP TABLE " + ((PBIVisual)tcModel).Table_Name + "_BM");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. A null input becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Deletes a test case through DELETE_POWERBI_TEST_CASE, then recurses into its children,
        /// so a parent row is removed before its descendants. Each recursive call has its own
        /// catch, so a failing child does not stop its siblings. A failure on the parent itself
        /// skips all of its children.
        /// </summary>
        public static void DropReport(PBITestCaseBase tcModel, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "DELETE_POWERBI_TEST_CASE"))
                {
                    cmd.SetParameter("V_TC_ID", tcModel.TestCaseId);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

                foreach (PBITestCaseBase childTc in tcModel.Children)
                {
                    DropReport(childTc, model);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts a run row with zero counts and InProgress status and reads the generated id back
        /// from the V_TP_RUN_ID output parameter, which goes in as 0. Any exception is logged and 0
        /// is returned, so callers must treat 0 as "no run created". The method contains no await
        /// and finishes before it returns its task.
        /// </summary>
        public static async Task<int> CreateTestPlanRun(BIModel model, TestPlan testPlan)
        {
            int runId = 0;
            ConfigurationHelper.SetCultureSettings();
            string loginName = string.Empty;
            // Server-side runs are recorded under the schedule user. Interactive runs use the
            // logged-in user's name.
            if (GlobalSharedData.Instance.IsServer)
            {
                loginName = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                loginName = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    // The plan type comes from the plan's own BIModel, not from the model
                    // parameter, which supplies the connection id and user.
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    cmd.SetParameter("V_TOTAL_TC", 0);
                    cmd.SetParameter("V_SUCCESS_TC", 0);
                    cmd.SetParameter("V_FAILED_TC", 0);
                    cmd.SetParameter("V_ERROR_TC", 0);
                    cmd.SetParameter("V_TIMEOUT_TC", 0);
                    cmd.SetParameter("V_STATUS", (int)Selvivik.ArchitectedInterfaces.RunStatus.InProgress);
                    cmd.SetParameter("V_RUN_USER", loginName);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer == true ? 'Y' : 'N');
                    cmd.SetParameter("V_TP_RUN_ID", runId);
                    cmd.ExecuteNonQuery();
                    runId = int.Parse(cmd.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runId;

        }

        /// <summary>
        /// Recomputes the run's counts and overall status from the per-case results and writes them
        /// to the run row identified by runId. It then records an audit event when a status was
        /// derived. Empty or null ALM run ids are stored as "0".
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<PBITestCaseBaseRunModel> results,
            int runId, string alm_status = "", string alm_Message = "", string alm_run_id = "0")
        {
            string loginName = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                loginName = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                loginName = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    // Passed (a report run whose pages match their benchmark) and Warning count as
                    // a pass. The fail count includes PartiallySucceeded, while the failed count
                    // covers only Failed.
                    int pass = results.Where(r => r.RunStatus == RunStatus.Success || r.RunStatus == RunStatus.Passed || r.RunStatus == RunStatus.Warning).Count();
                    int total = results.Count;
                    int fail = results.Where(r => r.RunStatus == RunStatus.Failed || r.RunStatus == RunStatus.PartiallySucceeded).Count();
                    int failed = results.Where(r => r.RunStatus == RunStatus.Failed).Count();
                    int error = results.Where(r => r.RunStatus == RunStatus.Error).Count();
                    int incomplete = results.Where(r => r.RunStatus == RunStatus.Incomplete).Count();


                    RunStatus status = Selvivik.ArchitectedInterfaces.RunStatus.NotStarted;
                    // Example of the status checks: with five results of 3 Passed, 1
                    // PartiallySucceeded and 1 Incomplete, pass=3, fail=1, failed=0, error=0 and
                    // incomplete=1, so the first three branches miss and the status is
                    // PartiallySucceeded. An empty list gives 0 == 0, so the status is Success.
                    if (results.Count == pass)
                    {
                        status = Selvivik.ArchitectedInterfaces.RunStatus.Success;
                    }
                    else if (error > 0)
                    {
                        // Any Error result outranks failures. The later "error == 0" tests only
                        // restate what the earlier branches already rule out.
                        status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                    }
                    else if (error == 0 && failed > 0)
                    {
                        status = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
                    }
                    else if (error == 0 && fail > 0)
                    {
                        status = Selvivik.ArchitectedInterfaces.RunStatus.PartiallySucceeded;

                    }
                    else if (error == 0 && fail == 0 && incomplete > 0)
                    {
                        // If no branch matches, for example when every result that is not a pass
                        // has a status outside these sets, the status stays NotStarted and no
                        // audit entry is written.
                        status = Selvivik.ArchitectedInterfaces.RunStatus.Incomplete;
                    }

                    cmd.SetParameter("V_TOTAL_TC", total);
                    cmd.SetParameter("V_SUCCESS_TC", pass);
                    // The stored failed count is fail, which includes PartiallySucceeded, and not
                    // the narrower failed value.
                    cmd.SetParameter("V_FAILED_TC", fail);
                    cmd.SetParameter("V_ERROR_TC", error);
                    // The timeout column receives the Incomplete count.
                    cmd.SetParameter("V_TIMEOUT_TC", incomplete);
                    cmd.SetParameter("V_STATUS", (int)status);
                    cmd.SetParameter("V_RUN_USER", loginName);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer == true ? 'Y' : 'N');
                    cmd.SetParameter("V_ALM_STATUS", alm_status);
                    cmd.SetParameter("V_ALM_MESSAGE", alm_Message);
                    if (string.IsNullOrEmpty(alm_run_id))
                    {
                        alm_run_id = "0";
                    }
                    cmd.SetParameter("V_ALM_RUN_ID",alm_run_id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    if (status != RunStatus.NotStarted)
                    {
                        // The audit entry uses the login credentials' UserId even for server runs,
                        // where the run user above is the schedule user.
                        DBManager.Insert_Audit_Information(model.Repository,
                        TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, status.ToString());
                    }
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
