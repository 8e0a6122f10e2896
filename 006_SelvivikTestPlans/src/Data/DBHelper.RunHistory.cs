/*
 * Saves Power BI test case run results to the repository database and reads them back as run
 * history, run models, run settings and page validation flags. Each database path first applies
 * culture settings, registers the model's repository with DBManager and looks the database up by
 * its display name before it creates a stored procedure command. Writing walks a run and then its
 * child runs; reading turns result rows back into objects, and a column that is missing or
 * unparsable leaves a default value. Exceptions are logged through Logger4Net and not rethrown, so
 * callers get partial or default results instead of errors.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Data;
using Selvivik.Common.Configuration;
using System.Text;
using Selvivik.Common.Logging;
using System.IO;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {

        /// <summary>
        /// Writes one run result, and then each of its children, through the UPDATE_POWERBI_TC_RUN
        /// procedure. The test plan supplies the plan id and name, and the model supplies only the
        /// repository connection; everything else comes from runResult. The caller's object is
        /// changed: a missing start or end time is filled in on runResult itself.
        /// </summary>
        public static void UpdateTestCaseRun(PBITestCaseBaseRunModel runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                // Culture settings are applied before any parameter is bound, so dates and numbers
                // are converted under the same culture that the readers below use.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                // The lookup key is the repository's display name, so it must match the name under
                // which AddDatabase registered the repository just above.
                Selvivik.Common.Data.Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand sp = db.CreateProcedure("UPDATE_POWERBI_TC_RUN"))
                {
                    sp.SetParameter("44, bc0g", runResult.TcRunId);
                    sp.SetParameter("V_TP_ID", testPlan.Id);
                    sp.SetParameter("V_TP_NAME", testPlan.Name);

                    sp.SetParameter("V_TC_ID", runResult.Model.TestCaseId);
                    sp.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    sp.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    sp.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    sp.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    sp.SetParameter("V_FINAL_RUN_STATUS", (int)runResult.final_runStatus);
                    sp.SetParameter("V_RESULT_DATA", runResult.TargetData);
                    // Start and end times are nullable here. A run with no recorded times is
                    // stored with the current local time, and that value also stays on runResult
                    // after the call.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    sp.SetParameter("V_START_TIME", runResult.StartTime);
                    sp.SetParameter("V_END_TIME", runResult.EndTime);
                    sp.SetParameter("V_MESSAGE", runResult.Message);
                    sp.SetParameter("V_DIFFERENCES", (int)runResult.Differences);
                    // Run settings XML is stored as UTF-16 bytes (Encoding.Unicode), while the
                    // generated queries further down use UTF-8. Anything that decodes these blobs
                    // must use the matching encoding. An empty or null string is stored as a
                    // database null rather than as an empty blob.
                    if (!string.IsNullOrEmpty(runResult.Model.RunSettings_Xml))
                    {
                        sp.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    }
                    else
                    {
                        sp.SetParameter("V_RUN_SETTINGS", null);
                    }
                    sp.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    // The flag is stored as text, "True" or "False". GetReportRunModel reads it
                    // back with Boolean.Parse, so the two formats must stay compatible.
                    sp.SetParameter("V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());
                    sp.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    sp.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);

                    // Each result group (only in source, only in target, key differences, matched
                    // values, duplicates) is saved as a status code, a row count and an optional
                    // data payload. A missing payload is sent as a database null.
                    if (runResult.ONLY_IN_SRC_Data != null)
                    {
                        sp.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        sp.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }

                    sp.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    sp.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);

                    if (runResult.ONLY_IN_TGT_Data != null)
                    {
                        sp.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        sp.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }

                    sp.SetParameter("V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    sp.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);

                    if (runResult.KEY_DATA_DIFF_Data != null)
                    {
                        sp.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        sp.SetParameter("V_DATA_DIFF_DATA", null);
                    }

                    sp.SetParameter("V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    sp.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);

                    if (runResult.MATCHED_VAL_Data != null)
                    {
                        sp.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    }
                    else
                    {
                        sp.SetParameter("V_MATCHED_DATA", null);
                    }

                    sp.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    sp.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                    {
                        sp.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        sp.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }
                    sp.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    sp.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                    {
                        sp.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        sp.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }
                    // The queries that produced each result group are stored as UTF-8 bytes, and
                    // only when they are non-empty. For example, an empty Only_In_Src_Query
                    // becomes null instead of a zero-length blob.
                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                    {
                        sp.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    }
                    else
                    {
                        sp.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                    {
                        sp.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    }
                    else
                    {
                        sp.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                    {
                        sp.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    }
                    else
                    {
                        sp.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                    {
                        sp.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    }
                    else
                    {
                        sp.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                    {
                        sp.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    }
                    else
                    {
                        sp.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                    {
                        sp.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    }
                    else
                    {
                        sp.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }

                    // Table names are never sent as null; a missing name is sent as an empty
                    // string. GetReportRunModel sets a table name only when the stored value is
                    // non-empty, so an empty name reads back as unset.
                    if (!string.IsNullOrEmpty(runResult.Source_Table_Name))
                    {
                        sp.SetParameter("V_SOURCE_TABLE_NAME", runResult.Source_Table_Name);
                    }
                    else
                    {
                        sp.SetParameter("V_SOURCE_TABLE_NAME", string.Empty);
                    }
                    if (!string.IsNullOrEmpty(runResult.Target_Table_Name))
                    {
                        sp.SetParameter("V_TARGET_TABLE_NAME", runResult.Target_Table_Name);
                    }
                    else
                    {
                        sp.SetParameter("V_TARGET_TABLE_NAME", string.Empty);
                    }


                    sp.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    sp.SetParameter("V_BENCHMARKFILTERS_DATA", runResult.BenchmarkFiltersData);

                    sp.SetParameter("V_BENCHMARK_PAGE_LIST_DATA", runResult.BenchmarkPageListData);

                    sp.SetParameter("V_PAGE_LIST_DATA", runResult.TargetPageListData);

                    sp.SetParameter("V_VISUAL_LIST_DATA", runResult.TargetVisualListData);
                    sp.SetParameter("V_BENCHMARK_VISUAL_LIST_DATA", runResult.BenchmarkVisualListData);

                    sp.SetParameter("V_PARENT_RUNID", runResult.Parent_RunId);
                    sp.SetParameter("V_LOAD_TIME", runResult.LoadTime);
                    sp.SetParameter("V_RLS_USER_LIST", runResult.RLSUserList);

                    sp.ExecuteNonQuery();
                    DB.Close(sp);
                }
                // Children are saved only after the parent's procedure has run. If the parent's
                // call throws, the catch below skips every child. Each child call has its own try,
                // so one child that fails does not stop its siblings, and grandchildren are
                // handled by the same recursion.
                foreach (PBITestCaseBaseRunModel child in runResult.Children)
                {
                    UpdateTestCaseRun(child, model, testPlan);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller gets no sign that a run was not
                // saved.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the run summaries of one test plan through GET_T_TESTPLAN_RUN, one
        /// PBITestCaseRunHistory per row. The collection is created before the try, so the method
        /// always returns a collection. It is empty on an early failure and holds the rows read so
        /// far if a later row fails.
        /// </summary>
        public static PBITestCaseRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            var run = new PBITestCaseRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand sp = db.CreateProcedure("GET_T_TESTPLAN_RUN"))
                {
                    sp.SetParameter("V_TP_ID", testPlan.Id);
                    // The procedure's result is materialised into a DataSet. The first table is
                    // taken as the result rows and any further tables are ignored.
                    DataSet set = db.CreateCachedDataSet(sp, "Result");


                    DataTable resultData = set.Tables[0];
                    if (resultData != null)
                    {
                        foreach (DataRow row in resultData.Rows)
                        {
                            var record = new PBITestCaseRunHistory();
                            // These columns are parsed with int.Parse on their string form. A
                            // database null becomes an empty string and throws, which ends the
                            // whole load at that row through the outer catch. Rows read before it
                            // are still returned.
                            record.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            record.TP_Id = int.Parse(row["TP_ID"].ToString());
                            record.TP_Name = row["TP_NAME"].ToString();
                            // The run time is passed through TreeModelData's ParseRequestDate
                            // before it is stored, the same conversion GetReportRunModel applies
                            // to its timestamps.
                            record.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            record.RunType = int.Parse(row["TP_TYPE"].ToString());
                            record.Total = int.Parse(row["TOTAL_TC"].ToString());
                            record.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // Warning is filled from the FAILED_TC column.
                            record.Warning = int.Parse(row["FAILED_TC"].ToString());
                            record.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            record.Error = int.Parse(row["ERROR_TC"].ToString());
                            record.Status = (PBIEStatus)int.Parse(row["STATUS"].ToString());
                            record.RunUser = row["RUN_USER"].ToString();
                            // The ALM columns are read in their own try blocks, so a result set
                            // without them still loads. A missing ALM_Status or ALM_Message
                            // becomes an empty string, and a missing ALM_Run_Id becomes "0".
                            try
                            {
                                record.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());

                            }
                            catch
                            {
                                record.ALM_Status = string.Empty;
                            }
                            try
                            {
                                
                                record.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                record.ALM_Message = string.Empty;
                            }
                            try
                            {

                                record.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                record.ALM_Run_Id = "0";
                            }
                            run.Add(record);
                        }
                    }
                    DB.Close(sp);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return run;
        }

        /// <summary>
        /// Builds a run model from one result row. Required columns are parsed directly, optional
        /// columns in separate try blocks that fall back to defaults. If a required column fails,
        /// the outer catch logs the error and the partly filled record is still returned, with
        /// every field after the failing one left at its default.
        /// </summary>
        private static PBITestCaseBaseRunModel GetReportRunModel(DataRow row)
        {
            var record = new PBITestCaseBaseRunModel();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                record.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                record.TestCaseId =
                    int.Parse(row["TC_ID"].ToString());
                record.TestplanRunId =
                    int.Parse(row["TP_RUN_ID"].ToString());
                record.RunStatus =
                    (RunStatus)int.Parse(row["RUN_STATUS"].ToString());
                // Rows without a usable FINAL_RUN_STATUS fall back to the plain run status, so the
                // final status always has a value.
                try
                {
                    record.final_runStatus =
                    (RunStatus)int.Parse(row["FINAL_RUN_STATUS"].ToString());
                }
                catch
                {
                    record.final_runStatus = record.RunStatus;
                }
                int parentRunId = 0;
                // TryParse turns a null or non-numeric PARENT_RUNID into 0. For example, a DBNull
                // value gives the string "", the parse fails, and the run reads as having no
                // parent.
                int.TryParse(row["PARENT_RUNID"].ToString(), out parentRunId);
                record.Parent_RunId = parentRunId;

                try
                {
                    record.Name = row["NAME"].ToString();
                }
                catch
                {
                    record.Name = string.Empty;
                }
                try
                {
                    record.Visual_Type = row["VISUAL_TYPE"].ToString();
                }
                catch
                {
                    record.Visual_Type = string.Empty;
                }
                try
                {
                    record.Visual_Title = row["VISUAL_TITLE"].ToString();
                }
                catch
                {
                    record.Visual_Title = string.Empty;
                }



                // Timestamps are converted only when the column is not DBNull. Otherwise StartTime
                // and EndTime keep their default values, unlike UpdateTestCaseRun, which fills
                // missing times with the current time.
                var val = row["START_TIME"];

                if (!val.Equals(DBNull.Value))
                {
                    record.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(val));
                }

                val = row["END_TIME"];
                if (!val.Equals(DBNull.Value))
                {
                    record.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(val));
                }

                val = row["MESSAGE"];
                // A database null in MESSAGE is a DBNull, not null, and DBNull's string form is
                // empty, so this still gives an empty string.
                record.Message = val == null ? string.Empty : val.ToString();

                try
                {
                    // Enum.Parse accepts the enum member name or its numeric string. Anything
                    // else, including a missing column, falls back to POWERBICLIENT.
                    record.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                }
                catch
                {
                    record.ModelType = BIModelType.POWERBICLIENT;
                }
                record.TestCaseId = int.Parse(row["TC_ID"].ToString());
                // The connection id and user are parsed but not stored on the record. A
                // non-numeric BI_CONN_ID still throws and sends the method to the outer catch.
                int BIConnectionId = int.Parse(row["BI_CONN_ID"].ToString());
                var BIUser = row["BI_USER"].ToString();
                try
                {
                    // Benchmark load time stays unset when the column is null and becomes 0.0 when
                    // it is missing or not a number. LOAD_TIME is parsed without a null check, so
                    // a null load time also ends as 0.0.
                    var val1 = row["BENCHMARKLOADTIME"];
                    if (!val1.Equals(DBNull.Value))
                    {
                        record.BenchmarkLoadTime = double.Parse(row["BENCHMARKLOADTIME"].ToString());
                    }
                }
                catch (Exception)
                {
                    record.BenchmarkLoadTime = 0.0;
                }
                try
                {
                    record.LoadTime = double.Parse(row["LOAD_TIME"].ToString());
                }
                catch
                {
                    record.LoadTime = 0.0;
                }
           
                val = row["BENCHMARK_STARTTIME"];
                if (!val.Equals(DBNull.Value))
                {
                    record.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(val));
                }

                val = row["BENCHMARK_ENDTIME"];
                if (!val.Equals(DBNull.Value))
                {
                    record.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(val));
                }
                try
                {
                    record.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                }
                catch
                {
                    record.ModelType = BIModelType.POWERBICLIENT;
                }
                // DIFFERENCES is parsed without a fallback. A null or missing value aborts the
                // rest of the row through the outer catch.
                record.Differences =
                    (RunStatus)int.Parse(row["DIFFERENCES"].ToString());

                try
                {
                    // This reads the "True"/"False" text written by UpdateTestCaseRun. Any other
                    // text leaves the flag false.
                    record.IgnoreDataDifferences = Boolean.Parse(row["IGNORE_DATA_DIFF"].ToString());
                }
                catch
                {
                    record.IgnoreDataDifferences = false;
                }
                // Data validation related status 
                try
                {
                    record.ONLY_IN_SRC_STATUS =
                   (RunStatus)int.Parse(row["ONLY_IN_SRC_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.ONLY_IN_TGT_STATUS =
                   (RunStatus)int.Parse(row["ONLY_IN_TGT_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.KEY_DATA_DIFF_STATUS =
                   (RunStatus)int.Parse(row["DATA_DIFF_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.MATCHED_VAL_STATUS =
                   (RunStatus)int.Parse(row["MATCHED_DATA_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.DUPLICATE_SOURCE_STATUS =
                   (RunStatus)int.Parse(row["DUPLICATE_SOURCE_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.DUPLICATE_TARGET_STATUS =
                   (RunStatus)int.Parse(row["DUPLICATE_TARGET_STATUS"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.ONLY_IN_SRC_Count = int.Parse(row["ONLY_IN_SRC_CNT"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.ONLY_IN_TGT_Count = int.Parse(row["ONLY_IN_TGT_CNT"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.KEY_DATA_DIFF_Count = int.Parse(row["DATA_DIFF_CNT"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.MATCHED_VAL_Count = int.Parse(row["MATCHED_DATA_CNT"].ToString());
                }
                catch
                {
                }
                try
                {
                    record.DUPLICATE_SOURCE_CNT = int.Parse(row["DUPLICATE_SOURCE_CNT"].ToString());
                }
                catch
                {
                }

                try
                {
                    record.DUPLICATE_TARGET_CNT = int.Parse(row["DUPLICATE_TARGET_CNT"].ToString());
                }
                catch
                {
                }
                // Result payloads are read as strings and set only when non-empty, so a null
                // column leaves the property at its default.
                var val3 = row["ONLY_IN_SRC_DATA"].ToString();
                if (!string.IsNullOrEmpty(val3))
                {
                    record.ONLY_IN_SRC_Data = val3;
                }
                var val4 = row["ONLY_IN_TGT_DATA"].ToString();
                if (!string.IsNullOrEmpty(val4))
                {
                    record.ONLY_IN_TGT_Data = val4;
                }
                var val5 = row["MATCHED_DATA"].ToString();
                if (!string.IsNullOrEmpty(val5))
                {
                    record.MATCHED_VAL_Data = val5;
                }
                var val6 = row["DATA_DIFF_DATA"].ToString();
                if (!string.IsNullOrEmpty(val6))
                {
                    record.KEY_DATA_DIFF_Data = val6;
                }
                var val7= row["DUPLICATE_SOURCE_DATA"].ToString();
                if (!string.IsNullOrEmpty(val7))
                {
                    record.DUPLICATE_SOURCE_DATA = val7;
                }
                var val8 = row["DUPLICATE_TARGET_DATA"].ToString();
                if (!string.IsNullOrEmpty(val8))
                {
                    record.DUPLICATE_TARGET_DATA = val8;
                }

                // This is the counterpart of the empty-string rule in UpdateTestCaseRun: an empty
                // stored name leaves the property unset.
                if (!string.IsNullOrEmpty(row["SOURCE_TABLE_NAME"].ToString()))
                {
                    record.Source_Table_Name = row["SOURCE_TABLE_NAME"].ToString();
                }

                if (!string.IsNullOrEmpty(row["TARGET_TABLE_NAME"].ToString()))
                {
                    record.Target_Table_Name = row["TARGET_TABLE_NAME"].ToString();
                }


                try
                {
                    // DESCRIPTION holds bytes decoded as UTF-16. A null column is skipped, and a
                    // value that is not a byte array fails the cast and is silently ignored.
                    var val12 = row["DESCRIPTION"];
                    if (!val12.Equals(DBNull.Value))
                    {
                        record.Description = Encoding.Unicode.GetString((byte[])val12);
                    }
                }
                catch
                {
                }
                try
                {
                    var val1 = row["RLS_USER_LIST"];
                    if (!val1.Equals(DBNull.Value))
                    {
                        record.RLSUserList = row["RLS_USER_LIST"].ToString();
                    }
                }
                catch (Exception)
                {
                    record.RLSUserList = string.Empty;
                }
                try
                {
                    // Mapping details are read only for POWERBICLIENT runs. A bad
                    // MAPPING_CONNECTIONID skips only the connection lookup, while a missing
                    // MAPPING_REPORT column also skips the workspace name.
                    if (record.ModelType.Equals(BIModelType.POWERBICLIENT))
                    {
                        try
                        {
                            record.Mapping_ConnectionId = int.Parse(row["MAPPING_CONNECTIONID"].ToString());
                            record.Mapping_Connection = TreeModelData.Instance.GetBIConnection(record.Mapping_ConnectionId);
                        }
                        catch
                        {
                        }
                        record.Mapping_Name = row["MAPPING_REPORT"].ToString();
                        record.Mapping_WorkspaceName = row["MAPPING_WORKSPACE"].ToString();
                    }
                }
                catch
                {
                }
                try
                {
                    PBIResultDataType type = PBIResultDataType.Default;
                    // The parse ignores case. When it fails, TryParse writes the enum's zero value
                    // to type, replacing the Default set on the line above.
                    Enum.TryParse(row["DATA_RESULTSET"].ToString(), true, out type);
                    record.Data_ResultSet = type;
                }
                catch
                {
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return record;
        }

        /// <summary>
        /// Parses run settings XML into RunSettings entries, taking rows from the first table that
        /// DataSet.ReadXml infers. A null argument throws at Trim, is logged, and returns the empty
        /// collection. Whitespace-only input also returns it.
        /// </summary>
        public static RunSettingsCollection CreateRunSettings(string RunSettings_Xml)
        {
            RunSettingsCollection runSettings = new RunSettingsCollection();
            try
            {
                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    StringReader str = new StringReader(RunSettings_Xml);
                    DataSet ds = new DataSet();
                    ds.ReadXml(str);

                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow rw in ds.Tables[0].Rows)
                        {
                            // Id, Is_Integer, Column_Name and Var_Percentage are required. If any
                            // of them is missing or unparsable, the outer catch stops the loop and
                            // returns only the settings already added. Is_Integer and the other
                            // flags parse text such as "true" or "False".
                            RunSettings pv = new RunSettings()
                            {
                                Id = Convert.ToInt32(rw["Id"].ToString()),
                                Is_Integer = Convert.ToBoolean(rw["Is_Integer"].ToString()),
                                Column_Name = rw["Column_Name"].ToString(),
                                Var_Percentage = Convert.ToInt32(rw["Var_Percentage"].ToString())
                            };
                            // Is_Primary, Is_Mapped and SpecialisedColumnName are optional. When
                            // one is missing, the entry keeps that property's default and is still
                            // added.
                            try
                            {
                                pv.Is_Primary = Convert.ToBoolean(rw["Is_Primary"].ToString());
                            }
                            catch { }
                            try
                            {
                                pv.Is_Mapped = System.Convert.ToBoolean(rw["Is_Mapped"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                pv.SpecialisedColumnName = System.Convert.ToString(rw["SpecialisedColumnName"].ToString());
                            }
                            catch
                            {

                            }
                            runSettings.Add(pv);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return runSettings;
        }
        /// <summary>
        /// Sets HasPageValidationErrors when either stored JSON page list contains a page whose
        /// status is Error. The flag is only ever set to true here, never cleared. Null or empty
        /// byte arrays count as empty lists.
        /// </summary>
        private static void Get_Page_Validation_Status(PBITestCaseBaseRunModel runModel)
        {
            try
            {
                ObservableCollection<PageValidation> pagevallist = new ObservableCollection<PageValidation>();
                ObservableCollection<PageValidation> benchpagevallist = new ObservableCollection<PageValidation>();

                if (runModel.TargetPageListData != null && runModel.TargetPageListData.Length > 0)
                {
                    // The page lists are stored as UTF-8 JSON and deserialized into PageValidation
                    // collections. Because the two error counts are combined with OR below, which
                    // list lands in which variable does not change the result.
                    var list = Encoding.UTF8.GetString(runModel.TargetPageListData);
                    benchpagevallist = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(list);

                }
                if (runModel.BenchmarkPageListData != null && runModel.BenchmarkPageListData.Length > 0)
                {
                    var list = Encoding.UTF8.GetString(runModel.BenchmarkPageListData);
                    pagevallist = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(list);

                }
                // For example, a benchmark list with one Error page and a target list with none
                // gives counts of 1 and 0, so the flag is set.
                int Tp_page_out = pagevallist.Where(f => f.Status == Entities.RunStatus.Error).Count();
                int Bench_page_out = benchpagevallist.Where(f => f.Status == Entities.RunStatus.Error).Count();
                if (Tp_page_out > 0 || Bench_page_out > 0)
                {
                    runModel.HasPageValidationErrors = true;
                }

            }
            catch (Exception ex)
            {
                // A failure to decode or deserialize the JSON is logged and leaves the flag
                // unchanged.
                Logger4Net.WriteException(ex);
            }


        }
    }


}
