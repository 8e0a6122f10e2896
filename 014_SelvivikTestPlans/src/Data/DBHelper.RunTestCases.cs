/*
 * Loads the test case results of one test plan run from the repository database into the run
 * history it is given. A stored procedure returns one row per test case run, sorted by test case
 * id, and each row becomes a run model with a pre and a post catalog model whose BI connection
 * user is looked up in the shared tree model. For Tableau models, each run then fetches its view
 * results and the platform's catalog views, decodes queries and XML data into tables, and derives
 * pass or fail per view. The collected runs are stored on the history before LoadRuleRuns and
 * LoadRunTestCasesData are called, and exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        #region Public Methods

        /// <summary>
        /// Results are returned only through runHistory. An exception before the end of the outer
        /// try is logged and ends the method early, so Collection may be left unassigned and the
        /// two follow-up loads skipped.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, EnvRunHistory runHistory)
        {
            // Runs are collected here and attached to runHistory only after the view results have
            // been added to them.
            EnvRunModelCollection runs = new EnvRunModelCollection();

            try
            {
                // The database is registered from the repository before it is looked up by the
                // repository's display name on the following lines.
                DBManager.AddDatabase(model.Repository);
                ConfigurationHelper.SetCultureSettings();
                var db = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(db, "GET_CATALOG_TC_RUNS"))
                {
                    // The procedure is filtered by both the plan run id and the test plan id of
                    // the history entry.
                    cmd.SetParameter("V_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);

                    DataTable resultsTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (resultsTable != null)
                    {
                        // Sorting through a DataView and ToTable gives a new table in TC_ID order,
                        // so rows with ids 7, 3, 12 become runs 3, 7, 12.
                        DataView view = new DataView(resultsTable);
                        view.Sort = "TC_ID ASC";
                        resultsTable = view.ToTable();

                        foreach (DataRow row in resultsTable.Rows)
                        {
                            EnvRunModel run = new EnvRunModel();
                            run.testplan_RunId = runHistory.Id;
                            // int.Parse throws on a null column, since DBNull.ToString() is empty.
                            // That exception reaches the outer catch, and then no run from this
                            // load is stored.
                            run.testplan_RunId = int.Parse(row["TP_RUN_ID"].ToString());
                            run.Id = int.Parse(row["TC_ID"].ToString());
                            run.tc_run_id = int.Parse(row["TC_RUN_ID"].ToString());
                            run.Path = row["CATALOG_PATH"].ToString();
                            run.RunUser = runHistory.RunUser;
                            // A FINAL_RUNSTATUS that is null or not numeric is ignored, and
                            // final_Run_Status keeps its default value.
                            try
                            {
                                run.final_Run_Status = (EStatus)int.Parse(row["FINAL_RUNSTATUS"].ToString());
                            }
                            catch
                            { }
                            // PRE_STATUS is parsed without a guard, so a null value ends the whole
                            // load through the outer catch.
                            Catalog_RunModel runPre = new Catalog_RunModel
                            {
                                CatalogXML_status = (EStatus)int.Parse(row["PRE_STATUS"].ToString()),
                                Error = row["PRE_ERROR"].ToString()
                            };
                            // Null times are skipped and leave StartTime or EndTime unset. Other
                            // values are converted to DateTime and passed through
                            // ParseRequestDate.
                            var preStTime = row["PRE_START_TIME"];
                            if (preStTime != DBNull.Value)
                            {
                                runPre.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(preStTime));
                            }
                            var preEtTime = row["PRE_END_TIME"];
                            if (preEtTime != DBNull.Value)
                            {
                                runPre.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(preEtTime));
                            }
                            // The permission and audit statuses are optional. A parse failure
                            // leaves each one at its default.
                            try
                            {
                                runPre.Permissions_Status = (EStatus)int.Parse(row["PRE_PERM_STATUS"].ToString());
                            }
                            catch
                            { }
                            try
                            {
                                runPre.AuditData_Status = (EStatus)int.Parse(row["PRE_AUDIT_STATUS"].ToString());
                            }
                            catch
                            { }
                            var preUserOne = row["CONN_ONE_USER"].ToString();
                            // The connection id is parsed outside the lookup try, so a missing id
                            // aborts the load, whereas a failure during the lookup is only logged.
                            var preBIConnectionId = int.Parse(row["CONN_ONE_ID"].ToString());
                            try
                            {
                                // With a known connection, the user must have ActualUserName equal
                                // to the stored user and UserName equal to the connection's
                                // UserName. For stored user u1 and connection user svc, the match
                                // is (u1, svc), else (u1, u1). If neither exists, BIConnection
                                // stays null.
                                var biConnection = TreeModelData.Instance.GetBIConnection(preBIConnectionId);
                                if (biConnection != null)
                                {
                                    var users = TreeModelData.Instance.GetUserCollection(biConnection.Mapping);
                                    runPre.BIConnection = users.Where(u => u.ActualUserName == preUserOne && u.UserName == biConnection.UserName).FirstOrDefault();
                                    if (runPre.BIConnection == null)
                                    {
                                        runPre.BIConnection = users.Where(u => u.ActualUserName == preUserOne && u.UserName == preUserOne).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    // When the id is not found, every BI connection is searched in
                                    // tree order, and the first one whose users contain the stored
                                    // user under that connection's UserName wins. The break stops
                                    // the search at that hit.
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var users = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (users.Where(u => u.ActualUserName == preUserOne && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            runPre.BIConnection = users.Where(u => u.ActualUserName == preUserOne && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A lookup failure is logged, and the row is still processed with
                                // whatever BIConnection was set.
                                Logger4Net.WriteException(ex);
                            }
                            run.PreRunModel = runPre;

                            // The post model is built the same way as the pre model, from the
                            // POST_ columns and the second connection's user and id.
                            Catalog_RunModel runPost = new Catalog_RunModel
                            {
                                CatalogXML_status = (EStatus)int.Parse(row["POST_STATUS"].ToString()),
                                Error = row["POST_ERROR"].ToString()
                            };
                            var postStTime = row["POST_START_TIME"];
                            if (postStTime != DBNull.Value)
                            {
                                runPost.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(postStTime));
                            }
                            var postEtTime = row["POST_END_TIME"];
                            if (postEtTime != DBNull.Value)
                            {
                                runPost.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(postEtTime));
                            }
                            try
                            {
                                runPost.Permissions_Status = (EStatus)int.Parse(row["POST_PERM_STATUS"].ToString());
                            }
                            catch
                            { }
                            try
                            {
                                runPost.AuditData_Status = (EStatus)int.Parse(row["POST_AUDIT_STATUS"].ToString());
                            }
                            catch
                            { }

                            var postUserTwo = row["CONN_TWO_USER"].ToString();
                            // As on the pre side, a null CONN_TWO_ID throws outside the lookup try
                            // and aborts the whole load.
                            var postBiConnectionId = int.Parse(row["CONN_TWO_ID"].ToString());
                            try
                            {
                                var biConnection = TreeModelData.Instance.GetBIConnection(postBiConnectionId);
                                if (biConnection != null)
                                {
                                    var users = TreeModelData.Instance.GetUserCollection(biConnection.Mapping);
                                    runPost.BIConnection = users.Where(u => u.ActualUserName == postUserTwo && u.UserName == biConnection.UserName).FirstOrDefault();
                                    if (runPost.BIConnection == null)
                                    {
                                        runPost.BIConnection = users.Where(u => u.ActualUserName == postUserTwo && u.UserName == postUserTwo).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var users = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (users.Where(u => u.ActualUserName == postUserTwo && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            runPost.BIConnection = users.Where(u => u.ActualUserName == postUserTwo && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            run.PostRunModel = runPost;

                            // Path and BiModel come from the model passed in and are the same for
                            // every run. Only OBJECT_TYPE comes from the row.
                            EnvironmentObject envObject = new EnvironmentObject
                            {
                                Path = model.Paths,
                                BiModel = model,
                                ObjectType = row["OBJECT_TYPE"].ToString()
                            };
                            run.EnvObject = envObject;
                            run.Message = row["MESSAGE"].ToString();
                            runs.Add(run);
                        }
                    }
                    // The command is closed inside the using block, before it is disposed.
                    DB.Close(cmd);
                }

                // The view run collection is reset to a new instance. This method adds nothing to
                // it.
                runHistory.Catalog_Views_Runs = new VisualRule_RunCollection();

                //Fill The Rule Results
                try
                {
                    // Only Tableau models get view results here. Runs for other platforms are
                    // stored with no view entries added by this method.
                    if (model.BI_Type.softwareType == BISoftware.TABLEAU || model.BI_Type.softwareType == BISoftware.TABLEAU)
                    { //Tableau Tests
                        foreach (EnvRunModel run in runs)
                        {
                            // There is one result query per run, keyed by plan run id, test case
                            // id and test case run id.
                            using (var cmdCatalog = DB.CreateProcedure(db, "GET_CATALOG_VIEW_REPORT_RESULTS"))
                            {
                                cmdCatalog.SetParameter("V_TP_RUN_ID", runHistory.Id);
                                cmdCatalog.SetParameter("V_TESTCASE_ID", run.Id);
                                cmdCatalog.SetParameter("V_TESTCASE_RUN_ID", run.tc_run_id);

                                var resultsData = DB.CreateCachedDataSet(cmdCatalog, "Result").Tables[0];

                                var ViewIds = string.Empty;

                                // Oracle returns view_id as decimal and other databases as int.
                                // Field<T> with the wrong type throws InvalidCastException, which
                                // ends view loading for all remaining runs, while the runs
                                // themselves are still stored.
                                if (model.Repository.DBType == SupportedDBType.Oracle)
                                {
                                    ViewIds = string.Join(",", resultsData.AsEnumerable().Select(r => r.Field<decimal>("view_id")).ToArray());
                                }
                                else
                                {
                                    ViewIds = string.Join(",", resultsData.AsEnumerable().Select(r => r.Field<int>("view_id")).ToArray());
                                }

                                if (string.IsNullOrEmpty(ViewIds))
                                    ViewIds = "";



                                // The platform's catalog views are fetched again for every run,
                                // filtered by the platform enum's name.
                                using (var cmdRules = DB.CreateProcedure(db, "GET_CATALOG_VIEWS"))
                                {
                                    cmdRules.SetParameter("V_BI_PLATFORM", model.BI_Type.softwareType.ToString());

                                    var viewDetails = DB.CreateCachedDataSet(cmdRules, "Result").Tables[0];

                                    // Sorting by view_name makes each run's View_List follow view
                                    // name order.
                                    DataView viewerDetailsView = viewDetails.DefaultView;
                                    viewerDetailsView.Sort = "view_name asc";

                                    DataTable viewerRDetailsTable = viewerDetailsView.ToTable();

                                    if (viewerRDetailsTable != null)
                                    {
                                        foreach (DataRow item in viewerRDetailsTable.Rows)
                                        {
                                            Catalog_View catalog_view = new Catalog_View();
                                            catalog_view.ViewId = int.Parse(item["VIEW_ID"].ToString());
                                            catalog_view.ViewName = item["VIEW_NAME"].ToString();
                                            catalog_view.DisplayName = item["DISPLAY_NAME"].ToString();
                                            catalog_view.RunViewName = item["RUN_VIEW_NAME"].ToString();

                                            // The filter expression, e.g. "view_id=5", returns the
                                            // result rows for this view. A view with no rows adds
                                            // nothing. With two rows, the same Catalog_View is
                                            // filled twice and added twice, holding the second
                                            // row's values.
                                            var viewRow = resultsData.Select("view_id=" + catalog_view.ViewId);
                                            foreach (DataRow row in viewRow)
                                            {

                                                // A null column gives an empty string and is
                                                // skipped. Otherwise the column is read as a byte
                                                // array and decoded as UTF-8 text.
                                                if (!string.IsNullOrEmpty(row["BENCHMARK_QUERY"].ToString()))
                                                {
                                                    catalog_view.Benchmark_Query = System.Text.Encoding.UTF8.GetString((byte[])row["BENCHMARK_QUERY"]);
                                                }

                                                if (!string.IsNullOrEmpty(row["RESULT_QUERY"].ToString()))
                                                {
                                                    catalog_view.Result_Query = System.Text.Encoding.UTF8.GetString((byte[])row["RESULT_QUERY"]);
                                                }

                                                if (!string.IsNullOrEmpty(row["ONLY_SRC_QUERY"].ToString()))
                                                {
                                                    catalog_view.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_SRC_QUERY"]);
                                                }

                                                if (!string.IsNullOrEmpty(row["ONLY_TGT_QUERY"].ToString()))
                                                {
                                                    catalog_view.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_TGT_QUERY"]);
                                                }

                                                if (!string.IsNullOrEmpty(row["DIFF_QUERY"].ToString()))
                                                {
                                                    catalog_view.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])row["DIFF_QUERY"]);
                                                }

                                                // This table gathers the difference rows: the
                                                // source-only rows first, then the target-only and
                                                // diff rows merged into them.
                                                DataTable dataTable = new DataTable();

                                                dataTable.TableName = "Differences";

                                                var sourceDataSet = row["ONLY_SRC_DATA"].ToString();

                                                // The column holds XML text that DataSet.ReadXml
                                                // parses, and the first table found is kept. A Copy
                                                // is taken so that later merges do not change
                                                // only_In_Src_Data.
                                                if (!string.IsNullOrEmpty(sourceDataSet))
                                                {
                                                    DataSet OnlySrcDataSet = new DataSet();
                                                    StringReader OnlySrcStream = new StringReader(sourceDataSet);
                                                    OnlySrcDataSet.ReadXml(OnlySrcStream);
                                                    catalog_view.only_In_Src_Data = OnlySrcDataSet.Tables.Count > 0 ? OnlySrcDataSet.Tables[0] : new DataTable();
                                                    dataTable = catalog_view.only_In_Src_Data != null ? catalog_view.only_In_Src_Data.Copy() : new DataTable();
                                                }

                                                var targetDataSet = row["ONLY_TGT_DATA"].ToString();

                                                if (!string.IsNullOrEmpty(targetDataSet))
                                                {
                                                    DataSet OnlytgtDataSet = new DataSet();
                                                    StringReader OnlyTgtStream = new StringReader(targetDataSet);
                                                    OnlytgtDataSet.ReadXml(OnlyTgtStream);
                                                    catalog_view.only_In_Tgt_Data = OnlytgtDataSet.Tables.Count > 0 ? OnlytgtDataSet.Tables[0] : new DataTable();
                                                    // With no columns yet, meaning no source data, the
                                                    // target table is copied. Otherwise it is merged
                                                    // with MissingSchemaAction.Ignore, so extra columns
                                                    // are dropped: source A,B plus target A,B,C keeps
                                                    // only A,B.
                                                    if (dataTable.Columns.Count == 0)
                                                    {
                                                        dataTable = catalog_view.only_In_Tgt_Data != null ? catalog_view.only_In_Tgt_Data.Copy() : new DataTable();
                                                    }
                                                    else
                                                    {
                                                        dataTable.Merge(catalog_view.only_In_Tgt_Data, false, MissingSchemaAction.Ignore);
                                                    }
                                                }

                                                var differenceDataSet = row["DIFF_DATA"].ToString();

                                                if (!string.IsNullOrEmpty(differenceDataSet))
                                                {
                                                    DataSet DiffDataSet = new DataSet();
                                                    StringReader DiffStream = new StringReader(differenceDataSet);
                                                    DiffDataSet.ReadXml(DiffStream);
                                                    catalog_view.diff_Data = DiffDataSet.Tables.Count > 0 ? DiffDataSet.Tables[0] : new DataTable();
                                                    // The diff rows join the combined table by the same
                                                    // rule as the target rows, taking its schema only if
                                                    // nothing came before.
                                                    if (dataTable.Columns.Count == 0)
                                                    {
                                                        dataTable = catalog_view.diff_Data != null ? catalog_view.diff_Data.Copy() : new DataTable();
                                                    }
                                                    else
                                                    {
                                                        dataTable.Merge(catalog_view.diff_Data, false, MissingSchemaAction.Ignore);
                                                    }
                                                }

                                                // Any combined row means a regression. For example,
                                                // 0 source, 0 target and 2 diff rows give Failed.
                                                if (dataTable != null && dataTable.Rows.Count > 0)
                                                {
                                                    catalog_view.Regression_Status = RunStatus.Failed;
                                                }
                                                else
                                                {
                                                    catalog_view.Regression_Status = RunStatus.Passed;
                                                }

                                                // The view fails if either its rule status or its
                                                // regression status is Failed, and passes otherwise.
                                                if (catalog_view.RuleStatus == RunStatus.Failed || catalog_view.Regression_Status == RunStatus.Failed)
                                                    catalog_view.Status = RunStatus.Failed;
                                                else
                                                    catalog_view.Status = RunStatus.Passed;
                                                // The count stored is that of the combined table,
                                                // which may differ from the count columns read
                                                // below.
                                                catalog_view.Result_Datatable = dataTable;
                                                catalog_view.Result_Data_Count = dataTable.Rows.Count;

                                                //Benchmark Data
                                                var benchmarkData = row["BENCHMARK_DATA"].ToString();

                                                // The benchmark and result data are parsed the same
                                                // way from XML, but they do not feed the difference
                                                // table or the status.
                                                if (!string.IsNullOrEmpty(benchmarkData))
                                                {
                                                    DataSet benchmarkDataSet = new DataSet();
                                                    StringReader benchmarkStream = new StringReader(benchmarkData);
                                                    benchmarkDataSet.ReadXml(benchmarkStream);
                                                    catalog_view.Benchmark_Data = benchmarkDataSet.Tables.Count > 0 ? benchmarkDataSet.Tables[0] : new DataTable();
                                                }

                                                var resultData = row["RESULT_DATA"].ToString();

                                                if (!string.IsNullOrEmpty(resultData))
                                                {
                                                    DataSet resultDataSet = new DataSet();
                                                    StringReader resultStream = new StringReader(resultData);
                                                    resultDataSet.ReadXml(resultStream);
                                                    catalog_view.Result_Data = resultDataSet.Tables.Count > 0 ? resultDataSet.Tables[0] : new DataTable();
                                                }



                                                // These counts are parsed without guards, so a null
                                                // value throws and ends view loading at this point.
                                                catalog_view.Only_In_Src_Cnt = int.Parse(row["ONLY_IN_SRC_CNT"].ToString());
                                                catalog_view.Only_In_Target_Cnt = int.Parse(row["ONLY_IN_TGT_CNT"].ToString());
                                                catalog_view.Data_Diff_Cnt = int.Parse(row["DATA_DIFF_CNT"].ToString());
                                                catalog_view.Benchmark_Cnt = int.Parse(row["BENCHMARK_COUNT"].ToString());
                                                catalog_view.Result_Cnt = int.Parse(row["RESULT_COUNT"].ToString());

                                                // The view is attached to the run that is already in
                                                // runs, so it is part of the collection stored
                                                // below.
                                                run.View_List.Add(catalog_view);
                                            }
                                        }
                                    }
                                    // Both commands are closed inside their using blocks, the
                                    // inner one before the outer one.
                                    DB.Close(cmdRules);
                                }

                                DB.Close(cmdCatalog);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while loading view results is logged, and the runs built so far
                    // are still stored and passed on.
                    Logger4Net.WriteException(ex);
                }
                // Collection is assigned before the two follow-up loads, so both of them receive a
                // runHistory that already holds these runs.
                runHistory.Collection = runs;
                LoadRuleRuns(model, runHistory);
                LoadRunTestCasesData(model, runHistory);
            }
            catch (Exception e)
            {
                // Any failure outside the inner handlers ends up here. It is only logged, and the
                // caller receives no error.
                Logger4Net.WriteException(e);
            }
        }
        #endregion
    }
}
