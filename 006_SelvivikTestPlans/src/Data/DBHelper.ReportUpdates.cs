/*
 * Writes Power BI test case rows back to the database through the UPDATE_POWERBI_TEST_CASES stored
 * procedure, as part of the partial DBHelper class. Execute_Update_Parameters fills a
 * caller-supplied update command from one test case, test plan and connection model and runs it,
 * or hands new test cases (no positive id) to Assign_Parameters with the insert command.
 * UpdateReports1 picks a connection model, builds and runs its own procedure command for an
 * unsaved test case, then walks the case's children, sending existing ones to UpdateReports and
 * new ones to SaveReports. Both methods log failures instead of rethrowing, and both fill missing
 * benchmark times on the model itself.
 */
using System;
using System.Data.Common;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {

        /// <summary>
        /// Saved cases are skipped entirely. The caller owns both commands: this method sets
        /// parameters and opens the update command's connection, but it neither creates nor
        /// disposes either command.
        /// </summary>
        private static void Execute_Update_Parameters(PBITestCaseBase model,DbCommand command, DbCommand InsertCommand,TestPlan testPlan,BIModel connModel)
        {
            if (!model.IsSaved)
            {
                // A positive TestCaseId means the row already exists and is updated; zero or
                // negative ids take the insert path in the else branch.
                if (model.TestCaseId > 0)
                {
                    // Any failure while setting parameters or executing, including a bad cast
                    // further down, is logged and swallowed, so the caller carries on with its
                    // next case and never sees the error.
                    try
                    {
                        command.SetParameter("V_TC_ID", model.TestCaseId);
                        command.SetParameter("V_TP_ID", testPlan.Id);
                        command.SetParameter("V_TP_NAME", testPlan.Name);
                        // V_REPORT_PATH is always sent as an empty string on this path.
                        command.SetParameter("V_REPORT_PATH", string.Empty);
                        command.SetParameter("V_CONN_ID", connModel.Id);
                        command.SetParameter("V_USER_NAME", connModel.UserName);
                        command.SetParameter("V_ACCESS", (int)model.Access);
                        command.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);

                        // Run settings XML is stored as UTF-16 bytes from Encoding.Unicode, two
                        // bytes per char, so "<a/>" becomes 8 bytes; a null or empty string sends
                        // a null parameter instead of a zero-length array.
                        if (!string.IsNullOrEmpty(model.RunSettings_Xml))
                        
                        {
                            command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(model.RunSettings_Xml));
                        }
                        else
                        {
                            command.SetParameter("V_RUN_SETTINGS", null);
                        }
                        // Missing times are filled with the current local time on the model
                        // itself, so the caller's object keeps these values after the call, and a
                        // case with neither time gets start and end values only a tick or so
                        // apart.
                        if (!model.BenchmarkStartTime.HasValue)
                        {
                            model.BenchmarkStartTime = DateTime.Now;
                        }
                        if (!model.BenchmarkEndTime.HasValue)
                        {
                            model.BenchmarkEndTime = DateTime.Now;
                        }
                        command.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                        command.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                        command.SetParameter("V_MESSAGE", model.Message);
                        command.SetParameter("V_FINAL_STATUS", (int)model.final_status);
                        command.SetParameter("V_MODEL_TYPE", model.ModelType.ToString());
                        command.SetParameter("V_TC_ID", model.TestCaseId);
                        command.SetParameter("V_GROUP_ID", model.GroupId);
                        command.SetParameter("V_REPORT_ID", model.ReportId);
                        command.SetParameter("V_PAGE_ID", model.PageId);
                        command.SetParameter("V_VISUAL_ID", model.VisualId);
                        command.SetParameter("V_DATASET_ID", model.DatasetId);
                        // Flags are sent as their ToString text rather than as numeric or bit
                        // values.
                        command.SetParameter("V_IS_MISSING", model.IsMissing.ToString());
                        
                        command.SetParameter("V_GET_REPORT_PDF", model.Get_Report_PDF.ToString());
                        command.SetParameter("V_GET_PAGE_PDF", model.Get_Page_PDF.ToString());

                        command.SetParameter("V_GET_REPORT_FILTERS", model.Get_Report_Filters.ToString());
                        command.SetParameter("V_COMPARE_REPORT_FILTERS", model.Compare_Report_Filters.ToString());
                        command.SetParameter("V_GET_PAGE_FILTERS", model.Get_Page_Filters.ToString());
                        command.SetParameter("V_COMPARE_PAGE_FILTERS", model.Compare_Page_Filters.ToString());
                        command.SetParameter("V_GET_VISUAL_FILTERS", model.Get_Visual_Filters.ToString());
                        command.SetParameter("V_GET_VISUAL_DATA", model.Get_Visual_Data.ToString());
                        command.SetParameter("V_COMP_VISUAL_LIST", model.Comp_Visual_List.ToString());
                        command.SetParameter("V_COMP_PAGE_LIST", model.Comp_Page_List.ToString());
                        command.SetParameter("V_COMPARE_VISUAL_FILTERS", model.Compare_Visual_Filters.ToString());
                        command.SetParameter("V_PAGE_LIST_JSON", model.Page_List_Json);
                        command.SetParameter("V_VISUAL_LIST_JSON", model.Visual_List_Json);
                        // Visual test cases supply title and visual type and use VisualId as
                        // V_NAME; the hard cast throws InvalidCastException if a model reports
                        // PowerBIvisuals but is not a PBIVisual, which the catch below logs. Other
                        // types send an empty title and type and their own Name.
                        if (model.ModelType.Equals(BIModelType.PowerBIvisuals))
                        {
                            command.SetParameter("V_TITLE", ((PBIVisual)model).Title);
                            command.SetParameter("V_VISUALTYPE", (model as PBIVisual).VisualType);
                            command.SetParameter("V_NAME", (model as PBIVisual).VisualId);
                        }
                        else
                        {
                            command.SetParameter("V_TITLE", string.Empty);
                            command.SetParameter("V_VISUALTYPE", string.Empty);
                            command.SetParameter("V_NAME", model.Name);
                        }
                        command.SetParameter("V_FILTERS_DATA", model.FiltersData);
                        command.SetParameter("V_USERROLES_DATA", model.UsersList);
                        command.SetParameter("V_FILTERS_EDITED", model.FilterDataEdited.ToString());
                        command.SetParameter("V_SLICERS_DATA", model.SlicersData);
                        if (!string.IsNullOrEmpty(model.Description))
                        {
                            command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                        }
                        else
                        {
                            command.SetParameter("V_DESCRIPTION", null);
                        }
                        command.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());
                        // V_REFRESH_REPORTDATA is always sent as 0 here.
                        command.SetParameter("V_REFRESH_REPORTDATA", 0);
                        command.SetParameter("V_PARENT_ID", model.Parent_Id);
                        command.SetParameter("V_EMBED_URL", model.EmbedUrl);
                        command.SetParameter("V_WEB_URL", model.WebUrl);
                        command.SetParameter("V_LOAD_TIME", model.LoadTime);
                        command.SetParameter("V_NOOFUSERS", model.NoOfUsers);
                        // The filter table list is serialized to JSON and sent as UTF-8 bytes;
                        // Json.NET turns a null list into the text null, so this parameter always
                        // receives a byte array.
                        command.SetParameter("V_FILTERSTABLELIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model.FilterTableList)));
                        // Only report test cases carry bookmark data; the as-cast yields null for
                        // a model that claims PBI_Reports but is not a PBIReport, and the
                        // resulting NullReferenceException lands in the catch. Others send an
                        // empty bookmark and the literal "False", the same text a false bool gives
                        // from ToString.
                        if (model.ModelType.Equals(BIModelType.PBI_Reports))
                        {
                            command.SetParameter("V_BOOKMARKDATA", (model as PBIReport).BookmarkData);
                            command.SetParameter("V_APPLY_BOOKMARK", (model as PBIReport).ApplyBookmark.ToString());
                        }
                        else
                        {
                            command.SetParameter("V_BOOKMARKDATA", string.Empty);
                            command.SetParameter("V_APPLY_BOOKMARK", "False");
                        }
                        // The connection is opened only after every parameter is set, so a failure
                        // while building parameters never opens it.
                        DB.OpenConnection(command);
                        command.ExecuteNonQuery();                       
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        Logger4Net.Write(LogLevel.Warn, model.Name + " Update Failed: " + ex.Message);
                    }
                }
                else
                {
                    // New test cases are passed, together with the insert command, to
                    // Assign_Parameters.
                    Assign_Parameters(model, InsertCommand, testPlan, connModel);
                }
            }
        }

        /// <summary>
        /// Updates one test case, then recurses into its children through UpdateReports and
        /// SaveReports, passing the caller's bIModel down rather than the connection chosen here.
        /// Unlike Execute_Update_Parameters it creates, runs and disposes its own command, and
        /// sends a narrower parameter set: no dataset id, page PDF, visual data, page or visual
        /// list JSON, user roles, load time, user count, filter table list or bookmark values.
        /// </summary>
        public static void UpdateReports1(TestPlan testPlan, BIModel bIModel, PBITestCaseBase model)
        {
            try
            {
                // Culture settings are applied first, before any value is formatted or sent.
                ConfigurationHelper.SetCultureSettings();
                if (model.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Debug, model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                // The model's own connection wins when its Id is nonzero; otherwise the bIModel
                // argument is used. Example: model.BIModel.Id 0 and bIModel.Id 7 give connection
                // 7; model.BIModel.Id 3 gives 3 whatever bIModel holds.
                var conn = model.BIModel.Id == 0 ? bIModel : model.BIModel;
                // A missing or unsaved connection throws, but the outer catch only logs it, so the
                // method returns quietly and no children are processed. A null model.BIModel fails
                // earlier, at the Id check above, with the same outcome.
                if (conn == null || conn.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }
                // Saved cases skip the database write but still fall through to the children loop.
                if (!model.IsSaved)
                {                    
                    // The repository is registered with DBManager before the lookup, since the
                    // Databases indexer is keyed by that repository's Display_name.
                    DBManager.AddDatabase(conn.Repository);
                    var database = DBManager.Databases[conn.Repository.Display_name];
                    // The using block disposes the command even when execution throws.
                    using (var command = DB.CreateProcedure(database, "UPDATE_POWERBI_TEST_CASES"))
                    {
                        command.SetParameter("V_TC_ID", model.TestCaseId);
                        command.SetParameter("V_TP_ID", testPlan.Id);
                        command.SetParameter("V_TP_NAME", testPlan.Name);
                        command.SetParameter("V_REPORT_PATH", string.Empty);
                        command.SetParameter("V_CONN_ID", conn.Id);
                        command.SetParameter("V_USER_NAME", conn.UserName);
                        command.SetParameter("V_ACCESS", (int)model.Access);
                        command.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);

                        if (!string.IsNullOrEmpty(model.RunSettings_Xml))

                        {
                            command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(model.RunSettings_Xml));
                        }
                        else
                        {
                            command.SetParameter("V_RUN_SETTINGS", null);
                        }
                        if (!model.BenchmarkStartTime.HasValue)
                        {
                            model.BenchmarkStartTime = DateTime.Now;
                        }
                        if (!model.BenchmarkEndTime.HasValue)
                        {
                            model.BenchmarkEndTime = DateTime.Now;
                        }
                        command.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                        command.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                        command.SetParameter("V_MESSAGE", model.Message);
                        command.SetParameter("V_FINAL_STATUS", (int)model.final_status);
                        command.SetParameter("V_MODEL_TYPE", model.ModelType.ToString());
                        command.SetParameter("V_TC_ID", model.TestCaseId);
                        command.SetParameter("V_GROUP_ID", model.GroupId);
                        command.SetParameter("V_REPORT_ID", model.ReportId);
                        command.SetParameter("V_PAGE_ID", model.PageId);
                        command.SetParameter("V_VISUAL_ID", model.VisualId);
                        command.SetParameter("V_IS_MISSING", model.IsMissing.ToString());
                        
                        command.SetParameter("V_GET_REPORT_PDF", model.Get_Report_PDF.ToString());
                        command.SetParameter("V_GET_REPORT_FILTERS", model.Get_Report_Filters.ToString());
                        command.SetParameter("V_COMPARE_REPORT_FILTERS", model.Compare_Report_Filters.ToString());
                        command.SetParameter("V_GET_PAGE_FILTERS", model.Get_Page_Filters.ToString());
                        command.SetParameter("V_COMPARE_PAGE_FILTERS", model.Compare_Page_Filters.ToString());
                        command.SetParameter("V_GET_VISUAL_FILTERS", model.Get_Visual_Filters.ToString());
                        command.SetParameter("V_COMPARE_VISUAL_FILTERS", model.Compare_Visual_Filters.ToString());
                        if (model.ModelType.Equals(BIModelType.PowerBIvisuals))
                        {
                            command.SetParameter("V_TITLE", ((PBIVisual)model).Title);
                            command.SetParameter("V_VISUALTYPE", (model as PBIVisual).VisualType);
                            command.SetParameter("V_NAME", (model as PBIVisual).VisualId);
                        }
                        else
                        {
                            command.SetParameter("V_TITLE", string.Empty);
                            command.SetParameter("V_VISUALTYPE", string.Empty);
                            command.SetParameter("V_NAME", model.Name);
                        }
                        command.SetParameter("V_FILTERS_DATA", model.FiltersData);
                        command.SetParameter("V_FILTERS_EDITED", model.FilterDataEdited.ToString());
                        command.SetParameter("V_SLICERS_DATA", model.SlicersData); 
                        if (!string.IsNullOrEmpty(model.Description))
                        {
                            command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                        }
                        else
                        {
                            command.SetParameter("V_DESCRIPTION", null);
                        }
                        command.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());
                        command.SetParameter("V_REFRESH_REPORTDATA", 0);
                        command.SetParameter("V_PARENT_ID", model.Parent_Id);
                        command.SetParameter("V_PARENT_ID", model.Parent_Id);
                        command.SetParameter("V_EMBED_URL", model.EmbedUrl);
                        command.SetParameter("V_WEB_URL", model.WebUrl);
                        command.ExecuteNonQuery();
                        DB.Close(command);
                    }                   
                }
                // Children are handled after the parent write, so a new child can take the
                // parent's TestCaseId.
                foreach (PBITestCaseBase childModel in model.Children)
                {
                    if (childModel != null)
                    {
                        // Existing children go to UpdateReports, not back into UpdateReports1; new
                        // ones get Parent_Id set to this case's TestCaseId first so SaveReports
                        // links them to it. Null entries are skipped, and an exception escaping
                        // either call ends the loop for the remaining children.
                        if (childModel.TestCaseId > 0)
                        {
                            UpdateReports(testPlan, bIModel, childModel);
                        }
                        else
                        {
                            childModel.Parent_Id = model.TestCaseId;
                            SaveReports(testPlan, bIModel, childModel);
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                // Errors are logged without rethrow, so callers cannot tell whether the update or
                // any child save succeeded.
                Logger4Net.WriteException(EX);
            }
        }

    }
}
