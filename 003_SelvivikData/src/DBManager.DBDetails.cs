/*
 * Writes database-connection records and test plans to a repository database through stored
 * procedures, plus one call that resets the work schema. Each method first registers the target
 * repository with AddDatabase and then fetches it from Databases by its Display_name. Every method
 * that gets past its guards builds a procedure command, executes it and closes it with DB.Close
 * inside a using block; all but the reset call fill named parameters first. Passwords are passed
 * through Crypt with the SecurityKey setting before being sent, and the ids the procedures return
 * through V_ID or V_TP_ID are written back onto the caller's model objects.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using System;
using System.Data.Common;
using System.Text;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// Saves the advanced connection details attached to a BI model through
        /// UPDATE_DB_CONNECTIONS. The DSN, driver, ETL and work-schema parameters get fixed empty,
        /// zero or "false" values, so only the host-style fields of AdvancedDetails_DBConnection
        /// are carried.
        /// </summary>
        public static void UpdateDBConnectionDetails(BIModel bIModel)
        {
            AddDatabase(bIModel.Repository);
            Database database = Databases[bIModel.Repository.Display_name];
            using (DbCommand c = DB.CreateProcedure(database, "UPDATE_DB_CONNECTIONS"))
            {
                // Passes the BI model's Id here, whereas SaveDBDetails and UpdateDBDetails pass 0
                // for this parameter.
                c.SetParameter("V_BICONN_ID", bIModel.Id);
                c.SetParameter("V_NAME", bIModel.AdvancedDetails_DBConnection.Name);
                c.SetParameter("V_PATH", bIModel.AdvancedDetails_DBConnection.Path);
                c.SetParameter("V_USER_NAME", bIModel.AdvancedDetails_DBConnection.UserName);
                // The password is sent in the form Crypt returns for the SecurityKey config value,
                // not as typed.
                c.SetParameter("V_PASSWORD", bIModel.AdvancedDetails_DBConnection.Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.SetParameter("V_HOST", bIModel.AdvancedDetails_DBConnection.Host);
                c.SetParameter("V_PORT", bIModel.AdvancedDetails_DBConnection.Port);
                c.SetParameter("V_SID", bIModel.AdvancedDetails_DBConnection.SID);
                c.SetParameter("V_SERVICE_NAME", bIModel.AdvancedDetails_DBConnection.Service_Name);
                c.SetParameter("V_DATABASE", bIModel.AdvancedDetails_DBConnection.Database);
                // Enums are sent as their int values, so reordering SupportedDBType or the driver
                // and auth enums changes what gets stored.
                c.SetParameter("V_DB_TYPE", (int)bIModel.AdvancedDetails_DBConnection.DBType);
                c.SetParameter("V_DRIVER_TYPE", (int)bIModel.AdvancedDetails_DBConnection.OracleDriverType);
                c.SetParameter("V_ID", bIModel.AdvancedDetails_DBConnection.Id);
                c.SetParameter("V_SQLSERVER_AUTH_TYPE", (int)bIModel.AdvancedDetails_DBConnection.sqlserverAuthType);
                // Convert.ToInt32(true) is 1; the two DBModel save methods send 0 for this flag.
                c.SetParameter("V_ISUSAGETRACKING", Convert.ToInt32(true));
                c.SetParameter("V_DSN", string.Empty);
                c.SetParameter("V_DRIVER", string.Empty);
                c.SetParameter("V_DRIVER_PATH", string.Empty);
                // Owner name depends on the engine: MySQL and PostgreSQL take SchemaName, and any
                // other type takes UserName. For example, an Oracle connection with user APP gets
                // owner APP even if a schema name is set.
                if (bIModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.mysql || bIModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.PostgreSql)
                {
                    c.SetParameter("V_OWNER_NAME", bIModel.AdvancedDetails_DBConnection.SchemaName);
                }
                else
                {
                    c.SetParameter("V_OWNER_NAME", bIModel.AdvancedDetails_DBConnection.UserName);
                }

                // SSLMode is sent as its enum member name, not its number, unlike the DB type
                // above.
                c.SetParameter("V_SSL_MODE", bIModel.AdvancedDetails_DBConnection.SSLMode.ToString());
                c.SetParameter("V_IS_WORKSCHEMA", "false");
                c.SetParameter("V_IS_ETL", "false");
                c.SetParameter("V_ETL_USERID", 0);
                c.SetParameter("V_ETL_CONTAINERID", 0);
                c.SetParameter("V_ETL_USERNAME", string.Empty);
                c.SetParameter("V_ETL_PASSWORD", string.Empty);
                c.SetParameter("V_ETL_SERVERURL", string.Empty);
                c.SetParameter("V_ETL_JDBCURL", string.Empty);
                c.SetParameter("V_ADDITIONAL_PARAMETERS", bIModel.AdvancedDetails_DBConnection.AdditionalParameters);
                // The bool is sent as 1 or 0.
                c.SetParameter("V_USEPASSWORD_VAULT", bIModel.AdvancedDetails_DBConnection.UsePassword_Vault ? 1 : 0);
                c.SetParameter("V_PASSWORD_VAULTID", bIModel.AdvancedDetails_DBConnection.Password_Vault_Id);
                // The vault password goes through Crypt with the same key as the main password.
                c.SetParameter("V_VAULT_PASSWORD", bIModel.AdvancedDetails_DBConnection.Vault_Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.ExecuteNonQuery();
                // V_ID is set before execution and read again afterwards. Only a non-blank value
                // is parsed into the connection Id and sets has_AdvancedDBDetails; a blank one
                // leaves both untouched. A non-numeric value makes int.Parse throw
                // FormatException.
                if (!string.IsNullOrEmpty(c.GetParameterValue("V_ID").ToString().Trim()))
                {
                    bIModel.AdvancedDetails_DBConnection.Id = int.Parse(c.GetParameterValue("V_ID").ToString());
                    bIModel.has_AdvancedDBDetails = true;
                }

                DB.Close(c);
            }
        }

        /// <summary>
        /// Runs RESET_WORKSCHEMA on the repository database with no parameters, so what gets reset
        /// is decided entirely by the procedure.
        /// </summary>
        public static void ResetWorkschemaDetails(Repository reporsitoy)
        {
            AddDatabase(reporsitoy);
            Database database = Databases[reporsitoy.Display_name];
            using (DbCommand dbCommand = DB.CreateProcedure(database, "RESET_WORKSCHEMA"))
            {
                dbCommand.ExecuteNonQuery();
                DB.Close(dbCommand);
            }
        }

        /// <summary>
        /// Inserts a connection row from a DBModel through INSERT_DB_CONNECTIONS, sending
        /// V_BICONN_ID 0 and a usage-tracking flag of 0. It then writes the id the procedure
        /// returns back into db_model.Id.
        /// </summary>
        public static void SaveDBDetails(Repository reporsitoy, DBModel db_model)
        {
            AddDatabase(reporsitoy);
            Database database = Databases[reporsitoy.Display_name];
            using (DbCommand c = DB.CreateProcedure(database, "INSERT_DB_CONNECTIONS"))
            {
                c.SetParameter("V_BICONN_ID", 0);
                c.SetParameter("V_NAME", db_model.Name);
                c.SetParameter("V_PATH", db_model.Path);
                c.SetParameter("V_USER_NAME", db_model.UserName);
                c.SetParameter("V_PASSWORD", db_model.Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.SetParameter("V_HOST", db_model.Host);
                c.SetParameter("V_PORT", db_model.Port);
                c.SetParameter("V_SID", db_model.SID);
                // For Snowflake, V_SERVICE_NAME carries the SnowFlakeRoleType enum name instead of
                // Service_Name, so how that value reads depends on V_DB_TYPE.
                if (db_model.DBType_Connection != SupportedDBType_Connection.SnowFlake)
                {
                    c.SetParameter("V_SERVICE_NAME", db_model.Service_Name);
                }
                else
                {
                    c.SetParameter("V_SERVICE_NAME", db_model.SnowFlakeRoleType.ToString());
                }

                c.SetParameter("V_DATABASE", db_model.Database);
                // Sent as the int value of SupportedDBType_Connection, a different enum from the
                // one UpdateDBConnectionDetails sends.
                c.SetParameter("V_DB_TYPE", (int)db_model.DBType_Connection);
                c.SetParameter("V_DRIVER_TYPE", (int)db_model.OracleDriverType);
                c.SetParameter("V_ID", db_model.Id);
                c.SetParameter("V_SQLSERVER_AUTH_TYPE", (int)db_model.sqlserverAuthType);
                c.SetParameter("V_ISUSAGETRACKING", Convert.ToInt32(false));
                c.SetParameter("V_DSN", db_model.DSN);
                c.SetParameter("V_DRIVER", db_model.Driver);
                c.SetParameter("V_DRIVER_PATH", db_model.DriverPath);
                c.SetParameter("V_OWNER_NAME", db_model.Owner_Name);
                c.SetParameter("V_SSL_MODE", db_model.SSLMode.ToString());
                // bool.ToString yields "True" or "False" with a capital letter.
                c.SetParameter("V_IS_WORKSCHEMA", db_model.IsWorkschemaConnection.ToString());
                c.SetParameter("V_IS_ETL", db_model.IsETLModel.ToString());
                // A true IsETLModel requires db_model to be an ETLDBModel at runtime, or the cast
                // throws InvalidCastException. Non-ETL models send zero and empty ETL values
                // instead.
                if (db_model.IsETLModel)
                {
                    ETLDBModel modelCast = (ETLDBModel)db_model;
                    c.SetParameter("V_ETL_USERID", modelCast.ClientUserId);
                    c.SetParameter("V_ETL_CONTAINERID", modelCast.ContainerId);
                    c.SetParameter("V_ETL_USERNAME", modelCast.ClientUser);
                    // The ETL client password is passed through Crypt with the same SecurityKey as
                    // the connection passwords.
                    c.SetParameter("V_ETL_PASSWORD", modelCast.ClientPassword.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                    c.SetParameter("V_ETL_SERVERURL", modelCast.ServerWsdl);
                    c.SetParameter("V_ETL_JDBCURL", modelCast.JdbcUrl);
                }
                else
                {
                    c.SetParameter("V_ETL_USERID", 0);
                    c.SetParameter("V_ETL_CONTAINERID", 0);
                    c.SetParameter("V_ETL_USERNAME", string.Empty);
                    c.SetParameter("V_ETL_PASSWORD", string.Empty);
                    c.SetParameter("V_ETL_SERVERURL", string.Empty);
                    c.SetParameter("V_ETL_JDBCURL", string.Empty);
                }

                c.SetParameter("V_ADDITIONAL_PARAMETERS", db_model.AdditionalParameters);
                c.SetParameter("V_USEPASSWORD_VAULT", db_model.UsePassword_Vault ? 1 : 0);
                c.SetParameter("V_PASSWORD_VAULTID", db_model.Password_Vault_Id);
                c.SetParameter("V_VAULT_PASSWORD", db_model.Vault_Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.ExecuteNonQuery();
                // A blank V_ID output keeps the Id the model already had; a numeric one replaces
                // it.
                if (!string.IsNullOrEmpty(c.GetParameterValue("V_ID").ToString().Trim()))
                {
                    db_model.Id = int.Parse(c.GetParameterValue("V_ID").ToString());
                }

                DB.Close(c);
            }
        }

        /// <summary>
        /// Sends the same parameter set as SaveDBDetails, line for line, but to
        /// UPDATE_DB_CONNECTIONS. Unlike UpdateDBConnectionDetails, it passes V_BICONN_ID 0 and
        /// takes the DSN, driver, owner, work-schema and ETL values from the model.
        /// </summary>
        public static void UpdateDBDetails(Repository repository, DBModel db_model)
        {
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand c = DB.CreateProcedure(database, "UPDATE_DB_CONNECTIONS"))
            {
                c.SetParameter("V_BICONN_ID", 0);
                c.SetParameter("V_NAME", db_model.Name);
                c.SetParameter("V_PATH", db_model.Path);
                c.SetParameter("V_USER_NAME", db_model.UserName);
                c.SetParameter("V_PASSWORD", db_model.Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.SetParameter("V_HOST", db_model.Host);
                c.SetParameter("V_PORT", db_model.Port);
                c.SetParameter("V_SID", db_model.SID);
                // Snowflake role substitution, as in SaveDBDetails.
                if (db_model.DBType_Connection != SupportedDBType_Connection.SnowFlake)
                {
                    c.SetParameter("V_SERVICE_NAME", db_model.Service_Name);
                }
                else
                {
                    c.SetParameter("V_SERVICE_NAME", db_model.SnowFlakeRoleType.ToString());
                }

                c.SetParameter("V_DATABASE", db_model.Database);
                c.SetParameter("V_DB_TYPE", (int)db_model.DBType_Connection);
                c.SetParameter("V_DRIVER_TYPE", (int)db_model.OracleDriverType);
                c.SetParameter("V_ID", db_model.Id);
                c.SetParameter("V_SQLSERVER_AUTH_TYPE", (int)db_model.sqlserverAuthType);
                c.SetParameter("V_ISUSAGETRACKING", Convert.ToInt32(false));
                c.SetParameter("V_DSN", db_model.DSN);
                c.SetParameter("V_DRIVER", db_model.Driver);
                c.SetParameter("V_DRIVER_PATH", db_model.DriverPath);
                c.SetParameter("V_OWNER_NAME", db_model.Owner_Name);
                c.SetParameter("V_SSL_MODE", db_model.SSLMode.ToString());
                c.SetParameter("V_IS_WORKSCHEMA", db_model.IsWorkschemaConnection.ToString());
                c.SetParameter("V_IS_ETL", db_model.IsETLModel.ToString());
                // Same ETL cast requirement as in SaveDBDetails.
                if (db_model.IsETLModel)
                {
                    ETLDBModel modelCast = (ETLDBModel)db_model;
                    c.SetParameter("V_ETL_USERID", modelCast.ClientUserId);
                    c.SetParameter("V_ETL_CONTAINERID", modelCast.ContainerId);
                    c.SetParameter("V_ETL_USERNAME", modelCast.ClientUser);
                    c.SetParameter("V_ETL_PASSWORD", modelCast.ClientPassword.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                    c.SetParameter("V_ETL_SERVERURL", modelCast.ServerWsdl);
                    c.SetParameter("V_ETL_JDBCURL", modelCast.JdbcUrl);
                }
                else
                {
                    c.SetParameter("V_ETL_USERID", 0);
                    c.SetParameter("V_ETL_CONTAINERID", 0);
                    c.SetParameter("V_ETL_USERNAME", string.Empty);
                    c.SetParameter("V_ETL_PASSWORD", string.Empty);
                    c.SetParameter("V_ETL_SERVERURL", string.Empty);
                    c.SetParameter("V_ETL_JDBCURL", string.Empty);
                }

                c.SetParameter("V_ADDITIONAL_PARAMETERS", db_model.AdditionalParameters);
                c.SetParameter("V_USEPASSWORD_VAULT", db_model.UsePassword_Vault ? 1 : 0);
                c.SetParameter("V_PASSWORD_VAULTID", db_model.Password_Vault_Id);
                c.SetParameter("V_VAULT_PASSWORD", db_model.Vault_Password.Crypt(ConfigSharedData.Instance.ConfigSettings["SecurityKey"]));
                c.ExecuteNonQuery();
                // As in SaveDBDetails, only a non-blank output replaces db_model.Id.
                if (!string.IsNullOrEmpty(c.GetParameterValue("V_ID").ToString().Trim()))
                {
                    db_model.Id = int.Parse(c.GetParameterValue("V_ID").ToString());
                }

                DB.Close(c);
            }
        }

        /// <summary>
        /// Inserts a test plan through INSERT_TESTPLAN and, when the procedure returns a positive
        /// id, records a Create audit entry for the logged-in user. A null plan, or a plan without
        /// a BIModel, is logged as an error and ignored without throwing.
        /// </summary>
        public static void CreateTestPlan(TestPlan testPlan)
        {
            if (testPlan == null || testPlan.BIModel == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for test plan can not be null.");
                return;
            }

            AddDatabase(testPlan.BIModel.Repository);
            Database database = Databases[testPlan.BIModel.Repository.Display_name];
            using (DbCommand c = DB.CreateProcedure(database, "INSERT_TESTPLAN"))
            {
                c.SetParameter("V_TP_NAME", testPlan.Name);
                c.SetParameter("V_BI_CONN_ID", testPlan.BIModel.Id);
                c.SetParameter("V_BI_CONN_NAME", testPlan.BIModel.Name);
                c.SetParameter("V_BI_USER_NAME", testPlan.BIModel.UserName);
                c.SetParameter("V_TP_TYPE_ID", testPlan.TestPlanId);
                c.SetParameter("V_REPOSITORY_NAME", testPlan.BIModel.Repository.Display_name);
                c.SetParameter("V_SETTINGS", testPlan.Settings);
                c.SetParameter("V_TP_ID", testPlan.Id);
                c.SetParameter("V_OWNER_ID", testPlan.Owner);
                // The second BI connection is optional; without one, id 0 and an empty name are
                // sent.
                if (testPlan.BIModelTwo != null)
                {
                    c.SetParameter("V_BI_CONN_TWO_ID", testPlan.BIModelTwo.Id);
                    c.SetParameter("V_BI_CONN_TWO_NAME", testPlan.BIModelTwo.Name);
                }
                else
                {
                    c.SetParameter("V_BI_CONN_TWO_ID", 0);
                    c.SetParameter("V_BI_CONN_TWO_NAME", string.Empty);
                }

                // Setting the value to empty keeps Encoding.GetBytes from throwing
                // ArgumentNullException, and it also changes the caller's object. Encoding.Unicode
                // is UTF-16 little-endian, so each char becomes two bytes: "ab" is sent as 4
                // bytes.
                if (string.IsNullOrEmpty(testPlan.BIFolderSelection))
                {
                    testPlan.BIFolderSelection = string.Empty;
                }

                c.SetParameter("V_SELECTED_FOLDERS", Encoding.Unicode.GetBytes(testPlan.BIFolderSelection));
                c.SetParameter("V_ALM_CONN_ID", testPlan.ALM_Con_Id);
                c.SetParameter("V_ALM_TESTPLAN_PATH", testPlan.ALM_Test_Plan_Path);
                // Same empty-string step for ALM_Run_Info, which also writes back into testPlan.
                if (string.IsNullOrEmpty(testPlan.ALM_Run_Info))
                {
                    testPlan.ALM_Run_Info = string.Empty;
                }

                c.SetParameter("V_ALM_RUN_INFO", Encoding.Unicode.GetBytes(testPlan.ALM_Run_Info));
                c.SetParameter("V_TP_ID", 0);
                // A plan without a DBModel sends connection id 0.
                if (testPlan.DBModel != null)
                {
                    c.SetParameter("V_DB_CONN_ID", testPlan.DBModel.Id);
                }
                else
                {
                    c.SetParameter("V_DB_CONN_ID", 0);
                }

                c.SetParameter("V_COMPARE_TYPE", (int)testPlan.Compare_Type);
                // Adv_Settings is not set to empty first like the two fields above, so it must be
                // non-null here or GetBytes throws.
                c.SetParameter("V_ADV_SETTINGS", Encoding.Unicode.GetBytes(testPlan.Adv_Settings));
                c.SetParameter("V_BI_SITE", testPlan.Site_Name_One);
                c.SetParameter("V_BI_SITE_TWO", testPlan.Site_Name_Two);
                c.ExecuteNonQuery();
                // The plan id comes from the V_TP_ID output and must be numeric text, because
                // int.Parse throws FormatException on blank or non-numeric input.
                testPlan.Id = int.Parse(c.GetParameterValue("V_TP_ID").ToString());
                DB.Close(c);
                // The audit entry is written after the command is closed and only for ids above
                // zero. It uses the new plan id and the user id from TreeModelData's login
                // credentials.
                if (testPlan.Id > 0)
                {
                    Insert_Audit_Information(testPlan.BIModel.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Create, testPlan.Id, null);
                }
            }
        }
    }
}
