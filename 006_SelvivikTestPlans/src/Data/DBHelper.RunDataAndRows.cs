/*
 * Loads the stored results of one Power BI test-plan run from the repository database into a tree
 * of run models, and saves one report test case back by bulk upload. LoadRunTestCases_jSON reads
 * the run's rows and builds a synthetic "All Reports" root with report nodes beneath it. It
 * deserializes each test-case row from JSON into a test case with pages and visuals, hangs it
 * under its report, and calls Load_Data_Run to fill the binary payloads, comparison text and rule
 * results. The finished trees are published to the run history through the application dispatcher.
 * The load methods log failures and swallow them, while the save method logs and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Text;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Data;
using Selvivik.ArchitectedInterfaces;
using System.Collections.ObjectModel;
using System.Data.Common;
using Selvivik.Common.Logging;
using System.Xml.Serialization;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Newtonsoft.Json;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;


namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {

        /// <summary>
        /// Builds the run tree for runHistory from GET_POWERBI_TESTCASES_RUN, keyed by the run id
        /// and the test-plan id. It assigns the result to runHistory only at the end, inside the
        /// dispatcher call. Any exception before then is logged and leaves runHistory as it was.
        /// </summary>
        public static void LoadRunTestCases_jSON(BIModel model, PBITestCaseRunHistory runHistory)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // The repository must be registered with DBManager before it is looked up by its
                // display name on the next line.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // Stays empty unless the procedure returns a table; otherwise it is replaced below
                // by a collection whose first item is the root.
                PBITestCaseRunModelCollection collection = new PBITestCaseRunModelCollection();

                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_POWERBI_TESTCASES_RUN"))
                {
                    dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);

                    // Only the first table of the cached result set named "Result" is read.
                    DataTable dt = DB.CreateCachedDataSet(dbCommand, "Result").Tables[0];
                    if (dt != null)
                    {
                        // This root is not a database row; it exists so that every report row has
                        // a common parent, and it takes its start time from the run history entry.
                        var parent = new PBITestCaseBaseRunModel { Name = "All Reports", ModelType = BIModelType.PowerBI_Base };
                        parent.StartTime = runHistory.Time;
                        // All later code reaches this root as collection[0].
                        collection = new PBITestCaseRunModelCollection(parent);

                        foreach (DataRow dr in dt.Rows)
                        {
                            PBITestCaseBaseRunModel runModel = new PBITestCaseBaseRunModel();

                            // MODEL_TYPE is compared with the enum name as text, so a row holding
                            // "Report" becomes a report node and every other value is taken as a
                            // test-case row carrying JSON.
                            if (dr["MODEL_TYPE"].ToString().Equals(BIModelType.Report.ToString()))
                            {
                                runModel.ModelType = BIModelType.Report;
                                // int.Parse throws on an empty or DBNull value, which ends the
                                // whole load through the outer catch.
                                runModel.TcRunId = int.Parse(dr["TC_RUN_ID"].ToString());
                                runModel.TestCaseId = int.Parse(dr["TC_ID"].ToString());
                                runModel.TestplanRunId = int.Parse(dr["TP_RUN_ID"].ToString());
                                runModel.RunStatus = (RunStatus)(int.Parse(dr["RUN_STATUS"].ToString()));
                                try
                                {
                                    // If FINAL_RUN_STATUS is missing or DBNull, so that the text
                                    // is empty and cannot be parsed, the final status falls back
                                    // to the plain run status.
                                    runModel.final_runStatus = (RunStatus)(int.Parse(dr["FINAL_RUN_STATUS"].ToString()));
                                }
                                catch
                                { runModel.final_runStatus = runModel.RunStatus; }
                                int work;
                                // TryParse leaves work at 0 when PARENT_RUN_ID is DBNull or not
                                // numeric, so report rows without a parent get 0.
                                int.TryParse(dr["PARENT_RUN_ID"].ToString(), out work);
                                runModel.Parent_RunId = work;

                                // A missing NAME column makes the indexer throw, and the name
                                // becomes an empty string.
                                try
                                { runModel.Name = dr["NAME"].ToString(); }
                                catch
                                { runModel.Name = string.Empty; }

                                // A DBNull start or end time leaves the model's time unset instead
                                // of failing in Convert.ToDateTime.
                                object start = dr["START_TIME"];
                                if (start != DBNull.Value)
                                {
                                    /*Because of different timezone between db server and request server, 
                                     * requestDate is converted to request server timezone here 
                                     */
                                    runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(start));
                                }

                                object end = dr["END_TIME"];
                                if (end != DBNull.Value)
                                {
                                    /*Because of different timezone between db server and request server, 
                                     * requestDate is converted to request server timezone here 
                                     */
                                    runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(end));
                                }

                                // Parent is root
                                collection[0].Children.Add(new PBITestCaseRunModelCollection(runModel));
                            }
                            else
                            {
                                runModel.ModelType = BIModelType.PowerBI_TestCase;

                                // Doubled single quotes in the stored JSON are collapsed before
                                // parsing, so text stored as it''s is read as it's.
                                string json = dr["TESTCASE_RUN_JSON"].ToString();
                                json = json.Replace("''", "'");

                                // The instance created above is replaced by the deserialized one.
                                // TypeNameHandling.Auto lets $type entries in the JSON choose
                                // derived types where the declared type differs, and non-public
                                // parameterless constructors may be used.
                                runModel = JsonConvert.DeserializeObject<PBITestCaseBaseRunModel>(json, new JsonSerializerSettings
                                {
                                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                    TypeNameHandling = TypeNameHandling.Auto
                                });


                                // The JSON tree is retyped two levels deep: direct children become
                                // report pages and their children become visuals, while deeper
                                // nodes keep whatever type the JSON gave them.
                                foreach (PBITestCaseBaseRunModel tcRunModel in runModel.Children)
                                {
                                    tcRunModel.ModelType = BIModelType.ReportPage;
                                    foreach (PBITestCaseBaseRunModel visualRunModel in tcRunModel.Children)
                                    {
                                        visualRunModel.ModelType = BIModelType.Visual;
                                    }
                                }


                                // Ids, status, parent id, name and times from the row columns
                                // overwrite any values that came from the JSON, with the same
                                // fallbacks as the report branch.
                                runModel.TcRunId = int.Parse(dr["TC_RUN_ID"].ToString());
                                runModel.TestCaseId = int.Parse(dr["TC_ID"].ToString());
                                runModel.TestplanRunId = int.Parse(dr["TP_RUN_ID"].ToString());
                                runModel.RunStatus = (RunStatus)(int.Parse(dr["RUN_STATUS"].ToString()));
                                try
                                {
                                    runModel.final_runStatus = (RunStatus)(int.Parse(dr["FINAL_RUN_STATUS"].ToString()));
                                }
                                catch
                                { runModel.final_runStatus = runModel.RunStatus; }

                                int work;
                                int.TryParse(dr["PARENT_RUN_ID"].ToString(), out work);

                                runModel.Parent_RunId = work;
                                try
                                { runModel.Name = dr["NAME"].ToString(); }
                                catch
                                { runModel.Name = string.Empty; }

                                object start = dr["START_TIME"];
                                if (start != DBNull.Value)
                                {
                                    /*Because of different timezone between db server and request server, 
                                     * requestDate is converted to request server timezone here 
                                     */
                                    runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(start));
                                }

                                object end = dr["END_TIME"];
                                if (end != DBNull.Value)
                                {
                                    /*Because of different timezone between db server and request server, 
                                     * requestDate is converted to request server timezone here 
                                     */
                                    runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(end));
                                }

                                // The root's descendants, found through FindItem with Children as
                                // the child selector, are searched for a node whose TcRunId equals
                                // this row's parent run id. For example, a report row with
                                // TC_RUN_ID 12 becomes the parent of a test-case row whose parent
                                // run id is 12.
                                var setOfChildren = collection[0].Children.FindItem(p => p.Children).Where(p => p.TcRunId.Equals(int.Parse(runModel.Parent_Run_Id)));
                                PBITestCaseBaseRunModel reportParent = setOfChildren.FirstOrDefault();
                                runModel.Parent = reportParent;
                                // If no matching report was loaded earlier in the result,
                                // reportParent is null and Add throws. The outer catch then logs
                                // it, and the rest of the rows and the dispatch are skipped, so
                                // report rows must come before their test cases.
                                reportParent.Children.Add(runModel);

                                // The connection is looked up only for positive ids. A failing
                                // lookup is ignored and leaves Mapping_Connection as it was.
                                int connId = runModel.Mapping_ConnectionId;
                                if (connId > 0)
                                {
                                    try
                                    {
                                        runModel.Mapping_Connection = TreeModelData.Instance.GetBIConnection(connId);
                                    }
                                    catch (Exception) { }
                                }


                                // Runs per test case once the node is attached. It issues one data
                                // query plus one rule query for each visual.
                                Load_Data_Run(runModel, model);

                            }  // If it's a testcaserun

                        }

                    }
                    // Closes the command's connection before the using block disposes the command.
                    DB.Close(dbCommand);
                }

                // The run history collections are replaced inside ApplicationDispatcher.Dispatch,
                // not on the thread that ran the queries.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    runHistory.Collection = new PBITestCaseRunModelCollection();
                    // Collection gets a new collection built from the loaded one, with the root as
                    // its first item.
                    runHistory.Collection = new PBITestCaseRunModelCollection(collection);
                    runHistory.Tree_collection = new PBITestCaseRunModelCollection();
                    // The tree view gets its own root node that copies only the name, type and
                    // Model of the loaded root, so its children list can differ from the full
                    // tree.
                    runHistory.Tree_collection.Add(new PBITestCaseBaseRunModel { Name = collection[0].Name, ModelType = BIModelType.PowerBI_Base, Model = collection[0].Model });
                    // Under the tree root, only test-case and folder nodes found among the full
                    // tree's descendants are kept, so report nodes do not appear in the tree view.
                    runHistory.Tree_collection[0].Children = new PBITestCaseRunModelCollection(runHistory.Collection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PowerBI_TestCase) || p.ModelType.Equals(BIModelType.PowerBI_Folder)));

                });
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no exception, and runHistory is not
                // updated when the failure happens before the dispatch.
                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// Fills one test case and its pages and visuals with binary data, comparison text and
        /// visual rule results from GET_POWERBI_DATA_ITEMS_RUN, which is queried once for the
        /// test-case run. It matches the rows by id in memory, and each visual then gets its own
        /// rule query. Failures are logged, not thrown.
        /// </summary>
        public static void Load_Data_Run(PBITestCaseBaseRunModel _tcModel, BIModel model)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_POWERBI_DATA_ITEMS_RUN"))
                {
                    // Tc_RunId is parsed as an integer here, so a non-numeric value throws and is
                    // logged by the outer catch.
                    dbCommand.SetParameter("V_TC_RUN_ID", int.Parse(_tcModel.Tc_RunId));
                    // The one result table holds rows for the test case, its pages and its
                    // visuals, and each level picks its row with DataTable.Select.
                    DataTable dt = DB.CreateCachedDataSet(dbCommand, "Result").Tables[0];
                    if (dt != null)
                    {
                        // The test-case row is matched on the ID column, while pages and visuals
                        // are matched on RUN_ID. If no row matches, rows[0] throws, and no page or
                        // visual data is loaded.
                        DataRow[] rows = dt.Select("ID = '" + _tcModel.Test_CaseId + "'");

                        // A DBNull column leaves the model's existing value in place. A non-binary
                        // value makes the byte[] cast throw, which ends the method through the
                        // outer catch.
                        object tcBenchmarkData = rows[0]["BENCHMARK_DATA"];
                        if (tcBenchmarkData != DBNull.Value)
                        {
                            _tcModel.BenchmarkData = (byte[])tcBenchmarkData;
                        }
                        object tcRunData = rows[0]["RUN_DATA"];
                        if (tcRunData != DBNull.Value)
                        {
                            _tcModel.TargetData = (byte[])tcRunData;
                        }
                        object tcBenchmarkFilters = rows[0]["BENCHMARK_FILTERS"];
                        if (tcBenchmarkFilters != DBNull.Value)
                        {
                            _tcModel.BenchmarkFiltersData = (byte[])tcBenchmarkFilters;
                        }
                        object tcRunFilters = rows[0]["RUN_FILTERS"];
                        if (tcRunFilters != DBNull.Value)
                        {
                            _tcModel.TargetFiltersData = (byte[])tcRunFilters;
                        }
                        object benchmarkPageList = rows[0]["BENCHMARK_PAGE_LIST"];
                        if (benchmarkPageList != DBNull.Value)
                        {
                            _tcModel.BenchmarkPageListData = (byte[])benchmarkPageList;
                        }
                        object runPageList = rows[0]["RUN_PAGE_LIST"];
                        if (runPageList != DBNull.Value)
                        {
                            _tcModel.TargetPageListData = (byte[])runPageList;
                        }


                        //Page
                        for (int i = 0; i < _tcModel.Children.Count; i++)
                        {
                            try
                            {
                                // Back-references are set while walking, so every page points to
                                // this test case and every visual points to its page.
                                _tcModel.Children[i].Parent = _tcModel;
                                DataRow[] crows = dt.Select("RUN_ID = '" + _tcModel.Children[i].Tc_RunId + "'");
                                // Each column read is wrapped on its own, so an empty match or a
                                // missing column skips only that field and the other fields still
                                // load.
                                try
                                {
                                    object benchmarkData = crows[0]["BENCHMARK_DATA"];
                                    if (benchmarkData != DBNull.Value)
                                    {
                                        _tcModel.Children[i].BenchmarkData = (byte[])benchmarkData;
                                    }
                                }
                                catch { }
                                try
                                {
                                    object runData = crows[0]["RUN_DATA"];
                                    if (runData != DBNull.Value)
                                    {
                                        _tcModel.Children[i].TargetData = (byte[])runData;
                                    }
                                }
                                catch { }
                                try
                                {
                                    object benchmarkFilters = crows[0]["BENCHMARK_FILTERS"];
                                    if (benchmarkFilters != DBNull.Value)
                                    {
                                        _tcModel.Children[i].BenchmarkFiltersData = (byte[])benchmarkFilters;
                                    }
                                }
                                catch { }

                                try
                                {
                                    object runFilters = crows[0]["RUN_FILTERS"];
                                    if (runFilters != DBNull.Value)
                                    {
                                        _tcModel.Children[i].TargetFiltersData = (byte[])runFilters;
                                    }
                                }
                                catch { }
                                try
                                {
                                    // Pages carry visual lists where the test case carries page
                                    // lists; both are stored as raw bytes.
                                    object runVisualList = crows[0]["BENCHMARK_VISUAL_LIST"];
                                    if (runVisualList != DBNull.Value)
                                    {
                                        _tcModel.Children[i].BenchmarkVisualListData = (byte[])runVisualList;
                                    }
                                }
                                catch { }

                                try
                                {
                                    object runVisualList = crows[0]["RUN_VISUAL_LIST"];
                                    if (runVisualList != DBNull.Value)
                                    {
                                        _tcModel.Children[i].TargetVisualListData = (byte[])runVisualList;
                                    }
                                }
                                catch { }


                                //Visual
                                for (int j = 0; j < _tcModel.Children[i].Children.Count; j++)
                                {
                                    // The parent link is set before the lookup's try, so it holds
                                    // even when loading the visual's data fails.
                                    _tcModel.Children[i].Children[j].Parent = _tcModel.Children[i];
                                    try
                                    {
                                        // A failure in this outer try is swallowed without logging
                                        // and skips only this visual.
                                        DataRow[] vrows = dt.Select("RUN_ID = '" + _tcModel.Children[i].Children[j].Tc_RunId + "'");

                                        try
                                        {
                                            object benchmarkData = vrows[0]["BENCHMARK_DATA"];
                                            if (benchmarkData != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].BenchmarkData = (byte[])benchmarkData;
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object runData = vrows[0]["RUN_DATA"];
                                            if (runData != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].TargetData = (byte[])runData;
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object benchmarkFilters = vrows[0]["BENCHMARK_FILTERS"];
                                            if (benchmarkFilters != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].BenchmarkFiltersData = (byte[])benchmarkFilters;
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object runFilters = vrows[0]["RUN_FILTERS"];
                                            if (runFilters != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].TargetFiltersData = (byte[])runFilters;
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            // The comparison columns for visuals are stored as
                                            // text through ToString, not as byte arrays.
                                            object matched = vrows[0]["MATCHED_DATA"];
                                            if (matched != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].MATCHED_VAL_Data = matched.ToString();
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object diff = vrows[0]["DIFF_DATA"];
                                            if (diff != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].KEY_DATA_DIFF_Data = diff.ToString();
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object only_in_src = vrows[0]["ONLY_SRC_DATA"];
                                            if (only_in_src != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].ONLY_IN_SRC_Data = only_in_src.ToString();
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object only_in_tgt = vrows[0]["ONLY_TGT_DATA"];
                                            if (only_in_tgt != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].ONLY_IN_TGT_Data = only_in_tgt.ToString();
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object dup_src = vrows[0]["DUP_SRC_DATA"];
                                            if (dup_src != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].DUPLICATE_SOURCE_DATA = dup_src.ToString();
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            object dup_tgt = vrows[0]["DUP_TGT_DATA"];
                                            if (dup_tgt != DBNull.Value)
                                            {
                                                _tcModel.Children[i].Children[j].DUPLICATE_TARGET_DATA = dup_tgt.ToString();
                                            }
                                        }
                                        catch { }

                                        // One rule query runs per visual, so a test case with 3
                                        // pages of 5 visuals makes 15 rule calls. An error here is
                                        // swallowed, and only the rules added before the failure
                                        // stay.
                                        try
                                        {
                                            using (DbCommand dbCommandRule = DB.CreateProcedure(database, "GET_POWERBIVISUAL_RULES_RUN"))
                                            {
                                                dbCommandRule.SetParameter("V_TP_RUN_ID", _tcModel.TestplanRunId);
                                                dbCommandRule.SetParameter("V_TC_RUN_ID", int.Parse(_tcModel.Tc_RunId));
                                                dbCommandRule.SetParameter("V_REPORT_TC_ID", int.Parse(_tcModel.Test_CaseId));
                                                // V_REPORT_ID is given the same test-case run id
                                                // that is passed as V_TC_RUN_ID.
                                                dbCommandRule.SetParameter("V_REPORT_ID", int.Parse(_tcModel.Tc_RunId));
                                                dbCommandRule.SetParameter("V_PAGE_RUN_ID", _tcModel.Children[i].Tc_RunId);
                                                dbCommandRule.SetParameter("V_VISUAL_RUN_ID", _tcModel.Children[i].Children[j].Tc_RunId);

                                                DataTable rule_dt = DB.CreateCachedDataSet(dbCommandRule, "Result").Tables[0];

                                                foreach (DataRow drRule in rule_dt.Rows)
                                                {
                                                    Visual_Rule_Run visual_Rule = new Visual_Rule_Run();
                                                    visual_Rule.Query = drRule["QUERY"].ToString();
                                                    // The count columns are parsed with int.Parse, so a
                                                    // DBNull count throws and ends rule loading for this
                                                    // visual.
                                                    visual_Rule.Rule_Id = int.Parse(drRule["RULE_ID"].ToString());
                                                    visual_Rule.Rule_Name = drRule["RULE_NAME"].ToString();
                                                    visual_Rule.Bad_Records_Count = int.Parse(drRule["BAD_RECORDS_COUNT"].ToString());
                                                    visual_Rule.Total_Count = int.Parse(drRule["TOTAL_RECORDS_COUNT"].ToString());
                                                    visual_Rule.Good_Records_Count = int.Parse(drRule["GOOD_RECORDS_COUNT"].ToString());
                                                    visual_Rule.Result_Data = drRule["RESULTS_DATA"].ToString();
                                                    visual_Rule.Description = drRule["DESCRIPTION"].ToString();
                                                    visual_Rule.Run_Error_Message = drRule["ERROR_MESSAGE"].ToString();

                                                    // The status is chosen in order of precedence. A
                                                    // non-empty error message gives Error whatever the
                                                    // counts. Otherwise any bad record gives Fail, and
                                                    // only zero bad records gives Pass. For example, 0
                                                    // bad records with a message is Error, and 3 bad
                                                    // records with no message is Fail.
                                                    if (!string.IsNullOrEmpty(visual_Rule.Run_Error_Message))
                                                    {
                                                        visual_Rule.Run_Status = "Error";
                                                        visual_Rule.Status_Foreground = "Red";
                                                    }
                                                    else if (visual_Rule.Bad_Records_Count > 0)
                                                    {
                                                        visual_Rule.Run_Status = "Fail";
                                                        visual_Rule.Rule_Run_Status_Foreground = Brushes.Red;
                                                        visual_Rule.Status_Foreground = "Red";
                                                    }
                                                    else
                                                    {
                                                        visual_Rule.Run_Status = "Pass";
                                                        visual_Rule.Rule_Run_Status_Foreground = Brushes.Green;
                                                        visual_Rule.Status_Foreground = "Green";
                                                    }
                                                    _tcModel.Children[i].Children[j].Rule_Run_Collection.Add(visual_Rule);
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                    catch { }
                                } //Visual



                            }
                            catch (Exception e)
                            {
                                // Page-level failures, such as a page whose RUN_ID has no row, are
                                // logged here before the loop moves on to the next page.
                                Logger4Net.WriteException(e);
                            }
                        }// Page


                    }
                }
            }
            catch (Exception ex)
            {
                // A failure before the page loop, such as a missing test-case row, is logged here
                // and ends loading for this test case, and the caller is not told.
                Logger4Net.WriteException(ex);
            }

        }


        #region SAVERUN


        #region Report
        /// <summary>
        /// Writes one report test case as a single row into T_POWERBI_TEST_CASE by bulk upload. The
        /// connection comes from the test case's own BI model or falls back to the bIModel
        /// argument. Unlike the load methods, it rethrows after logging so the caller sees the
        /// failure.
        /// </summary>
        public static void SaveReportByBulkUpload(TestPlan testPlan, Selvivik.Entities.BIModel bIModel, PBITestCaseBase Base)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // An id of 0 on the test case's own BI model is logged with its name and user
                // before the fallback below is used.
                if (Base.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Error, Base.BIModel.Name + " " + Base.BIModel.ActualUserName);
                }
                var connModel = Base.BIModel.Id == 0 ? bIModel : Base.BIModel;
                // After the fallback, a null model or an id of 0 is rejected, so nothing is
                // uploaded without a saved connection.
                if (null == connModel || connModel.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }

                DBManager.AddDatabase(connModel.Repository);
                Database database = DBManager.Databases[connModel.Repository.Display_name];

                // The table from OracleSchemaStructure supplies the columns, so NewRow gives a row
                // with the target schema before it is filled and added.
                DataTable dt = DBHelper.OracleSchemaStructure();
                DataRow dr = Convert_To_Row(Base, dt.NewRow(), testPlan, connModel);
                dt.Rows.Add(dr);
                // The table holds exactly one row, so each call uploads a single test case.
                DBManager.BulkUploadData(connModel.Repository, dt, "T_POWERBI_TEST_CASE", 0, 0, new Dictionary<string, string>());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }


        /// <summary>
        /// Copies the test plan, connection and test-case fields into the given row and returns the
        /// same row. It also writes default times back into the model.
        /// </summary>
        private static DataRow Convert_To_Row(PBITestCaseBase model, DataRow dr, TestPlan testPlan, BIModel connModel)
        {
            dr["TESTPLAN_ID"] = testPlan.Id;
            dr["TESTPLAN_NAME"] = testPlan.Name;
            dr["BI_CONN_ID"] = connModel.Id;
            dr["BI_USER_NAME"] = connModel.UserName;
            dr["BENCHMARK_DATA"] = model.BenchmarkData;



            // Missing benchmark times are set to the current local time on the model itself, so
            // the caller sees these values after saving as well.
            if (model.BenchmarkStartTime == null)
                model.BenchmarkStartTime = DateTime.Now;

            if (model.BenchmarkEndTime == null)
                model.BenchmarkEndTime = DateTime.Now;

            dr["START_TIME"] = model.BenchmarkStartTime.Value;
            dr["END_TIME"] = model.BenchmarkEndTime.Value;

            dr["MESSAGE"] = model.Message;
            if (!String.IsNullOrEmpty(model.RunSettings_Xml))
            {
                // The run settings XML is stored as UTF-16 bytes through Encoding.Unicode, so
                // readers must decode it with the same encoding.
                dr["RUN_SETTINGS"] = Encoding.Unicode.GetBytes(model.RunSettings_Xml);
            }
            else
                dr["RUN_SETTINGS"] = null;

            // The enum is assigned as-is; the load method compares MODEL_TYPE with the enum's name
            // as text, as in "Report".
            dr["MODEL_TYPE"] = model.ModelType;

            return dr;
        }



        #endregion
        #endregion
    }
}
