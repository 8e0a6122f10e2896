/*
 * Reads and writes a report test plan's test cases and runs through stored procedures in the
 * repository database of a BI connection. Each method registers the connection's Repository with
 * DBManager.AddDatabase, looks the database up by its Display_name, builds a procedure command,
 * sets its named parameters, and ends with DB.Close. Saving and updating a report share
 * SetReportParameters, so both procedures get the same parameter list and differ only in how
 * V_TC_ID is used. The loads, the plan-run write and the run delete catch and log any exception
 * and return what they hold so far. SaveReports and UpdateReports let exceptions reach the caller,
 * and the report-run update and history loads are passed on to RunHistoryViewModel and
 * HistoryModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.RunHistory;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// The report plan's repository access: its reports (test cases) and its runs, over the
    /// repository's procedures. Failures are logged; a load returns what it read.
    /// </summary>
    public class DBHelper
    {
        #region Reports

        /// <summary>
        /// Inserts the report as a test case of the plan; its new id is kept on the model.
        /// </summary>
        public static void SaveReports(TestPlan testPlan, BIModel bIModel, ReportModel model)
        {
            // The report's own connection is used only if it is set and already saved (Id not 0);
            // otherwise the plan's connection passed in is used. For example, a new grid row whose
            // BIModel has Id 0 is saved under bIModel.
            BIModel conn = (model.BIModel == null || model.BIModel.Id == 0) ? bIModel : model.BIModel;
            if (conn == null)
            {
                // Without a connection there is no repository to write to, so the save fails with
                // an exception instead of being logged.
                throw new Exception("Save report - BI connection model can not be null.");
            }
            // The database is registered first, then fetched from DBManager.Databases by the
            // repository's Display_name, the same key every method here uses.
            DBManager.AddDatabase(conn.Repository);
            Database database = DBManager.Databases[conn.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTCASES"))
            {
                SetReportParameters(cmd, testPlan, conn, model);
                // V_TC_ID carries the model's current id in and the id of the inserted row out,
                // which is read back after the procedure runs.
                cmd.SetParameter("V_TC_ID", model.TestCaseId);
                cmd.ExecuteNonQuery();
                // The returned value is parsed from its string form; a DBNull would give an empty
                // string, and int.Parse would then throw to the caller.
                model.TestCaseId = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Writes the report's current fields over its saved test case.
        /// </summary>
        public static void UpdateReports(TestPlan testPlan, BIModel bIModel, ReportModel model)
        {
            // Same connection choice as for a save: the report's own saved connection, else the
            // plan's.
            BIModel conn = (model.BIModel == null || model.BIModel.Id == 0) ? bIModel : model.BIModel;
            if (conn == null)
            {
                throw new Exception("Update report - BI connection model can not be null.");
            }
            DBManager.AddDatabase(conn.Repository);
            Database database = DBManager.Databases[conn.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTCASES"))
            {
                SetReportParameters(cmd, testPlan, conn, model);
                // Here V_TC_ID only names the saved row to overwrite; it is not read back, so the
                // model keeps its id.
                cmd.SetParameter("V_TC_ID", model.TestCaseId);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Fills every parameter that the insert and update procedures share, taking the values
        /// from the plan, the chosen connection and the report.
        /// </summary>
        private static void SetReportParameters(DbCommand cmd, TestPlan testPlan, BIModel conn, ReportModel model)
        {
            // A missing start or end time is set to the current local time on the model itself,
            // not just in the parameter, so the report keeps that value after the save.
            if (!model.BenchmarkStartTime.HasValue)
            {
                model.BenchmarkStartTime = DateTime.Now;
            }
            if (!model.BenchmarkEndTime.HasValue)
            {
                model.BenchmarkEndTime = DateTime.Now;
            }
            cmd.SetParameter("V_TP_ID", testPlan.Id);
            cmd.SetParameter("V_TP_NAME", testPlan.Name);
            cmd.SetParameter("V_TP_MES", model.Message);
            cmd.SetParameter("V_CONN_ID", conn.Id);
            cmd.SetParameter("V_USER_NAME", conn.ActualUserName);
            cmd.SetParameter("V_PAGE_PATH", model.ReportPath);
            cmd.SetParameter("V_PAGE_NAME", model.Name);
            cmd.SetParameter("V_ACCESS", (int)model.Access);
            // The time is formatted with the invariant culture and millisecond precision, so the
            // string has the same layout on any machine before ParseRequestDate turns it back into
            // the value that is sent.
            cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            // Parameters, ClientStateXML and Description are sent as UTF-16 bytes
            // (Encoding.Unicode), or as null when empty; LoadReports decodes DESCRIPTION with the
            // same encoding.
            cmd.SetParameter("V_PARAMETERS", string.IsNullOrEmpty(model.Parameters) ? null : Encoding.Unicode.GetBytes(model.Parameters));
            cmd.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);
            cmd.SetParameter("V_MODEL_TYPE", (int)model.ModelType);
            cmd.SetParameter("V_FORMAT", model.SelectedFormat);
            // The SLA time, benchmark type, run type and every field from here down set to null
            // are constants that do not depend on the report.
            cmd.SetParameter("V_SLA_TIME", "0.0");
            cmd.SetParameter("V_PROMPT_BM_DATA", null);
            cmd.SetParameter("V_FINAL_STATUS", (int)model.final_status);
            cmd.SetParameter("V_CLIENTSTATE_XML", string.IsNullOrEmpty(model.ClientStateXML) ? null : Encoding.Unicode.GetBytes(model.ClientStateXML));
            cmd.SetParameter("V_PROMPT_BM_STATUS", null);
            cmd.SetParameter("V_SELECTORS_DATA", null);
            cmd.SetParameter("V_BENCHMARK_TYPE", 0);
            cmd.SetParameter("V_SAP_REPORT_CUID", model.sap_Report_CUID);
            cmd.SetParameter("V_PERMISSIONS_DATA", null);
            cmd.SetParameter("V_PERMISSIONS_STATUS", null);
            cmd.SetParameter("V_AUDIT_DATA", null);
            cmd.SetParameter("V_AUDIT_STATUS", null);
            cmd.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
            cmd.SetParameter("V_SITE_ID", model.SiteId);
            cmd.SetParameter("V_PROJECT_ID", model.Project_Id);
            cmd.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
            cmd.SetParameter("V_VIEW_ID", model.View_id);
            cmd.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
            cmd.SetParameter("V_DESCRIPTION", string.IsNullOrEmpty(model.Description) ? null : Encoding.Unicode.GetBytes(model.Description));
            cmd.SetParameter("V_REPORT_DEFN", null);
            cmd.SetParameter("V_WORKBOOK_DEFN", null);
            cmd.SetParameter("V_RUN_TYPE", 0);
            cmd.SetParameter("V_MARKUPS_DATA", null);
            cmd.SetParameter("V_FILTERS_DATA", null);
            cmd.SetParameter("V_PARAMS_DATA", null);
            cmd.SetParameter("V_PROPERTIES", null);
            cmd.SetParameter("V_META_DATA", null);
        }

        /// <summary>
        /// The plan's saved reports, in the order they were saved; each keeps the plan's
        /// connection user whose name it was saved with, else the plan's own, and a DATA report
        /// the run settings of its benchmark.
        /// </summary>
        public static ReportModelCollection LoadReports(TestPlan testPlan, BIModel model)
        {
            // This collection is what gets sorted and returned, so a failure partway through still
            // returns the reports read before it.
            ReportModelCollection collection = new ReportModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Missing inputs are logged, and an empty collection is returned instead of an
                // exception.
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadReports can not be null.");
                    return collection;
                }
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table of the cached data set named "Result" is read.
                    DataTable table = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    foreach (DataRow row in table.Rows)
                    {
                        ReportModel report = new ReportModel();
                        // TC_ID must be present: Convert.ToInt32 throws on DBNull, and the catch
                        // below then ends the load.
                        report.TestCaseId = Convert.ToInt32(row["TC_ID"]);
                        // ToString on a DBNull column gives an empty string, so missing text
                        // columns become "" rather than null.
                        report.ReportPath = row["PAGE_PATH"].ToString();
                        report.Name = row["PAGE_NAME"].ToString();
                        report.Message = row["TESTPLAN_MESSAGE"].ToString();
                        report.sap_Report_CUID = row["SAP_REPORT_CUID"].ToString();
                        report.Tab_User_id = row["TAB_USER_ID"].ToString();
                        report.SiteId = row["SITE_ID"].ToString();
                        report.Project_Id = row["PROJECT_ID"].ToString();
                        report.Workbook_id = row["WORKBOOK_ID"].ToString();
                        report.View_id = row["VIEW_ID"].ToString();
                        report.tableau_content_url = row["TAB_CONTENT_URL"].ToString();
                        // Nullable columns are checked for DBNull first; when the value is
                        // missing, the model keeps its default.
                        if (row["DESCRIPTION"] != DBNull.Value)
                            report.Description = Encoding.Unicode.GetString((byte[])row["DESCRIPTION"]);
                        if (row["PAGE_ACCESS"] != DBNull.Value)
                            report.Access = (EStatus)Convert.ToInt32(row["PAGE_ACCESS"]);
                        if (row["PAGE_MODEL_TYPE"] != DBNull.Value)
                            report.ModelType = (BIModelType)Convert.ToInt32(row["PAGE_MODEL_TYPE"]);
                        if (row["FINAL_STATUS"] != DBNull.Value)
                            report.final_status = (EStatus)Convert.ToInt32(row["FINAL_STATUS"]);
                        if (row["START_TIME"] != DBNull.Value)
                            report.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["START_TIME"]));
                        if (row["END_TIME"] != DBNull.Value)
                            report.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["END_TIME"]));
                        // The row's saved user name picks the connection user with the same
                        // ActualUserName from the mapping's user collection. If the collection is
                        // null or has no match, the plan's connection is used. For example, a row
                        // saved under a user who has since been removed falls back to model.
                        string user = row["BI_USER_NAME"].ToString();
                        BIModelCollection users = TreeModelData.Instance.GetUserCollection(model.Mapping);
                        report.BIModel = (users == null ? null : users.Where(u => u.ActualUserName == user).FirstOrDefault()) ?? model;
                        // Its format is one of its connection's, so it is set once the connection is.
                        report.SelectedFormat = row["FORMAT"].ToString();
                        report.TestPlan = testPlan;
                        // Loaded rows are marked as saved and clean, so they count as unchanged
                        // until they are edited.
                        report.IsSaved = true;
                        report.IsDirty = false;
                        collection.Add(report);
                    }
                    DB.Close(cmd);
                }
                // The benchmark each report was saved with (its run and run settings compare with it).
                foreach (ReportModel report in collection)
                {
                    // One procedure call per report, made after the first command is closed.
                    using (DbCommand cmd = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "catalog");
                        cmd.SetParameter("V_TYPE", "benchmark");
                        cmd.SetParameter("V_TP_ID", testPlan.Id);
                        cmd.SetParameter("V_TC_ID", report.TestCaseId);
                        cmd.SetParameter("V_TP_RUN_ID", report.TestCaseId);
                        DataTable data = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                        // Benchmark data is taken only when a row comes back and its
                        // BENCHMARK_DATA is not null; otherwise BenchmarkData, BenchmarkResult and
                        // the run settings stay unset.
                        if (data.Rows.Count > 0 && data.Rows[0]["BENCHMARK_DATA"] != DBNull.Value)
                        {
                            report.BenchmarkData = (byte[])data.Rows[0]["BENCHMARK_DATA"];
                            // BenchmarkResult is set to the text stored for this message code in
                            // the shared message collection.
                            report.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            // The format is compared without regard to case, so "data" also builds
                            // run settings.
                            if ("DATA".Equals(report.SelectedFormat, StringComparison.OrdinalIgnoreCase))
                                report.CreateRunSettings();
                        }
                        DB.Close(cmd);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is only logged; reports already added are still returned below.
                Logger4Net.WriteException(e);
            }
            // A new collection sorted by TestCaseId in ascending order is returned, not the one
            // that was filled.
            return new ReportModelCollection(collection.OrderBy(r => r.TestCaseId));
        }

        #endregion

        #region Runs

        /// <summary>
        /// Writes the run's counts, final status and ALM result over the plan run record runId.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<ReportRunModel> results, int runId, string alm_status = "", string alm_message = "", string alm_run_id = "0")
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // A server run is recorded under the schedule user; otherwise it is recorded under
                // the logged-in user.
                string usr = GlobalSharedData.Instance.IsServer ? GlobalSharedData.Instance.ScheduleUser : TreeModelData.Instance.LoginCredentials.LoginUserName;
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    int total = results.Count;
                    int success = results.Count(r => r.final_runStatus == EStatus.Pass);
                    // Warning and Fail both count toward the warning total, which is sent as
                    // V_FAILED_TC.
                    int warning = results.Count(r => r.final_runStatus == EStatus.Warning || r.final_runStatus == EStatus.Fail);
                    int error = results.Count(r => r.final_runStatus == EStatus.Error);
                    int timedOut = results.Count(r => r.final_runStatus == EStatus.TimedOut);
                    EStatus finalStatus = EStatus.NotRun;
                    // Statuses are checked in order: all passed, then any error, then any warning
                    // or fail, then any timed out; anything else stays NotRun. Example: 3 pass, 1
                    // fail and 1 timed out give warning 1 and error 0, so the run is Warning. An
                    // empty list gives total 0 == success 0, so it is Pass.
                    if (total == success)
                        finalStatus = EStatus.Pass;
                    else if (error > 0)
                        finalStatus = EStatus.Error;
                    else if (warning > 0)
                        finalStatus = EStatus.Warning;
                    else if (timedOut > 0)
                        finalStatus = EStatus.TimedOut;
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    // testPlan.BIModel must be set; if it is null, the exception is caught and
                    // logged and nothing is written.
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    cmd.SetParameter("V_TOTAL_TC", total);
                    cmd.SetParameter("V_SUCCESS_TC", success);
                    cmd.SetParameter("V_FAILED_TC", warning);
                    cmd.SetParameter("V_ERROR_TC", error);
                    cmd.SetParameter("V_TIMEOUT_TC", timedOut);
                    cmd.SetParameter("V_STATUS", (int)finalStatus);
                    cmd.SetParameter("V_RUN_USER", usr);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? "Y" : "N");
                    cmd.SetParameter("V_ALM_STATUS", alm_status);
                    cmd.SetParameter("V_ALM_MESSAGE", alm_message);
                    // A null or empty ALM run id is sent as "0".
                    cmd.SetParameter("V_ALM_RUN_ID", string.IsNullOrEmpty(alm_run_id) ? "0" : alm_run_id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the caller gets no sign that the
                // plan-run record was not updated.
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Writes a report run's edited fields (its disposition) over its saved row.
        /// </summary>
        public static void UpdateTestCaseRun(ReportRunModel runModel, BIModel model, TestPlan testPlan)
        {
            // The write is done by the run history view model's report update, with the same run,
            // connection and plan.
            RunHistoryViewModel.ReportUpdateTestCaseRun(runModel, model, testPlan);
        }

        /// <summary>
        /// The plan's runs, as the core's run history reads them.
        /// </summary>
        public static ReportRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            return HistoryModel.Instance.LoadReportRunHistory(testPlan, model);
        }

        /// <summary>
        /// Fills the run's Collection with its report runs.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, ReportRunHistory runHistory)
        {
            HistoryModel.Instance.LoadReportRunTestCases(model, runHistory);
        }

        /// <summary>
        /// One point per run and final status: the number of the run's reports with that status.
        /// </summary>
        public static ChartModelCollection LoadRunHistoryChartData(TestPlan testPlan, BIModel model)
        {
            // Each row of the procedure's result becomes one chart point: the run id, its status,
            // its run time and the count of reports.
            ChartModelCollection collection = new ChartModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_REPORTS_CHARTS_DATA"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable table = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    foreach (DataRow row in table.Rows)
                    {
                        ChartModel chart = new ChartModel();
                        chart.Id = Convert.ToInt32(row["TP_RUN_ID"]);
                        // RUN_STATUS is read without a DBNull check, while the report XML and log
                        // query statuses are optional and stay unset when null.
                        chart.RunStatus = (PBIEStatus)Convert.ToInt32(row["RUN_STATUS"]);
                        if (row["REPORTXML_RUNSTATUS"] != DBNull.Value)
                            chart.ReportXML_RunStatus = (PBIEStatus)Convert.ToInt32(row["REPORTXML_RUNSTATUS"]);
                        if (row["LOGQUERY_RUNSTATUS"] != DBNull.Value)
                            chart.LogQuery_RunStatus = (PBIEStatus)Convert.ToInt32(row["LOGQUERY_RUNSTATUS"]);
                        chart.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                        chart.Count = Convert.ToInt32(row["STATUS_COUNT"]);
                        chart.SelectedFormat = row["FORMAT"].ToString();
                        // DisplayName is assigned last, after all the statuses have been set on
                        // the point.
                        chart.DisplayName = EnumHelper.GetEnumDescription(chart.final_runStatus);
                        collection.Add(chart);
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            // On failure, the points read before the exception are returned.
            return collection;
        }

        /// <summary>
        /// Deletes the chosen run of the plan with its report runs.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(ReportRunHistory selectedRun, BIModel model)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_REPORT_TESTPLAN_RUNS"))
                {
                    // The run is chosen by its Id, with the condition string "Selected".
                    cmd.SetParameter("V_ID", selectedRun.Id);
                    cmd.SetParameter("V_CONDITIONSTRING", "Selected");
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                // A failed delete is only logged, so the caller cannot tell whether the run is
                // gone.
                Logger4Net.WriteException(e);
            }
        }

        #endregion
    }
}
