/*
 * Stores and loads performance test cases, test-plan runs and per-case run results by calling
 * stored procedures in the repository database that a BIModel's Repository names. Each method
 * registers that repository with DBManager, fetches the Database by its display name, builds a
 * procedure command, binds named parameters and executes it. Most methods catch and log every
 * exception, so on failure the caller gets 0, an empty or partly filled collection, or an
 * unchanged model. Loading runs in two phases: LoadPages and LoadRunTestCases read the plain
 * columns, then LoadPagesData and LoadRunTestCasesData fetch each item's binary columns in
 * parallel through GET_BYTEA_DATA. Text is written to binary columns as UTF-16 bytes and read back
 * the same way, and JSON and XML carry properties, metadata and parameter lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.BIPerformance.Data
{
    /// <summary>
    /// Has only static methods and no fields. Shared state lives outside the class: DBManager's
    /// database registry and the TreeModelData and GlobalSharedData singletons, which supply
    /// connections, user collections, login and server-run details.
    /// </summary>
    public class DBHelper
    {



        #region TestCases

        //INSERT_TESTCASES
        public static void SavePages(TestPlan testPlan, BIModel bIModel, PerformanceModel model)
        {
            // Inserts one test case through INSERT_TESTCASES. The id the procedure returns is
            // written into model.TestCaseId, and Is_New is cleared. Every failure, including the
            // connection check below, is caught and logged at the end. The caller can only tell a
            // failed save by TestCaseId and Is_New staying as they were.
            try
            {
                // Runs before any value is formatted, because the double.ToString() used for
                // SLA_Time below follows the thread's current culture.
                ConfigurationHelper.SetCultureSettings();
                // If the model carries no saved connection (Id 0), this logs its page path, name
                // and user at Debug level. That records that the bIModel argument is used for the
                // check below. A null model.BIModel throws here, and the outer catch logs it.
                if (model.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Debug, model.PagePath + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                // Picks the model's own connection when it has a non-zero Id, otherwise the
                // bIModel argument. For example, model.BIModel.Id = 0 and bIModel.Id = 7 gives
                // bIModel, which passes the check. bi is used only for this check: the parameters
                // below read model.BIModel, and the database comes from bIModel.Repository.
                BIModel bi = model.BIModel.Id == 0 ? bIModel : model.BIModel;


                // Fails when neither connection has a usable id. The throw lands in the outer
                // catch, so nothing is inserted and the exception is only logged.
                if (bi == null || bi.Id == 0)
                {
                    throw new Exception("Save Pages - BI connection model can not be null.");
                }
                // The lookup on the next line indexes by Repository.Display_name, so AddDatabase
                // must have registered the repository under that key before the indexer runs.
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                // The using block disposes the command even when a parameter step throws. DB.Close
                // is also called explicitly after a successful execute.
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", model.BIModel.Id);
                    cmd.SetParameter("V_USER_NAME", model.BIModel.ActualUserName);
                    // Turns doubled single quotes into one before storing, so "Q1''s view" is
                    // stored as "Q1's view". LoadPages and the run-history loaders apply the same
                    // replacement on read, so an already single-quoted path comes back the same.
                    cmd.SetParameter("V_PAGE_PATH", model.PagePath.Replace("''", "'"));
                    cmd.SetParameter("V_PAGE_NAME", model.PageName);
                    // Enums are stored as their integer values. LoadPages casts them back with
                    // int.Parse, and that cast does not check that the number is a defined member.
                    cmd.SetParameter("V_ACCESS", (int)model.Status);
                    // Start and end are both the local time of the save. No run timing is known
                    // when a test case is defined.
                    cmd.SetParameter("V_START_TIME", DateTime.Now);
                    cmd.SetParameter("V_END_TIME", DateTime.Now);
                    // Non-empty parameter text is sent as UTF-16 bytes, two per character, so "ab"
                    // becomes 4 bytes. Null or "" is sent as null. LoadPagesData decodes
                    // PAGE_PARAMETER with the same Encoding.Unicode.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMETERS", null);
                    }
                    // This slot and several below (prompt, selectors, permissions, audit, report
                    // and workbook definitions) are sent as null or 0 on every insert. The model
                    // never supplies them here.
                    cmd.SetParameter("V_BENCHMARK_DATA", null);
                    // V_TC_ID goes in with the current TestCaseId and is read back after execution
                    // as the new id.
                    cmd.SetParameter("V_TC_ID", model.TestCaseId);
                    cmd.SetParameter("V_MODEL_TYPE", (int)model.Model_type);
                    cmd.SetParameter("V_FORMAT", model.SelectedFormat.ToString());
                    // The SLA value travels as culture-formatted text. For example, 2.5 becomes
                    // "2.5" under a dot-decimal culture but "2,5" under a comma-decimal one.
                    // LoadPages parses it back with double.Parse under whatever culture is current
                    // then, so both sides need the same culture.
                    cmd.SetParameter("V_SLA_TIME", model.SLA_Time.ToString());
                    cmd.SetParameter("V_TP_MES", String.Empty);
                    cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    cmd.SetParameter("V_FINAL_STATUS", 0);
                    cmd.SetParameter("V_CLIENTSTATE_XML", null);
                    cmd.SetParameter("V_PROMPT_BM_STATUS", 0);
                    cmd.SetParameter("V_SELECTORS_DATA", null);
                    cmd.SetParameter("V_BENCHMARK_TYPE", 0);
                    cmd.SetParameter("V_SAP_REPORT_CUID", model.SAP_REPORT_CUID);

                    cmd.SetParameter("V_PERMISSIONS_DATA", null);
                    cmd.SetParameter("V_PERMISSIONS_STATUS", 0);
                    cmd.SetParameter("V_AUDIT_DATA", null);
                    cmd.SetParameter("V_AUDIT_STATUS", 0);
                    // The identifier columns are sent exactly as the model holds them. LoadPages
                    // reads each back inside its own try, and a missing column falls back to an
                    // empty string.
                    cmd.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
                    cmd.SetParameter("V_SITE_ID", model.SiteId);
                    cmd.SetParameter("V_PROJECT_ID", model.Project_Id);
                    cmd.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    cmd.SetParameter("V_VIEW_ID", model.View_id);
                    cmd.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    // Description uses the same UTF-16 rule as parameters: null or "" is sent as
                    // null. LoadPagesData decodes the DESCRIPTION column only when it isn't
                    // DBNull.
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }
                    cmd.SetParameter("V_REPORT_DEFN", null);
                    cmd.SetParameter("V_WORKBOOK_DEFN", null);
                    cmd.SetParameter("V_RUN_TYPE", (int)model.BITab_runtype);
                    // Marks and filters data are passed as the raw values the model holds.
                    // LoadPagesData casts them back to byte[] when the columns exist and aren't
                    // DBNull.
                    cmd.SetParameter("V_MARKUPS_DATA", model.MarksData);                    
                    cmd.SetParameter("V_FILTERS_DATA", model.FiltersData);
                    string xml = string.Empty;

                    // Serialises the parameter collection to XML. Any serializer exception is
                    // swallowed and leaves xml empty, so V_PARAMS_DATA is sent as null and the
                    // save still goes ahead. LoadPagesData decodes the UTF-16 bytes and
                    // deserialises them back into a list.
                    try
                    {
                        xml = XmlHelper.Serialize(model.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(xml))
                    {
                        cmd.SetParameter("V_PARAMS_DATA", Encoding.Unicode.GetBytes(xml));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMS_DATA", null);
                    }

                    // Properties are stored as JSON text. If serialisation throws, a default
                    // TestCaseProperties is serialised instead and the error is logged, so the
                    // column still receives valid JSON.
                    try
                    {
                        string properties = JsonConvert.SerializeObject(model.Properties);
                        cmd.SetParameter("V_PROPERTIES",properties);
                    }
                    catch(Exception ex)
                    {
                        cmd.SetParameter("V_PROPERTIES", JsonConvert.SerializeObject(new TestCaseProperties()));
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Insert always writes a freshly constructed TestCaseMetaData as JSON; no
                        // metadata from the model is sent by this method.
                        cmd.SetParameter("V_META_DATA", JsonConvert.SerializeObject(new TestCaseMetaData()));
                    }
                    catch (Exception ex)
                    {
                        cmd.SetParameter("V_META_DATA", JsonConvert.SerializeObject(new TestCaseMetaData()));                       
                        Logger4Net.WriteException(ex);
                    }


                    // The output V_TC_ID is parsed from its string form. A DBNull output becomes
                    // "", int.Parse throws FormatException, and the outer catch logs it. In that
                    // case TestCaseId and Is_New keep their old values.
                    cmd.ExecuteNonQuery();
                    model.TestCaseId = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    model.Is_New = false;
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                // Logging is the only failure signal; the method returns normally either way.
                Logger4Net.WriteException(ex);
            }

        }

        //UPDATE_TESTCASES
        public static void UpdatePages(TestPlan testPlan, BIModel bIModel, PerformanceModel model)
        {
            // Sends the same parameter set as SavePages to UPDATE_TESTCASES, keyed by the model's
            // existing TestCaseId. Nothing is read back, and Is_New and TestCaseId are left
            // untouched. Failures are logged and swallowed the same way.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (model.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Debug, model.PagePath + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                // Chooses a connection for the check the same way as SavePages: the model's own
                // when its Id is non-zero, otherwise the argument.
                BIModel bi = model.BIModel.Id == 0 ? bIModel : model.BIModel;


                if (bi == null || bi.Id == 0)
                {
                    throw new Exception("Save Pages - BI connection model can not be null.");
                }
                // The database is again taken from the bIModel argument's repository, not from the
                // model's connection.
                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", model.BIModel.Id);
                    cmd.SetParameter("V_USER_NAME", model.BIModel.ActualUserName);
                    // Collapses doubled quotes exactly as on insert, so an update stores the path
                    // in the same form LoadPages expects.
                    cmd.SetParameter("V_PAGE_PATH", model.PagePath.Replace("''", "'"));
                    cmd.SetParameter("V_PAGE_NAME", model.PageName);
                    cmd.SetParameter("V_ACCESS", (int)model.Status);
                    cmd.SetParameter("V_START_TIME", DateTime.Now);
                    cmd.SetParameter("V_END_TIME", DateTime.Now);
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMETERS", null);
                    }
                    cmd.SetParameter("V_BENCHMARK_DATA", null);
                    cmd.SetParameter("V_MODEL_TYPE", (int)model.Model_type);
                    cmd.SetParameter("V_FORMAT", model.SelectedFormat.ToString());
                    // Here V_TC_ID identifies which stored test case the procedure updates, rather
                    // than receiving a new id.
                    cmd.SetParameter("V_TC_ID", model.TestCaseId);
                    cmd.SetParameter("V_SLA_TIME", model.SLA_Time.ToString());
                    cmd.SetParameter("V_TP_MES", String.Empty);
                    cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    cmd.SetParameter("V_FINAL_STATUS", 0);
                    cmd.SetParameter("V_CLIENTSTATE_XML", null);
                    cmd.SetParameter("V_PROMPT_BM_STATUS", 0);
                    cmd.SetParameter("V_SELECTORS_DATA", null);
                    cmd.SetParameter("V_BENCHMARK_TYPE", 0);
                    cmd.SetParameter("V_SAP_REPORT_CUID", model.SAP_REPORT_CUID);

                    cmd.SetParameter("V_PERMISSIONS_DATA", null);
                    cmd.SetParameter("V_PERMISSIONS_STATUS", 0);
                    cmd.SetParameter("V_AUDIT_DATA", null);
                    cmd.SetParameter("V_AUDIT_STATUS", 0);
                    cmd.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
                    cmd.SetParameter("V_SITE_ID", model.SiteId);
                    cmd.SetParameter("V_PROJECT_ID", model.Project_Id);
                    cmd.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    cmd.SetParameter("V_VIEW_ID", model.View_id);
                    cmd.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }
                    cmd.SetParameter("V_RUN_TYPE", (int)model.BITab_runtype);
                    cmd.SetParameter("V_REPORT_DEFN", null);
                    cmd.SetParameter("V_WORKBOOK_DEFN", null);
                    cmd.SetParameter("V_MARKUPS_DATA", model.MarksData);
                    cmd.SetParameter("V_FILTERS_DATA", model.FiltersData);
                    string xml = string.Empty;

                    try
                    {
                         // As on insert, an XML failure is swallowed and V_PARAMS_DATA is sent as
                         // null. An update can therefore clear stored parameters if the collection
                         // can't be serialised.
                         xml = XmlHelper.Serialize(model.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(xml))
                    {
                        cmd.SetParameter("V_PARAMS_DATA", Encoding.Unicode.GetBytes(xml));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMS_DATA", null);
                    }
                    try
                    {
                        // Same fallback as on insert: a failed serialisation stores a default
                        // TestCaseProperties as JSON and logs the exception.
                        string properties = JsonConvert.SerializeObject(model.Properties);
                        cmd.SetParameter("V_PROPERTIES", properties);
                    }
                    catch (Exception ex)
                    {
                        cmd.SetParameter("V_PROPERTIES", JsonConvert.SerializeObject(new TestCaseProperties()));
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // The update also overwrites the metadata column with a new, empty
                        // TestCaseMetaData serialised to JSON.
                        cmd.SetParameter("V_META_DATA", JsonConvert.SerializeObject(new TestCaseMetaData()));
                    }
                    catch (Exception ex)
                    {
                        cmd.SetParameter("V_META_DATA", JsonConvert.SerializeObject(new TestCaseMetaData()));
                        Logger4Net.WriteException(ex);
                    }
                    // An update sends no output parameter to read, so the command is closed
                    // straight after execution.
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        //DELETE_TESTCASE
        public static void DropPages(int id, BIModel model)
        {
            // Deletes the test case with the given id through DELETE_TESTCASE, in the repository
            // of the connection passed in. Errors are only logged, so a failed delete looks the
            // same to the caller as a successful one.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_TESTCASE"))
                {
                    // The id is the only parameter. How dependent rows are handled is up to the
                    // procedure.
                    cmd.SetParameter("V_TC_ID", id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        //GET_TESTCASES
        public static PerformanceModelCollection LoadPages(TestPlan testPlan, BIModel model)
        {
            // Loads every test case of a plan, sorted by TestCaseId, with its connection resolved
            // and blobs filled. Unlike most methods here, it has no outer try: a failed query or
            // an int.Parse on a required column throws to the caller. Null inputs only return an
            // empty collection.
            ConfigurationHelper.SetCultureSettings();
            PerformanceModelCollection col = new PerformanceModelCollection();
            // A null plan, connection or repository is logged as an error and yields an empty
            // collection instead of an exception.
            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return col;
            }
            DBManager.AddDatabase(model.Repository);
            Database db = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(db, "GET_TESTCASES"))
            {
                cmd.SetParameter("V_TP_ID", testPlan.Id);
                // The result set is buffered as a DataSet, and only its first table is read.
                DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                DataTable dt = ds.Tables[0];
                if (dt != null)
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        PerformanceModel md = new PerformanceModel();
                        md.Is_New = false;
                        // TC_ID and BI_CONN_ID are required. A DBNull turns into "" through
                        // ToString, int.Parse throws, and the whole load stops.
                        md.TestCaseId = int.Parse(r["TC_ID"].ToString());
                        int biconnId = int.Parse(r["BI_CONN_ID"].ToString());
                        md.PagePath = r["PAGE_PATH"].ToString();
                        if (!string.IsNullOrEmpty(md.PagePath))
                        {
                            // Undoes doubled quotes, matching the replacement done when saving.
                            md.PagePath = md.PagePath.Replace("''", "'");
                        }
                        md.PageName = r["PAGE_NAME"].ToString();
                        // Integer columns are cast back to enums. An unknown number still casts
                        // and is kept as that numeric value.
                        md.Status = (EStatus)(int.Parse(r["PAGE_ACCESS"].ToString()));
                        md.Model_type = (BIModelType)(int.Parse(r["PAGE_MODEL_TYPE"].ToString()));
                        // Optional columns: a missing column makes the DataRow indexer throw, and
                        // the empty catch keeps the model's default. SLA_TIME is parsed under the
                        // current culture set at the top.
                        try { md.SLA_Time = double.Parse(r["SLA_TIME"].ToString()); } catch { }
                        try { md.SAP_REPORT_CUID = r["SAP_REPORT_CUID"].ToString(); } catch { }

                        // isChanged marks a test case whose stored connection or user could not be
                        // used as saved and was replaced by the plan's connection or user.
                        BIModel biModel = null;
                        bool isChanged = false;
                        // A row saved under a connection other than the plan's is moved to the
                        // plan's connection. The row's BI_USER_NAME is first looked up among that
                        // connection's users. For example, BI_CONN_ID 5 against plan connection 9
                        // looks up the row's user in connection 9's user collection.
                        if (biconnId != testPlan.BIModel.Id)
                        {
                            biModel = testPlan.BIModel;
                            var collection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                            string biuser = r["BI_USER_NAME"].ToString();
                            try
                            {
                                if (collection != null)
                                {
                                    md.BIModel = collection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                }
                                // If the saved user isn't found, the user matching the plan
                                // connection's ActualUserName and UserName is taken and isChanged
                                // is set. When the user collection is null, BIModel stays null.
                                if (md.BIModel == null)
                                {
                                    md.BIModel = collection != null ? collection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault() : null;
                                    isChanged = true;
                                }
                            }
                            catch
                            {
                                // Reached only when the matching above throws. It retries with the
                                // plan connection's user. Nothing guards this retry, so a second
                                // failure propagates out of LoadPages.
                                md.BIModel = collection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault();
                                isChanged = true;
                            }
                        }
                        else
                        {
                            // Same connection as the plan: the connection is looked up by id. If
                            // it isn't found, the plan's connection is used and isChanged is set.
                            // In this branch the row's BI_USER_NAME is not consulted; the user is
                            // the one matching the connection's own ActualUserName and UserName.
                            biModel = TreeModelData.Instance.GetBIConnection(biconnId);
                            if (biModel == null)
                            {
                                biModel = testPlan.BIModel;
                                isChanged = true;
                            }
                            var collection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                            if (collection != null)
                            {
                                md.BIModel = collection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault();
                            }
                        }
                        // FORMAT is read outside a try, so a result without that column stops the
                        // load. Each of the columns below falls back to an empty string when
                        // missing, and DBNull already reads as "" through ToString.
                        md.SelectedFormat = r["FORMAT"].ToString();
                        try { md.SAP_REPORT_CUID = r["SAP_REPORT_CUID"].ToString(); } catch { md.SAP_REPORT_CUID = string.Empty; }
                        try { md.Tab_User_id = r["TAB_USER_ID"].ToString(); } catch { md.Tab_User_id = string.Empty; }
                        try { md.SiteId = r["SITE_ID"].ToString(); } catch { md.SiteId = string.Empty; }
                        try { md.Project_Id = r["PROJECT_ID"].ToString(); } catch { md.Project_Id = string.Empty; }
                        try { md.Workbook_id = r["WORKBOOK_ID"].ToString(); } catch { md.Workbook_id = string.Empty; }
                        try { md.View_id = r["VIEW_ID"].ToString(); } catch { md.View_id = string.Empty; }
                        try { md.tableau_content_url = r["TAB_CONTENT_URL"].ToString(); } catch { md.tableau_content_url = string.Empty; }                       
                        // IsDirty ends up true only for rows whose connection or user was
                        // substituted above.
                        md.IsSaved = true;
                        md.IsDirty = true;
                        if (isChanged==false)
                        {
                            md.IsDirty = false;
                        }
                        md.Is_New = false;
                        try
                        {
                            // A missing or non-numeric RUN_TYPE leaves the model's default run
                            // type.
                            md.BITab_runtype = (BITableauRunType)int.Parse(r["RUN_TYPE"].ToString());
                        }
                        catch 
                        {
                           
                        }
                        col.Add(md);
                    }
                }

                DB.Close(cmd);
            }
            // Sorts ascending by TestCaseId into a new collection, so the blob phase and the
            // caller see the same sorted instances.
            col = new PerformanceModelCollection(col.OrderBy(r => r.TestCaseId));
           // Second phase: fills parameters, description, marks, filters, parameter list and
           // properties on each item.
           LoadPagesData(testPlan, model, col);
            // Clears IsDirty on every item after the blobs are assigned. This overrides the
            // isChanged flag above, so every returned test case starts out clean.
            col.ToList().ForEach(c => c.IsDirty = false);
            return col;
        }

        //GET_BYTEA_DATA
        public static void LoadPagesData(TestPlan testPlan, BIModel model, PerformanceModelCollection collection)
        {
            // For each test case, fetches its first GET_BYTEA_DATA row with type
            // "performance"/"benchmark" and decodes the binary columns into the model. Up to 50
            // items run at once, all sharing one Database object, and each iteration builds and
            // closes its own command. Each item is marked Running before its fetch and Success
            // afterwards.
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions po = new ParallelOptions();
                po.MaxDegreeOfParallelism = 50;
                int pc = 0;

                Parallel.ForEach(collection, po, (dashboard, loopstate) =>
                  {
                      // Culture settings are applied inside the loop body because iterations may
                      // run on thread-pool threads other than the caller's.
                      ConfigurationHelper.SetCultureSettings();


                      pc++;
                      dashboard.DataLoadStatus = EStatus.Running;
                      using (DbCommand cmd = DB.CreateProcedure(db, "GET_BYTEA_DATA"))
                      {
                          cmd.SetParameter("V_TESTPLAN_TYPE", "performance");
                          cmd.SetParameter("V_TYPE", "benchmark");
                          cmd.SetParameter("V_TP_ID", testPlan.Id);
                          cmd.SetParameter("V_TC_ID", dashboard.TestCaseId);
                          cmd.SetParameter("V_TP_RUN_ID", dashboard.TestCaseId);
                          DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                          DataTable dt = ds.Tables[0];
                          // Only the first row is used. With no rows the item keeps its current
                          // fields but is still marked Success below.
                          if (dt != null && dt.Rows.Count > 0)
                          {
                              DataRow r = dt.Rows[0];
                              // A DBNull PAGE_PARAMETER reads as "" and is skipped. Otherwise the
                              // bytes are decoded as UTF-16. This step has no try, so a failed
                              // cast ends this iteration with an exception that Parallel.ForEach
                              // rethrows after the loop.
                              if (!string.IsNullOrEmpty(r["PAGE_PARAMETER"].ToString()))
                              {
                                  dashboard.Parameters = System.Text.Encoding.Unicode.GetString((byte[])r["PAGE_PARAMETER"]);
                              }
                              // A missing DESCRIPTION column or a non-byte value is ignored, and
                              // the current description is kept.
                              try
                              {
                                  var desc = r["DESCRIPTION"];
                                  if (desc != System.DBNull.Value)
                                  {
                                      dashboard.Description = System.Text.Encoding.Unicode.GetString((byte[])desc);
                                  }
                              }
                              catch { }
                              // One try covers the next four columns, so an exception in an
                              // earlier one skips the later ones. Each column is checked with
                              // Columns.Contains first, so a result set without it doesn't throw.
                              try
                              {
                                  if (r.Table.Columns.Contains("MARKUPS_DATA") && r["MARKUPS_DATA"] != System.DBNull.Value)
                                  {
                                      dashboard.MarksData = (byte[])r["MARKUPS_DATA"];
                                  }
                                  if (r.Table.Columns.Contains("FILTERS_DATA") && r["FILTERS_DATA"] != System.DBNull.Value)
                                  {
                                      dashboard.FiltersData = (byte[])r["FILTERS_DATA"];
                                  }
                                  // PARAMS_DATA is UTF-16 XML. If deserialisation fails, the error
                                  // is logged and an empty list is assigned, so a corrupt blob
                                  // replaces any existing parameters with none.
                                  if (r.Table.Columns.Contains("PARAMS_DATA") && r["PARAMS_DATA"] != System.DBNull.Value)
                                  {
                                      var u = r["PARAMS_DATA"];
                                      if (u != System.DBNull.Value)
                                      {
                                          var str = System.Text.Encoding.Unicode.GetString((byte[])u);
                                          List<TableauParameter> parameters = new List<TableauParameter>();
                                          try
                                          {
                                              parameters = XmlHelper.Deserialize<List<TableauParameter>>(str);
                                          }
                                          catch (Exception ex2)
                                          {
                                              Logger4Net.WriteException(ex2);
                                          }
                                          dashboard.ParametersCollection = parameters;
                                      }
                                  }
                                  // PROPERTIES holds the JSON written by SavePages or UpdatePages
                                  // and is deserialised straight back into TestCaseProperties.
                                  if (r.Table.Columns.Contains("PROPERTIES") && r["PROPERTIES"] != System.DBNull.Value)
                                  {
                                      var prop = r["PROPERTIES"].ToString();
                                      dashboard.Properties = JsonConvert.DeserializeObject<TestCaseProperties>(prop);
                                  }

                              }
                              catch (Exception ex)
                              {
                                  Logger4Net.WriteException(ex);
                              }
                          }

                          DB.Close(cmd);
                      }
                      // Reached whenever the iteration doesn't throw, including when there were no
                      // rows or a swallowed error.
                      dashboard.DataLoadStatus = EStatus.Success;
                  });
                // Parallel.ForEach returns only after every iteration has ended. A normal return
                // means every item was set to Success, so this count is 0 and no sleep happens. If
                // an iteration threw, Parallel.ForEach raises an AggregateException instead, and
                // the catch below logs it without waiting.
                int alrunning = 0;
                alrunning = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                while (alrunning > 0)
                {
                    Thread.Sleep(5000);
                    alrunning = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so items may keep the Running status set at the start
                // of their iteration.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #region TestPlan Run

        //INSERT_TESTPLAN_RUN
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<PerformanceRunModel> results)
        {
            // Inserts a new plan run with zero counts and Running status, and returns the id the
            // procedure generates. It returns 0 when the insert or the id parse fails.
            // UpdateTestPlanRun later fills in the counts and the final status for that id.
            int runId = 0;
            ConfigurationHelper.SetCultureSettings();
            string user = string.Empty;
            // Chooses the run user before the try: the schedule user on a server, otherwise the
            // logged-in user. An exception while reading these reaches the caller rather than the
            // log.
            if (GlobalSharedData.Instance.IsServer)
            {
                user = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_TESTPLAN_RUN"))
                {

                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    // The run type comes from the plan's own connection ModelType, not from the
                    // model argument.
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    // Counts start at zero and the status at Running. The real figures are written
                    // only by UpdateTestPlanRun.
                    cmd.SetParameter("V_TOTAL_TC", 0);
                    cmd.SetParameter("V_SUCCESS_TC", 0);
                    cmd.SetParameter("V_FAILED_TC", 0);
                    cmd.SetParameter("V_ERROR_TC", 0);
                    cmd.SetParameter("V_TIMEOUT_TC", 0);
                    cmd.SetParameter("V_STATUS", (int)EStatus.Running);
                    cmd.SetParameter("V_RUN_USER", user);
                    // The server flag is stored as a single character, 'Y' or 'N'.
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    // V_TP_RUN_ID is sent as 0 and read back as the new run id. If parsing fails,
                    // runId stays 0.
                    cmd.SetParameter("V_TP_RUN_ID", runId);
                    cmd.ExecuteNonQuery();
                    runId = int.Parse(cmd.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runId;
        }

        //UPDATE_TESTPLAN_RUN
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<PerformanceRunModel> results, int runId)
        {
            // Writes the final totals and status of a run identified by runId, then records an
            // audit entry. The user is chosen as in CreateTestPlanRun, also outside the try.
            string user = string.Empty;
            ConfigurationHelper.SetCultureSettings();
            if (GlobalSharedData.Instance.IsServer)
            {
                user = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    // Success counts Pass, Success and SuccessWithDifferences, and the warning
                    // count also includes WarningWithDifferences. The overall status is Success
                    // only when every case succeeded. Otherwise Error wins over Warning, and
                    // Warning wins over TimeOut. If none of these apply, the status stays None.
                    // For example, with 10 cases where 8 succeeded, 1 warned and 1 timed out, the
                    // status is Warning.
                    int successCount = results.Where(r => r.RunStatus == EStatus.Pass || r.RunStatus == EStatus.Success || r.RunStatus == EStatus.SuccessWithDifferences).Count();
                    int totalTC = results.Count;
                    int warningTC = results.Where(r => r.RunStatus == EStatus.Warning || r.RunStatus == EStatus.WarningWithDifferences).Count();
                    int errorTC = results.Where(r => r.RunStatus == EStatus.Error).Count();
                    int timedout = results.Where(r => r.RunStatus == EStatus.TimedOut).Count();
                    EStatus overAllStatus = EStatus.None;
                    // Empty results give total 0, which equals the success count of 0, so the
                    // status becomes Success. A status outside every list, such as Running or
                    // None, counts only toward the total. For example, 2 Success plus 1 Running
                    // gives total 3 and success 2 with no error, warning or timeout, so the status
                    // stays None.
                    if (totalTC == successCount)
                    {
                        overAllStatus = EStatus.Success;
                    }
                    else if (errorTC > 0)
                    {
                        overAllStatus = EStatus.Error;
                    }
                    else if (errorTC == 0 && warningTC > 0)
                    {
                        overAllStatus = EStatus.Warning;
                    }
                    else if (errorTC == 0 && warningTC == 0 && timedout > 0)
                    {
                        overAllStatus = EStatus.TimedOut;
                    }
                    cmd.SetParameter("V_TOTAL_TC", totalTC);
                    cmd.SetParameter("V_SUCCESS_TC", successCount);
                    // The warning count is stored in the FAILED_TC column. LoadRunHistory reads
                    // that column back into Warning.
                    cmd.SetParameter("V_FAILED_TC", warningTC);
                    cmd.SetParameter("V_ERROR_TC", errorTC);
                    cmd.SetParameter("V_TIMEOUT_TC", timedout);
                    cmd.SetParameter("V_STATUS", (int)overAllStatus);
                    cmd.SetParameter("V_RUN_USER", user);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    // The V_ALM_* fields are sent as empty strings and "0" on every update.
                    cmd.SetParameter("V_ALM_STATUS", string.Empty);
                    cmd.SetParameter("V_ALM_MESSAGE", string.Empty);
                    cmd.SetParameter("V_ALM_RUN_ID", "0");
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);

                    // Runs only when the update didn't throw. It uses the logged-in user's id even
                    // for server runs and records the status name, for example "Warning".
                    DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run,
                        testPlan.Id, overAllStatus.ToString());
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and its stack trace separately, and the method returns
                // without signalling failure.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        //GET_T_TESTPLAN_RUN
        public static int GetTestPlanRunCount(TestPlan testPlan, BIModel model)
        {
            // Counts the plan's rows in T_TESTPLAN_RUN with a scalar query. The plan id is
            // appended to the text, so id 42 gives "SELECT COUNT(*) FROM T_TESTPLAN_RUN WHERE
            // TP_ID = 42;". It returns 0 when the result is null or anything fails.
            int count = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    object o = DB.ExecuteScalar(db, "SELECT COUNT(*) FROM T_TESTPLAN_RUN WHERE TP_ID = " + testPlan.Id + ";");
                    if (o != null)
                    {
                        count = int.Parse(o.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return count;
        }

        #endregion

        #region TestCase Run

        //INSERT_TESTCASE_RUN
        public static void SaveResultToRunHistory(PerformanceRunModel runResult, BIModel model, TestPlan testPlan, PerformanceSettings s)
        {
            // Inserts one test-case result through INSERT_TESTCASE_RUN and writes the output
            // V_TC_RUN_ID into runResult.Id. It fills any missing start, end, login-start or
            // login-end time with the current time, and those values stay on runResult. Failures
            // are logged, and Id keeps its old value.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                BIModel biModel = null;
                if (testPlan.BIModel.Id != 0)
                {
                    biModel = testPlan.BIModel;
                }

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    // The connection id and user come from the result's own test-case model, not
                    // from the model or plan arguments.
                    cmd.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    cmd.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.RunStatus);
                    // The four times are filled before formatting, because each is read through
                    // .Value below and a null would throw.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    if (runResult.LoginstartTime == null)
                    {
                        runResult.LoginstartTime = DateTime.Now;
                    }
                    if (runResult.LoginEndTime == null)
                    {
                        runResult.LoginEndTime = DateTime.Now;
                    }
                    // Each time is formatted as "yyyy-MM-dd HH:mm:ss.fff" in the invariant
                    // culture, which keeps milliseconds whatever the current culture, and then
                    // passed through ParseRequestDate.
                    cmd.SetParameter("V_BM_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.LoginstartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_BM_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.LoginEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.Message);
                    // V_PDF_FILES is filled from Tabbootstrapsession. LoadRunTestCases reads the
                    // PDF_FILES column back into the same property.
                    cmd.SetParameter("V_PDF_FILES", runResult.Tabbootstrapsession);
                    cmd.SetParameter("V_TC_ID", runResult.TestCaseId);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    // TestplanRunId links this result to a plan run. LoadRunTestCases later
                    // selects results by that run id and the plan id.
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_RESULTDATA", runResult.ResultData);
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_PROMPT_RS_STATUS", 0);
                    cmd.SetParameter("V_PROMPT_RS_DATA", null);
                    // Metrics bytes are decoded as UTF-16 and stored as text, or as "" when
                    // absent. LoadRunTestCasesData re-encodes the METRICS_DATA column with UTF-16
                    // when it isn't DBNull.
                    if (runResult.MetricsData != null)
                    {
                        cmd.SetParameter("V_METRICS_DATA", Encoding.Unicode.GetString(runResult.MetricsData));
                    }
                    else
                    {
                        cmd.SetParameter("V_METRICS_DATA", string.Empty);
                    }
                    cmd.SetParameter("V_PROMPT_DIFFERENCES", 0);
                    cmd.SetParameter("V_BENCHMARK_DATA", null);
                    cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    cmd.SetParameter("V_RUN_TYPE", (int)runResult.Model.BITab_runtype);
                    cmd.SetParameter("V_FORMAT", runResult.Model.SelectedFormat);
                    cmd.SetParameter("V_SLA_TIME", runResult.Model.SLA_Time.ToString());
                    cmd.SetParameter("V_TC_RUN_ID", 0);

                    // Disposition is stored as UTF-16 bytes, or null when empty.
                    // LoadRunTestCasesData decodes DISPOSITION back into text.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        cmd.SetParameter("V_DISPOSITION", null);
                    }
                    // Run metadata is stored as JSON. If serialisation fails, "" is stored, which
                    // LoadRunTestCasesData treats as no metadata.
                    try
                    {
                        string metaData = JsonConvert.SerializeObject(runResult.MetaData);
                        cmd.SetParameter("V_META_DATA", metaData);
                    }
                    catch (Exception ex)
                    {
                        cmd.SetParameter("V_META_DATA", "");
                        Logger4Net.WriteException(ex);
                    }

                    cmd.ExecuteNonQuery();
                    // The new result id is parsed from the output parameter. If parsing fails, the
                    // outer catch logs it.
                    runResult.Id = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        //UPDATE_DASHBOARD_TC_RUN
        public static void UpdateTestCaseRun(PerformanceRunModel runResult, BIModel biModel, TestPlan testPlan)
        {
            // Rewrites an existing result row, keyed by runResult.Id, through
            // UPDATE_DASHBOARD_TC_RUN, with the same fields and time filling as
            // SaveResultToRunHistory. Nothing is read back, and failures are logged.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(biModel.Repository);
                Database db = DBManager.Databases[biModel.Repository.Display_name];
                BIModel bioModel = null;
                if (testPlan.BIModel.Id != 0)
                {
                    bioModel = testPlan.BIModel;
                }

                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_DASHBOARD_TC_RUN"))
                {
                    // runResult.Id must already hold the id that SaveResultToRunHistory read back;
                    // it selects the row to update.
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    cmd.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.RunStatus);
                    // As on insert, missing times become the current time and are kept on
                    // runResult, since .Value is used below.
                    if (runResult.StartTime == null)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (runResult.EndTime == null)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    if (runResult.LoginstartTime == null)
                    {
                        runResult.LoginstartTime = DateTime.Now;
                    }
                    if (runResult.LoginEndTime == null)
                    {
                        runResult.LoginEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_BM_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.LoginstartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_BM_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.LoginEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.Message);
                    cmd.SetParameter("V_PDF_FILES", runResult.Tabbootstrapsession);
                    cmd.SetParameter("V_TC_ID", runResult.TestCaseId);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_RESULTDATA", runResult.ResultData);
                    cmd.SetParameter("V_PROMPT_RS_STATUS", 0);
                    cmd.SetParameter("V_PROMPT_RS_DATA", null);
                    // Same text encoding rule as on insert: UTF-16 decoded text, or "" when there
                    // are no metrics bytes.
                    if (runResult.MetricsData != null)
                    {
                        cmd.SetParameter("V_METRICS_DATA", Encoding.Unicode.GetString(runResult.MetricsData));
                    }
                    else
                    {
                        cmd.SetParameter("V_METRICS_DATA", string.Empty);
                    }
                    cmd.SetParameter("V_PROMPT_DIFFERENCES", 0);
                    cmd.SetParameter("V_BENCHMARK_DATA", null);
                    cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    cmd.SetParameter("V_RUN_TYPE", (int)runResult.Model.BITab_runtype);
                    cmd.SetParameter("V_FORMAT", runResult.Model.SelectedFormat);
                    cmd.SetParameter("V_SLA_TIME", runResult.Model.SLA_Time.ToString());
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        cmd.SetParameter("V_DISPOSITION", null);
                    }
                    try
                    {
                        // Metadata JSON replaces the stored value, and "" is stored when
                        // serialisation fails.
                        string metaData = JsonConvert.SerializeObject(runResult.MetaData);
                        cmd.SetParameter("V_META_DATA", metaData);
                    }
                    catch (Exception ex)
                    {
                        cmd.SetParameter("V_META_DATA", "");
                        Logger4Net.WriteException(ex);
                    }

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region For Run History

        //GET_T_TESTPLAN_RUN
        public static PerformanceHistoryModelCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            // Lists every run of a plan from GET_T_TESTPLAN_RUN as history models with counts,
            // status and run user. If a row fails to parse, the exception is logged and the runs
            // read so far are returned.
            PerformanceHistoryModelCollection col = new PerformanceHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dt = ds.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            PerformanceHistoryModel model2 = new PerformanceHistoryModel();
                            model2.Id = int.Parse(r["TP_RUN_ID"].ToString());
                            model2.TP_Id = int.Parse(r["TP_ID"].ToString());
                            model2.TP_Name = r["TP_NAME"].ToString();
                            // Run time is converted to DateTime and passed through
                            // ParseRequestDate, the same conversion used for the result times.
                            model2.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(r["TP_RUNTIME"]));
                            model2.RunType = int.Parse(r["TP_TYPE"].ToString());
                            model2.Total = int.Parse(r["TOTAL_TC"].ToString());
                            model2.Success = int.Parse(r["SUCCESS_TC"].ToString());
                            // FAILED_TC holds the warning count written by UpdateTestPlanRun, so
                            // it maps to Warning.
                            model2.Warning = int.Parse(r["FAILED_TC"].ToString());
                            model2.TimedOut = int.Parse(r["TIMEOUT_TC"].ToString());
                            model2.Error = int.Parse(r["ERROR_TC"].ToString());
                            model2.Status = (EStatus)(int.Parse(r["STATUS"].ToString()));
                            model2.RunUser = r["RUN_USER"].ToString();
                            col.Add(model2);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return col;
        }

        //GET_T_TESTCASE_RUN
        public static void LoadRunTestCases(BIModel model, PerformanceHistoryModel runHistory)
        {
            // Builds runHistory.Collection for one run: case rows from GET_T_TESTCASE_RUN plus
            // login rows from LoadRunTestCasesLogin, sorted by TestCaseId, then loads their blobs.
            // Collection is assigned only after both queries succeed, so a failure before that
            // leaves the previous collection in place.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Besides null checks, an empty repository UserName is treated as invalid input;
                // the method logs a warning and returns.
                if (model == null || runHistory == null || model.Repository == null ||
                    string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Warn, "Input parameters can not be null or empty - LoadRunTestCases");
                    return;
                }
                PerformanceRunModelCollection collection = new PerformanceRunModelCollection();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dt = ds.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            PerformanceRunModel bmrmodel = new PerformanceRunModel();
                            // The run id from runHistory is set first and then overwritten by the
                            // row's TP_RUN_ID.
                            bmrmodel.TestplanRunId = runHistory.Id;
                            bmrmodel.Id = int.Parse(r["TC_RUN_ID"].ToString());
                            bmrmodel.TestCaseId = int.Parse(r["TC_ID"].ToString());
                            bmrmodel.TestplanRunId = int.Parse(r["TP_RUN_ID"].ToString());
                            bmrmodel.RunStatus = (EStatus)(int.Parse(r["RUNSTATUS"].ToString()));
                            bmrmodel.RunUser = runHistory.RunUser;
                            var u = r["START_TIME"];
                            if (u != System.DBNull.Value)
                            {
                                bmrmodel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(u));
                            }
                            var a = r["END_TIME"];
                            if (a != System.DBNull.Value)
                            {
                                bmrmodel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(a));
                            }
                            var messageObject = r["MESSAGE"];
                            // A DataRow returns DBNull rather than null for a missing value, and
                            // DBNull.ToString() gives "", so such a message becomes an empty
                            // string either way.
                            bmrmodel.Message = (messageObject == null) ? string.Empty : messageObject.ToString();
                            var pdfFiles = r["PDF_FILES"];
                            bmrmodel.Tabbootstrapsession = (pdfFiles == null) ? string.Empty : pdfFiles.ToString();
                            PerformanceModel md = new PerformanceModel();
                            md.Is_New = false;
                            // RUN_TYPE is parsed without a try. A DBNull or bad value ends the row
                            // loop, and the outer catch logs it.
                            md.BITab_runtype = (BITableauRunType)int.Parse(r["RUN_TYPE"].ToString());
                            string user = r["BI_USER"].ToString();
                            int biconnId = int.Parse(r["BI_CONN_ID"].ToString());
                            md.TestCaseId = bmrmodel.TestCaseId;
                            // Resolves the result's connection user. With a known connection, it
                            // tries three matches in turn: the row user under the connection's
                            // UserName, then a user whose both names equal the row user, then the
                            // first user in the collection. For an unknown connection id, it takes
                            // the first connection whose collection holds the row user under that
                            // connection's UserName.
                            try
                            {
                                BIModel biModel = TreeModelData.Instance.GetBIConnection(biconnId);
                                if (biModel != null)
                                {
                                    var collection2 = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                    md.BIModel = collection2.Where(u =>
                                            u.ActualUserName == user && u.UserName == biModel.UserName)
                                        .FirstOrDefault();
                                    if (md.BIModel == null)
                                    {
                                        md.BIModel = collection2.Where(u =>
                                                u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                    if (md.BIModel == null && collection2 != null)
                                        md.BIModel = collection2.FirstOrDefault();
                                }
                                else
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var collection2 = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (collection2.Where(u =>
                                                u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            md.BIModel = collection2.Where(u =>
                                                u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed lookup, for example a null user collection, is logged
                                // and leaves md.BIModel null; the row is still added.
                                Logger4Net.WriteException(ex);
                            }
                            md.PagePath = r["PAGE_PATH"].ToString();
                            if (!string.IsNullOrEmpty(md.PagePath))
                            {
                                md.PagePath = md.PagePath.Replace("''", "'");
                            }
                            md.PageName = r["PAGE_NAME"].ToString();
                            // A missing or bad page type defaults to BIPData. Format, SLA and
                            // report id keep their defaults when their columns are missing or
                            // unreadable.
                            try { md.Model_type = (BIModelType)(int.Parse(r["PAGE_MODEL_TYPE"].ToString())); } catch { md.Model_type = BIModelType.BIPData; }
                            try { md.SelectedFormat = r["FORMAT"].ToString(); } catch { }
                            try { md.SLA_Time = double.Parse(r["SLA_TIME"].ToString()); } catch { }
                            try { md.SAP_REPORT_CUID = r["SAP_REPORT_CUID"].ToString(); } catch { }
                            bmrmodel.Model = md;
                            collection.Add(bmrmodel);
                        }
                    }
                    DB.Close(cmd);
                }
                // Login rows come from a separate procedure and are appended before sorting.
                // OrderBy is stable, so for equal TestCaseIds the case rows stay ahead of the
                // login rows.
                var loginList = LoadRunTestCasesLogin(model, runHistory);
                foreach (var l in loginList)
                {
                    collection.Add(l);
                }
                runHistory.Collection =
                    new PerformanceRunModelCollection(collection.OrderBy(r => r.TestCaseId));
                // Runs only after Collection is assigned, since it iterates runHistory.Collection.
                LoadRunTestCasesData(model,runHistory);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        //GET_BYTEA_DATA
        private static void LoadRunTestCasesData(BIModel model, PerformanceHistoryModel runHistory)
        {
            // For each result in runHistory.Collection, fetches its first GET_BYTEA_DATA row with
            // type "performance"/"runhistory" and decodes description, disposition, parameters,
            // metrics, result data and metadata. Up to 50 results run at once, all sharing one
            // Database. Status is tracked on each result's Model, not on the result itself.
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions po = new ParallelOptions();
                po.MaxDegreeOfParallelism = 50;
                int pc = 0;
                Parallel.ForEach(runHistory.Collection, po, (runModel, loopstate) =>
                {
                    ConfigurationHelper.SetCultureSettings();
                    pc++;
                    runModel.Model.DataLoadStatus = EStatus.Running;
                    using (DbCommand cmd = DB.CreateProcedure(db, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "performance");
                        cmd.SetParameter("V_TYPE", "runhistory");
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                        cmd.SetParameter("V_TC_ID", runModel.TestCaseId);
                        // The run id here is the plan run's id from runHistory, which together
                        // with the plan and test-case ids selects the stored result.
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                        DataTable dt = ds.Tables[0];
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            DataRow r = dt.Rows[0];

                            // Description, disposition and parameters each have their own try, so
                            // one bad column doesn't stop the others.
                            try
                            {
                                var desc = r["DESCRIPTION"];
                                if (desc != System.DBNull.Value)
                                {
                                    runModel.Model.Description = System.Text.Encoding.Unicode.GetString((byte[])desc);
                                }
                            }
                            catch { }

                            try
                            {
                                var disp = r["DISPOSITION"];
                                if (disp != System.DBNull.Value)
                                {
                                    runModel.Disposition = System.Text.Encoding.Unicode.GetString((byte[])disp);
                                }
                            }
                            catch { }

                            try
                            {
                                if (!string.IsNullOrEmpty(r["PAGE_PARAMETER"].ToString()))
                                {
                                    runModel.Model.Parameters = System.Text.Encoding.Unicode.GetString((byte[])r["PAGE_PARAMETER"]);
                                }
                            }
                            catch { }

                            // PROMPT_RS_DATA is converted to UTF-16 JSON. For Excel run types the
                            // bytes are read as CSV into a DataTable; otherwise they are read as
                            // UTF-16 XML of WebResponseModelCollection. A CSV failure is logged
                            // and keeps the raw bytes. The XML path has no try, so a failure there
                            // ends this iteration with an exception.
                            var mc = r["PROMPT_RS_DATA"];
                            if (mc != System.DBNull.Value)
                            {
                                runModel.MetricsData = (byte[])mc;

                                if (runModel.MetricsData != null && runModel.MetricsData.Length > 0)
                                {
                                    if (runModel.Model.BITab_runtype == BITableauRunType.Excel)
                                    {
                                        DataTable dataTable = new DataTable();
                                        int offset = 0;
                                        try
                                        {
                                            dataTable = ByteDataHelper.ReadToDataTable(runModel.MetricsData, offset, true, false, ".csv");

                                            string jsonp = Newtonsoft.Json.JsonConvert.SerializeObject(dataTable);
                                            runModel.MetricsData = Encoding.Unicode.GetBytes(jsonp);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        string existingResult = Encoding.Unicode.GetString(runModel.MetricsData);
                                        WebResponseModelCollection col = XmlHelper.Deserialize<WebResponseModelCollection>(existingResult);
                                        string json = Newtonsoft.Json.JsonConvert.SerializeObject(col);
                                        runModel.MetricsData = Encoding.Unicode.GetBytes(json);
                                    }
                                }
                            }
                            // When METRICS_DATA isn't DBNull it replaces MetricsData. So if both
                            // columns hold data, the stored metrics text wins over the converted
                            // PROMPT_RS_DATA.
                            var ma = r["METRICS_DATA"];
                            if (ma != System.DBNull.Value)
                            {
                                runModel.MetricsData = Encoding.Unicode.GetBytes(ma.ToString());
                            }

                            // Result data is kept as raw bytes without decoding.
                            var ome = r["RESULTDATA"];
                            if (ome != System.DBNull.Value)
                            {
                                runModel.ResultData = (byte[])ome;
                            }
                            // Metadata is read as a JSON list of TestCaseMetaData. An empty value,
                            // such as the "" stored when serialisation failed, leaves MetaData
                            // unchanged.
                            string Metadata = TypeHelper.ToString(r["META_DATA"]);
                            if (!string.IsNullOrEmpty(Metadata))
                            {
                                ObservableCollection<TestCaseMetaData> meta = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<TestCaseMetaData>>(Metadata);
                                runModel.MetaData = meta;
                            }
                        }
                        DB.Close(cmd);
                    }
                    runModel.Model.DataLoadStatus = EStatus.Success;
                });
                // As in LoadPagesData, a normal return from Parallel.ForEach means every result's
                // model reached Success, so this count is 0. An iteration exception goes to the
                // catch below instead.
                int alrunning = 0;
                alrunning = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || 
                r.Model.DataLoadStatus == EStatus.None).Count();
                while (alrunning > 0)
                {
                    Thread.Sleep(5000);
                    alrunning = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || 
                    r.Model.DataLoadStatus == EStatus.None).Count();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public static PerformanceRunModelCollection LoadRunTestCasesLogin(BIModel model, PerformanceHistoryModel runHistory)
        {
            // Reads the login results of one run from GET_T_TESTCASE_RUN_LOGIN. Unlike the case
            // rows, it computes RunDuration, fixes the format to "HTML", reads no RUN_TYPE or
            // PDF_FILES, and doesn't fall back to the first user. On failure it logs and returns
            // the rows read so far.
            PerformanceRunModelCollection collection = new PerformanceRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Applies the same input guard as LoadRunTestCases, so an empty repository
                // UserName returns an empty collection.
                if (model == null || runHistory == null || model.Repository == null ||
                    string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Warn, "Input parameters can not be null or empty - LoadRunTestCases");
                    return collection;
                }
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTCASE_RUN_LOGIN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dt = ds.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            PerformanceRunModel bmrmodel = new PerformanceRunModel();
                            bmrmodel.TestplanRunId = runHistory.Id;
                            bmrmodel.Id = int.Parse(r["TC_RUN_ID"].ToString());
                            bmrmodel.TestCaseId = int.Parse(r["TC_ID"].ToString());
                            bmrmodel.TestplanRunId = int.Parse(r["TP_RUN_ID"].ToString());
                            bmrmodel.RunStatus = (EStatus)(int.Parse(r["RUNSTATUS"].ToString()));
                            var u = r["START_TIME"];
                            if (u != System.DBNull.Value)
                            {
                                bmrmodel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(u));
                            }
                            var a = r["END_TIME"];
                            if (a != System.DBNull.Value)
                            {
                                bmrmodel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(a));
                                // RunDuration is set only when both times are present. For
                                // example, a start at 10:00:00 and an end at 10:00:12.5 gives 12.5
                                // seconds.
                                if (bmrmodel.StartTime != null)
                                {
                                    if (bmrmodel.EndTime != null)
                                    {
                                        bmrmodel.RunDuration = (bmrmodel.EndTime.Value - bmrmodel.StartTime.Value).TotalSeconds;

                                    }
                                }
                            }
                            var messageObject = r["MESSAGE"];
                            bmrmodel.Message = (messageObject == null) ? string.Empty : messageObject.ToString();
                            PerformanceModel md = new PerformanceModel();
                            md.Is_New = false;
                            string user = r["BI_USER"].ToString();
                            int biconnId = int.Parse(r["BI_CONN_ID"].ToString());
                            md.TestCaseId = bmrmodel.TestCaseId;
                            try
                            {
                                // Resolves the user like LoadRunTestCases but without its final
                                // first-user fallback, so an unmatched user leaves md.BIModel
                                // null.
                                BIModel biModel = TreeModelData.Instance.GetBIConnection(biconnId);
                                if (biModel != null)
                                {
                                    var collection2 = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                    md.BIModel = collection2.Where(u =>
                                            u.ActualUserName == user && u.UserName == biModel.UserName)
                                        .FirstOrDefault();
                                    if (md.BIModel == null)
                                    {
                                        md.BIModel = collection2.Where(u =>
                                                u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var collection2 = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (collection2.Where(u =>
                                            u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            md.BIModel = collection2.Where(u =>
                                                u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            md.PagePath = r["PAGE_PATH"].ToString();
                            if (!string.IsNullOrEmpty(md.PagePath))
                            {
                                md.PagePath = md.PagePath.Replace("''", "'");
                            }
                            md.PageName = r["PAGE_NAME"].ToString();
                            try { md.Model_type = (BIModelType)(int.Parse(r["PAGE_MODEL_TYPE"].ToString())); } catch { md.Model_type = BIModelType.BIPData; }
                            // Login results always report format "HTML"; the FORMAT column is not
                            // read.
                            md.SelectedFormat = "HTML";
                            try { md.SLA_Time = double.Parse(r["SLA_TIME"].ToString()); } catch { }
                            try { md.SAP_REPORT_CUID = r["SAP_REPORT_CUID"].ToString(); } catch { }
                            bmrmodel.Model = md;
                            collection.Add(bmrmodel);
                        }
                    }
                    DB.Close(cmd);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return collection;
        }

        //DELETE_TESTPLAN_RUNS
        public static void RemoveSelectedTestPlanRun(PerformanceHistoryModel selectedRun, BIModel model)
        {
            // Deletes one run through DELETE_TESTPLAN_RUNS. With condition "Selected", V_ID
            // carries the run id. Errors are only logged.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", selectedRun.Id);
                    cmd.SetParameter("V_CONDITIONSTRING", "Selected");
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        //DELETE_TESTPLAN_RUNS
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            // Uses the same procedure with condition "ALL", where V_ID carries the plan id, so
            // every run of the plan is removed. Errors are only logged.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", testPlan.Id);
                    cmd.SetParameter("V_CONDITIONSTRING", "ALL");
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #endregion
    }
}
