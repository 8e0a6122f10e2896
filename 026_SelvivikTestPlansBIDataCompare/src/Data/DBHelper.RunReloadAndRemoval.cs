/*
 * Reloads one stored data-compare run from the repository database, and deletes or post-processes
 * stored runs, all through stored procedures. Each method registers the repository with DBManager,
 * looks up its Database by display name, and builds a procedure command inside a using block.
 * Exceptions that reach a method's outer catch are logged and swallowed, so callers get a default
 * or partly filled model, or no effect, rather than an error. The reload path copies the first
 * result row into a DataCompareRunModel (statuses, counts, stage timings and result text) and a
 * nested DataCompareModel (connections, names, paths, CSV data, queries and types), resolving
 * connections through the shared TreeModelData singleton. The two delete methods share one
 * procedure and differ only in the id and condition string they pass.
 */
using System;
using System.Linq;
using System.Text;

using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using System.Data.Common;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;


namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Builds a run model for the run id and test plan id held by runModel_data by reading
        /// GET_T_DC_RUN_TESTCASE; only the first returned row is used because the loop ends with a
        /// break. A model is returned on every path: it keeps its defaults when model or its
        /// repository user name is missing, when no row comes back, or when an exception is raised
        /// before any field is set, and is partly filled when a later step throws.
        /// </summary>
        public static DataCompareRunModel LoadRunTestCases_ReloadData(BIModel model, DataCompareRunModel runModel_data)
        {
            // Created before the try so the early return and the catch path both still have a
            // model to return.
            DataCompareRunModel runModel = new DataCompareRunModel();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The guard runs before any database work. runModel_data is not part of it, so a
                // null there fails when the parameters are set and ends in the outer catch.
                if (model == null || model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Info, "Input parameters can not be null or empty - LoadRunTestCases_ReloadData");
                    return runModel;
                }
                // Registration must come before the lookup on the next line, which indexes the
                // registered databases by the repository's display name.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand query = Common.Data.DB.CreateProcedure(database, "GET_T_DC_RUN_TESTCASE"))
                {
                    // Both the caller's run id and its test plan id are sent as filters, so the
                    // caller's model must already hold a test plan.
                    query.SetParameter("V_TC_RUN_ID", runModel_data.Id);
                    query.SetParameter("V_TP_ID", runModel_data.Test_Plan.Id);
                    // The procedure result is loaded into a cached DataSet under the table name
                    // Result, and its first table holds the run rows.
                    System.Data.DataTable runTestCases = Common.Data.DB.CreateCachedDataSet(query, "Result").Tables[0];
                    if (runTestCases != null)
                    {
                        foreach (System.Data.DataRow r in runTestCases.Rows)
                        {
                            // These ids are parsed outside any inner try, so a null or non-numeric
                            // TC_RUN_ID, TC_ID or TP_RUN_ID sends the reload to the outer catch,
                            // keeping only the fields set so far.
                            runModel.Id = int.Parse(r["TC_RUN_ID"].ToString());
                            runModel.TestplanRunId = runModel_data.Id;
                            runModel.TestCaseId = int.Parse(r["TC_ID"].ToString());
                            runModel.TestplanRunId = int.Parse(r["TP_RUN_ID"].ToString());
                            // The integer is cast to EStatus without a range check, so a stored
                            // value with no named member still casts.
                            runModel.RunStatus = (EStatus)int.Parse(r["RUN_STATUS"].ToString());
                            // Each optional status and count is parsed in its own empty catch. A
                            // missing column, or a DBNull whose ToString is empty so int.Parse
                            // throws, leaves that property at its default while the remaining
                            // fields still load.
                            try
                            {
                                runModel.ONLY_IN_SRC_STATUS = (EStatus)int.Parse(r["ONLY_IN_SRC_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_TGT_STATUS = (EStatus)int.Parse(r["ONLY_IN_TGT_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.KEY_DATA_DIFF_STATUS = (EStatus)int.Parse(r["DATA_DIFF_STATUS"].ToString());
                            }
                            catch { }

                            try
                            {
                                runModel.MATCHED_VAL_STATUS = (EStatus)int.Parse(r["MATCHED_DATA_STATUS"].ToString());
                            }
                            catch { }

                            try
                            {
                                runModel.DUPLICATE_SOURCE_STATUS = (EStatus)int.Parse(r["DUPLICATE_SOURCE_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_TARGET_STATUS = (EStatus)int.Parse(r["DUPLICATE_TARGET_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_SRC_Count = int.Parse(r["ONLY_IN_SRC_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_TGT_Count = int.Parse(r["ONLY_IN_TGT_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.KEY_DATA_DIFF_Count = int.Parse(r["DATA_DIFF_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.MATCHED_VAL_Count = int.Parse(r["MATCHED_DATA_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_CNT = int.Parse(r["DUPLICATE_SOURCE_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_TARGET_CNT = int.Parse(r["DUPLICATE_TARGET_CNT"].ToString());
                            }
                            catch { }
                            // Each stage has a start and an end column. A DBNull column leaves
                            // that time unset, and the duration in seconds is computed only when
                            // both times parse to a value; for example, a start of 10:00:00 and an
                            // end of 10:02:30 give 150.
                            var st = r["RUN_START_TIME"];
                            if (st != System.DBNull.Value)
                            {
                                // ParseRequestDate yields a nullable time, which is why HasValue
                                // is checked on both ends before subtracting.
                                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(st));
                            }
                            var et = r["RUN_END_TIME"];
                            if (et != System.DBNull.Value)
                            {
                                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(et));
                                if (runModel.StartTime.HasValue)
                                {
                                    if (runModel.EndTime.HasValue)
                                        runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;

                                }
                            }
                            // Source extraction follows the same rule, so an end time without a
                            // start time leaves Source_extract_Duration unset.
                            var sest = r["SRC_EXT_START_TIME"];
                            if (sest != System.DBNull.Value)
                            {
                                runModel.Source_Extract_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(sest));
                            }
                            var sete = r["SRC_EXT_END_TIME"];
                            if (sete != System.DBNull.Value)
                            {
                                runModel.Source_extract_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(sete));
                                if (runModel.Source_Extract_startTime.HasValue)
                                {
                                    if (runModel.Source_extract_EndTime.HasValue)
                                        runModel.Source_extract_Duration = (runModel.Source_extract_EndTime.Value - runModel.Source_Extract_startTime.Value).TotalSeconds;

                                }
                            }

                            var tgtest = r["TGT_EXT_START_TIME"];
                            if (tgtest != System.DBNull.Value)
                            {
                                runModel.Target_Extract_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(tgtest));
                            }
                            var tgtete = r["TGT_EXT_END_TIME"];
                            if (tgtete != System.DBNull.Value)
                            {
                                runModel.Target_extract_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(tgtete));
                                // The end is tested before the start here, the reverse of the
                                // stages above; the outcome is the same because both must have a
                                // value.
                                if (runModel.Target_extract_EndTime.HasValue)
                                {
                                    if (runModel.Target_Extract_startTime.HasValue)
                                        runModel.Target_extract_Duration = (runModel.Target_extract_EndTime.Value - runModel.Target_Extract_startTime.Value).TotalSeconds;

                                }
                            }
                            var sslt = r["SRC_LOAD_START_TIME"];
                            if (sslt != System.DBNull.Value)
                            {
                                runModel.Source_Load_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(sslt));
                            }
                            var sslet = r["SRC_LOAD_END_TIME"];
                            if (sslet != System.DBNull.Value)
                            {
                                runModel.Source_Load_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(sslet));
                                if (runModel.Source_Load_startTime.HasValue)
                                {
                                    if (runModel.Source_Load_EndTime.HasValue)
                                        runModel.Source_Load_Duration = (runModel.Source_Load_EndTime.Value - runModel.Source_Load_startTime.Value).TotalSeconds;

                                }
                            }

                            var tslt = r["TGT_LOAD_START_TIME"];
                            if (tslt != System.DBNull.Value)
                            {
                                runModel.Target_Load_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(tslt));
                            }
                            var tslet = r["TGT_LOAD_END_TIME"];
                            if (tslet != System.DBNull.Value)
                            {
                                runModel.Target_Load_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(tslet));
                                if (runModel.Target_Load_EndTime.HasValue)
                                {
                                    if (runModel.Target_Load_startTime.HasValue)
                                        runModel.Target_Load_Duration = (runModel.Target_Load_EndTime.Value - runModel.Target_Load_startTime.Value).TotalSeconds;

                                }
                            }
                            // The compare stage uses the same start/end rule; its duration is the
                            // comparison's own time, separate from the extract and load stages.
                            var cst = r["COMPARE_START_TIME"];
                            if (cst != System.DBNull.Value)
                            {
                                runModel.DataCompare_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(cst));
                            }
                            var cet = r["COMPARE_END_TIME"];
                            if (cet != System.DBNull.Value)
                            {
                                runModel.DataCompare_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(cet));
                                if (runModel.DataCompare_EndTime.HasValue)
                                {
                                    if (runModel.DataCompare_startTime.HasValue)
                                        runModel.DataCompare_Duration = (runModel.DataCompare_EndTime.Value - runModel.DataCompare_startTime.Value).TotalSeconds;

                                }
                            }

                            // A DBNull column converts to an empty string, which leaves the
                            // property untouched rather than overwriting it with empty text.
                            string onlyinsrcdata = r["ONLY_IN_SRC_DATA"].ToString();
                            if (!string.IsNullOrEmpty(onlyinsrcdata))
                            {
                                runModel.ONLY_IN_SRC_Data = onlyinsrcdata;
                            }

                            string onlyintgtdata = r["ONLY_IN_TGT_DATA"].ToString();
                            if (!string.IsNullOrEmpty(onlyintgtdata))
                            {
                                runModel.ONLY_IN_TGT_Data = onlyintgtdata;
                            }

                            string matcheddata = r["MATCHED_DATA"].ToString();
                            if (!string.IsNullOrEmpty(matcheddata))
                            {
                                runModel.MATCHED_VAL_Data = matcheddata;
                            }

                            string diffdata = r["DATA_DIFF_DATA"].ToString();
                            if (!string.IsNullOrEmpty(diffdata))
                            {
                                runModel.KEY_DATA_DIFF_Data = diffdata;
                            }

                            string duplicateSource = r["DUPLICATE_SOURCE_DATA"].ToString();
                            if (!string.IsNullOrEmpty(duplicateSource))
                            {
                                runModel.DUPLICATE_SOURCE_DATA = duplicateSource;
                            }

                            string duplicateTarget = r["DUPLICATE_TARGET_DATA"].ToString();
                            if (!string.IsNullOrEmpty(duplicateTarget))
                            {
                                runModel.DUPLICATE_TARGET_DATA = duplicateTarget;
                            }

                            // MESSAGE must hold a byte array, decoded as UTF-8. Any other non-null
                            // type fails the cast, and the outer catch abandons the rest of the
                            // row.
                            var message = r["MESSAGE"];
                            if (message != System.DBNull.Value)
                            {
                                runModel.Message = Encoding.UTF8.GetString((byte[])message);
                            }

                            // The nested compare model is rebuilt from the same row and attached
                            // to the run model just before the loop exits.
                            DataCompareModel model_data = new DataCompareModel();
                            model_data.TestCaseId = runModel.TestCaseId;
                            model_data.Is_New = false;
                            string user = r["BICONN_ID_ONE_USER"].ToString();

                            // The BICONN_ID_ONE id is parsed before the try below, so a
                            // non-numeric value aborts the whole reload, while lookup failures
                            // inside the try are only logged.
                            int biconnid = int.Parse(r["BICONN_ID_ONE"].ToString());
                            try
                            {
                                // The search goes in this order: the connection for the stored id;
                                // then, in its user mapping, the entry whose ActualUserName equals
                                // the stored user and whose UserName equals the connection's
                                // UserName; then an entry whose UserName also equals the stored
                                // user. Either lookup may still leave BICONN_ID_ONE null.
                                BIModel biconn_data = TreeModelData.Instance.GetBIConnection(biconnid);
                                if (biconn_data != null)
                                {
                                    BIModelCollection umodel = TreeModelData.Instance.GetUserCollection(biconn_data.Mapping);
                                    model_data.BICONN_ID_ONE = umodel.Where(u => u.ActualUserName == user && u.UserName == biconn_data.UserName).FirstOrDefault();
                                    if(model_data.BICONN_ID_ONE == null)
                                    {
                                        model_data.BICONN_ID_ONE = umodel.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    // When the id matches no connection, the known BI connections
                                    // are scanned in Children order, and the first one whose
                                    // mapping holds the stored user under that connection's
                                    // UserName wins.
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        BIModelCollection umodel = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        // The same filter runs twice, first to test for a match
                                        // and then to take it, so the entry taken is the one that
                                        // was tested.
                                        if (umodel.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            model_data.BICONN_ID_ONE = umodel.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }                                        
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            // The second BI connection is resolved by the same search, using the
                            // BICONN_ID_TWO columns, and is likewise parsed outside its try.
                            string user_two = r["BICONN_ID_TWO_USER"].ToString();
                            int biconnid_two = int.Parse(r["BICONN_ID_TWO"].ToString());
                            try
                            {
                                BIModel biconn_data = TreeModelData.Instance.GetBIConnection(biconnid_two);
                                if (biconn_data != null)
                                {
                                    BIModelCollection umodel = TreeModelData.Instance.GetUserCollection(biconn_data.Mapping);
                                    model_data.BICONN_ID_TWO = umodel.Where(u => u.ActualUserName == user_two && u.UserName == biconn_data.UserName).FirstOrDefault();
                                    if (model_data.BICONN_ID_TWO == null)
                                    {
                                        model_data.BICONN_ID_TWO = umodel.Where(u => u.ActualUserName == user_two && u.UserName == user_two).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        BIModelCollection umodel = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (umodel.Where(u => u.ActualUserName == user_two && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            model_data.BICONN_ID_TWO = umodel.Where(u => u.ActualUserName == user_two && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }                                        
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // The target database id is parsed outside the try, so a bad value
                            // aborts the reload, while a lookup failure is logged and leaves
                            // DBCONN_ID_TWO unset.
                            int dbconn_id_two = int.Parse(r["DBCONN_ID_TWO"].ToString());
                            try
                            {
                                DBModel dbconn_tgt_data = TreeModelData.Instance.GetDBConnection(dbconn_id_two);
                                if (dbconn_tgt_data != null)
                                    model_data.DBCONN_ID_TWO = TreeModelData.Instance.GetDBConnection(dbconn_tgt_data.Id);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            // This parse still throws on a null or non-numeric value, so a bad
                            // DBCONN_ID_ONE aborts the row.
                            int dbconn_id_src = int.Parse(r["DBCONN_ID_ONE"].ToString());
                            // The source connection is assigned without the try and null check
                            // used for the target connection above.
                            model_data.DBCONN_ID_ONE = TreeModelData.Instance.GetDBConnection(dbconn_id_src);
                            

                            model_data.Source_Name = r["SOURCE_NAME"].ToString();
                            model_data.Source_Path = r["SOURCE_PATH"].ToString();
                            // Doubled single quotes stored in the path are collapsed, e.g. Q1''s
                            // Sales becomes Q1's Sales. An empty path, including one from a DBNull
                            // column, is left empty.
                            if (!string.IsNullOrEmpty(model_data.Source_Path))
                            {
                                model_data.Source_Path = model_data.Source_Path.Replace("''", "'");
                            }
                            // Target name and path follow the source handling, with the same quote
                            // collapsing.
                            model_data.Target_Name = r["TARGET_NAME"].ToString();
                            model_data.Target_Path = r["TARGET_PATH"].ToString();
                            if (!string.IsNullOrEmpty(model_data.Target_Path))
                            {
                                model_data.Target_Path = model_data.Target_Path.Replace("''", "'");
                            }
                            model_data.Source_Table_Name = r["SOURCE_TABLE_NAME"].ToString();
                            model_data.Target_Table_Name = r["TARGET_TABLE_NAME"].ToString();
                            // Both data columns share one row limit read from the MaxRowsCount
                            // setting. If that setting does not parse as an integer, TryParse
                            // leaves rowsCount at 0, which is passed on to the CSV reader
                            // unchanged.
                            var sData = r["SOURCE_DATA"];
                            int rowsCount = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsCount);
                            if (sData != DBNull.Value)
                            {
                                // The raw bytes are kept alongside a DataTable read from them with
                                // the .csv format hint and the shared row limit. A non-byte value
                                // in the column fails the cast and ends the reload in the outer
                                // catch.
                                model_data.Source_Data = (byte[])sData;
                                model_data.Source_DataTable = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(model_data.Source_Data, rowsCount, true, false, ".csv");
                            }
                            var tData = r["TARGET_DATA"];
                            if(tData != DBNull.Value)
                            {
                                model_data.Target_Data = (byte[])tData;
                                model_data.Target_DataTable = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(model_data.Target_Data, rowsCount, true, false, ".csv");                                
                            }
                            try
                            {
                                // Enum.Parse accepts a member name or a numeric string. An empty,
                                // missing or unknown name throws and falls back to
                                // multipleReportCompare, but an undefined number such as 99 parses
                                // without error and is kept.
                                model_data.Compare_Type = (DataValidationTypes)(Enum.Parse(typeof(DataValidationTypes), r["TC_COMPARE_TYPE"].ToString()));
                            }
                            catch
                            {
                                model_data.Compare_Type = DataValidationTypes.multipleReportCompare;
                            }
                            try
                            {
                                // The same parsing rule applies here, with BI_Report as the
                                // fallback test case type.
                                model_data.TC_Type = (DataCompareTypes)(Enum.Parse(typeof(DataCompareTypes), r["TC_TYPE"].ToString()));
                            }
                            catch
                            {
                                model_data.TC_Type = DataCompareTypes.BI_Report;
                            }
                            // A DBNull column gives an empty string and is skipped. A byte array's
                            // ToString is its non-empty type name, so the check passes and the
                            // bytes are decoded as UTF-8. Each query column below uses the same
                            // test.
                            if (!string.IsNullOrEmpty(r["SOURCE_PARAMETERS"].ToString()))
                            {
                                model_data.Source_Parameters = Encoding.UTF8.GetString((byte[])r["SOURCE_PARAMETERS"]);
                            }
                            if (!string.IsNullOrEmpty(r["TARGET_PARAMETERS"].ToString()))
                            {
                                model_data.Target_Parameters = Encoding.UTF8.GetString((byte[])r["TARGET_PARAMETERS"]);
                            }
                            if (!string.IsNullOrEmpty(r["TARGET_QUERY"].ToString()))
                            {
                                model_data.Target_Query = Encoding.UTF8.GetString((byte[])r["TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                model_data.Only_In_Src_Query = Encoding.UTF8.GetString((byte[])r["ONLY_IN_SRC_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                model_data.Only_In_Target_Query = Encoding.UTF8.GetString((byte[])r["ONLY_IN_TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["DATA_DIFF_QUERY"].ToString()))
                            {
                                model_data.Data_Diff_Query = Encoding.UTF8.GetString((byte[])r["DATA_DIFF_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["MATCHED_DATA_QUERY"].ToString()))
                            {
                                model_data.Matched_Data_Query = Encoding.UTF8.GetString((byte[])r["MATCHED_DATA_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                model_data.DuplicateQuerySource = Encoding.UTF8.GetString((byte[])r["DUPLICATE_SOURCE_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(r["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                model_data.DuplicateQueryTarget = Encoding.UTF8.GetString((byte[])r["DUPLICATE_TARGET_QUERY"]);
                            }
                            try
                            {
                                // The same Enum.Parse fallback rule applies, defaulting the model
                                // type to PowerBIOnline.
                                model_data.Model_type = (BIModelType)(Enum.Parse(typeof(BIModelType), r["MODEL_TYPE"].ToString()));
                            }
                            catch
                            {
                                model_data.Model_type = BIModelType.PowerBIOnline;
                            }
                            try
                            {
                                // Description and disposition are decoded as UTF-16
                                // (Encoding.Unicode), unlike the UTF-8 fields above. Any failure,
                                // including a non-byte value, is ignored and leaves the text
                                // unset.
                                var desc = r["DESCRIPTION"];
                                if (desc != System.DBNull.Value)
                                {
                                    model_data.Description = System.Text.Encoding.Unicode.GetString((byte[])desc);
                                }
                            }
                            catch { }
                            try
                            {
                                var desp = r["DISPOSITION"];
                                if (desp != System.DBNull.Value)
                                {
                                    runModel.Disposition = System.Text.Encoding.Unicode.GetString((byte[])desp);
                                }
                            }
                            catch { }
                            // Only Db_BigDataSelfJoin opens the row and its child grid; every
                            // other type is shown collapsed, including the BI_Report fallback.
                            if (model_data.TC_Type == DataCompareTypes.Db_BigDataSelfJoin)
                            {
                                runModel.IsExpanded = true;
                                runModel.ShowChildGrid = true;
                            }
                            else
                            {
                                runModel.IsExpanded = false;
                                runModel.ShowChildGrid = false;
                            }
                            runModel.Model = model_data;
                            // Leaving after the first row means extra rows from the procedure are
                            // never read.
                            break;

                        }
                    }
                    // Closes the command before the using block disposes of it. When an exception
                    // jumps to the catch, this call is skipped and only disposal runs.
                    Common.Data.DB.Close(query);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged, not rethrown, so a caller can tell a failed reload from an
                // empty one only by inspecting the returned model.
                Logger4Net.WriteException(ex);
            }
            return runModel;
        }

        /// <summary>
        /// Deletes one run through DELETE_TESTPLAN_RUNS and returns nothing. Failures, including a
        /// null model or repository, are only logged, so the caller cannot tell whether anything
        /// was deleted.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(DataCompareHistoryModel selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand query = Common.Data.DB.CreateProcedure(database, "DELETE_TESTPLAN_RUNS"))
                {
                    query.SetParameter("V_ID", selectedRun.Id);
                    // The condition string and the meaning of V_ID go together: Selected with a
                    // run id here, ALL with a test plan id in RemoveAllTestPlanRuns.
                    query.SetParameter("V_CONDITIONSTRING", "Selected");
                    query.ExecuteNonQuery();
                    Common.Data.DB.Close(query);
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes every run of a test plan through the same procedure, with the same
        /// register-then-lookup order and the same log-only error handling as
        /// RemoveSelectedTestPlanRun.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand query = Common.Data.DB.CreateProcedure(database, "DELETE_TESTPLAN_RUNS"))
                {
                    query.SetParameter("V_ID", testPlan.Id);
                    // ALL pairs with the test plan id passed as V_ID above.
                    query.SetParameter("V_CONDITIONSTRING", "ALL");
                    query.ExecuteNonQuery();
                    Common.Data.DB.Close(query);
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs PROC_EXECUTE_DC_QUERIES for one test case run, passing the test case id, the run id
        /// and rowscount. The database comes from the repository of the run's first BI connection,
        /// so that connection must already be resolved; a run reloaded with BICONN_ID_ONE left null
        /// throws here, and the error is only logged.
        /// </summary>
        public static void ExecuteDifferenceQueries(TestPlan testPlan, DataCompareRunModel runModel, int rowscount)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(runModel.Model.BICONN_ID_ONE.Repository);
                Database database = DBManager.Databases[runModel.Model.BICONN_ID_ONE.Repository.Display_name];
                using (DbCommand query = Common.Data.DB.CreateProcedure(database, "PROC_EXECUTE_DC_QUERIES"))
                {
                    query.SetParameter("V_TC_ID", runModel.TestCaseId);
                    query.SetParameter("V_TC_RUN_ID", runModel.Id);
                    // rowscount is passed to the procedure as given, without any range check.
                    query.SetParameter("V_RowsCount", rowscount);
                    query.ExecuteNonQuery();
                    Common.Data.DB.Close(query);
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
