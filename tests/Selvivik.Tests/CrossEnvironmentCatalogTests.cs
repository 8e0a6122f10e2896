using System;
using System.Data;
using System.Linq;
using Npgsql;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The cross-environment plan's catalog views, rules and rule runs in the repository. Its models
    /// cannot load on Mono, so the procedures get the parameters its data methods pass.
    /// </summary>
    public class CrossEnvironmentCatalogTests
    {
        private const string Data = "014_SelvivikTestPlans/src/Data/";
        private const int Tp = RepositoryReadBackTests.Tp, Tc = 5;

        /// <summary>
        /// A Tableau workbook (.twb) with a filtered worksheet, a dashboard and an action, as the
        /// capture of a workbook keeps it (realigned).
        /// </summary>
        private static readonly string Workbook = XmlHelper.ReAlignxml("<?xml version='1.0' encoding='utf-8' ?>\n<workbook xmlns:user='http://www.tableausoftware.com/xml/user'>" +
            "<worksheets><worksheet name='Revenue'><table><view><filter class='categorical' column='[Sales].[none:Region:nk]'>" +
            "<groupfilter function='member' member='East' user:ui-domain='database'/></filter></view></table></worksheet></worksheets>" +
            "<dashboards><dashboard name='Overview'><datasource-dependencies datasource='Sales'><column name='[Region]'/></datasource-dependencies>" +
            "<zones><zone id='4'><zone id='3' name='Revenue'/></zone></zones></dashboard></dashboards>" +
            "<actions><action caption='Filter 1' name='[Action1]'><activation type='on-select'/><source dashboard='Overview' worksheet='Revenue'>" +
            "<exclude-sheet name='Units'/></source><command command='tsc:tsl-filter'/></action></actions></workbook>");

        /// <summary>
        /// The run settings and rules list a Tableau plan's views and their columns; a test case's
        /// workbook, stored as its benchmark and as its run (which gets its id from the save and keeps
        /// it when saved again), gives each view its rows under the benchmark and under the run.
        /// </summary>
        [PostgresFact]
        public void TableauViews_HoldTheRowsOfATestCasesBenchmarkAndRun()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new RepositoryReadBackTests.Repo(db.ConnectionString);
                var views = r.Rows("GET_CATALOG_VIEWS", "V_BI_PLATFORM", BISoftware.TABLEAU.ToString()).Rows.Cast<DataRow>().OrderBy(v => v["VIEW_NAME"]).ToList();
                Assert.Equal(new[] { "tblu_action_details", "tblu_dashboard_details", "tblu_worksheet_filters" }, views.Select(v => v["VIEW_NAME"]));
                Assert.Equal(views.Select(v => v["VIEW_NAME"]), views.Select(v => v["RUN_VIEW_NAME"]));
                var columns = r.Rows("GET_CATALOG_VIEW_COLUMNS", "V_VIEW_ID", views[2]["VIEW_ID"]).Rows.Cast<DataRow>().ToList();
                Assert.Equal(new[] { "filter_class", "filter_column", "groupfilters", "worksheet_name" }, columns.Select(c => c["COLUMN_NAME"].ToString()).OrderBy(c => c));
                Assert.Equal("Y", columns.Single(c => c["COLUMN_NAME"].ToString() == "worksheet_name")["IS_JOIN"]);

                r.Write(Data + "DBHelper.DashboardUpdate.cs", "INSERT_UPDATE_TBLU_CATALOG_XML", "V_TC_ID", Tc, "V_TESTCASE_RUN_ID", 0, "V_CATALOG_XML", Workbook);
                r.Write(Data + "DBHelper.DashboardUpdate.cs", "INSERT_UPDATE_TBLU_CATALOG_XML", "V_TC_ID", Tc, "V_TESTCASE_RUN_ID", 0, "V_CATALOG_XML", Workbook);
                int run = r.Run(Data + "DBHelper.cs");
                object[] save = { "V_TC_ID", Tc, "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_FINAL_RUNSTATUS", (int)EStatus.Pass, "V_WORKBOOK_DEFN", Workbook.Replace("East", "West") };
                int tcRun = Convert.ToInt32(r.Write(Data + "DBHelper.RunHistory.cs", "UPDATE_CATALOG_TC_RUN", save.Concat(new object[] { "V_TC_RUN_ID", 0 }).ToArray()).GetParameterValue("V_TC_RUN_ID"));
                Assert.True(tcRun > 0);
                Assert.Equal(tcRun, Convert.ToInt32(r.Write(Data + "DBHelper.RunHistory.cs", "UPDATE_CATALOG_TC_RUN", save.Concat(new object[] { "V_TC_RUN_ID", tcRun }).ToArray()).GetParameterValue("V_TC_RUN_ID")));
                Assert.Equal(tcRun, r.Single("GET_CATALOG_TC_RUNS", "V_RUN_ID", run, "V_TP_ID", Tp)["TC_RUN_ID"]);

                // The run compares a view's columns as trimmed text (other than the XML ones it names).
                DataTable filters = Query(db, "select testcase_run_id, worksheet_name, filter_column, TRIM(groupfilters) as groupfilters from tblu_worksheet_filters where tc_id = " + Tc + " order by testcase_run_id");
                Assert.Equal(new object[] { 0, tcRun }, filters.Rows.Cast<DataRow>().Select(f => f["testcase_run_id"]));
                Assert.Equal(new object[] { "Revenue", "[Sales].[none:Region:nk]" }, new[] { "worksheet_name", "filter_column" }.Select(c => filters.Rows[1][c]));
                Assert.Contains("East", filters.Rows[0]["groupfilters"].ToString());
                Assert.Contains("West", filters.Rows[1]["groupfilters"].ToString());
                DataRow dashboard = Query(db, "select * from tblu_dashboard_details where testcase_run_id = " + tcRun).Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "Overview", "Revenue" }, new[] { "dashboard_name", "worksheet_names" }.Select(c => dashboard[c]));
                Assert.Contains("[Region]", dashboard["column_name"].ToString());
                DataRow action = Query(db, "select * from tblu_action_details where testcase_run_id = 0").Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "[Action1]", "Overview", "Revenue", "tsc:tsl-filter" }, new[] { "action_name", "source_dashboard", "source_worksheet", "command" }.Select(c => action[c]));
                Assert.Contains("Units", action["source_exclude_sheetname"].ToString());
            }
        }

        /// <summary>
        /// A rule written on a view's column is read back with the view's rules, with its column and
        /// its query as the write stored it (quotes doubled, which the rules screen undoes, so an
        /// edit stores it the same again), and the run of the rule is read back with its plan run.
        /// </summary>
        [PostgresFact]
        public void Rule_IsSavedAndReadBack_AndItsRunComesBackWithThePlanRun()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new RepositoryReadBackTests.Repo(db.ConnectionString);
                DataRow view = r.Rows("GET_CATALOG_VIEWS", "V_BI_PLATFORM", "TABLEAU").Rows.Cast<DataRow>().Single(v => v["VIEW_NAME"].ToString() == "tblu_worksheet_filters");
                DataRow column = r.Rows("GET_CATALOG_VIEW_COLUMNS", "V_VIEW_ID", view["VIEW_ID"]).Rows.Cast<DataRow>().Single(c => c["COLUMN_NAME"].ToString() == "groupfilters");
                const string query = "Select * from [VIEWNAME] where tc_id=@testcase_id and testcase_run_id=@testcase_run_id and filter_class = 'categorical'";
                r.Write(Data + "DBHelper.RunTestCasesData.cs", "SAVE_NEW_CATALOG_RULE", "V_RULE_NAME", "Filtered worksheets", "V_RULE_QUERY_TEXT", query, "V_DESCRIPTION", "A worksheet is filtered",
                    "V_TOTAL_QUERY", "Select count(*) from [VIEWNAME]", "V_COLUMN_ID", column["COLUMN_ID"]);
                DataRow rule = r.Single("GET_CATALOG_RULES", "V_VIEW_ID", view["VIEW_ID"]);
                r.Write(Data + "DBHelper.RunTestCasesData.cs", "UPDATE_CATALOG_RULE", "V_RULE_ID", rule["RULE_ID"], "V_RULE_NAME", "Filtered worksheet", "V_RULE_QUERY_TEXT", rule["RULE_QUERY"].ToString().Replace("''", "'"),
                    "V_DESCRIPTION", "A worksheet is filtered", "V_TOTAL_QUERY", "Select count(*) from [VIEWNAME]", "V_COLUMN_ID", rule["COLUMN_ID"]);
                rule = r.Single("GET_CATALOG_RULES", "V_VIEW_ID", view["VIEW_ID"]);
                Assert.Equal(new object[] { "Filtered worksheet", "A worksheet is filtered", query.Replace("'", "''"), column["COLUMN_ID"], "groupfilters", "tblu_worksheet_filters", "True" },
                    new[] { "RULE_NAME", "DESCRIPTION", "RULE_QUERY", "COLUMN_ID", "COLUMN_NAME", "VIEW_RUNNAME", "IS_USER_CREATED" }.Select(c => rule[c]));

                int run = r.Run(Data + "DBHelper.cs");
                int ruleRun = Convert.ToInt32(r.Write(Data + "DBHelper.CatalogLoad.cs", "INSERT_POWERBIVISUAL_RULES_RUN", "V_TP_ID", Tp, "V_TP_RUN_ID", run, "V_VIEW_ID", view["VIEW_ID"], "V_RULE_ID", rule["RULE_ID"],
                    "V_RULE_NAME", "Filtered worksheet", "V_RUN_STATUS", EStatus.Fail.ToString(), "V_QUERY", "select 1", "V_BAD_RECORDS_COUNT", 1, "V_GOOD_RECORDS_COUNT", 2,
                    "V_TOTAL_RECORDS_COUNT", 3, "V_DESCRIPTION", "A worksheet is filtered", "V_RULE_RUN_ID", 0).GetParameterValue("V_RULE_RUN_ID"));
                Assert.True(ruleRun > 0);
                DataRow stored = r.Single("GET_CATALOG_RULE_RUNS", "V_TP_RUN_ID", run);
                Assert.Equal(EStatus.Fail, (EStatus)Enum.Parse(typeof(EStatus), stored["RUN_STATUS"].ToString()));
                Assert.Equal(new object[] { rule["RULE_ID"], view["VIEW_ID"], 1, 2, 3, "groupfilters" }, new[] { "RULE_ID", "VIEW_ID", "BAD_RECORDS_COUNT", "GOOD_RECORDS_COUNT", "TOTAL_RECORDS_COUNT", "COLUMN_NAME" }.Select(c => stored[c]));
            }
        }

        private static DataTable Query(RepositorySchemaTests.ScratchDatabase db, string sql)
        {
            var table = new DataTable();
            using (var adapter = new NpgsqlDataAdapter(sql, db.ConnectionString))
                adapter.Fill(table);
            return table;
        }
    }
}
