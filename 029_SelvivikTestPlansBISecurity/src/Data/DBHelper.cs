/*
 * Reads and writes security test-plan data through stored procedures in the repository of a BI
 * model: saved test cases (accounts), plan-level runs and per-test-case run records. A run is
 * recorded in three steps. CreateTestPlanRun inserts a STARTED row and returns its id.
 * SaveTestCaseRun and UpdateTestCaseRun store each test case's result under that id.
 * UpdateTestPlanRun then writes final counts and a derived status. Loading is also two-phase:
 * LoadAccounts and LoadRunTestCases first build objects from row data, then fill their byte data
 * in parallel through GET_BYTEA_DATA. The account save, update and drop methods rethrow errors
 * after logging them; every other method only logs.
 */
namespace Selvivik.TestPlans.BISecurity.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;

    using System.Collections.ObjectModel;
    using Selvivik.Common.Data;
    using Selvivik.CommonControls.Model.Security;
    using EStatus = Selvivik.CommonControls.Model.Security.EStatus;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents DBHelper
    /// </summary>
    public class DBHelper
    {
        #region Public Methods

        /// <summary>
        /// Create updated/new test plan run record
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="testPlan">Test plan</param>
        /// <param name="results">List of results</param>
        /// <returns>runId</returns>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<SecurityModelRun> results)
        {
            // runId is sent as the input value of V_TP_RUN_ID and replaced by the procedure's
            // output. If anything in the try fails, the caller gets 0 back, so 0 means no run row
            // id was obtained.
            int runId = 0;
            // Scheduled server runs are recorded under the schedule user and interactive runs
            // under the logged-in user. The chosen name goes to V_RUN_USER, and the same IsServer
            // flag becomes 'Y' or 'N' in V_IS_SERVER_RUN.
            string userName = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                userName = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                userName = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                // Every database method repeats this preamble: culture settings first, then the
                // repository is registered with DBManager before its Database is fetched by
                // Display_name. The dictionary lookup relies on that registration happening first.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand dbCommand = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    dbCommand.SetParameter("V_BI_CONN_ID", model.Id);
                    dbCommand.SetParameter("V_BI_USER", model.UserName);
                    dbCommand.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    dbCommand.SetParameter("V_SETTINGS", testPlan.Settings);
                    // Counting rules shared with UpdateTestPlanRun: INIT counts as passed and
                    // MODIFIED as failed. Any other status counts only toward total. Example:
                    // Pass, INIT, Fail, MODIFIED and Error give total 5, passed 2, failed 2, error
                    // 1, timeout 0.
                    int passed = results.Where(r => r.RunStatus == EStatus.Pass || r.RunStatus == EStatus.INIT).Count();
                    int total = results.Count;
                    int failed = results.Where(r => r.RunStatus == EStatus.Fail || r.RunStatus == EStatus.MODIFIED).Count();
                    int error = results.Where(r => r.RunStatus == EStatus.Error).Count();
                    int timeout = results.Where(r => r.RunStatus == EStatus.TimedOut).Count();
                    dbCommand.SetParameter("V_TOTAL_TC", total);
                    dbCommand.SetParameter("V_SUCCESS_TC", passed);
                    dbCommand.SetParameter("V_FAILED_TC", failed);
                    dbCommand.SetParameter("V_ERROR_TC", error);
                    dbCommand.SetParameter("V_TIMEOUT_TC", timeout);
                    // A newly inserted run always starts as STARTED whatever the counts are. The
                    // final status is derived and written later by UpdateTestPlanRun.
                    dbCommand.SetParameter("V_STATUS", (int)EStatus.STARTED);
                    dbCommand.SetParameter("V_RUN_USER", userName);
                    dbCommand.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    dbCommand.SetParameter("V_TP_RUN_ID", runId);
                    dbCommand.ExecuteNonQuery();
                    // The procedure returns the new run id through V_TP_RUN_ID. int.Parse throws
                    // if that value is empty or not numeric, and the catch then logs it and the
                    // method returns 0.
                    runId = int.Parse(dbCommand.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed insert is visible to the caller
                // only as a 0 return value.
                Logger4Net.WriteException(ex);
            }
            return runId;
        }

        /// <summary>
        /// Update exising test plan run
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="testPlan">Test plan</param>
        /// <param name="results">List of results</param>
        /// <param name="runId">runId</param>
        /// <param name="alm_status">ALM status</param>
        /// <param name="alm_message">ALM message</param>
        /// <param name="alm_run_id">ALM run ID</param>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<SecurityModelRun> results, int runId, string alm_status = "", string alm_message ="", string alm_run_id = "0")
        {
            string userName = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                userName = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                userName = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                var database = DBManager.Databases[model.Repository.Display_name];

                using (var dbCommand = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    // runId selects the row to overwrite and must be the id returned by
                    // CreateTestPlanRun. All other columns are sent again, recomputed from the
                    // current arguments.
                    dbCommand.SetParameter("V_RUNID", runId);
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    dbCommand.SetParameter("V_BI_CONN_ID", model.Id);
                    dbCommand.SetParameter("V_BI_USER", model.UserName);
                    dbCommand.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    dbCommand.SetParameter("V_SETTINGS", testPlan.Settings);
                    // Same counting as CreateTestPlanRun, so the stored totals are replaced by the
                    // counts over the final result list.
                    int passed = results.Where(r => r.RunStatus == EStatus.Pass || r.RunStatus == EStatus.INIT).Count();
                    int total = results.Count;
                    int failed = results.Where(r => r.RunStatus == EStatus.Fail || r.RunStatus == EStatus.MODIFIED).Count();
                    int error = results.Where(r => r.RunStatus == EStatus.Error).Count();
                    int timeout = results.Where(r => r.RunStatus == EStatus.TimedOut).Count();

                    // The status is chosen in precedence order: all passed, then any error, then
                    // any failure, then any timeout. If no branch matches, it stays None.
                    EStatus status = EStatus.None;

                    // Full success is checked first, and an empty result list also lands here
                    // because 0 == 0. Example: 3 Pass plus 1 INIT give passed 4 = total 4, so
                    // Pass.
                    if (total == passed)
                    {
                        status = EStatus.Pass;
                    }
                    else if (error > 0)
                    {
                        // Errors outrank failures and timeouts. Example: 2 Pass, 1 Fail, 1 Error
                        // give Error.
                        status = EStatus.Error;
                    }
                    else
                    {
                        if (error == 0 && failed > 0)
                        {
                            // error is already 0 on this path, so any failure decides. Example: 3
                            // Pass, 1 Fail, 1 TimedOut give Fail.
                            status = EStatus.Fail;
                        }
                        else
                        {
                            if (error == 0 && failed == 0 && timeout > 0)
                            {
                                // Timeouts decide only when there are no errors or failures. If
                                // the results that did not pass hold only other statuses, the
                                // status stays None. Example: 2 Pass plus 1 STARTED give total 3,
                                // passed 2, all other counts 0, so None.
                                status = EStatus.TimedOut;
                            }
                        }
                    }

                    dbCommand.SetParameter("V_TOTAL_TC", total);
                    dbCommand.SetParameter("V_SUCCESS_TC", passed);
                    dbCommand.SetParameter("V_FAILED_TC", failed);
                    dbCommand.SetParameter("V_ERROR_TC", error);
                    dbCommand.SetParameter("V_TIMEOUT_TC", timeout);
                    dbCommand.SetParameter("V_STATUS", (int)status);
                    dbCommand.SetParameter("V_RUN_USER", userName);
                    dbCommand.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    dbCommand.SetParameter("V_ALM_STATUS", alm_status);
                    dbCommand.SetParameter("V_ALM_MESSAGE", alm_message);
                    if (string.IsNullOrEmpty(alm_run_id))
                    {
                        // An empty or null ALM run id is normalised to "0", matching the parameter
                        // default. The procedure therefore never receives empty text here.
                        alm_run_id = "0";
                    }
                    dbCommand.SetParameter("V_ALM_RUN_ID", alm_run_id);
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                    // The audit entry is written only after the update has executed, and it
                    // carries the derived status name. It uses LoginCredentials.UserId whether or
                    // not this is a server run.
                    DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, status.ToString());
                }
            }
            catch (Exception ex)
            {
                // The stack trace is logged as well as the exception. Nothing is rethrown, so the
                // caller cannot tell that the update or the audit failed.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Convert datatable to XML
        /// </summary>
        /// <param name="dt">DataTable object</param>
        /// <returns>XML string</returns>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            // DataTable.WriteXml throws when TableName is empty, so a unique name is assigned
            // first. This renames the caller's table object.
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            string res = string.Empty;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // With writeHierarchy true, child tables reached through the table's relations are
                // written into the same stream.
                MemoryStream str = new MemoryStream();
                dt.WriteXml(str, true);
                // The stream position sits at the end after writing. Without rewinding, ReadToEnd
                // would return an empty string.
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                res = sr.ReadToEnd();
            }
            catch (Exception)
            {
                // Any failure returns an empty string, which the caller cannot tell apart from a
                // genuinely empty result.
                res = "";
            }
            return res;
        }

        /// <summary>
        /// Converts xml string to Datatable
        /// </summary>
        /// <param name="xmlstring">XML string</param>
        /// <returns>DataTable object</returns>
        public static DataTable ConvertXMLToDatatable(string xmlstring)
        {
            // The result defaults to a new empty DataTable, so callers get a non-null table even
            // when parsing fails.
            DataSet dataSet = new DataSet();
            DataTable dataTable = new DataTable();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                StringReader str = new StringReader(xmlstring);
                // DataSet.ReadXml infers the table structure from the XML itself. Parse errors are
                // swallowed by the empty catch below.
                dataSet.ReadXml(str);
            }
            catch (Exception)
            {
                ;
            }

            // Only the first table is returned. Further tables in the XML, such as children
            // written by ConvertDatatableToXML with hierarchy, are dropped.
            if ((dataSet != null) && (dataSet.Tables.Count > 0))
            {
                dataTable = dataSet.Tables[0];
            }

            return dataTable;
        }

        /// <summary>
        /// Save accounts Data
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="bIModel">BI model</param>
        /// <param name="model">Security model</param>
        public static void SaveAccounts(TestPlan testPlan, BIModel bIModel, SecurityModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // A test case without its own BI connection (null BIModel or Id 0) is logged at
                // debug level, and the bIModel argument is used in its place.
                if ((model.BIModel?.Id ?? 0) == 0)
                {
                    //BI User missing 
                    Logger4Net.Write(LogLevel.Debug, model.Account_Name + " " + model.BIModel?.Name + " " + model.BIModel?.ActualUserName);
                }
                // Example: model.BIModel is null, so the argument is used. If model.BIModel.Id is
                // 7, the test case's own connection is used and the argument is ignored.
                BIModel bIModel_Tmp = (model.BIModel?.Id ?? 0) == 0 ? bIModel : model.BIModel;
                
                // If neither source gives a connection with a non-zero Id, the method throws, and
                // the catch below logs and rethrows it.
                if (bIModel_Tmp == null || bIModel_Tmp.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }
                // The repository of the chosen connection, not of the argument, decides which
                // database the row goes to.
                DBManager.AddDatabase(bIModel_Tmp.Repository);
                Database database = DBManager.Databases[bIModel_Tmp.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "INSERT_SECURITY_TESTCASES"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    dbCommand.SetParameter("V_CONN_ID", bIModel_Tmp.Id);
                    dbCommand.SetParameter("V_USER_NAME", bIModel_Tmp.ActualUserName);
                    dbCommand.SetParameter("V_ACCOUNT_NAME", model.Account_Name);
                    // Account_type must be set. Its enum name is stored as text, and LoadAccounts
                    // maps that text back to an OBIEEAccounts by case-insensitive comparison.
                    dbCommand.SetParameter("V_ACCOUNT_TYPE", model.Account_type.Account_Type.ToString());
                    dbCommand.SetParameter("V_ACCOUNT_ID", model.Account_ID);
                    dbCommand.SetParameter("V_ACCOUNT_CUID", model.Account_CUID);
                    dbCommand.SetParameter("V_ACCESS", (int)model.Access);
                    dbCommand.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);
                    // Missing benchmark times are filled with the current local time on the model
                    // itself, so after the call the caller's object carries these stamps.
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    dbCommand.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    dbCommand.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                    dbCommand.SetParameter("V_MESSAGE", model.Message);
                    // V_TC_ID goes in as 0 and comes back as the new test case id, which is read
                    // after execution.
                    dbCommand.SetParameter("V_TC_ID", 0);
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        // The description is stored as UTF-16 bytes (Encoding.Unicode).
                        // LoadAccountsData decodes it with the same encoding, so both sides must
                        // keep matching. An empty description is stored as null.
                        dbCommand.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        dbCommand.SetParameter("V_DESCRIPTION", null);
                    }
                    dbCommand.ExecuteNonQuery();
                    // The new id is written back onto the model. UpdateAccounts, DropAccount and
                    // SaveTestCaseRun all identify the test case by this Tc_Id.
                    model.Tc_Id = int.Parse(dbCommand.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and passed on to the caller. Tc_Id keeps its previous value.
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Update accounts Data
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="bIModel">BI model</param>
        /// <param name="model">Security model</param>
        public static void UpdateAccounts(TestPlan testPlan, BIModel bIModel, SecurityModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if ((model.BIModel?.Id ?? 0) == 0)
                {
                    //BI User missing 
                    Logger4Net.Write(LogLevel.Debug, model.Account_Name + " " + model.BIModel?.Name + " " + model.BIModel?.ActualUserName);
                }
                // Uses the same connection choice as SaveAccounts: the test case's own BI model
                // when its Id is non-zero, otherwise the argument. When neither is usable it
                // throws.
                BIModel bIModel_Tmp = (model.BIModel?.Id ?? 0) == 0 ? bIModel : model.BIModel;
                if (bIModel_Tmp == null || bIModel_Tmp.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }
                DBManager.AddDatabase(bIModel_Tmp.Repository);
                Database database = DBManager.Databases[bIModel_Tmp.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "UPDATE_SECURITY_TESTCASES"))
                {
                    // Tc_Id selects the row to update and must come from SaveAccounts or
                    // LoadAccounts. Unlike SaveAccounts, no output parameter is read back.
                    dbCommand.SetParameter("V_TC_ID", model.Tc_Id);
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    dbCommand.SetParameter("V_CONN_ID", bIModel_Tmp.Id);
                    dbCommand.SetParameter("V_USER_NAME", bIModel_Tmp.ActualUserName);
                    dbCommand.SetParameter("V_ACCOUNT_NAME", model.Account_Name);
                    dbCommand.SetParameter("V_ACCOUNT_TYPE", model.Account_type.Account_Type.ToString());
                    dbCommand.SetParameter("V_ACCOUNT_ID", model.Account_ID);
                    dbCommand.SetParameter("V_ACCOUNT_CUID", model.Account_CUID);
                    dbCommand.SetParameter("V_ACCESS", (int)model.Access);
                    dbCommand.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);
                    // Missing benchmark times are stamped with the current time on the caller's
                    // model, the same as in SaveAccounts.
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    dbCommand.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    dbCommand.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                    dbCommand.SetParameter("V_MESSAGE", model.Message);
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        // Uses the same UTF-16 encoding as SaveAccounts. An empty description
                        // clears the stored value to null.
                        dbCommand.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        dbCommand.SetParameter("V_DESCRIPTION", null);
                    }
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Rethrown after logging so the caller can react to a failed update.
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Delete account
        /// </summary>
        /// <param name="id">Accpunt ID</param>
        /// <param name="model">BI model</param>
        public static void DropAccount(int id, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "DELETE_SECURITY_TESTCASE"))
                {
                    // id is a test case id (Tc_Id), not a test plan id.
                    dbCommand.SetParameter("V_TC_ID", id);
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                // Rethrown after logging, like the save and update methods.
                throw;
            }
        }

        /// <summary>
        /// Load accounts Data
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="model">BI model</param>
        /// <returns>Collection of security models</returns>
        public static SecurityModelCollection LoadAccounts(TestPlan testPlan, BIModel model)
        {
            // Created before the try so that every path, including failures, returns a non-null
            // collection.
            SecurityModelCollection items = new SecurityModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Null inputs are logged and an empty collection is returned without touching the
                // database.
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadReports can not be null.");
                    return items;
                }
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                
                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_SECUIRTY_TESTCASES"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    // The first table of the result holds one row per saved test case of the plan.
                    var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");

                    DataTable dt = dataSet.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            SecurityModel model_Item = new SecurityModel();
                            // int.Parse on TC_ID, BI_CONN_ID and ACCESS throws for a DBNull
                            // column, because DBNull.ToString() is empty. That ends the loop in
                            // the outer catch, and the rows added so far are still returned.
                            model_Item.Tc_Id = int.Parse(row["TC_ID"].ToString());
                            int bi_connId = 0;
                            bi_connId = int.Parse(row["BI_CONN_ID"].ToString());
                            model_Item.Account_Name = row["ACCOUNT_NAME"].ToString();
                            model_Item.Account_ID = row["ACCOUNT_ID"].ToString();
                            model_Item.Account_CUID = row["ACCOUNT_CUID"].ToString();
                            string account_Type = row["ACCOUNT_TYPE"].ToString();
                            // The stored type text is compared upper-cased against enum names, so
                            // "catalogGroups" matches CatalogGroups and gets the display name
                            // "Groups". Text matching none of the six names leaves Account_type as
                            // the new SecurityModel had it.
                            if (account_Type.ToUpper() == OBIEEAccountType.Users.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Users", "Users", OBIEEAccountType.Users.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.CatalogGroups.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Groups", "Groups", OBIEEAccountType.CatalogGroups.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Roles.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Roles", "Roles", OBIEEAccountType.Roles.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Privileges.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Privileges", "Privileges", OBIEEAccountType.Privileges.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Projects.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Projects", "Projects", OBIEEAccountType.Projects.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.DataSources.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("DataSources", "DataSources", OBIEEAccountType.DataSources.ToString(), string.Empty, string.Empty);
                            }
                            // BenchmarkUpdate starts empty here. LoadAccountsData sets it when it
                            // finds the test case's byte-data row.
                            model_Item.BenchmarkUpdate = string.Empty;
                            model_Item.Access = (EStatus)int.Parse(row["ACCESS"].ToString());
                            object benchmarkStartTime = row["START_TIME"];
                            if (benchmarkStartTime != DBNull.Value)
                            {
                                // DBNull times are left unset. Non-null values go through
                                // ParseRequestDate before being stored.
                                model_Item.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkStartTime));
                            }
                            object benchmarkEndTime = row["END_TIME"];
                            if (benchmarkEndTime != DBNull.Value)
                            {
                                model_Item.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkEndTime));
                            }

                            // Becomes true when the BI user could not be resolved from the stored
                            // values and a fallback taken from the test plan was used instead.
                            bool isbibiModelNull = false;
                            // The row's connection differs from the plan's connection. The stored
                            // BI user name is then looked up within the user collection of the
                            // plan's mapping.
                            if (bi_connId != testPlan.BIModel.Id)
                            {
                                BIModel bIModel = testPlan.BIModel;
                                string biuser = row["BI_USER_NAME"].ToString();
                                model_Item.UserCollection = TreeModelData.Instance.GetUserCollection(bIModel.Mapping);
                                try
                                {
                                    if (model_Item.UserCollection != null)
                                    {
                                        // Takes the first user whose ActualUserName equals the
                                        // stored BI_USER_NAME. If several match, the collection's
                                        // order decides.
                                        model_Item.BIModel = model_Item.UserCollection.Where(u => (u.ActualUserName == biuser)).FirstOrDefault();
                                    }
                                    if (model_Item.BIModel == null)
                                    {
                                        // With no match, falls back to the user matching the
                                        // plan's own BI model by both ActualUserName and UserName,
                                        // and flags the fallback. A null user collection leaves
                                        // BIModel null.
                                        model_Item.BIModel = model_Item.UserCollection == null ? null : model_Item.UserCollection.Where(u => (u.ActualUserName == bIModel.ActualUserName && u.UserName == bIModel.UserName)).FirstOrDefault();
                                        isbibiModelNull = true;
                                    }

                                }
                                catch
                                {
                                    // Any exception during the lookup takes the same fallback as a
                                    // missing match.
                                    model_Item.BIModel = model_Item.UserCollection == null ? null : model_Item.UserCollection.Where(u => (u.ActualUserName == bIModel.ActualUserName && u.UserName == bIModel.UserName)).FirstOrDefault();
                                    isbibiModelNull = true;
                                }
                            }
                            else
                            {
                                // Same connection as the plan: the connection is fetched by id. If
                                // it is unknown, the plan's BIModel is used and the fallback is
                                // flagged.
                                BIModel bIModel = TreeModelData.Instance.GetBIConnection(bi_connId);
                                if (bIModel == null)
                                {
                                    bIModel = testPlan.BIModel;
                                    isbibiModelNull = true;
                                }
                                // Here the user is matched by the connection's own ActualUserName
                                // and UserName, not by the row's BI_USER_NAME. A null user
                                // collection leaves BIModel unset.
                                model_Item.UserCollection = TreeModelData.Instance.GetUserCollection(bIModel.Mapping);
                                if (model_Item.UserCollection != null)
                                {
                                    model_Item.BIModel = model_Item.UserCollection.Where(u => (u.ActualUserName == bIModel.ActualUserName && u.UserName == bIModel.UserName)).FirstOrDefault();
                                }
                            }

                            // Marks the item as already persisted. IsDirty records whether a
                            // fallback was needed, but every item is reset to false before the
                            // method returns.
                            model_Item.IsSaved = true;
                            model_Item.IsDirty = true;
                            if (!isbibiModelNull)
                            {
                                model_Item.IsDirty = false;
                            }
                            items.Add(model_Item);
                        }
                    }
                    DB.Close(dbCommand);
                }
                // Sorted by Tc_Id into a new collection before byte-data loading, so the objects
                // filled next are the ones returned.
                items = new SecurityModelCollection(items.OrderBy(r => r.Tc_Id));
                // Fills BenchmarkData, BenchmarkResult, BenchmarkUpdate and Description on these
                // same SecurityModel objects.
                LoadAccountsData(testPlan, model, items);
            }
            catch (Exception ex)
            {
                // Errors are logged only. The caller still receives whatever rows were built
                // before the failure.
                Logger4Net.WriteException(ex);
            }
            // Sorted again so the exception path also returns items ordered by Tc_Id. Every
            // returned item then ends with IsDirty false, whatever was set during row loading.
            items = new SecurityModelCollection(items.OrderBy(r => r.Tc_Id));
            items.ToList().ForEach(c => c.IsDirty = false);
            return items;
        }

        /// <summary>
        /// Load accounts Data
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="model">BI model</param>
        /// <param name="collection">Security model collection</param>
        public static void LoadAccountsData(TestPlan testPlan, BIModel model, SecurityModelCollection collection)
        {
            try
            {
                // One Database instance is shared by all parallel bodies. Each body creates, runs
                // and closes its own command.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions po = new ParallelOptions();
                // At most 50 GET_BYTEA_DATA calls run at once. Smaller collections use fewer
                // workers.
                po.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(collection, po, (dashboard, loopstate) =>
                    {
                        // Called inside the body so it runs on each worker thread that executes a
                        // body, not only on the calling thread.
                        ConfigurationHelper.SetCultureSettings();

                        // DataLoadStatus tracks per-item progress. The wait loop below counts
                        // items still STARTED or None.
                        dashboard.DataLoadStatus = EStatus.STARTED;

                        using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                        {
                            // The "security" and "benchmark" arguments together with the plan and
                            // test case ids select the test case's stored byte data. V_TP_RUN_ID
                            // receives the Tc_Id here.
                            dbCommand.SetParameter("V_TESTPLAN_TYPE", "security");
                            dbCommand.SetParameter("V_TYPE", "benchmark");
                            dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                            dbCommand.SetParameter("V_TC_ID", dashboard.Tc_Id);
                            dbCommand.SetParameter("V_TP_RUN_ID", dashboard.Tc_Id);
                            var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");
                            DataTable dt = dataSet.Tables[0];
                            // When no row comes back, the item keeps its current data and no
                            // message texts are set.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                object benchmarkData = row["BENCHMARK_DATA"];
                                // Benchmark bytes are assigned only when the column is not DBNull.
                                // Both branches set the same two message texts, taken from the
                                // shared message code collection.
                                if (benchmarkData != DBNull.Value)
                                {
                                    dashboard.BenchmarkData = (byte[])benchmarkData;
                                    dashboard.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    dashboard.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                else
                                {
                                    dashboard.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    dashboard.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                try
                                {
                                    // The description is decoded with Encoding.Unicode, matching
                                    // how SaveAccounts stored it. A missing column or a value that
                                    // is not byte[] is ignored, and Description stays unchanged.
                                    object desc = row["DESCRIPTION"];
                                    if (desc != DBNull.Value)
                                    {
                                        dashboard.Description = Encoding.Unicode.GetString((byte[])desc);
                                    }
                                }
                                catch
                                {

                                }
                            }
                            DB.Close(dbCommand);
                        }
                        // Reached only when the body completes. An exception in the body leaves
                        // the item at STARTED.
                        dashboard.DataLoadStatus = EStatus.ENDED;
                    });


                // Parallel.ForEach returns once every body has finished, or throws an
                // AggregateException after a body throws, which skips this loop and reaches the
                // catch. The loop re-counts unfinished items every 5 seconds until none remain.
                int count = 0;
                count = collection.ToList().Where(r => (r.DataLoadStatus == EStatus.STARTED || r.DataLoadStatus == EStatus.None)).Count();
                while (count > 0)
                {
                    // Wait for 5 seconds and check if data has been loaded for all rows.
                    System.Threading.Thread.Sleep(5000);
                    count = collection.ToList().Where(r => (r.DataLoadStatus == EStatus.STARTED || r.DataLoadStatus == EStatus.None)).Count();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only. The caller cannot tell which items received their data.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Save TestCase Run
        /// </summary>
        /// <param name="runModel">Run model</param>
        /// <param name="bIModel">BI model</param>
        /// <param name="testPlan">Test plan</param>
        /// <param name="securitySettings">Security settings</param>
        public static void SaveTestCaseRun(SecurityModelRun runModel, BIModel bIModel, TestPlan testPlan, SecuritySettings securitySettings)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // bIModel supplies only the repository. The BI connection and user stored on the
                // run come from runModel.BIModel, which must be set.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "INSERT_SECURITY_TC_RUN"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    // Links the run to its saved test case through Tc_Id and to the plan run
                    // through tpRunId, the id from CreateTestPlanRun.
                    dbCommand.SetParameter("V_TC_ID", runModel.SecurityModel_Item.Tc_Id);
                    dbCommand.SetParameter("V_TP_RUN_ID", runModel.tpRunId);
                    dbCommand.SetParameter("V_BI_CONN_ID", runModel.BIModel.Id);
                    dbCommand.SetParameter("V_BI_USER", runModel.BIModel.ActualUserName);
                    dbCommand.SetParameter("V_RUN_STATUS", (int)runModel.RunStatus);
                    dbCommand.SetParameter("V_STATUS", (int)runModel.Status);

                    // TargetData holds the run's result bytes. The test case's benchmark bytes are
                    // copied in as well, so the run row keeps both for later comparison.
                    dbCommand.SetParameter("V_RESULT_DATA", runModel.TargetData);
                    dbCommand.SetParameter("V_BENCHMARK_DATA", runModel.SecurityModel_Item.BenchmarkData);
                    // Missing run times are stamped with the current time on runModel, so the
                    // caller's object carries them afterwards.
                    if (!runModel.StartTime.HasValue)
                    {
                        runModel.StartTime = DateTime.Now;
                    }
                    if (!runModel.EndTime.HasValue)
                    {
                        runModel.EndTime = DateTime.Now;
                    }
                    dbCommand.SetParameter("V_START_TIME", runModel.StartTime);
                    dbCommand.SetParameter("V_END_TIME", runModel.EndTime);
                    dbCommand.SetParameter("V_MESSAGE", runModel.Message);
                    // Differences is an EStatus stored as its int value. LoadRunTestCases casts it
                    // back.
                    dbCommand.SetParameter("V_DIFFERENCES", (int)runModel.Differences);
                    // V_TC_RUN_ID goes in as 0 and comes back as the new run record id.
                    dbCommand.SetParameter("V_TC_RUN_ID", 0);
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                        dbCommand.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    else
                        dbCommand.SetParameter("V_DISPOSITION", null);
                    dbCommand.ExecuteNonQuery();
                    // UpdateTestCaseRun needs this id to address the same row.
                    runModel.TcRunId = int.Parse(dbCommand.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. On failure TcRunId keeps its previous value.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Update TestCase Run
        /// </summary>
        /// <param name="runModel">Run model</param>
        /// <param name="bIModel">BI model</param>
        /// <param name="testPlan">Test plan</param>
        public static void UpdateTestCaseRun(SecurityModelRun runModel, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "UPDATE_SECURITY_TC_RUN"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    dbCommand.SetParameter("V_TP_NAME", testPlan.Name);
                    // Takes the same inputs as SaveTestCaseRun. Missing times are stamped on
                    // runModel the same way.
                    dbCommand.SetParameter("V_TC_ID", runModel.SecurityModel_Item.Tc_Id);
                    dbCommand.SetParameter("V_TP_RUN_ID", runModel.tpRunId);
                    dbCommand.SetParameter("V_BI_CONN_ID", runModel.BIModel.Id);
                    dbCommand.SetParameter("V_BI_USER", runModel.BIModel.ActualUserName);
                    dbCommand.SetParameter("V_RUN_STATUS", (int)runModel.RunStatus);
                    dbCommand.SetParameter("V_STATUS", (int)runModel.Status);
                    dbCommand.SetParameter("V_RESULT_DATA", runModel.TargetData);
                    dbCommand.SetParameter("V_BENCHMARK_DATA", runModel.SecurityModel_Item.BenchmarkData);
                    if (!runModel.StartTime.HasValue)
                    {
                        runModel.StartTime = DateTime.Now;
                    }
                    if (!runModel.EndTime.HasValue)
                    {
                        runModel.EndTime = DateTime.Now;
                    }
                    dbCommand.SetParameter("V_START_TIME", runModel.StartTime);
                    dbCommand.SetParameter("V_END_TIME", runModel.EndTime);
                    dbCommand.SetParameter("V_MESSAGE", runModel.Message);
                    dbCommand.SetParameter("V_DIFFERENCES", (int)runModel.Differences);
                    // Identifies the row to update. It must come from SaveTestCaseRun or
                    // LoadRunTestCases.
                    dbCommand.SetParameter("V_TC_RUN_ID", runModel.TcRunId);
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                        dbCommand.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    else
                        dbCommand.SetParameter("V_DISPOSITION", null);
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so a failed update is not reported to the caller.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Load run history
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="model">BI moddel</param>
        /// <returns>Security run history</returns>
        public static SecurityRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            SecurityRunHistoryCollection items = new SecurityRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    // Returns one row per recorded run of the plan.
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");

                    DataTable dt = dataSet.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            var item = new SecurityRunHistory();
                            // int.Parse on the id and count columns throws for DBNull. That ends
                            // the loop in the catch, and the runs read so far are returned.
                            item.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            item.TP_Id = int.Parse(row["TP_ID"].ToString());
                            item.TP_Name = row["TP_NAME"].ToString();
                            item.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            item.RunType = int.Parse(row["TP_TYPE"].ToString());
                            item.Total = int.Parse(row["TOTAL_TC"].ToString());
                            item.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            item.Failed = int.Parse(row["FAILED_TC"].ToString());
                            item.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            item.Error = int.Parse(row["ERROR_TC"].ToString());
                            // STATUS holds the int value written by CreateTestPlanRun or
                            // UpdateTestPlanRun. A run that never got its final update still shows
                            // STARTED.
                            item.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            item.RunUser = row["RUN_USER"].ToString();
                            // row[name] throws ArgumentException when the result has no such
                            // column. Each ALM field then falls back to its default: empty, empty
                            // and "0". That "0" matches UpdateTestPlanRun's default. A DBNull
                            // value becomes an empty string through ToString.
                            try
                            {
                                item.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                item.ALM_Status = string.Empty;
                            }
                            try
                            {
                                item.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                item.ALM_Message = string.Empty;
                            }
                            try
                            {
                                item.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                item.ALM_Run_Id = "0";
                            }
                            items.Add(item);
                        }
                    }
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Returns an empty collection when loading fails before any row is read.
            return items;
        }

        /// <summary>
        /// Load run testcases
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="runHistory">Security run history</param>
        public static void LoadRunTestCases(BIModel model, SecurityRunHistory runHistory)
        {
            // Assigned to runHistory.Collection only after all rows are read, so a failure before
            // that leaves the previous collection in place.
            SecurityModelRunCollection collection = new SecurityModelRunCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_SECURITY_TC_RUNS"))
                {
                    dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);
                    var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");
                    DataTable dt = dataSet.Tables[0];
                    if (dt != null)
                    {
                        // Sorted ascending by TC_RUN_ID through a DataView copy, so the collection
                        // follows run record id order.
                        dt = new DataView(dt) { Sort = "TC_RUN_ID ASC" }.ToTable();
                        foreach (DataRow row in dt.Rows)
                        {
                            SecurityModelRun item = new SecurityModelRun();
                            // tpRunId is first taken from the history item and then replaced by
                            // the row's own TP_RUN_ID.
                            item.tpRunId = runHistory.Id;
                            item.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                            item.tpRunId = int.Parse(row["TP_RUN_ID"].ToString());
                            item.RunStatus = (EStatus)int.Parse(row["RUN_STATUS"].ToString());
                            item.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            // RunUser comes from the plan run, not from the row.
                            item.RunUser = runHistory.RunUser;

                            object startTime = row["START_TIME"];
                            if (startTime != DBNull.Value)
                            {
                                item.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTime));
                            }

                            object endTime = row["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                item.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }

                            object message = row["MESSAGE"];
                            // DataRow returns DBNull rather than null for an empty column.
                            // DBNull.ToString() yields an empty string, so Message is empty either
                            // way.
                            item.Message = message == null ? string.Empty : message.ToString();

                            // Rebuilds the test case as it was recorded with this run: account
                            // fields, type, benchmark times and access all come from the run row.
                            SecurityModel model_Item = new SecurityModel();
                            model_Item.Tc_Id = int.Parse(row["TC_ID"].ToString());
                            int bi_connId = 0;
                            bi_connId = int.Parse(row["BI_CONN_ID"].ToString());
                            string user_name = row["BI_USER_NAME"].ToString();
                            // Benchmark-side BI user: the connection is found by BI_CONN_ID, and
                            // the user is matched by BI_USER_NAME together with that connection's
                            // UserName. An unknown connection leaves BIModel unset.
                            BIModel bIModel = TreeModelData.Instance.GetBIConnection(bi_connId);
                            if (bIModel != null)
                            {
                                model_Item.UserCollection = TreeModelData.Instance.GetUserCollection(bIModel.Mapping);
                                model_Item.BIModel = model_Item.UserCollection.Where(u => (u.ActualUserName == user_name && u.UserName == bIModel.UserName)).FirstOrDefault();
                            }

                            model_Item.Account_Name = row["ACCOUNT_NAME"].ToString();
                            model_Item.Account_ID = row["ACCOUNT_ID"].ToString();
                            model_Item.Account_CUID = row["ACCOUNT_CUID"].ToString();
                            string account_Type = row["ACCOUNT_TYPE"].ToString();
                            // Uses the same case-insensitive mapping from stored type text to
                            // OBIEEAccounts as LoadAccounts.
                            if (account_Type.ToUpper() == OBIEEAccountType.Users.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Users", "Users", OBIEEAccountType.Users.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.CatalogGroups.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Groups", "Groups", OBIEEAccountType.CatalogGroups.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Roles.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Roles", "Roles", OBIEEAccountType.Roles.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Privileges.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Privileges", "Privileges", OBIEEAccountType.Privileges.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Projects.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Projects", "Projects", OBIEEAccountType.Projects.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.DataSources.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("DataSources", "DataSources", OBIEEAccountType.DataSources.ToString(), string.Empty, string.Empty);
                            }

                            // Benchmark times come from BENCHMARK_STARTTIME and BENCHMARK_ENDTIME
                            // here. START_TIME and END_TIME in this row are the run's own times.
                            object benchmarkStartTime = row["BENCHMARK_STARTTIME"];
                            if (benchmarkStartTime != DBNull.Value)
                            {
                                model_Item.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkStartTime));
                            }
                            object benchmarkEndTime = row["BENCHMARK_ENDTIME"];
                            if (benchmarkEndTime != DBNull.Value)
                            {
                                model_Item.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkEndTime));
                            }

                            model_Item.Access = (EStatus)int.Parse(row["ACCESS"].ToString());

                            item.Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                            // Comparison results are not stored, so they start as null on a loaded
                            // run.
                            item.CsvCompareResults = null;
                            item.SecurityModel_Item = model_Item;

                            int s_bi_connId = 0;
                            // Run-side BI user: RUN_BI_CONN_ID and RUN_BI_USER hold the connection
                            // and user that SaveTestCaseRun took from runModel.BIModel. They can
                            // differ from the benchmark-side user above.
                            s_bi_connId = int.Parse(row["RUN_BI_CONN_ID"].ToString());
                            string rs_user_name = row["RUN_BI_USER"].ToString();
                            BIModel rs_bIModel = TreeModelData.Instance.GetBIConnection(s_bi_connId);
                            if (rs_bIModel != null)
                            {
                                item.UserCollection = TreeModelData.Instance.GetUserCollection(rs_bIModel.Mapping);
                                item.BIModel = item.UserCollection.Where(u => (u.ActualUserName == rs_user_name && u.UserName == rs_bIModel.UserName)).FirstOrDefault();
                            }

                            collection.Add(item);
                        }
                    }
                    DB.Close(dbCommand);
                }
                // Attached before byte-data loading because LoadRunTestCasesData iterates
                // runHistory.Collection.
                runHistory.Collection = collection;
                LoadRunTestCasesData(model, runHistory);
            }
            catch (Exception exception)
            {
                // Errors are logged only. The history item may be left without run records or
                // without their byte data.
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Load run testcases data
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="runHistory">Security run history</param>
        private static void LoadRunTestCasesData(BIModel model, SecurityRunHistory runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // Uses the same parallel pattern as LoadAccountsData, with at most 50 concurrent
                // byte-data calls sharing one Database.
                ParallelOptions po = new ParallelOptions();
                po.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(runHistory.Collection, po, (runModel, loopstate) =>

                    {
                        ConfigurationHelper.SetCultureSettings();

                        // Progress is tracked on each run's SecurityModel_Item. LoadRunTestCases
                        // creates a separate SecurityModel_Item for every run, so no two bodies
                        // write to the same object.
                        runModel.SecurityModel_Item.DataLoadStatus = EStatus.STARTED;
                        using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                        {
                            dbCommand.SetParameter("V_TESTPLAN_TYPE", "security");
                            // The "runhistory" type with the plan run id selects the byte data
                            // stored with this particular run, not the test case's current
                            // benchmark.
                            dbCommand.SetParameter("V_TYPE", "runhistory");
                            dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);
                            dbCommand.SetParameter("V_TC_ID", runModel.SecurityModel_Item.Tc_Id);
                            dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                            var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");
                            DataTable dt = dataSet.Tables[0];

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                object resultData = row["RESULT_DATA"];
                                if (resultData != DBNull.Value)
                                {
                                    // Result and benchmark bytes are assigned only when not
                                    // DBNull. BenchmarkResult gets its message only when benchmark
                                    // bytes exist. BenchmarkUpdate is not set on this path.
                                    runModel.TargetData = (byte[])resultData;
                                }
                                object benchmarkData = row["BENCHMARK_DATA"];
                                if (benchmarkData != DBNull.Value)
                                {
                                    runModel.SecurityModel_Item.BenchmarkData = (byte[])benchmarkData;
                                    runModel.SecurityModel_Item.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                }
                                try
                                {
                                    // Description and disposition are decoded separately with
                                    // Encoding.Unicode. A failure in one does not stop the other.
                                    object desc = row["DESCRIPTION"];
                                    if (desc != DBNull.Value)
                                    {
                                        runModel.SecurityModel_Item.Description = Encoding.Unicode.GetString((byte[])desc);
                                    }
                                }
                                catch
                                {

                                }
                                try
                                {
                                    object disposition = row["DISPOSITION"];
                                    if (disposition != DBNull.Value)
                                    {
                                        runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                    }
                                }
                                catch
                                {

                                }
                            }
                            DB.Close(dbCommand);
                        }
                        // Skipped if the body throws, which leaves the item at STARTED.
                        runModel.SecurityModel_Item.DataLoadStatus = EStatus.ENDED;
                    });


                int count = 0;
                // Runs only after Parallel.ForEach has returned normally. It polls every 5 seconds
                // until no run's item is STARTED or None.
                count = runHistory.Collection.ToList().Where(r => (r.SecurityModel_Item.DataLoadStatus == EStatus.STARTED || r.SecurityModel_Item.DataLoadStatus == EStatus.None)).Count();
                while (count > 0)
                {
                    // Wait for 5 seconds and check if data has been loaded for all rows.
                    System.Threading.Thread.Sleep(5000);
                    count = runHistory.Collection.ToList().Where(r => (r.SecurityModel_Item.DataLoadStatus == EStatus.STARTED || r.SecurityModel_Item.DataLoadStatus == EStatus.None)).Count();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so some runs may lack their byte data.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Remove all testplan runs
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="model">BI model</param>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "DELETE_SECURITY_TESTPLAN_RUNS"))
                {
                    // V_ID carries the test plan id together with "ALL". RemoveSelectedTestPlanRun
                    // calls the same procedure with a run id and "One".
                    dbCommand.SetParameter("V_ID", testPlan.Id);
                    dbCommand.SetParameter("V_CONDITIONSTRING", "ALL");
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only. The caller is not told whether any runs were removed.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Remove selected testplan run
        /// </summary>
        /// <param name="selectedRun">Selected run</param>
        /// <param name="model">Selected model</param>
        public static void RemoveSelectedTestPlanRun(SecurityRunHistory selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "DELETE_SECURITY_TESTPLAN_RUNS"))
                {
                    // V_ID carries the run id (SecurityRunHistory.Id) here, not a test plan id.
                    dbCommand.SetParameter("V_ID", selectedRun.Id);
                    dbCommand.SetParameter("V_CONDITIONSTRING", "One");
                    dbCommand.ExecuteNonQuery();
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, the same as in RemoveAllTestPlanRuns.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
