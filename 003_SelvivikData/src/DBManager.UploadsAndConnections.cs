/*
 * Writes the rows of a DataTable into database tables and stores BI connection settings through
 * stored procedures. The Oracle upload builds one INSERT with a bind variable per column using
 * getOracleInsertQuery. It then binds each column as an array of strings and runs ExecuteArray,
 * either in batches sized by the BulkUploadRowCount setting or for the whole table at once. The
 * SQLite upload inserts row by row into a per test plan and test case file inside one transaction.
 * CreateBIConnection calls INSERT_BICONNECTIONS and writes the returned V_ID back into the model.
 * SaveDBConnectionDetails passes that Id as V_BICONN_ID, so it links to the stored BI connection
 * only when it runs after CreateBIConnection has filled in the Id.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using Devart.Data.Oracle;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Selvivik.Common.Helper;
using System.Reflection;
using System.IO;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        #region Bulk Upload
        /// <summary>
        /// Inserts every row of dt into tableName on the workschema's Oracle database, batch by
        /// batch, with all values bound as strings; the first failing batch is logged with its
        /// index and row count, then rethrown, which stops the remaining batches.
        /// </summary>
        public static void OracleBulkUpload(WorkschemaModel workschema, DataTable dt, string tableName)
        {
            // AddDatabase is called with true here, unlike the Repository-based calls below, and
            // runs before the Databases lookup by the same display name.
            AddDatabase(workschema, true);
            Database repoDatabase = Databases[workschema.Display_name];
            // Built once and reused for every batch, because each batch carries the same columns.
            String insertQuery = getOracleInsertQuery(dt, tableName);
            Logger4Net.Write(LogLevel.Trace, MethodBase.GetCurrentMethod() + Environment.NewLine + insertQuery);
            using (DbConnection repoConn = Selvivik.Common.Data.DB.CreateConnection(repoDatabase))
            {
               OracleCommand command = new OracleCommand(insertQuery, repoConn as OracleConnection);
               command.CommandType = CommandType.Text;
                int bulkUploadRowCount = 1;
                // If the setting is not an integer, TryParse sets the out value to 0, and the
                // check below raises any value of 0 or less to 1, so a batch always holds at least
                // one row.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["BulkUploadRowCount"].ToString(), out bulkUploadRowCount);
                if (bulkUploadRowCount <= 0)
                {
                    bulkUploadRowCount = 1;
                }
                // Clone copies only the schema, so dtSkip has dt's column names and types but no
                // rows and can hold one batch at a time.
                DataTable dtSkip = dt.Clone();
                // Ceiling division: 2,500 rows with a batch size of 1,000 gives 2 full batches
                // plus a remainder of 500, so 3 iterations; an empty table gives 0 iterations and
                // no insert runs.
                int iterrations = (dt.Rows.Count / bulkUploadRowCount);
                int remain = (dt.Rows.Count % bulkUploadRowCount);
                if (remain != 0)
                {
                    iterrations = iterrations + 1;
                }
                int current_iteration = 0;
                int rowsCount = 0;
                    for (int iteration = 0; iteration < iterrations; iteration++)
                    {
                        current_iteration = iteration;
                        // dtSkip and the command parameters are reused across iterations, so both
                        // are emptied first; otherwise rows and parameter arrays from the previous
                        // batch would pile up.
                        dtSkip.Clear();
                        command.Parameters.Clear();
                        try
                    {
                        // Selects rows iteration*size through iteration*size+size-1, for example
                        // rows 2,000 to 2,999 for iteration 2 with size 1,000; the last batch
                        // takes whatever remains.
                        var skipTable = dt.Rows.Cast<DataRow>().Skip(iteration * bulkUploadRowCount).Take(bulkUploadRowCount);
                        if (skipTable != null && skipTable.Count() > 0)
                        {
                            foreach (DataRow var in skipTable)
                            {
                                // ImportRow copies the row into dtSkip, whose schema matches dt,
                                // so every column name looked up below exists.
                                dtSkip.ImportRow(var);
                            }
                            Logger4Net.Write(LogLevel.Trace, MethodBase.GetCurrentMethod() + "Preparing Insert Columns : " + Environment.NewLine);
                            foreach (DataColumn col in dtSkip.Columns)
                            {
                                Logger4Net.Write(LogLevel.Trace, MethodBase.GetCurrentMethod() + Environment.NewLine + ":" + col.ColumnName);
                                // Each column becomes one parameter holding an array with one
                                // string per batch row, named with a colon to match the bind
                                // variable in the query; DBNull values turn into empty strings
                                // through ToString.
                                command.Parameters.Add(":" + col.ColumnName, dtSkip.Rows.Cast<DataRow>().Select(row => row[col.ColumnName].ToString()).ToArray());
                                // Every column yields the same count, so after the loop rowsCount
                                // equals the number of rows in this batch.
                                rowsCount = dtSkip.Rows.Cast<DataRow>().Select(row => row[col.ColumnName].ToString()).ToArray().Count();
                            }
                            // ExecuteArray runs the insert once per array element, taking the
                            // values at the same index from every parameter.
                            command.ExecuteArray(rowsCount);
                        }
                    }
                catch (Exception ee)
                {
                    // current_iteration is the zero-based batch index, so a failure in the third
                    // batch logs 2.
                    Logger4Net.Write(LogLevel.Error, "Error while inserting iteration count: " + current_iteration.ToString() + "----RowsCount" + rowsCount.ToString());
                    Logger4Net.WriteException(ee);
                    Logger4Net.Write(LogLevel.Error, rowsCount.ToString());
                    throw ee;
                }
                        
                    }
                repoConn.Close();
            }
        }
        /// <summary>
        /// Returns NVarChar whatever string it is given.
        /// </summary>
        private static OracleDbType GetOracleDbType(String o)
        {
            return OracleDbType.NVarChar;
        }
        /// <summary>
        /// Inserts each row of src_data_Table into tableName in a SQLite file whose name holds the
        /// test plan and test case ids; for example plan 7 and case 12 give SelvivikSQLLite7_12.db
        /// in the Database folder under AppDirectory.
        /// </summary>
        private static void SQLiteBulkUpload(Repository repository, DataTable src_data_Table, string tableName, int testCase_Id, int testPlan_Id)
        {
            string location = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + testPlan_Id + "_" + testCase_Id + ".db").ToString();
            string dbPath = "Data Source=" + location.ToString() + ";Version=3;New=False;Compress=True;";
            using (System.Data.SQLite.SQLiteConnection dbConnection = new System.Data.SQLite.SQLiteConnection(dbPath))
            {
                dbConnection.Open();
                // All rows go into one transaction; an exception thrown before Commit leaves it
                // uncommitted, and disposing it rolls the inserted rows back.
                using (DbTransaction trans = dbConnection.BeginTransaction())
                {
                    using (DbCommand dbCommand = dbConnection.CreateCommand())
                    {
                        // The statement text and its parameters are rebuilt for every row, so the
                        // row index j picks the values while the columns stay the same.
                        for (int j = 0; j < src_data_Table.Rows.Count; j++)
                        {
                            String insertQuery = "INSERT INTO " + tableName;
                            string columns = " (";
                            string values = ") VALUES (";
                            try
                            {
                                dbCommand.Parameters.Clear();
                                int paramIndex = 0;
                                foreach (System.Data.DataColumn col in src_data_Table.Columns)
                                {
                                    // Column names are wrapped in double quotes with any embedded
                                    // quote doubled, so a column named a"b becomes "a""b".
                                    columns = columns + "\"" + col.ColumnName.Replace("\"", "\"\"") + "\",";
                                    // Parameters are named by position, @p0, @p1 and so on, which
                                    // keeps them apart from the column names; each value is bound
                                    // as the text of the cell.
                                    string paramName = "@p" + paramIndex;
                                    paramIndex++;
                                    values = values + paramName + ",";
                                    DbParameter parameter = dbCommand.CreateParameter();
                                    parameter.ParameterName = paramName;
                                    parameter.Value = src_data_Table.Rows[j][col.ColumnName].ToString();
                                    dbCommand.Parameters.Add(parameter);
                                }
                                // Drops the trailing comma left by the loop from both the column
                                // list and the value list.
                                columns = columns.Remove(columns.Length - 1, 1);
                                values = values.Remove(values.Length - 1, 1);
                                insertQuery = insertQuery + columns + values + ");";
                                Logger4Net.Write(LogLevel.Trace, MethodBase.GetCurrentMethod() + Environment.NewLine + insertQuery);
                                dbCommand.CommandText = insertQuery;
                                dbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ee)
                            {
                                Logger4Net.WriteException(ee);
                                Logger4Net.Write(LogLevel.Error, insertQuery);
                                // A bare throw keeps the original stack trace and leaves the row
                                // loop, so Commit is never reached.
                                throw;
                            }
                        }
                    }
                    trans.Commit();
                }
                // Errors from Close are ignored; the using block disposes the connection
                // afterwards in any case.
                try
                { dbConnection.Close(); }
                catch { }
            }
        }
        /// <summary>
        /// Copies dt to tableName with SqlBulkCopy, mapping each DataTable column to the
        /// destination column of the same name, so the table must have a column for every DataTable
        /// column.
        /// </summary>
        [Obsolete]
        public static void SQLServerBulkUploadOld(Repository repository, DataTable dt, string tableName)
        {
            AddDatabase(repository);
            Database repoDatabase = Databases[repository.Display_name];
            using (DbConnection repoConn = Selvivik.Common.Data.DB.CreateConnection(repoDatabase))
            {
                using (SqlBulkCopy s = new SqlBulkCopy(repoConn as SqlConnection))
                {

                    foreach (System.Data.DataColumn col in dt.Columns)
                    {
                        s.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                    }
                    s.DestinationTableName = tableName;
                    s.WriteToServer(dt);
                }
                repoConn.Close();
            }
        }
        /// <summary>
        /// Old implementation of the Oracle bulk insert which binds all rows of the data table in a single array execution.
        /// </summary>
        [Obsolete]
        public static void OracleBulkUploadOld(Repository repository, DataTable dt, string tableName)
        {
            AddDatabase(repository);
            Database repoDatabase = Databases[repository.Display_name];
            // The same statement as the batched upload, but every row is bound at once and sent in
            // a single ExecuteArray call for dt.Rows.Count rows.
            String insertQuery = getOracleInsertQuery(dt, tableName);
            using (DbConnection repoConn = Selvivik.Common.Data.DB.CreateConnection(repoDatabase))
            {
                OracleCommand command = new OracleCommand(insertQuery, repoConn as OracleConnection);
                command.CommandType = CommandType.Text;
                foreach (System.Data.DataColumn col in dt.Columns)
                {
                    command.Parameters.Add(":" + col.ColumnName, dt.Rows.Cast<DataRow>().Select(row => row[col.ColumnName].ToString()).ToArray());
                }
                command.ExecuteArray(dt.Rows.Count);
                repoConn.Close();
            }
        }
        /// <summary>
        /// Creates the Oracle insert query with a quoted column and a bind variable for each column of the data table.
        /// </summary>
        private static String getOracleInsertQuery(System.Data.DataTable dt, String tableName)
        {
            // With table T and columns A and B the result is " INSERT INTO T (\"A\",\"B\") VALUES
            // (:A,:B)"; quoting makes Oracle match the column names exactly as written, case
            // included, while the bind names stay unquoted.
            string columns = " INSERT INTO " + tableName + " (";
            string values = ") VALUES (";
            foreach (System.Data.DataColumn col in dt.Columns)
            {
                columns = columns + "\"" + col.ColumnName + "\"" + ",";
                values = values + ":" + col.ColumnName + ",";
            }
            // Removes the comma left after the last column from both parts before they are joined.
            columns = columns.Remove(columns.Length - 1, 1);
            values = values.Remove(values.Length - 1, 1);
            string insertQuery = columns + values + ")";
            return insertQuery;
        }

        #endregion

        #region BI Connection
        /// <summary>
        /// Creates the bi connection.
        /// </summary>
        /// <param name="bIModel">The b i model.</param>
        public static void CreateBIConnection(BIModel bIModel)
        {
            //if this is actual user then set actasuser username and impersonateuser username to empty
            if (bIModel.IsActualUser)
            {
                bIModel.ActAsUserName = string.Empty;
                bIModel.ImpersonateUserName = string.Empty;
            }
            // Registers the repository's database before the Databases lookup by its display name.
            AddDatabase(bIModel.Repository);
            Database repoDatabase = Databases[bIModel.Repository.Display_name];
            // V_ID carries the model's current Id into INSERT_BICONNECTIONS and is read back after
            // execution at the end of this block.
            using (DbCommand command = DB.CreateProcedure(repoDatabase, "INSERT_BICONNECTIONS"))
            {
                // Name, Url, ImpersonateUserName and ActAsUserName are trimmed, so they must not
                // be null or Trim throws.
                command.SetParameter("V_NAME", bIModel.Name.Trim());
                command.SetParameter("V_URL", bIModel.Url.Trim());
                command.SetParameter("V_IMPERSONATEUSER", bIModel.ImpersonateUserName.Trim());
                // Boolean flags are sent as 1 or 0, and enums as their integer values.
                command.SetParameter("V_ISIMPERSONATE", bIModel.IsImpersonate ? 1 : 0);
                command.SetParameter("V_REPOSITORYNAME", bIModel.Repository.Display_name);
                command.SetParameter("V_MAPPING", bIModel.Mapping);
                command.SetParameter("V_ID", bIModel.Id);
                command.SetParameter("V_VERSION", bIModel.ModelVersion.ToString());
                command.SetParameter("V_ACTASUSER", bIModel.ActAsUserName.Trim());
                command.SetParameter("V_ISACTAS", bIModel.IsActAs ? 1 : 0);
                command.SetParameter("V_CON_TYPE", (int)bIModel.BI_Conn_Type);
                command.SetParameter("V_SSO_URL", bIModel.Additional_url);
                command.SetParameter("V_BI_SOFT_TYPE", (int)bIModel.BI_Type.softwareType);
                // The script table is converted to XML and kept on the model before it is bound.
                bIModel.Selenium_Scripts_XML = bIModel.ConvertDatatableToXML(bIModel.Selenium_Scripts);
                if (!string.IsNullOrEmpty(bIModel.Selenium_Scripts_XML))  // unicode characters are stored as binary values in the db
                {
                    // Encoding.Unicode gives UTF-16 little-endian bytes, two per character, so
                    // "<a/>" becomes 8 bytes; empty or null XML is stored as null.
                    command.SetParameter("V_SEL_SCRIPTS", System.Text.Encoding.Unicode.GetBytes(bIModel.Selenium_Scripts_XML));
                }
                else
                {
                    command.SetParameter("V_SEL_SCRIPTS", null);
                }
                command.SetParameter("V_SAP_AUTH_TYPE", (int)bIModel.Selected_AuthType.authType);
                command.SetParameter("V_BI_NAMESPACE", bIModel.Bi_namespace);
                command.SetParameter("V_SAP_REST_URL", bIModel.SAP_Rest_Url);

                command.SetParameter("V_SAP_SDK_TYPE", bIModel.sap_bi_sdk_type.Id);
                command.SetParameter("V_OBIEE_SERVICE_VER", (int)bIModel.Obiee_webservice_version);
                command.SetParameter("V_PROJECT", bIModel.Project_Id);
                command.SetParameter("V_PORT", bIModel.Port.ToString());
                command.SetParameter("V_BASIC_USERNAME", bIModel.BasicAuth_UserName);
                // Secret values are passed through SecurityCryptography.Crypt with the SecurityKey
                // setting and the true flag before being stored, here and in the password, token
                // and vault fields below.
                command.SetParameter("V_BASIC_PASSWORD", Selvivik.Common.Security.SecurityCryptography.Crypt(bIModel.BasicAuth_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));

                command.SetParameter("V_MS_AUTH_TYPE", (int)bIModel.Selected_MSAuthType.authType);
                command.SetParameter("V_SSO_CRED_TYPE", (int)bIModel.SSO_credential_type);
                command.SetParameter("V_SSO_USERNAME", bIModel.SSO_UserName);
                command.SetParameter("V_SSO_PASSWORD", Selvivik.Common.Security.SecurityCryptography.Crypt(bIModel.SSO_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                // APIAccess is serialized through XmlHelper, while V_SETTINGS takes the model's
                // own ToString output.
                string settings = Selvivik.Common.Helper.XmlHelper.Serialize(bIModel.APIAccess);
                command.SetParameter("V_ACCESSLEVELS", settings);
                command.SetParameter("V_SETTINGS", bIModel.ToString());
                // A null or empty ApplicationId is stored as an empty string and not passed to
                // Crypt; ApplicationSecret and AccessToken below follow the same rule.
                command.SetParameter("V_APPLICATION_ID", string.IsNullOrEmpty(bIModel.ApplicationId) ? string.Empty : SecurityCryptography.Crypt(bIModel.ApplicationId, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                if (!string.IsNullOrEmpty(bIModel.ApplicationSecret))
                {
                    command.SetParameter("V_APPLICATION_SECRET", string.IsNullOrEmpty(bIModel.ApplicationSecret) ? string.Empty : SecurityCryptography.Crypt(bIModel.ApplicationSecret, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                else
                {
                    command.SetParameter("V_APPLICATION_SECRET", string.Empty);
                }
                command.SetParameter("V_ACCESS_TOKEN", string.IsNullOrEmpty(bIModel.AccessToken) ? string.Empty : SecurityCryptography.Crypt(bIModel.AccessToken, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.SetParameter("V_TOKEN_EXPIRESON", bIModel.ExpiresOn);
                command.SetParameter("V_TOKEN_CACHE", bIModel.TokenCache);
                command.SetParameter("V_TOKEN_DURATION", bIModel.Token_Duration);
                command.SetParameter("V_TENANT_ID", bIModel.Tenant_Id);
                // App_Type is sent as the text of its integer value, not as a number.
                command.SetParameter("V_APP_TYPE", ((int)bIModel.App_Type).ToString());
                // V_AUTH_TYPE is always empty here.
                command.SetParameter("V_AUTH_TYPE", string.Empty);
                //For FORMS SSO the user name and password are stored as the login placeholders
                if (bIModel.SSO_credential_type == BICustomSSOCredentials.FORMS)
                {
                    command.SetParameter("V_USER_NAME", "{LOGINUSERNAME}");
                    command.SetParameter("V_PASSWORD", SecurityCryptography.Crypt("{LOGINPASSWORD}", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                // code added to support external SSO authenticated SSO connection with Login username and Login password as Dynamic actas username.
                else if (bIModel.SSO_credential_type == BICustomSSOCredentials.SSOORTOKEN)
                {
                    command.SetParameter("V_USER_NAME", "{LOGINUSERNAME}");
                    command.SetParameter("V_PASSWORD", SecurityCryptography.Crypt("{LOGINPASSWORD}", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                else
                {
                    // For every credential type other than FORMS and SSOORTOKEN, the model's own
                    // user name and password are stored.
                    command.SetParameter("V_USER_NAME", bIModel.UserName);
                    command.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(bIModel.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                command.SetParameter("V_USEPASSWORD_VAULT", bIModel.UsePassword_Vault ? 1 : 0);
                command.SetParameter("V_PASSWORD_VAULTID", bIModel.Password_Vault_Id);
                command.SetParameter("V_VAULT_PASSWORD", SecurityCryptography.Crypt(bIModel.Vault_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.SetParameter("V_USEACCESSTOKEN_TABLEAU", bIModel.UseAccessToken_Tableau ? 1 : 0);
                command.SetParameter("V_USELOGINVALUES", bIModel.UseLoginValues ? 1 : 0);
                command.SetParameter("V_BI_SITES", bIModel.Site_List);
                command.ExecuteNonQuery();
                // A non-blank V_ID returned by the procedure becomes the model's Id; int.Parse
                // throws if the returned text is not an integer.
                if (!string.IsNullOrEmpty(command.GetParameterValue("V_ID").ToString().Trim()))
                {
                    bIModel.Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                }
                Selvivik.Common.Data.DB.Close(command);
            }
        }

        /// <summary>
        /// Stores the advanced database connection details of a BI connection through
        /// INSERT_DB_CONNECTIONS, linking them by bIModel.Id, and writes the returned id back into
        /// AdvancedDetails_DBConnection.
        /// </summary>
        public static void SaveDBConnectionDetails(BIModel bIModel)
        {
            AddDatabase(bIModel.Repository);
            Database repoDatabase = Databases[bIModel.Repository.Display_name];
            using (DbCommand command = DB.CreateProcedure(repoDatabase, "INSERT_DB_CONNECTIONS"))
            {
                command.SetParameter("V_BICONN_ID", bIModel.Id);
                command.SetParameter("V_NAME", bIModel.AdvancedDetails_DBConnection.Name);
                command.SetParameter("V_PATH", bIModel.AdvancedDetails_DBConnection.Path);
                command.SetParameter("V_USER_NAME", bIModel.AdvancedDetails_DBConnection.UserName);
                command.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(bIModel.AdvancedDetails_DBConnection.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.SetParameter("V_HOST", bIModel.AdvancedDetails_DBConnection.Host);
                command.SetParameter("V_PORT", bIModel.AdvancedDetails_DBConnection.Port);
                command.SetParameter("V_SID", bIModel.AdvancedDetails_DBConnection.SID);
                command.SetParameter("V_SERVICE_NAME", bIModel.AdvancedDetails_DBConnection.Service_Name);
                command.SetParameter("V_DATABASE", bIModel.AdvancedDetails_DBConnection.Database);
                command.SetParameter("V_DB_TYPE", (int)bIModel.AdvancedDetails_DBConnection.DBType);
                command.SetParameter("V_DRIVER_TYPE", (int)bIModel.AdvancedDetails_DBConnection.OracleDriverType);
                command.SetParameter("V_SQLSERVER_AUTH_TYPE", (int)bIModel.AdvancedDetails_DBConnection.sqlserverAuthType);
                command.SetParameter("V_ID", bIModel.AdvancedDetails_DBConnection.Id);
                // Convert.ToInt32(true) is 1, so usage tracking is always flagged on.
                command.SetParameter("V_ISUSAGETRACKING", Convert.ToInt32(true));
                // DSN, driver, driver path and the ETL fields below are always sent as empty or
                // zero values.
                command.SetParameter("V_DSN", string.Empty);
                command.SetParameter("V_DRIVER", string.Empty);
                command.SetParameter("V_DRIVER_PATH", string.Empty);
                // The owner for SQL Server and PostgreSQL is the schema name; for every other
                // database type it is the login user name.
                if (bIModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.SqlServer || bIModel.AdvancedDetails_DBConnection.DBType == SupportedDBType.PostgreSql)
                {
                    command.SetParameter("V_OWNER_NAME", bIModel.AdvancedDetails_DBConnection.SchemaName);
                }
                else
                {
                    command.SetParameter("V_OWNER_NAME", bIModel.AdvancedDetails_DBConnection.UserName);
                }
                command.SetParameter("V_SSL_MODE", bIModel.AdvancedDetails_DBConnection.SSLMode.ToString());
                // The workschema and ETL flags are sent as the string "false", not as 1 or 0.
                command.SetParameter("V_IS_WORKSCHEMA", "false");
                command.SetParameter("V_IS_ETL", "false");
                command.SetParameter("V_ETL_USERID", 0);
                command.SetParameter("V_ETL_CONTAINERID", 0);
                command.SetParameter("V_ETL_USERNAME", string.Empty);
                command.SetParameter("V_ETL_PASSWORD", string.Empty);
                command.SetParameter("V_ETL_SERVERURL", string.Empty);
                command.SetParameter("V_ETL_JDBCURL", string.Empty);
                command.SetParameter("V_ADDITIONAL_PARAMETERS", bIModel.AdvancedDetails_DBConnection.AdditionalParameters);
                command.SetParameter("V_USEPASSWORD_VAULT", bIModel.UsePassword_Vault ? 1 : 0);
                command.SetParameter("V_PASSWORD_VAULTID", bIModel.Password_Vault_Id);
                command.SetParameter("V_VAULT_PASSWORD", SecurityCryptography.Crypt(bIModel.Vault_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                command.ExecuteNonQuery();
                // Only a non-blank returned V_ID updates the connection Id and marks the model as
                // having advanced database details.
                if (!string.IsNullOrEmpty(command.GetParameterValue("V_ID").ToString().Trim()))
                {
                    bIModel.AdvancedDetails_DBConnection.Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                    bIModel.has_AdvancedDBDetails = true;
                }
                Selvivik.Common.Data.DB.Close(command);
            }
        }
        #endregion
    }
}
