/*
 * Writes report test-case run results to the repository database of a BI model through stored
 * procedures, and provides two UI pieces of the run-history view model.
 * ReportSaveResultToRunHistory inserts a run through INSERT_REPORT_TC_RUN and stores the run id
 * the procedure returns in runResult.TcRunId. ReportUpdateTestCaseRun later rewrites that same row
 * through UPDATE_REPORT_TC_RUN, keyed by that id, so the insert has to run first. Both methods
 * bind almost the same parameter set from a ReportRunModel, write back defaulted timestamps into
 * it, and log and swallow every exception. ReportViewErrorMessageCommand is a lazily built
 * command, and CreateExcelDifferences opens a modal window that shows benchmark, result and
 * difference data side by side.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using Telerik.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Data;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Views;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Backing field for ReportViewErrorMessageCommand; it stays null until the property getter
        /// is first read and then holds the single command for this instance.
        /// </summary>
        private DelegateCommand _ReportViewErrorMessageCommand;

        /// <summary>
        /// Inserts one report run row and copies the run id returned by the procedure into
        /// runResult.TcRunId. Any failure, including a connection, binding or parse error, is
        /// logged and swallowed, so callers cannot tell failure from success except by TcRunId
        /// keeping its old value.
        /// </summary>
        public static void ReportSaveResultToRunHistory(ReportRunModel runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                // Applied before any parameter is bound, so every value converted to text below is
                // converted after this call.
                ConfigurationHelper.SetCultureSettings();
                // Registers the model's repository, then reads it back from DBManager.Databases by
                // its Display_name; the lookup depends on AddDatabase storing it under that key.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "INSERT_REPORT_TC_RUN"))
                {
                    DbCommandExtensions.SetParameter(cmd, "V_TP_ID", testPlan.Id);
                    DbCommandExtensions.SetParameter(cmd, "V_TP_NAME", testPlan.Name);
                    DbCommandExtensions.SetParameter(cmd, "V_TC_ID", runResult.Model.TestCaseId);
                    DbCommandExtensions.SetParameter(cmd, "V_TP_RUN_ID", runResult.TestplanRunId);
                    DbCommandExtensions.SetParameter(cmd, "V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    DbCommandExtensions.SetParameter(cmd, "V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    // Enum statuses and difference flags are bound as their int values, so
                    // reordering or renumbering those enums changes what is stored.
                    DbCommandExtensions.SetParameter(cmd, "V_RUN_STATUS", (int)runResult.RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_RESULT_DATA", runResult.TargetData);

                    // A null StartTime or EndTime is replaced by the current time and written back
                    // into runResult, so the caller sees the defaults too. Each is checked on its
                    // own: a null start with an end already set becomes now, which can fall after
                    // that end.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }

                    DbCommandExtensions.SetParameter(cmd, "V_START_TIME", runResult.StartTime);
                    DbCommandExtensions.SetParameter(cmd, "V_END_TIME", runResult.EndTime);
                    DbCommandExtensions.SetParameter(cmd, "V_MESSAGE", runResult.Message);
                    DbCommandExtensions.SetParameter(cmd, "V_DIFFERENCES", (int)runResult.Differences);
                    DbCommandExtensions.SetParameter(cmd, "V_FORMAT", runResult.Model.SelectedFormat);

                    // Run settings XML is bound as UTF-16 bytes (Encoding.Unicode, two bytes per
                    // character here, so "abc" becomes 6 bytes); an empty or null string is bound
                    // as null instead of an empty byte array.
                    if (!string.IsNullOrEmpty(runResult.Model.RunSettings_Xml))
                    {
                        DbCommandExtensions.SetParameter(cmd, "V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    }
                    else
                    {
                        DbCommandExtensions.SetParameter(cmd, "V_RUN_SETTINGS", null);
                    }

                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_RUN_STATUS", (int)runResult.ReportXML_RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_RS_DATA", runResult.ReportXML_TargetData);
                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_DIFFERENCES", (int)runResult.ReportXML_Differences);

                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_RUN_STATUS", (int)runResult.LogQuery_RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_RS_DATA", runResult.LogQuery_TargetData);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_DIFFERENCES", (int)runResult.LogQuery_Differences);

                    DbCommandExtensions.SetParameter(cmd, "V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    DbCommandExtensions.SetParameter(cmd, "V_CATALOG_BENCHMARK_DATA", runResult.Model.ReportXML_benchmarkData);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGICAL_BENCHMARK_DATA", runResult.Model.LogQuery_benchmarkData);


                    // The flag is bound as its ToString text, not as a number.
                    DbCommandExtensions.SetParameter(cmd, "V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());


                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    // Each comparison category below binds a status, a count and an optional data
                    // payload; a null payload is bound explicitly as null so the parameter is
                    // still present on the command.
                    if(runResult.ONLY_IN_SRC_Data!=null)
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_DATA", null);

                    // The comparison queries are bound as UTF-8 bytes, unlike the run settings,
                    // disposition and parameter data, which use UTF-16; whatever reads these
                    // columns back must decode each with the matching encoding. For example, "abc"
                    // gives 3 bytes here and 6 bytes there.
                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TARGET_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_QUERY", null);

                    // An empty table name is sent as null.
                    DbCommandExtensions.SetParameter(cmd, "V_SOURCE_TABLE_NAME", string.IsNullOrEmpty(runResult.Source_Table_Name) ? null : runResult.Source_Table_Name);
                    // Same rule for the target table name: an empty string becomes null.
                    DbCommandExtensions.SetParameter(cmd, "V_TARGET_TABLE_NAME", string.IsNullOrEmpty(runResult.Target_Table_Name) ? null : runResult.Target_Table_Name);

                    // Seeds the run id parameter with 0; after ExecuteNonQuery its value is read
                    // back and becomes TcRunId, so the procedure is expected to set it.
                    DbCommandExtensions.SetParameter(cmd, "V_TC_RUN_ID", 0);

                    

                    // Disposition text is bound as UTF-16 bytes, or as null when it is empty.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                        DbCommandExtensions.SetParameter(cmd, "V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DISPOSITION", null);

                    DbCommandExtensions.SetParameter(cmd, "V_MARKUPS_DATA", runResult.TargetMarksData);
                    DbCommandExtensions.SetParameter(cmd, "V_FILTERS_DATA", runResult.TargetFiltersData);
                    DbCommandExtensions.SetParameter(cmd, "V_FILTERS_BM_DATA", runResult.Model.FiltersData);

                    // Serialization errors for the parameter collection are swallowed;
                    // parameterString then stays empty and V_PARAMS_DATA is bound as null, so the
                    // row is still written, just without parameter data.
                    string parameterString = string.Empty;
                    try
                    {
                        parameterString = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.TargetParametersCollection);
                    }
                    catch
                    {

                    }
                    // The serialized parameters use UTF-16 bytes, like the run settings.
                    if (!string.IsNullOrEmpty(parameterString))
                        DbCommandExtensions.SetParameter(cmd, "V_PARAMS_DATA", Encoding.Unicode.GetBytes(parameterString));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_PARAMS_DATA", null);
                    // The parent run id, properties and metadata are sent only on insert; the
                    // update method does not bind them, so they keep the values stored here.
                    DbCommandExtensions.SetParameter(cmd, "V_PARENT_RUNID", runResult.Parent_RunId);
                    // Properties and RunMetaData are stored as JSON text; a null object serializes
                    // to the text "null" rather than a database null.
                    DbCommandExtensions.SetParameter(cmd, "V_PROPERTIES", Newtonsoft.Json.JsonConvert.SerializeObject(runResult.Properties));
                    DbCommandExtensions.SetParameter(cmd, "V_META_DATA", Newtonsoft.Json.JsonConvert.SerializeObject(runResult.RunMetaData));

                    // The insert runs only after every parameter is bound.
                    cmd.ExecuteNonQuery();
                    // int.Parse on the text of the returned value throws if the procedure leaves
                    // it null or non-numeric; the catch below logs that, and TcRunId then keeps
                    // its previous value even though the row may already be inserted.
                    runResult.TcRunId = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    // Reached only when execution and parsing succeed; on an exception control
                    // jumps to the catch, and the using block still disposes the command.
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                // Logging is the only reaction to failure; nothing is rethrown or returned.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rewrites an existing run row, identified by runResult.TcRunId, with the current state of
        /// runResult. It needs a TcRunId set by a successful ReportSaveResultToRunHistory; with a
        /// default id the procedure receives no real row id. Failures are logged and swallowed as
        /// in the insert.
        /// </summary>
        public static void ReportUpdateTestCaseRun(ReportRunModel runResult, BIModel model,TestPlan testPlan)
        {
            try
            {
                // Same setup as the insert: culture settings first, then register and look up the
                // repository by Display_name.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "UPDATE_REPORT_TC_RUN"))
                {
                    // Unlike the insert, the run id is an input here and is not read back
                    // afterwards.
                    DbCommandExtensions.SetParameter(cmd, "V_TC_RUN_ID", runResult.TcRunId);
                    DbCommandExtensions.SetParameter(cmd, "V_TP_ID", testPlan.Id);
                    DbCommandExtensions.SetParameter(cmd, "V_TP_NAME", testPlan.Name);
                    DbCommandExtensions.SetParameter(cmd, "V_TC_ID", runResult.Model.TestCaseId);
                    DbCommandExtensions.SetParameter(cmd, "V_TP_RUN_ID", runResult.TestplanRunId);
                    DbCommandExtensions.SetParameter(cmd, "V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    DbCommandExtensions.SetParameter(cmd, "V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    DbCommandExtensions.SetParameter(cmd, "V_RUN_STATUS", (int)runResult.RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_RESULT_DATA", runResult.TargetData);

                    // Timestamps are defaulted and written back into runResult exactly as in the
                    // insert, so a run first saved without times and then updated gets a new "now"
                    // only for values that are still null.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }

                    DbCommandExtensions.SetParameter(cmd, "V_START_TIME", runResult.StartTime);
                    DbCommandExtensions.SetParameter(cmd, "V_END_TIME", runResult.EndTime);
                    DbCommandExtensions.SetParameter(cmd, "V_MESSAGE", runResult.Message);
                    DbCommandExtensions.SetParameter(cmd, "V_DIFFERENCES", (int)runResult.Differences);
                    DbCommandExtensions.SetParameter(cmd, "V_FORMAT", runResult.Model.SelectedFormat);

                    // The encoding and null rules below match the insert: UTF-16 for run settings,
                    // disposition and parameter data, UTF-8 for queries, and null for empty
                    // strings or missing payloads. The two methods have to be changed together to
                    // keep stored columns decodable.
                    if (!string.IsNullOrEmpty(runResult.Model.RunSettings_Xml))
                    {
                        DbCommandExtensions.SetParameter(cmd, "V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    }
                    else
                    {
                        DbCommandExtensions.SetParameter(cmd, "V_RUN_SETTINGS", null);
                    }

                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_RUN_STATUS", (int)runResult.ReportXML_RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_RS_DATA", runResult.ReportXML_TargetData);
                    DbCommandExtensions.SetParameter(cmd, "V_REPORTXML_DIFFERENCES", (int)runResult.ReportXML_Differences);

                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_RUN_STATUS", (int)runResult.LogQuery_RunStatus);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_RS_DATA", runResult.LogQuery_TargetData);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGQUERY_DIFFERENCES", (int)runResult.LogQuery_Differences);



                    DbCommandExtensions.SetParameter(cmd, "V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    DbCommandExtensions.SetParameter(cmd, "V_CATALOG_BENCHMARK_DATA", runResult.Model.ReportXML_benchmarkData);
                    DbCommandExtensions.SetParameter(cmd, "V_LOGICAL_BENCHMARK_DATA", runResult.Model.LogQuery_benchmarkData);



                    // Bound as text, as in the insert.
                    DbCommandExtensions.SetParameter(cmd, "V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());


                    // Each category again binds status, count and a data payload that is null when
                    // absent.
                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    if (runResult.ONLY_IN_SRC_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TGT_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null)
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_DATA", null);

                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_DATA", null);

                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_SRC_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_ONLY_IN_TARGET_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DATA_DIFF_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_MATCHED_DATA_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_SOURCE_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DUPLICATE_TARGET_QUERY", null);

                    // Empty table names are sent as null, so an update cannot clear a table name
                    // that was stored earlier.
                    DbCommandExtensions.SetParameter(cmd, "V_SOURCE_TABLE_NAME", string.IsNullOrEmpty(runResult.Source_Table_Name) ? null : runResult.Source_Table_Name);
                    DbCommandExtensions.SetParameter(cmd, "V_TARGET_TABLE_NAME", string.IsNullOrEmpty(runResult.Target_Table_Name) ? null : runResult.Target_Table_Name);

                    // Disposition is bound as UTF-16 bytes, or as null when empty.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                        DbCommandExtensions.SetParameter(cmd, "V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_DISPOSITION", null);

                    DbCommandExtensions.SetParameter(cmd, "V_MARKUPS_DATA", runResult.TargetMarksData);
                    DbCommandExtensions.SetParameter(cmd, "V_FILTERS_DATA", runResult.TargetFiltersData);
                    DbCommandExtensions.SetParameter(cmd, "V_FILTERS_BM_DATA", runResult.Model.FiltersData);

                    // A serialization failure leaves parameterString empty, which binds
                    // V_PARAMS_DATA as null, overwriting any parameter data stored by the insert.
                    string parameterString = string.Empty;
                    try
                    {
                        parameterString = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.TargetParametersCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(parameterString))
                        DbCommandExtensions.SetParameter(cmd, "V_PARAMS_DATA", Encoding.Unicode.GetBytes(parameterString));
                    else
                        DbCommandExtensions.SetParameter(cmd, "V_PARAMS_DATA", null);

                    // No output is read after the update; success and failure look the same to the
                    // caller apart from the log.
                    cmd.ExecuteNonQuery();
                    // Closed only on the success path; an exception skips this, though the using
                    // block still disposes the command.
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns one command per view model instance, created on the first read and reused
        /// afterwards; it invokes ReportViewErrorMessageAction.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ReportViewErrorMessageCommand
        {
            get
            {
                // The null check makes creation lazy; the getter has no locking, so it relies on
                // being read from one thread, as UI bindings normally are.
                if (_ReportViewErrorMessageCommand == null)
                {
                    _ReportViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ReportViewErrorMessageAction);
                }

                return _ReportViewErrorMessageCommand;
            }
        }

        /// <summary>
        /// Shows the three text inputs in an ExcelDifferencesView inside a modal RadWindow and
        /// returns only after the user closes it.
        /// </summary>
        private void CreateExcelDifferences(string benchmark, string result, string diff)
        {
            // Fixed 900 by 700 size; the window is owned by the application's main window and
            // centred on it, so it stays above that window.
            RadWindow rw = new RadWindow();
            rw.Height = 700;
            rw.Width = 900;
            rw.Owner = Application.Current.MainWindow;
            rw.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The view fills the window so it resizes with it; the three strings are passed
            // through unchanged.
            ExcelDifferencesView excedifview = new ExcelDifferencesView(benchmark, result, diff);
            excedifview.HorizontalAlignment = HorizontalAlignment.Stretch;
            excedifview.VerticalAlignment = VerticalAlignment.Stretch;
            rw.Content = excedifview;

            // ShowDialog blocks the caller until the window closes, so code after a call to this
            // method runs only after the user has dismissed the differences view.
            rw.ShowDialog();
        }

    }
}
