/*
 * Saves the results of a finished data-compare test-case run and reads back the run history of a
 * test plan, both through stored procedures on the repository database of a BI connection.
 * UpdateTestCaseRun first resolves the source connection, and the target connection for
 * report-to-report or report-to-query compares. When the run model's connection Id is 0, it falls
 * back to the test plan's own models. It then binds every result count, payload and timestamp to
 * UPDATE_DC_TC_RUN and runs it against the source model's repository. LoadRunHistory calls
 * GET_T_TESTPLAN_RUN for one test plan and maps each returned row to a history model. Both methods
 * register the repository with DBManager before looking it up by display name, and both log
 * exceptions instead of rethrowing them.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        #region Methods

        /// <summary>
        /// Failures are written through Logger4Net.WriteException and the method returns normally,
        /// so a caller cannot tell a failed save from a successful one. The method also changes
        /// runResult: any unset timestamp is filled in, and the ETL model's children are cleared.
        /// </summary>
        public static void UpdateTestCaseRun(DataCompareRunModel runResult, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // An Id of 0 means the run model carries no usable first BI connection; its path,
                // name and user are logged at Error level before the fallback below. BICONN_ID_ONE
                // itself must not be null, because its Id is read without a check.
                if (runResult.Model.BICONN_ID_ONE.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Error, runResult.Model.Source_Path + " " + runResult.Model.BICONN_ID_ONE.Name + " " + runResult.Model.BICONN_ID_ONE.ActualUserName);
                }
                // For example, a run model whose BICONN_ID_ONE.Id is 0 uses testPlan.BIModel,
                // while one whose Id is 7 keeps its own connection.
                BIModel sourceModel = runResult.Model.BICONN_ID_ONE.Id == 0 ? testPlan.BIModel : runResult.Model.BICONN_ID_ONE;
                // Every compare type needs a resolved source, because the run is saved in its
                // repository. A missing source throws here, and the outer catch only logs it, so
                // nothing is saved.
                if (sourceModel == null || sourceModel.Id == 0)
                {
                    throw (new Exception("Save Pages - BI connection One model can not be null."));
                }

                BIModel targetModel = null;
                DBModel dbTargetModel = null;

                // A target is resolved and checked only for these two compare types. For any other
                // TC_Type, both targetModel and dbTargetModel stay null and no target check is
                // made.
                if (runResult.Model.TC_Type == DataCompareTypes.ReportToReport)
                {
                    if (runResult.Model.BICONN_ID_TWO.Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Error, runResult.Model.Target_Path + " " + runResult.Model.BICONN_ID_TWO.Name + " " + runResult.Model.BICONN_ID_TWO.ActualUserName);
                    }
                    // This uses the same fallback rule as the source, but the fallback is the
                    // plan's second BI model.
                    targetModel = runResult.Model.BICONN_ID_TWO.Id == 0 ? testPlan.BIModelTwo : runResult.Model.BICONN_ID_TWO;
                    if (targetModel == null || targetModel.Id == 0)
                    {
                        throw (new Exception("Save Pages - BI connection model can not be null."));
                    }
                }
                else if (runResult.Model.TC_Type == DataCompareTypes.ReportToQuery)
                {
                    if (runResult.Model.DBCONN_ID_TWO.Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Error, runResult.Model.Target_Path + " " + runResult.Model.DBCONN_ID_TWO.Name + " " + runResult.Model.DBCONN_ID_TWO.Name);
                    }
                    // For report-to-query compares, the target is a database connection, and the
                    // fallback is the plan's DBModel.
                    dbTargetModel = runResult.Model.DBCONN_ID_TWO.Id == 0 ? testPlan.DBModel : runResult.Model.DBCONN_ID_TWO;
                    if (dbTargetModel == null || dbTargetModel.Id == 0)
                    {
                        throw (new Exception("Save Pages - DB connection model can not be null."));
                    }
                }

                // The run is always written to the source model's repository, whatever the target
                // type. The lookup on the next line depends on AddDatabase having registered that
                // repository under its Display_name.
                DBManager.AddDatabase(sourceModel.Repository);
                Database sourceDB = DBManager.Databases[sourceModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(sourceDB, "UPDATE_DC_TC_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TC_ID", runResult.TestCaseId);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    // These are the run model's own connection Ids, not the resolved models. A run
                    // that fell back to the test plan's connections is therefore stored with 0
                    // here.
                    command.SetParameter("V_BICONN_ID_ONE", runResult.Model.BICONN_ID_ONE.Id);
                    command.SetParameter("V_BICONN_ID_ONE_USER", runResult.Model.BICONN_ID_ONE.ActualUserName);
                    // The second BI connection and both DB connections are read
                    // null-conditionally. A missing one is stored as Id 0 with a null user.
                    command.SetParameter("V_BICONN_ID_TWO", runResult.Model.BICONN_ID_TWO?.Id ?? 0);
                    command.SetParameter("V_BICONN_ID_TWO_USER", runResult.Model.BICONN_ID_TWO?.ActualUserName);
                    command.SetParameter("V_DBCONN_ID_ONE", runResult.Model.DBCONN_ID_ONE?.Id ?? 0);
                    command.SetParameter("V_DBCONN_ID_TWO", runResult.Model.DBCONN_ID_TWO?.Id ?? 0);
                    command.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    command.SetParameter("V_FORMAT", runResult.Model.DefaultFormat);
                    // The message is sent as UTF-8 bytes. A null or empty message is sent as null,
                    // not as a zero-length array.
                    if (!string.IsNullOrEmpty(runResult.Message))
                    {
                        command.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(runResult.Message));
                    }
                    else
                    {
                        command.SetParameter("V_MESSAGE", null);
                    }

                    // The test plan's settings text is stored with the run as UTF-8 bytes, or as
                    // null when it is empty.
                    if (!string.IsNullOrEmpty(testPlan.Settings))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.UTF8.GetBytes(testPlan.Settings));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }

                    // Each of the six result groups (only in source, only in target, key data
                    // differences, matched values, duplicate source, duplicate target) binds three
                    // parameters: its status as an int, its count, and its payload, which is
                    // passed unchanged or as null.
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    if (runResult.ONLY_IN_SRC_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }

                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }

                    command.SetParameter("V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }

                    command.SetParameter("V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null)
                    {
                        command.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }

                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }

                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }

                    // Each missing timestamp is set to the current time, and the value stays on
                    // runResult after the call. A run that never recorded source extraction
                    // therefore gets start and end times a moment apart, which shows a near-zero
                    // duration.
                    if (!runResult.Source_Extract_startTime.HasValue)
                    {
                        runResult.Source_Extract_startTime = DateTime.Now;

                    }

                    if (!runResult.Source_extract_EndTime.HasValue)
                    {
                        runResult.Source_extract_EndTime = DateTime.Now;
                    }
                    // Each time is formatted with the invariant culture to millisecond precision,
                    // so any finer fraction of a second is dropped. The text is then passed to
                    // ParseRequestDate, and the procedure receives its result.
                    command.SetParameter("V_SRC_EXT_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Extract_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_SRC_EXT_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_extract_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    // Target extraction, source and target load, the whole run and the compare
                    // step below all follow the same fill-then-format pattern.
                    if (!runResult.Target_Extract_startTime.HasValue)
                    {
                        runResult.Target_Extract_startTime = DateTime.Now;
                    }

                    if (!runResult.Target_extract_EndTime.HasValue)
                    {
                        runResult.Target_extract_EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_TGT_EXT_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Extract_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_TGT_EXT_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_extract_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (!runResult.Source_Load_startTime.HasValue)
                    {
                        runResult.Source_Load_startTime = DateTime.Now;
                    }

                    if (!runResult.Source_Load_EndTime.HasValue)
                    {
                        runResult.Source_Load_EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_SRC_LOAD_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Load_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_SRC_LOAD_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Load_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (!runResult.Target_Load_startTime.HasValue)
                    {
                        runResult.Target_Load_startTime = DateTime.Now;
                    }

                    if (!runResult.Target_Load_EndTime.HasValue)
                    {
                        runResult.Target_Load_EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_TGT_LOAD_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Load_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_TGT_LOAD_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Load_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    // These are the overall run start and end, kept separate from the per-phase
                    // extract, load and compare times.
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }

                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_RUN_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_RUN_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (!runResult.DataCompare_startTime.HasValue)
                    {
                        runResult.DataCompare_startTime = DateTime.Now;
                    }

                    if (!runResult.DataCompare_EndTime.HasValue)
                    {
                        runResult.DataCompare_EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_COMPARE_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.DataCompare_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_COMPARE_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.DataCompare_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    command.SetParameter("V_TC_RUN_ID", runResult.Id);

                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        // The disposition is encoded as UTF-16 (Encoding.Unicode), unlike the
                        // message and settings, which are UTF-8. Anything reading these columns
                        // must decode each one with its matching encoding.
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }

                    // Markup and filter data are bound as they are, with no null or empty
                    // handling.
                    command.SetParameter("V_SOURCE_MARKUPS_DATA", runResult.Model.SourceMarksData);
                    command.SetParameter("V_TARGET_MARKUPS_DATA", runResult.Model.TargetMarksData);
                    command.SetParameter("V_SOURCE_FILTERS_DATA", runResult.Model.SourceFiltersData);
                    command.SetParameter("V_TARGET_FILTERS_DATA", runResult.Model.TargetFiltersData);

                    string sourceData;
                    // If XmlHelper.Serialize throws, the empty catch skips this block, and
                    // V_SOURCE_PARAMS_DATA is never set on the command at all.
                    try
                    {
                        sourceData = string.Empty;
                        sourceData = XmlHelper.Serialize(runResult.Model.SourceParametersCollection);
                        if (!string.IsNullOrEmpty(sourceData))
                        {
                            // The serialized parameter XML is stored as UTF-16 bytes. An empty
                            // serialization is stored as null.
                            command.SetParameter("V_SOURCE_PARAMS_DATA", Encoding.Unicode.GetBytes(sourceData));
                        }
                        else
                        {
                            command.SetParameter("V_SOURCE_PARAMS_DATA", null);
                        }
                    }
                    catch
                    {

                    }

                    string targetData;
                    // This is the same handling for the target parameters. A serialization failure
                    // leaves V_TARGET_PARAMS_DATA unset.
                    try
                    {
                        targetData = string.Empty;
                        targetData = XmlHelper.Serialize(runResult.Model.TargetParametersCollection);
                        if (!string.IsNullOrEmpty(targetData))
                        {
                            command.SetParameter("V_TARGET_PARAMS_DATA", Encoding.Unicode.GetBytes(targetData));
                        }
                        else
                        {
                            command.SetParameter("V_TARGET_PARAMS_DATA", null);
                        }
                    }
                    catch
                    {

                    }

                    // The raw source and target data on the model are passed unchanged, or as null
                    // when absent.
                    if (runResult.Model.Source_Data != null)
                    {
                        command.SetParameter("V_SOURCE_DATA", runResult.Model.Source_Data);
                    }
                    else
                    {
                        command.SetParameter("V_SOURCE_DATA", null);
                    }

                    if (runResult.Model.Target_Data != null)
                    {
                        command.SetParameter("V_TARGET_DATA", runResult.Model.Target_Data);
                    }
                    else
                    {
                        command.SetParameter("V_TARGET_DATA", null);
                    }

                    if (runResult.EtlRunModel != null)
                    {
                        try
                        {
                            // Clearing Children changes the caller's ETL model and keeps the child
                            // nodes out of the stored JSON. If Model is not an ETLTestCaseModel,
                            // the as-cast yields null, Clear throws, and the catch below stores an
                            // empty string.
                            if (runResult.EtlRunModel.Model != null)
                            {
                                (runResult.EtlRunModel.Model as ETLTestCaseModel).Children.Clear();
                            }

                            // TypeNameHandling.Objects writes a type name into every JSON object,
                            // using simple assembly names. The stored details can then be
                            // deserialized back into their concrete types.
                            string json = JsonConvert.SerializeObject(runResult.EtlRunModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                            {
                                TypeNameHandling = TypeNameHandling.Objects,
                                TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
                            });

                            command.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", json);

                        }
                        catch
                        {
                            // A serialization failure is stored the same way as a run with no ETL
                            // model: as an empty string.
                            command.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", string.Empty);
                        }
                    }
                    else
                    {
                        command.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", string.Empty);
                    }

                    // The affected-row count is ignored. Success is judged only by the absence of
                    // an exception.
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns whatever rows were mapped before any failure. An error on the first row, or
        /// earlier, gives an empty collection. An error part-way through the rows gives the rows
        /// already added. The exception itself is only logged.
        /// </summary>
        public static DataCompareHistoryModelCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            DataCompareHistoryModelCollection res = new DataCompareHistoryModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The history is read from the repository of the model that was passed in. For
                // results to show up here, this should be the same repository that
                // UpdateTestCaseRun saved to, which is the resolved source model's.
                DBManager.AddDatabase(model.Repository);
                Database sourceDB = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(sourceDB, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table of the cached dataset is read. A result with no tables
                    // makes the index throw, and the outer catch handles it.
                    DataSet tp_ds = DB.CreateCachedDataSet(command, "Result");
                    DataTable dt = tp_ds.Tables[0];

                    if (dt != null)
                    {
                        DataCompareHistoryModel dcm;
                        foreach (DataRow dr in dt.Rows)
                        {
                            dcm = new DataCompareHistoryModel();
                            // Numeric columns are read as text and parsed with int.Parse. A DBNull
                            // gives an empty string, which throws a FormatException and ends the
                            // loop at that row.
                            dcm.Id = int.Parse(dr["TP_RUN_ID"].ToString());
                            dcm.TP_Id = int.Parse(dr["TP_ID"].ToString());
                            dcm.TP_Name = dr["TP_NAME"].ToString();
                            // Convert.ToString turns a DBNull run time into an empty string, and
                            // ParseRequestDate decides what that becomes.
                            dcm.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToString(dr["TP_RUNTIME"]));
                            dcm.RunType = int.Parse(dr["TP_TYPE"].ToString());
                            dcm.Total = int.Parse(dr["TOTAL_TC"].ToString());
                            dcm.Success = int.Parse(dr["SUCCESS_TC"].ToString());
                            // The FAILED_TC count is stored in the model's Warning field.
                            dcm.Warning = int.Parse(dr["FAILED_TC"].ToString());
                            dcm.TimedOut = int.Parse(dr["TIMEOUT_TC"].ToString());
                            dcm.Error = int.Parse(dr["ERROR_TC"].ToString());
                            // STATUS is cast straight to EStatus with no range check, so an
                            // unknown number becomes an unnamed enum value instead of an error.
                            dcm.Status = (EStatus)int.Parse(dr["STATUS"].ToString());
                            dcm.RunUser = dr["RUN_USER"].ToString();
                            res.Add(dcm);
                        }
                    }
                    // The command is closed after all rows are mapped, and the using block then
                    // disposes it.
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return res;
        }
        #endregion
    }
}
