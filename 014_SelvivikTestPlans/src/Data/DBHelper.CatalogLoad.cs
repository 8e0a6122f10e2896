/*
 * Reads and writes catalog test-plan data through stored procedures on the database registered for
 * a model's repository. Each method registers the repository with DBManager, looks it up by
 * display name, runs a procedure into a cached DataSet and maps rows of its first table onto model
 * objects. Dashboard loading runs one procedure per collection item in parallel and then polls
 * item status. View loading runs two more procedures per view row. Rule runs are saved, with the
 * generated id read back from an output parameter, and loaded back into a run history. Exceptions
 * are logged and not rethrown, so callers can get partial or empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using Selvivik.Common.Data;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.Data
{
   
public partial class DBHelper
    {
        #region process dashboards

        /// <summary>
        /// Fills each catalog item in the collection from the one-row result of GET_BYTEA_DATA,
        /// keyed by the test plan id and the item's id. Results are written onto the items
        /// themselves, and each item's DataLoadStatus goes from Running to Completed.
        /// </summary>
        public static void LoadDashboardsData(Selvivik.Entities.TestPlan testPlan, Selvivik.Entities.BIModel model, Selvivik.CommonControls.Model.Catalog.EnvRunModelCollection collection)
        {
            try
            {
                // The repository is registered first so that the indexer below can find it by its
                // display name.
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
                // At most 50 items are processed at the same time.
                var options = new ParallelOptions() { MaxDegreeOfParallelism = 50 };
                int ir = 0;
                Parallel.ForEach(collection, options, (Catalog, loopstate) =>
                {
                    // Called inside the body because Parallel.ForEach runs bodies on pool threads,
                    // and culture is per thread; the other methods call it once on their own
                    // thread.
                    Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                    ir++;
                    ir = ir;
                    // While an item is Running, the polling loop after the ForEach counts it as
                    // unfinished.
                    Catalog.DataLoadStatus = Selvivik.Entities.EStatus.Running;
                    using (DbCommand resultProc = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        // The fixed "catalog" and "benchmark" values pick the kind of stored data;
                        // both V_TC_ID and V_TP_RUN_ID below receive the item's Id.
                        resultProc.SetParameter("V_TESTPLAN_TYPE", "catalog");

                        resultProc.SetParameter("V_TYPE", "benchmark");
                        resultProc.SetParameter("V_TP_ID", testPlan.Id);
                        resultProc.SetParameter("V_TC_ID", Catalog.Id);
                        resultProc.SetParameter("V_TP_RUN_ID", Catalog.Id);

                        // Only the first table and its first row are read. An empty result leaves
                        // the item's data as it was, but the item is still marked Completed.
                        DataSet resultSet = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProc, "Result");
                        System.Data.DataTable table = resultSet.Tables[0];
                        if (table != null && table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            // DBNull converts to an empty string, so a null column skips decoding.
                            // Bytes are decoded as UTF-16 little-endian, e.g. 0x41 0x00 gives "A".
                            // An exception here or in the BENCHMARK_DATA block ends the ForEach
                            // with an AggregateException, which the outer catch logs, and the wait
                            // loop is then skipped.
                            if (!string.IsNullOrEmpty(row["PAGE_PARAMETER"].ToString()))
                            {
                                Catalog.Parameters = System.Text.Encoding.Unicode.GetString((byte[])row["PAGE_PARAMETER"]);
                            }
                            // The raw bytes are kept as they are, and the two message texts are
                            // looked up by code from the shared message collection.
                            if ((row["BENCHMARK_DATA"] != DBNull.Value))
                            {
                                Catalog.CatalogXML_data = (byte[])(row["BENCHMARK_DATA"]);
                                Catalog.CatalogXML_BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                Catalog.CatalogXML_BenchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            }
                            // DESCRIPTION, PERMISSIONS_DATA and AUDIT_DATA each have their own try
                            // with an empty catch. A missing column, a bad cast or a null
                            // EnvObject in one of them is swallowed, and the others and the
                            // Completed status still run.
                            try
                            {
                                if ((row["DESCRIPTION"] != DBNull.Value))
                                {
                                    // Decoded as UTF-16 like PAGE_PARAMETER.
                                    Catalog.EnvObject.Description = System.Text.Encoding.Unicode.GetString((byte[])(row["DESCRIPTION"]));
                                }
                            }
                            catch { }

                            try
                            {
                                if ((row["PERMISSIONS_DATA"] != DBNull.Value))
                                {
                                    Catalog.Permissions_data = (byte[])(row["PERMISSIONS_DATA"]);
                                    Catalog.Permissions_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    Catalog.Permissions_BenchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                            }
                            catch { }

                            try
                            {
                                if ((row["AUDIT_DATA"] != DBNull.Value))
                                {
                                    Catalog.Audit_Data = (byte[])(row["AUDIT_DATA"]);
                                    Catalog.Audit_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    Catalog.Audit_benchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                            }
                            catch { }
                        }


                        Selvivik.Common.Data.DB.Close(resultProc);
                    }
                    // Set only after the command is closed, so a Completed item has all of its
                    // columns applied.
                    Catalog.DataLoadStatus = Selvivik.Entities.EStatus.Completed;

                });

                int rcount = 0;
                // ToList takes a snapshot of the collection, and items that are Running or
                // NotStarted are counted as unfinished.
                rcount = collection.ToList().Where(r => (r.DataLoadStatus == Selvivik.Entities.EStatus.Running || r.DataLoadStatus == Selvivik.Entities.EStatus.NotStarted)).Count();

                // Polls every 5 seconds; the method returns only when no item is in either of
                // those states.
                while (rcount > 0)
                {
                    Thread.Sleep(5000);
                    rcount = collection.ToList().Where(r => (r.DataLoadStatus == Selvivik.Entities.EStatus.Running || r.DataLoadStatus == Selvivik.Entities.EStatus.NotStarted)).Count();
                }

            }
            catch (Exception ex)
            {
                // Failures are logged only, and whatever items were filled before the failure keep
                // their data.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one rule-run record through INSERT_POWERBIVISUAL_RULES_RUN and writes the id the
        /// procedure returns back into runResult.Rule_Run_Id.
        /// </summary>
        public static void SaveRuleRunToRunHistory(CommonControls.Model.Catalog.VisualRule_Run runResult, Selvivik.Entities.BIModel model, Selvivik.Entities.TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "INSERT_POWERBIVISUAL_RULES_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.tp_Run_Id);
                    cmd.SetParameter("V_VIEW_ID", runResult.View_Id);
                    cmd.SetParameter("V_RULE_ID", runResult.Rule_Id);
                    cmd.SetParameter("V_RULE_NAME", runResult.Rule_Name);
                    // Stored as the enum member name, which LoadRuleRuns turns back into the enum
                    // with Enum.Parse.
                    cmd.SetParameter("V_RUN_STATUS", runResult.Run_Status.ToString());
                    // Each single quote gets a backslash before it, e.g. O'Neil is sent as
                    // O\'Neil. A null Query throws here, and the outer catch logs it, so nothing
                    // is inserted.
                    cmd.SetParameter("V_QUERY", runResult.Query.Replace("'", "\\'"));
                    cmd.SetParameter("V_BAD_RECORDS_COUNT", runResult.Bad_Records_Count);
                    cmd.SetParameter("V_GOOD_RECORDS_COUNT", runResult.Good_Records_Count);
                    cmd.SetParameter("V_TOTAL_RECORDS_COUNT", runResult.Total_Count);
                    cmd.SetParameter("V_DESCRIPTION", runResult.Rule_Desc);
                    // The current id is sent in, and the value the procedure leaves in this
                    // parameter is read after ExecuteNonQuery.
                    cmd.SetParameter("V_RULE_RUN_ID", runResult.Rule_Run_Id);
                    cmd.ExecuteNonQuery();
                    // If the returned value is not an integer string (DBNull becomes ""),
                    // int.Parse throws, the exception is logged and Rule_Run_Id keeps its earlier
                    // value.
                    runResult.Rule_Run_Id = int.Parse(cmd.GetParameterValue("V_RULE_RUN_ID").ToString());
                    Selvivik.Common.Data.DB.Close(cmd);

                }

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);

            }
        }
        #endregion
        #region process catalogs

        /// <summary>
        /// Lists the catalog views for the test plan's BI platform, sorted by view name. Each view
        /// gets its column settings and this test plan's column selections and comparison flags.
        /// Rows that fail to load are logged, counted and left out of the returned list.
        /// </summary>
        public static List<CommonControls.Model.Catalog.Catalog_View> LoadCatalogViews(Selvivik.Entities.TestPlan testPlan, Selvivik.Entities.BIModel model, string tc_ids = null)
        {
            List<CommonControls.Model.Catalog.Catalog_View> myCollection = new List<CommonControls.Model.Catalog.Catalog_View>();

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand resultProc = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_CATALOG_VIEWS"))
                {
                    // The platform filter is the name of the BI software type enum value.
                    resultProc.SetParameter("V_BI_PLATFORM", testPlan.BIModel.BI_Type.softwareType.ToString());
                    
                    DataSet resultSet = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProc, "Result");
                    DataTable table = resultSet.Tables[0];

                    // The default view is sorted and copied into a new table, so the views are
                    // built and added in ascending view_name order.
                    DataView dv = table.DefaultView;
                    dv.Sort = "view_name asc";
                    DataTable sortedTable = dv.ToTable();


                    if (sortedTable != null)
                    {
                        int srcount = 0;
                        int failed = 0;
                        // A missing or non-numeric SaveRecordsInParallel setting leaves srcount at
                        // 0, which the next line turns into a degree of 1.
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out srcount);
                        var options = new ParallelOptions() { MaxDegreeOfParallelism = (srcount == 0 ? 1 : srcount) };
                        // Rows are processed one at a time. A row that throws at any step is
                        // counted in failed and never added.
                        foreach (DataRow row in sortedTable.Rows)
                        {
                            try
                            {
                                CommonControls.Model.Catalog.Catalog_View catalogView = new CommonControls.Model.Catalog.Catalog_View();
                                // VIEW_ID must parse as an integer, or this row counts as failed.
                                catalogView.ViewId = int.Parse(row["VIEW_ID"].ToString());
                                catalogView.ViewName = row["VIEW_NAME"].ToString();
                                catalogView.DisplayName = row["DISPLAY_NAME"].ToString();
                                catalogView.RunViewName = row["RUN_VIEW_NAME"].ToString();
                                catalogView.Load_Status = Selvivik.Entities.EStatus.Running;
                                using (DbCommand resultProcCols = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_CATALOG_VIEW_COLUMNS"))
                                {
                                    resultProcCols.SetParameter("V_VIEW_ID", catalogView.ViewId);
                                   

                                    DataSet resultSetCols = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProcCols, "Result");
                                    DataTable tableCols = resultSetCols.Tables[0];
                                    if (tableCols != null)
                                    {
                                        // Column settings are created only when the column table
                                        // exists. IS_JOIN "Y" gives true, and any other value,
                                        // including empty or DBNull, gives false, e.g. "N" becomes
                                        // false.
                                        catalogView.View_Column_Settings = new Selvivik.Entities.RunSettingsCollection();
                                        foreach (DataRow cols in tableCols.Rows)
                                        {
                                            catalogView.View_Column_Settings.Add(new Selvivik.Entities.RunSettings()
                                            {
                                                Id = Int32.Parse(cols["COLUMN_ID"].ToString()),
                                                Column_Name = cols["COLUMN_NAME"].ToString(),
                                                Is_Joined = (!string.IsNullOrEmpty(cols["IS_JOIN"].ToString()) ? (cols["IS_JOIN"].ToString() == "Y" ? true : false) : false)
                                            });
                                        }
                                    }

                                    Selvivik.Common.Data.DB.Close(resultProcCols);

                                }

                                using (DbCommand resultProcCols1 = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_CATALOG_SELECTED_COLUMNS"))
                                {
                                    // Column selections and flags are stored per test plan and
                                    // view.
                                    resultProcCols1.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                                    resultProcCols1.SetParameter("V_T_CATALOG_VIEW_ID", catalogView.ViewId);

                                    DataSet resultSetCols1 = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProcCols1, "Result");
                                    DataTable tableCols1 = resultSetCols1.Tables[0];
                                    if (tableCols1 != null)
                                    {
                                        if (tableCols1.Rows.Count > 0)
                                        {
                                            // The three comparison flags come from the first
                                            // selection row only, and each is true only for "Y".
                                            catalogView.OnlyinBenchmark = (!string.IsNullOrEmpty(tableCols1.Rows[0]["ONLY_IN_BENCHMARK"].ToString()) ? (tableCols1.Rows[0]["ONLY_IN_BENCHMARK"].ToString() == "Y" ? true : false) : false);
                                            catalogView.OnlyinRun = (!string.IsNullOrEmpty(tableCols1.Rows[0]["ONLY_IN_RUN"].ToString()) ? (tableCols1.Rows[0]["ONLY_IN_RUN"].ToString() == "Y" ? true : false) : false);
                                            catalogView.JoinBased_Differences = (!string.IsNullOrEmpty(tableCols1.Rows[0]["DATA_DIFFERENCES"].ToString()) ? (tableCols1.Rows[0]["DATA_DIFFERENCES"].ToString() == "Y" ? true : false) : false);
                                        }
                                        // Each row sets Is_Mapped on every column setting whose Id
                                        // equals COL_ID. A COL_ID with no match changes nothing,
                                        // and a row that throws is logged without stopping the
                                        // other rows.
                                        foreach (DataRow cols in tableCols1.Rows)
                                        {
                                            try
                                            {
                                                catalogView.View_Column_Settings.ToList().Where(p => (p.Id.Equals(Int32.Parse(cols["COL_ID"].ToString())))).ToList();
                                                // IS_SELECTED "Y" marks the column as mapped; any
                                                // other value, including empty, marks it as
                                                // unmapped.
                                                if (cols["IS_SELECTED"].ToString() == "Y")
                                                {
                                                    catalogView.View_Column_Settings.ToList().Where(p => (p.Id.Equals(Int32.Parse(cols["COL_ID"].ToString())))).ToList().ForEach(p => p.Is_Mapped = true);
                                                }
                                                else
                                                {
                                                    catalogView.View_Column_Settings.ToList().Where(p => (p.Id.Equals(Int32.Parse(cols["COL_ID"].ToString())))).ToList().ForEach(p => p.Is_Mapped = false);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                            }
                                        }

                                    }

                                    Selvivik.Common.Data.DB.Close(resultProcCols1);
                                }
                                catalogView.Load_Status = Selvivik.Entities.EStatus.Success;

                                // Added only after both queries have succeeded, so every view in
                                // the list has Success status.
                                myCollection.Add(catalogView);
                            }
                            catch (Exception ex)
                            {
                                failed++;
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }

                        // This waits until the list holds one view per sorted row that did not
                        // fail. It checks the count only, not which rows were added.
                        do
                        {
                            Thread.Sleep(500);
                        } while (myCollection.Count() < sortedTable.Rows.Count - failed);

                        int rcount = 0;
                        // Polls every 500 ms until no view in the list is still Running.
                        rcount = myCollection.Where(p => p.Load_Status.Equals(Selvivik.Entities.EStatus.Running)).Count();

                        while (rcount > 0)
                        {
                            Thread.Sleep(500);
                            rcount = myCollection.Where(p => p.Load_Status.Equals(Selvivik.Entities.EStatus.Running)).Count();
                        }

                    }
                    Selvivik.Common.Data.DB.Close(resultProc);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            // The list can be partial, and it is empty when the view query itself fails.
            return myCollection;
        }

        /// <summary>
        /// Builds the rules of one catalog view from GET_CATALOG_RULES. Rows that fail to parse are
        /// logged and skipped.
        /// </summary>
        public static List<CommonControls.Model.Catalog.Catalog_Rule> LoadCatalogRules(Selvivik.Entities.TestPlan testPlan, Selvivik.Entities.BIModel model, int viewid)
        {
            List<CommonControls.Model.Catalog.Catalog_Rule> myCollection = new List<CommonControls.Model.Catalog.Catalog_Rule>();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand resultProc = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_CATALOG_RULES"))
                {

                    resultProc.SetParameter("V_VIEW_ID", viewid);
                    
                    DataSet resultSet = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProc, "Result");
                    DataTable table = resultSet.Tables[0];
                    
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            try
                            {
                                CommonControls.Model.Catalog.Catalog_Rule catalogRule = new CommonControls.Model.Catalog.Catalog_Rule();
                                catalogRule.RuleId = int.Parse(row["RULE_ID"].ToString());
                                // Doubled single quotes in the stored text are collapsed, e.g.
                                // it''s becomes it's; this also applies to the description and
                                // both queries.
                                catalogRule.RuleName = row["RULE_NAME"].ToString().Replace("''", "'");
                                catalogRule.RuleDesc = row["DESCRIPTION"].ToString().Replace("''", "'");
                                catalogRule.RuleQuery = row["RULE_QUERY"].ToString().Replace("''", "'");
                                catalogRule.TotalQuery = row["TOTAL_QUERY"].ToString().Replace("''", "'");
                                // COLUMN_ID must parse as an integer, or the row is skipped.
                                catalogRule.ColumnId = int.Parse(row["COLUMN_ID"].ToString());
                                // Every loaded rule gets this flag set to true.
                                catalogRule.bad_dataflag = true;
                                catalogRule.Column_Name = row["COLUMN_NAME"].ToString();
                                catalogRule.View_DisplayName = row["VIEW_DISPLAYNAME"].ToString();
                                catalogRule.View_Name = row["VIEW_NAME"].ToString();
                                catalogRule.RunViewName = row["VIEW_RUNNAME"].ToString();
                                // The DataRow indexer gives DBNull rather than null for an empty
                                // value, and DBNull converts to an empty string, so empty values
                                // go to the false branch.
                                if (row["IS_USER_CREATED"] != null && !string.IsNullOrEmpty(row["IS_USER_CREATED"].ToString()))
                                {
                                    // bool.Parse accepts only true or false, ignoring case and
                                    // surrounding white space. A value such as "Y" throws, and the
                                    // whole rule is skipped.
                                    catalogRule.Is_User_Created = bool.Parse(row["IS_USER_CREATED"].ToString());
                                }
                                else
                                {
                                    catalogRule.Is_User_Created = false;
                                }
                                myCollection.Add(catalogRule);
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    Selvivik.Common.Data.DB.Close(resultProc);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return myCollection;
        }
        /// <summary>
        /// Loads the rule runs of one run history from GET_CATALOG_RULE_RUNS and adds each one to
        /// runHistory.Catalog_Views_Runs.
        /// </summary>
        public static void LoadRuleRuns(Selvivik.Entities.BIModel model, CommonControls.Model.Catalog.EnvRunHistory runHistory)
        {
            CommonControls.Model.Catalog.VisualRule_RunCollection myCollection = new CommonControls.Model.Catalog.VisualRule_RunCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
                using (DbCommand resultProc = (DbCommand)Selvivik.Common.Data.DB.CreateProcedure(database, "GET_CATALOG_RULE_RUNS"))
                {
                    // Runs are selected by the run history's Id.
                    resultProc.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    DataSet resultSet = Selvivik.Common.Data.DB.CreateCachedDataSet(resultProc, "Result");
                    DataTable table = resultSet.Tables[0];
                    if (table != null)
                    {

                        foreach (DataRow row in table.Rows)
                        {
                            try
                            {
                                CommonControls.Model.Catalog.VisualRule_Run catalogRule_Run = new CommonControls.Model.Catalog.VisualRule_Run();
                                // View names come from the first item of runHistory.Collection,
                                // which must be an EnvRunModel. If the collection is empty or
                                // holds another type, every row throws and is skipped.
                                List<CommonControls.Model.Catalog.Catalog_View> cvlist = ((CommonControls.Model.Catalog.EnvRunModel)runHistory.Collection[0]).View_List.ToList();


                                // Matched by VIEW_ID. With no match, View_Id and View_Name keep
                                // their defaults, but the run is still loaded.
                                CommonControls.Model.Catalog.Catalog_View cv = cvlist.Where(p => p.ViewId.Equals(int.Parse(row["VIEW_ID"].ToString()))).FirstOrDefault();
                                if (cv != null)
                                {
                                    catalogRule_Run.View_Id = cv.ViewId;
                                    catalogRule_Run.View_Name = cv.ViewName;
                                }
                                catalogRule_Run.Rule_Id = int.Parse(row["RULE_ID"].ToString());
                                catalogRule_Run.Rule_Name = row["RULE_NAME"].ToString();
                                catalogRule_Run.Query = row["QUERY"].ToString();
                                // Each backslash followed by two single quotes becomes one single
                                // quote, e.g. O\''Neil becomes O'Neil. A backslash followed by a
                                // single quote is left unchanged.
                                catalogRule_Run.Query = catalogRule_Run.Query.Replace("\\''", "\'");
                                catalogRule_Run.Rule_Desc = row["RULE_DESC"].ToString();
                                catalogRule_Run.Column_Name = row["COLUMN_NAME"].ToString();
                                // All three counts must parse as integers, or the row is skipped.
                                catalogRule_Run.Bad_Records_Count = int.Parse(row["BAD_RECORDS_COUNT"].ToString());
                                catalogRule_Run.Good_Records_Count = int.Parse(row["GOOD_RECORDS_COUNT"].ToString());
                                catalogRule_Run.Total_Count = int.Parse(row["TOTAL_RECORDS_COUNT"].ToString());
                                // RESULTS_DATA holds XML that DataSet.ReadXml turns into tables.
                                // Only the first table is kept, an empty string skips parsing, and
                                // malformed XML skips the row.
                                catalogRule_Run.Records_Data = row["RESULTS_DATA"].ToString();
                                if (!string.IsNullOrEmpty(catalogRule_Run.Records_Data))
                                {
                                    StringReader theReader = new StringReader(catalogRule_Run.Records_Data);
                                    System.Data.DataSet theDataSet = new System.Data.DataSet();
                                    theDataSet.ReadXml(theReader);
                                    if (theDataSet.Tables.Count > 0)
                                    {
                                        catalogRule_Run.ResultData = theDataSet.Tables[0];
                                    }
                                }
                                // Enum.Parse matches the enum member name written by
                                // SaveRuleRunToRunHistory. An unknown name throws, and the row is
                                // skipped.
                                catalogRule_Run.Run_Status = (Selvivik.Entities.EStatus)Enum.Parse(typeof(Selvivik.Entities.EStatus), row["RUN_STATUS"].ToString());
                                myCollection.Add(catalogRule_Run);
                                // The run is added to the history only after every field has
                                // parsed, so a failed row leaves no partial run there.
                                runHistory.Catalog_Views_Runs.Add(catalogRule_Run);

                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }
                    }

                    Selvivik.Common.Data.DB.Close(resultProc);

                }
            }
            catch (Exception ex)
            {
                // Failures are logged only, and runs added before the failure stay in the history.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        #endregion
    }
}
