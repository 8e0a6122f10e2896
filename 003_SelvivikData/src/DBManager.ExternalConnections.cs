/*
 * Runs the application's stored procedures against a repository's database, covering test suites,
 * LDAP, ALM and SSO connection records, BI favourites, format types, keywords, test plan labels
 * and test plan duplication. Most methods call AddDatabase for the repository, look up the
 * matching Database in Databases by Display_name, and create a procedure command with
 * DB.CreateProcedure. They then either bind SetParameter values and execute, or load a cached data
 * set and map each row into a model collection. Passwords and the SSO API key are encrypted with
 * the configured "SecurityKey" before writing (flag true) and decrypted with it after reading
 * (flag false). Only LoadAllTestSuites and the favourites methods swallow exceptions after logging
 * them; Duplicate_TestPlan logs and rethrows, and the other methods let exceptions reach the
 * caller.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;


namespace Selvivik.Data
{
    /// <summary>
    /// This is DB Manager class, It includes the DB operation for CRUD.
    /// </summary>
    public static partial class DBManager
    {
        #region Public Methods

        /// <summary>
        /// This Method Loads all Test Suite and their details from the database. If the required details are not found, this will return an empty list.
        /// </summary>
        /// <param name="repository">Repository instance</param>
        /// <returns>TestSuiteCollection that hold the test suite details</returns>
        public static TestSuiteCollection LoadAllTestSuites(Repository repository)
        {
            // The list is created outside the try block. If a row fails mid-loop, the exception is
            // logged and the suites added before that row are still sorted and returned.
            TestSuiteCollection suiteList = new TestSuiteCollection();

            try
            {
                // Called before any database work, so it is in effect before the rows' dates are
                // converted below.
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // The Databases lookup on the next line is keyed by the repository's Display_name,
                // so AddDatabase runs first for that repository; every method below keeps the same
                // order.
                AddDatabase(repository);

                //Returns the database object that uses the database connection to connect to it. Based on the connexion the database type is found.
                Database database = Databases[repository.Display_name];

                //To fetch all suites based on the database type the dbcommand that connects to the database and fetches the stored procedure of the corresponding database is selected
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_ALL_TESTSUITES"))
                {
                    // Only the first table of the cached "Result" set is read; the null check
                    // below guards that table, not the data set.
                    DataTable datatable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                    // To fetch name,description,id,created date,created by,updated by,updated date are stored n the list and displayed accordingly
                    if (datatable != null)
                    {
                        foreach (DataRow rw in datatable.Rows)
                        {
                            // TS_ID is read as text and parsed. A DBNull value becomes an empty
                            // string, which int.Parse rejects; the outer catch logs that exception
                            // and loading stops at that row.
                            TestSuite suite = new TestSuite { Id = int.Parse(rw["TS_ID"].ToString()), Name = rw["TS_NAME"].ToString() , Description= rw["TS_DESCRIPTION"].ToString() };
                            // Each date is only assigned when its column is not DBNull; otherwise
                            // the suite keeps the property's default value.
                            object temp = rw["CREATED_DATE"];
                            if (temp != DBNull.Value)
                            {
                                // The raw database value goes through Convert.ToDateTime and then
                                // TreeModelData's ParseRequestDate before it is stored.
                                suite.TS_CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(temp));
                            }
                            object tempUpdatedDate = rw["UPDATED_DATE"];
                            if (tempUpdatedDate != DBNull.Value)
                            {
                                suite.TS_ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(tempUpdatedDate));
                            }
                            // BI_CONN_ID must hold an integer. A null or non-numeric value throws
                            // here and ends the load through the outer catch.
                            int connectionId = int.Parse(rw["BI_CONN_ID"].ToString());
                            // The suite's BIModel is not the object returned here. It is the entry
                            // in the user collection for this connection's Mapping whose
                            // ActualUserName and UserName both match this connection.
                            BIModel biModel = TreeModelData.Instance.GetBIConnection(connectionId);
                            if (biModel != null)
                            {
                                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                if (userCollection != null)
                                {
                                    // When no entry matches, FirstOrDefault yields null. When the
                                    // connection or its user collection is missing, BIModel is
                                    // never assigned and stays at its default.
                                    suite.BIModel = userCollection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault();
                                }
                            }
                            suite.Owner_Created = rw["CREATED_BY"].ToString();
                            suite.Owner_updated = rw["UPDATED_BY"].ToString();
                            suiteList.Add(suite);
                        }
                    }
                    // The command is closed explicitly before the using block disposes it.
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Sorting happens after the catch, so both full and partial results come back ordered
            // by Name in a new collection built from the ordered sequence.
            suiteList = new TestSuiteCollection(suiteList.OrderBy(r => r.Name));
            return suiteList;
        }
        /// <summary>
        /// Save a LDAP connection [to insert in the database]
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="model">LDAP connection to save</param>
        public static void SaveLDAPConnection(Repository repository, LdapConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_LDAP_CONNECTIONS"))
            {
                // V_ID is both sent and read back after execution, so the procedure supplies the
                // stored row's id, which is written into model.Id below.
                cmd.SetParameter("V_ID",model.Id);
                cmd.SetParameter("V_HOST", model.Host);
                cmd.SetParameter("V_PORTNUMBER", model.PortNumber);
                cmd.SetParameter("V_AUTHTYPE", (int)model.AuthType);
                cmd.SetParameter("V_USERNAME", model.UserName);
                // The password is encrypted with the configured SecurityKey (flag true) before it
                // is stored; the same call with flag false reverses it, as GetSSOConnections does
                // for the API key.
                cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(model.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_BASEDN", model.BASEDN);
                cmd.SetParameter("V_USERDN", model.UserDN);
                cmd.SetParameter("V_NAME", model.Name);
                // Created_By must be a numeric string; int.Parse throws on null, empty or
                // non-numeric text, and nothing here catches it.
                cmd.SetParameter("V_CREATED_BY", int.Parse(model.Created_By));
                // When Updated_By is null or empty, the creator's id is sent as the updater. For
                // example, Created_By "7" with Updated_By "" sends 7 for both.
                cmd.SetParameter("V_UPDATED_BY", string.IsNullOrEmpty(model.Updated_By) ? int.Parse(model.Created_By) : int.Parse(model.Updated_By));
                cmd.ExecuteNonQuery();
                // The model is updated in place, so after the call the caller's object carries the
                // id the procedure returned.
                model.Id = int.Parse(cmd.GetParameterValue("V_ID").ToString());
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Inserts an ALM connection the same way as SaveLDAPConnection, but V_UPDATED_BY is always
        /// taken from Created_By and Updated_By is never read. The id returned through V_ID is
        /// copied back into model.Id, and failures propagate to the caller.
        /// </summary>
        public static void SaveAlmConnection(Repository repository, ALMConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_ALM_CONNECTIONS"))
            {
                cmd.SetParameter("V_ID", model.Id);
                cmd.SetParameter("V_HOST", model.Host);
                cmd.SetParameter("V_PROTOCOL", model.Protocol);
                cmd.SetParameter("V_PORTNUMBER", model.PortNumber);                
                cmd.SetParameter("V_USERNAME", model.UserName);
                // Encrypted with the same configured key and flag as the LDAP password, so any
                // reader must decrypt with flag false.
                cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(model.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_DOMAIN", model.Domain);
                cmd.SetParameter("V_PROJECT", model.Project);
                cmd.SetParameter("V_NAME", model.Name);
                cmd.SetParameter("V_CREATED_BY", int.Parse(model.Created_By));
                cmd.SetParameter("V_UPDATED_BY", int.Parse(model.Created_By));
                cmd.ExecuteNonQuery();
                model.Id = int.Parse(cmd.GetParameterValue("V_ID").ToString());
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Updating the existing LDAP connection [to update the database] 
        /// </summary>
        /// <param name="repository">The repository</param>
        public static void UpdateLDAPConnection(Repository repository, LdapConnectionModel model)
        {
            // V_ID is only an input here: the model must already carry the id of an existing row,
            // and model.Id is not read back after the update.
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_LDAP_CONNECTIONS"))
            {
                cmd.SetParameter("V_ID", model.Id);
                cmd.SetParameter("V_HOST", model.Host);
                cmd.SetParameter("V_PORTNUMBER", model.PortNumber);
                cmd.SetParameter("V_AUTHTYPE", (int)model.AuthType);
                cmd.SetParameter("V_USERNAME", model.UserName);
                cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(model.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_BASEDN", model.BASEDN);
                cmd.SetParameter("V_USERDN", model.UserDN);
                cmd.SetParameter("V_NAME", model.Name);
                cmd.SetParameter("V_CREATED_BY", int.Parse(model.Created_By));
                // Same fallback as the insert: an empty Updated_By sends Created_By's value as the
                // updater.
                cmd.SetParameter("V_UPDATED_BY", string.IsNullOrEmpty(model.Updated_By) ? int.Parse(model.Created_By) : int.Parse(model.Updated_By));
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Updates an SSO connection identified by model.Id. Unlike the LDAP and ALM updates, no
        /// created-by or updated-by values are sent, and exceptions reach the caller.
        /// </summary>
        public static void UpdateSSOConnection(Repository repository, SSOConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_SSO_CONNECTIONS"))
            {
                cmd.SetParameter("V_ID", model.Id);
                cmd.SetParameter("V_CONJUR_NAME", model.Name);
                cmd.SetParameter("V_CONJUR_ACCOUNT", model.conjur_account);
                cmd.SetParameter("V_CONJUR_AUTH_LOGIN", model.conjur_auth_login);
                // The API key is encrypted like the passwords of the LDAP and ALM connections.
                cmd.SetParameter("V_CONJUR_AUTH_APIKEY", SecurityCryptography.Crypt(model.conjur_auth_apikey, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_CONJUR_APP_URL", model.conjur_app_url);
                cmd.SetParameter("V_CONJUR_AUTH_URL", model.conjur_auth_url);
                cmd.SetParameter("V_CONJUR_SERVICE_URL", model.conjur_service_url);
                cmd.SetParameter("V_CONJUR_SSLCERT_BASE64", model.conjur_sslcert_base64);
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        } 
        /// <summary>
        /// Inserts an SSO connection with the same fields as the update, encrypting the API key
        /// with the configured key, then copies the id returned through V_ID into model.Id.
        /// </summary>
        public static void SaveSSOConnection(Repository repository, SSOConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_SSO_CONNECTIONS"))
            {
                cmd.SetParameter("V_ID", model.Id);
                cmd.SetParameter("V_CONJUR_NAME", model.Name);
                cmd.SetParameter("V_CONJUR_ACCOUNT", model.conjur_account);
                cmd.SetParameter("V_CONJUR_AUTH_LOGIN", model.conjur_auth_login);
                cmd.SetParameter("V_CONJUR_AUTH_APIKEY", SecurityCryptography.Crypt(model.conjur_auth_apikey, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_CONJUR_APP_URL", model.conjur_app_url);
                cmd.SetParameter("V_CONJUR_AUTH_URL", model.conjur_auth_url);
                cmd.SetParameter("V_CONJUR_SERVICE_URL", model.conjur_service_url);
                cmd.SetParameter("V_CONJUR_SSLCERT_BASE64", model.conjur_sslcert_base64);
                cmd.ExecuteNonQuery();
                model.Id = int.Parse(cmd.GetParameterValue("V_ID").ToString());
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Reads every SSO connection row into a new collection; an empty result table gives an
        /// empty collection, and exceptions are not caught here.
        /// </summary>
        public static SSOConnectionModelCollection GetSSOConnections(Repository repository)
        {
            SSOConnectionModelCollection almList = new SSOConnectionModelCollection();
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_SSO_CONNECTIONS"))
            {
                DataTable datatable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (datatable != null)
                {
                    foreach (DataRow rw in datatable.Rows)
                    {
                        var model = new SSOConnectionModel();
                        // ID is parsed as an integer, so a null or non-numeric ID throws and the
                        // whole read fails.
                        model.Id = int.Parse(rw["ID"].ToString());
                        model.Name = rw["CONJUR_NAME"].ToString();
                        model.conjur_account = rw["CONJUR_ACCOUNT"].ToString();
                        model.conjur_auth_login = rw["CONJUR_AUTH_LOGIN"].ToString();
                        // The API key is decrypted, as it is saved encrypted.
                        model.conjur_auth_apikey = SecurityCryptography.Crypt(rw["CONJUR_AUTH_APIKEY"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        model.conjur_app_url = rw["CONJUR_APP_URL"].ToString();
                        model.conjur_auth_url = rw["CONJUR_AUTH_URL"].ToString();
                        model.conjur_service_url = rw["CONJUR_SERVICE_URL"].ToString();
                        model.conjur_sslcert_base64 = rw["CONJUR_SSLCERT_BASE64"].ToString();
                        almList.Add(model);
                    }
                }
            }
            return almList;
        }
       #region BI credential customizations
        /// <summary>
        /// Bi favourites 
        /// </summary>
        /// <param name="model">the bi conn</param>
        /// <param name="xml">the favs in serialized string form</param>
        public static void SaveBIFavourites(Repository repository,BIModel model, string xml)
        {
            // Any exception, including from the procedure, is logged and swallowed. The caller
            // gets no signal of failure, and model.FavoruiteId keeps its previous value.
            try
            {
                AddDatabase(repository);

                Database database = Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_BI_FAVOURITES"))
                {
                    cmd.SetParameter("V_FAV_ID", model.FavoruiteId);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    // The user id comes from the current login credentials, so favourites are
                    // stored against the signed-in user and the given BI connection id.
                    cmd.SetParameter("V_USER_ID", TreeModelData.Instance.LoginCredentials.UserId);
                    // The serialized favourites are sent as UTF-16 little-endian bytes
                    // (Encoding.Unicode), two bytes per character for most text. A null xml makes
                    // GetBytes throw, and that exception is logged and swallowed.
                    cmd.SetParameter("V_FAVOURITES", Encoding.Unicode.GetBytes(xml));
                    cmd.ExecuteNonQuery();
                    // The favourites id returned by the procedure replaces the model's value, so a
                    // later UpdateBIFavourites call can target this row.
                    model.FavoruiteId = int.Parse(cmd.GetParameterValue("V_FAV_ID").ToString());
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
        /// <summary>
        /// Bi favourites 
        /// </summary>
        /// <param name="model">the bi conn</param>
        /// <param name="xml">the favs in serialized string form</param>
        public static void UpdateBIFavourites(Repository repository, BIModel model, string xml)
        {
            try
            {
                AddDatabase(repository);

                Database database = Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_BI_FAVOURITES"))
                {
                    // The update targets the favourites row through model.FavoruiteId, so
                    // SaveBIFavourites must have set it before this is called.
                    cmd.SetParameter("V_FAV_ID", model.FavoruiteId);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_USER_ID", TreeModelData.Instance.LoginCredentials.UserId);
                    // Encoded the same way as in SaveBIFavourites, so both methods store the same
                    // byte form of the XML.
                    cmd.SetParameter("V_FAVOURITES", Encoding.Unicode.GetBytes(xml));
                    cmd.ExecuteNonQuery();
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
        #endregion

        /// <summary>
        /// Updating the existing ALM connection [to update the database] 
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="model">The ALM connection to update</param>
        public static void UpdateAlmConnection(Repository repository, ALMConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_ALM_CONNECTIONS"))
            {
                cmd.SetParameter("V_ID", model.Id);
                cmd.SetParameter("V_HOST", model.Host);
                cmd.SetParameter("V_PROTOCOL", model.Protocol);
                cmd.SetParameter("V_PORTNUMBER", model.PortNumber);
                cmd.SetParameter("V_USERNAME", model.UserName);
                // The password is encrypted again on every update, so model.Password must hold the
                // plain text and not the stored encrypted value.
                cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(model.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_DOMAIN", model.Domain);
                cmd.SetParameter("V_PROJECT", model.Project);
                cmd.SetParameter("V_NAME", model.Name);
                cmd.SetParameter("V_CREATED_BY", int.Parse(model.Created_By));
                // An empty Updated_By sends 0 here, whereas the LDAP methods fall back to
                // Created_By in the same case.
                cmd.SetParameter("V_UPDATED_BY", string.IsNullOrEmpty(model.Updated_By)?0 : int.Parse(model.Updated_By));
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Deleting the existing ALM connection [to update the database] 
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="model">The ALM connection to delete</param>
        public static void DeleteAlmConnection(Repository repository, ALMConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_ALM_CONNECTIONS"))
            {
                // Only the id is sent; no other field of the model is read for the delete.
                cmd.SetParameter("V_ID", model.Id);               
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Deleting the existing LDAp connection [to update the database] 
        /// </summary>
        public static void DeleteLdapConnection(Repository repository, LdapConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_LDAP_CONNECTIONS"))
            {
                // As with the ALM delete, the row is chosen only by model.Id.
                cmd.SetParameter("V_ID", model.Id);
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        public static void DeleteSSOConnection(Repository repository, SSOConnectionModel model)
        {
            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_SSO_CONNECTIONS"))
            {
                // As with the other deletes, only model.Id is passed to the procedure.
                cmd.SetParameter("V_ID", model.Id);
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }
        /// <summary>
        /// Gets the alll format types. added for test suite
        /// </summary>
        /// <param name="repository">Repository Instance</param>
        public static ConversionFormatCollection GetAllFormatTypes(Repository repository)
        {
            // Maps each row of the first result table into a ConversionFormat; an empty table
            // yields an empty collection, and a non-numeric ID throws to the caller.
            ConversionFormatCollection formatlist = new ConversionFormatCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_FORMAT_TYPES"))
            {

                DataTable datatable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (datatable != null)
                {
                    foreach (DataRow rw in datatable.Rows)
                    {
                        ConversionFormat obj = new ConversionFormat();
                        // The id is parsed from text, while the format type, string and example
                        // are copied as strings.
                        obj.Id = int.Parse(rw["ID"].ToString());
                        obj.Format_Type = rw["FORMAT_TYPE"].ToString();
                        obj.Format_String = rw["FORMAT_STRING"].ToString();
                        obj.Format_Example = rw["FORMAT_EXAMPLE"].ToString();
                        formatlist.Add(obj);
                    }
                }
            }
            return formatlist;
        }

        /// <summary>
        /// Gets all keywords.
        /// </summary>
        /// <param name="repository">Repository Instance</param>        
        ///<remarks>To fetch all keywords stored in the database and returns to KeywordsCollection.</remarks>         
        public static KeywordsCollection GetAllKeywords(Repository repository)
        {
            // Builds the keyword collection the same way, one Keywords object per row, with ID
            // parsed as an integer and type and value copied as text.
            KeywordsCollection keywords = new KeywordsCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_ALL_KEYWORDS"))
            {
                DataTable datatable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (datatable != null)
                {
                    foreach (DataRow rw in datatable.Rows)
                    {
                        Keywords keywordobj = new Keywords();
                        keywordobj.Id = int.Parse(rw["ID"].ToString());
                        keywordobj.Keyword_Type = rw["KEYWORD_TYPE"].ToString();
                        keywordobj.Keyword_Value = rw["KEYWORD_VALUE"].ToString();
                        keywords.Add(keywordobj);
                    }
                }
            }
            return keywords;
        }

        /// <summary>
        /// Deletes the Temp tables.
        /// </summary>
        /// <param name="repository">Repository Instance</param>
        public static void DeleteTempTables(Repository repository)
        {
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_TEMP_TABLES"))
            {
                // The procedure takes no parameters, so the call only runs it; exceptions
                // propagate.
                cmd.ExecuteNonQuery();
                Selvivik.Common.Data.DB.Close(cmd);
            }
        }

        /// <summary>
        /// Insert the label details for the corresponding test plan
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <param name="lm">Model that holds the label details.</param>
        public static void InsertTestPlanLabels(TestPlan testPlan, LabelModel lm)
        {
            // Missing input is logged as a warning and the method returns without touching the
            // database, leaving lm.LabelID unchanged.
            if (testPlan == null || testPlan.BIModel == null || testPlan.BIModel.Repository == null)
            {
                Logger4Net.Write(LogLevel.Warn, "Input parameters for test plan can not be null.");
                return;
            }
            // The repository comes from the test plan's BIModel rather than from a parameter, so
            // the label is written to that plan's database.
            AddDatabase(testPlan.BIModel.Repository);

            Database database = Databases[testPlan.BIModel.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "PROC_INS_UPD_LABEL"))
            {
                // Both p_type and p_Label_Id go in as 0. The label id is read back after execution
                // and stored in lm.LabelID, so the caller's label model receives the procedure's
                // id.
                cmd.SetParameter("p_type", 0);
                cmd.SetParameter("p_Label_Id", 0);
                cmd.SetParameter("p_Label_Name", lm.Name);
                cmd.SetParameter("p_TP_Id", testPlan.Id);
                cmd.ExecuteNonQuery();
                lm.LabelID = int.Parse(cmd.GetParameterValue("p_Label_Id").ToString());
                Selvivik.Common.Data.DB.Close(cmd);
            }

        }

        /// <summary>
        /// duplicate testplan
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="_testPlan">The test plan.</param>
        public static Dictionary<string, object> Duplicate_TestPlan(Repository repository, TestPlan _testPlan)
        {
            // On null input the empty dictionary is returned, so callers must check for the
            // "Result" key rather than index it directly.
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (repository == null || _testPlan == null)
            {
                Logger4Net.Write(LogLevel.Warn, "Input parameters for test plan can not be null.");
                return result;
            }
            string script = string.Empty;
            string message = string.Empty;
            string status = string.Empty;
            int newTPId = 0;
            try
            {
                AddDatabase(repository);

                Database database = Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "PROC_DUPLICATE_TEST_PLAN"))
                {
                    cmd.SetParameter("V_TP_ID", _testPlan.Id);
                    cmd.SetParameter("V_TP_TYPE_ID", _testPlan.TestPlanId);
                    // The signed-in user's id is passed so the procedure knows who requested the
                    // copy.
                    cmd.SetParameter("V_USER_ID", TreeModelData.Instance.LoginCredentials.UserId);                    
                    cmd.ExecuteNonQuery();
                    // TryParse leaves newTPId at 0 when the output value is not numeric, and that
                    // 0 is what reaches Duplicate_TestCases.
                    int.TryParse(cmd.GetParameterValue("V_NEW_TP_ID").ToString(), out newTPId);
                    status = cmd.GetParameterValue("V_RESULT").ToString();
                    message = cmd.GetParameterValue("V_MESSAGE").ToString();
                    script = cmd.GetParameterValue("V_SCRIPT").ToString();
                    Selvivik.Common.Data.DB.Close(cmd);
                    // Only a status of "T" in either case counts as success. For example, "t"
                    // upper-cases to "T" and passes, while "F" or an empty string skips test case
                    // duplication and reports false.
                    bool isDuplicated = status.ToUpper() == "T";
                    if (isDuplicated)
                    {
                        // Test cases are duplicated only after the plan itself succeeded, using
                        // the new plan id. For example, if that call returns Result false with
                        // Message "x", the overall result becomes false and "x" is appended to the
                        // plan's message.
                        Dictionary<string, object> dTCs_Result = Duplicate_TestCases(repository, _testPlan, newTPId);
                        if (dTCs_Result.ContainsKey("Result") && (bool)dTCs_Result["Result"])
                            isDuplicated = true;
                        else
                        {
                            isDuplicated = false;
                            message += dTCs_Result["Message"].ToString();
                        }
                    }
                    // Both keys are always added when no exception occurs, so a successful call
                    // always yields "Result" and "Message".
                    result.Add("Result", isDuplicated);
                    result.Add("Message", message);
                    // The script returned by the procedure is written only to the debug log and is
                    // not included in the result.
                    Logger4Net.Write(LogLevel.Debug, script);
                }
            }
            catch (Exception ex)
            {
                // Unlike LoadAllTestSuites, this method logs and rethrows, so the caller sees the
                // failure and receives no dictionary.
                Logger4Net.WriteException(ex);
                throw;
            }
            return result;
        }
        #endregion 
    }
}
