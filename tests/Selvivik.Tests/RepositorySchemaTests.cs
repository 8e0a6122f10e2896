/*
 * Builds the PostgreSQL repository schema in a throwaway database and calls its stored procedures
 * through Npgsql the way the program's data layer does. Each PostgresFact test creates a
 * ScratchDatabase and runs the repository scripts through ApplyScripts. It then opens commands
 * with Procedure, which derives their parameters from the catalog, fills them with Unset and Set,
 * and reads GET results through Fill, which fetches the returned cursor inside a transaction. The
 * first test also scans the solution's source with regular expressions (CalledProcedures,
 * CalledParameters) and checks that every called procedure and named parameter exists in the
 * created schema. The PostgreSQL tests are skipped when SELVIVIK_TEST_PG is empty, and the last
 * test checks schema-compare script output without any server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using Selvivik.Common.Data;
using Selvivik.Controls.DBUpgrade;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// Runs only when SELVIVIK_TEST_PG holds a connection string to a PostgreSQL server whose user
    /// may create databases (.ci/run starts one).
    /// </summary>
    public sealed class PostgresFactAttribute : FactAttribute
    {
        /// <summary>
        /// Setting Skip while the attribute is built makes xUnit report each test carrying it as
        /// skipped instead of failed. The environment is read again for every attribute instance,
        /// so nothing is cached between tests.
        /// </summary>
        public PostgresFactAttribute()
        {
            // An unset variable (null) and an empty one are both treated as no server.
            if (string.IsNullOrEmpty(RepositorySchemaTests.ServerSetting))
                Skip = "SELVIVIK_TEST_PG is not set: no PostgreSQL server for the repository tests.";
        }
    }

    /// <summary>
    /// The repository scripts (Scripts/PostgreSQL beside the program) on an empty database.
    /// </summary>
    public class RepositorySchemaTests
    {
        /// <summary>
        /// Read on every access and null when the variable is unset; ScratchDatabase builds both
        /// its administrative connection and each scratch database's connection string from this
        /// value.
        /// </summary>
        public static string ServerSetting => Environment.GetEnvironmentVariable("SELVIVIK_TEST_PG");

        [PostgresFact]
        public void Scripts_CreateEveryProcedureTheCodeCalls()
        {
            // The using disposes the scratch database, which drops it even when an assertion below
            // throws.
            using (var db = new ScratchDatabase())
            {
                // True marks the run as a new repository; the list holds every statement that
                // failed, and the test requires it to be empty.
                var failed = ApplyScripts(db.ConnectionString);
                Assert.True(failed.Count == 0, "Script statements that failed:\n" + string.Join("\n", failed));
                // An upgrade runs the same scripts over the existing schema.
                failed = RepositoryUpgrade.PostgreSQL_Repository_Scripts(new PostgresDatabase("repository", db.ConnectionString, 60, 600, 1000), false);
                // The second pass must also report no failures, so every script statement has to
                // succeed when run again over the objects it already created.
                Assert.True(failed.Count == 0, "Statements that failed on upgrade:\n" + string.Join("\n", failed));

                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT app_version FROM t_version_map", conn))
                {
                    conn.Open();
                    // ExecuteScalar returns the first column of the first row, so the version
                    // table's first row must hold the product's own version.
                    Assert.Equal(Selvivik.Common.Product.ProductDet.Version, cmd.ExecuteScalar());
                }
                // Names are uppercased because the source scan uppercases too, and PostgreSQL
                // stores unquoted names in lower case. A List rather than a set keeps repeated
                // names, which the overload check below counts.
                var routines = new List<string>();
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT p.proname FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'public'", conn))
                {
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) routines.Add(reader.GetString(0).ToUpperInvariant());
                }
                // Both sides are uppercase, so a call written CreateProcedure(db,
                // "get_all_groups") still matches a routine created as GET_ALL_GROUPS.
                var missing = CalledProcedures().Where(p => !routines.Contains(p)).ToList();
                Assert.True(missing.Count == 0, "Procedures the code calls that the scripts do not create: " + string.Join(", ", missing));
                // The procedure calls derive their parameters by name, which needs one routine per name.
                var overloaded = routines.GroupBy(r => r).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                Assert.True(overloaded.Count == 0, "Routines with more than one signature: " + string.Join(", ", overloaded));

                // Each entry is ROUTINE.ARGUMENT in upper case, for example
                // INSERT_GROUPS.V_GROUP_NAME. A routine with no argument names has a null
                // proargnames, which unnest turns into no rows, so it adds nothing.
                var arguments = new HashSet<string>();
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT upper(p.proname || '.' || a) FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace, unnest(p.proargnames) a WHERE n.nspname = 'public'", conn))
                {
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) arguments.Add(reader.GetString(0));
                }
                // RegManager.UpdateTrialStatus, which nothing calls, sets V_STAT alone; the trial check
                // updates the status by V_ID and V_HASLICKEY.
                var unknown = CalledParameters().Where(p => !arguments.Contains(p) && p != "UPDATE_TRIALSTATUS_DATA.V_STAT").ToList();
                // Entries have the same PROCEDURE.V_NAME form that CalledParameters produces, so a
                // plain set lookup compares them.
                Assert.True(unknown.Count == 0, "Parameters the code sets that the procedures lack: " + string.Join(", ", unknown));
            }
        }

        [PostgresFact]
        public void Procedures_AnswerNpgsqlCallsAsTheCodeMakesThem()
        {
            using (var db = new ScratchDatabase())
            {
                // The failed-statement list is not checked here; the first test asserts that it is
                // empty.
                ApplyScripts(db.ConnectionString);
                using (var cmd = Procedure(db.ConnectionString, "INSERT_GROUPS"))
                {
                    cmd.Parameters["V_GROUP_NAME"].Value = "Testers";
                    // The id parameter goes in as 0, and after ExecuteNonQuery Npgsql writes the
                    // procedure's output back into the same parameter object, which the next
                    // assertion reads.
                    cmd.Parameters["V_GROUP_ID"].Value = 0;
                    cmd.ExecuteNonQuery();
                    Assert.True(Convert.ToInt32(cmd.Parameters["V_GROUP_ID"].Value) > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_ALL_GROUPS"))
                {
                    var rows = Fill(cmd);
                    // Only Testers is inserted here, so the scripts themselves must seed a group
                    // named Administrator. Sorting the names makes the check independent of the
                    // order in which the procedure returns rows.
                    Assert.Equal(new object[] { "Administrator", "Testers" }, rows.Rows.Cast<DataRow>().Select(r => r["GROUP_NAME"]).OrderBy(n => n));
                }
                // A test suite as DBManager saves it (dates as DateTime, the id made by the call)
                // and lists it (the suite's name and description under TS_NAME, TS_DESCRIPTION).
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTSUITE"))
                {
                    // Set takes alternating name and value pairs; every parameter of this
                    // procedure is named, so no Unset call is needed first.
                    Set(cmd, "V_TS_ID", 0, "V_NAME", "Suite", "V_BI_CONN_ID", 1, "V_DESCRIPTION", "Nightly", "V_CREATED_DATE", DateTime.Now,
                        "V_UPDATED_DATE", DateTime.Now, "V_CREATED_BY", "admin", "V_UPDATED_BY", "admin");
                    cmd.ExecuteNonQuery();
                    Assert.True(Convert.ToInt32(cmd.Parameters["V_TS_ID"].Value) > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_ALL_TESTSUITES"))
                {
                    // Single also asserts that the fresh database holds exactly one suite, the one
                    // just inserted.
                    var suite = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal("Suite", suite["TS_NAME"]);
                    Assert.Equal("Nightly", suite["TS_DESCRIPTION"]);
                }
                // A test plan as DBManager.CreateTestPlan saves it, then duplicated as the plan menu does.
                int planId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN"))
                {
                    // The byte arrays go to binary parameters; new byte[0] is an empty value and
                    // differs from DBNull.
                    Set(cmd, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_CONN_NAME", "bi", "V_BI_USER_NAME", "bi", "V_TP_TYPE_ID", 2, "V_REPOSITORY_NAME", "repo",
                        "V_SETTINGS", "<s/>", "V_TP_ID", 0, "V_OWNER_ID", "1", "V_BI_CONN_TWO_ID", 0, "V_BI_CONN_TWO_NAME", "", "V_SELECTED_FOLDERS", new byte[] { 1 },
                        "V_ALM_CONN_ID", 0, "V_ALM_TESTPLAN_PATH", "", "V_ALM_RUN_INFO", new byte[0], "V_DB_CONN_ID", 0, "V_COMPARE_TYPE", 0,
                        "V_ADV_SETTINGS", new byte[0], "V_BI_SITE", "", "V_BI_SITE_TWO", "");
                    cmd.ExecuteNonQuery();
                    // The generated plan id is kept so the duplicate call below can name the plan
                    // it copies.
                    planId = Convert.ToInt32(cmd.Parameters["V_TP_ID"].Value);
                }
                using (var cmd = Procedure(db.ConnectionString, "PROC_DUPLICATE_TEST_PLAN"))
                {
                    Set(cmd, "V_TP_ID", planId, "V_TP_TYPE_ID", 2, "V_USER_ID", 1);
                    cmd.ExecuteNonQuery();
                    // The procedure reports success as the text "T" in its output parameter, and
                    // the copy must get an id other than the original's.
                    Assert.Equal("T", cmd.Parameters["V_RESULT"].Value);
                    Assert.NotEqual(planId, Convert.ToInt32(cmd.Parameters["V_NEW_TP_ID"].Value));
                }
                // A plan run as the run screens start it, then the plan's run history with its time.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN_RUN"))
                {
                    // Plan 7 is never created in this test; the run row only carries the id, and
                    // GET_T_TESTPLAN_RUN below reads the run back by that same 7.
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 0,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 0, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", 'N', "V_TP_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                    Assert.True(Convert.ToInt32(cmd.Parameters["V_TP_RUN_ID"].Value) > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var run = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal("Plan", run["TP_NAME"]);
                    // The run time must come back as a value Npgsql maps to DateTime, so the
                    // column has to be a date-and-time type rather than text.
                    Assert.IsType<DateTime>(run["TP_RUNTIME"]);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_LOGIN_USER"))
                {
                    // No user named nobody exists, so the cursor is empty; the column check below
                    // still works because a FETCH of zero rows carries the column metadata.
                    cmd.Parameters["V_USER_NAME"].Value = "nobody";
                    var rows = Fill(cmd);
                    Assert.Empty(rows.Rows);
                    Assert.True(rows.Columns.Contains("V_USER_ID"));
                }
            }
        }

        [PostgresFact]
        public void RunHistoryProcedures_AnswerTheReadersCalls()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // A stress case run as the stress plans save it, read back under the names the
                // stress run history reads (AVG_TIME_RUN1 ... WEBRESPONSE_CODE_5).
                using (var cmd = Procedure(db.ConnectionString, "INSERT_STRESS_TC_RUN"))
                {
                    // Unset first so every parameter not named in Set is sent as SQL NULL instead
                    // of being left without a value.
                    Unset(cmd);
                    Set(cmd, "V_TP_ID", 7, "V_TC_ID", 3, "V_TP_RUN_ID", 9, "V_BI_CONN_ID", 1, "V_PAGE_PATH", "Sales", "V_PAGE", "Page", "V_MODEL_TYPE", 2,
                        "V_PARAMETERS", new byte[] { 1 }, "V_NOOFRUNS", 1, "V_AVG_TIME_RUN1", "1.5", "V_BYTE_SEC1", 2.5, "V_WEBRESPONSECODES1", "200");
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_STRESS_TC_RUN"))
                {
                    Set(cmd, "V_TP_RUN_ID", 9, "V_TP_ID", 7);
                    var row = Fill(cmd).Rows.Cast<DataRow>().Single();
                    // Five runs times nine prefixes gives 45 names. The last two prefixes carry
                    // their own underscore, so the checked names are AVG_TIME_RUN1 but BYTE_SEC_1
                    // and WEBRESPONSE_CODE_1.
                    for (int run = 1; run <= 5; run++)
                        foreach (var column in new[] { "AVG_TIME_RUN", "TOTAL_TIMEOUT", "MIN_TIME_RUN", "MAX_TIME_RUN", "TOTAL_RUN", "MESSAGE", "LOGIN_FAILURES_RUN", "BYTE_SEC_", "WEBRESPONSE_CODE_" })
                            Assert.True(row.Table.Columns.Contains(column + run), column + run);
                    Assert.Equal("200", row["WEBRESPONSE_CODE_1"]);
                    // Compared through ToString, so the check holds whichever numeric type the
                    // column comes back as, as long as 2.5 prints as "2.5".
                    Assert.Equal("2.5", row["BYTE_SEC_1"].ToString());
                    // The value saved as V_MODEL_TYPE comes back under the name PAGE_MODEL_TYPE,
                    // and the V_PARAMETERS bytes under PARAMETER.
                    Assert.Equal("2", row["PAGE_MODEL_TYPE"].ToString());
                    Assert.IsType<byte[]>(row["PARAMETER"]);
                    Assert.Equal("Sales", row["PAGE_PATH"]);
                }
                // A Power BI report case run's result and benchmark bytes as the run saves them,
                // read back through GET_BYTEA_DATA as the run histories ask for them: by the case
                // run's id as text (the menu's history) and as a number (the plan's).
                int powerBIRunId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_POWERBI_TC_RUN"))
                {
                    Unset(cmd);
                    Set(cmd, "V_TP_ID", 7, "V_TC_ID", 5, "V_TP_RUN_ID", 9, "V_RESULT_DATA", new byte[] { 0, 1, 2 }, "V_BENCHMARK_DATA", new byte[] { 3 },
                        "V_ONLY_IN_SRC_QUERY", System.Text.Encoding.UTF8.GetBytes("select 1"));
                    cmd.ExecuteNonQuery();
                    // V_TC_RUN_ID was sent as NULL by Unset and returns the generated case-run id,
                    // which the reads below look up.
                    powerBIRunId = Convert.ToInt32(cmd.Parameters["V_TC_RUN_ID"].Value);
                }
                foreach (var caseId in new object[] { powerBIRunId.ToString(), powerBIRunId })
                    using (var cmd = Procedure(db.ConnectionString, "GET_BYTEA_DATA"))
                    {
                        // The plan type and history type go in as the lowercase strings the run
                        // histories pass; only V_TC_ID changes between the two loop passes.
                        Set(cmd, "V_TESTPLAN_TYPE", "powerbireporttp", "V_TYPE", "runhistory", "V_TP_ID", 7, "V_TC_ID", caseId, "V_TP_RUN_ID", 9);
                        var row = Fill(cmd).Rows.Cast<DataRow>().Single();
                        Assert.Equal(new byte[] { 0, 1, 2 }, (byte[])row["RESULT_DATA"]);
                        Assert.Equal(new byte[] { 3 }, (byte[])row["BENCHMARK_DATA"]);
                        Assert.Equal("select 1", System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]));
                    }
                // A report case run's result bytes (UTF-16 text, so with zero bytes) as the report
                // run saves them, read back as bytes by the report run history.
                int reportRunId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_REPORT_TC_RUN"))
                {
                    Unset(cmd);
                    // Encoding.Unicode is UTF-16 little-endian, so "a,b" becomes the six bytes 61
                    // 00 2C 00 62 00, and the stored value must keep the three zero bytes for the
                    // text to decode back unchanged.
                    Set(cmd, "V_TP_ID", 7, "V_TC_ID", 3, "V_TP_RUN_ID", 9, "V_RESULT_DATA", System.Text.Encoding.Unicode.GetBytes("a,b"));
                    cmd.ExecuteNonQuery();
                    reportRunId = Convert.ToInt32(cmd.Parameters["V_TC_RUN_ID"].Value);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_REPORT_RUN_TESTCASE"))
                {
                    Set(cmd, "V_TC_RUN_ID", reportRunId, "V_TP_ID", 7);
                    Assert.Equal("a,b", System.Text.Encoding.Unicode.GetString((byte[])Fill(cmd).Rows.Cast<DataRow>().Single()["RESULT_DATA"]));
                }
                // A catalog view's results as the catalog run saves them, with the query texts the
                // catalog run history reads back.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_T_CATALOG_VIEW_REPORT_RESULTS"))
                {
                    Unset(cmd);
                    Set(cmd, "V_TESTCASE_ID", 3, "V_TESTCASE_RUN_ID", 4, "V_TP_RUN_ID", 9, "V_VIEW_ID", 2, "V_ONLY_IN_SRC_QUERY", System.Text.Encoding.UTF8.GetBytes("select 1"));
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_CATALOG_VIEW_REPORT_RESULTS"))
                {
                    Set(cmd, "V_TP_RUN_ID", 9, "V_TESTCASE_ID", 3, "V_TESTCASE_RUN_ID", 4);
                    var row = Fill(cmd).Rows.Cast<DataRow>().Single();
                    // DataRow lookup finds view_id even if the column name differs in case.
                    // Field<int> unboxes without converting, so the column must come back as a
                    // 32-bit integer; a bigint would throw InvalidCastException.
                    Assert.Equal(2, row.Field<int>("view_id"));
                    // The bytes saved as V_ONLY_IN_SRC_QUERY are read back under ONLY_SRC_QUERY.
                    Assert.Equal("select 1", System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_SRC_QUERY"]));
                    foreach (var column in new[] { "BENCHMARK_QUERY", "RESULT_QUERY", "ONLY_TGT_QUERY", "DIFF_QUERY", "ONLY_SRC_DATA", "ONLY_TGT_DATA", "DIFF_DATA", "BENCHMARK_DATA", "RESULT_DATA", "ONLY_IN_SRC_CNT", "ONLY_IN_TGT_CNT", "DATA_DIFF_CNT", "BENCHMARK_COUNT", "RESULT_COUNT" })
                        Assert.True(row.Table.Columns.Contains(column), column);
                }
                // A functional task's jobs as the run saves them (task and job ids are GUID text),
                // read back by the functional run history.
                string taskId = Guid.NewGuid().ToString(), jobId = Guid.NewGuid().ToString();
                using (var cmd = Procedure(db.ConnectionString, "INSERT_FT_TASK_RUN_DETAILS"))
                {
                    Unset(cmd);
                    // The task run id goes in as 0; the job below gives task run 6 directly, and
                    // the read filters on that same 6.
                    Set(cmd, "V_TASK_ID", taskId, "V_TC_RUN_ID", 4, "V_TP_RUN_ID", 9, "V_TASK_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "INSERT_FT_JOB_RUN_DETAILS"))
                {
                    Unset(cmd);
                    Set(cmd, "V_JOB_ID", jobId, "V_TASK_ID", taskId, "V_TASK_RUN_ID", 6, "V_TC_RUN_ID", 4, "V_TP_RUN_ID", 9, "V_JOB_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_FT_TC_RUN_JOBDATA"))
                {
                    Set(cmd, "V_TASK_ID", taskId, "V_TASK_RUN_ID", 6, "V_TC_RUN_ID", 4, "V_TP_RUN_ID", 9);
                    // The job id comes back as the same GUID text that was saved, not as a
                    // converted uuid value.
                    Assert.Equal(jobId, Fill(cmd).Rows.Cast<DataRow>().Single()["JOB_ID"]);
                }
            }
        }

        [PostgresFact]
        public void ReportPlanProcedures_AnswerTheDataHelpersCalls()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // A report as the report plan saves it (the id made by the call), changed as its
                // update writes it, and read back under the names its load reads.
                int reportId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTCASES"))
                {
                    // Unset sends NULL for the parameters that are not set below, such as the
                    // page's content ids.
                    Unset(cmd);
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_CONN_ID", 1, "V_USER_NAME", "bi", "V_PAGE_PATH", "/shared/Sales", "V_PAGE_NAME", "Sales",
                        "V_ACCESS", 1, "V_START_TIME", DateTime.Now, "V_END_TIME", DateTime.Now, "V_MODEL_TYPE", 2, "V_FORMAT", "PDF", "V_FINAL_STATUS", 3, "V_TC_ID", 0);
                    cmd.ExecuteNonQuery();
                    // The generated id is kept so that the update targets this row and the read
                    // can confirm it.
                    reportId = Convert.ToInt32(cmd.Parameters["V_TC_ID"].Value);
                    Assert.True(reportId > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_TESTCASES"))
                {
                    Unset(cmd);
                    // The update names no user or access values, so Unset sends them as NULL; the
                    // read below checks only the changed name, format and status plus the
                    // unchanged path and connection.
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_CONN_ID", 1, "V_PAGE_PATH", "/shared/Sales", "V_PAGE_NAME", "Sales 2", "V_FORMAT", "DATA", "V_FINAL_STATUS", 4, "V_TC_ID", reportId);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_TESTCASES"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var row = Fill(cmd).Rows.Cast<DataRow>().Single();
                    // Convert is used so the checks hold whatever integer width the columns
                    // return.
                    Assert.Equal(reportId, Convert.ToInt32(row["TC_ID"]));
                    Assert.Equal("Sales 2", row["PAGE_NAME"]);
                    Assert.Equal("/shared/Sales", row["PAGE_PATH"]);
                    Assert.Equal("DATA", row["FORMAT"]);
                    Assert.Equal(4, Convert.ToInt32(row["FINAL_STATUS"]));
                    Assert.Equal(1, Convert.ToInt32(row["BI_CONN_ID"]));
                    // These columns were never given values; the loop checks only that the load's
                    // column names exist, not their values.
                    foreach (var column in new[] { "TESTPLAN_MESSAGE", "SAP_REPORT_CUID", "TAB_USER_ID", "SITE_ID", "PROJECT_ID", "WORKBOOK_ID", "VIEW_ID", "TAB_CONTENT_URL", "PAGE_ACCESS", "PAGE_MODEL_TYPE", "START_TIME", "END_TIME", "BI_USER_NAME" })
                        Assert.True(row.Table.Columns.Contains(column), column);
                }
                // A plan run as the report run records it, its end written over it, its chart data
                // read, then the run deleted as the run history removes it.
                int runId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 0,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 0, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", 'N', "V_TP_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                    // This generated run id is what the update, the chart read and the delete
                    // below work on.
                    runId = Convert.ToInt32(cmd.Parameters["V_TP_RUN_ID"].Value);
                }
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_TESTPLAN_RUN"))
                {
                    // Here the server-run flag and ALM run id go in as strings ("N", "0"), while
                    // the insert gave the flag as a char.
                    Set(cmd, "V_RUNID", runId, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 1,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 1, "V_TIMEOUT_TC", 0, "V_STATUS", 5, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", "N",
                        "V_ALM_STATUS", "", "V_ALM_MESSAGE", "", "V_ALM_RUN_ID", "0");
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var run = Fill(cmd).Rows.Cast<DataRow>().Single();
                    // The counts and status written by the update replace those of the insert:
                    // ERROR_TC goes from 0 to 1 and STATUS from 0 to 5.
                    Assert.Equal(1, Convert.ToInt32(run["ERROR_TC"]));
                    Assert.Equal(5, Convert.ToInt32(run["STATUS"]));
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_REPORTS_CHARTS_DATA"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var chart = Fill(cmd);
                    // Only the column names are checked; no row has to exist for the chart cursor
                    // to carry them.
                    foreach (var column in new[] { "TP_RUN_ID", "RUN_STATUS", "REPORTXML_RUNSTATUS", "LOGQUERY_RUNSTATUS", "TP_RUNTIME", "STATUS_COUNT", "FORMAT" })
                        Assert.True(chart.Columns.Contains(column), column);
                }
                using (var cmd = Procedure(db.ConnectionString, "DELETE_REPORT_TESTPLAN_RUNS"))
                {
                    // The condition string "Selected" is passed as the run history passes it when
                    // removing the run named by V_ID.
                    Set(cmd, "V_ID", runId, "V_CONDITIONSTRING", "Selected");
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    // The plan had one run, so after the delete its history is empty.
                    Assert.Empty(Fill(cmd).Rows);
                }
            }
        }

        [PostgresFact]
        public void SubjectAreaPlanProcedures_StoreSelectionsAndRunsAsItsDataLayerCalls()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // Two subject areas stored for plan 7 as DBHelper.SaveTestCase does, one updated,
                // read back; the one the selection no longer holds deleted as DataServices does.
                var stored = new List<int>();
                // Each pass opens a new command, so each insert generates its own id, collected in
                // stored.
                foreach (var area in new[] { "Sales", "HR" })
                    using (var cmd = Procedure(db.ConnectionString, "INSERT_SUBJECTAREA_TESTCASES"))
                    {
                        // No Unset here, so the optional description is given DBNull explicitly;
                        // every other parameter is named.
                        Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_CONN_USER", "bi", "V_SUBJECT_AREA", area, "V_START_TIME", DateTime.Now,
                            "V_END_TIME", DateTime.Now, "V_SELECTED_SA_ITEMS", System.Text.Encoding.UTF8.GetBytes("<a/>"), "V_TC_ID", 0, "V_DESCRIPTION", DBNull.Value);
                        cmd.ExecuteNonQuery();
                        stored.Add(Convert.ToInt32(cmd.Parameters["V_TC_ID"].Value));
                    }
                // Both ids must be generated and distinct, or the update and delete below would
                // hit the same row.
                Assert.True(stored.All(id => id > 0) && stored[0] != stored[1]);
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_SUBJECTAREA_TESTCASES"))
                {
                    // The first area, Sales, gets new selection bytes <b/> in place of <a/>.
                    Set(cmd, "V_TC_ID", stored[0], "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_CONN_USER", "bi", "V_SUBJECT_AREA", "Sales", "V_START_TIME", DateTime.Now,
                        "V_END_TIME", DateTime.Now, "V_SELECTED_SA_ITEMS", System.Text.Encoding.UTF8.GetBytes("<b/>"), "V_DESCRIPTION", DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "DELETE_SUBJECTAREA_TESTCASE"))
                {
                    // The second area, HR, is the one the selection no longer holds.
                    Set(cmd, "V_TC_ID", stored[1]);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_SUBJECTAREA_TESTCASES"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    // Single confirms that HR is gone and that the update changed Sales in place
                    // rather than adding a row.
                    var row = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal("Sales", row["SUBJECT_AREA"]);
                    Assert.Equal("<b/>", System.Text.Encoding.UTF8.GetString((byte[])row["SELECTED_SA_ITEMS"]));
                }
                // A run as the run of the logical queries records it: the run, an item that failed
                // as an unreachable server does, the run's counts, status and log rows.
                int runId, tcRunId;
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 1,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 0, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", 'N', "V_TP_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                    runId = Convert.ToInt32(cmd.Parameters["V_TP_RUN_ID"].Value);
                }
                using (var cmd = Procedure(db.ConnectionString, "INSERT_SUBJECTAREA_TC_RUN"))
                {
                    Unset(cmd);
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_TP_RUN_ID", runId, "V_SUBJECT_AREA", "Sales", "V_BI_CONN_ID", 1, "V_BI_CONN_USER", "bi",
                        "V_START_TIME", DateTime.Now, "V_END_TIME", DateTime.Now, "V_SA_TEST_TYPE", "Duplicates", "V_LOGICAL_QUERY", new byte[] { 1 },
                        "V_PHYSICAL_QUERY_STATUS", 2, "V_RESULT_DATA_STATUS", 2, "V_MESSAGE", System.Text.Encoding.UTF8.GetBytes("Unable to connect to the remote server"), "V_TC_RUN_ID", 0);
                    cmd.ExecuteNonQuery();
                    // This case-run id is the one the later update must change rather than insert
                    // again.
                    tcRunId = Convert.ToInt32(cmd.Parameters["V_TC_RUN_ID"].Value);
                    Assert.True(tcRunId > 0);
                }
                // Saved again, as a later save of the run's items updates the stored one.
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_SUBJECTAREA_TC_RUN"))
                {
                    Unset(cmd);
                    // The fields the update does not name, such as the queries and message, are
                    // sent as NULL by Unset.
                    Set(cmd, "V_TC_RUN_ID", tcRunId, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_TP_RUN_ID", runId, "V_SUBJECT_AREA", "Sales", "V_BI_CONN_ID", 1,
                        "V_BI_CONN_USER", "bi", "V_SA_TEST_TYPE", "Duplicates", "V_PHYSICAL_QUERY_STATUS", 2, "V_RESULT_DATA_STATUS", 2);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_TESTPLAN_RUN"))
                {
                    // The final counts record the one failed item: FAILED_TC 1 and STATUS 2.
                    Set(cmd, "V_RUNID", runId, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 1,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 1, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 2, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", 'N',
                        "V_ALM_STATUS", "", "V_ALM_MESSAGE", "", "V_ALM_RUN_ID", "");
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_TESTPLAN_RUN_STATUS"))
                {
                    // The status text is checked below by reading t_testplan_run directly, through
                    // its tp_status_code column.
                    Set(cmd, "V_RUNID", runId, "V_STATUS_CODE", "Completed", "V_STATUS_COUNT", 1);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN_RUN_LOG"))
                {
                    Set(cmd, "V_RUN_ID", runId, "V_STEP_ID", 3, "V_STEP_RUN", 1, "V_LOG_MESSAGE", "Run", "V_LOG_LEVEL", "Info", "V_LOG_TIME", DateTime.Now,
                        "V_CREATED_BY", "bi", "V_CREATED_TIME", DateTime.Now);
                    cmd.ExecuteNonQuery();
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var run = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal(1, Convert.ToInt32(run["FAILED_TC"]));
                }
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT tp_status_code FROM t_testplan_run WHERE tp_run_id = " + runId, conn))
                {
                    conn.Open();
                    // ExecuteScalar returns the single column of the run's row as text.
                    Assert.Equal("Completed", cmd.ExecuteScalar());
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_SUBJECTAREA_TC_RUNS"))
                {
                    Set(cmd, "V_TP_RUN_ID", runId, "V_TP_ID", 7);
                    var item = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal("Sales", item["SUBJECT_AREA"]);
                    Assert.Equal(2, Convert.ToInt32(item["RESULT_DATA_STATUS"]));
                }
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT count(*) FROM t_testplan_run_log WHERE run_id = " + runId, conn))
                {
                    conn.Open();
                    // count(*) is a PostgreSQL bigint, which Npgsql returns as long, so the
                    // expected value must be 1L for Assert.Equal to match the boxed value.
                    Assert.Equal(1L, cmd.ExecuteScalar());
                }
                // A connection's predefined release and environment; none for another.
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("INSERT INTO t_bimodel_predefined_tags VALUES (1, '12.2', 'QA')", conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                // Connection 1 must return exactly ["QA"] and connection 2 an empty array, so rows
                // are filtered by V_BI_CONN_ID.
                foreach (var connection in new[] { 1, 2 })
                    using (var cmd = Procedure(db.ConnectionString, "GET_BIMODEL_PREDEFINED_TAGS"))
                    {
                        Set(cmd, "V_BI_CONN_ID", connection);
                        var rows = Fill(cmd).Rows.Cast<DataRow>().ToList();
                        Assert.Equal(connection == 1 ? new[] { "QA" } : new string[0], rows.Select(r => r["ENVIRONMENT_NAME"].ToString()).ToArray());
                    }
                // The user's save of the plan, audited.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_AUDIT"))
                {
                    // Nothing is read back; the test only requires the call to succeed with these
                    // four parameters.
                    Set(cmd, "V_EVENT_TYPE", "CMD_SAVE", "V_USER_ID", 1, "V_TP_ID", 7, "V_RUN_STATUS", "Started");
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [PostgresFact]
        public void DataCompareRun_IsRecordedUnderItsRunIdAndShowsInTheHistory()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // A test case of the plan as the steps save it, read back as the Run step loads it.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_DC_TESTCASES"))
                {
                    Unset(cmd);
                    // V_TC_ID goes in as 0 and must come back as a generated positive id.
                    Set(cmd, "V_TC_ID", 0, "V_TESTPLAN_ID", 7, "V_SOURCE_NAME", "Sales", "V_TC_TYPE", "DataCompare");
                    cmd.ExecuteNonQuery();
                    Assert.True(Convert.ToInt32(cmd.Parameters["V_TC_ID"].Value) > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_DC_TESTCASES"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    Assert.Equal("Sales", Fill(cmd).Rows.Cast<DataRow>().Single()["SOURCE_NAME"]);
                }
                // A server run keeps the run id it is given; its summary is written before its test
                // cases run.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_TESTPLAN_RUN"))
                {
                    // A server run passes its own id, 500, with the flag 'Y', and the assertion
                    // below requires the procedure to keep 500 rather than generate one as the 'N'
                    // runs in the other tests do.
                    Set(cmd, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 0,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 1, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", 'Y', "V_TP_RUN_ID", 500);
                    cmd.ExecuteNonQuery();
                    Assert.Equal(500, Convert.ToInt32(cmd.Parameters["V_TP_RUN_ID"].Value));
                }
                using (var cmd = Procedure(db.ConnectionString, "UPDATE_TESTPLAN_RUN"))
                {
                    // The update finds the run by that same 500 and sets TOTAL_TC to 1, which the
                    // history read below checks.
                    Set(cmd, "V_RUNID", 500, "V_TP_ID", 7, "V_TP_NAME", "Plan", "V_BI_CONN_ID", 1, "V_BI_USER", "bi", "V_TP_TYPE", 2, "V_SETTINGS", "<s/>", "V_TOTAL_TC", 1,
                        "V_SUCCESS_TC", 0, "V_FAILED_TC", 0, "V_ERROR_TC", 0, "V_TIMEOUT_TC", 0, "V_STATUS", 3, "V_RUN_USER", "admin", "V_IS_SERVER_RUN", "Y",
                        "V_ALM_STATUS", "", "V_ALM_MESSAGE", "", "V_ALM_RUN_ID", "0");
                    cmd.ExecuteNonQuery();
                }
                // The test case's result under that run, read back as the run history shows it.
                using (var cmd = Procedure(db.ConnectionString, "INSERT_DC_TC_RUN"))
                {
                    Unset(cmd);
                    // Unset leaves every count except ONLY_IN_SRC_CNT as NULL; the run is filed
                    // under 500 as given.
                    Set(cmd, "V_TP_ID", 7, "V_TC_ID", 1, "V_TP_NAME", "Plan", "V_TP_RUN_ID", 500, "V_RUN_STATUS", 5, "V_ONLY_IN_SRC_CNT", 2);
                    cmd.ExecuteNonQuery();
                    Assert.True(Convert.ToInt32(cmd.Parameters["V_TC_RUN_ID"].Value) > 0);
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_TESTPLAN_RUN"))
                {
                    Set(cmd, "V_TP_ID", 7);
                    var run = Fill(cmd).Rows.Cast<DataRow>().Single();
                    Assert.Equal(500, Convert.ToInt32(run["TP_RUN_ID"]));
                    Assert.Equal(1, Convert.ToInt32(run["TOTAL_TC"]));
                }
                using (var cmd = Procedure(db.ConnectionString, "GET_T_DC_RUN"))
                {
                    Set(cmd, "V_TP_RUN_ID", 500, "V_TP_ID", 7);
                    // The count saved as 2 comes back through the data-compare run history for run
                    // 500 of plan 7.
                    Assert.Equal(2, Convert.ToInt32(Fill(cmd).Rows.Cast<DataRow>().Single()["ONLY_IN_SRC_CNT"]));
                }
            }
        }

        [PostgresFact]
        public void DBManager_SavesAGroupAndFindsItByName()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // Runs before DBManager is used, so the settings are in place for the calls below.
                SettingsFileTests.LoadSettings();
                // The builder splits the scratch connection string back into host, port, database,
                // user and password for the Repository model.
                var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
                // The builder's Password is null when the setting names no password, so an empty
                // string is passed in that case.
                var repository = new Selvivik.Entities.Repository { Name = "repository", DBType = Selvivik.Entities.SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
                var group = new Selvivik.Entities.AccessGroupsModel { GroupName = "Testers" };
                Selvivik.Data.DBManager.SaveGroups(repository, group);
                // SaveGroups writes the generated id back into the model it was given.
                Assert.True(group.GroupId > 0);
                Assert.True(Selvivik.Data.DBManager.GroupExists(repository, "Testers"));
                // A name that was never saved must not be found, so the lookup matches on the name
                // and does not just report any row.
                Assert.False(Selvivik.Data.DBManager.GroupExists(repository, "Auditors"));
            }
        }

        [PostgresFact]
        public void PowerBIRunQueries_UpdateOnlyTheItemsOwnRowOfTheRun()
        {
            using (var db = new ScratchDatabase())
            {
                ApplyScripts(db.ConnectionString);
                // Two visuals of one case run, each with its own compare queries.
                foreach (var item in new[] { new { Id = "v1", OnlyA = "select 1 union all select 2" }, new { Id = "v2", OnlyA = "select 1" } })
                    using (var cmd = Procedure(db.ConnectionString, "UPDATE_POWERBI_DATA_RUN"))
                    {
                        // This query returns no rows, so every compare query except ONLY_A counts
                        // zero.
                        byte[] none = System.Text.Encoding.UTF8.GetBytes("select 1 where false");
                        // The v1 ONLY_A query returns two rows (1 and 2) and the v2 one returns a
                        // single row; both rows share case 3 and case run 9.
                        Set(cmd, "V_TC_ID", 3, "V_TC_RUN_ID", 9, "V_ID", item.Id, "V_RUN_ID", item.Id + "_run", "V_ONLY_A_QUERY", System.Text.Encoding.UTF8.GetBytes(item.OnlyA),
                            "V_ONLY_B_QUERY", none, "V_MATCHED_QUERY", none, "V_DIFF_QUERY", none, "V_DUP_A_QUERY", none, "V_DUP_B_QUERY", none);
                        cmd.ExecuteNonQuery();
                    }
                using (var cmd = Procedure(db.ConnectionString, "PROC_EXECUTE_POWERBI_QUERIES_POWERBI"))
                {
                    // Only v1 is executed, with a row limit of 100 that neither query reaches.
                    Set(cmd, "V_TC_ID", 3, "V_TC_RUN_ID", 9, "V_ID", "v1", "V_RUN_ID", "v1_run", "V_ROWSCOUNT", 100);
                    cmd.ExecuteNonQuery();
                }
                using (var conn = new NpgsqlConnection(db.ConnectionString))
                using (var cmd = new NpgsqlCommand("SELECT id, only_in_src_cnt FROM t_powerbi_run_data_store ORDER BY id", conn))
                {
                    var table = new DataTable();
                    // The data adapter opens the closed connection itself for the fill and closes
                    // it again.
                    new NpgsqlDataAdapter(cmd).Fill(table);
                    // v1's count is 2, the rows its union all query returns, and v2's row keeps
                    // NULL, showing that the call changed only the row with the given V_ID and
                    // V_RUN_ID.
                    Assert.Equal(2, Convert.ToInt32(table.Rows[0]["only_in_src_cnt"]));
                    Assert.Equal(DBNull.Value, table.Rows[1]["only_in_src_cnt"]);
                }
            }
        }

        /// <summary>
        /// Opens a stored-procedure command with its parameters derived from the catalog, as
        /// DB.CreateProcedure does.
        /// </summary>
        private static NpgsqlCommand Procedure(string connectionString, string name)
        {
            // Deriving parameters queries the catalog, so the connection has to be open first; the
            // command keeps it, and Fill disposes it.
            var conn = new NpgsqlConnection(connectionString);
            conn.Open();
            var cmd = new NpgsqlCommand(name, conn) { CommandType = CommandType.StoredProcedure };
            // The derived parameters carry the function's argument names and directions, so the
            // tests and Set can address them by name, as in cmd.Parameters["V_GROUP_ID"].
            NpgsqlCommandBuilder.DeriveParameters(cmd);
            return cmd;
        }

        private static void Unset(NpgsqlCommand cmd)
        {
            // Tests that name only some parameters call this first, so the rest are sent as SQL
            // NULL rather than left without a value.
            foreach (NpgsqlParameter parameter in cmd.Parameters) parameter.Value = DBNull.Value;
        }

        private static void Set(NpgsqlCommand cmd, params object[] namesAndValues)
        {
            // Items are read in pairs: Set(cmd, "V_TP_ID", 7) runs once, with i = 0. An odd count
            // throws at i + 1, and a name that is not a derived parameter throws from the
            // collection's indexer.
            for (int i = 0; i < namesAndValues.Length; i += 2) cmd.Parameters[(string)namesAndValues[i]].Value = namesAndValues[i + 1];
        }

        /// <summary>
        /// Reads a GET procedure as DB.CreateDataSet does: the call returns an unnamed portal,
        /// fetched inside the same transaction.
        /// </summary>
        private static DataTable Fill(NpgsqlCommand cmd)
        {
            // Disposing the connection here closes the one Procedure opened. The transaction is
            // never committed, so disposing it rolls back, and a GET call leaves nothing behind.
            using (cmd.Connection)
            using (cmd.Connection.BeginTransaction())
            {
                var portal = new DataTable();
                new NpgsqlDataAdapter(cmd).Fill(portal);
                // The call's single cell holds the cursor's name, which must begin with "<unnamed
                // portal"; a procedure that returned plain rows instead fails clearly here.
                Assert.StartsWith("<unnamed portal", portal.Rows[0][0].ToString());
                var table = new DataTable();
                // The name is quoted because it contains spaces and angle brackets, which an
                // unquoted identifier cannot hold.
                new NpgsqlDataAdapter(new NpgsqlCommand("FETCH ALL IN \"" + portal.Rows[0][0] + "\"", cmd.Connection)).Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Creates the schema as the program does for a new PostgreSQL repository; returns the
        /// statements that failed.
        /// </summary>
        private static List<string> ApplyScripts(string connectionString)
        {
            // The first test calls the same method with false for its upgrade pass over the
            // created schema.
            return RepositoryUpgrade.PostgreSQL_Repository_Scripts(new PostgresDatabase("repository", connectionString, 60, 600, 1000), true);
        }

        /// <summary>
        /// Every procedure name the program's code calls on the repository, read from the source:
        /// DB.CreateProcedure(db, "NAME") and EnvLoad_SP.NAME. EtlDBManager calls another
        /// product's database and is left out.
        /// </summary>
        private static SortedSet<string> CalledProcedures()
        {
            // The search starts at the test's output directory and climbs until it finds the
            // directory holding Selvivik.sln; if no ancestor holds it, root becomes null and the
            // loop throws.
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Selvivik.sln"))) root = root.Parent;
            var names = new SortedSet<string>();
            // Only top-level folders whose names start with three digits and an underscore are
            // scanned; a folder named 100_Data matches, and one named tests does not.
            foreach (var dir in root.GetDirectories().Where(d => Regex.IsMatch(d.Name, @"^\d{3}_")))
                foreach (var file in dir.GetFiles("*.cs", SearchOption.AllDirectories).Where(f => f.Name != "EtlDBManager.cs"))
                {
                    var code = File.ReadAllText(file.FullName);
                    // The pattern takes the last quoted word before the closing parenthesis,
                    // without crossing a semicolon: CreateProcedure(db, "GET_ALL_GROUPS") yields
                    // GET_ALL_GROUPS. A name held in a variable is not found.
                    foreach (Match m in Regex.Matches(code, @"CreateProcedure\([^;]*?""(\w+)""\s*\)")) names.Add(m.Groups[1].Value.ToUpperInvariant());
                    // Any member access on EnvLoad_SP counts as a call of a procedure with that
                    // member's name.
                    foreach (Match m in Regex.Matches(code, @"EnvLoad_SP\.(\w+)")) names.Add(m.Groups[1].Value.ToUpperInvariant());
                }
            // The floor of 200 keeps a scan that found almost nothing, for example under the wrong
            // root, from letting the missing-procedure check pass with nothing to check.
            Assert.True(names.Count > 200, "Found only " + names.Count + " procedure calls in the source.");
            return names;
        }

        /// <summary>
        /// Every parameter the code sets by name, as PROCEDURE.V_NAME: the SetParameter("V_…") calls
        /// that follow DB.CreateProcedure(…, "PROCEDURE") in the same file, up to the next one.
        /// </summary>
        private static SortedSet<string> CalledParameters()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Selvivik.sln"))) root = root.Parent;
            var names = new SortedSet<string>();
            foreach (var dir in root.GetDirectories().Where(d => Regex.IsMatch(d.Name, @"^\d{3}_")))
                foreach (var file in dir.GetFiles("*.cs", SearchOption.AllDirectories).Where(f => f.Name != "EtlDBManager.cs"))
                {
                    // Reset for each file, so a SetParameter that comes before the file's first
                    // CreateProcedure is ignored.
                    string procedure = null;
                    // Matches come back in source order, so each SetParameter is filed under the
                    // latest CreateProcedure before it. CreateProcedure(db, "INSERT_GROUPS")
                    // followed by SetParameter("V_GROUP_NAME", x) yields
                    // INSERT_GROUPS.V_GROUP_NAME. Only literal names beginning with V_ and
                    // followed by a comma match.
                    foreach (Match m in Regex.Matches(File.ReadAllText(file.FullName), @"CreateProcedure\([^;]*?""(\w+)""\s*\)|SetParameter\(\s*""(V_\w+)""\s*,"))
                        if (m.Groups[1].Success) procedure = m.Groups[1].Value.ToUpperInvariant();
                        else if (procedure != null) names.Add(procedure + "." + m.Groups[2].Value.ToUpperInvariant());
                }
            // As with procedures, the floor of 1000 makes a near-empty scan fail here instead of
            // passing the parameter check.
            Assert.True(names.Count > 1000, "Found only " + names.Count + " parameters set in the source.");
            return names;
        }

        /// <summary>An empty database of its own, dropped at the end.</summary>
        internal sealed class ScratchDatabase : IDisposable
        {
            /// <summary>
            /// The "N" format gives 32 lowercase hex digits; the first 12 make the name unique per
            /// instance, and being lowercase it needs no quoting in CREATE or DROP.
            /// </summary>
            private readonly string name = "selvivik_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            public string ConnectionString { get; }

            public ScratchDatabase()
            {
                Admin("CREATE DATABASE " + name);
                // With pooling off, each closed connection ends its server session instead of
                // staying idle in a pool on the scratch database.
                ConnectionString = new NpgsqlConnectionStringBuilder(ServerSetting) { Database = name, Pooling = false }.ConnectionString;
            }

            /// <summary>
            /// IF EXISTS keeps a repeated Dispose from failing. WITH (FORCE) ends any sessions
            /// still connected, which would otherwise block the drop.
            /// </summary>
            public void Dispose() => Admin("DROP DATABASE IF EXISTS " + name + " WITH (FORCE)");

            private static void Admin(string sql)
            {
                // Connects to the database named in the setting, never the scratch one, because
                // PostgreSQL cannot create or drop a database from a session connected to it.
                using (var conn = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(ServerSetting) { Pooling = false }.ConnectionString))
                using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// A plain Fact, so it runs even when no PostgreSQL server is set.
        /// </summary>
        [Fact]
        public void SchemaCompare_ChangesANumericColumnsTypeWithATypeClause()
        {
            var source = new Selvivik.Data.Utility.TableSchema { TableName = "T" };
            source.ColumnCollection.Add(new Selvivik.Data.Utility.TableColumn { ColumnName = "N", DataType = "BIGINT", ColumnLength = 8 });
            var target = new Selvivik.Data.Utility.TableSchema { TableName = "T" };
            target.ColumnCollection.Add(new Selvivik.Data.Utility.TableColumn { ColumnName = "N", DataType = "INTEGER", ColumnLength = 4 });
            var compare = new Selvivik.Data.Utility.SourceTargetTablesCompare();
            // The differences must be found before GenerateDiffScript is called, which builds its
            // scripts from them.
            compare.CheckTableDifferences(new Selvivik.Data.Utility.TableSchemaCollection { source }, new Selvivik.Data.Utility.TableSchemaCollection { target });
            compare.GenerateDiffScript();

            // The source column N is BIGINT and the target's is INTEGER, so exactly one difference
            // is expected, and its script changes the target column to the source's type; Trim
            // ignores surrounding whitespace and line breaks.
            Assert.Equal("ALTER TABLE T ALTER N TYPE BIGINT;", compare.TableDiffCollection.Single().TableScript.Trim());
        }
    }
}
