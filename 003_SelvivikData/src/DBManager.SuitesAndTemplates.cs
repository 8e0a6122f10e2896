/*
 * Wraps stored procedures in a repository database: copying test cases between test plans, saving
 * and updating test suites, storing data-store items, managing Power BI row-level security models,
 * and saving and loading email templates. Every method follows one pattern. AddDatabase is called
 * for the repository, the Database is looked up in Databases by the repository's Display_name, and
 * DB.CreateProcedure builds the command. Parameters are set where needed, the command is executed,
 * and output parameters or a cached DataSet are read back. Some methods take the repository as an
 * argument, while others use TreeModelData.Instance.SelectedRepository, and several take the user
 * id from TreeModelData.Instance.LoginCredentials. Exceptions are logged and swallowed in most
 * methods, rethrown in Duplicate_TestCases, and left uncaught in the email template methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using System.Linq;
using Selvivik.ArchitectedInterfaces;
using Newtonsoft.Json;
using System.Text;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// Runs PROC_DUPLICATE_TEST_CASES with the source plan and the target plan id _targetTpId,
        /// and reports the outcome in a dictionary. On a null repository or source plan it logs and
        /// returns an empty dictionary, so callers must check for the "Result" key before reading
        /// it. The source plan's Id and its TestPlanId go in as separate parameters, and the user
        /// id is sent as a string.
        /// </summary>
        public static Dictionary<string, object> Duplicate_TestCases(Repository repository, TestPlan _sourcetestPlan, int _targetTpId)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();  
            if (repository == null || _sourcetestPlan == null)
            {
                Logger4Net.Write(LogLevel.Debug, "Input parameters for test plan can not be null.");
                return results;
            }
            string _sql = string.Empty;
            // _result is dynamic, so the ToUpper call in the comparison below binds at run time;
            // by then it always holds the string read from V_RESULT.
            dynamic _result = string.Empty;
            try
            {
                AddDatabase(repository);
                Database database = Databases[repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "PROC_DUPLICATE_TEST_CASES"))
                {
                    command.SetParameter("V_SOURCE_TP_ID", _sourcetestPlan.Id);
                    command.SetParameter("V_TP_TYPE_ID", _sourcetestPlan.TestPlanId);
                    command.SetParameter("V_TARGET_TP_ID", _targetTpId);
                    command.SetParameter("V_USER_ID", TreeModelData.Instance.LoginCredentials.UserId.ToString());
                    command.ExecuteNonQuery();
                    // V_RESULT and V_SCRIPT are output parameters, so they can only be read after
                    // ExecuteNonQuery has run; the V_SCRIPT text is written to the log at Trace
                    // level further down.
                    _result = command.GetParameterValue("V_RESULT").ToString();
                    _sql = command.GetParameterValue("V_SCRIPT").ToString();
                    DB.Close(command);
                    // Dictionary is created and results are added to it and then subsequently returned.
                    //This is done to have singular return type for the function but with multiple return values.
                    bool db_value = (_result.ToUpper() == "T" ? true : false);
                    // db_value is a case-insensitive match on "T": "t" or "T" gives true, while
                    // "F", an empty string or any other text gives false.
                    results.Add("Result", db_value);
                    Logger4Net.Write(LogLevel.Trace, _sql);
                } 
            }
            catch (Exception ex)
            {
                // Unlike most other methods here, the exception is logged and then rethrown, so
                // callers of Duplicate_TestCases do see database failures.
                Logger4Net.WriteException(ex);
                throw;
            }
            return results;
        }
        /// <summary>
        /// Inserts a test suite through INSERT_TESTSUITE and writes the id the procedure returns
        /// back onto newPlan. newPlan.BIModel is dereferenced for V_BI_CONN_ID, so a null model
        /// ends in the catch block before anything is executed.
        /// </summary>
        public static void SaveTestSuite(TestSuite newPlan, Repository repository)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                Database database = Databases[repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_TESTSUITE"))
                {
                    command.SetParameter("V_TS_ID", newPlan.Id);
                    command.SetParameter("V_NAME", newPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", newPlan.BIModel.Id);
                    command.SetParameter("V_DESCRIPTION", newPlan.Description);

                    // Missing dates are filled in on the passed object itself, so after the call
                    // newPlan carries the timestamps that were sent; dates that already have a
                    // value are passed unchanged. Each one reads DateTime.Now separately, so the
                    // two may differ slightly.
                    if (!newPlan.TS_CreatedDate.HasValue)
                    {
                        newPlan.TS_CreatedDate = DateTime.Now;
                    }
                    if (!newPlan.TS_ModifiedDate.HasValue)
                    {
                        newPlan.TS_ModifiedDate = DateTime.Now;
                    }

                    command.SetParameter("V_CREATED_DATE", newPlan.TS_CreatedDate.Value);
                    command.SetParameter("V_UPDATED_DATE", newPlan.TS_ModifiedDate.Value);
                    command.SetParameter("V_CREATED_BY", newPlan.Owner_Created);
                    command.SetParameter("V_UPDATED_BY", newPlan.Owner_updated);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    // V_TS_ID serves as both input and output: the procedure's value replaces
                    // newPlan.Id through int.Parse, so a non-numeric value throws, is logged by
                    // the catch, and leaves the old Id in place.
                    newPlan.Id = int.Parse(command.GetParameterValue("V_TS_ID").ToString());
                } 
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller gets no signal that the
                // insert failed other than newPlan.Id keeping its input value.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends the same parameters as SaveTestSuite, but to UPDATE_TESTSUITE keyed by newPlan.Id,
        /// and reads nothing back. Null created or modified dates are again filled with
        /// DateTime.Now on newPlan before they are sent.
        /// </summary>
        public static void UpdateTestSuite(TestSuite newPlan, Repository repository)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                Database database = Databases[repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_TESTSUITE"))
                {
                    command.SetParameter("V_TS_ID", newPlan.Id);
                    command.SetParameter("V_NAME", newPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", newPlan.BIModel.Id);
                    command.SetParameter("V_DESCRIPTION", newPlan.Description);

                    if (!newPlan.TS_CreatedDate.HasValue)
                    {
                        newPlan.TS_CreatedDate = DateTime.Now;
                    }
                    if (!newPlan.TS_ModifiedDate.HasValue)
                    {
                        newPlan.TS_ModifiedDate = DateTime.Now;
                    }

                    command.SetParameter("V_CREATED_DATE", newPlan.TS_CreatedDate.Value);
                    command.SetParameter("V_UPDATED_DATE", newPlan.TS_ModifiedDate.Value);
                    command.SetParameter("V_CREATED_BY", newPlan.Owner_Created);
                    command.SetParameter("V_UPDATED_BY", newPlan.Owner_updated);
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
        /// Stores a byte payload under guid through SAVE_DATA_STORE_ITEM, always in the currently
        /// selected repository rather than a passed one. The DataOption value is sent as its enum
        /// member name via ToString, and the updating user comes from the login credentials. Errors
        /// are only logged.
        /// </summary>
        public static void SaveDataStoreItem(string parentId, string guid, byte[] data, DataOption type)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "SAVE_DATA_STORE_ITEM"))
                {
                    command.SetParameter("V_DATA_ID", guid);
                    command.SetParameter("V_DATA", data);
                    command.SetParameter("V_TYPE", type.ToString());
                    command.SetParameter("V_PARENT_ID", parentId);
                    command.SetParameter("V_DESCRIPTION", "type");
                    command.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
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
        /// Counterpart to SaveDataStoreItem using UPDATE_DATA_STORE_ITEM; here parentId is an int
        /// and the type is a DataStoreType, again sent as its enum member name, against the
        /// selected repository.
        /// </summary>
        public static void UpdateDataStoreItem(int parentId, string guid, byte[] data, DataStoreType type)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_DATA_STORE_ITEM"))
                {
                    command.SetParameter("V_DATA_ID", guid);
                    command.SetParameter("V_DATA", data);
                    command.SetParameter("V_TYPE", type.ToString());
                    command.SetParameter("V_PARENT_ID", parentId);
                    command.SetParameter("V_DESCRIPTION", "type");
                    command.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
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
        /// Runs GET_DATA_STORE_ITEMS for the given parent, converting the int id to a string for
        /// the parameter, and fills a cached DataSet named "Result". The first table is taken into
        /// a local and the method returns nothing; if no table comes back, Tables[0] throws and the
        /// catch logs it.
        /// </summary>
        public static void GetDataStoreItems(int parentId)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_DATA_STORE_ITEMS"))
                {
                    command.SetParameter("V_PARENT_ID", parentId.ToString());
                    DataSet result = DB.CreateCachedDataSet(command, "Result");
                    DataTable table = result.Tables[0];
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Passes parentId to DELETE_DATA_STORE_ITEMS in the currently selected repository;
        /// failures are logged and not reported to the caller.
        /// </summary>
        public static void DeleteDataStoreItems(string parentId)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "DELETE_DATA_STORE_ITEMS"))
                {
                    command.SetParameter("V_PARENT_ID", parentId);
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
        /// Inserts a Power BI row-level security model. Roles_List and Users_List are sent exactly
        /// as they are on the model, so the caller must have filled them beforehand, whereas
        /// Update_Security_RLS_PowerBI rebuilds them from Roles and UsersList.
        /// </summary>
        public static void CreateSecurity_RLS_PowerBI(Repository repository, RLS_PowerBI_Model rLS_PowerBI_Model)
        {
            try
            {

                AddDatabase(repository);
                Database database = Databases[repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "INSERT_SECURITY_POWERBI"))
                {
                    command.SetParameter("V_MODELNAME", rLS_PowerBI_Model.ModelName);
                    command.SetParameter("V_DESCRIPTION", rLS_PowerBI_Model.Description);
                    command.SetParameter("V_CREATED_BY", TreeModelData.Instance.LoginCredentials.UserId);                    
                    command.SetParameter("V_ROLES", rLS_PowerBI_Model.Roles_List);
                    command.SetParameter("V_USERLIST", rLS_PowerBI_Model.Users_List);
                    command.ExecuteNonQuery();

                    // The model's Id is set only when the V_ID output is non-blank after trimming;
                    // otherwise it keeps its existing value. A non-numeric V_ID makes int.Parse
                    // throw, and the catch logs it.
                    if (!string.IsNullOrEmpty(command.GetParameterValue("V_ID").ToString().Trim()))
                    {
                        rLS_PowerBI_Model.Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                    }

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the security model row identified by rLS_PowerBI_Model.Id in the given
        /// repository, recording the logged-in user as the updater.
        /// </summary>
        public static void Update_Security_RLS_PowerBI(Repository repository, RLS_PowerBI_Model rLS_PowerBI_Model)
        {
            try
            {

                AddDatabase(repository);
                Database database = Databases[repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_SECURITY_POWERBI"))
                {
                    command.SetParameter("V_ID", rLS_PowerBI_Model.Id);
                    command.SetParameter("V_MODELNAME", rLS_PowerBI_Model.ModelName);
                    command.SetParameter("V_DESCRIPTION", rLS_PowerBI_Model.Description);                    
                    command.SetParameter("V_UPDATED_BY", TreeModelData.Instance.LoginCredentials.UserId);
                    // Roles and UsersList are serialized to JSON with Json.NET and encoded as
                    // UTF-8 bytes. The bytes are stored back on the model before being sent, so
                    // Roles_List and Users_List match what was saved.
                    rLS_PowerBI_Model.Roles_List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rLS_PowerBI_Model.Roles));
                    command.SetParameter("V_ROLES", rLS_PowerBI_Model.Roles_List);
                    rLS_PowerBI_Model.Users_List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rLS_PowerBI_Model.UsersList));
                    command.SetParameter("V_USERLIST", rLS_PowerBI_Model.Users_List);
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
        /// Deletes through DELETE_SECURITY_POWERBI in the selected repository; only the Id of
        /// Delete_Model is used.
        /// </summary>
        public static void RemoveSecurity_RLS_PowerBI(RLS_PowerBI_Model Delete_Model)
        {
            try
            {
                AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "DELETE_SECURITY_POWERBI"))
                {
                    command.SetParameter("V_ID", Delete_Model.Id);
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
        /// Inserts an email template set and returns the id taken from the V_ID output parameter.
        /// There is no try/catch, so database errors and a non-numeric V_ID reach the caller.
        /// SubjectTemplate is sent as V_SUMMARY_TEMPLATE and SubPassTemplate as V_SUB_TEMPLATE;
        /// LoadEmailTemplates reads the same pairs back from the summary_template and sub_template
        /// columns.
        /// </summary>
        public static int SaveEmail_templates(Repository repository, emailTemp model)
        {
            int returnId = 0;
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "INSERT_EMAIL_TEMPLATES"))
            {
                command.SetParameter("V_ID", model.Id);
                command.SetParameter("V_TP_TYPE", model.TestPlanType);
                command.SetParameter("V_EMAIL_TEMPLATE", model.MainTemplate);
                command.SetParameter("V_SUMMARY_TEMPLATE", model.SubjectTemplate);
                command.SetParameter("V_SUB_TEMPLATE", model.SubPassTemplate);
                command.SetParameter("V_SUB_FAIL_TEMPLATE", model.SubFailTemplate);
                command.ExecuteNonQuery();
                returnId = int.Parse(command.GetParameterValue("V_ID").ToString());
                DB.Close(command);
            }
            return returnId;
        }

        /// <summary>
        /// Uses the same parameter mapping as SaveEmail_templates, sent to UPDATE_EMAIL_TEMPLATES
        /// keyed by model.Id. It returns nothing and does not catch exceptions.
        /// </summary>
        public static void UpdateEmail_templates(Repository repository, emailTemp model)
        {
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "UPDATE_EMAIL_TEMPLATES"))
            {
                command.SetParameter("V_ID", model.Id);
                command.SetParameter("V_TP_TYPE", model.TestPlanType);
                command.SetParameter("V_EMAIL_TEMPLATE", model.MainTemplate);
                command.SetParameter("V_SUMMARY_TEMPLATE", model.SubjectTemplate);
                command.SetParameter("V_SUB_TEMPLATE", model.SubPassTemplate);
                command.SetParameter("V_SUB_FAIL_TEMPLATE", model.SubFailTemplate);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Reads every row from GET_EMAIL_TEMPLATES and turns each into an emailTemp, filling empty
        /// templates with defaults and setting a display name. A row is kept only when its tp_type
        /// matches a TestPlanId in TestPlansData.Instance.Collection, so that collection must be
        /// loaded before this call, or the result is empty.
        /// </summary>
        public static emailTempCollection LoadEmailTemplates(Repository repository)
        {

            emailTempCollection returnList = new emailTempCollection();

            ConfigurationHelper.SetCultureSettings();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "GET_EMAIL_TEMPLATES"))
            {
                DataSet result = DB.CreateCachedDataSet(command, "Result");
                DataTable table = result.Tables[0];
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        emailTemp report = new emailTemp();
                        // id and tp_type are converted through their string form; a DBNull becomes
                        // "", which makes Convert.ToInt32 throw, and with no catch here the
                        // exception reaches the caller.
                        report.Id = Convert.ToInt32(row["id"].ToString());
                        report.TestPlanType = Convert.ToInt32(row["tp_type"].ToString());
                        // The first plan whose TestPlanId equals the row's tp_type supplies the
                        // name used for both the default templates and the display name.
                        var tp = TestPlansData.Instance.Collection.Where(r => r.TestPlanId == report.TestPlanType).FirstOrDefault();
                        if (tp != null)
                        {
                            report.TestPlanName = tp.Name;
                            report.MainTemplate = row["email_template"].ToString();
                            report.SubjectTemplate = row["summary_template"].ToString();
                            report.SubPassTemplate = row["sub_template"].ToString();
                            report.SubFailTemplate = row["sub_fail_template"].ToString();

                            string Template = string.Empty;
                            string subTemplate = string.Empty;

                            // Each empty field gets a default from LoadDefaultTemplate, called
                            // with the plan name and two flags. The main template, (true, false),
                            // takes the method's return value. The pass sub-template, (false,
                            // false), and the fail sub-template, (false, true), take the text
                            // written to the ref argument subTemplate.
                            if (string.IsNullOrEmpty(report.MainTemplate))
                            {
                                Template = TestPlansData.Instance.LoadDefaultTemplate(report.TestPlanName, true, false, ref subTemplate);
                                report.MainTemplate = Template;
                            }

                            if (string.IsNullOrEmpty(report.SubPassTemplate))
                            {
                                Template = TestPlansData.Instance.LoadDefaultTemplate(report.TestPlanName, false, false, ref subTemplate);
                                report.SubPassTemplate = subTemplate;
                            }

                            if (string.IsNullOrEmpty(report.SubFailTemplate))
                            {
                                Template = TestPlansData.Instance.LoadDefaultTemplate(report.TestPlanName, false, true, ref subTemplate);
                                report.SubFailTemplate = subTemplate;
                            }

                            if (string.IsNullOrEmpty(report.SubjectTemplate))
                            {
                                // The default subject is stored with the literal [TestPlanName]
                                // token in it.
                                report.SubjectTemplate = "Test Plan [TestPlanName] run completed";
                            }

                            // Maps internal plan names to the TPType member name used as
                            // DisplayName: for example, "BI_Stress" gives "Stress" and
                            // "PowerBI_Report" gives "PowerBIReport". Any name not listed leaves
                            // DisplayName unset.
                            if (report.TestPlanName == "BI_Dashboard")
                            {
                                report.DisplayName = TPType.Dashboard.ToString();
                            }
                            else if (report.TestPlanName == "BI_Report")
                            {
                                report.DisplayName = TPType.Report.ToString();
                            }
                            else if (report.TestPlanName == "BI_Upgrade")
                            {
                                report.DisplayName = TPType.Upgrade.ToString();
                            }
                            else if (report.TestPlanName == "BI_Stress")
                            {
                                report.DisplayName = TPType.Stress.ToString();
                            }
                            else if (report.TestPlanName == "BI_Catalog")
                            {
                                report.DisplayName = TPType.Catalog.ToString();
                            }
                            else if (report.TestPlanName == "BI_PhysicalQuery")
                            {
                                report.DisplayName = TPType.PhysicalQuery.ToString();
                            }
                            else if (report.TestPlanName == "BI_SubjectArea")
                            {
                                report.DisplayName = TPType.SubjectArea.ToString();
                            }
                            else if (report.TestPlanName == "BI_Performance")
                            {
                                report.DisplayName = TPType.Performance.ToString();
                            }
                            else if (report.TestPlanName == "BI_Security")
                            {
                                report.DisplayName = TPType.Security.ToString();
                            }
                            else if (report.TestPlanName == "BI_DataCompare")
                            {
                                report.DisplayName = TPType.DataCompare.ToString();
                            }
                            else if (report.TestPlanName == "BI_Functional")
                            {
                                report.DisplayName = TPType.Functional.ToString();
                            }
                            else if (report.TestPlanName == "PowerBI_Report")
                            {
                                report.DisplayName = TPType.PowerBIReport.ToString();
                            }
                            else if (report.TestPlanName == "PowerBI_Stress")
                            {
                                report.DisplayName = TPType.PowerBIStress.ToString();
                            }

                            // BI_Functional rows are built and given a display name but are left
                            // out of the returned collection; every other matched row is added.
                            if (report.TestPlanName != "BI_Functional") { returnList.Add(report); }                            
                        }
                    }
                }
                DB.Close(command);
            }
            // When the table has no rows, or no row matches a loaded test plan, an empty
            // collection is returned.
            return returnList;
        }

    }
}
