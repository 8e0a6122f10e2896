/*
 * Writes a test case's run results into the repository database through stored procedures. The
 * results include its PBI pages, visuals and bookmarks, and per-view regression output. Each
 * method first applies culture settings, then registers the repository with DBManager and fetches
 * the Database by the repository's Display_name. UpdateDashboard writes the test case row. On a
 * rebenchmark it clears stored pages and visuals, then saves bookmarks and sends each page to
 * SavePBIPAGE or UpdatePBIPAGE, which save or update that page's visuals in turn. Every method
 * catches and logs its exceptions instead of rethrowing, so callers get no failure signal.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Controls;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Sends the test case to UPDATE_TESTCASES, optionally deletes its stored pages and
        /// visuals, then saves bookmarks and pages, and for TABLEAU models also stores the catalog
        /// XML. Steps run in that order, and any exception outside the Tableau block stops the
        /// remaining steps and is only logged.
        /// </summary>
        public static void UpdateDashboard(TestPlan testPlan, BIModel bIModel, EnvRunModel model, bool rebenchmark = false)
        {
            try
            {
                // Culture settings are applied before any parameter is built, as in every method
                // of this class.
                ConfigurationHelper.SetCultureSettings();

                // A zero Id on the environment's BI model only adds an info log entry with page
                // and user names; the update still goes ahead.
                if (model.EnvObject.BiModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Info, model.PageName + " " + model.EnvObject.BiModel.Name + " " + model.EnvObject.BiModel.ActualUserName);
                }
                // The lookup below uses Display_name as the key, so the repository must be
                // registered under that same name by AddDatabase.
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                // Most of the parameters below come from the run model. Several are fixed:
                // V_SLA_TIME is the string "0.0", V_FORMAT is "PDF", V_RUN_TYPE is 0, V_PROPERTIES
                // and V_META_DATA are "{}", and the prompt, selector, markup, filter and params
                // data are null.
                using (var command1 = DB.CreateProcedure(db, "UPDATE_TESTCASES"))
                {
                    command1.SetParameter("V_TP_ID", testPlan.Id);
                    command1.SetParameter("V_TP_NAME", testPlan.Name);
                    // Connection id and user name come from model.bIModel, while the SAP and site
                    // fields further down come from model.EnvObject.BiModel.
                    command1.SetParameter("V_CONN_ID", model.bIModel.Id);
                    command1.SetParameter("V_USER_NAME", model.bIModel.ActualUserName);
                    command1.SetParameter("V_TP_MES", model.Messages);
                    command1.SetParameter("V_PAGE_PATH", model.Path);
                    command1.SetParameter("V_PAGE_NAME", model.EnvObject.ObjectType);
                    command1.SetParameter("V_ACCESS", (int)model.Access);
                    command1.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    command1.SetParameter("V_END_TIME", model.BenchmarkEndTime);

                    // Parameters are sent as UTF-16 bytes (Encoding.Unicode), so "ab" becomes 4
                    // bytes; a null or empty string sends null instead of an empty array.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        command1.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        command1.SetParameter("V_PARAMETERS", null);
                    }

                    command1.SetParameter("V_BENCHMARK_DATA", model.CatalogXML_data);
                    // The test case is identified here by EnvObject.TestCaseId, whereas the later
                    // procedures use model.Id.
                    command1.SetParameter("V_TC_ID", model.EnvObject.TestCaseId);
                    command1.SetParameter("V_MODEL_TYPE", (int)model.ModelType);
                    command1.SetParameter("V_SLA_TIME", "0.0");
                    command1.SetParameter("V_FORMAT", "PDF");
                    command1.SetParameter("V_PROMPT_BM_DATA", null);
                    command1.SetParameter("V_FINAL_STATUS", (int)model.final_Status);
                    command1.SetParameter("V_CLIENTSTATE_XML", null);
                    command1.SetParameter("V_PROMPT_BM_STATUS", null);
                    command1.SetParameter("V_SELECTORS_DATA", null);
                    command1.SetParameter("V_BENCHMARK_TYPE", null);
                    command1.SetParameter("V_SAP_REPORT_CUID", model.EnvObject.BiModel.sap_item_CUID);
                    command1.SetParameter("V_PERMISSIONS_DATA", model.Permissions_data);
                    command1.SetParameter("V_PERMISSIONS_STATUS", (int)model.Permissions_Status);
                    command1.SetParameter("V_AUDIT_DATA", model.Audit_Data);
                    command1.SetParameter("V_AUDIT_STATUS", (int)model.Audit_Status);
                    // The user id goes in as an empty string rather than null.
                    command1.SetParameter("V_TAB_USER_ID", string.Empty);
                    command1.SetParameter("V_SITE_ID", model.EnvObject.BiModel.SiteId);
                    command1.SetParameter("V_PROJECT_ID", model.EnvObject.BiModel.Project_Id);
                    command1.SetParameter("V_WORKBOOK_ID", model.EnvObject.BiModel.Workbook_id);
                    command1.SetParameter("V_VIEW_ID", model.EnvObject.BiModel.View_id);
                    command1.SetParameter("V_TAB_CONTENT_URL", model.EnvObject.BiModel.tableau_content_url);
                    // Description is encoded the same way as Parameters: UTF-16 bytes, or null
                    // when empty.
                    if (!string.IsNullOrEmpty(model.EnvObject.Description))
                    {
                        command1.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.EnvObject.Description));
                    }
                    else
                    {
                        command1.SetParameter("V_DESCRIPTION", null);
                    }
                    command1.SetParameter("V_REPORT_DEFN", model.CatalogXML);
                    command1.SetParameter("V_WORKBOOK_DEFN", model.CatalogJSON);
                    command1.SetParameter("V_RUN_TYPE", 0);
                    command1.SetParameter("V_MARKUPS_DATA", null);
                    command1.SetParameter("V_FILTERS_DATA", null);
                    command1.SetParameter("V_PARAMS_DATA", null);
                    command1.SetParameter("V_PROPERTIES", "{}");
                    command1.SetParameter("V_META_DATA", "{}");
                    command1.ExecuteNonQuery();
                    DB.Close(command1);
                }

                // On a rebenchmark the stored pages and visuals for model.Id are deleted before
                // the page loop, so the pages inserted afterwards are not removed by this call.
                if (rebenchmark)
                {
                    using (var command2 = DB.CreateProcedure(db, "DELETE_PBI_PAGES_AND_PBI_VISUALS"))
                    {
                        command2.SetParameter("V_TESTCASE_ID", model.Id);
                        command2.ExecuteNonQuery();
                        DB.Close(command2);
                    }
                }
                // Only Page_List is null-checked; Report_details and its Bookmarks are used right
                // away. If either is null, the exception goes to the outer catch, and the page
                // saves and the Tableau step are skipped.
                if (model.PreRunModel.Page_List != null && model.PreRunModel.Page_List.Count > 0)
                {
                    // Each page gets the test case id and a Started status before saving;
                    // SavePBIPAGE changes its own page to Completed when it finishes.
                    model.PreRunModel.Page_List.ForEach(r => r.TestcaseId = model.Id);
                    model.PreRunModel.Page_List.ForEach(r => r.Save_toRun_Status = EStatus.Started);
                    model.PreRunModel.Report_details.Bookmarks.ForEach(r => r.TestcaseId = model.Id);


                    foreach (var item in model.PreRunModel.Report_details.Bookmarks)
                    {

                        // Bookmarks are saved one by one before any page, each through its own
                        // call.
                        DBHelper.SavePBIBookmark(testPlan, bIModel, item);
                    }
                    // A PageId of zero marks a page never stored, which is inserted and gets its
                    // key back; on a rebenchmark every page is inserted again, and otherwise any
                    // other value updates the existing row.
                    foreach (var page in model.PreRunModel.Page_List)
                    {
                        if (rebenchmark || page.PageId == 0)
                        {
                            SavePBIPAGE(testPlan, bIModel, page);
                        }
                        else
                        {
                            UpdatePBIPAGE(testPlan, bIModel, page);
                        }
                    }
                }

                // The catalog XML insert has its own try, so a failure here is logged separately;
                // the test case run id is always passed as 0.
                if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    try
                    {
                        using (var command3 = DB.CreateProcedure(db, "INSERT_UPDATE_TBLU_CATALOG_XML"))
                        {
                            command3.SetParameter("V_TC_ID", model.Id);
                            command3.SetParameter("V_TESTCASE_RUN_ID", 0);
                            command3.SetParameter("V_CATALOG_XML", model.CatalogXML);
                            command3.ExecuteNonQuery();
                            DB.Close(command3);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Serializes up to five result tables per view into XML and inserts one
        /// INSERT_T_CATALOG_VIEW_REPORT_RESULTS row per view. Each insert has its own try, so if
        /// one view fails it is logged and the loop moves on to the next view.
        /// </summary>
        public static void Save_View_Regression_Results(EnvRunModel runmodel, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                string BenchMark_Data_XMl, Result_Data_XMl, Src_Data_XML, Tgt_Data_XMl, Data_Diff_XMl;
                foreach (var Vews in runmodel.View_List)
                {
                    // All five XML strings are reset on every view, so a view with a missing table
                    // sends null and never the XML left over from the previous view.
                    Src_Data_XML = null;
                    Tgt_Data_XMl = null;
                    Data_Diff_XMl = null;
                    BenchMark_Data_XMl = null;
                    Result_Data_XMl = null;


                    // A table that is null or has no columns produces null XML. A table with
                    // columns but no rows is still converted by GetNullFilledDataTableForXML and
                    // written out.
                    if (Vews.only_In_Src_Data != null && Vews.only_In_Src_Data.Columns.Count > 0)
                    {
                        using (var TargetData = new StringWriter())
                        {
                           var TargetDataTable = GetNullFilledDataTableForXML(Vews.only_In_Src_Data);
                            TargetDataTable.WriteXml(TargetData);
                            Src_Data_XML = TargetData.ToString();
                        }
                    }

                    if (Vews.only_In_Tgt_Data != null && Vews.only_In_Tgt_Data.Columns.Count > 0)
                    {
                        using (var TargetData = new StringWriter())
                        {
                            var TargetDataTable = GetNullFilledDataTableForXML(Vews.only_In_Tgt_Data);
                            TargetDataTable.WriteXml(TargetData);
                            Tgt_Data_XMl = TargetData.ToString();
                        }
                    }

                    if (Vews.diff_Data != null && Vews.diff_Data.Columns.Count > 0)
                    {
                        using (var Diffdata = new StringWriter())
                        {
                            var DiffDataTable = GetNullFilledDataTableForXML(Vews.diff_Data);
                            DiffDataTable.WriteXml(Diffdata);
                            Data_Diff_XMl = Diffdata.ToString();
                        }
                    }

                    if (Vews.Benchmark_Data != null && Vews.Benchmark_Data.Columns.Count > 0)
                    {
                        using (var BenchmarkData = new StringWriter())
                        {
                            var BenchmarkDataTable = GetNullFilledDataTableForXML(Vews.Benchmark_Data);
                            BenchmarkDataTable.WriteXml(BenchmarkData);
                            BenchMark_Data_XMl = BenchmarkData.ToString();
                        }
                    }

                    if (Vews.Result_Data != null && Vews.Result_Data.Columns.Count > 0)
                    {
                        using (var ResultData = new StringWriter())
                        {
                            var ResultDataTable = GetNullFilledDataTableForXML(Vews.Result_Data);
                            ResultDataTable.WriteXml(ResultData);
                            Result_Data_XMl = ResultData.ToString();
                        }
                    }

                    try
                    {
                        {
                            using (var Command1 = DB.CreateProcedure(db, "INSERT_T_CATALOG_VIEW_REPORT_RESULTS"))
                            {
                                Command1.SetParameter("V_TESTCASE_ID", runmodel.Id);
                                Command1.SetParameter("V_TESTCASE_RUN_ID", runmodel.tc_run_id);
                                Command1.SetParameter("V_TP_RUN_ID", runmodel.testplan_RunId);
                                Command1.SetParameter("V_VIEW_ID", Vews.ViewId);
                                // Encoding.UTF8.GetBytes throws on a null string. A null query on
                                // any of these five lines therefore skips this view's insert
                                // through the inner catch.
                                Command1.SetParameter("V_BENCHMARK_QUERY", Encoding.UTF8.GetBytes(Vews.Benchmark_Query));
                                Command1.SetParameter("V_RESULT_QUERY", Encoding.UTF8.GetBytes(Vews.Result_Query));
                                Command1.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(Vews.Only_In_Src_Query));
                                Command1.SetParameter("V_ONLY_IN_TGT_QUERY", Encoding.UTF8.GetBytes(Vews.Only_In_Target_Query));
                                Command1.SetParameter("V_DIFF_QUERY", Encoding.UTF8.GetBytes(Vews.Data_Diff_Query));
                                Command1.SetParameter("V_ONLY_SRC_DATA", Src_Data_XML);
                                Command1.SetParameter("V_ONLY_TGT_DATA", Tgt_Data_XMl);
                                Command1.SetParameter("V_DIFF_DATA", Data_Diff_XMl);
                                Command1.SetParameter("V_BENCHMARK_DATA", BenchMark_Data_XMl);
                                Command1.SetParameter("V_RESULT_DATA", Result_Data_XMl);
                                // Counts are the source tables' Rows.Count, or 0 when the table is
                                // null. A table with no columns but some rows still reports its
                                // rows here even though its XML was sent as null.
                                Command1.SetParameter("V_ONLY_IN_SRC_CNT", Vews.only_In_Src_Data == null ? 0 : Vews.only_In_Src_Data.Rows.Count);
                                Command1.SetParameter("V_ONLY_IN_TGT_CNT", Vews.only_In_Tgt_Data == null ? 0 : Vews.only_In_Tgt_Data.Rows.Count);
                                Command1.SetParameter("V_DATA_DIFF_CNT", Vews.diff_Data == null ? 0 : Vews.diff_Data.Rows.Count);
                                Command1.SetParameter("V_BENCHMARK_COUNT", Vews.Benchmark_Data == null ? 0 : Vews.Benchmark_Data.Rows.Count);
                                Command1.SetParameter("V_RESULT_COUNT", Vews.Result_Data == null ? 0 : Vews.Result_Data.Rows.Count);
                                Command1.ExecuteNonQuery();
                                DB.Close(Command1);
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        Logger4Net.WriteException(ex2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Inserts a page through INSERT_PBI_PAGES and reads the new key back from the V_PAGE_ID
        /// parameter. It then stamps the page's visuals with that key and saves each one.
        /// </summary>
        public static void SavePBIPAGE(TestPlan testPlan, BIModel bIModel, Catalog_PBIPage model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();


                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                using (var Command1 = DB.CreateProcedure(db, "INSERT_PBI_PAGES"))
                {
                    Command1.SetParameter("V_TESTCASE_ID", model.TestcaseId);
                    Command1.SetParameter("V_TESTCASE_RUN_ID", model.tc_run_id);
                    Command1.SetParameter("V_PAGE_OBJ_ID", model.Page_OBJ_Id);
                    Command1.SetParameter("V_PAGE_NAME", model.PageName);
                    Command1.SetParameter("V_PAGE_DISPLAYNAME", model.PageDisplayName);
                    // Only an empty string is replaced with "[{}]"; a null JSON value is not equal
                    // to "" and is sent as null. The same holds for the filter and config JSON.
                    Command1.SetParameter("V_PAGE_JSON", model.Page_json == "" ? "[{}]" : model.Page_json);
                    Command1.SetParameter("V_FILTERS_JSON", model.filters_json == "" ? "[{}]" : model.filters_json);
                    Command1.SetParameter("V_PAGE_ID", model.PageId);
                    Command1.SetParameter("V_CONFIG_JSON", model.config_json == "" ? "[{}]" : model.config_json);
                    Command1.ExecuteNonQuery();
                    // The page key is read after execution from V_PAGE_ID. If the procedure
                    // returns DBNull, ToString gives "", Parse throws, and the visuals are not
                    // saved.
                    model.PageId = Int32.Parse(Command1.GetParameterValue("V_PAGE_ID").ToString());
                    DB.Close(Command1);
                }

                if (model.VisualCollection != null && model.VisualCollection.Count > 0)
                {
                    // This stamping has to come after the PageId read-back, because every visual
                    // takes the page's newly assigned PageId along with its test case id, run id
                    // and Started status.
                    model.VisualCollection.ForEach(r => r.TestcaseId = model.TestcaseId);
                    model.VisualCollection.ForEach(r => r.tc_run_id = model.tc_run_id);
                    model.VisualCollection.ForEach(r => r.PageId = model.PageId);
                    model.VisualCollection.ForEach(r => r.Save_toRun_Status = EStatus.Started);
                    foreach (var item in model.VisualCollection)
                    {
                        SavePBIVisual(testPlan, bIModel, item);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The page is marked Completed in finally, so the status is set even when the
                // insert or a visual save failed.
                model.Save_toRun_Status = EStatus.Completed;
            }
        }

        /// <summary>
        /// Updates an existing page through UPDATE_PBI_PAGES using its current PageId, then inserts
        /// or updates each visual. Unlike SavePBIPAGE, it reads no key back, leaves visuals' PageId
        /// and status as they are, and does not set the page to Completed.
        /// </summary>
        public static void UpdatePBIPAGE(TestPlan testPlan, BIModel bIModel, Catalog_PBIPage model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                using (var Command1 = DB.CreateProcedure(db, "UPDATE_PBI_PAGES"))
                {
                    Command1.SetParameter("V_TESTCASE_ID", model.TestcaseId);
                    Command1.SetParameter("V_TESTCASE_RUN_ID", model.tc_run_id);
                    Command1.SetParameter("V_PAGE_OBJ_ID", model.Page_OBJ_Id);
                    Command1.SetParameter("V_PAGE_NAME", model.PageName);
                    Command1.SetParameter("V_PAGE_DISPLAYNAME", model.PageDisplayName);
                    Command1.SetParameter("V_PAGE_JSON", model.Page_json == "" ? "[{}]" : model.Page_json);
                    Command1.SetParameter("V_FILTERS_JSON", model.filters_json == "" ? "[{}]" : model.filters_json);
                    Command1.SetParameter("V_PAGE_ID", model.PageId);
                    Command1.SetParameter("V_CONFIG_JSON", model.config_json == "" ? "[{}]" : model.config_json);
                    Command1.ExecuteNonQuery();
                    DB.Close(Command1);
                }

                if (model.VisualCollection != null && model.VisualCollection.Count > 0)
                {
                    // Visuals get only the page's test case id and run id here; the PageId they
                    // already hold is kept.
                    model.VisualCollection.ForEach(r => r.TestcaseId = model.TestcaseId);
                    model.VisualCollection.ForEach(r => r.tc_run_id = model.tc_run_id);
                    foreach (var item in model.VisualCollection)
                    {
                        // A Visual_Id of zero marks a visual not yet stored, so it is inserted;
                        // any other id updates the existing row.
                        if (item.Visual_Id == 0)
                        {
                            SavePBIVisual(testPlan, bIModel, item);
                        }
                        else
                        {
                            UpdatePBIVisual(testPlan, bIModel, item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }


    }
}
