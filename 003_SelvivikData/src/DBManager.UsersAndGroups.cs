/*
 * Stored procedures read and write users, access groups, the links from users and test plans to
 * groups, server URLs, SMTP settings, datatype mappings and the binary add-info of test plans.
 * Each method first calls AddDatabase, then picks the database from Databases by the repository's
 * Display_name. It builds a procedure command with DB.CreateProcedure and sets its parameters. It
 * then either turns the rows of a cached dataset table into models, or executes the command and
 * reads a new id back into the model. Passwords pass through SecurityCryptography.Crypt with the
 * SecurityKey setting: the flag is true when writing and false when reading. Only the two add-info
 * readers catch and log failures for the whole call; the other methods let exceptions reach the
 * caller.
 */
#region  Namespace

using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Common.Data;
using Selvivik.Common;
using System.Linq;
using System.Text;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Web.Services;
#endregion // Namespace

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// Method to get byte[] column name AND value from TESTPLANS table
        /// </summary>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static TestPlan_Collection GetTestplans_addinfo(Repository repository)
        {
            // Built before the try block, so the caller gets an empty or partly filled collection,
            // never null, even when the call fails.
            TestPlan_Collection resultCollection = new TestPlan_Collection();

            try
            {
                // AddDatabase is called before Databases is read by Display_name, and every method
                // here follows that order.
                AddDatabase(repository);
                var database = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                {
                    command.SetParameter("V_TESTPLAN_TYPE", "testplans");
                    command.SetParameter("V_TYPE", "addinfo");
                    // The same repository Id fills the test plan, test case and run id parameters;
                    // V_TESTPLAN_TYPE and V_TYPE choose the addinfo columns of the testplans
                    // table.
                    command.SetParameter("V_TP_ID", repository.Id);
                    command.SetParameter("V_TC_ID", repository.Id);
                    command.SetParameter("V_TP_RUN_ID", repository.Id);

                    var dTable =
                        DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (dTable != null)
                    {
                        if (dTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dTable.Rows)
                            {
                                var plan = new TestPlan();
                                plan.Id = int.Parse(row["TP_ID"].ToString());
                                // A DBNull cell gives an empty string from ToString, so null
                                // columns are skipped and the byte[] cast below runs only on real
                                // data; a byte[] cell gives its type name, which is not empty.
                                if (!string.IsNullOrEmpty(row["SELECTED_FOLDERS"].ToString()))
                                {
                                     // The bytes are decoded as UTF-16 little-endian
                                     // (Encoding.Unicode), so they must have been stored in that
                                     // encoding or the text will be garbled.
                                     plan.BIFolderSelection = ASCIIEncoding.Unicode.GetString((byte[])row["SELECTED_FOLDERS"]);
                                }
                                if (!string.IsNullOrEmpty(row["ALM_RUN_INFO"].ToString()))
                                {
                                    plan.ALM_Run_Info = ASCIIEncoding.Unicode.GetString((byte[])row["ALM_RUN_INFO"]);
                                }
                                resultCollection.Add(plan);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, including a bad TP_ID or a failed cast.
                // Rows read before the failure stay in the returned collection.
                Logger4Net.WriteException(ex);
            }
            return resultCollection;
        }

        /// <summary>
        /// Method to get byte[] column name AND value from TESTPLANS table for specific testplan in recording
        /// </summary>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static string GetTestplans_addinfo(Repository repository, TestPlan test_plan, ref string select_folders)
        {
            // Stays empty when no row is found, when the column is null, or when an exception is
            // logged.
            string alm_run_info = string.Empty;

            try
            {
                AddDatabase(repository);
                var database = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(database, "GET_FILTERED_TESTPLANS_ADDINFO"))
                {
                    // The id goes in as a string through DB.SetParameter. Only the first row of
                    // the result is used.
                    DB.SetParameter(command, "V_TESTPLAN_IDS", test_plan.Id.ToString());

                    var dTable =DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (dTable != null && dTable.Rows.Count > 0)
                    {
                        var row = dTable.Rows[0];
                        if (!string.IsNullOrEmpty(row["SELECTED_FOLDERS"].ToString()))
                        {
                            // select_folders is set only when the column has data. Otherwise the
                            // caller's value is left as it was, so the caller should set it before
                            // the call.
                            select_folders = ASCIIEncoding.Unicode.GetString((byte[])row["SELECTED_FOLDERS"]);
                        }
                        if (!string.IsNullOrEmpty(row["ALM_RUN_INFO"].ToString()))
                        {
                            alm_run_info = ASCIIEncoding.Unicode.GetString((byte[])row["ALM_RUN_INFO"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown. The caller then receives an empty string and
                // possibly an unchanged select_folders.
                Logger4Net.WriteException(ex);
            }
            return alm_run_info;
        }

        /// <summary>
        /// Get All Login Users
        /// </summary>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static LoginUsersModelCollection GetLoginUsers(Repository repository)
        {
            // Unlike the add-info readers, this method has no outer try, so database or parse
            // errors reach the caller.
            LoginUsersModelCollection resultCollection = new LoginUsersModelCollection();
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "GET_LOGIN_USERS"))
            {
                DataTable dTable = DB.CreateCachedDataSet(command, "Result").Tables[0];

                if (dTable != null)
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        // Both LoginPassword and ConfrimPassword get the same value, from Crypt
                        // with flag false (writes use true). This lets UpdateLoginCredentials,
                        // which writes ConfrimPassword, save the same password back. An empty or
                        // DBNull ldap_con_id gives 0. IS_ADMIN counts as true only when its
                        // trimmed value is exactly "Y", so lower case "y" is false.
                        LoginUserModel loginUserModel = new LoginUserModel()
                        {
                            UserId = int.Parse(row["USER_ID"].ToString()),
                            LoginUserName = row["USER_NAME"].ToString(),
                            LoginPassword = SecurityCryptography.Crypt(row["PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false),
                            AdminAccess = (row["IS_ADMIN"].ToString().Trim() == "Y" ? true : false),
                            FullName = row["FULL_NAME"].ToString(),
                            MailAddress = row["MAIL_ADDRESS"].ToString(),
                            ConfrimPassword = SecurityCryptography.Crypt(row["PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false),
                            IsLDAPUser = (row["IS_LDAP_USER"] != null ? row["IS_LDAP_USER"].ToString().Trim() == "Y" ? true : false : false),
                            Ldap_con_id = (row["ldap_con_id"] != null && row["ldap_con_id"].ToString() != string.Empty ? int.Parse(row["ldap_con_id"].ToString()) : 0),
                        };
                        // Reading a column the result set lacks throws, and the empty catch leaves
                        // the defaults. Server_Id and Server_Url share one try, so if SERVER_ID is
                        // missing or not a number, Server_Url is not read either.
                        try
                        {
                         loginUserModel.Server_Id = int.Parse(row["SERVER_ID"].ToString());
                            loginUserModel.Server_Url =row["SERVER_URL"].ToString();
                        }
                        catch { }
                        try
                        {
                            loginUserModel.Micro_Server_Url = row["MICRO_SERVER_URL"].ToString();
                        }
                        catch { }
                        try
                        {
                            // Convert.ToString turns DBNull into an empty string, so a null flag
                            // gives false. This comparison ignores case, unlike IS_ADMIN.
                            var isReportingUser = Convert.ToString(row["IS_REPORTING_USER"]);
                            loginUserModel.IsReportingUser = (isReportingUser.ToLower() == "y" ? true : false);
                        }
                        catch { }
                        // The user named admin, in any case, is marked as one that cannot be
                        // erased.
                        if (loginUserModel.LoginUserName.Equals("admin", StringComparison.InvariantCultureIgnoreCase))
                        {
                            loginUserModel.CanErase = false;
                        }
                        // Called once for each user row, so loading N users makes N further calls.
                        GetUserGroups(repository, loginUserModel);
                        resultCollection.Add(loginUserModel);
                    }
                }
            }
            return resultCollection;
        }

        /// <summary>
        /// Get All Access Groups
        /// </summary>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static AccessGroupsModelCollection GetAllGroups(Repository repository)
        {
            // Built with the same pattern as GetLoginUsers; errors are not caught here.
            AccessGroupsModelCollection resultCollection = new AccessGroupsModelCollection();
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "GET_ALL_GROUPS"))
            {
                DataTable dTable = DB.CreateCachedDataSet(command, "Result").Tables[0];

                if (dTable != null)
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        AccessGroupsModel accesGroup = new AccessGroupsModel()
                        {
                            GroupId = int.Parse(row["GROUP_ID"].ToString()),
                            GroupName = row["GROUP_NAME"].ToString()
                        };
                        // The group named Administrator, matched without regard to case, is marked
                        // so it cannot be erased, just as the admin user is.
                        if (accesGroup.GroupName.Equals("Administrator", StringComparison.InvariantCultureIgnoreCase))
                        {
                            accesGroup.CanErase = false;
                        }
                        resultCollection.Add(accesGroup);
                    }
                }
            }
            return resultCollection;
        }

        /// <summary>
        /// Gets all Mapped data Types
        /// </summary>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static MAPPING_TYPECollection GetAllMappingDataTypes(Repository repository)
        {
            MAPPING_TYPECollection resultCollection = new MAPPING_TYPECollection();
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "GET_MAPPED_DATATYPES"))
            {
                DataTable dTable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                if (dTable != null)
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        MAPPING_TYPE mapping = new MAPPING_TYPE();
                        mapping.Id = int.Parse(row["ID"].ToString());
                        mapping.DATATYPE = row["DATATYPE"].ToString();
                        mapping.MAPPED_TYPE = row["MAPPED_TYPE"].ToString();
                        mapping.DM_TYPE = row["DM_TYPE"].ToString();
                        mapping.ORACLE_MAPP_TYPE = row["ORACLE_MAPPED_TYPE"].ToString();
                        mapping.SQLSERVER_MAPP_TYPE = row["SQLSERVER_MAPPED_TYPE"].ToString();
                        mapping.FIREBIRD_MAPP_TYPE = row["FIREBIRD_MAPPED_TYPE"].ToString();
                        // Postgres_Mapped_Type is read only when the result set has that column.
                        // Otherwise PostgreSql_Mapped_Type keeps its default, whereas a missing
                        // column of any other kind throws.
                        if (dTable.Columns.Contains("Postgres_Mapped_Type"))
                        {
                            mapping.PostgreSql_Mapped_Type = row["Postgres_Mapped_Type"].ToString();
                        }
                        resultCollection.Add(mapping);
                    }
                }
            }
            return resultCollection;
        }

        /// <summary>
        /// Save  Access Groups
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void SaveGroups(Repository repository, AccessGroupsModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "INSERT_GROUPS"))
            {
                command.SetParameter("V_GROUP_NAME", model.GroupName);
                // V_GROUP_ID goes in as 0 and is read back after execution as the new group's id.
                // A null output would make int.Parse throw.
                command.SetParameter("V_GROUP_ID", 0);
                command.ExecuteNonQuery();
                model.GroupId = int.Parse(command.GetParameterValue("V_GROUP_ID").ToString());

                DB.Close(command);
            }
        }

        /// <summary>
        /// Update  Access Groups
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void UpdateGroups(Repository repository, AccessGroupsModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "UPDATE_GROUPS"))
            {
                command.SetParameter("V_GROUP_ID", model.GroupId);
                command.SetParameter("V_GROUP_NAME", model.GroupName);
                command.ExecuteNonQuery();
                // IsDirty is cleared only when ExecuteNonQuery returns without throwing.
                model.IsDirty = false;
                DB.Close(command);
            }
        }
        /// <summary>
        /// Save Server Url
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void SaveServerUrl(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "INSERT_SERVER_URL"))
            {
                command.SetParameter("V_SERVER_URL", model.Server_Url);
                command.SetParameter("V_MICRO_SERVER_URL", model.Micro_Server_Url);
                // V_ID goes in as 0, and after execution it holds the new server row's id, which
                // is written into model.Server_Id.
                command.SetParameter("V_ID", 0);
                command.ExecuteNonQuery();
                model.Server_Id= int.Parse(command.GetParameterValue("V_ID").ToString());
                DB.Close(command);
            }
        }
        /// <summary>
        /// Update Server Url
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void UpdateServerUrl(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "UPDATE_SERVER_URL"))
            {
                // model.Server_Id picks the row to update, so it must already hold a database id,
                // such as the one SaveServerUrl reads back.
                command.SetParameter("V_ID", model.Server_Id);
                command.SetParameter("V_SERVER_URL", model.Server_Url);
                command.SetParameter("V_MICRO_SERVER_URL", model.Micro_Server_Url);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Save  LoginUsers
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void SaveLoginUsers(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "INSERT_LOGIN_USERS"))
            {
                command.SetParameter("V_USER_NAME", model.LoginUserName);
                // The password from LoginPassword is stored after Crypt with the flag true;
                // GetLoginUsers reads it with the flag false.
                command.SetParameter("V_PASSWORD",
                    SecurityCryptography.Crypt(model.LoginPassword, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                // The boolean flags are stored as the characters 'Y' or 'N'. A new user is always
                // saved with V_IS_LOCKED set to 'N'.
                command.SetParameter("V_IS_ADMIN", model.AdminAccess ? 'Y' : 'N');
                command.SetParameter("V_IS_LOCKED", 'N');
                command.SetParameter("V_FULL_NAME", model.FullName);
                command.SetParameter("V_MAIL_ADDRESS", model.MailAddress);
                command.SetParameter("V_IS_LDAP", model.IsLDAPUser ? 'Y' : 'N');
                // The LDAP id is 0 unless the user is an LDAP user with a SelectedLDAP. For
                // example, IsLDAPUser true with SelectedLDAP null gives 0.
                command.SetParameter("V_LDAP_ID", model.IsLDAPUser ? (model.SelectedLDAP != null ? model.SelectedLDAP.Id : 0) : 0);
                command.SetParameter("V_IS_REPORTING_USER", model.IsReportingUser ? 'Y' : 'N');
                command.SetParameter("V_USER_ID",0);
                command.ExecuteNonQuery();
                // The new user id comes back through V_USER_ID. SaveUserAccessGroups needs it, so
                // that method should run after this one.
                model.UserId = int.Parse(command.GetParameterValue("V_USER_ID").ToString());
                DB.Close(command);
            }
        }

        /// <summary>
        /// Delete User Group Mapping
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void DeleteUserGroupMapping(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "DELETE_USER_GROUP_MAPPING"))
            {
                // Only model.UserId is sent, so the other fields of the model are ignored.
                command.SetParameter("V_USER_ID", model.UserId);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Delete User Mapping
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void DeleteUserMapping(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "DELETE_USER_MAPPING"))
            {
                // Same shape as DeleteUserGroupMapping but a different procedure; both key on
                // model.UserId alone.
                command.SetParameter("V_USER_ID", model.UserId);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Delete ALM Connection
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void DeleteALMConnection(Repository repository, ALMConnectionModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "DELETE_ALM_CONNECTIONS"))
            {
                // The connection is identified by model.Id alone.
                command.SetParameter("V_ID", model.Id);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Save LoginUsers To Access Groups Mapping Table
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="model"></param>
        public static void SaveUserAccessGroups(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            // One command is created and run for each group, in order. An empty AccessGroups list
            // writes nothing, and if one insert fails, the groups after it are not saved. The
            // method only adds rows, so existing links are not removed here.
            foreach (var item in model.AccessGroups)
            {
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_USER_GROUP_MAPPING"))
                {
                    // Both the user name and UserId are sent, so UserId should already be the
                    // database id, such as the one SaveLoginUsers reads back.
                    command.SetParameter("V_USERNAME", model.LoginUserName);
                    command.SetParameter("V_USER_ID", model.UserId);
                    command.SetParameter("V_GROUP_ID", item.GroupId);
                    command.SetParameter("V_GROUP_NAME", item.GroupName);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
        }
        /// <summary>
        /// Update LoginUsers
        /// </summary>
        public static void UpdateLoginCredentials(Repository repository, LoginUserModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            // The row is found by model.UserId, while the user name is one of the values updated.
            using (DbCommand command = DB.CreateProcedure(database, "UPDATE_USER_CREDENTIALS"))
            {
                command.SetParameter("V_USER_ID", model.UserId);
                command.SetParameter("V_USER_NAME", model.LoginUserName);
                // The saved password comes from ConfrimPassword, not from LoginPassword, after
                // Crypt with the flag true.
                command.SetParameter("V_PASSWORD",
                        SecurityCryptography.Crypt(model.ConfrimPassword, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));

                command.SetParameter("V_IS_ADMIN", model.AdminAccess ? 'Y' : 'N');
                command.SetParameter("V_FULL_NAME", model.FullName);
                command.SetParameter("V_MAIL_ADDRESS", model.MailAddress);
                command.SetParameter("V_IS_LDAP", model.IsLDAPUser ? 'Y' : 'N');
                // Same rule as in SaveLoginUsers: the LDAP id is 0 unless the user is an LDAP user
                // with a selected connection.
                command.SetParameter("V_LDAP_ID", model.IsLDAPUser ? (model.SelectedLDAP != null ? model.SelectedLDAP.Id : 0) : 0);
                command.SetParameter("V_IS_REPORTING_USER", model.IsReportingUser ? 'Y' : 'N');
                command.ExecuteNonQuery();

                DB.Close(command);
            }
        }

        /// <summary>
        /// Inserts the SMTP settings.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public static Int32 InsertSmtpSettings(Repository repository, SMTPSettingsModel model)
        {
            AddDatabase(repository);
            // Stays 0 only if an exception stops the method before the output id is read. In that
            // case the exception propagates and no value is returned.
            int result = 0;
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "INSERT_SMTP_SETTINGS"))
            {
                command.SetParameter("V_SMTP_USER_ID", model.USER_ID);
                command.SetParameter("V_SMTP_SERVER", model.SMTPServer);
                // Port and Timeout go through Convert.ToInt32 before they are sent.
                command.SetParameter("V_SMTP_PORT", Convert.ToInt32(model.Port));
                command.SetParameter("V_SMTP_USERNAME", model.UserName);
                // ConfirmPassword is trimmed before Crypt, so leading or trailing spaces are never
                // stored. A null ConfirmPassword throws.
                command.SetParameter("V_SMTP_PASSWORD",
                SecurityCryptography.Crypt(model.ConfirmPassword.Trim(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.SetParameter("V_SMTP_TIMEOUT", Convert.ToInt32(model.Timeout));
                command.SetParameter("V_SMTP_ENABLE_SSL", model.EnableSSL ? 'Y' : 'N');
                command.SetParameter("V_SMTP_CREATED_BY", model.CreatedBy);
                command.SetParameter("V_SMTP_UPDATED_BY", model.UpdatedBy);
                // The authentication type enum is sent as its integer value.
                command.SetParameter("V_SMTP_AUTH_TYPE", (int)model.Authentication_Type);
                command.SetParameter("V_ID", 0);
                command.ExecuteNonQuery();
                // The new settings row id comes back through V_ID and is the method's return
                // value.
                result = int.Parse(command.GetParameterValue("V_ID").ToString());
            }
            return result;
        }


        /// <summary>
        /// Updates the SMTP settings.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="model">The model.</param>
        public static void UpdateSmtpSettings(Repository repository, SMTPSettingsModel model)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "UPDATE_SMTP_SETTINGS"))
            {
                // model.Id picks the row to update. CreatedBy is not sent, so only UpdatedBy
                // changes among the audit fields.
                command.SetParameter("V_ID", model.Id);
                command.SetParameter("V_SMTP_USER_ID", model.USER_ID);
                command.SetParameter("V_SMTP_SERVER", model.SMTPServer);
                command.SetParameter("V_SMTP_PORT", Convert.ToInt32(model.Port));
                command.SetParameter("V_SMTP_USERNAME", model.UserName);
                // Same trimming and Crypt call as InsertSmtpSettings, so the password is written
                // again on every update.
                command.SetParameter("V_SMTP_PASSWORD",
                SecurityCryptography.Crypt(model.ConfirmPassword.Trim(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.SetParameter("V_SMTP_TIMEOUT", Convert.ToInt32(model.Timeout));
                command.SetParameter("V_SMTP_ENABLE_SSL", model.EnableSSL ? 'Y' : 'N');
                command.SetParameter("V_SMTP_UPDATED_BY", model.UpdatedBy);
                command.SetParameter("V_SMTP_AUTH_TYPE", (int)model.Authentication_Type);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Save Testplan To Access Groups Mapping Table
        /// </summary>
        /// <param name="testPlan"></param>
        /// <param name="model"></param>
        public static void SaveTPGroupMapping(TestPlan testPlan, List<AccessGroupsModel> model)
        {
            // The repository comes from the test plan's BIModel, not from a parameter.
            var repository = testPlan.BIModel.Repository;
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            // int.TryParse writes 0 when the setting is missing or not a number, overwriting the 1
            // given here. A result of 0 is turned back into 1. For example, a missing setting
            // gives 0 and then 1, and "4" gives four groups inserted at once.
            int parallelCount = 1;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelCount);
            var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = parallelCount == 0 ? 1 : parallelCount};

            // Each group gets its own command, which may run on its own thread. Inserts can finish
            // in any order, and a failure surfaces as an AggregateException from Parallel.ForEach.
            Parallel.ForEach(model, parallelOptions, (group) =>
            {


                using (DbCommand command = DB.CreateProcedure(database, "INSERT_TESTPLAN_GROUP_MAPPING"))
                {
                    // Both the test plan name and Id are sent with each group's id and name.
                    command.SetParameter("V_TESTPLAN_NAME", testPlan.Name);
                    command.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                    command.SetParameter("V_GROUP_ID", group.GroupId);
                    command.SetParameter("V_GROUP_NAME", group.GroupName);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            });
        }
        /// <summary>
        /// Get Testplan Access Groups 
        /// </summary>
        /// <returns></returns>
        public static AccessGroupsModelCollection GetTestPlanGroups( TestPlan testPlan)
        {
            AccessGroupsModelCollection resultCollection = new AccessGroupsModelCollection();
            // The database is found through the test plan's BIModel.Repository, as in
            // SaveTPGroupMapping.
            AddDatabase(testPlan.BIModel.Repository);
            var database = Databases[testPlan.BIModel.Repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "GET_TESTPLAN_GROUPS"))
            {
                command.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                command.SetParameter("V_TESTPLAN_NAME", testPlan.Name);
                DataTable dTable = DB.CreateCachedDataSet(command, "Result").Tables[0];

                if (dTable != null)
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        // The result columns of this procedure are named V_GROUP_ID and
                        // V_GROUP_NAME, unlike GET_ALL_GROUPS, which returns GROUP_ID and
                        // GROUP_NAME.
                        AccessGroupsModel accesGroup = new AccessGroupsModel()
                        {
                            GroupId = int.Parse(row["V_GROUP_ID"].ToString()),
                            GroupName = row["V_GROUP_NAME"].ToString()
                        };
                        resultCollection.Add(accesGroup);
                    }
                }
            }
            return resultCollection;
        }
        /// <summary>
        /// Delete TestPlan Group Mapping
        /// </summary>
        /// <param name="testplan"></param>
        public static void DeleteTPGroupMapping(TestPlan testplan)
        {
            AddDatabase(testplan.BIModel.Repository);
            var database = Databases[testplan.BIModel.Repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "DELETE_TESTPLAN_GROUP_MAPPING"))
            {
                // Only the test plan Id is sent, so the procedure removes mappings by id alone.
                command.SetParameter("V_TESTPLAN_ID", testplan.Id);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// Delete Group
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="groupModel"></param>
        public static void DeleteGroup(Repository repository, AccessGroupsModel groupModel)
        {
            AddDatabase(repository);
            var database = Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "DELETE_GROUP"))
            {
                // Both the group id and name are sent to the procedure.
                command.SetParameter("V_GROUP_ID", groupModel.GroupId);
                command.SetParameter("V_GROUP_NAME", groupModel.GroupName);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
        /// <summary>
        /// To Check If GroupName Exists While Adding A New Group
        /// </summary>
        /// <returns></returns>
        public static bool GroupExists(Repository repository, string groupName)
        {
            bool exists = false;
            AddDatabase(repository);
            var database = Databases[repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(database, "VERIFY_GROUP_NAME"))
            {
                // The parameter names here have no V_ prefix, unlike the other procedures in this
                // class. GROUPCOUNT goes in as 0 and is read back as the number of matches.
                command.SetParameter("GROUP_NAME", groupName);
                command.SetParameter("GROUPCOUNT", 0);
                command.ExecuteNonQuery();
                int groupCount = int.Parse(command.GetParameterValue("GROUPCOUNT").ToString());
                // Any count above zero means the name is taken. For example, a count of 2 gives
                // true and a count of 0 gives false.
                if (groupCount > 0)
                {
                    exists = true;
                }
                DB.Close(command);
            }
            return exists;
        }
    }
}
