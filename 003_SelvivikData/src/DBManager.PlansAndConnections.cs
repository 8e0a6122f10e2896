/*
 * Reads and writes one repository's test plans, labels, BI connections, DB connections and plan
 * notifications through stored procedures. Each public method calls AddDatabase with the
 * repository and then indexes Databases by that repository's Display_name, so the same repository
 * object drives both steps. Row readers turn DBNull and unreadable numbers into 0 or empty text,
 * and decode byte columns as UTF-16 strings. GetTestPlans links each plan to BI and DB connections
 * already held by TreeModelData, so a plan read while BI_Connections_List is null gets null BI
 * models. Stored BI secrets pass through Decrypt with the configured SecurityKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// The repository's test plans the login user may see: plans shared with none of the
        /// access groups, and plans shared with one of the user's groups (group 0 included). The
        /// plans are returned flat; the caller puts them under their plan types.
        /// </summary>
        public static TestPlan_Collection GetTestPlans(Repository repository)
        {
            List<string> m_lst = TreeModelData.Instance.GetConnectionIds(repository);
            m_lst.Add("0");
            TestPlan_Collection plans = new TestPlan_Collection();
            // AddDatabase runs before the Databases lookup below, which is keyed by the
            // repository's Display_name.
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_TESTPLANS"))
            {
                // The group ids reach the procedure as one comma-joined string; for example,
                // connection ids 3 and 7 plus the added "0" are sent as "3,7,0".
                cmd.SetParameter("V_GROUP_IDS", string.Join(",", m_lst));
                using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // One unreadable row is logged and left out; the others are still listed.
                        try
                        {
                            TestPlan plan = new TestPlan();
                            // TP_ID is converted with no DBNull check, so a row without an id
                            // throws and is skipped by the catch below.
                            plan.Id = Convert.ToInt32(row["TP_ID"]);
                            plan.Name = row["TP_NAME"].ToString();
                            // TestPlanId receives the plan type id, with a null type mapped to 0.
                            plan.TestPlanId = row["TP_TYPE_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["TP_TYPE_ID"]);
                            plan.Settings = row["SETTINGS"].ToString();
                            plan.Owner = row["OWNER_ID"].ToString();
                            plan.Connection_One = row["BI_CONN_NAME"].ToString();
                            plan.User_One = row["BI_USER_NAME"].ToString();
                            plan.Connection_Two = row["BI_CONN_TWO_NAME"].ToString();
                            // The first connection is matched on both id and the plan's user name,
                            // so the row for that user is chosen. If connection 5 is loaded for
                            // users "a" and "b" and User_One is "b", b's model is used. The second
                            // connection is matched on id alone.
                            plan.BIModel = FindBIUser(row["BI_CONN_ID"], plan.User_One);
                            plan.BIModelTwo = FindBIUser(row["BI_CONN_TWO_ID"], null);
                            int dbId = row["DB_CONN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["DB_CONN_ID"]);
                            plan.dbconn_id = dbId;
                            // A missing DB connection id stays 0 and leaves DBModel null instead
                            // of querying the tree.
                            plan.DBModel = dbId == 0 ? null : TreeModelData.Instance.GetDBConnection(dbId);
                            // Folders, ALM run information and advanced settings are stored as
                            // UTF-16 bytes, as CreateTestPlan writes them.
                            if (row["SELECTED_FOLDERS"] != DBNull.Value)
                                plan.BIFolderSelection = Encoding.Unicode.GetString((byte[])row["SELECTED_FOLDERS"]);
                            if (row["ALM_RUN_INFO"] != DBNull.Value)
                                plan.ALM_Run_Info = Encoding.Unicode.GetString((byte[])row["ALM_RUN_INFO"]);
                            if (row["ADV_SETTINGS"] != DBNull.Value)
                                plan.Adv_Settings = Encoding.Unicode.GetString((byte[])row["ADV_SETTINGS"]);
                            plan.ALM_Con_Id = row["ALM_CONN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["ALM_CONN_ID"]);
                            plan.ALM_Test_Plan_Path = row["ALM_TESTPLAN_PATH"].ToString();
                            // A null compare type falls back to the enum's default value, which is
                            // 0.
                            plan.Compare_Type = row["COMPARE_TYPE"] == DBNull.Value ? default(DataCompareTypes) : (DataCompareTypes)Convert.ToInt32(row["COMPARE_TYPE"]);
                            plan.Site_Name_One = row["BI_SITE"].ToString();
                            plan.Site_Name_Two = row["BI_SITE_TWO"].ToString();
                            // IsNew is cleared because the plan is built from a stored row.
                            plan.IsNew = false;
                            plans.Add(plan);
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and the loop goes on with the next row, so
                            // the returned collection can be shorter than the result table.
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            }
            return plans;
        }

        /// <summary>
        /// The BI user of the loaded connections with this id (and, when given, this user name),
        /// or null when the connection is not loaded or the id is empty.
        /// </summary>
        private static BIModel FindBIUser(object id, string userName)
        {
            // DBNull counts as no connection. Any other value goes through Convert.ToInt32 and can
            // throw, which GetTestPlans catches per row.
            int connectionId = id == DBNull.Value ? 0 : Convert.ToInt32(id);
            if (connectionId == 0 || TreeModelData.Instance.BI_Connections_List == null)
                return null;
            // When no loaded model has both the id and the user name, the second search returns
            // the first model with that id, whatever its user.
            return TreeModelData.Instance.BI_Connections_List.FirstOrDefault(b => b.Id == connectionId && (string.IsNullOrEmpty(userName) || b.UserName == userName))
                ?? TreeModelData.Instance.BI_Connections_List.FirstOrDefault(b => b.Id == connectionId);
        }

        /// <summary>
        /// The ids of the plans that have runs, the most recently run first.
        /// </summary>
        public static List<int> GetRecentTestPlanIds(Repository repository)
        {
            List<int> ids = new List<int>();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_RECENT_TESTPLANS"))
            using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
            {
                // Ids keep the order the procedure returns them in. A null TP_ID throws here, and
                // with no catch the whole call fails.
                foreach (DataRow row in dt.Rows)
                    ids.Add(Convert.ToInt32(row["TP_ID"]));
            }
            return ids;
        }

        /// <summary>
        /// Every label of the repository with the plan it is put on.
        /// </summary>
        public static LabelModelCollection GetLabels(Repository repository)
        {
            LabelModelCollection labels = new LabelModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_LABELS"))
            using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
            {
                foreach (DataRow row in dt.Rows)
                {
                    // LABEL_ID is read without a null check, while a null TP_ID becomes 0 and
                    // TP_NAME becomes empty text.
                    labels.Add(new LabelModel
                    {
                        LabelID = Convert.ToInt32(row["LABEL_ID"]),
                        Name = row["LABEL_NAME"].ToString(),
                        TP_ID = row["TP_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["TP_ID"]),
                        TP_NAME = row["TP_NAME"].ToString()
                    });
                }
            }
            return labels;
        }

        /// <summary>
        /// Reads the BI connections with these ids, one model per stored row (a connection's
        /// user), its secrets decrypted with the SecurityKey they were stored with. A row that
        /// cannot be read is logged and left out.
        /// </summary>
        public static BIModelCollection GetBIConnections(Repository repository, List<string> ids)
        {
            BIModelCollection users = new BIModelCollection();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            // The key is read once per call and passed to every row's decryption.
            string key = ConfigSharedData.Instance.ConfigSettings["SecurityKey"];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BI_CONNECTIONS"))
            {
                // The ids are sent as one comma-joined string; an empty list sends empty text.
                cmd.SetParameter("V_IDS", string.Join(",", ids));
                using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // A row that fails to read is logged and skipped, so the other
                            // connections are still returned.
                            users.Add(ReadBIConnection(row, repository, key));
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            }
            return users;
        }

        /// <summary>
        /// The columns INSERT_BICONNECTIONS stores, read back into a user model.
        /// </summary>
        private static BIModel ReadBIConnection(DataRow row, Repository repository, string key)
        {
            BIModel model = new BIModel();
            // Each stored row becomes a user-level model tied to the repository it was read from.
            model.ModelType = BIModelType.User;
            model.Repository = repository;
            model.Id = Convert.ToInt32(row["ID"]);
            model.Name = row["NAME"].ToString();
            model.Url = row["URL"].ToString();
            model.Mapping = row["MAPPING"].ToString();
            BISoftware software = row["BI_SOFT_TYPE"] == DBNull.Value ? BISoftware.None : (BISoftware)Convert.ToInt32(row["BI_SOFT_TYPE"]);
            // The software type is taken from the known BISoftwareTypes when one matches.
            // Otherwise a new type is built from the enum value, with its name as the display
            // text, so unlisted values still load.
            model.BI_Type = TreeModelData.Instance.BISoftwareTypes.FirstOrDefault(t => t.softwareType == software) ?? new BISoftwareType((int)software, software, software.ToString(), true);
            BIModelVersion version;
            // VERSION is parsed as text into the enum. A value that does not parse leaves
            // ModelVersion as the model already had it.
            if (Enum.TryParse(row["VERSION"].ToString(), out version))
                model.ModelVersion = version;
            model.ImpersonateUserName = row["IMPERSONATEUSER"].ToString();
            // Flags are stored as 1 for true. Any other value, including null or unreadable text,
            // reads as false through ToInt.
            model.IsImpersonate = ToInt(row["ISIMPERSONATE"]) == 1;
            model.ActAsUserName = row["ACTASUSER"].ToString();
            model.IsActAs = ToInt(row["ISACTAS"]) == 1;
            model.BI_Conn_Type = (BIConnectionType)ToInt(row["CON_TYPE"]);
            model.Additional_url = row["SSO_URL"].ToString();
            if (row["SEL_SCRIPTS"] != DBNull.Value)
            {
                // Scripts are built only when the decoded UTF-16 text is not empty.
                model.Selenium_Scripts_XML = Encoding.Unicode.GetString((byte[])row["SEL_SCRIPTS"]);
                if (!string.IsNullOrEmpty(model.Selenium_Scripts_XML))
                    model.CreateSeleniumScripts(model.Selenium_Scripts_XML);
            }
            // The SAP auth type is picked from the model's own list by its numeric value. No match
            // leaves Selected_AuthType unchanged.
            BISAPAuthType sapAuth = model.SAP_AuthTypes.FirstOrDefault(a => (int)a.authType == ToInt(row["SAP_AUTH_TYPE"]));
            if (sapAuth != null)
                model.Selected_AuthType = sapAuth;
            model.Bi_namespace = row["BI_NAMESPACE"].ToString();
            model.SAP_Rest_Url = row["SAP_REST_URL"].ToString();
            // The SDK type is matched the same way, by Id, and an unmatched value keeps the
            // model's existing sap_bi_sdk_type.
            BISAPSdkType sdk = model.BISAPSDKTypes.FirstOrDefault(s => s.Id == ToInt(row["SAP_SDK_TYPE"]));
            if (sdk != null)
                model.sap_bi_sdk_type = sdk;
            model.Obiee_webservice_version = (SupportedOBIEEWebServiceVersion)ToInt(row["OBIEE_SERVICE_VER"]);
            model.Project_Id = row["PROJECT"].ToString();
            model.Port = ToInt(row["PORT"]);
            model.BasicAuth_UserName = row["BASIC_USERNAME"].ToString();
            model.BasicAuth_Password = Decrypt(row["BASIC_PASSWORD"], key);
            BIMSAuthType msAuth = model.MS_AuthTypes.FirstOrDefault(a => (int)a.authType == ToInt(row["MS_AUTH_TYPE"]));
            if (msAuth != null)
                model.Selected_MSAuthType = msAuth;
            model.SSO_credential_type = (BICustomSSOCredentials)ToInt(row["SSO_CRED_TYPE"]);
            model.SSO_UserName = row["SSO_USERNAME"].ToString();
            model.SSO_Password = Decrypt(row["SSO_PASSWORD"], key);
            // ACCESSLEVELS holds an XML list that is deserialized and added one entry at a time.
            // Empty or null text adds none.
            if (!string.IsNullOrEmpty(row["ACCESSLEVELS"].ToString()))
                foreach (API_ACCESSLEVEL access in XmlHelper.Deserialize<List<API_ACCESSLEVEL>>(row["ACCESSLEVELS"].ToString()))
                    model.AddAccessLevel(access);
            // A null SETTINGS column is passed on as empty text.
            model.LoadSettings(row["SETTINGS"].ToString());
            model.ApplicationId = Decrypt(row["APPLICATION_ID"], key);
            model.ApplicationSecret = Decrypt(row["APPLICATION_SECRET"], key);
            model.AccessToken = Decrypt(row["ACCESS_TOKEN"], key);
            // Expiry and token cache are set only when stored, so null columns keep the model's
            // own values.
            if (row["TOKEN_EXPIRESON"] != DBNull.Value)
                model.ExpiresOn = Convert.ToDateTime(row["TOKEN_EXPIRESON"]);
            if (row["TOKEN_CACHE"] != DBNull.Value)
                model.TokenCache = (byte[])row["TOKEN_CACHE"];
            model.Token_Duration = ToInt(row["TOKEN_DURATION"]);
            model.Tenant_Id = row["TENANT_ID"].ToString();
            model.App_Type = (PowerBiAppType)ToInt(row["APP_TYPE"]);
            model.UserName = row["USER_NAME"].ToString();
            // The password is stored encrypted like the other secrets and decrypted with the same
            // key.
            model.Password = Decrypt(row["PASSWORD"], key);
            model.UsePassword_Vault = ToInt(row["USEPASSWORD_VAULT"]) == 1;
            model.Password_Vault_Id = ToInt(row["PASSWORD_VAULTID"]);
            model.Vault_Password = Decrypt(row["VAULT_PASSWORD"], key);
            model.UseAccessToken_Tableau = ToInt(row["USEACCESSTOKEN_TABLEAU"]) == 1;
            model.UseLoginValues = ToInt(row["USELOGINVALUES"]) == 1;
            model.Site_List = row["BI_SITES"].ToString();
            return model;
        }

        /// <summary>An empty or unreadable number is 0.</summary>
        private static int ToInt(object value)
        {
            int result;
            // A failed parse leaves result at 0, and DBNull converts to empty text. For example,
            // "12" gives 12, while "" and "1.5" give 0.
            int.TryParse(Convert.ToString(value), out result);
            return result;
        }

        /// <summary>A stored secret decrypted; an empty one stays empty.</summary>
        private static string Decrypt(object value, string key)
        {
            string text = Convert.ToString(value);
            // Crypt is called only for non-empty text, so a null or empty column yields
            // string.Empty without touching the key.
            return string.IsNullOrEmpty(text) ? string.Empty : SecurityCryptography.Crypt(text, key, false);
        }

        /// <summary>
        /// Deletes one stored BI connection row (a connection's user) with its stored catalogs,
        /// from the model's repository or, without one, the tree's selected repository.
        /// </summary>
        public static void DeleteBIConnection(BIModel model)
        {
            // A model without a repository is deleted from the repository currently selected in
            // the tree.
            Repository repository = model.Repository ?? TreeModelData.Instance.SelectedRepository;
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_BICONNECTIONS"))
            {
                // Only the row with this model's Id is addressed.
                cmd.SetParameter("V_ID", model.Id);
                cmd.ExecuteNonQuery();
                // DB.Close is called once the statement has run, still inside the using block that
                // disposes the command.
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Deletes a stored DB connection.
        /// </summary>
        public static void DeleteDBConnection(Repository repository, DBModel model)
        {
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_DB_CONNECTIONS"))
            {
                // The connection is addressed by the model's Id alone.
                cmd.SetParameter("V_ID", model.Id);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Saves a plan's notification: mode "Insert" stores a new row and returns its id,
        /// "Update" rewrites the row with the model's ID, "Delete" removes the plan's rows whose
        /// ids are not in the model's EMAIL_ADDRESS (a comma-separated id list).
        /// </summary>
        public static int InsertUpdateNotification(Repository repository, string mode, NotifyModel model)
        {
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "PROC_INS_UPD_NOTIFICATION"))
            {
                cmd.SetParameter("V_MODE", mode);
                // V_ID goes in as the row to update and is read back after execution, so Insert
                // can report the id it created.
                cmd.SetParameter("V_ID", model.ID);
                cmd.SetParameter("V_TESTPLAN_ID", model.TestPlan_ID);
                cmd.SetParameter("V_NAME", model.NAME);
                cmd.SetParameter("V_EMAIL_ADDRESS", model.EMAIL_ADDRESS);
                cmd.SetParameter("V_NOTIFY_LEVEL", model.NOTIFY_LEVEL);
                cmd.SetParameter("V_INACTIVE_FLAG", model.INACTIVE_FLAG);
                cmd.SetParameter("V_COMMENTS", model.COMMENTS);
                cmd.SetParameter("V_EMAIL_SUBSCRIPTION", model.EMAIL_SUBSCRIPTION);
                cmd.ExecuteNonQuery();
                // ToInt turns a null or unreadable output value into 0. For example, an Insert
                // that assigns id 42 returns 42, while a result with no id returns 0.
                int id = ToInt(cmd.GetParameterValue("V_ID"));
                DB.Close(cmd);
                return id;
            }
        }

        /// <summary>
        /// The notifications saved for a plan.
        /// </summary>
        public static ObservableCollection<NotifyModel> GetNotifications(Repository repository, TestPlan plan)
        {
            ObservableCollection<NotifyModel> list = new ObservableCollection<NotifyModel>();
            AddDatabase(repository);
            Database database = Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_NOTIFICATIONS"))
            {
                // Only rows for this plan's Id are returned.
                cmd.SetParameter("V_TESTPLAN_ID", plan.Id);
                using (DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0])
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new NotifyModel
                        {
                            ID = Convert.ToInt32(row["ID"]),
                            TestPlan_ID = ToInt(row["TESTPLAN_ID"]),
                            NAME = row["NAME"].ToString(),
                            EMAIL_ADDRESS = row["EMAIL_ADDRESS"].ToString(),
                            NOTIFY_LEVEL = row["NOTIFY_LEVEL"].ToString(),
                            INACTIVE_FLAG = row["INACTIVE_FLAG"].ToString(),
                            COMMENTS = row["COMMENTS"].ToString(),
                            EMAIL_SUBSCRIPTION = row["EMAIL_SUBSCRIPTION"].ToString()
                        });
                    }
                }
            }
            return list;
        }
    }
}
