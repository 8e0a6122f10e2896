/*
 * Persists a Power BI test case run and its nested child runs to the repository database through
 * stored procedures, and tests whether benchmark bytes hold HTML. SaveTestCaseRun binds the run's
 * fields to INSERT_POWERBI_TC_RUN, reads the new run id back, stamps it on each child as its
 * parent id and recurses. UpdateTestCaseRun binds a similar set to UPDATE_POWERBI_TC_RUN keyed on
 * the stored TcRunId, so a run is expected to be saved before it is updated. Both methods fill
 * missing start and end times on the run object itself, and they log exceptions instead of
 * rethrowing them. CheckForHtmlData reads a byte buffer as text and applies two prefix checks plus
 * a content check that applies to one BI software type only.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Web;
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using FontAwesome.WPF;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Saves the test case run.
        /// </summary>
        /// <param name="runResult">The run result.</param>
		
        public static void SaveTestCaseRun(PBITestCaseBaseRunModel runResult, BIModel model, TestPlan testPlan)
        {
            // The whole save, including the recursive child saves, sits inside this try, so a
            // failure is written to the log and the caller gets neither an exception nor any other
            // signal. When the parent insert fails, the loop over children is never reached and
            // none of them are stored. A failing child is caught inside its own recursive call, so
            // its siblings are still saved.
            try
            {
                // Runs before any parameter is bound, so whatever culture settings it applies are
                // already in force when dates, numbers and strings are converted below.
                ConfigurationHelper.SetCultureSettings();
                
                // The model argument is used only to register and find the repository database by
                // its Display_name. The BI connection id and user come from
                // runResult.Model.BIModel instead.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // The using block disposes the command even when binding or execution throws.
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_POWERBI_TC_RUN"))
                {
                    // Plan id and name come from the testPlan argument rather than from the run,
                    // so children saved through the recursion get the same plan values as their
                    // parent.
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", runResult.Model.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    command.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    command.SetParameter("V_RESULT_DATA", runResult.TargetData);

                    // Missing times are written onto the run object itself, so the caller sees the
                    // stamped values afterwards. When both are missing, each gets its own
                    // DateTime.Now call, so the end time can lie a few ticks after the start.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }

                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    // Differences and the status fields below are sent as integers through
                    // Convert.ToInt32, while UpdateTestCaseRun uses a direct (int) cast for the
                    // same parameters.
                    command.SetParameter("V_DIFFERENCES", (Convert.ToInt32(runResult.Differences)));
                    command.SetParameter("V_MODEL_TYPE", (runResult.ModelType).ToString());

                    // The run settings XML is stored as UTF-16 bytes from Encoding.Unicode, while
                    // the query texts further down use UTF-8. Code reading these columns back must
                    // decode each one with its matching encoding. Null and empty settings are both
                    // sent as null.
                    if (!string.IsNullOrEmpty(runResult.Model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }

                    command.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    // IgnoreDataDifferences is sent as its ToString text, not as a number.
                    command.SetParameter("V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());
                    // Each of the six result categories binds a status, a count and a data
                    // payload: ONLY_IN_SRC, ONLY_IN_TGT, KEY_DATA_DIFF, MATCHED_VAL,
                    // DUPLICATE_SOURCE and DUPLICATE_TARGET. A null payload is passed on as an
                    // explicit null.
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (Convert.ToInt32(runResult.ONLY_IN_SRC_STATUS)));
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    if (runResult.ONLY_IN_SRC_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }

                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (Convert.ToInt32(runResult.ONLY_IN_TGT_STATUS)));
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }

                    command.SetParameter("V_DATA_DIFF_STATUS", (Convert.ToInt32(runResult.KEY_DATA_DIFF_STATUS)));
                    command.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }

                    command.SetParameter("V_MATCHED_DATA_STATUS", (Convert.ToInt32(runResult.MATCHED_VAL_STATUS)));
                    command.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null)
                    {
                        command.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }

                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (Convert.ToInt32(runResult.DUPLICATE_SOURCE_STATUS)));
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }

                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (Convert.ToInt32(runResult.DUPLICATE_TARGET_STATUS)));
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }

                    // The six query texts are turned into UTF-8 bytes when present. A null or
                    // empty string is bound as null, so an empty query and a missing one look the
                    // same in the database.
                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }

                    // When a table name is empty, null is sent here. UpdateTestCaseRun sends
                    // string.Empty in that case instead.
                    if (!string.IsNullOrEmpty(runResult.Source_Table_Name))
                    {
                        command.SetParameter("V_SOURCE_TABLE_NAME", runResult.Source_Table_Name);
                    }
                    else command.SetParameter("V_SOURCE_TABLE_NAME", null);

                    if (!string.IsNullOrEmpty(runResult.Target_Table_Name))
                    {
                        command.SetParameter("V_TARGET_TABLE_NAME", runResult.Target_Table_Name);
                    }
                    else command.SetParameter("V_TARGET_TABLE_NAME", null);

                    // V_TC_RUN_ID is bound as 0 here. After ExecuteNonQuery, the procedure's value
                    // for it is read back as the new run id.
                    command.SetParameter("V_TC_RUN_ID", 0);
                    command.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    command.SetParameter("V_BENCHMARKFILTERS_DATA", runResult.BenchmarkFiltersData);
                    command.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    command.SetParameter("V_BENCHMARKFILTERS_DATA", runResult.BenchmarkFiltersData);
                    // The target and benchmark page and visual lists are bound as they are, with
                    // no null check, unlike the result payloads above.
                    command.SetParameter("V_PAGE_LIST_DATA", runResult.TargetPageListData);
                    command.SetParameter("V_BENCHMARK_PAGE_LIST_DATA", runResult.BenchmarkPageListData);
                    command.SetParameter("V_VISUAL_LIST_DATA", runResult.TargetVisualListData);
                    command.SetParameter("V_BENCHMARK_VISUAL_LIST_DATA", runResult.BenchmarkVisualListData);
                    // For a child, Parent_RunId was set by the parent's loop below just before
                    // this call. For a top-level run it holds whatever the caller left in it.
                    command.SetParameter("V_PARENT_RUNID", runResult.Parent_RunId);
                    // This branch tests the model's own ModelType and hard-casts the model to
                    // PBIVisual, so a model of that type that is not a PBIVisual throws
                    // InvalidCastException, which the outer catch logs. For visuals, V_NAME
                    // carries VisualId rather than Name. Other model types send an empty visual
                    // type and title.
                    if (runResult.Model.ModelType.Equals(BIModelType.Visual))
                    {
                        command.SetParameter("V_VISUAL_TYPE", ((PBIVisual)runResult.Model).VisualType);
                        command.SetParameter("V_VISUAL_TITLE", ((PBIVisual)runResult.Model).Title);
                        command.SetParameter("V_NAME", ((PBIVisual)runResult.Model).VisualId);
                    }
                    else
                    {
                        command.SetParameter("V_NAME", runResult.Model.Name);
                        command.SetParameter("V_VISUAL_TYPE", string.Empty);
                        command.SetParameter("V_VISUAL_TITLE", string.Empty);
                    }
                    // V_DATA_RESULTSET is bound only on this insert path, since UpdateTestCaseRun
                    // never sends it, so from this side it is written once per run.
                    command.SetParameter("V_DATA_RESULTSET", runResult.Model.Data_ResultSet.ToString());
                    command.SetParameter("V_LOAD_TIME", runResult.LoadTime);                    
                    command.SetParameter("V_RLS_USER_LIST", runResult.RLSUserList);
                    
                    // Unlike the visual branch, the mapping fields are chosen by the run's own
                    // ModelType. The cast uses as, so a Report run whose model is not a PBIReport
                    // yields null and then a NullReferenceException, which the outer catch logs.
                    // Non-report runs send empty strings and connection id 0.
                    if (runResult.ModelType.Equals(BIModelType.Report))
                    {
                        command.SetParameter("V_MAPPING_WORKSPACE", (runResult.Model as PBIReport).Mapping_WorkspaceName);
                        command.SetParameter("V_MAPPING_REPORT", (runResult.Model as PBIReport).Mapping_Name);
                        command.SetParameter("V_MAPPING_CONNECTIONID", (runResult.Model as PBIReport).Mapping_ConnectionId);
                    }
                    else
                    {
                        command.SetParameter("V_MAPPING_WORKSPACE", string.Empty);
                        command.SetParameter("V_MAPPING_REPORT", string.Empty);
                        command.SetParameter("V_MAPPING_CONNECTIONID", 0);
                    }

                    // int.Parse on the returned V_TC_RUN_ID text throws if the value comes back
                    // null or DBNull, whose text is empty. That exception jumps to the catch and
                    // skips the child saves.
                    command.ExecuteNonQuery();
                    runResult.TcRunId = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
                    // Reached only after a successful execution. If execution throws, the using
                    // block still disposes the command.
                    DB.Close(command);
                }

                // Children are saved strictly after the parent because each one needs the parent's
                // new TcRunId as its Parent_RunId. The recursion handles any depth, so a
                // grandchild gets its own parent's id in the same way.
                foreach (PBITestCaseBaseRunModel child in runResult.Children)
                {
                    child.Parent_RunId = runResult.TcRunId;
                    PBITestCaseBaseRunModel.SaveTestCaseRun(child, model, testPlan);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
		
		/// <summary>
        ///  Updates the test case run.
        /// </summary>
        /// <param name="runResult">The run result.</param>
        public static void UpdateTestCaseRun(PBITestCaseBaseRunModel runResult, BIModel model, TestPlan testPlan)
        {
            // As in SaveTestCaseRun, any exception is logged and swallowed. A failed parent update
            // means no child updates run, and each child's failure is contained in its own
            // recursive call.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                
				DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_POWERBI_TC_RUN"))
                {
                    // The row to change is picked by runResult.TcRunId, which SaveTestCaseRun
                    // filled from the insert. Here it is an input only and is never read back.
                    command.SetParameter("V_TC_RUN_ID", runResult.TcRunId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", runResult.Model.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    command.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    // V_FINAL_RUN_STATUS is sent only by the update, taken from final_runStatus
                    // alongside the regular RunStatus.
                    command.SetParameter("V_FINAL_RUN_STATUS", (int)runResult.final_runStatus);
                    command.SetParameter("V_RESULT_DATA", runResult.TargetData);                    
                    
                    // Because the insert already wrote any missing times back onto the run object,
                    // this only fills times that were cleared afterwards or that belong to a run
                    // that never went through SaveTestCaseRun.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }

                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_DIFFERENCES", (int)runResult.Differences);
                    
                    if (!string.IsNullOrEmpty(runResult.Model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }

                    command.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    // Here the benchmark filter data is bound next to the benchmark data, and it
                    // is bound once, while the target filters follow later with the page and
                    // visual lists.
                    command.SetParameter("V_BENCHMARKFILTERS_DATA", runResult.BenchmarkFiltersData);
                    command.SetParameter("V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());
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

                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.Source_Table_Name))
                    {
                        command.SetParameter("V_SOURCE_TABLE_NAME", runResult.Source_Table_Name);
                    }
                    else
                    {
                        command.SetParameter("V_SOURCE_TABLE_NAME", string.Empty);
                    }

                    if (!string.IsNullOrEmpty(runResult.Target_Table_Name))
                    {
                        command.SetParameter("V_TARGET_TABLE_NAME", runResult.Target_Table_Name);
                    }
                    else
                    {
                        command.SetParameter("V_TARGET_TABLE_NAME", string.Empty);
                    }
					
                    // This call passes no values for the visual type, title, name,
                    // V_DATA_RESULTSET or mapping parameters that the insert sends.
                    command.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    command.SetParameter("V_PAGE_LIST_DATA", runResult.TargetPageListData);
                    command.SetParameter("V_BENCHMARK_PAGE_LIST_DATA", runResult.BenchmarkPageListData);
                    command.SetParameter("V_BENCHMARK_VISUAL_LIST_DATA", runResult.BenchmarkVisualListData);
                    command.SetParameter("V_VISUAL_LIST_DATA", runResult.TargetVisualListData);
                    command.SetParameter("V_PARENT_RUNID", runResult.Parent_RunId);
                    command.SetParameter("V_LOAD_TIME", runResult.LoadTime);
                    command.SetParameter("V_RLS_USER_LIST", runResult.RLSUserList);

                    // No output parameter is read after execution, since the run id is already
                    // known.
                    command.ExecuteNonQuery();                   

                    DB.Close(command);
                }

                // Children are updated with their existing Parent_RunId, which this loop does not
                // reassign, unlike the save loop.
                foreach (PBITestCaseBaseRunModel child in runResult.Children)
                {
                    PBITestCaseBaseRunModel.UpdateTestCaseRun(child, model, testPlan);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
		
		/// <summary>
		/// Decodes the buffer as text with StreamReader's default UTF-8 reading, where a byte-order
		/// mark, if present, picks the encoding. The data counts as HTML when the trimmed text
		/// starts with "&lt;!DOCTYPE" or "&lt;taskResponse". For BISoftware.MICROSTRATEGY
		/// connections only, it also counts when CheckHtml.ContainsHTML accepts the text. A null
		/// array makes the MemoryStream constructor throw ArgumentNullException, which this method
		/// does not catch.
		/// </summary>
		private bool CheckForHtmlData(byte[] benchmarkData)
        {
            bool ishtml = false;

            // Disposing the reader also disposes the MemoryStream it wraps.
            using (StreamReader reader = new StreamReader(new MemoryStream(benchmarkData)))
            {
                string benchmarkDataReadAsString = reader.ReadToEnd();

                // Trim runs before each test, so leading spaces or line breaks do not hide the
                // prefix; for example, "  <taskResponse ...>" returns true. The prefix tests are
                // case-sensitive, so "<!doctype html>" can only pass through the ContainsHTML
                // check. ContainsHTML runs only when both prefixes fail and the software type
                // matches, because || and && short-circuit.
                if (benchmarkDataReadAsString.Trim().StartsWith("<!DOCTYPE") 
                    || benchmarkDataReadAsString.Trim().StartsWith("<taskResponse") 
                    || (this.Model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY && CheckHtml.ContainsHTML(benchmarkDataReadAsString.ToString().Trim())))
                {
                    ishtml = true;
                }
            }

            // An empty buffer reads as an empty string, which matches neither prefix, so it
            // returns false for any software type other than BISoftware.MICROSTRATEGY.
            return ishtml;
        }
    }
}
