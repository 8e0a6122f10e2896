/*
 * Reads and writes the stress-test data of a test plan through named stored procedures. That data
 * is the plan's dashboard test cases and their stored parameter and description blobs, the run
 * headers, the per-test-case results of each run, per-user timing samples, and web response
 * details. Each database method registers the connection's repository with DBManager, looks up the
 * Database by its display name, builds a DbCommand for one procedure, binds parameters by name,
 * executes it and then calls DB.Close. The run id that CreateTestPlanRun returns is the runId
 * passed to UpdateTestPlanRun and to the per-test-case result methods. Parameters and descriptions
 * are stored as UTF-16 bytes and decoded the same way when read back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using EStatus = Selvivik.CommonControls.Model.Stress.EStatus;
using Selvivik.Common;
using System.Collections;
using System.Data;
using System.Web;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// Static helpers with no fields. Each call creates and disposes its own command, so calls do
    /// not share any state through this class. What they do share is the DBManager registry and the
    /// TreeModelData and GlobalSharedData singletons they read.
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Inserts one dashboard page as a test case of the plan through INSERT_TESTCASES. It then
        /// copies the id that the procedure hands back into model.Id and clears Is_New.
        /// </summary>
        internal static void SaveDashboard(TestPlan testPlan, BIModel bIModel, StressModel model)
        {
            ConfigurationHelper.SetCultureSettings();
            // The guard covers the plan, the model and the model's own BIModel. If any of them is
            // null, the method logs and returns before any database work, so model.Id and Is_New
            // keep their previous values.
            if (testPlan == null || model == null || (model.BIModel == null))
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for SaveDashboard Model can not be null.");
                return;
            }

            // The lookup on the next line is keyed by the repository's Display_name, so the
            // repository has to be registered through AddDatabase first.
            DBManager.AddDatabase(bIModel.Repository);
            Database db = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("INSERT_TESTCASES"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);
                command.SetParameter("V_TP_NAME", testPlan.Name);
                command.SetParameter("V_CONN_ID", model.BIModel.Id);

                command.SetParameter("V_USER_NAME", model.BIModel.ActualUserName);
                // Collapses doubled single quotes, so "a''b" is stored as "a'b". A null PagePath
                // throws a NullReferenceException here, before anything is executed.
                command.SetParameter("V_PAGE_PATH", model.PagePath.Replace("''", "'"));
                command.SetParameter("V_PAGE_NAME", model.PageName);
                command.SetParameter("V_ACCESS", (int)model.Access);
                // The start and end columns both receive the same local time of the save. A test
                // case row carries no real timing at this point.
                command.SetParameter("V_START_TIME", DateTime.Now);
                command.SetParameter("V_END_TIME", DateTime.Now);



                // Parameters are stored as UTF-16 bytes, so "ab" becomes 4 bytes. A null or empty
                // string is sent as a null parameter instead of an empty array. LoadDashboardsData
                // decodes this blob with the same encoding, so the two must stay in step.
                if (!string.IsNullOrEmpty(model.Parameters))
                {
                    command.SetParameter("V_PARAMETERS", System.Text.Encoding.Unicode.GetBytes(model.Parameters));
                }
                else
                {
                    command.SetParameter("V_PARAMETERS", null);
                }
                // Every named input of the procedure is bound, even when this caller has nothing
                // for it. Such inputs go out as null, as fixed text such as "0.0" and "{}", or as
                // zero.
                command.SetParameter("V_BENCHMARK_DATA", null);
                command.SetParameter("V_MODEL_TYPE", (int)model.Model_type);
                command.SetParameter("V_FORMAT", model.SelectedFormat);
                command.SetParameter("V_SLA_TIME", "0.0");
                // V_TC_ID carries the model's current Id in. After execution it is read back as
                // the id of the stored row.
                command.SetParameter("V_TC_ID", model.Id);

                command.SetParameter("V_TP_MES", null);
                command.SetParameter("V_PROMPT_BM_DATA", null);
                command.SetParameter("V_FINAL_STATUS", null);

                command.SetParameter("V_CLIENTSTATE_XML", null);
                command.SetParameter("V_PROMPT_BM_STATUS", null);
                command.SetParameter("V_SELECTORS_DATA", null);
                command.SetParameter("V_BENCHMARK_TYPE", null);

                command.SetParameter("V_SAP_REPORT_CUID", model.SAP_REPORT_CUID);

                command.SetParameter("V_PERMISSIONS_DATA", null);
                command.SetParameter("V_PERMISSIONS_STATUS", null);
                command.SetParameter("V_AUDIT_DATA", null);
                command.SetParameter("V_AUDIT_STATUS", null);
                command.SetParameter("V_TAB_USER_ID", model.Tab_User_id);

                command.SetParameter("V_SITE_ID", model.SiteId);
                command.SetParameter("V_PROJECT_ID", model.Project_Id);
                command.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                command.SetParameter("V_VIEW_ID", model.View_id);
                command.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);


                // The description uses the same UTF-16 byte encoding and the same null-for-empty
                // rule as the parameters above.
                if (!string.IsNullOrEmpty(model.Description))
                {
                    command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                }
                else
                {
                    command.SetParameter("V_DESCRIPTION", null);
                }


                command.SetParameter("V_REPORT_DEFN", null);
                command.SetParameter("V_WORKBOOK_DEFN", null);

                command.SetParameter("V_RUN_TYPE", 0);

                command.SetParameter("V_MARKUPS_DATA", null);
                command.SetParameter("V_FILTERS_DATA", null);
                command.SetParameter("V_PARAMS_DATA", null);

                // Properties and metadata are always written as the text of an empty JSON object.
                command.SetParameter("V_PROPERTIES", "{}");
                command.SetParameter("V_META_DATA", "{}");

                command.ExecuteNonQuery();

                // Reads the returned id through its text form. If the output is DBNull or not
                // numeric, int.Parse throws here, and Is_New is then left unchanged.
                model.Id = int.Parse(command.GetParameterValue("V_TC_ID").ToString());
                model.Is_New = false;

                // The command is closed explicitly before the using block disposes it.
                DB.Close(command);
            }
        }

        /// <summary>
        /// Rewrites an existing test case through UPDATE_TESTCASES using the same parameter set as
        /// SaveDashboard. model.Id selects the row, and nothing is read back afterwards, so
        /// model.Id and Is_New keep their values.
        /// </summary>
        internal static void UpdateDashboard(TestPlan testPlan, BIModel bIModel, StressModel model)
        {
            ConfigurationHelper.SetCultureSettings();
            // The same null guard as SaveDashboard: on failure it logs and returns without
            // executing anything.
            if (testPlan == null || model == null || (model.BIModel == null))
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for UpdateDashboard Model can not be null.");
                return;
            }

            DBManager.AddDatabase(bIModel.Repository);
            Database db = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("UPDATE_TESTCASES"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);
                command.SetParameter("V_TP_NAME", testPlan.Name);
                command.SetParameter("V_CONN_ID", model.BIModel.Id);

                command.SetParameter("V_USER_NAME", model.BIModel.ActualUserName);
                // Doubled single quotes are collapsed here just as on insert, so a path saved and
                // later updated is stored in the same form.
                command.SetParameter("V_PAGE_PATH", model.PagePath.Replace("''", "'"));
                command.SetParameter("V_PAGE_NAME", model.PageName);
                command.SetParameter("V_ACCESS", (int)model.Access);
                command.SetParameter("V_START_TIME", DateTime.Now);
                command.SetParameter("V_END_TIME", DateTime.Now);


                // This must use the UTF-16 encoding that SaveDashboard uses, because the loader
                // decodes both kinds of row with Encoding.Unicode.
                if (!string.IsNullOrEmpty(model.Parameters))
                {
                    command.SetParameter("V_PARAMETERS", System.Text.Encoding.Unicode.GetBytes(model.Parameters));
                }
                else
                {
                    command.SetParameter("V_PARAMETERS", null);
                }
                command.SetParameter("V_BENCHMARK_DATA", null);
                // The existing test case id is the key of the update. For a model that was never
                // saved it is whatever Id the model currently holds.
                command.SetParameter("V_TC_ID", model.Id);
                command.SetParameter("V_MODEL_TYPE", (int)model.Model_type);
                command.SetParameter("V_FORMAT", model.SelectedFormat);
                command.SetParameter("V_SLA_TIME", "0.0");
                command.SetParameter("V_TP_MES", null);
                command.SetParameter("V_PROMPT_BM_DATA", null);
                command.SetParameter("V_FINAL_STATUS", null);

                command.SetParameter("V_CLIENTSTATE_XML", null);
                command.SetParameter("V_PROMPT_BM_STATUS", null);
                command.SetParameter("V_SELECTORS_DATA", null);
                command.SetParameter("V_BENCHMARK_TYPE", null);

                command.SetParameter("V_SAP_REPORT_CUID", model.SAP_REPORT_CUID);

                command.SetParameter("V_PERMISSIONS_DATA", null);
                command.SetParameter("V_PERMISSIONS_STATUS", null);
                command.SetParameter("V_AUDIT_DATA", null);
                command.SetParameter("V_AUDIT_STATUS", null);
                command.SetParameter("V_TAB_USER_ID", model.Tab_User_id);

                command.SetParameter("V_SITE_ID", model.SiteId);
                command.SetParameter("V_PROJECT_ID", model.Project_Id);
                command.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                command.SetParameter("V_VIEW_ID", model.View_id);
                command.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);


                if (!string.IsNullOrEmpty(model.Description))
                {
                    command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                }
                else
                {
                    command.SetParameter("V_DESCRIPTION", null);
                }

                command.SetParameter("V_REPORT_DEFN", null);
                command.SetParameter("V_WORKBOOK_DEFN", null);

                command.SetParameter("V_RUN_TYPE", 0);

                command.SetParameter("V_MARKUPS_DATA", null);
                command.SetParameter("V_FILTERS_DATA", null);
                command.SetParameter("V_PARAMS_DATA", null);

                command.SetParameter("V_PROPERTIES", "{}");
                command.SetParameter("V_META_DATA", "{}");


                // No output parameter is read after the update. The caller's model is left as it
                // was.
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Deletes one test case by id through DELETE_TESTCASE. Unlike the save and update methods
        /// it has no null guard, so a null bIModel fails on the Repository access.
        /// </summary>
        internal static void DropDashboard(int id, BIModel bIModel)
        {
            ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(bIModel.Repository);
            Database db = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("DELETE_TESTCASE"))
            {
                command.SetParameter("V_TC_ID", id);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }



        /// <summary>
        /// Builds the plan's test cases from GET_TESTCASES. For each row it creates a StressModel
        /// and attaches a matching user connection. The list is then sorted by Id, each model's
        /// parameter and description blobs are filled in by LoadDashboardsData, and the result is
        /// returned with every IsDirty cleared.
        /// </summary>
        public static StressModelCollection LoadDashboards(TestPlan testPlan, BIModel model)
        {
            StressModelCollection lStressModelCollection = new StressModelCollection();
            ConfigurationHelper.SetCultureSettings();
            // If any required input is null, an empty collection is returned instead of null, so
            // callers can iterate the result without checking it.
            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadDashboards can not be null.");
                return lStressModelCollection;
            }

            DBManager.AddDatabase(model.Repository);
            Database db = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("GET_TESTCASES"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);

                // Only the first table of the cached data set is read. A null table yields an
                // empty collection.
                var result = db.CreateCachedDataSet(command, "Result");
                var table = result.Tables[0];
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        StressModel dash_model = new StressModel();
                        dash_model.Is_New = false;
                        // The id columns are parsed through their text. A DBNull value becomes ""
                        // and makes int.Parse throw, which ends the whole load because there is no
                        // catch here.
                        dash_model.Id = int.Parse(row["TC_ID"].ToString());
                        int BI_CONN_ID = int.Parse(row["BI_CONN_ID"].ToString());
                        dash_model.PagePath = row["PAGE_PATH"].ToString().Replace("''", "'");
                        dash_model.PageName = row["PAGE_NAME"].ToString();
                        dash_model.Access = (EStatus)int.Parse(row["PAGE_ACCESS"].ToString());
                        int modeltype = int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                        // Stored type 0 is treated as WebI for any saved row. For example, TC_ID
                        // 17 with PAGE_MODEL_TYPE 0 becomes WebI, while TC_ID 0 keeps
                        // (BIModelType)0. Any other stored number is cast directly.
                        if (modeltype == 0 && dash_model.Id != 0)
                        {
                            dash_model.Model_type = BIModelType.WebI;
                        }
                        else
                        {
                            dash_model.Model_type = (BIModelType)modeltype;
                        }
                        dash_model.IsSaved = true;
                        // model_ok becomes true whenever the row's own connection or user could
                        // not be matched and a fallback from the plan's connection was used
                        // instead.
                        bool model_ok = false;
                        BIModel lconnModel = null;

                        // When the row's connection id differs from the plan's current connection,
                        // the user is looked up by the stored user name among the users mapped to
                        // the plan's connection. When the ids match, the connection is fetched by
                        // id in the else branch.
                        if (BI_CONN_ID != testPlan.BIModel.Id)
                        {
                            lconnModel = testPlan.BIModel;
                            // This is the user collection of the plan's connection mapping. It can
                            // be null, in which case dash_model.BIModel stays null.
                            BIModelCollection data = TreeModelData.Instance.GetUserCollection(lconnModel.Mapping);
                            string biuser = row["BI_USER_NAME"].ToString();
                            try
                            {
                                // First choice: a user whose ActualUserName equals the name stored
                                // with the row.
                                if (data != null)
                                    dash_model.BIModel = data.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                // Second choice: the user that has the same ActualUserName and
                                // UserName as the plan's connection, flagged through model_ok.
                                if (dash_model.BIModel == null)
                                {
                                    model_ok = true;
                                    if (data != null)
                                        dash_model.BIModel = data.Where(u => u.ActualUserName == lconnModel.ActualUserName && u.UserName == lconnModel.UserName).FirstOrDefault();
                                }
                            }
                            catch {
                                // Any exception during the name lookup falls back to the same
                                // ActualUserName and UserName match against the plan's connection.
                                if (data != null)
                                    dash_model.BIModel = data.Where(u => u.ActualUserName == lconnModel.ActualUserName && u.UserName == lconnModel.UserName).FirstOrDefault();
                                model_ok = true;
                            }
                        }
                        else
                        {
                            // The same connection id is looked up in the tree data. If it is not
                            // found, the plan's own connection takes its place and the fallback is
                            // flagged.
                            lconnModel = TreeModelData.Instance.GetBIConnection(BI_CONN_ID);
                            if (lconnModel == null)
                            {
                                lconnModel = testPlan.BIModel;
                                model_ok = true;
                            }
                            // lconnModel is never null at this point, because the branch above
                            // replaces a missing connection with the plan's. The matching user
                            // still comes from its mapping.
                            BIModelCollection usercollection = TreeModelData.Instance.GetUserCollection(lconnModel.Mapping);
                            if (usercollection != null)
                                dash_model.BIModel = usercollection.Where(u => u.ActualUserName == lconnModel.ActualUserName && u.UserName == lconnModel.UserName).FirstOrDefault();
                        }
                        dash_model.SelectedFormat = row["FORMAT"].ToString();
                        // The DataRow indexer throws ArgumentException when the result set lacks
                        // the named column. Each optional column is therefore read in its own try,
                        // and a missing column becomes an empty string.
                        try
                        {
                            dash_model.SAP_REPORT_CUID = row["SAP_REPORT_CUID"].ToString();
                        }

                        catch
                        {
                            dash_model.SAP_REPORT_CUID = string.Empty;
                        }


                        try
                        {
                            // The same pattern applies to the remaining optional columns. A
                            // missing column affects only that one field and not the row.
                            dash_model.Tab_User_id = row["TAB_USER_ID"].ToString();
                        }


                        catch
                        {
                            dash_model.Tab_User_id = string.Empty;
                        }

                        try
                        {
                            dash_model.SiteId = row["SITE_ID"].ToString();
                        }


                        catch
                        {
                            dash_model.SiteId = string.Empty;
                        }

                        try
                        {
                            dash_model.Project_Id = row["PROJECT_ID"].ToString();
                        }


                        catch
                        {
                            dash_model.Project_Id = string.Empty;
                        }

                        try
                        {
                            dash_model.Workbook_id = row["WORKBOOK_ID"].ToString();
                        }


                        catch
                        {
                            dash_model.Workbook_id = string.Empty;
                        }

                        try
                        {
                            dash_model.View_id = row["VIEW_ID"].ToString();
                        }


                        catch
                        {
                            dash_model.View_id = string.Empty;
                        }

                        try
                        {
                            dash_model.tableau_content_url = row["TAB_CONTENT_URL"].ToString();
                        }

                        catch
                        {
                            dash_model.tableau_content_url = string.Empty;
                        }

                        // IsDirty ends up true only for rows where a fallback connection or user
                        // was used. The final pass before the return clears it again.
                        dash_model.IsDirty = true;
                        if (!model_ok)
                            dash_model.IsDirty = false;
                        dash_model.Is_New = false;
                        lStressModelCollection.Add(dash_model);
                    }
                }
                // The command is closed before the blob load, and LoadDashboardsData opens its own
                // commands.
                DB.Close(command);
                // The collection is rebuilt in ascending Id order. LoadDashboardsData then fills
                // the same StressModel instances, which later sorts still hold.
                lStressModelCollection = new StressModelCollection(lStressModelCollection.OrderBy(r => r.Id));
                LoadDashboardsData(testPlan, model, lStressModelCollection);
            }
            // The collection is sorted by Id once more. The objects are the ones the blob load has
            // just filled, so nothing loaded is lost by rebuilding the collection.
            lStressModelCollection = new StressModelCollection(lStressModelCollection.OrderBy(r => r.Id).AsEnumerable());
            // Every returned model starts with IsDirty false, whatever the fallback logic or the
            // blob load set before.
            lStressModelCollection.ToList().ForEach(c => c.IsDirty = false);
            return lStressModelCollection;
        }
        /// <summary>
        /// Fills Parameters and Description for each dashboard from GET_BYTEA_DATA, with up to 50
        /// queries running at once. Each model's DataLoadStatus goes from Running to Pass. The
        /// method waits until no model is Running or None, and logs any error instead of throwing
        /// it.
        /// </summary>
        public static void LoadDashboardsData(TestPlan testPlan, BIModel model, StressModelCollection collection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // This caps the loop at 50 concurrent iterations. Each one runs its own procedure
                // call against the shared Database object.
                var parallelOptions = new ParallelOptions();
                parallelOptions.MaxDegreeOfParallelism = 50;
                Parallel.ForEach<StressModel>(collection, parallelOptions, (dashboard, loopstate) =>
                {
                    // This is repeated inside the body because iterations may run on thread-pool
                    // threads other than the caller's thread.
                    ConfigurationHelper.SetCultureSettings();
                    dashboard.DataLoadStatus = EStatus.Running;
                    using (DbCommand command = database.CreateProcedure("GET_BYTEA_DATA"))
                    {
                        command.SetParameter("V_TESTPLAN_TYPE", "stress");
                        command.SetParameter("V_TYPE", "benchmark");
                        command.SetParameter("V_TP_ID", testPlan.Id);
                        command.SetParameter("V_TC_ID", dashboard.Id);
                        // V_TP_RUN_ID receives the dashboard id as well, the same value sent as
                        // V_TC_ID.
                        command.SetParameter("V_TP_RUN_ID", dashboard.Id);

                        var result = database.CreateCachedDataSet(command, "Result");
                        var table = result.Tables[0];

                        // Only the first returned row is used. With no rows, the model keeps its
                        // current Parameters and Description.
                        if (table != null && table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            // DBNull turns into "" through ToString, so a null blob is skipped.
                            // Otherwise the value is cast to byte[] and decoded as UTF-16,
                            // mirroring how SaveDashboard stored it.
                            if (!string.IsNullOrEmpty(row["PAGE_PARAMETER"].ToString()))
                            {
                                dashboard.Parameters = Encoding.Unicode.GetString((byte[])row["PAGE_PARAMETER"]);
                            }
                            // Any failure while reading or decoding the description is swallowed,
                            // and the previous Description stays in place.
                            try
                            {
                                object data = row["DESCRIPTION"];
                                if (data != DBNull.Value)
                                {
                                    dashboard.Description = Encoding.Unicode.GetString((byte[])data);
                                }
                            }
                            catch
                            {
                            }
                        }

                        DB.Close(command);
                    }
                    // Pass is set whether or not a row was found. Only an exception in the body
                    // keeps a model at Running.
                    dashboard.DataLoadStatus = EStatus.Pass;
                });
                int completed = 0;
                // This counts the models still Running or never started (None). The loop below
                // re-checks every 5 seconds until that count reaches zero.
                completed = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();

                while (completed > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    completed = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                }
            }
            catch (Exception e)
            {
                // An exception in any iteration reaches here as an AggregateException after the
                // parallel loop ends. It is logged, the polling is skipped, and some models may be
                // left at Running.
                Logger4Net.WriteException(e);
            }


        }
        /// <summary>
        /// Inserts the header of a new plan run through INSERT_TESTPLAN_RUN with status Running and
        /// the totals derived from results. It returns the run id the procedure hands back. Nothing
        /// here is caught, so any failure reaches the caller.
        /// </summary>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, StressRunResultCollection results)
        {
            DBManager.AddDatabase(model.Repository);
            ConfigurationHelper.SetCultureSettings();
            Database db = DBManager.Databases[model.Repository.Display_name];
            int tplanrunid = 0;

            string lrunUser = string.Empty;
            // On a server the scheduled user is recorded. Otherwise the name of the logged-in user
            // from the tree data is used.
            if (GlobalSharedData.Instance.IsServer)
            {
                lrunUser = GlobalSharedData.Instance.ScheduleUser;

            }
            else
            {
                lrunUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            using (DbCommand command = db.CreateProcedure("INSERT_TESTPLAN_RUN"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);
                command.SetParameter("V_TP_NAME", testPlan.Name);
                command.SetParameter("V_BI_CONN_ID", model.Id);

                command.SetParameter("V_BI_USER", model.UserName);
                // The type is taken from the plan's own connection, not from the model argument,
                // which supplies only the connection id and user.
                command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                command.SetParameter("V_SETTINGS", testPlan.Settings);
                int totalTestCases = 0;
                int successTestCases = 0;
                int timeoutTestCases = 0;
                int failedTestCases = 0;
                int errTests = 0;
                // Entries whose page is named "Average Login Time" are left out of every total. A
                // null PageName throws on this line.
                var users_results = results.Where(r => !r.DashboardModel.PageName.Equals("Average Login Time")).ToList();
                foreach (var result in users_results)
                {
                    // Each count is the integer sum of the matching entries' text values. For
                    // example, RunCount entries "10" and "5" give 15. A non-numeric value throws
                    // FormatException.
                    totalTestCases = totalTestCases + result.RunCollection.Where(w => w.GroupType == eGroup.RunCount).Select(s => int.Parse(s.Value)).Sum();
                    timeoutTestCases = timeoutTestCases + result.RunCollection.Where(w => w.GroupType == eGroup.TotalTimeouts).Select(s => int.Parse(s.Value)).Sum();
                    errTests = errTests + result.RunCollection.Where(w => w.GroupType == eGroup.NumberOfFailures).Select(s => int.Parse(s.Value)).Sum();

                }
                // Success is the total minus timeouts, and failures are set equal to timeouts. For
                // example, total 15 and timeouts 3 give success 12 and failed 3.
                successTestCases = totalTestCases - timeoutTestCases;
                failedTestCases = timeoutTestCases;

                command.SetParameter("V_TOTAL_TC", totalTestCases);
                command.SetParameter("V_SUCCESS_TC", successTestCases);
                command.SetParameter("V_FAILED_TC", failedTestCases);
                command.SetParameter("V_ERROR_TC", errTests);
                command.SetParameter("V_TIMEOUT_TC", timeoutTestCases);
                command.SetParameter("V_STATUS", (int)EStatus.Running);

                command.SetParameter("V_RUN_USER", lrunUser);

                // The flag is bound as a single character, 'Y' or 'N'.
                command.SetParameter("V_IS_SERVER_RUN", (GlobalSharedData.Instance.IsServer ? 'Y' : 'N'));
                // 0 is sent in, and the new run id comes back through the same parameter.
                command.SetParameter("V_TP_RUN_ID", tplanrunid);



                command.ExecuteNonQuery();
                // If the output is DBNull, int.Parse throws and the exception propagates.
                tplanrunid = int.Parse(command.GetParameterValue("V_TP_RUN_ID").ToString());

                DB.Close(command);
            }
            return tplanrunid;
        }

        /// <summary>
        /// Rewrites the run header identified by runId through UPDATE_TESTPLAN_RUN. Totals are
        /// recomputed from results in the same way as CreateTestPlanRun, a final status is chosen,
        /// and an audit record is added when a status was set. Every failure is logged and not
        /// rethrown.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, StressRunResultCollection results, int runId)
        {
            string lrunUser = string.Empty;
            ConfigurationHelper.SetCultureSettings();
            if (GlobalSharedData.Instance.IsServer)
            {
                lrunUser = GlobalSharedData.Instance.ScheduleUser;

            }
            else
            {
                lrunUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            // The try covers the database update and the audit insert. The run-user lookup above
            // runs outside it.
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = db.CreateProcedure("UPDATE_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_RUNID", runId);

                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);

                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);
                    int totalTestCases = 0;
                    int successTestCases = 0;
                    int timeoutTestCases = 0;
                    int failedTestCases = 0;
                    int errTests = 0;
                    // The totals come from the same exclusion and summing rules as
                    // CreateTestPlanRun, so the header's counts match the ones written at creation
                    // for the same results.
                    var users_results = results.Where(r => !r.DashboardModel.PageName.Equals("Average Login Time")).ToList();
                    foreach (var result in users_results)
                    {
                        totalTestCases = totalTestCases + result.RunCollection.Where(w => w.GroupType == eGroup.RunCount).Select(s => int.Parse(s.Value)).Sum();
                        timeoutTestCases = timeoutTestCases + result.RunCollection.Where(w => w.GroupType == eGroup.TotalTimeouts).Select(s => int.Parse(s.Value)).Sum();
                        errTests = errTests + result.RunCollection.Where(w => w.GroupType == eGroup.NumberOfFailures).Select(s => int.Parse(s.Value)).Sum();

                    }
                    successTestCases = totalTestCases - timeoutTestCases;
                    failedTestCases = timeoutTestCases;



                    // The checks run in order. With total 20 and timeouts 0, success is 20 and the
                    // status is Pass. With total 20, timeouts 2 and failures 1, it is Error. With
                    // total 20, timeouts 2 and failures 0, it is Fail, because failed is set equal
                    // to timeouts. A status still None is sent as None.
                    EStatus lStatus = EStatus.None;
                    if (totalTestCases == successTestCases)
                    {
                        lStatus = EStatus.Pass;
                    }
                    else if (errTests > 0)
                    {
                        lStatus = EStatus.Error;
                    }
                    else if (errTests == 0 && failedTestCases > 0)
                    {
                        lStatus = EStatus.Fail;
                    }
                    else if (errTests == 0 && failedTestCases == 0 && timeoutTestCases > 0)
                    {
                        lStatus = EStatus.TimedOut;
                    }
                    command.SetParameter("V_TOTAL_TC", totalTestCases);
                    command.SetParameter("V_SUCCESS_TC", successTestCases);
                    command.SetParameter("V_FAILED_TC", failedTestCases);
                    command.SetParameter("V_ERROR_TC", errTests);
                    command.SetParameter("V_TIMEOUT_TC", timeoutTestCases);
                    command.SetParameter("V_STATUS", (int)lStatus);
                    command.SetParameter("V_RUN_USER", lrunUser);

                    command.SetParameter("V_IS_SERVER_RUN", (GlobalSharedData.Instance.IsServer ? 'Y' : 'N'));
                    // The three V_ALM_* inputs are sent empty, with the run id as the text "0".
                    command.SetParameter("V_ALM_STATUS", String.Empty);
                    command.SetParameter("V_ALM_MESSAGE", String.Empty);
                    command.SetParameter("V_ALM_RUN_ID", "0");

                    command.ExecuteNonQuery();

                    DB.Close(command);
                    // The audit row is written only for a decided status. It records the logged-in
                    // user's UserId and the status name as text.
                    if (!lStatus.Equals(EStatus.None))
                    {
                        DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, lStatus.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);

            }

        }


        /// <summary>
        /// Inserts one test case's results for the plan run runId through INSERT_STRESS_TC_RUN.
        /// Per-run metrics go into numbered parameter slots, one per eRun value, and the new
        /// test-case run id is stored in runResult.RunId. Errors are logged, and in that case
        /// runResult.RunId is left as it was.
        /// </summary>
        public static void SaveResultToRunHistory(StressRunResult runResult, BIModel model, TestPlan testPlan, int runId)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                int testPlanRunId = runId;
                int testId = runResult.DashboardModel.Id;

                // The loop below iterates once per eRun member and casts each index back to eRun.
                // This relies on the members having the consecutive values 0, 1, 2 and so on.
                IEnumerable<eRun> values = Enum.GetValues(typeof(eRun)).OfType<eRun>();
                Logger4Net.Write(LogLevel.Debug, "Started Inserting Run Related Data........................");
                using (DbCommand command = db.CreateProcedure("INSERT_STRESS_TC_RUN"))
                {
                    // Each text value is trimmed, and a null becomes an empty string so the
                    // binding never receives null. The path also has its doubled single quotes
                    // collapsed.
                    string lPlanName = testPlan.Name == null ? "" : testPlan.Name.Trim();
                    string lModelUserName = model.UserName == null ? "" : model.UserName.Trim();
                    string lDashboardPagePath = runResult.DashboardModel.PagePath == null ? "" : runResult.DashboardModel.PagePath.Trim().Replace("''", "'");
                    string lDashboardModelPageName = runResult.DashboardModel.PageName == null ? "" : runResult.DashboardModel.PageName.Trim();
                    byte[] parameterData = null;

                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Parameters))
                    {
                        parameterData = Encoding.Unicode.GetBytes(runResult.DashboardModel.Parameters);
                    }

                    // This is the number of distinct run indexes present in the results. Entries
                    // with run indexes 0, 0 and 1 give 2.
                    int noOfRuns = runResult.RunCollection.Select(r => r.RunIndex).Distinct().Count();

                    command.SetParameter("V_TP_ID", testPlan.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Id :" + testPlan.Id);

                    command.SetParameter("V_TC_ID", testId);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase Id :" + testId);

                    command.SetParameter("V_TP_NAME", lPlanName);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Name :" + lPlanName);

                    command.SetParameter("V_TP_RUN_ID", testPlanRunId);
                    Logger4Net.Write(LogLevel.Debug, "\nRun Id :" + testPlanRunId);

                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nConnection Id :" + model.Id);

                    command.SetParameter("V_BI_USER", lModelUserName);
                    Logger4Net.Write(LogLevel.Debug, "\nUser Name :" + lModelUserName);

                    command.SetParameter("V_PAGE_PATH", lDashboardPagePath);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Path :" + lDashboardPagePath);

                    command.SetParameter("V_PAGE", lDashboardModelPageName);
                    Logger4Net.Write(LogLevel.Debug, "\nPage Name :" + lDashboardModelPageName);

                    command.SetParameter("V_MODEL_TYPE", (int)runResult.DashboardModel.Model_type);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Type :" + runResult.DashboardModel.Model_type);

                    // An empty or null parameter string is sent here as DBNull.Value, not as a
                    // plain null as in SaveDashboard.
                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Parameters))
                    {
                        command.SetParameter("V_PARAMETERS", parameterData);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + Encoding.UTF8.GetString(parameterData));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", DBNull.Value);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + DBNull.Value.ToString());
                    }

                    command.SetParameter("V_NOOFRUNS", noOfRuns);
                    Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + noOfRuns);

                    // Slot n, as in V_AVG_TIME_RUN1, holds the metrics of run index n-1. Each
                    // metric is the first RunCollection entry with the matching GroupType and
                    // RunIndex.
                    for (int runIndex = 0; runIndex < values.Count(); runIndex++)
                    {

                        {
                            var runTime = (eRun)runIndex;
                            // The status depends on the dashboard collection and not on the run
                            // index, so every slot gets the same value. It is 3 when all entries
                            // have RunStatus Pass and 4 otherwise, which the log line reports as
                            // Pass or Error.
                            var totalRunCount = runResult.DashboardModelCollection.Count;
                            var totalRunCountSuccess = runResult.DashboardModelCollection.Where(a => a.RunStatus == EStatus.Pass).Count();
                            command.SetParameter("V_RUNSTATUS" + (runIndex + 1).ToString(), totalRunCount == totalRunCountSuccess ? 3 : 4);
                            Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + (totalRunCount == totalRunCountSuccess ? EStatus.Pass : EStatus.Error).ToString());
                            double averageRunTime = 0;
                            double totalTimeOut = 0;
                            double minTime = 0;
                            double maxTime = 0;
                            double totalCounter = 0;

                            averageRunTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            totalTimeOut = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            minTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            maxTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            totalCounter = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.RunCount && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.RunCount && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());
                            // Login timeouts are read as an integer. Text such as "2.5" makes
                            // Convert.ToInt32 throw, and the catch then records 0 for that slot.
                            int loginFailures = 0;
                            try
                            {
                                loginFailures = runResult.RunCollection.Where(w => w.GroupType == eGroup.LoginTimeOuts && w.RunIndex == runTime).Select(s => s.Value).FirstOrDefault() == null ? 0 : Convert.ToInt32(runResult.RunCollection.Where(w => w.GroupType == eGroup.LoginTimeOuts && w.RunIndex == runTime).Select(s => s.Value).FirstOrDefault());
                            }
                            catch
                            {
                                loginFailures = 0;
                            }
                            command.SetParameter("V_LOGIN_FAILURES_RUN" + (runIndex + 1).ToString(), loginFailures);
                            Logger4Net.Write(LogLevel.Debug, "\nLogin Failures -Run" + (runIndex + 1).ToString() + " :" + loginFailures);
                            // These metrics are sent as text, formatted by double.ToString under
                            // the current culture. Bytes per second is the only one sent as a
                            // number.
                            command.SetParameter("V_AVG_TIME_RUN" + (runIndex + 1).ToString(), averageRunTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nAverage RunTime -Run" + (runIndex + 1).ToString() + " :" + averageRunTime);
                            command.SetParameter("V_TOTAL_TIMEOUT" + (runIndex + 1).ToString(), totalTimeOut.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nTotal Time -Run" + (runIndex + 1).ToString() + " :" + totalTimeOut);
                            command.SetParameter("V_MIN_TIME_RUN" + (runIndex + 1).ToString(), minTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nMinimum RunTime -Run" + (runIndex + 1).ToString() + " :" + minTime);
                            command.SetParameter("V_MAX_TIME_RUN" + (runIndex + 1).ToString(), maxTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nMaximum RunTime -Run" + (runIndex + 1).ToString() + " :" + maxTime);
                            command.SetParameter("V_TOTAL_RUN" + (runIndex + 1).ToString(), totalCounter.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nTotal Runs -Run" + (runIndex + 1).ToString() + " :" + totalCounter);
                            // The size limits of the message and response-code parameters for this
                            // slot are read from the command's parameter list. If nothing matches,
                            // the size stays 0 and no truncation happens.
                            string mesParameterNamePattern = "V_MESSAGE" + (runIndex + 1).ToString();
                            string webResponsesPattern = "V_WEBRESPONSECODES" + (runIndex + 1).ToString();
                            int mesParameterSize = 0;
                            int webResParameterSize = 0;
                            // The match is a case-insensitive substring test, and the last match
                            // wins. The pattern "V_MESSAGE1" would also match a parameter named
                            // "V_MESSAGE10".
                            foreach (DbParameter param in command.Parameters)
                            {
                                if (param.ParameterName.ToUpper().Contains(mesParameterNamePattern.ToUpper()))
                                {
                                    mesParameterSize = param.Size;
                                }

                                if (param.ParameterName.ToUpper().Contains(webResponsesPattern.ToUpper()))
                                {
                                    webResParameterSize = param.Size;
                                }
                            }
                            string messages = (runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.Message && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());


                            // A message at least as long as the parameter size is cut to size
                            // minus 2 characters. With size 4000, a 5000-character message keeps
                            // its first 3998 characters before trimming.
                            if (mesParameterSize > 0 && !string.IsNullOrEmpty(messages) && messages.Length >= mesParameterSize)
                            {
                                messages = messages.Substring(0, mesParameterSize - 2);
                            }

                            // With no message entry for this run index, an empty string is bound.
                            string message = messages == null ? "" : messages.Trim();
                            command.SetParameter(mesParameterNamePattern, message);
                            Logger4Net.Write(LogLevel.Debug, "\nMessages :" + System.Convert.ToString(message));
                            double ByteSec = 0;
                            ByteSec = runResult.RunCollection.
                           Where(a => a.GroupType == eGroup.BytesPerSec && a.RunIndex == runTime).
                           Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                           Where(a => a.GroupType == eGroup.BytesPerSec && a.RunIndex == runTime).
                           Select(a => a.Value).FirstOrDefault());
                            command.SetParameter("V_BYTE_SEC" + (runIndex + 1).ToString(), ByteSec);
                            Logger4Net.Write(LogLevel.Debug, "\nBytes Per Second -Run" + ((runIndex + 1).ToString()) + " :" + ByteSec);
                            string webreponesCodes = (runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.WebResponseCodes && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());


                            // Response codes are truncated by the same rule as messages, using
                            // their own parameter's size.
                            if (webResParameterSize > 0 && !string.IsNullOrEmpty(webreponesCodes) && webreponesCodes.Length >= webResParameterSize)
                            {
                                webreponesCodes = webreponesCodes.Substring(0, webResParameterSize - 2);
                            }

                            string websResponses = webreponesCodes == null ? "" : webreponesCodes.Trim();
                            command.SetParameter(webResponsesPattern, websResponses);
                            Logger4Net.Write(LogLevel.Debug, "\nResponseCodes :" + System.Convert.ToString(websResponses));
                        }

                    }
                    // This runs after the loop, so for slots 3, 4 and 5 the placeholder values
                    // here replace anything the loop set.
                    SetDeprecatedParameters(command);
                    // The current RunId is sent in and replaced with the value the procedure
                    // returns after execution.
                    command.SetParameter("V_TC_RUN_ID", runResult.RunId);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase RunId : " + runResult.RunId);
                    command.SetParameter("V_ID", 0);

                    // The disposition is stored as UTF-16 bytes, and a null or empty string is
                    // sent as null.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runResult.DashboardModel.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }

                    command.ExecuteNonQuery();
                    // If the output is DBNull, int.Parse throws. The outer catch logs it, and
                    // RunId keeps its earlier value.
                    runResult.RunId = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase RunId Returned : " + runResult.RunId);
                    Logger4Net.Write(LogLevel.Debug, "\nRun Data Inserted Successfully.........");
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Binds slots 3 to 5 of the per-run parameters with zero, empty strings and 0.0, so every
        /// slot the procedure accepts gets a value. Both result-history methods call it after their
        /// loop.
        /// </summary>
        private static void SetDeprecatedParameters(DbCommand command)
        {
            double d = 0;
            command.SetParameter("V_RUNSTATUS3", 0);
            command.SetParameter("V_AVG_TIME_RUN3", "");
            command.SetParameter("V_TOTAL_TIMEOUT3", "");
            command.SetParameter("V_MIN_TIME_RUN3", "");
            command.SetParameter("V_MAX_TIME_RUN3", "");
            command.SetParameter("V_TOTAL_RUN3", "");
            command.SetParameter("V_MESSAGE3", "");
            command.SetParameter("V_BYTE_SEC3", d);
            command.SetParameter("V_WEBRESPONSECODES3", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN3", 0);

            command.SetParameter("V_RUNSTATUS4", 0);
            command.SetParameter("V_AVG_TIME_RUN4", "");
            command.SetParameter("V_TOTAL_TIMEOUT4", "");
            command.SetParameter("V_MIN_TIME_RUN4", "");
            command.SetParameter("V_MAX_TIME_RUN4", "");
            command.SetParameter("V_TOTAL_RUN4", "");
            command.SetParameter("V_MESSAGE4", "");
            command.SetParameter("V_BYTE_SEC4", d);
            command.SetParameter("V_WEBRESPONSECODES4", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN4", 0);

            command.SetParameter("V_RUNSTATUS5", 0);
            command.SetParameter("V_AVG_TIME_RUN5", "");
            command.SetParameter("V_TOTAL_TIMEOUT5", "");
            command.SetParameter("V_MIN_TIME_RUN5", "");
            command.SetParameter("V_MAX_TIME_RUN5", "");
            command.SetParameter("V_TOTAL_RUN5", "");
            command.SetParameter("V_MESSAGE5", "");
            command.SetParameter("V_BYTE_SEC5", d);
            command.SetParameter("V_WEBRESPONSECODES5", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN5", 0);
        }

        /// <summary>
        /// Returns the test-case run id stored for a plan, test case and plan run through
        /// GET_STRESS_TESTCASE_RUNID, or 0 when there is no row or any error occurs.
        /// </summary>
        public static int GetTestCaseRunId(BIModel model, int tc_id, int tp_id, int tp_runid)
        {
            int tc_run_id = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];


                using (DbCommand command = db.CreateProcedure("GET_STRESS_TESTCASE_RUNID"))
                {
                    command.SetParameter("V_TP_ID", tp_id);
                    command.SetParameter("V_TC_ID", tc_id);
                    command.SetParameter("V_TP_RUN_ID", tp_runid);

                    var result = db.CreateCachedDataSet(command, "Result");
                    var table = result.Tables[0];
                    if (table != null && table.Rows.Count > 0)
                    {

                        // The first column of the first row is taken. A DBNull value makes
                        // Convert.ToInt32 throw InvalidCastException, which the catch turns into
                        // 0.
                        tc_run_id = Convert.ToInt32(table.Rows[0][0]);

                    }
                }
            }
            catch
            {
                tc_run_id = 0;
            }
            return tc_run_id;
        }
        /// <summary>
        /// Rewrites an existing test-case run, keyed by tc_runid, through UPDATE_STRESS_TC_RUN. It
        /// builds the per-run slots in the same way as SaveResultToRunHistory. Unlike the insert it
        /// binds no V_ID, reads nothing back, and leaves runResult.RunId unchanged.
        /// </summary>
        public static void UpdateResultToRunHistory(StressRunResult runResult, BIModel model, TestPlan testPlan, int runId, int tc_runid)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                int testPlanRunId = runId;
                int run_id = tc_runid;
                int testId = runResult.DashboardModel.Id;

                IEnumerable<eRun> values = Enum.GetValues(typeof(eRun)).OfType<eRun>();
                Logger4Net.Write(LogLevel.Info, "Started Updating Run Related Data........................");
                using (DbCommand command = db.CreateProcedure("UPDATE_STRESS_TC_RUN"))
                {
                    string lPlanName = testPlan.Name == null ? "" : testPlan.Name.Trim();
                    string lModelUserName = model.UserName == null ? "" : model.UserName.Trim();
                    string lDashboardPagePath = runResult.DashboardModel.PagePath == null ? "" : runResult.DashboardModel.PagePath.Trim().Replace("''", "'");
                    string lDashboardModelPageName = runResult.DashboardModel.PageName == null ? "" : runResult.DashboardModel.PageName.Trim();
                    byte[] parameterData = null;

                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Parameters))
                    {
                        parameterData = Encoding.Unicode.GetBytes(runResult.DashboardModel.Parameters);
                    }

                    int noOfRuns = runResult.RunCollection.Select(r => r.RunIndex).Distinct().Count();

                    // The given test-case run id selects the row. A value of 0, which
                    // GetTestCaseRunId returns when nothing is found, is sent through as is.
                    command.SetParameter("V_TC_RUN_ID", run_id);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase  Run Id :" + run_id);

                    command.SetParameter("V_TP_ID", testPlan.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Id :" + testPlan.Id);

                    command.SetParameter("V_TC_ID", testId);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase Id :" + testId);

                    command.SetParameter("V_TP_NAME", lPlanName);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Name :" + lPlanName);

                    command.SetParameter("V_TP_RUN_ID", testPlanRunId);
                    Logger4Net.Write(LogLevel.Debug, "\nRun Id :" + testPlanRunId);

                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nConnection Id :" + model.Id);

                    command.SetParameter("V_BI_USER", lModelUserName);
                    Logger4Net.Write(LogLevel.Debug, "\nUser Name :" + lModelUserName);

                    command.SetParameter("V_PAGE_PATH", lDashboardPagePath);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Path :" + lDashboardPagePath);

                    command.SetParameter("V_PAGE", lDashboardModelPageName);
                    Logger4Net.Write(LogLevel.Debug, "\nPage Name :" + lDashboardModelPageName);

                    command.SetParameter("V_MODEL_TYPE", (int)runResult.DashboardModel.Model_type);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Type :" + runResult.DashboardModel.Model_type);

                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Parameters))
                    {
                        command.SetParameter("V_PARAMETERS", parameterData);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + Encoding.UTF8.GetString(parameterData));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", DBNull.Value);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + DBNull.Value.ToString());
                    }

                    command.SetParameter("V_NOOFRUNS", noOfRuns);
                    Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + noOfRuns);

                    // Same slot layout, lookups, defaults and truncation as in
                    // SaveResultToRunHistory, so the two methods write the same columns in the
                    // same form.
                    for (int runIndex = 0; runIndex < values.Count(); runIndex++)
                    {

                        {
                            var runTime = (eRun)runIndex;
                            var totalRunCount = runResult.DashboardModelCollection.Count;
                            var totalRunCountSuccess = runResult.DashboardModelCollection.Where(a => a.RunStatus == EStatus.Pass).Count();
                            command.SetParameter("V_RUNSTATUS" + (runIndex + 1).ToString(), totalRunCount == totalRunCountSuccess ? 3 : 4);
                            Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + (totalRunCount == totalRunCountSuccess ? EStatus.Pass : EStatus.Error).ToString());
                            double averageRunTime = 0;
                            double totalTimeOut = 0;
                            double minTime = 0;
                            double maxTime = 0;
                            double totalCounter = 0;
                            averageRunTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            totalTimeOut = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            minTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            maxTime = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            totalCounter = runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.RunCount && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.RunCount && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());
                            int loginFailures = 0;
                            try
                            {
                                loginFailures = runResult.RunCollection.Where(w => w.GroupType == eGroup.LoginTimeOuts && w.RunIndex == runTime).Select(s => s.Value).FirstOrDefault() == null ? 0 : Convert.ToInt32(runResult.RunCollection.Where(w => w.GroupType == eGroup.LoginTimeOuts && w.RunIndex == runTime).Select(s => s.Value).FirstOrDefault());
                            }
                            catch
                            {
                                loginFailures = 0;
                            }
                            command.SetParameter("V_LOGIN_FAILURES_RUN" + (runIndex + 1).ToString(), loginFailures);
                            Logger4Net.Write(LogLevel.Debug, "\nLogin Failures -Run" + (runIndex + 1).ToString() + " :" + loginFailures);
                            command.SetParameter("V_AVG_TIME_RUN" + (runIndex + 1).ToString(), averageRunTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nAverage RunTime -Run" + (runIndex + 1).ToString() + " :" + averageRunTime);
                            command.SetParameter("V_TOTAL_TIMEOUT" + (runIndex + 1).ToString(), totalTimeOut.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nTotal Time -Run" + (runIndex + 1).ToString() + " :" + totalTimeOut);
                            command.SetParameter("V_MIN_TIME_RUN" + (runIndex + 1).ToString(), minTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nMinimum RunTime -Run" + (runIndex + 1).ToString() + " :" + minTime);
                            command.SetParameter("V_MAX_TIME_RUN" + (runIndex + 1).ToString(), maxTime.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nMaximum RunTime -Run" + (runIndex + 1).ToString() + " :" + maxTime);
                            command.SetParameter("V_TOTAL_RUN" + (runIndex + 1).ToString(), totalCounter.ToString());
                            Logger4Net.Write(LogLevel.Debug, "\nTotal Runs -Run" + (runIndex + 1).ToString() + " :" + totalCounter);
                            string mesParameterNamePattern = "V_MESSAGE" + (runIndex + 1).ToString();
                            string webResponsesPattern = "V_WEBRESPONSECODES" + (runIndex + 1).ToString();
                            int mesParameterSize = 0;
                            int webResParameterSize = 0;
                            foreach (DbParameter param in command.Parameters)
                            {
                                if (param.ParameterName.ToUpper().Contains(mesParameterNamePattern.ToUpper()))
                                {
                                    mesParameterSize = param.Size;
                                }

                                if (param.ParameterName.ToUpper().Contains(webResponsesPattern.ToUpper()))
                                {
                                    webResParameterSize = param.Size;
                                }
                            }
                            string messages = (runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.Message && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());


                            if (mesParameterSize > 0 && !string.IsNullOrEmpty(messages) && messages.Length >= mesParameterSize)
                            {
                                messages = messages.Substring(0, mesParameterSize - 2);
                            }

                            string message = messages == null ? "" : messages.Trim();
                            command.SetParameter(mesParameterNamePattern, message);
                            Logger4Net.Write(LogLevel.Debug, "\nMessages :" + System.Convert.ToString(message));
                            double ByteSec = 0;
                            ByteSec = runResult.RunCollection.
                           Where(a => a.GroupType == eGroup.BytesPerSec && a.RunIndex == runTime).
                           Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.
                           Where(a => a.GroupType == eGroup.BytesPerSec && a.RunIndex == runTime).
                           Select(a => a.Value).FirstOrDefault());
                            command.SetParameter("V_BYTE_SEC" + (runIndex + 1).ToString(), ByteSec);
                            Logger4Net.Write(LogLevel.Debug, "\nBytes Per Second -Run" + ((runIndex + 1).ToString()) + " :" + ByteSec);
                            string webreponesCodes = (runResult.RunCollection.
                                Where(a => a.GroupType == eGroup.WebResponseCodes && a.RunIndex == runTime).
                                Select(a => a.Value).FirstOrDefault());

                            if (webResParameterSize > 0 && !string.IsNullOrEmpty(webreponesCodes) && webreponesCodes.Length >= webResParameterSize)
                            {
                                webreponesCodes = webreponesCodes.Substring(0, webResParameterSize - 2);
                            }

                            string websResponses = webreponesCodes == null ? "" : webreponesCodes.Trim();
                            command.SetParameter(webResponsesPattern, websResponses);
                            Logger4Net.Write(LogLevel.Debug, "\nResponseCodes :" + System.Convert.ToString(websResponses));
                        }

                    }
                    // Again this must follow the loop, so that the placeholder values for slots 3
                    // to 5 are the ones sent.
                    SetDeprecatedParameters(command);

                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runResult.DashboardModel.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }

                    // No output is read. A failure is logged by the catch below, and the caller
                    // gets no signal of it.
                    command.ExecuteNonQuery();
                    Logger4Net.Write(LogLevel.Debug, "\nRun Data Updated Successfully.........");
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the run headers of a plan from GET_T_TESTPLAN_RUN, one StressTestRunHistory per
        /// row. It has no guard or catch, so a null argument or an unparsable column reaches the
        /// caller.
        /// </summary>
        public static StressTestRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            StressTestRunHistoryCollection lStressTestRunHistoryCollection = new StressTestRunHistoryCollection();
            DBManager.AddDatabase(model.Repository);

            ConfigurationHelper.SetCultureSettings();

            Database db = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("GET_T_TESTPLAN_RUN"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);

                var result = db.CreateCachedDataSet(command, "Result");
                var table = result.Tables[0];
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        StressTestRunHistory runHistory = new StressTestRunHistory();
                        runHistory.Id = int.Parse(row["TP_RUN_ID"].ToString());
                        runHistory.TP_Id = int.Parse(row["TP_ID"].ToString());
                        runHistory.TP_Name = row["TP_NAME"].ToString();
                        // The stored run time is converted to a DateTime and passed through the
                        // tree data's ParseRequestDate before it is shown.
                        runHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                        runHistory.RunType = int.Parse(row["TP_TYPE"].ToString());
                        runHistory.Total = int.Parse(row["TOTAL_TC"].ToString());
                        runHistory.Success = int.Parse(row["SUCCESS_TC"].ToString());
                        runHistory.Failed = int.Parse(row["FAILED_TC"].ToString());
                        // The stored status number is cast straight to EStatus. A number with no
                        // matching member is kept as is.
                        runHistory.Status = (EStatus)(int.Parse(row["STATUS"].ToString()));
                        runHistory.RunUser = row["RUN_USER"].ToString();
                        lStressTestRunHistoryCollection.Add(runHistory);
                    }
                }
                DB.Close(command);
            }
            return lStressTestRunHistoryCollection;
        }

        /// <summary>
        /// Reads per-run status counts for charting from GET_T_TESTPLAN_STATUS_RUN. Each row
        /// becomes a ChartStatusModel with a run label, a time and a count.
        /// </summary>
        public static ChartStatusCollection LoadStatusRunHistory(TestPlan testPlan, BIModel model)
        {
            ChartStatusCollection statusCollection = new ChartStatusCollection();
            DBManager.AddDatabase(model.Repository);

            ConfigurationHelper.SetCultureSettings();

            Database db = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("GET_T_TESTPLAN_STATUS_RUN"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);

                var result = db.CreateCachedDataSet(command, "Result");
                var table = result.Tables[0];
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        ChartStatusModel runHistory = new ChartStatusModel();

                        runHistory.Id = int.Parse(row["TP_RUN_ID"].ToString());
                        runHistory.StatusCode = row["TP_STATUS_CODE"].ToString();
                        // The label is the eRun member at Id minus 1. For Id 1 it is the name of
                        // the member whose value is 0, and an Id with no matching member yields
                        // the number as text.
                        runHistory.runCode = ((eRun)(Convert.ToInt32(runHistory.Id) - 1)).ToString();
                        runHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                        runHistory.Value = int.Parse(row["TP_STATUS_COUNT"].ToString());
                        statusCollection.Add(runHistory);
                    }
                }
                DB.Close(command);
            }
            return statusCollection;
        }

        /// <summary>
        /// Passes through to the shared history model, which loads the test cases of the given run.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, StressTestRunHistory runHistory)
        {
            Selvivik.CommonControls.RunHistory.HistoryModel.Instance.LoadStressRunTestCases(model, runHistory);
        }

        /// <summary>
        /// Deletes every run of the plan: V_ID carries the plan id and the condition text is "ALL".
        /// </summary>
        internal static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel bIModel)
        {
            ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(bIModel.Repository);
            Database db = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("DELETE_STRESS_TESTPLAN_RUNS"))
            {
                command.SetParameter("V_ID", testPlan.Id);
                command.SetParameter("V_CONDITIONSTRING", "ALL");
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Deletes a single run through the same procedure: V_ID carries the run's id and the
        /// condition text is "Selected".
        /// </summary>
        internal static void RemoveSelectedTestPlanRun(StressTestRunHistory stressTestRunHistory, BIModel bIModel)
        {
            ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(bIModel.Repository);
            Database db = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand command = db.CreateProcedure("DELETE_STRESS_TESTPLAN_RUNS"))
            {
                command.SetParameter("V_ID", stressTestRunHistory.Id);
                command.SetParameter("V_CONDITIONSTRING", "Selected");
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Records one timing sample of a running plan through INSERT_T_TESTPLAN_RUN_USERS,
        /// including active users, average response time and response count. Failures are logged
        /// and not rethrown.
        /// </summary>
        public static void SaveTPRunUsers(LineChartModel chartModel, StressRunDetails stressRunDetails, BIModel bIModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand command = db.CreateProcedure("INSERT_T_TESTPLAN_RUN_USERS"))
                {
                    command.SetParameter("V_TESTPLAN_ID", stressRunDetails.TestPlanId);
                    command.SetParameter("V_TESTPLAN_RUNID", stressRunDetails.TestPlanRunId);
                    command.SetParameter("V_START_TIME", stressRunDetails.StartTime);
                    // The end time is the run start plus the sample's TimeStamp in seconds. A
                    // timestamp of 30 gives the start plus 30 seconds, and the same 30 is stored
                    // as the time difference.
                    command.SetParameter("V_END_TIME", stressRunDetails.StartTime.AddSeconds(chartModel.TimeStamp));
                    command.SetParameter("V_TIME_DIFF", chartModel.TimeStamp);
                    command.SetParameter("V_USER_COUNT", chartModel.ActiveThreads);
                    command.SetParameter("V_AVGRESP_TIME", stressRunDetails.AvgRunTime);
                    command.SetParameter("V_RUN_ID", stressRunDetails.RunId);
                    command.SetParameter("V_RESPONSE_COUNT", (double)chartModel.Response_Count);
                    command.SetParameter("V_ID", 0);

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
        /// Reads the per-page response samples of one plan run from GET_STRESS_RUN_DETAILS and
        /// returns them sorted by RUN_TIME. On any error it returns whatever rows were added so
        /// far, in database order.
        /// </summary>
        public static ObservableCollection<StressRunWebDetails> LoadRunWebResponseDetails(TestPlan testPlan, BIModel model, int tpRunId)
        {
            ObservableCollection<StressRunWebDetails> webResponsesColl = new ObservableCollection<StressRunWebDetails>();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                DataTable data = new DataTable();
                using (DbCommand command = db.CreateProcedure("GET_STRESS_RUN_DETAILS"))
                {
                    command.SetParameter("V_TESTPLANID", testPlan.Id);
                    command.SetParameter("V_TESTPLANRUNID", tpRunId);
                    // The table is taken before the command is disposed, and the rows are
                    // processed afterwards from the cached data set.
                    data = db.CreateCachedDataSet(command, "Result").Tables[0];
                }
                StressRunWebDetails runData;
                foreach (DataRow row in data.Rows)
                {
                    // Each numeric column is parsed through its text. The first row that does not
                    // parse ends the loop through the outer catch.
                    runData = new StressRunWebDetails()
                    {
                        RunId = int.Parse(row["RUNID"].ToString()),
                        RUN_TIME = Convert.ToDouble(row["RUN_TIME"].ToString()),
                        RESPONSE_TIME = Convert.ToDouble(row["RESPONSETIME"].ToString()),
                        USER_COUNT = int.Parse(row["USERCOUNT"].ToString()),
                        PageName = row["PAGENAME"].ToString()
                    };
                    webResponsesColl.Add(runData);
                }

                if (webResponsesColl != null)
                {
                    // The list is replaced with a copy in ascending RUN_TIME order, so samples
                    // come out in time order whatever order the procedure returned them in.
                    webResponsesColl = new ObservableCollection<StressRunWebDetails>(webResponsesColl.OrderBy(r => r.RUN_TIME));
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return webResponsesColl;
        }


        /// <summary>
        /// Returns every web response detail of one plan run as CSV text, with the Parameters blob
        /// column replaced by its decoded UTF-16 text. Any failure is logged, and the result is
        /// then an empty string.
        /// </summary>
        public static string GetAllWebResponse(BIModel model, int tpId, int tpRunId)
        {
            string responseCsv = string.Empty;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                DataTable data = new DataTable();
                using (DbCommand command = db.CreateProcedure("GET_ALL_T_WEB_RESPONSE_DETAILS"))
                {
                    command.SetParameter("V_TESTPLANID", tpId);
                    command.SetParameter("V_TESTPLANRUNID", tpRunId);
                    data = db.CreateCachedDataSet(command, "Result").Tables[0];
                    try
                    {
                        // The blob column is renamed so that a text column can take over the name
                        // Parameters. That keeps the column name in the output unchanged while its
                        // content becomes readable.
                        if (data.Columns.Contains("Parameters"))
                        {
                            data.Columns["Parameters"].ColumnName = "Parameters_temp";
                        }
                        DataColumn col = new DataColumn("Parameters");
                        data.Columns.Add(col);
                        
                        foreach (DataRow row in data.Rows)
                        {
                            try
                            {
                                // DBNull and empty values are skipped, and those rows keep an
                                // empty Parameters cell. If the result has no Parameters column,
                                // this indexer throws for every row, and each failure is logged on
                                // its own.
                                if (!string.IsNullOrEmpty(row["Parameters_temp"].ToString()))
                                {
                                    row["Parameters"] = Encoding.Unicode.GetString((byte[])row["Parameters_temp"]);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                }
                try
                {
                    // The renamed blob column is dropped, so only the decoded text column remains
                    // in the output.
                    if (data.Columns.Contains("Parameters_temp"))
                    {
                        data.Columns.Remove("Parameters_temp");
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }

                // The table is converted only after the blob column has been removed.
                Csv csv = new Csv();
                responseCsv = csv.ConvertDataTableToCsv(data);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return responseCsv;
        }

        /// <summary>
        /// Returns the same reshaped table that GetAllWebResponse turns into CSV. If the query
        /// itself fails, the result is the empty DataTable created at the start.
        /// </summary>
        public static DataTable GetAllWebResponseDataTable(BIModel model, int tpId, int tpRunId)
        {
            DataTable data = new DataTable();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = db.CreateProcedure("GET_ALL_T_WEB_RESPONSE_DETAILS"))
                {
                    command.SetParameter("V_TESTPLANID", tpId);
                    command.SetParameter("V_TESTPLANRUNID", tpRunId);
                    data = db.CreateCachedDataSet(command, "Result").Tables[0];
                    try
                    {
                        // Same rename, decode and drop sequence as GetAllWebResponse, so the CSV
                        // and the table keep identical columns.
                        if (data.Columns.Contains("Parameters"))
                        {
                            data.Columns["Parameters"].ColumnName = "Parameters_temp";
                        }
                        DataColumn col = new DataColumn("Parameters");
                        data.Columns.Add(col);
                        foreach (DataRow row in data.Rows)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(row["Parameters_temp"].ToString()))
                                {
                                    row["Parameters"] = Encoding.Unicode.GetString((byte[])row["Parameters_temp"]);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                }
                try
                {
                    // The blob column is removed only if the rename above actually took place.
                    if (data.Columns.Contains("Parameters_temp"))
                    {
                        data.Columns.Remove("Parameters_temp");
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return data;
        }
    }
}
