/*
 * Stores and reads Power BI visual, page and bookmark catalog rows for test case runs through
 * stored procedures on a BI model's repository database, and builds the list of test-case runs for
 * a test plan. Each method registers the repository with DBManager and then looks it up by display
 * name. It then either executes a procedure or reads the first table of a cached data set.
 * LoadPBIPAGES calls LoadPBIVISUALS once per page row. LoadCatalogs sorts its rows by id and
 * passes them to LoadDashboardsData. Exceptions are logged (in one case silently dropped) instead
 * of thrown, so callers receive partial or empty results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Inserts one visual and writes the generated key from the V_VISUAL_ID output parameter
        /// into model.Visual_Id. Save_toRun_Status becomes Success only when execution and key
        /// parsing both complete. On any failure the exception is logged, the status is left as it
        /// was, and nothing is thrown, so callers must check the status to know whether the row was
        /// saved.
        /// </summary>
        public static void SavePBIVisual(TestPlan testPlan, BIModel bIModel, Catalog_PBIVisual model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Registration has to come before the lookup on the next line, which indexes
                // Databases by the repository's Display_name.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.INSERT_PBI_VISUALS.ToString()))
                {
                    command.SetParameter("V_TESTCASE_ID", model.TestcaseId);
                    command.SetParameter("V_TESTCASE_RUN_ID", model.tc_run_id);
                    command.SetParameter("V_PAGE_OBJ_ID", model.Page_OBJ_Id);
                    // An empty JSON string is sent as "[{}]", a one-element array holding an empty
                    // object, not as an empty string. A null value does not equal "" and is passed
                    // through unchanged.
                    command.SetParameter("V_FILTERS_JSON", model.filters_json == "" ? "[{}]" : model.filters_json);
                    command.SetParameter("V_CONFIG_JSON", model.config_json == "" ? "[{}]" : model.config_json);
                    command.SetParameter("V_QUERY_JSON", model.query_json == "" ? "[{}]" : model.query_json);
                    command.SetParameter("V_PAGE_ID", model.PageId);
                    command.SetParameter("V_DATATRANSFORM_JSON", model.datatransform_json);
                    command.ExecuteNonQuery();
                    // The output parameter is read only after ExecuteNonQuery. A null or
                    // non-numeric value makes int.Parse throw, which skips the Success status
                    // below.
                    model.Visual_Id = int.Parse(command.GetParameterValue("V_VISUAL_ID").ToString());

                    DB.Close(command);
                }

                // This runs only after the insert and key parse succeeded.
                model.Save_toRun_Status = EStatus.Success;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rewrites an existing visual row identified by model.Visual_Id, which comes from
        /// SavePBIVisual or LoadPBIVISUALS. Unlike the insert, it sends no page id and does not
        /// touch the model's status, so a failed update is visible only in the log.
        /// </summary>
        public static void UpdatePBIVisual(TestPlan testPlan, BIModel bIModel,Catalog_PBIVisual model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.UPDATE_PBI_VISUALS.ToString()))
                {
                    command.SetParameter("V_VISUAL_ID", model.Visual_Id);
                    command.SetParameter("V_TESTCASE_ID", model.TestcaseId);
                    command.SetParameter("V_TESTCASE_RUN_ID", model.tc_run_id);
                    command.SetParameter("V_PAGE_OBJ_ID", model.Page_OBJ_Id);
                    command.SetParameter("V_FILTERS_JSON", model.filters_json == "" ? "[{}]" : model.filters_json);
                    command.SetParameter("V_CONFIG_JSON", model.config_json == "" ? "[{}]" : model.config_json);
                    command.SetParameter("V_QUERY_JSON", model.query_json == "" ? "[{}]" : model.query_json);
                    // Here the data-transform JSON also gets the "[{}]" substitution when empty.
                    command.SetParameter("V_DATATRANSFORM_JSON", model.datatransform_json == "" ? "[{}]" : model.datatransform_json);
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region Get from DB

        /// <summary>
        /// Returns the pages of one test case run, each with its VisualCollection filled by a
        /// nested LoadPBIVISUALS call, so N page rows cost N more procedure calls. A row that fails
        /// to parse is logged and skipped. An outer failure returns the pages added so far. The
        /// result is never null, at worst an empty list.
        /// </summary>
        public static List<Catalog_PBIPage> LoadPBIPAGES(TestPlan testPlan, BIModel model, int testcaseid, int tc_run_id)
        {
            List<Catalog_PBIPage> visualCollection = new List<Catalog_PBIPage>();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.GET_PBI_PAGES.ToString()))
                {
                    command.SetParameter("V_TESTCASE_ID", testcaseid);
                    command.SetParameter("V_TESTCASE_RUN_ID", tc_run_id);

                    // Only the first table of the result set is read, and the rows are consumed
                    // from a cached copy.
                    DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow dr in table.Rows)
                        {
                            try
                            {
                                Catalog_PBIPage model1 = new Catalog_PBIPage();
                                // A NULL column arrives as DBNull, whose ToString is "", so
                                // int.Parse throws and the inner catch drops just this page.
                                model1.PageId = int.Parse(dr["PAGE_ID"].ToString());
                                model1.Page_OBJ_Id = dr["PAGE_OBJ_ID"].ToString();
                                model1.TestcaseId = int.Parse(dr["TESTCASE_ID"].ToString());
                                model1.PageName = dr["PAGE_NAME"].ToString();
                                model1.PageDisplayName = dr["PAGE_DISPLAYNAME"].ToString();
                                model1.filters_json = dr["FILTERS_JSON"].ToString();


                                // Uses the row's own TESTCASE_ID and the caller's tc_run_id. For
                                // example, row PAGE_ID 7 with run 3 asks for the visuals of page 7
                                // in run 3.
                                model1.VisualCollection = LoadPBIVISUALS(testPlan, model, model1.TestcaseId, tc_run_id, model1.PageId);

                                visualCollection.Add(model1);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return visualCollection;
        }

        /// <summary>
        /// Returns the visuals of one page within a test case run. PageId and tc_run_id are copied
        /// from the arguments instead of the row, so each returned visual carries exactly the
        /// requested page and run. A row with an unparsable id is logged and left out.
        /// </summary>
        public static List<Catalog_PBIVisual> LoadPBIVISUALS(TestPlan testPlan, BIModel model, int testcaseid, int tc_run_id,int Page_Id)
        {
            List<Catalog_PBIVisual> visualList = new List<Catalog_PBIVisual>();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.GET_PBI_VISUALS.ToString()))
                {
                    command.SetParameter("V_TESTCASE_ID", testcaseid);
                    command.SetParameter("V_TESTCASE_RUN_ID", tc_run_id);
                    command.SetParameter("V_PAGE_ID", Page_Id);

                    DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow dr in table.Rows)
                        {
                            try
                            {
                                Catalog_PBIVisual model1 = new Catalog_PBIVisual();
                                // VISUAL_ID becomes the key that UpdatePBIVisual later sends back
                                // as V_VISUAL_ID.
                                model1.Visual_Id = int.Parse(dr["VISUAL_ID"].ToString());
                                model1.PageId = Page_Id;
                                model1.Page_OBJ_Id = dr["PAGE_OBJ_ID"].ToString();
                                model1.TestcaseId = int.Parse(dr["TESTCASE_ID"].ToString());
                                model1.tc_run_id = tc_run_id;
                                // The JSON columns are copied raw, and NULL becomes "". Saving
                                // such a visual again sends "[{}]" for those fields.
                                model1.query_json = dr["QUERY_JSON"].ToString();
                                model1.config_json = dr["CONFIG_JSON"].ToString();
                                model1.filters_json = dr["FILTERS_JSON"].ToString();
                                model1.datatransform_json = dr["DATATRANSFORM_JSON"].ToString();

                                visualList.Add(model1);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return visualList;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Builds one EnvRunModel per test case row of the plan, resolves a user BI model and an
        /// EnvironmentObject for each, sorts by Id and hands the collection to LoadDashboardsData.
        /// A null plan, model or repository returns an empty collection after an info log entry.
        /// The required columns have no per-row guard. A bad TC_ID, BI_CONN_ID, PAGE_ACCESS or
        /// PAGE_MODEL_TYPE ends the loop, and the catch returns the rows gathered so far, unsorted,
        /// without calling LoadDashboardsData.
        /// </summary>
        public static EnvRunModelCollection LoadCatalogs(TestPlan testPlan, BIModel model)
        {
            EnvRunModelCollection tableCatalog = new EnvRunModelCollection();
            try
            {
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Info, "Input parameters for LoadDashboards can not be null.");
                    return tableCatalog;
                }

                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.GET_TESTCASES.ToString()))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);

                    DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow dr in table.Rows)
                        {
                            EnvRunModel catalog = new EnvRunModel();
                            catalog.Id = int.Parse(dr["TC_ID"].ToString());
                            var connId = int.Parse(dr["BI_CONN_ID"].ToString());
                            catalog.Path = dr["PAGE_PATH"].ToString();
                            catalog.PageName = dr["PAGE_NAME"].ToString();
                            // Casting an int to an enum does not check it against the defined
                            // members, so an unknown number is kept as that raw value.
                            catalog.Access = (EStatus)int.Parse(dr["PAGE_ACCESS"].ToString());
                            catalog.ModelType = (BIModelType)int.Parse(dr["PAGE_MODEL_TYPE"].ToString());
                            catalog.IsSaved = true;

                            // NULL times read as "" and leave the benchmark times at their
                            // defaults. Non-empty text must be convertible by Convert.ToDateTime
                            // under the current culture.
                            if (!string.IsNullOrEmpty(dr["START_TIME"].ToString()))
                            {
                                catalog.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(dr["START_TIME"].ToString()));
                            }
                            if (!string.IsNullOrEmpty(dr["END_TIME"].ToString()))
                            {
                                catalog.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(dr["END_TIME"].ToString()));
                            }

                            // Set to true on the paths that settle on the plan's own BI model. It
                            // decides IsDirty further down.
                            bool ol = false;
                            // When the row's connection is not the plan's, users come from the
                            // plan's mapping. If that collection is non-null, both lookups run,
                            // and the second one overwrites the first. The result is the user
                            // matching the plan's ActualUserName and UserName, or null, and ol
                            // becomes true.
                            if (connId != testPlan.BIModel.Id)
                            {
                                var biModel1 = testPlan.BIModel;
                                var biuser = dr["BI_USER_NAME"].ToString();

                                catalog.UserCollection = TreeModelData.Instance.GetUserCollection(biModel1.Mapping);
                                try
                                {
                                    if (catalog.UserCollection != null)
                                    {
                                        catalog.bIModel = catalog.UserCollection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    }

                                    if (catalog.UserCollection != null)
                                    {
                                        catalog.bIModel = catalog.UserCollection.Where(u => u.ActualUserName == biModel1.ActualUserName
                                                  && u.UserName == biModel1.UserName).FirstOrDefault();
                                        ol = true;
                                    }
                                }
                                catch
                                {
                                    catalog.bIModel = catalog.UserCollection.Where(u => u.ActualUserName == biModel1.ActualUserName
                                              && u.UserName == biModel1.UserName).FirstOrDefault();
                                    ol = true;
                                }
                            }
                            else
                            {
                                // For the plan's own connection, the connection is looked up by
                                // id. If none is found, the plan's BIModel stands in and ol is
                                // set.
                                var biModel1 = TreeModelData.Instance.GetBIConnection(connId);
                                if (biModel1 == null)
                                {
                                    biModel1 = testPlan.BIModel;
                                    ol = true;
                                }
                                catalog.UserCollection = TreeModelData.Instance.GetUserCollection(biModel1.Mapping);

                                if (catalog.UserCollection != null)
                                {
                                    catalog.bIModel = catalog.UserCollection.Where(u => u.ActualUserName == biModel1.ActualUserName
                                              && u.UserName == biModel1.UserName).FirstOrDefault();
                                }
                            }

                            // The environment first points at the user model. The branch below
                            // replaces that with either a matching child or a new model.
                            EnvironmentObject environment = new EnvironmentObject();
                            environment.Path = catalog.Path;
                            environment.ObjectType = catalog.PageName;
                            environment.BiModel = catalog.bIModel;
                            environment.TestCaseId = catalog.Id;

                            // Searches the user model's children for one whose Paths equals the
                            // row's PAGE_PATH and whose Type equals PAGE_NAME. The
                            // null-conditional operator sends a missing user model to the
                            // new-model branch.
                            var treeModel1 = catalog.bIModel?.Children.Where(p => p.Paths == catalog.Path && p.Type == catalog.PageName).FirstOrDefault();
                            if (treeModel1 == null)
                            {
                                // A new model copies the user model's settings when one exists and
                                // then takes the site, project, workbook, view and content-url ids
                                // from the row.
                                treeModel1 = new BIModel();
                                if (catalog.bIModel != null)
                                {
                                    treeModel1.Inherit(catalog.bIModel);
                                }
                                treeModel1.SiteId = dr["SITE_ID"].ToString();
                                treeModel1.Project_Id = dr["PROJECT_ID"].ToString();
                                treeModel1.Workbook_id = dr["WORKBOOK_ID"].ToString();
                                treeModel1.View_id = dr["VIEW_ID"].ToString();
                                treeModel1.tableau_content_url = dr["TAB_CONTENT_URL"].ToString();
                                environment.BiModel = treeModel1;
                            }
                            else
                            {
                                environment.BiModel = treeModel1;
                            }

                            // For a matched child this is the same value it was matched on. For a
                            // new model it sets Type for the first time.
                            environment.BiModel.Type = catalog.PageName;
                            // IsDirty ends up true only when ol was set. For example, a row whose
                            // BI_CONN_ID differs from the plan's BIModel.Id and that has a user
                            // collection is marked dirty.
                            catalog.IsDirty = true;
                            if (!ol)
                            {
                                catalog.IsDirty = false;
                            }

                            catalog.EnvObject = environment;

                            // The status and definition columns are optional. A missing column
                            // makes the DataRow indexer throw, and a non-numeric value makes
                            // int.Parse throw. Either way the exception is swallowed and the field
                            // keeps its default.
                            try
                            {
                                catalog.Permissions_Status = (EStatus)int.Parse(dr["PERMISSIONS_STATUS"].ToString());

                            }
                            catch { }

                            try
                            {
                                catalog.Audit_Status = (EStatus)int.Parse(dr["AUDIT_STATUS"].ToString());

                            }
                            catch { }

                            try
                            {
                                catalog.final_Status = (EStatus)int.Parse(dr["FINAL_STATUS"].ToString());

                            }
                            catch { }

                            try
                            {
                                catalog.CatalogXML = dr["WORKBOOK_DEFN"].ToString();
                            }
                            catch { }

                            try
                            {
                                catalog.CatalogJSON = dr["REPORT_DEFN"].ToString();
                            }
                            catch { }

                            tableCatalog.Add(catalog);
                        }
                    }

                    DB.Close(command);
                    // Sorted ascending by Id into a new collection before LoadDashboardsData, so
                    // that call sees rows in id order.
                    tableCatalog = new EnvRunModelCollection(tableCatalog.OrderBy(r => r.Id));

                    LoadDashboardsData(testPlan, model, tableCatalog);
                }

                // Sorted again after LoadDashboardsData, so whatever the collection holds after
                // that call is still returned in Id order.
                tableCatalog = new EnvRunModelCollection(tableCatalog.OrderBy(r => r.Id));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return tableCatalog;
        }

        #endregion

        #region PBIBOOKMARKS

        /// <summary>
        /// Returns the report bookmarks of one test case run. Unlike the other loaders it does not
        /// call SetCultureSettings first. An outer failure is swallowed without logging and returns
        /// the bookmarks added so far. A row that fails to parse is logged and skipped.
        /// </summary>
        public static List<Catalog_PBI_Report_Bookmarks> LoadPBIBOOKMARKS(TestPlan testPlan, BIModel model, int testcaseid, int tc_run_id)
        {
            List<Catalog_PBI_Report_Bookmarks> bookmarkCollection = new List<Catalog_PBI_Report_Bookmarks>();
            try
            {           
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, EnvLoad_SP.GET_PBI_BOOKMARKS.ToString()))
                {
                    command.SetParameter("V_TESTCASE_ID", testcaseid);
                    command.SetParameter("V_TESTCASE_RUN_ID", tc_run_id);

                    DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow dr in table.Rows)
                        {
                            try
                            {
                                Catalog_PBI_Report_Bookmarks model1 = new Catalog_PBI_Report_Bookmarks();
                                model1.bookmark_Id = int.Parse(dr["BOOKMARK_ID"].ToString());
                                // A NULL parent id reads as "", so int.Parse throws and the whole
                                // bookmark row is dropped, not just its parent link.
                                model1.Parent_bookmark_Id = int.Parse(dr["PARENT_BOOKMARK_ID"].ToString());
                                model1.Name = dr["NAME"].ToString();
                                model1.TestcaseId = int.Parse(dr["TESTCASE_ID"].ToString());
                                model1.Display_Name = dr["DISPLAY_NAME"].ToString();
                                model1.Exp_State_Active_Section = dr["ACTIVE_SECTION"].ToString();
                                model1.Options_Json = dr["OPTIONS_JSON"].ToString();
                                // The BOOKMARK_FILTERS_JSON column is stored in filters_json,
                                // while SECTIONS_FILTERS_JSON goes to its own field below.
                                model1.filters_json = dr["BOOKMARK_FILTERS_JSON"].ToString();
                                model1.Sections_Filter_json = dr["SECTIONS_FILTERS_JSON"].ToString();
                                model1.visualContainers_json = dr["VISUALCONTAINERS_JSON"].ToString();

                                bookmarkCollection.Add(model1);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }

                    DB.Close(command);
                }
            }
            catch
            {
            }
            return bookmarkCollection;
        }
        #endregion
    }
}
