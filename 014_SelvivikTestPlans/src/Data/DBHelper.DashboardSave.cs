/*
 * Writes a dashboard test case and its Power BI pages and bookmarks to a BI repository database
 * through stored procedures, and deletes a test case with its Power BI catalog rows. SaveDashboard
 * chooses the connection model and inserts the test case row. It then stamps the id that the
 * procedure hands back onto the model, the pages and the bookmarks before they are saved, so that
 * insert must come first. SavePBIBookmark inserts one bookmark and then its direct children, using
 * the parent id it got back, and DropDashboard removes the test case before calling
 * Drop_PBI_catalog with the same id. Each method finds its database by the repository's
 * Display_name, and it logs and swallows any exception instead of throwing.
 */
using System;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.Data;
using System.Text;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        
        /// <summary>
        /// Saves the run model as a test case and writes the procedure's V_TC_ID output back to
        /// model.Id and model.EnvObject.TestCaseId. Any failure is logged and ends the method
        /// quietly, so a caller can only tell a failed save from a good one by the ids.
        /// </summary>
        public static void SaveDashboard(TestPlan testPlan, BIModel bIModel, EnvRunModel model)
        {
            try
            {
                // Each entry point in this file calls this first, before any database work.
                ConfigurationHelper.SetCultureSettings();
                // When the environment's BI model has Id 0, its details are logged and the bIModel
                // argument is used instead; any other Id keeps the environment's own model. For
                // example, Id 0 picks bIModel, while Id 7 keeps model.EnvObject.BiModel.
                if (model.EnvObject.BiModel.Id == 0)
                    Logger4Net.Write(LogLevel.Debug, model.Path + " " + model.EnvObject.BiModel.Name + " " + model.EnvObject.BiModel.ActualUserName);
                BIModel biconnModel = (model.EnvObject.BiModel.Id == 0) ? bIModel : model.EnvObject.BiModel;
                // Null is only reachable when that Id is 0 and the bIModel argument is null; the
                // throw lands in the outer catch and is only logged.
                if (biconnModel == null)
                    throw new Exception("Save dashboard - BI connection model can not be null.");
                // The repository is registered with DBManager and then looked up by its
                // Display_name, so that name is the key for the Databases lookup.
                DBManager.AddDatabase(biconnModel.Repository);
                Database database = DBManager.Databases[biconnModel.Repository.Display_name];
                // V_TC_ID goes in with model.Id and is read back after execution, so the value the
                // procedure returns replaces whatever id the model carried.
                using (var cmd = DB.CreateProcedure(database, "INSERT_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_MES", model.Messages);
                    cmd.SetParameter("V_CONN_ID", model.bIModel.Id);
                    cmd.SetParameter("V_USER_NAME", model.bIModel.ActualUserName);
                    cmd.SetParameter("V_PAGE_PATH", model.Path);
                    cmd.SetParameter("V_PAGE_NAME", model.EnvObject.ObjectType);
                    cmd.SetParameter("V_ACCESS", (int)model.Access);
                    // Missing benchmark times are set to the current time on the model itself, so
                    // both values are non-null after this point even if the insert then fails.
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    cmd.SetParameter("V_END_TIME", model.BenchmarkEndTime);

                    // Parameters and description are sent as UTF-16 byte arrays from
                    // Encoding.Unicode; for example, "ab" becomes 4 bytes. A null or empty string
                    // sends null instead.
                    if (!string.IsNullOrEmpty(model.Parameters))
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    else
                        cmd.SetParameter("V_PARAMETERS", null);

                    cmd.SetParameter("V_BENCHMARK_DATA", model.CatalogXML_data);
                    cmd.SetParameter("V_MODEL_TYPE", (int)model.ModelType);
                    cmd.SetParameter("V_FORMAT", "PDF");
                    cmd.SetParameter("V_SLA_TIME", "0.0");
                    cmd.SetParameter("V_TC_ID", model.Id);
                    cmd.SetParameter("V_TP_MES", model.Messages);
                    cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    cmd.SetParameter("V_FINAL_STATUS", (int)model.final_Status);
                    cmd.SetParameter("V_CLIENTSTATE_XML", null);
                    cmd.SetParameter("V_PROMPT_BM_STATUS", null);
                    cmd.SetParameter("V_SELECTORS_DATA", null);
                    cmd.SetParameter("V_BENCHMARK_TYPE", null);
                    cmd.SetParameter("V_SAP_REPORT_CUID", model.EnvObject.BiModel.sap_item_CUID);
                    cmd.SetParameter("V_PERMISSIONS_DATA", model.Permissions_data);
                    cmd.SetParameter("V_PERMISSIONS_STATUS", (int)model.Permissions_Status);
                    cmd.SetParameter("V_AUDIT_DATA", model.Audit_Data);
                    cmd.SetParameter("V_AUDIT_STATUS", (int)model.Audit_Status);
                    cmd.SetParameter("V_TAB_USER_ID", string.Empty);
                    cmd.SetParameter("V_SITE_ID", model.EnvObject.BiModel.SiteId);
                    cmd.SetParameter("V_PROJECT_ID", model.EnvObject.BiModel.Project_Id);
                    cmd.SetParameter("V_WORKBOOK_ID", model.EnvObject.BiModel.Workbook_id);
                    cmd.SetParameter("V_VIEW_ID", model.EnvObject.BiModel.View_id);
                    cmd.SetParameter("V_TAB_CONTENT_URL", model.EnvObject.BiModel.tableau_content_url);
                    if (!string.IsNullOrEmpty(model.EnvObject.Description))
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.EnvObject.Description));
                    else
                        cmd.SetParameter("V_DESCRIPTION", null);

                    cmd.SetParameter("V_REPORT_DEFN", model.CatalogXML);
                    cmd.SetParameter("V_WORKBOOK_DEFN", model.CatalogJSON);
                    cmd.SetParameter("V_RUN_TYPE", 0);
                    cmd.SetParameter("V_MARKUPS_DATA", null);
                    cmd.SetParameter("V_FILTERS_DATA", null);
                    cmd.SetParameter("V_PARAMS_DATA", null);
                    cmd.SetParameter("V_PROPERTIES", "{}");
                    cmd.SetParameter("V_META_DATA", "{}");

                    cmd.ExecuteNonQuery();
                    // If the output comes back as DBNull, ToString gives an empty string and
                    // int.Parse throws. The catalog, page and bookmark saves are then skipped and
                    // only a log entry remains.
                    model.Id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    model.EnvObject.TestCaseId = model.Id;
                    DB.Close(cmd);
                }

                // Power BI and Tableau models get a catalog XML row here (a Tableau one is read by
                // the catalog views), and the check reads the bIModel argument's type. A failure in
                // this step is logged and the page and bookmark saves still run.
                if (bIModel.BI_Type.softwareType == BISoftware.POWER_BI || bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    try
                    {
                        using (var cmd = DB.CreateProcedure(database, "INSERT_UPDATE_TBLU_CATALOG_XML"))
                        {
                            cmd.SetParameter("V_TC_ID", model.Id);
                            cmd.SetParameter("V_TESTCASE_RUN_ID", 0);
                            cmd.SetParameter("V_CATALOG_XML", model.CatalogXML);

                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);

                        }
                    }
                    catch(Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }             
                }

                // Pages and bookmarks are only saved when the page list has entries; with no
                // pages, the bookmarks are not written either. Before saving, every page and
                // top-level bookmark gets the new test case id, and pages are marked Saved.
                if (model.PreRunModel.Page_List != null && model.PreRunModel.Page_List.Count > 0)
                {
                    model.PreRunModel.Page_List.ForEach(r => r.TestcaseId = model.Id);
                    model.PreRunModel.Page_List.ForEach(r => r.Save_toRun_Status = EStatus.Saved);

                    model.PreRunModel.Report_details.Bookmarks.ForEach(r => r.TestcaseId = model.Id);

                    int configurationParallelism = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out configurationParallelism);

                    ParallelOptions parallelOptions = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = ((configurationParallelism == 0) ? 1 : configurationParallelism)
                    };

                    // Pages are saved one at a time in list order, followed by the bookmarks. Both
                    // are passed biconnModel, the connection chosen above, not the bIModel
                    // argument.
                    foreach (var row in model.PreRunModel.Page_List)
                    {
                        SavePBIPAGE(testPlan, biconnModel, row);
                    }

                    foreach (var row in model.PreRunModel.Report_details.Bookmarks)
                    {
                        // Each call also writes that bookmark's direct children.
                        SavePBIBookmark(testPlan, biconnModel, row);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches everything from the steps above, including the null-model throw; nothing
                // is rethrown.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one bookmark and then its direct children, so each child gets the parent id
        /// returned for this bookmark. Only one level below is written, because a child's own
        /// Children_Bookmarks are not visited. An exception partway through keeps the rows already
        /// inserted and skips the rest.
        /// </summary>
        private static void SavePBIBookmark(TestPlan testPlan,  BIModel bIModel, Catalog_PBI_Report_Bookmarks model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "INSERT_PBI_BOOKMARKS"))
                {
                    cmd.SetParameter("V_TESTCASE_ID", model.TestcaseId);
                    cmd.SetParameter("V_TESTCASE_RUN_ID", model.tc_run_id);
                    cmd.SetParameter("V_PARENT_BOOKMARK_ID", model.Parent_bookmark_Id);
                    cmd.SetParameter("V_NAME", model.Name);
                    cmd.SetParameter("V_DISPLAY_NAME", model.Display_Name);
                    // An empty JSON string is replaced by "[{}]" before it is sent. Null is not
                    // equal to "", so it passes through as null, and any non-empty text is sent
                    // unchanged.
                    cmd.SetParameter("V_OPTIONS_JSON", model.Options_Json==""? "[{}]": model.Options_Json);
                    cmd.SetParameter("V_BOOKMARK_FILTERS_JSON", model.filters_json==""? "[{}]": model.filters_json);
                    cmd.SetParameter("V_ACTIVE_SECTION", model.Exp_State_Active_Section);
                    cmd.SetParameter("V_SECTIONS_FILTERS_JSON", model.Sections_Filter_json == ""? "[{}]": model.Sections_Filter_json);
                    cmd.SetParameter("V_VISUALCONTAINERS_JSON", model.visualContainers_json==""? "[{}]": model.visualContainers_json);

                    cmd.ExecuteNonQuery();
                    // The generated bookmark id is read from the V_BOOKMARK_ID output; the
                    // children below take it as their parent id, so this must run before they are
                    // stamped.
                    model.bookmark_Id = int.Parse(cmd.GetParameterValue("V_BOOKMARK_ID").ToString());
                    DB.Close(cmd);
                }

                if (model.Children_Bookmarks != null && model.Children_Bookmarks.Count > 0)
                {
                    // Children inherit the test case id and run id from this bookmark and are all
                    // marked Saved before any insert. Each becomes Completed only after its own
                    // insert returns an id, so a failure leaves the remaining children at Saved.
                    model.Children_Bookmarks.ForEach(r => r.TestcaseId = model.TestcaseId);
                    model.Children_Bookmarks.ForEach(r => r.tc_run_id = model.tc_run_id);
                    model.Children_Bookmarks.ForEach(r => r.Parent_bookmark_Id = model.bookmark_Id);
                    model.Children_Bookmarks.ForEach(r => r.Save_toRun_Status = EStatus.Saved);
                    foreach (var row in model.Children_Bookmarks)
                    {
                        using (var cmd = DB.CreateProcedure(database, "INSERT_PBI_BOOKMARKS"))
                        {
                            cmd.SetParameter("V_TESTCASE_ID", row.TestcaseId);
                            cmd.SetParameter("V_TESTCASE_RUN_ID", row.tc_run_id);
                            cmd.SetParameter("V_PARENT_BOOKMARK_ID", row.Parent_bookmark_Id);
                            cmd.SetParameter("V_NAME", row.Name);
                            cmd.SetParameter("V_DISPLAY_NAME", row.Display_Name);
                            // The same empty-to-"[{}]" substitution as for the top-level bookmark
                            // applies to each child's JSON fields.
                            cmd.SetParameter("V_OPTIONS_JSON", row.Options_Json == ""? "[{}]": row.Options_Json);
                            cmd.SetParameter("V_BOOKMARK_FILTERS_JSON", row.filters_json == ""? "[{}]": row.filters_json);
                            cmd.SetParameter("V_ACTIVE_SECTION", row.Exp_State_Active_Section);
                            cmd.SetParameter("V_SECTIONS_FILTERS_JSON", row.Sections_Filter_json == ""? "[{}]": row.Sections_Filter_json);
                            cmd.SetParameter("V_VISUALCONTAINERS_JSON", row.visualContainers_json == ""? "[{}]": row.visualContainers_json);

                            cmd.ExecuteNonQuery();
                            row.bookmark_Id = int.Parse(cmd.GetParameterValue("V_BOOKMARK_ID").ToString());
                            DB.Close(cmd);

                            row.Save_toRun_Status = EStatus.Completed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes the test case row for the id and then its Power BI catalog rows. Both steps
        /// share one try, so if DELETE_TESTCASE throws, the catalog delete does not run and the
        /// error is only logged.
        /// </summary>
        public static void DropDashboard(int id, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "DELETE_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_ID", id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
                // Passes the same id and model, so the catalog delete runs against the same
                // repository.
                Drop_PBI_catalog(id, model);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes the Power BI catalog rows for a test case id. It is public and has its own try,
        /// so it can also be called on its own and never throws to the caller.
        /// </summary>
        public static void Drop_PBI_catalog(int id, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "DELETE_PBI_CATALOG"))
                {
                    cmd.SetParameter("V_TC_ID", id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so DropDashboard still returns normally after a
                // failed catalog delete.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
