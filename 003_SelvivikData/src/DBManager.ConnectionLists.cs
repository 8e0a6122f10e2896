/*
 * Reads connection and configuration records for a repository through stored procedures and maps
 * each result row onto model objects: database connections, BI connection ids, Power BI security
 * models, ALM and LDAP connections, BI favourites and BI catalogs. Every method first calls
 * AddDatabase(repository) and then looks up Databases by the repository's Display_name, so that
 * call has to come before the lookup. GetDBConnections builds its group-id filter from
 * TreeModelData and from GetBIConnectionsIds, which runs its own procedure first. Stored
 * credential columns are passed through SecurityCryptography.Crypt with the SecurityKey config
 * setting before they reach a model. Apart from the two connection readers, the methods catch only
 * around single optional columns, so a parse or cast error in a required column propagates to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Text;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using Newtonsoft.Json;


namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// Returns the ID column of each row from GET_BI_CONNECTION_IDS, called with the
        /// repository's connection ids plus "0" joined by commas. A failure while running the
        /// procedure or reading rows is logged as a warning, and the ids read up to that point are
        /// returned, which may be an empty list.
        /// </summary>
        public static List<string> GetBIConnectionsIds(Repository repository)
        {
            List<string> bi_conn_ids = new List<string>();
            List<string> m_lst = TreeModelData.Instance.GetConnectionIds(repository);
            // With repository connection ids 5 and 7, the joined parameter text becomes "5,7,0".
            m_lst.Add("0");
            string connectionList = string.Join(",", m_lst);
            DBModelCollection d_list = new DBModelCollection();
            // AddDatabase has to run before the Databases lookup on the next line, which indexes
            // by Display_name; both steps sit outside the try, so errors there go straight to the
            // caller instead of being logged.
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];

            try
            {
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_CONNECTION_IDS"))
                {
                    // CommandTimeout is in seconds, so 3600 lets the procedure run for up to one
                    // hour before the command fails.
                    cmd.CommandTimeout = 3600;
                    DB.SetParameter(cmd, "V_GROUP_IDS", connectionList);
                    using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Ids stay as text; a DBNull cell turns into an empty string here
                            // rather than throwing.
                            bi_conn_ids.Add(row["ID"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, at Warn level, and the partially filled list is
                // still returned, so callers cannot tell a failure from an empty result.
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, ex.Message);
            }

            return bi_conn_ids;
        }

        /// <summary>
        /// Builds one DBModel per row of GET_DB_CONNECTIONS, filtered by a comma-joined list of the
        /// repository's connection ids, "0", and the BI connection ids from GetBIConnectionsIds.
        /// Each row is mapped inside its own try, so a row that throws is logged and left out while
        /// the others still load. A failure of the procedure call itself is logged as a warning and
        /// returns the rows mapped so far.
        /// </summary>
        public static DBModelCollection GetDBConnections(Repository repository)
        {
            List<string> m_lst = TreeModelData.Instance.GetConnectionIds(repository);
            //// adding 0 , as for some conn id's 0(group id) was saved
            m_lst.Add("0");

            // This runs GET_BI_CONNECTION_IDS before the main procedure; its ids are appended to
            // the same filter list as the group ids.
            List<string> conn_ids = GetBIConnectionsIds(repository);

            foreach (var item in conn_ids)
            {
                m_lst.Add(item);
            }

            // With group ids 5 and 7 and BI connection id 12, the parameter text is "5,7,0,12";
            // duplicate ids are not removed.
            string connectionList = string.Join(",", m_lst);
            DBModelCollection d_list = new DBModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];

            try
            {
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_DB_CONNECTIONS"))
                {
                    cmd.CommandTimeout = 3600;
                    DB.SetParameter(cmd, "V_GROUP_IDS", connectionList);
                    using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                DBModel d = new DBModel();
                                int l_id = 0;
                                // int.TryParse sets l_id to 0 when ID is empty or not numeric, so
                                // such a row gets Id 0 instead of being dropped; BICONN_ID and
                                // PORT below work the same way.
                                int.TryParse(row["ID"].ToString(), out l_id);
                                d.Id = l_id;
                                int bi_id = 0;
                                int.TryParse(row["BICONN_ID"].ToString(), out bi_id);
                                d.biconn_id = bi_id;
                                d.Name = row["NAME"].ToString();
                                d.Path = row["PATH"].ToString();
                                d.UserName = row["USERNAME"].ToString();
                                // The stored PASSWORD text goes through SecurityCryptography.Crypt
                                // with the SecurityKey setting, and that result is what the model
                                // holds.
                                d.Password = SecurityCryptography.Crypt(row["PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"]);
                                d.Host = row["HOST"].ToString();
                                int port = 0;
                                int.TryParse(row["PORT"].ToString(), out port);
                                d.Port = port;
                                d.SID = row["SID"].ToString();
                                d.Service_Name = row["SERVICE_NAME"].ToString();
                                d.Database = row["DATABASE"].ToString();
                                // Enum.Parse here is case-sensitive and throws on an empty or
                                // unknown DB_TYPE, which sends the whole row to the outer catch so
                                // it is skipped.
                                d.DBType_Connection = (SupportedDBType_Connection)Enum.Parse(typeof(SupportedDBType_Connection), Convert.ToString(row["DB_TYPE"]));

                                // The driver type is parsed only for non-SnowFlake types whose
                                // driver_type is non-empty; an empty value leaves OracleDriverType
                                // at its default, while an unknown value throws and skips the row.
                                if (d.DBType_Connection != SupportedDBType_Connection.SnowFlake && !string.IsNullOrEmpty(row["driver_type"].ToString()))
                                {
                                    d.OracleDriverType = (OracleDriverType)Enum.Parse(typeof(OracleDriverType), Convert.ToString(row["driver_type"]));
                                }

                                if (d.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                                {
                                    // For SnowFlake the role comes from the SERVICE_NAME column,
                                    // parsed case-insensitively; an empty or unknown value throws
                                    // and the row is skipped.
                                    d.SnowFlakeRoleType = (SnowFlakeRoleType)Enum.Parse(typeof(SnowFlakeRoleType), row["SERVICE_NAME"].ToString(), true);
                                }
                                //Here,If SID is not given and Service name is given .Service Option Selected or SID option has selected

                                if (d.DBType_Connection == SupportedDBType_Connection.Oracle && string.IsNullOrEmpty(d.SID.Trim()) && !string.IsNullOrEmpty(d.Service_Name.Trim()))
                                {
                                    // Service mode is chosen only for Oracle rows with a blank SID
                                    // and a non-blank service name, e.g. SID "  " and service name
                                    // "ORCL".
                                    d.Service_IsSelected = true;
                                    d.SID_IsSelected = false;
                                }
                                else
                                {
                                    // Every other case, including all non-Oracle types and Oracle
                                    // rows that have a SID, marks SID as selected; the two flags
                                    // always end up opposite.
                                    d.SID_IsSelected = true;
                                    d.Service_IsSelected = false;
                                }

                                try
                                {
                                    // Each optional column is read in its own empty catch, so a
                                    // missing column or a DBNull value (which Convert.ToInt32
                                    // rejects) leaves the model default without losing the row.
                                    d.sqlserverAuthType = Convert.ToInt32(row["SQLSERVER_AUTH_TYPE"]);
                                }
                                catch { }

                                try
                                {
                                    // Convert.ToBoolean treats a numeric column as true when
                                    // non-zero and requires text to read "True" or "False";
                                    // anything else falls into the empty catch.
                                    d.Is_UsageTracking = Convert.ToBoolean(row["IS_USAGETRACKING"]);
                                }
                                catch { }
                                try
                                {
                                    d.DSN = Convert.ToString(row["DSN"]);
                                }
                                catch { }

                                try
                                {
                                    d.Driver = Convert.ToString(row["DRIVER"]);
                                }
                                catch { }
                                try
                                {
                                    d.DriverPath = Convert.ToString(row["DRIVER_PATH"]);
                                }
                                catch { }
                                try
                                {
                                    // Convert.ToString turns a DBNull owner into an empty string,
                                    // so for Oracle the schema name can end up empty.
                                    d.Owner_Name = Convert.ToString(row["OWNER_NAME"]);
                                    if (d.DBType_Connection == SupportedDBType_Connection.Oracle)
                                    {
                                        // For Oracle the owner also serves as the schema name.
                                        d.SchemaName = d.Owner_Name;
                                    }
                                }
                                catch { }
                                // Every row read here is tagged as a database model, including
                                // those converted to ETL or workschema models below.
                                d.ModelType = BIModelType.DATABASE_MODEL;
                                DBSSLMode sslMode = DBSSLMode.Disable;
                                // SSL_MODE is parsed case-insensitively with TryParse, so an
                                // unparseable value does not throw and the row is kept.
                                Enum.TryParse(row["SSL_MODE"].ToString(), true, out sslMode);
                                d.SSLMode = sslMode;
                                d.AdditionalParameters = row["ADDITIONAL_PARAMETERS"].ToString();

                                bool isWorkschema = false;
                                bool isETLModel = false;
                                // bool.TryParse accepts only "true" or "false" in any case; other
                                // text such as "1" leaves the flag false.
                                bool.TryParse(row["IS_WORKSCHEMA"].ToString(), out isWorkschema);
                                bool.TryParse(row["IS_ETL"].ToString(), out isETLModel);
                                d.IsWorkschemaConnection = isWorkschema;
                                d.IsETLModel = isETLModel;

                                // ETL is checked first, so a row flagged as both ETL and
                                // workschema becomes an ETLDBModel.
                                if (isETLModel)
                                {
                                    // The Json.NET round trip copies the serialized DBModel
                                    // properties onto a new ETLDBModel; everything set on d above
                                    // must already be in place at this point, and because d is
                                    // then reassigned, ETLDBModel has to be assignable to DBModel.
                                    string jsonString = JsonConvert.SerializeObject(d);
                                    var etlModel = JsonConvert.DeserializeObject<ETLDBModel>(jsonString);
                                    etlModel.ClientUserId = TypeHelper.ToInt(row["ETL_USERID"].ToString());
                                    etlModel.ContainerId = TypeHelper.ToInt(row["ETL_CONTAINERID"].ToString());
                                    etlModel.ClientUser = row["ETL_USERNAME"].ToString();
                                    // The ETL password goes through the same Crypt call and
                                    // SecurityKey as the main password.
                                    etlModel.ClientPassword = SecurityCryptography.Crypt(row["ETL_PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"]);
                                    etlModel.ServerWsdl = row["ETL_SERVERURL"].ToString();
                                    etlModel.JdbcUrl = row["ETL_JDBCURL"].ToString();
                                    // Id is assigned explicitly after the copy rather than left to
                                    // the JSON round trip.
                                    etlModel.Id = d.Id;
                                    d = etlModel;
                                }
                                else if (isWorkschema)
                                {
                                    // The same JSON copy turns the row into a WorkschemaModel;
                                    // only Id is set explicitly afterwards.
                                    string jsonString = JsonConvert.SerializeObject(d);
                                    var workschemaModel = JsonConvert.DeserializeObject<WorkschemaModel>(jsonString);
                                    workschemaModel.Id = d.Id;
                                    
                                    d = workschemaModel;
                                }

                                try
                                {
                                    // These vault fields are set after the ETL or workschema swap,
                                    // directly on the object that gets added; USEPASSWORD_VAULT
                                    // counts as on when its trimmed text is "1" or "true" in any
                                    // case.
                                    d.UsePassword_Vault = Convert.ToString(row["USEPASSWORD_VAULT"]).Trim() == "1" || Convert.ToString(row["USEPASSWORD_VAULT"]).Trim().ToLower() == "true" ? true : false;
                                }
                                catch { }
                                try
                                {
                                    d.Password_Vault_Id = Convert.ToInt32(row["PASSWORD_VAULTID"]);
                                }
                                catch { }
                                try
                                {
                                    d.Vault_Password = SecurityCryptography.Crypt(Convert.ToString(row["VAULT_PASSWORD"]), ConfigSharedData.Instance.ConfigSettings["SecurityKey"]);
                                }
                                catch { }

                                // Only rows that got through every required step reach the list.
                                d_list.Add(d);
                            }
                            catch (Exception ex)
                            {
                                // A row that threw anywhere above is logged with its exception and
                                // left out, and the loop continues with the next row.
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, ex.Message);
            }

            return d_list;
        }

        /// <summary>
        /// Lists the Power BI security models for model.UserId from GET_POWERBI_SECURITY_MODELS,
        /// lower-casing the model name and keeping the user and role columns as raw bytes without
        /// decoding them. There is no outer catch, so an unparseable ID or date throws to the
        /// caller.
        /// </summary>
        public static RLS_PowerBI_ModelCollection Get_RLS_PowerBI_SecurityModels(Repository repository, LoginUserModel model)
        {
            RLS_PowerBI_ModelCollection d_list = new RLS_PowerBI_ModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_POWERBI_SECURITY_MODELS"))
            {
                DB.SetParameter(cmd, "V_USER_ID", model.UserId);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        var conn = new RLS_PowerBI_Model
                        {
                            Id = int.Parse(row["ID"].ToString()),
                            ModelName = row["NAME"].ToString().ToLower(),
                            Created_By = row["CREATED_BY"].ToString(),
                            CREATED_DATE = DateTime.Parse(row["CREATED_DATE"].ToString()),
                            Updated_By = row["UPDATED_BY"].ToString(),
                            UPDATED_DATE = DateTime.Parse(row["UPDATED_DATE"].ToString()),
                        };

                        try
                        {
                            // A DBNull column leaves Users_List unset; a value that is not a byte
                            // array fails the cast and goes to the catch, and the model is still
                            // added.
                            object users = row["SECURITY_MODEL_JSON"];
                            if (users != DBNull.Value)
                            {
                                conn.Users_List = (Byte[])users;
                            }
                        }
                        catch { conn.UsersList = null; }

                        try
                        {
                            // Roles follow the same pattern: a DBNull column leaves Roles_List
                            // unset, and a failed cast sets it to null.
                            object roles = row["ROLES_LIST"];

                            if (roles != DBNull.Value)
                            {
                                conn.Roles_List = (Byte[])roles;
                            }
                        }
                        catch
                        {
                            conn.Roles_List = null;
                        }

                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }

        /// <summary>
        /// Maps rows of GET_ALM_CONNECTIONS for model.UserId into ALMConnectionModel objects and
        /// builds each Url from protocol, host and port. ID, PORTNUMBER and both dates are
        /// required, and a bad value throws to the caller.
        /// </summary>
        public static AlmConnectionModelCollection GetAlmConnections(Repository repository, LoginUserModel model)
        {
            AlmConnectionModelCollection d_list = new AlmConnectionModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_ALM_CONNECTIONS"))
            {
                DB.SetParameter(cmd, "V_USER_ID", model.UserId);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Host, user name, domain, project and name are lower-cased, so later
                        // comparisons see only lower-case values; the password goes through Crypt
                        // with the SecurityKey setting.
                        var conn = new ALMConnectionModel
                        {
                            Id = int.Parse(row["ID"].ToString()),
                            Host = row["HOST"].ToString().ToLower(),
                            PortNumber = int.Parse(row["PORTNUMBER"].ToString().ToLower()),
                            UserName = row["USERNAME"].ToString().ToLower(),
                            Password = SecurityCryptography.Crypt(row["PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"]),
                            Domain = row["DOMAIN"].ToString().ToLower(),
                            Project = row["PROJECT"].ToString().ToLower(),
                            Name = row["NAME"].ToString().ToLower(),
                            Created_By = row["CREATED_BY"].ToString(),
                            CREATED_DATE = DateTime.Parse(row["CREATED_DATE"].ToString()),
                            Updated_By = row["UPDATED_BY"].ToString(),
                            UPDATED_DATE = DateTime.Parse(row["UPDATED_DATE"].ToString())
                        };
                        try
                        {
                            // PROTOCOL is optional; if it cannot be read, Protocol keeps its
                            // default and the row is still added.
                            conn.Protocol = row["PROTOCOL"].ToString();
                        }
                        catch { }
                        conn.Url = string.Format("{0}://{1}{2}", conn.Protocol, conn.Host, conn.PortNumber == 0 ? string.Empty : ":" + conn.PortNumber);
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }

        /// <summary>
        /// Returns one BIFavourite per row of GET_BI_FAVOURITES for model.UserId, with only the
        /// three id fields filled; Fav_Collection is filled only by GetBIFavouritesWithFAV_ID.
        /// </summary>
        public static BIFavouriteCollection GetBIFavourites(Repository repository, LoginUserModel model)
        {
            BIFavouriteCollection d_list = new BIFavouriteCollection();
            BIFavourite conn = new BIFavourite();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_FAVOURITES"))
            {
                DB.SetParameter(cmd, "V_USER_ID", model.UserId);

                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A new object per row is needed, because reusing conn would add the same
                        // instance to the list again and again.
                        conn = new BIFavourite();
                        conn.Fav_Id = int.Parse(row["FAV_ID"].ToString());
                        conn.BI_Conn_Id = int.Parse(row["BI_CONN_ID"].ToString());
                        conn.User_Id = int.Parse(row["USER_ID"].ToString());
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }
        /// <summary>
        /// Maps rows of GET_LDAP_CONNECTIONS for model.UserId into LdapConnectionModel objects; ID,
        /// PORTNUMBER, AUTHTYPE and both dates are required, and a bad value throws to the caller.
        /// </summary>
        public static LdapConnectionModelCollection GetLdapConnections(Repository repository, LoginUserModel model)
        {
            LdapConnectionModelCollection d_list = new LdapConnectionModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_LDAP_CONNECTIONS"))
            {
                DB.SetParameter(cmd, "V_USER_ID", model.UserId);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Text fields apart from the audit names are lower-cased; AUTHTYPE is cast
                        // to AuthenticationTypes from its integer text, and an enum cast accepts
                        // any number, even one with no named member.
                        var conn = new LdapConnectionModel
                        {
                            Id = int.Parse(row["ID"].ToString()),
                            Host = row["HOST"].ToString().ToLower(),
                            PortNumber = int.Parse(row["PORTNUMBER"].ToString().ToLower()),
                            UserName = row["USERNAME"].ToString().ToLower(),
                            Password = SecurityCryptography.Crypt(row["PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"]),
                            BASEDN = row["BaseDN"].ToString().ToLower(),
                            UserDN = row["USERDN"].ToString().ToLower(),
                            Name = row["NAME"].ToString().ToLower(),
                            Created_By = row["CREATED_BY"].ToString(),
                            CREATED_DATE = DateTime.Parse(row["CREATED_DATE"].ToString()),
                            Updated_By = row["UPDATED_BY"].ToString(),
                            UPDATED_DATE = DateTime.Parse(row["UPDATED_DATE"].ToString()),
                            AuthType = (AuthenticationTypes)int.Parse(row["AUTHTYPE"].ToString())
                        };
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }

        /// <summary>
        /// Loads every catalog row from GET_BI_CATALOG with no filter parameter. Each catalog text
        /// column is optional and is decoded from UTF-16 (Encoding.Unicode) bytes only when the
        /// result has that column and the cell is not DBNull.
        /// </summary>
        public static BICatalogCollection GetBICatalogs(Repository repository)
        { 
            BICatalogCollection d_list = new BICatalogCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_CATALOG"))
            {
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        var conn = new BICatalog
                        {
                            Bi_catalog_Id = int.Parse(row["CATALOG_ID"].ToString()),
                            BI_Conn_Id = int.Parse(row["BI_CONN_ID"].ToString()),
                        };
                        // The Contains check lets the result omit any of these columns without
                        // failing, and a DBNull cell leaves the property unset; a cell that is
                        // present but not a byte array throws out of the method.
                        if (dt.Columns.Contains("BI_CATALOG_PRJ1") && row["BI_CATALOG_PRJ1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_prj1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_PRJ1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_PRJ2") && row["BI_CATALOG_PRJ2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_prj2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_PRJ2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK1") && row["BI_CATALOG_WRK1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK2") && row["BI_CATALOG_WRK2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK3") && row["BI_CATALOG_WRK3"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk3 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK3"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW1") && row["BI_CATALOG_VIEW1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW2") && row["BI_CATALOG_VIEW2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW3") && row["BI_CATALOG_VIEW3"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view3 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW3"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_SUBPRJ") && row["BI_CATALOG_SUBPRJ"] != DBNull.Value)
                        {
                            conn.Bi_catalog_subprj = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_SUBPRJ"]);
                        }
                        try
                        {
                            // BI_CONN_USER is optional; if it cannot be read, BI_USERNAME keeps
                            // its default.
                            conn.BI_USERNAME = row["BI_CONN_USER"].ToString();
                        }
                        catch { }
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }

        /// <summary>
        /// Uses the same catalog mapping as GetBICatalogs, but restricted to one BI connection and
        /// user through V_BI_CONN_ID and V_BI_USER. Here the SUBPRJ decode is also wrapped in a
        /// try, so a bad value in that column is ignored instead of failing the call.
        /// </summary>
        public static BICatalogCollection GetBICatalogsByConnection(Repository repository, BIModel model)
        {
            BICatalogCollection d_list = new BICatalogCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_CATALOG_ID"))
            {
                DB.SetParameter(cmd, "V_BI_CONN_ID", model.Id);
                DB.SetParameter(cmd, "V_BI_USER", model.ActualUserName);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        var conn = new BICatalog
                        {
                            Bi_catalog_Id = int.Parse(row["CATALOG_ID"].ToString()),
                            BI_Conn_Id = int.Parse(row["BI_CONN_ID"].ToString()),
                        };
                        if (dt.Columns.Contains("BI_CATALOG_PRJ1") && row["BI_CATALOG_PRJ1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_prj1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_PRJ1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_PRJ2") && row["BI_CATALOG_PRJ2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_prj2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_PRJ2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK1") && row["BI_CATALOG_WRK1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK2") && row["BI_CATALOG_WRK2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_WRK3") && row["BI_CATALOG_WRK3"] != DBNull.Value)
                        {
                            conn.Bi_catalog_wrk3 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_WRK3"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW1") && row["BI_CATALOG_VIEW1"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view1 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW1"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW2") && row["BI_CATALOG_VIEW2"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view2 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW2"]);
                        }
                        if (dt.Columns.Contains("BI_CATALOG_VIEW3") && row["BI_CATALOG_VIEW3"] != DBNull.Value)
                        {
                            conn.Bi_catalog_view3 = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_VIEW3"]);
                        }
                        try
                        {
                            if (dt.Columns.Contains("BI_CATALOG_SUBPRJ") && row["BI_CATALOG_SUBPRJ"] != DBNull.Value)
                            {
                                conn.Bi_catalog_subprj = Encoding.Unicode.GetString((byte[])row["BI_CATALOG_SUBPRJ"]);
                            }
                        }
                        catch { }
                        
                        try
                        {
                            conn.BI_USERNAME = row["BI_CONN_USER"].ToString();
                        }
                        catch { }
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }
        
        /// <summary>
        /// Unlike Get_RLS_PowerBI_SecurityModels, this keeps ModelName's case, reads DESCRIPTION,
        /// takes the user from TreeModelData.LoginCredentials rather than a parameter, and decodes
        /// both byte columns as UTF-8 JSON.
        /// </summary>
        public static RLS_PowerBI_ModelCollection GetSecurityModelPowerBI(Repository repository)
        {
            RLS_PowerBI_ModelCollection d_list = new RLS_PowerBI_ModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_SECURITY_POWERBI"))
            {
                // The filter is the logged-in user's id, so login credentials have to be set on
                // TreeModelData before this is called.
                DB.SetParameter(cmd, "V_CREATED_BY", TreeModelData.Instance.LoginCredentials.UserId);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        var conn = new RLS_PowerBI_Model
                        {
                            Id = int.Parse(row["ID"].ToString()),
                            ModelName = row["NAME"].ToString(),
                            Description = row["DESCRIPTION"].ToString(),
                            Created_By = row["CREATED_BY"].ToString(),
                            CREATED_DATE = DateTime.Parse(row["CREATED_DATE"].ToString()),
                            Updated_By = row["UPDATED_BY"].ToString(),
                            UPDATED_DATE = DateTime.Parse(row["UPDATED_DATE"].ToString()),
                        };
                        try
                        {
                            object users = row["SECURITY_MODEL_JSON"];
                            if (users != DBNull.Value)
                            {
                                conn.Users_List = (Byte[])users;
                                // Users_List is assigned before the JSON parse, so if decoding
                                // fails the raw bytes are kept, the error is logged and the model
                                // is still added with UsersList unset.
                                conn.UsersList = JsonConvert.DeserializeObject<ObservableCollection<UserandRoles>>(Encoding.UTF8.GetString(conn.Users_List));
                            }
                        }
                        catch(Exception ex) { Logger4Net.WriteException(ex); }

                        try
                        {
                            object roles = row["ROLES_LIST"];

                            if (roles != DBNull.Value)
                            {
                                conn.Roles_List = (System.Byte[])roles;
                                // Roles are decoded the same way into an
                                // ObservableCollection<Roles>; a parse failure keeps Roles_List
                                // and logs the exception.
                                conn.Roles = JsonConvert.DeserializeObject<ObservableCollection<Roles>>(Encoding.UTF8.GetString(conn.Roles_List));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        d_list.Add(conn);
                    }
                }
            }
            return d_list;
        }

        /// <summary>
        /// Returns the favourite with the given FAV_ID for the user, including its deserialized
        /// Fav_Collection. With no rows it returns an empty BIFavourite, and with several rows the
        /// last one wins because conn is replaced on each pass.
        /// </summary>
        public static BIFavourite GetBIFavouritesWithFAV_ID(Repository repository, LoginUserModel model, int fav_id)
        {
            BIFavourite conn = new BIFavourite();

            AddDatabase(repository);

            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_FAVOURITES_FAV_ID"))
            {
                DB.SetParameter(cmd, "V_USER_ID", model.UserId);
                DB.SetParameter(cmd, "V_FAV_ID", fav_id);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        conn = new BIFavourite();
                        // FAVOURITES holds UTF-16 XML for a BIModelCollection; a DBNull cell fails
                        // the byte-array cast and throws to the caller.
                        string xml = Encoding.Unicode.GetString((byte[])row["FAVOURITES"]);
                        conn.Fav_Id = int.Parse(row["FAV_ID"].ToString());
                        conn.BI_Conn_Id = int.Parse(row["BI_CONN_ID"].ToString());
                        conn.User_Id = int.Parse(row["USER_ID"].ToString());
                        // XmlHelper.Deserialize parses the XML text, and its result is passed to a
                        // new BIModelCollection.
                        conn.Fav_Collection = new BIModelCollection((XmlHelper.Deserialize<BIModelCollection>(xml)));
                    }
                }
            }
            return conn;
        }
    }
}
