/*
 * Writes one finished data-compare test case run into the run history table of the repository that
 * belongs to the first BI connection. It resolves the connections from the run model, falling back
 * to the test plan's own connections when the run model holds an id of 0, and throws if a required
 * connection is missing. It then fills the INSERT_DC_TC_RUN procedure with run status,
 * per-category counts and data, timestamps, parameters, source and target data and ETL details,
 * and runs it. The run id the procedure hands back is stored on runResult.Id. Any exception is
 * logged and not rethrown, so callers see a failed save only as an unchanged Id.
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
using System.Data.Common;
using System.Globalization;
using System.Runtime.Serialization.Formatters;
using System.Text;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Mutates its input as a side effect: null timestamps on runResult are filled with
        /// DateTime.Now, and an ETL model's Children list is emptied before serialization.
        /// </summary>
        public static void SaveResultToRunHistory(DataCompareRunModel runResult, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // An id of 0 on the run model's first BI connection means the test plan's BIModel
                // is used instead, so the run model's path, name and user are logged at debug
                // level before that fallback.
                if (runResult.Model.BICONN_ID_ONE.Id == 0)
                    Logger4Net.Write(LogLevel.Debug, runResult.Model.Source_Path + " " + runResult.Model.BICONN_ID_ONE.Name + " " + runResult.Model.BICONN_ID_ONE.ActualUserName);

                // For example, a run model connection with Id 0 resolves to testPlan.BIModel; if
                // that is null or also has Id 0, the next check throws and the outer catch logs
                // it, so no row is inserted.
                BIModel oneModel = runResult.Model.BICONN_ID_ONE.Id == 0 ? testPlan.BIModel : runResult.Model.BICONN_ID_ONE;
                
                if (oneModel == null || oneModel.Id == 0)
                    throw new System.Exception("Save Pages - BI connection One model can not be null.");

                BIModel twoModel;
                DBModel dbModel;
                // The second side is resolved and checked according to the compare type: a BI
                // compare needs a second BI connection, a DB compare needs a DB connection, each
                // falling back to the test plan's model when the run model's id is 0.
                if (runResult.Model.TC_Type == DataCompareTypes.BI)
                {
                    if (runResult.Model.BICONN_ID_TWO.Id == 0)
                        Logger4Net.Write(LogLevel.Debug, runResult.Model.Target_Path + " " + runResult.Model.BICONN_ID_TWO.Name + " " + runResult.Model.BICONN_ID_TWO.ActualUserName);

                    twoModel = runResult.Model.BICONN_ID_TWO.Id == 0 ? testPlan.BIModelTwo : runResult.Model.BICONN_ID_TWO;

                    if (twoModel == null || twoModel.Id == 0)
                        throw new System.Exception("Save Pages - BI connection model can not be null.");
                }
                else if(runResult.Model.TC_Type == DataCompareTypes.DB)
                {
                    if (runResult.Model.DBCONN_ID_TWO.Id == 0)
                        Logger4Net.Write(LogLevel.Debug, runResult.Model.Target_Path + " " + runResult.Model.DBCONN_ID_TWO.Name + " " + runResult.Model.DBCONN_ID_TWO.Name);

                    dbModel = runResult.Model.DBCONN_ID_TWO.Id == 0 ? testPlan.DBModel : runResult.Model.DBCONN_ID_TWO;

                    if (dbModel == null || dbModel.Id == 0)
                        throw new System.Exception("Save Pages - DB connection model can not be null.");
                }
                // The repository is registered first so that the lookup by its display name on the
                // next line finds it; the history row goes to the first BI connection's repository
                // whatever the compare type.
                DBManager.AddDatabase(oneModel.Repository);
                Database database = DBManager.Databases[oneModel.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_DC_TC_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TC_ID", runResult.TestCaseId);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    // These ids come from the run model as given, not from the fallback models
                    // resolved above, so a connection that fell back to the test plan is recorded
                    // with id 0.
                    cmd.SetParameter("V_BICONN_ID_ONE", runResult.Model.BICONN_ID_ONE.Id);
                    cmd.SetParameter("V_BICONN_ID_ONE_USER", runResult.Model.BICONN_ID_ONE.ActualUserName);
                    // The second BI connection and both DB connections may be absent, depending on
                    // the compare type; a null connection is stored as id 0 and a null user name.
                    cmd.SetParameter("V_BICONN_ID_TWO", runResult.Model.BICONN_ID_TWO?.Id ?? 0);
                    cmd.SetParameter("V_BICONN_ID_TWO_USER", runResult.Model.BICONN_ID_TWO?.ActualUserName);
                    cmd.SetParameter("V_DBCONN_ID_ONE", runResult.Model.DBCONN_ID_ONE?.Id ?? 0);
                    cmd.SetParameter("V_DBCONN_ID_TWO", runResult.Model.DBCONN_ID_TWO?.Id ?? 0);

                    cmd.SetParameter("V_FORMAT", runResult.Model.DefaultFormat);


                    // Enum values are passed as their integer codes, so reordering the enum would
                    // change what existing history rows mean.
                    cmd.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    // The message is stored as UTF-8 bytes, while the disposition below uses
                    // UTF-16; "ab" becomes 2 bytes here but 4 bytes there, so readers must decode
                    // each column with its matching encoding.
                    if (!string.IsNullOrEmpty(runResult.Message))
                        cmd.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(runResult.Message));
                    else
                        cmd.SetParameter("V_MESSAGE", null);
                    if (!string.IsNullOrEmpty(testPlan.Settings))
                        cmd.SetParameter("V_RUN_SETTINGS", Encoding.UTF8.GetBytes(testPlan.Settings));
                    else
                        cmd.SetParameter("V_RUN_SETTINGS", null);


                    // Each result category (only in source, only in target, key data differences,
                    // matched values, duplicates in source and target) is saved as a status, a
                    // count and an optional data payload that becomes null when absent.
                    cmd.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    cmd.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);

                    if (runResult.ONLY_IN_SRC_Data != null)
                        cmd.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    else
                        cmd.SetParameter("V_ONLY_IN_SRC_DATA", null);

                    cmd.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    cmd.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                        cmd.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    else
                        cmd.SetParameter("V_ONLY_IN_TGT_DATA", null);

                    cmd.SetParameter("V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    cmd.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                        cmd.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    else
                        cmd.SetParameter("V_DATA_DIFF_DATA", null);

                    cmd.SetParameter("V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    cmd.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);

                    if (runResult.MATCHED_VAL_Data != null)
                        cmd.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    else
                        cmd.SetParameter("V_MATCHED_DATA", null);

                    cmd.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    cmd.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                        cmd.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    else
                        cmd.SetParameter("V_DUPLICATE_SOURCE_DATA", null);

                    cmd.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    cmd.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                        cmd.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    else
                        cmd.SetParameter("V_DUPLICATE_TARGET_DATA", null);

                    // Each missing start or end time is set to the current time on runResult
                    // itself, so the caller's object also carries the filled-in values after this
                    // call.
                    if (runResult.Source_Extract_startTime == null)
                        runResult.Source_Extract_startTime = DateTime.Now;
                    if (runResult.Source_extract_EndTime == null)
                        runResult.Source_extract_EndTime = DateTime.Now;
                    // Times are formatted with the invariant culture as "yyyy-MM-dd HH:mm:ss.fff",
                    // keeping three millisecond digits and dropping finer ticks, before
                    // ParseRequestDate turns the text into the parameter value.
                    cmd.SetParameter("V_SRC_EXT_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Extract_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_SRC_EXT_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_extract_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (runResult.Target_Extract_startTime == null)
                        runResult.Target_Extract_startTime = DateTime.Now;
                    if (runResult.Target_extract_EndTime == null)
                        runResult.Target_extract_EndTime = DateTime.Now;
                    cmd.SetParameter("V_TGT_EXT_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Extract_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_TGT_EXT_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_extract_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (runResult.Source_Load_startTime == null)
                        runResult.Source_Load_startTime = DateTime.Now;
                    if (runResult.Source_Load_EndTime == null)
                        runResult.Source_Load_EndTime = DateTime.Now;
                    cmd.SetParameter("V_SRC_LOAD_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Load_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_SRC_LOAD_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Source_Load_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (runResult.Target_Load_startTime == null)
                        runResult.Target_Load_startTime = DateTime.Now;
                    if (runResult.Target_Load_EndTime == null)
                        runResult.Target_Load_EndTime = DateTime.Now;
                    cmd.SetParameter("V_TGT_LOAD_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Load_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_TGT_LOAD_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Target_Load_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (runResult.StartTime == null)
                        runResult.StartTime = DateTime.Now;
                    if (runResult.EndTime == null)
                        runResult.EndTime = DateTime.Now;

                    cmd.SetParameter("V_RUN_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_RUN_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    if (runResult.DataCompare_startTime == null)
                        runResult.DataCompare_startTime = DateTime.Now;
                    if (runResult.DataCompare_EndTime == null)
                        runResult.DataCompare_EndTime = DateTime.Now;
                    cmd.SetParameter("V_COMPARE_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.DataCompare_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_COMPARE_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.DataCompare_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    // Passed as 0 here, and the value the procedure leaves in this parameter is
                    // read back after execution as the new run id.
                    cmd.SetParameter("V_TC_RUN_ID", 0);

                    // Disposition is encoded with Encoding.Unicode, which is UTF-16 little-endian,
                    // two bytes per character for most text.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    else
                        cmd.SetParameter("V_DISPOSITION", null);

                    // Markups and filters are passed as they are, with no null or empty check.
                    cmd.SetParameter("V_SOURCE_MARKUPS_DATA", runResult.Model.SourceMarksData);
                    cmd.SetParameter("V_TARGET_MARKUPS_DATA", runResult.Model.TargetMarksData);

                    cmd.SetParameter("V_SOURCE_FILTERS_DATA", runResult.Model.SourceFiltersData);
                    cmd.SetParameter("V_TARGET_FILTERS_DATA", runResult.Model.TargetFiltersData);

                    // Parameter collections are serialized to XML and stored as UTF-16 bytes; an
                    // empty result is stored as null.
                    string serializeDataStr;
                    // If serialization throws, the exception is dropped here and this parameter is
                    // not set in this block, and the save continues.
                    try
                    {
                        serializeDataStr = string.Empty;
                        serializeDataStr = XmlHelper.Serialize(runResult.Model.SourceParametersCollection);
                        if (!string.IsNullOrEmpty(serializeDataStr))
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", Encoding.Unicode.GetBytes(serializeDataStr));
                        else
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", null);
                    }
                    catch { }

                    // The same handling as the source parameters, applied to the target side.
                    try
                    {
                        serializeDataStr = string.Empty;
                        serializeDataStr = XmlHelper.Serialize(runResult.Model.TargetParametersCollection);
                        if (!string.IsNullOrEmpty(serializeDataStr))
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", Encoding.Unicode.GetBytes(serializeDataStr));
                        else
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", null);
                    }
                    catch { }

                    if (runResult.Model.Source_Data != null)
                        cmd.SetParameter("V_SOURCE_DATA", runResult.Model.Source_Data);
                    else
                        cmd.SetParameter("V_SOURCE_DATA", null);
                    if (runResult.Model.Target_Data != null)
                        cmd.SetParameter("V_TARGET_DATA", runResult.Model.Target_Data);
                    else
                        cmd.SetParameter("V_TARGET_DATA", null);

                    string etlRunTCDetails;
                    // When there is no ETL run model, or its serialization fails, an empty string
                    // is stored rather than null.
                    if(runResult.EtlRunModel != null)
                    {
                        try
                        {
                            // The cast uses "as", so a model of another type yields null and the
                            // Clear call throws, which the catch below turns into an empty string.
                            if(runResult.EtlRunModel.Model != null)
                                ((runResult.EtlRunModel.Model as ETLTestCaseModel)).Children.Clear();
                            // TypeNameHandling.Objects writes a $type entry for each object, with
                            // simple assembly names, so the JSON can later be read back into the
                            // same concrete types.
                            etlRunTCDetails = JsonConvert.SerializeObject(runResult.EtlRunModel, Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple });
                            cmd.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", etlRunTCDetails);
                        }
                        catch
                        {
                            cmd.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", string.Empty);
                        }
                    }
                    else
                        cmd.SetParameter("V_ETL_TESTCASE_RUN_DETAILS", string.Empty);

                    // The procedure must have set V_TC_RUN_ID by now; a null or non-numeric value
                    // makes the parse throw, which the outer catch logs, leaving runResult.Id
                    // unchanged.
                    cmd.ExecuteNonQuery();
                    runResult.Id = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex) {
                // All failures end here, including missing connections, database errors and parse
                // errors; they are logged and not rethrown.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
