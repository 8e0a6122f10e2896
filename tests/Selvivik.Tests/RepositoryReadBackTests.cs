/*
 * Writes test-plan data into a PostgreSQL repository built by the program's scripts, then reads it
 * back with the procedures the screens use: one theory case per plan type, plus a few focused
 * scenarios. Repo wraps one PostgresDatabase. Its Write calls a procedure with exactly the
 * parameter names that CallerParameters finds around the nth CreateProcedure call in a given
 * source file: a name the program sets but the test omits is sent as null, and a name the program
 * never sets fails the test. Save reads back an output id, Run records a plan run, and Rows,
 * Single and Bytea read results. All rows use the one plan id Tp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Selvivik.Common.Data;
using Selvivik.Controls.DBUpgrade;
using Npgsql;
using Selvivik.Data;
using Selvivik.Entities;
using Xunit;
using UpgradeStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;

namespace Selvivik.Tests
{
    /// <summary>Runs only when SELVIVIK_TEST_PG names a PostgreSQL server (see PostgresFactAttribute).</summary>
    public sealed class PostgresTheoryAttribute : TheoryAttribute
    {
        /// <summary>
        /// Setting Skip marks every case of the theory as skipped, rather than failed, when no
        /// server is configured.
        /// </summary>
        public PostgresTheoryAttribute()
        {
            if (string.IsNullOrEmpty(RepositorySchemaTests.ServerSetting))
                Skip = "SELVIVIK_TEST_PG is not set: no PostgreSQL server for the repository tests.";
        }
    }

    /// <summary>
    /// For each plan type: a test case with its benchmark, a run and the test case's result are
    /// written with the procedures and parameters the plan's data methods use, and read back with
    /// the procedures its screens load them with. The plans' models cannot load on Mono, so the
    /// calls go through DB.CreateProcedure as those methods make them.
    /// </summary>
    public class RepositoryReadBackTests
    {
        /// <summary>
        /// Every row written here uses this plan id, so reads by plan id find only this test's data
        /// in its scratch database.
        /// </summary>
        internal const int Tp = 7;
        /// <summary>
        /// Sent as a timestamp and compared with Equal after reading back (page and security
        /// cases), so the stored value must keep its milliseconds.
        /// </summary>
        private static readonly DateTime Now = new DateTime(2024, 5, 6, 7, 8, 9, 997);
        /// <summary>
        /// Distinct payloads, so a blob read from the wrong column fails its comparison.
        /// </summary>
        private static readonly byte[] Bm = B("benchmark"), Result = B("result");

        /// <summary>
        /// Turns each key of Plans into one theory case, so adding an entry to the dictionary adds
        /// a test case.
        /// </summary>
        public static IEnumerable<object[]> PlanTypes => Plans.Keys.Select(k => new object[] { k });

        [PostgresTheory]
        [MemberData(nameof(PlanTypes))]
        public void PlanType_SavedTestCaseBenchmarkRunAndResultComeBack(string planType)
        {
            // Each plan type gets its own scratch database, so the fixed Tp and the single-row
            // reads do not collide between cases.
            using (var db = new RepositorySchemaTests.ScratchDatabase())
                Plans[planType](new Repo(db.ConnectionString));
        }

        /// <summary>
        /// A plan's first notification recipient, saved as the Notify Save saves a new row (Insert,
        /// then Delete of the plan's rows not kept) and read back as the Notify list reads it; left at
        /// "All Notifications" (an empty flag) it reads back subscribed, Unsubscribed ("N") reads back N.
        /// </summary>
        [PostgresFact]
        public void FirstNotificationRecipient_IsSavedAndReadBack()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new Repo(db.ConnectionString);
                SettingsFileTests.LoadSettings();
                var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
                // The Repository points at the database whose schema the Repo constructor has
                // already created.
                var repository = new Repository { Name = server.Database, DBType = SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
                // The insert returns the new recipient's id, which the delete and the update below
                // both use.
                int id = DBManager.InsertUpdateNotification(repository, "Insert", new NotifyModel { ID = 0, TestPlan_ID = Tp, NAME = "Ann", EMAIL_ADDRESS = "ann@example.com", NOTIFY_LEVEL = "High", EMAIL_SUBSCRIPTION = "" });
                // For Delete, the ids to keep travel in EMAIL_ADDRESS; here that is only the new
                // id, so the new row survives.
                DBManager.InsertUpdateNotification(repository, "Delete", new NotifyModel { TestPlan_ID = Tp, EMAIL_ADDRESS = id.ToString() });
                var saved = r.Single("GET_NOTIFICATIONS", "V_TESTPLAN_ID", Tp);
                // All six columns are compared as objects in order, so ID and TESTPLAN_ID must
                // come back as int.
                Assert.Equal(new object[] { id, Tp, "Ann", "ann@example.com", "High", "Y" }, new[] { "ID", "TESTPLAN_ID", "NAME", "EMAIL_ADDRESS", "NOTIFY_LEVEL", "EMAIL_SUBSCRIPTION" }.Select(c => saved[c]));
                // The update goes through Repo, so any other parameter the update method sets is
                // sent as null.
                r.Write("003_SelvivikData/src/DBManager.PlansAndConnections.cs", "PROC_INS_UPD_NOTIFICATION", "V_MODE", "Update", "V_ID", id, "V_TESTPLAN_ID", Tp, "V_NAME", "Ann", "V_EMAIL_ADDRESS", "ann@example.com", "V_EMAIL_SUBSCRIPTION", "N");
                Assert.Equal("N", r.Single("GET_NOTIFICATIONS", "V_TESTPLAN_ID", Tp)["EMAIL_SUBSCRIPTION"]);
            }
        }

        /// <summary>
        /// An upgrade pair keeps its name; a DATA pair's run, stored by its data compare while it
        /// still runs, is updated by the run's save: one row, with its final status.
        /// </summary>
        [PostgresFact]
        public void UpgradePair_KeepsItsName_ItsDataRunIsStoredOnceWithItsFinalStatus()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new Repo(db.ConnectionString);
                const string f = "016_SelvivikTestPlans/src/Data/DBHelper.cs";
                // Save reads V_TC_ID back as the new test case id.
                int tc = r.Save(f, "INSERT_UPGRADE_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_NAME", "Revenue", "V_TC_ID", 0);
                // The update takes the plan id as V_TESTPLAN_ID, where the insert takes it as
                // V_TP_ID.
                r.Write(f, "UPDATE_UPGRADE_TC", "V_TC_ID", tc, "V_TESTPLAN_ID", Tp, "V_NAME", "Revenue by region");
                Assert.Equal("Revenue by region", r.Single("GET_UPGRADE_TESTCASES", "V_TP_ID", Tp)["NAME"]);
                int run = r.Run(f);
                // The case run is inserted with the Running status, and the update below passes
                // the same ids with Pass.
                int tcRun = r.Save("023_SelvivikCommonControls/src/Model/Upgrade/UpgradeRunModel.QueryExecution.cs", "INSERT_UPGRADE_TC_RUN", "V_TC_RUN_ID", "V_TC_ID", tc, "V_TP_ID", Tp, "V_TP_RUN_ID", run,
                    "V_FORMAT", "DATA", "V_RUNSTATUS", (int)UpgradeStatus.Running, "V_TC_RUN_ID", 0);
                r.Write(f, "UPDATE_UPGRADE_TC_RUN", "V_TC_RUN_ID", tcRun, "V_TC_ID", tc, "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_FORMAT", "DATA", "V_RUNSTATUS", (int)UpgradeStatus.Pass);
                // Single shows the update changed the one row instead of adding a second, and that
                // its id is still the inserted one.
                Assert.Equal(tcRun, r.Single("GET_UPGRADE_TC_RUNS", "V_RUN_ID", run, "V_TP_ID", Tp)["TC_RUN_ID"]);
                // The final status is read from the runhistory row of GET_BYTEA_DATA for this case
                // and run.
                Assert.Equal((int)UpgradeStatus.Pass, r.Bytea("upgrade", "runhistory", tc, run)["RUNSTATUS"]);
            }
        }

        /// <summary>
        /// A deleted test plan is no longer listed among the tests of a suite it was put in (as the
        /// suite screen reads them); the suite's rules stay.
        /// </summary>
        [PostgresFact]
        public void DeletedTestPlan_IsNoLongerATestOfItsSuite()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new Repo(db.ConnectionString);
                const string f = "007_SelvivikTestSuites/src/Data/DBHelper.cs";
                // The plan's id is later handed to the suite objects as text in V_OBJ_REF.
                int plan = r.Save("003_SelvivikData/src/DBManager.DBDetails.cs", "INSERT_TESTPLAN", "V_TP_ID", "V_TP_NAME", "Plan", "V_TP_ID", 0);
                // Two suite objects point at the same plan id, one typed as a test plan and one as
                // rules.
                foreach (BIModelType type in new[] { BIModelType.TestPlan, BIModelType.Rules })
                    r.Save(f, "INSERT_TESTSUITE_OBJECTS", "V_OBJ_ID", "V_TS_ID", 1, "V_OBJ_REF", plan.ToString(), "V_NAME", type.ToString(), "V_ACTIVE_FLAG", true, "V_OBJ_TYPE", type.ToString(), "V_OBJ_ID", 0);
                r.Write("003_SelvivikData/src/DBManager.CatalogsAndPlans.cs", "DELETE_TESTPLAN", "V_TP_ID", plan);
                // Single fails if the test-plan object is still listed or if the rules object was
                // removed with the plan.
                Assert.Equal("Rules", r.Single("GET_TESTSUITE_OBJECTS", "V_TS_ID", 1)["OBJ_NAME"]);
            }
        }

        /// <summary>
        /// Maps each plan type to the writes and reads that cover it; the file paths are relative
        /// to the folder that holds Selvivik.sln, where CallerParameters reads them.
        /// </summary>
        private static readonly Dictionary<string, Action<Repo>> Plans = new Dictionary<string, Action<Repo>>
        {
            ["Dashboard"] = r => PageCases(r, "030_SelvivikTestPlans/src/Data/DBHelper.cs", "dashboard"),
            ["Performance"] = r => PageCases(r, "008_SelvivikTestPlansBIPerformance/src/Data/DBHelper.cs", "performance"),
            ["BIStressTesting"] = r =>
            {
                const string f = "027_SelvivikTestPlans/src/Data/DBHelper.cs";
                int tc = TestCase(r, f, "stress");
                int run = r.Run(f);
                // The stress case run stores one run's average time as text, which comes back
                // unchanged.
                int tcRun = r.Save(f, "INSERT_STRESS_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_PAGE", "Sales", "V_NOOFRUNS", 1, "V_AVG_TIME_RUN1", "1.5", "V_ID", 0);
                Assert.Equal("1.5", r.Single("GET_T_STRESS_TC_RUN", "V_TP_RUN_ID", run, "V_TP_ID", Tp)["AVG_TIME_RUN1"]);
                // A page saved again in the same run (or given a disposition) updates the run row this finds.
                Assert.Equal(tcRun, r.Rows("GET_STRESS_TESTCASE_RUNID", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run).Rows[0][0]);
                // A web response for run 1 of this plan run, with its times and user count.
                r.Write("023_SelvivikCommonControls/src/Model/Stress/StressModel.WebResponses.cs", "INSERT_T_WEB_RESPONSE_DETAILS", "V_TESTPLANID", Tp, "V_TESTPLANRUNID", run, "V_RUNID", 1, "V_PAGENAME", "Sales", "V_STATUSCODE", "OK", "V_TOTALTIME", 2.5, "V_USERCOUNT", 3, "V_RUNTIME", 4.0);
                var response = r.Single("GET_STRESS_RUN_DETAILS", "V_TESTPLANID", Tp, "V_TESTPLANRUNID", run);
                // The columns are compared as boxed objects, so their database types must match
                // int, double and string exactly.
                Assert.Equal(new object[] { 1, 4.0, 2.5, 3, "Sales" }, new[] { "RUNID", "RUN_TIME", "RESPONSETIME", "USERCOUNT", "PAGENAME" }.Select(c => response[c]));
                // Run History's chart: the run's web responses counted by run (1 gives Run1) and status code.
                r.Write("023_SelvivikCommonControls/src/Model/Stress/StressModel.WebResponses.cs", "INSERT_T_WEB_RESPONSE_DETAILS", "V_TESTPLANID", Tp, "V_TESTPLANRUNID", run, "V_RUNID", 1, "V_STATUSCODE", "OK");
                // Two OK responses were written for run 1, so the chart row counts 2; the values
                // are compared as text.
                var status = r.Single("GET_T_TESTPLAN_STATUS_RUN", "V_TP_ID", Tp);
                Assert.Equal(new[] { "1", "OK", "2" }, new[] { "TP_RUN_ID", "TP_STATUS_CODE", "TP_STATUS_COUNT" }.Select(c => status[c].ToString()));
                // The chart row carries the plan run's runtime, which must equal the value that
                // GET_T_TESTPLAN_RUN lists.
                Assert.Equal(r.Single("GET_T_TESTPLAN_RUN", "V_TP_ID", Tp)["TP_RUNTIME"], status["TP_RUNTIME"]);
            },
            ["BICrossEnvironment"] = r =>
            {
                // This plan's insert also takes permissions and description blobs, and all four
                // blobs come back through the benchmark row.
                int tc = r.Save("014_SelvivikTestPlans/src/Data/DBHelper.DashboardSave.cs", "INSERT_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_PAGE_PATH", "/Sales", "V_PAGE_NAME", "Workbook", "V_ACCESS", 1, "V_MODEL_TYPE", 2,
                    "V_PARAMETERS", B("p"), "V_BENCHMARK_DATA", Bm, "V_PERMISSIONS_DATA", B("perm"), "V_DESCRIPTION", B("d"), "V_TC_ID", 0);
                Assert.Equal(tc, r.Single("GET_TESTCASES", "V_TP_ID", Tp)["TC_ID"]);
                // The blob sent as V_PARAMETERS is read back under PAGE_PARAMETER.
                AssertBytes(r.Bytea("catalog", "benchmark", tc, tc), "BENCHMARK_DATA", Bm, "PERMISSIONS_DATA", B("perm"), "PAGE_PARAMETER", B("p"), "DESCRIPTION", B("d"));
                // A Power BI catalog's visuals and bookmarks get their ids back (a visual's update and a child bookmark use them).
                const string v = "014_SelvivikTestPlans/src/Data/DBHelper.PowerBICatalog.cs";
                // V_VISUAL_ID is not given, so Write sends it as null; Save still requires a
                // positive id back.
                int visual = r.Save(v, "INSERT_PBI_VISUALS", "V_VISUAL_ID", "V_TESTCASE_ID", tc, "V_PAGE_ID", 1, "V_CONFIG_JSON", "{}");
                r.Write(v, "UPDATE_PBI_VISUALS", "V_VISUAL_ID", visual, "V_TESTCASE_ID", tc, "V_CONFIG_JSON", "{\"a\":1}");
                // V_TESTCASE_RUN_ID is sent as null, and the visual must carry the updated JSON.
                Assert.Equal("{\"a\":1}", r.Single("GET_PBI_VISUALS", "V_TESTCASE_ID", tc, "V_TESTCASE_RUN_ID", null, "V_PAGE_ID", 1)["CONFIG_JSON"]);
                r.Save("014_SelvivikTestPlans/src/Data/DBHelper.DashboardSave.cs", "INSERT_PBI_BOOKMARKS", "V_BOOKMARK_ID", "V_TESTCASE_ID", tc, "V_NAME", "Bookmark1");
                int run = r.Run("014_SelvivikTestPlans/src/Data/DBHelper.cs");
                // Only the update is called for this case run, and the reads below expect its
                // error text and blobs.
                r.Write("014_SelvivikTestPlans/src/Data/DBHelper.RunHistory.cs", "UPDATE_CATALOG_TC_RUN", "V_TC_ID", tc, "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_PRE_ERROR", "Unable to connect", "V_PRE_DATA", Bm, "V_POST_DATA", Result, "V_RUNSTATUS", 4);
                Assert.Equal("Unable to connect", r.Single("GET_CATALOG_TC_RUNS", "V_RUN_ID", run, "V_TP_ID", Tp)["PRE_ERROR"]);
                AssertBytes(r.Bytea("catalog", "runhistory", tc, run), "PRE_RESULT_DATA", Bm, "POST_RESULT_DATA", Result);
            },
            ["BIReport"] = r =>
            {
                // The report plan's insert takes a format and a description, but no parameters
                // blob.
                int tc = r.Save("015_SelvivikTestPlansViewModel/src/Data/DBHelper.cs", "INSERT_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_PAGE_PATH", "/shared/Sales", "V_PAGE_NAME", "Sales", "V_ACCESS", 1,
                    "V_MODEL_TYPE", 2, "V_FORMAT", "DATA", "V_BENCHMARK_DATA", Bm, "V_DESCRIPTION", B("Sales report"), "V_TC_ID", 0);
                // The description blob comes back in the listed test case row itself, not only
                // through GET_BYTEA_DATA.
                AssertBytes(r.Single("GET_TESTCASES", "V_TP_ID", Tp), "DESCRIPTION", B("Sales report"));
                AssertBytes(r.Bytea("catalog", "benchmark", tc, tc), "BENCHMARK_DATA", Bm);
                int run = r.Run("003_SelvivikData/src/DBManager.ReportRuns.cs");
                int tcRun = r.Save("023_SelvivikCommonControls/src/Model/Report/ReportRunModel.SaveRun.cs", "INSERT_REPORT_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_BI_CONN_ID", 1, "V_BI_USER", "bi",
                    "V_RUN_STATUS", 4, "V_RESULT_DATA", Result, "V_BENCHMARK_DATA", Bm, "V_FORMAT", "DATA", "V_TC_RUN_ID", 0, "V_PARENT_RUNID", 0, "V_SOURCE_TABLE_NAME", "SRC_1");
                // The update resends the same status and blobs; the reads below must still find
                // exactly one case run.
                r.Write("023_SelvivikCommonControls/src/ViewModel/RunHistoryViewModel.ReportRuns.cs", 0, "UPDATE_REPORT_TC_RUN", "V_TC_RUN_ID", tcRun, "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_RUN_STATUS", 4,
                    "V_RESULT_DATA", Result, "V_BENCHMARK_DATA", Bm, "V_FORMAT", "DATA");
                var listed = r.Single("GET_REPORTS_TC_RUNS", "V_TP_RUN_ID", run, "V_TP_ID", Tp);
                // Values are compared as text, so the numeric MODEL_TYPE matches whatever its
                // column type is.
                Assert.Equal(new[] { "/shared/Sales", "Sales", "2" }, new[] { "REPORT_PATH", "REPORT_NAME", "MODEL_TYPE" }.Select(c => listed[c].ToString()));
                var result = r.Single("GET_T_REPORT_RUN_TESTCASE", "V_TC_RUN_ID", tcRun, "V_TP_ID", Tp);
                AssertBytes(result, "RESULT_DATA", Result, "BENCHMARK_DATA", Bm);
                Assert.Equal(new object[] { "2", "SRC_1" }, new[] { "MODEL_TYPE", "SOURCE_TABLE_NAME" }.Select(c => result[c].ToString()));
                // One case run was stored, so the chart counts one, returned as a long.
                Assert.Equal(1L, r.Single("GET_REPORTS_CHARTS_DATA", "V_TP_ID", Tp)["STATUS_COUNT"]);
            },
            ["BIUpgrade"] = r =>
            {
                const string f = "016_SelvivikTestPlans/src/Data/DBHelper.cs";
                // The refresh flag, the parent id and the markup and filter blobs are all read
                // back, the blobs through the benchmark row.
                int tc = r.Save(f, "INSERT_UPGRADE_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ONE_ID", 1, "V_CONN_TWO_ID", 2, "V_REPORT_PATH", "/Sales", "V_STATUS", 3, "V_MESSAGE", "Timed out",
                    "V_PARAMETERS", B("p"), "V_RUN_SETTINGS", B("<s/>"), "V_MODEL_TYPE", "Report", "V_PARENT_ID", 0, "V_REFRESH_REPORTDATA", 1, "V_MARKUPS_DATA", B("m"), "V_FILTERS_DATA", B("f"), "V_TC_ID", 0);
                var pair = r.Single("GET_UPGRADE_TESTCASES", "V_TP_ID", Tp);
                // REPORT_STATUS holds the value sent as V_STATUS.
                Assert.Equal(new object[] { 3, "Timed out", 0 }, new[] { "REPORT_STATUS", "MESSAGE", "PARENT_ID" }.Select(c => pair[c]));
                AssertBytes(r.Bytea("upgrade", "benchmark", tc, tc), "REPORT_PARAMETER", B("p"), "RUN_SETTINGS", B("<s/>"), "MARKUPS_DATA", B("m"), "FILTERS_DATA", B("f"));
                int run = r.Run(f);
                // Here the case run's insert carries the pre and post result data directly.
                int tcRun = r.Save(f, "INSERT_UPGRADE_TC_RUN", "V_TC_RUN_ID", "V_TC_ID", tc, "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_PRE_ERROR", "Unable to connect", "V_PRE_DATA", Bm, "V_POST_DATA", Result, "V_RUNSTATUS", 4, "V_TC_RUN_ID", 0);
                var result = r.Single("GET_UPGRADE_TC_RUNS", "V_RUN_ID", run, "V_TP_ID", Tp);
                Assert.Equal(new object[] { "Unable to connect", "Report", 1 }, new[] { "PRE_ERROR", "MODEL_TYPE", "REFRESH_REPORTDATA" }.Select(c => result[c]));
                AssertBytes(r.Bytea("upgrade", "runhistory", tc, run), "PRE_RESULT_DATA", Bm, "POST_RESULT_DATA", Result);
                // The case-run read returns the pre data, and a null PARAMETER, which AssertBytes
                // checks as DBNull.
                AssertBytes(r.Single("GET_T_UPGRADE_RUN_TESTCASE", "V_TC_RUN_ID", tcRun, "V_TP_ID", Tp), "PRE_RESULT_DATA", Bm, "PARAMETER", null);
                Assert.Equal(1L, r.Single("GET_UPGRADE_CHARTS_DATA", "V_TP_ID", Tp)["STATUS_COUNT"]);
            },
            ["BIPhysicalQuery"] = r =>
            {
                const string f = "005_SelvivikTestPlans/src/Data/DBHelper.cs";
                // Three benchmark statuses are sent: for the physical query, the report XML and
                // the logical query.
                int tc = r.Save(f, "INSERT_PHYQUERY_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_REPORT_NAME", "Sales", "V_PHYQRY_BENCHMARK_DATA", Bm, "V_PHYQRY_BENCHMARK_STATUS", 3,
                    "V_REPXML_BENCHMARK_STATUS", 3, "V_LOGQRY_BENCHMARK_STATUS", 3, "V_DESCRIPTION", B("d"), "V_TC_ID", 0);
                var report = r.Single("GET_PHYQUERY_TESTCASES", "V_TP_ID", Tp);
                Assert.Equal(new object[] { 1, "bi", "Sales" }, new[] { "BI_CONN_ID", "BI_USER_NAME", "REPORT_NAME" }.Select(c => report[c]));
                AssertBytes(r.Bytea("physicalquery", "benchmark", tc, tc), "PHYQRY_BENCHMARK_DATA", Bm, "DESCRIPTION", B("d"));
                // The load gives a row with stored benchmark data the caption of code 0xBIV218; its handler opens the benchmark when that reads "View".
                Assert.Equal("View", Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").Trim());
                int run = r.Run(f);
                r.Write(f, "INSERT_PHYQUERY_TC_RUN", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_BI_CONN_ID", 1, "V_PHYQUERY_BM", Bm, "V_PHYQUERY_RS", Result, "V_REPORTXML_CMP_STATUS", 3, "V_PHYQUERY_CMP_STATUS", 4,
                    "V_LOGQUERY_CMP_STATUS", 3, "V_REPORTXML_DIFF", 0, "V_PHYQUERY_DIFF", 1, "V_LOGQUERY_DIFF", 0, "V_TC_RUN_ID", 0);
                // The physical query diff, sent as 1, is read back as PHYQUERY_DIFF_DATA.
                Assert.Equal(1, r.Single("GET_PHYQUERY_TC_RUNS", "V_TP_RUN_ID", run, "V_TP_ID", Tp)["PHYQUERY_DIFF_DATA"]);
                // The run-history blob row also carries the description stored with the case.
                AssertBytes(r.Bytea("physicalquery", "runhistory", tc, run), "PHYQUERY_BM_DATA", Bm, "PHYQUERY_RS_DATA", Result, "DESCRIPTION", B("d"));
            },
            ["SubjectArea"] = r =>
            {
                const string f = "018_SelvivikTestPlans/src/Data/DBHelper.cs";
                // Subject-area test cases are written without reading back an id; only the listing
                // by plan is checked.
                r.Write(f, "INSERT_SUBJECTAREA_TESTCASES", "V_TP_ID", Tp, "V_BI_CONN_ID", 1, "V_SUBJECT_AREA", "Sales", "V_SELECTED_SA_ITEMS", B("<a/>"), "V_TC_ID", 0);
                Assert.Equal("Sales", r.Single("GET_SUBJECTAREA_TESTCASES", "V_TP_ID", Tp)["SUBJECT_AREA"]);
                // The benchmark data is a separate row, found by plan id alone.
                r.Write(f, "INSERT_SUBJECTAREAS_DATA", "V_TP_ID", Tp, "V_BI_CONN_ID", 1, "V_BENCHMARK_DATA", Bm, "V_BENCHMARK_TIME", Now, "V_TC_ID", 0);
                AssertBytes(r.Single("GET_SUBJECTAREA_BENCHMARKDATA", "V_TP_ID", Tp), "BENCHMARK_DATA", Bm);
                int run = r.Run(f);
                int tcRun = r.Save(f, "INSERT_SUBJECTAREA_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_SUBJECT_AREA", "Sales", "V_BI_CONN_ID", 1, "V_PHYSICAL_QUERY_STATUS", 2, "V_RESULT_DATA_STATUS", 2,
                    "V_RESULT_DATA", Result, "V_TC_RUN_ID", 0);
                Assert.Equal("Sales", r.Single("GET_SUBJECTAREA_TC_RUNS", "V_TP_RUN_ID", run, "V_TP_ID", Tp)["SUBJECT_AREA"]);
                // For this plan the run-history blob is found by the case run id, not by a test
                // case id.
                AssertBytes(r.Bytea("subjectarea", "runhistory", tcRun, run), "RESULT_DATA", Result);
            },
            ["Security"] = r =>
            {
                const string f = "029_SelvivikTestPlansBISecurity/src/Data/DBHelper.cs";
                // The case stores the benchmark start time, which the run read returns as
                // BENCHMARK_STARTTIME.
                int tc = r.Save(f, "INSERT_SECURITY_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_ACCOUNT_NAME", "Sales team", "V_ACCESS", 1, "V_BENCHMARK_DATA", Bm, "V_START_TIME", Now,
                    "V_DESCRIPTION", B("d"), "V_TC_ID", 0);
                Assert.Equal("Sales team", r.Single("GET_SECUIRTY_TESTCASES", "V_TP_ID", Tp)["ACCOUNT_NAME"]);
                AssertBytes(r.Bytea("security", "benchmark", tc, tc), "BENCHMARK_DATA", Bm, "DESCRIPTION", B("d"));
                int run = r.Run(f);
                // The run uses another connection and user than the case, so the read shows the
                // case's pair and the run's pair side by side.
                r.Write(f, "INSERT_SECURITY_TC_RUN", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_BI_CONN_ID", 2, "V_BI_USER", "runner", "V_RUN_STATUS", 4, "V_STATUS", 4, "V_DIFFERENCES", 1,
                    "V_RESULT_DATA", Result, "V_TC_RUN_ID", 0);
                var result = r.Single("GET_SECURITY_TC_RUNS", "V_TP_RUN_ID", run, "V_TP_ID", Tp);
                // Now must survive the round trip exactly, milliseconds included, for the object
                // comparison to pass.
                Assert.Equal(new object[] { 1, "bi", 2, "runner", "Sales team", Now }, new[] { "BI_CONN_ID", "BI_USER_NAME", "RUN_BI_CONN_ID", "RUN_BI_USER", "ACCOUNT_NAME", "BENCHMARK_STARTTIME" }.Select(c => result[c]));
                AssertBytes(r.Bytea("security", "runhistory", tc, run), "RESULT_DATA", Result, "DESCRIPTION", B("d"));
            },
            ["DataCompare"] = r =>
            {
                // The case is sent an empty source tab user id, and its target query is stored as
                // a blob.
                int tc = r.Save("026_SelvivikTestPlansBIDataCompare/src/Data/DBHelper.cs", "INSERT_DC_TESTCASES", "V_TC_ID", "V_TESTPLAN_ID", Tp, "V_SOURCE_NAME", "Sales", "V_TC_TYPE", "DataCompare", "V_SOURCE_DATA", Bm,
                    "V_SOURCE_TAB_USER_ID", "", "V_TARGET_QUERY", B("select 1"), "V_SOURCE_START_TIME", Now, "V_TC_ID", 0);
                Assert.Equal("Sales", r.Single("GET_DC_TESTCASES", "V_TP_ID", Tp)["SOURCE_NAME"]);
                AssertBytes(r.Bytea("datacompare", "benchmark", tc, tc), "SOURCE_DATA", Bm, "TARGET_QUERY", B("select 1"));
                // The run and the case run are written through other source files than the case
                // insert, so their parameter names come from those files.
                int run = r.Run("026_SelvivikTestPlansBIDataCompare/src/Data/DBHelper.TestPlanRun.cs");
                int tcRun = r.Save("026_SelvivikTestPlansBIDataCompare/src/Data/DBHelper.RunHistorySave.cs", "INSERT_DC_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_RUN_STATUS", 5, "V_ONLY_IN_SRC_CNT", 2, "V_TARGET_DATA", Result);
                // GET_T_DC_RUN returns the run's only-in-source count together with the case's
                // source name.
                Assert.Equal(new object[] { 2, "Sales" }, new[] { "ONLY_IN_SRC_CNT", "SOURCE_NAME" }.Select(c => r.Single("GET_T_DC_RUN", "V_TP_RUN_ID", run, "V_TP_ID", Tp)[c]));
                AssertBytes(r.Single("GET_T_DC_RUN_TESTCASE", "V_TC_RUN_ID", tcRun, "V_TP_ID", Tp), "TARGET_DATA", Result, "TARGET_QUERY", B("select 1"));
                // The target query saved with the case comes back with the case run and in the
                // run-history blob.
                AssertBytes(r.Bytea("datacompare", "runhistory", tc, run), "TARGET_DATA", Result, "TARGET_QUERY", B("select 1"));
            },
            ["Functional"] = r =>
            {
                const string f = "022_SelvivikTestPlansBIFunctionalTes/src/Data/DBHelper.cs";
                // The functional case is stored as JSON text with its diagram XML, without blobs.
                int tc = r.Save(f, "INSERT_FUNCTIONAL_TESTCASE", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_CONN_USER", "bi", "V_TCJSON", "{\"Name\":\"Sales\"}", "V_DIAGRAMXML", "<d/>");
                var testCase = r.Single("GET_FUNCTIONAL_TESTCASES", "V_TP_ID", Tp);
                Assert.Equal(new object[] { 1, "bi", "{\"Name\":\"Sales\"}", "<d/>" }, new[] { "BI_CONN_ID", "BI_USER_NAME", "TESTCASE_JSON", "DIAGRAM_XML" }.Select(c => testCase[c]));
                int run = r.Run(f);
                // The case run starts with status 1 and is then updated to 4 with new JSON; the
                // read below must show the updated values.
                int tcRun = r.Save(f, "INSERT_FT_TESTCASE_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_RUNSTATUS", 1, "V_TC_RUN_ID", 0);
                r.Write(f, "UPDATE_FT_TESTCASE_RUN", "V_TC_RUN_ID", tcRun, "V_RUNSTATUS", 4, "V_TCJSON", "{\"Name\":\"Run\"}");
                var result = r.Single("GET_FUNCTIONAL_TC_RUN", "V_TP_RUN_ID", run, "V_TP_ID", Tp);
                Assert.Equal(new object[] { 4, "{\"Name\":\"Run\"}" }, new[] { "STATUS", "TESTCASE_JSON" }.Select(c => result[c]));
                // A GET task's job data and worksheet columns, stored by the test case's save and
                // stored again by its update, come back once each, by task and job id, as last saved.
                string task = Guid.NewGuid().ToString(), job = Guid.NewGuid().ToString();
                // Each pass replaces the data store item by job id, and deletes the task's column
                // row before inserting it again, so after two passes one of each remains and the
                // item holds Bm.
                foreach (byte[] data in new[] { B("views"), Bm })
                {
                    r.Write("003_SelvivikData/src/DBManager.SuitesAndTemplates.cs", "SAVE_DATA_STORE_ITEM", "V_DATA_ID", job, "V_DATA", data, "V_TYPE", "Metadata", "V_PARENT_ID", task, "V_DESCRIPTION", "type", "V_UPDATEDBY", 1);
                    r.Write(f, "DELETE_WORKSHEET_JOB_COL_DATA", "V_TASK_ID", task, "V_TC_ID", tc, "V_TESTPLAN_ID", Tp);
                    r.Write(f, "INSERT_WORKSHEET_JOB_COL_DATA", "V_JOB_ID", job, "V_TASK_ID", task, "V_TC_ID", tc, "V_TESTPLAN_ID", Tp, "V_COLUMNS", "Region,Sales");
                }
                var item = r.Single("GET_DATA_STORE_ITEMS", "V_PARENT_ID", task);
                Assert.Equal(job, item["ID"]);
                AssertBytes(item, "DATA", Bm);
                var columns = r.Single("GET_WORKSHEET_JOB_COL_DATA", "V_TASK_ID", task, "V_TC_ID", tc, "V_TP_ID", Tp);
                Assert.Equal(new object[] { job, "Region,Sales" }, new[] { "JOB_ID", "COLUMNS" }.Select(c => columns[c]));
                // Rule-run details are tied to the case run and the plan run; reading with a null
                // task run id still finds them by the other ids.
                r.Write(f, "INSERT_FT_DATA_RULERUN_DETAILS", "V_RULE_ID", 3, "V_JOB_RUN_ID", 9, "V_TC_RUN_ID", tcRun, "V_TESTPLAN_ID", Tp, "V_TP_RUN_ID", run, "V_TOTAL_COUNT", 2, "V_FAILED_COUNT", 1, "V_PERCENTAGE_FAILED", "50");
                Assert.Equal(9, r.Single("GET_FT_RULERUN_DATA", "V_TASK_RUN_ID", null, "V_TC_RUN_ID", tcRun, "V_TP_RUN_ID", run, "V_TESTPLAN_ID", Tp)["JOB_RUN_ID"]);
            },
            ["PowerBIReport"] = r =>
            {
                // The report's test case id from the saved tree is used for the report's run.
                int report = PowerBITestCase(r);
                int run = r.Run("006_SelvivikTestPlans/src/Data/DBHelper.ReportsAndPlanRuns.cs");
                const string f = "006_SelvivikTestPlans/src/Data/DBHelper.StressAndCaseRuns.cs";
                // The report run is sent parent run id 0, and its own id becomes the parent of the
                // page runs below.
                int reportRun = r.Save(f, "INSERT_POWERBI_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", report, "V_TP_RUN_ID", run, "V_RUN_STATUS", 4, "V_MODEL_TYPE", "Report", "V_RESULT_DATA", Result,
                    "V_NAME", "Sales", "V_PARENT_RUNID", 0);
                var result = r.Single("GET_POWERBI_TESTCASES_RUN", "V_TP_RUN_ID", run, "V_TP_ID", Tp);
                Assert.Equal(new object[] { "Report", report, "Sales" }, new[] { "MODEL_TYPE", "TC_ID", "NAME" }.Select(c => result[c]));
                // The chart is read before the page runs are added, so it counts the one report
                // run.
                Assert.Equal(1L, r.Single("GET_REPORTS_CHARTS_DATA", "V_TP_ID", Tp)["STATUS_COUNT"]);
                // The report's pages are stored under its run with no test case id of their own;
                // the run histories find each result by its case run's id (as text or a number).
                int[] pageRuns = new[] { "page 1", "page 2" }.Select(p => r.Save(f, "INSERT_POWERBI_TC_RUN", "V_TC_RUN_ID", "V_TP_ID", Tp, "V_TC_ID", 0, "V_TP_RUN_ID", run, "V_RUN_STATUS", 4,
                    "V_MODEL_TYPE", "ReportPage", "V_RESULT_DATA", B(p), "V_NAME", p, "V_PARENT_RUNID", reportRun)).ToArray();
                // The report run and its two page runs are all listed: three rows.
                Assert.Equal(3, r.Rows("GET_POWERBIREPORTS_TC_RUNS", "V_TP_RUN_ID", run, "V_TP_ID", Tp).Rows.Count);
                // The report's run id goes to Bytea as text, and the page's as an int.
                AssertBytes(r.Bytea("powerbireporttp", "runhistory", reportRun.ToString(), run), "RESULT_DATA", Result);
                AssertBytes(r.Bytea("powerbireporttp", "runhistory", pageRuns[1], run), "RESULT_DATA", B("page 2"));
            },
        };

        /// <summary>A dashboard or performance plan: pages in T_TESTCASE, their runs in T_TESTCASE_RUN.</summary>
        private static void PageCases(Repo r, string f, string type)
        {
            // TestCase writes and checks the page first; its id and a new plan run are used for
            // the case run.
            int tc = TestCase(r, f, type);
            int run = r.Run(f);
            // The case run uses another connection and user than the case, so the read can tell
            // the benchmark's values from the run's.
            r.Write(f, "INSERT_TESTCASE_RUN", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", run, "V_BI_CONN_ID", 2, "V_BI_USER", "runner", "V_RUNSTATUS", 4, "V_BM_START_TIME", Now, "V_RESULTDATA", Result,
                "V_METRICS_DATA", "{}", "V_TC_RUN_ID", 0);
            var result = r.Single("GET_T_TESTCASE_RUN", "V_TP_RUN_ID", run, "V_TP_ID", Tp);
            Assert.Equal(new object[] { "Sales", "/shared/Sales", 1, 1, "bi", 2, Now }, new[] { "PAGE_NAME", "PAGE_PATH", "PAGE_ACCESS", "BM_BI_CONN_ID", "BM_BI_USER", "BI_CONN_ID", "BENCHMARK_STARTTIME" }.Select(c => result[c]));
            // No login rows were written, so the login read for this run is empty.
            Assert.Empty(r.Rows("GET_T_TESTCASE_RUN_LOGIN", "V_TP_RUN_ID", run, "V_TP_ID", Tp).Rows);
            // The run-history blob row brings the case's parameters and description along with the
            // result data.
            AssertBytes(r.Bytea(type, "runhistory", tc, run), "RESULTDATA", Result, "PAGE_PARAMETER", B("region=EU"), "DESCRIPTION", B("Sales board"));
            if (type == "dashboard")
            {
                // Run status and count from the dashboard chart; the count comes back as a long.
                Assert.Equal(new object[] { 4, 1L }, new[] { "RUN_STATUS", "STATUS_COUNT" }.Select(c => r.Single("GET_DASHBOARD_CHARTS_DATA", "V_TP_ID", Tp)[c]));
                Assert.Equal("Sales", r.Single("GET_DASHBOARDS_TP_ALL_RUNS", "V_TP_ID", Tp)["PAGE_NAME"]);
                // Remove (the run) and Clear All (the plan's runs) take the runs' dashboard results with them.
                r.Write(f, "DELETE_TESTPLAN_RUNS", "V_ID", run, "V_CONDITIONSTRING", "Selected");
                Assert.Empty(r.Rows("GET_DASHBOARDS_TP_ALL_RUNS", "V_TP_ID", Tp).Rows);
                // A new plan run with a case run is written so the Clear All delete below has data
                // to remove.
                r.Write(f, "INSERT_TESTCASE_RUN", "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", r.Run(f), "V_RUNSTATUS", 4, "V_TC_RUN_ID", 0);
                // nth 1 picks the file's second DELETE_TESTPLAN_RUNS call, which takes the plan id
                // in V_ID with ALL, where the first took a run id with Selected.
                r.Write(f, 1, "DELETE_TESTPLAN_RUNS", "V_ID", Tp, "V_CONDITIONSTRING", "ALL");
                Assert.Empty(r.Rows("GET_DASHBOARDS_TP_ALL_RUNS", "V_TP_ID", Tp).Rows);
            }
        }

        /// <summary>A page saved as the plan's data method saves it, listed and its benchmark read back.</summary>
        private static int TestCase(Repo r, string f, string type)
        {
            // Sends the page fields these insert methods use; Write fails the test if the file's
            // call does not set one of these names.
            int tc = r.Save(f, "INSERT_TESTCASES", "V_TC_ID", "V_TP_ID", Tp, "V_TP_NAME", "Plan", "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_PAGE_PATH", "/shared/Sales", "V_PAGE_NAME", "Sales", "V_ACCESS", 1,
                "V_START_TIME", Now, "V_END_TIME", Now, "V_PARAMETERS", B("region=EU"), "V_BENCHMARK_DATA", Bm, "V_MODEL_TYPE", 0, "V_FORMAT", "PDF", "V_DESCRIPTION", B("Sales board"), "V_TC_ID", 0);
            var page = r.Single("GET_TESTCASES", "V_TP_ID", Tp);
            // Values are compared as objects, so TC_ID, PAGE_ACCESS and BI_CONN_ID must come back
            // as int.
            Assert.Equal(new object[] { tc, "Sales", 1, 1, "bi" }, new[] { "TC_ID", "PAGE_NAME", "PAGE_ACCESS", "BI_CONN_ID", "BI_USER_NAME" }.Select(c => page[c]));
            AssertBytes(r.Bytea(type, "benchmark", tc, tc), "PAGE_PARAMETER", B("region=EU"), "DESCRIPTION", B("Sales board"), "BENCHMARK_DATA", Bm);
            return tc;
        }

        /// <summary>
        /// The Power BI plan's tree as it saves it (all reports, a workspace, a report with its
        /// settings as JSON) and the report's benchmark data, read back as the plan loads them.
        /// </summary>
        private static int PowerBITestCase(Repo r)
        {
            const string f = "006_SelvivikTestPlans/src/Data/DBHelper.cs";
            string group = Guid.NewGuid().ToString();
            // The tree's root has an empty parent id and a null group id; the workspace and the
            // report take their parent's id as text.
            int root = r.Save(f, "INSERT_POWERBI_TESTCASE", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_CONN_USER", "bi", "V_MODELTYPE", "WorkSpace", "V_NAME", "All Reports", "V_PARENT_ID", "", "V_GROUP_ID", null);
            // nth 1 and 2 pick the file's second and third INSERT_POWERBI_TESTCASE calls, so each
            // save is checked against the parameter names of its own call.
            int workspace = r.Save(f, 1, "INSERT_POWERBI_TESTCASE", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_CONN_USER", "bi", "V_MODELTYPE", "WorkSpace", "V_NAME", "Finance", "V_PARENT_ID", root.ToString(), "V_GROUP_ID", group);
            int report = r.Save(f, 2, "INSERT_POWERBI_TESTCASE", "V_TC_ID", "V_TP_ID", Tp, "V_CONN_ID", 1, "V_CONN_USER", "bi", "V_MODELTYPE", "Report", "V_NAME", "Revenue", "V_PARENT_ID", workspace.ToString(),
                "V_GROUP_ID", group, "V_TCJSON", "{\"Name\":\"Revenue\"}");
            // SAVE_POWERBI_DATA is called twice with the same ids; the read below must return one
            // item holding Bm, so the second save replaces the first.
            r.Write("006_SelvivikTestPlans/src/Data/DBHelper.DataStoreItems.cs", 5, "SAVE_POWERBI_DATA", "V_TC_ID", report, "V_ID", report.ToString(), "V_DATA", B("old"), "V_PARENT_ID", workspace.ToString());
            r.Write("006_SelvivikTestPlans/src/Data/DBHelper.DataStoreItems.cs", 5, "SAVE_POWERBI_DATA", "V_TC_ID", report, "V_ID", report.ToString(), "V_DATA", Bm, "V_PARENT_ID", workspace.ToString());
            // A report's row as a later save of Add Reports inserts it: its workspace's GUID, page id text, parent's id, load time.
            int reportRow = r.Save("006_SelvivikTestPlans/src/Data/DBHelper.ReportSaving.cs", "INSERT_POWERBI_TEST_CASES", "V_TC_ID", "V_TP_ID", Tp, "V_GROUP_ID", group, "V_PAGE_ID", "ReportSection1", "V_PARENT_ID", workspace,
                "V_LOAD_TIME", 1.5, "V_USERROLES_DATA", B("{}"), "V_MODEL_TYPE", "Report", "V_TC_ID", 0);
            // Its mapping to another report, whose workspace id is a GUID too.
            r.Write("006_SelvivikTestPlans/src/Data/DBHelper.MappingAndSettings.cs", "UPDATE_POWERBI_TC_MAPPING", "V_TC_ID", reportRow, "V_MAPPING_GROUPID", group, "V_MAPPING_CONNECTIONID", 2);
            // The mapping's GUID group id is read back unchanged.
            Assert.Equal(group, r.Single("GET_POWERBI_TEST_CASES", "V_TP_ID", Tp)["MAPPING_GROUPID"]);
            // A report renamed in Add Reports is saved again with the tree (a workspace with no JSON):
            // the reload takes the names from their column.
            r.Write(f, "UPDATE_POWERBI_TESTCASE", "V_TC_ID", workspace, "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_TCJSON", "");
            // The report's update is the file's second UPDATE_POWERBI_TESTCASE call, and it sends
            // the new name in the JSON.
            r.Write(f, 1, "UPDATE_POWERBI_TESTCASE", "V_TC_ID", report, "V_TP_ID", Tp, "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_TCJSON", "{\"Name\":\"Sales\"}");
            var rows = r.Rows("GET_POWERBI_TESTCASES", "V_TP_ID", Tp).Rows.Cast<DataRow>().ToList();
            // Names are read in listed order, and the report now lists as Sales, the name in its
            // updated JSON, rather than Revenue.
            Assert.Equal(new[] { "All Reports", "Finance", "Sales" }, rows.Select(w => w["NAME"]));
            Assert.Equal(new object[] { report, "Report", workspace.ToString(), group, 1, "bi", "{\"Name\":\"Sales\"}" },
                new[] { "TC_ID", "MODEL_TYPE", "PARENT_ID", "GROUP_ID", "BI_CONN_ID", "BI_USER_NAME", "TESTCASE_JSON" }.Select(c => rows[2][c]));
            // The data item is looked up by case id, parent id and item id, the last two as text.
            var data = r.Single("GET_POWERBI_DATA_ITEMS", "V_TC_ID", report, "V_PARENT_ID", workspace.ToString(), "V_ID", report.ToString());
            Assert.Equal(report.ToString(), data["ID"]);
            AssertBytes(data, "DATA", Bm);
            return report;
        }

        /// <summary>
        /// UTF-16 bytes of the text, so each distinct string gives a distinct blob.
        /// </summary>
        private static byte[] B(string text) => Encoding.Unicode.GetBytes(text);

        /// <summary>
        /// Takes name and expected-value pairs. A null expected value requires DBNull in the row;
        /// otherwise the column's bytes must equal the expected array, with a null or non-byte
        /// column compared as an empty array. The column name is the failure message.
        /// </summary>
        private static void AssertBytes(DataRow row, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                Assert.True(Equals(namesAndValues[i + 1], null) ? row[(string)namesAndValues[i]] == DBNull.Value : ((byte[])namesAndValues[i + 1]).SequenceEqual(row[(string)namesAndValues[i]] as byte[] ?? new byte[0]),
                    (string)namesAndValues[i]);
        }

        /// <summary>A repository made by the program's scripts, called through the data layer.</summary>
        internal sealed class Repo
        {
            private readonly PostgresDatabase database;

            public Repo(string connectionString)
            {
                // Creating a Repo runs the repository scripts on the database and fails if any
                // script fails, so every Repo starts from the full schema.
                database = new PostgresDatabase("repository", connectionString, 60, 600, 1000);
                Assert.Empty(RepositoryUpgrade.PostgreSQL_Repository_Scripts(database, true));
            }

            /// <summary>
            /// Calls the procedure as the data method in the given source file does (its nth call
            /// of it): every parameter that method sets gets the given value or null.
            /// </summary>
            public DbCommand Write(string file, int nth, string procedure, params object[] namesAndValues)
            {
                var values = new Dictionary<string, object>();
                // Null values become DBNull, and a name given twice keeps its last value.
                for (int i = 0; i < namesAndValues.Length; i += 2) values[(string)namesAndValues[i]] = namesAndValues[i + 1] ?? DBNull.Value;
                // The parameter list comes from the program's own source file, not from the
                // caller.
                var names = CallerParameters(file, procedure, nth);
                // Any name given here that the program's call never sets fails the test.
                Assert.Empty(values.Keys.Except(names));
                DbCommand cmd = DB.CreateProcedure(database, procedure);
                foreach (string name in names)
                    cmd.SetParameter(name, values.TryGetValue(name, out object value) ? value : DBNull.Value);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
                // The command is returned after closing so that Save can read an output parameter
                // from it.
                return cmd;
            }

            public DbCommand Write(string file, string procedure, params object[] namesAndValues) => Write(file, 0, procedure, namesAndValues);

            public int Save(string file, string procedure, string idParameter, params object[] namesAndValues) => Save(file, 0, procedure, idParameter, namesAndValues);

            public int Save(string file, int nth, string procedure, string idParameter, params object[] namesAndValues)
            {
                // The id output is read and converted after the call; zero or less fails the test
                // with the procedure's name.
                int id = Convert.ToInt32(Write(file, nth, procedure, namesAndValues).GetParameterValue(idParameter));
                Assert.True(id > 0, procedure + " gave no id");
                return id;
            }

            /// <summary>A run of the plan as the module records it; the plan's run history lists it.</summary>
            public int Run(string file)
            {
                // Records one plan run for Tp with fixed counts and status, then checks that the
                // run list returns it.
                int run = Save(file, "INSERT_TESTPLAN_RUN", "V_TP_RUN_ID", "V_TP_ID", Tp, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_TOTAL_TC", 1, "V_SUCCESS_TC", 0,
                    "V_FAILED_TC", 0, "V_ERROR_TC", 1, "V_TIMEOUT_TC", 0, "V_STATUS", 1, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", "N", "V_TP_RUN_ID", 0);
                // Single requires this to be Tp's only listed run, so any earlier run must have
                // been deleted first.
                Assert.Equal(run, Single("GET_T_TESTPLAN_RUN", "V_TP_ID", Tp)["TP_RUN_ID"]);
                return run;
            }

            public DataTable Rows(string procedure, params object[] namesAndValues)
            {
                DbCommand cmd = DB.CreateProcedure(database, procedure);
                // Unlike Write, reads set only the parameters given, and pass null values
                // unchanged.
                for (int i = 0; i < namesAndValues.Length; i += 2) cmd.SetParameter((string)namesAndValues[i], namesAndValues[i + 1]);
                return DB.CreateCachedDataSet(cmd, "Result").Tables[0];
            }

            public DataRow Single(string procedure, params object[] namesAndValues) => Rows(procedure, namesAndValues).Rows.Cast<DataRow>().Single();

            /// <summary>
            /// For benchmark rows the tests pass the test case id twice; for run-history rows they
            /// pass the case id (or case run id) and the plan run id.
            /// </summary>
            public DataRow Bytea(string planType, string type, object tc, int runOrTc) =>
                Single("GET_BYTEA_DATA", "V_TESTPLAN_TYPE", planType, "V_TYPE", type, "V_TP_ID", Tp, "V_TC_ID", tc, "V_TP_RUN_ID", runOrTc);
        }

        /// <summary>
        /// The parameter names the nth CreateProcedure("procedure") call of a source file sets, up
        /// to the next procedure or method (a name built as "V_X" + n stands for V_X1 … V_X5), with
        /// those of the file's helper methods it hands the command to.
        /// </summary>
        private static List<string> CallerParameters(string file, string procedure, int nth)
        {
            // Walks up from the test binaries to the folder that holds Selvivik.sln, which the
            // file paths are relative to.
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Selvivik.sln"))) root = root.Parent;
            string code = File.ReadAllText(Path.Combine(root.FullName, file));
            // A sorted set drops duplicates when a method or its helpers set the same parameter
            // more than once.
            var names = new SortedSet<string>();
            // Start positions of helper methods already scanned, so a helper reached twice, or
            // from itself, is scanned only once.
            var helpers = new HashSet<int>();
            void Take(int start)
            {
                // The block ends at the next CreateProcedure call, or at the next line that starts
                // a method declaration, searching from 10 characters in so the starting match is
                // skipped; if neither is found, the block runs to the end of the file.
                int end = new[] { new Regex(@"CreateProcedure\(").Match(code, start + 10), new Regex(@"\n[ \t]*(public|private|internal|protected)\s[^\n;=]*\(").Match(code, start + 10) }
                    .Where(m => m.Success).Select(m => m.Index).DefaultIfEmpty(code.Length).Min();
                string block = code.Substring(start, end - start);
                // Each quoted V_ name becomes a parameter, upper-cased; when it is followed by +,
                // as in "V_AVG_TIME_RUN" + n, the names V_AVG_TIME_RUN1 to V_AVG_TIME_RUN5 are
                // added instead.
                foreach (Match m in Regex.Matches(block, @"""(V_\w+)""(\s*\+)?"))
                    foreach (string suffix in m.Groups[2].Success ? new[] { "1", "2", "3", "4", "5" } : new[] { "" })
                        names.Add(m.Groups[1].Value.ToUpperInvariant() + suffix);
                // A call in the block that passes cmd or command as an argument names a possible
                // helper; if the file declares a void method of that name taking a DbCommand, its
                // body is scanned too.
                foreach (Match call in Regex.Matches(block, @"(\w+)\([^;()]*\b(cmd|command)\s*[,)]"))
                {
                    Match helper = Regex.Match(code, @"void\s+" + call.Groups[1].Value + @"\([^)]*DbCommand");
                    if (helper.Success && helpers.Add(helper.Index)) Take(helper.Index);
                }
            }
            // Finds every CreateProcedure call that names the procedure as a string literal or as
            // EnvLoad_SP.<name>.ToString(), and starts at the nth one; an nth past the last match
            // throws.
            Take(Regex.Matches(code, @"CreateProcedure\([^;]*?(""" + procedure + @"""|EnvLoad_SP\." + procedure + @"\.ToString\(\))\s*\)")[nth].Index);
            return names.ToList();
        }
    }
}
