/*
 * Stores BI catalog data, BI connection settings and test plans through stored procedures on a
 * repository database, and builds embedded Firebird connection strings. Each write method follows
 * the same path: AddDatabase registers the model's repository, the matching Database is looked up
 * in Databases by Display_name, and a procedure command is created, filled with parameters,
 * executed and closed inside a using block. Long text values go to the procedure as UTF-16 byte
 * arrays. Credentials and tokens in a BI connection are encrypted with the configured SecurityKey
 * before they are sent.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// Inserts the catalog row for a BI connection through insert_bi_catalog and writes back
        /// the catalog id that the procedure returns. The model needs a non-null Repository, since
        /// its Display_name is the key into Databases.
        /// </summary>
        static public void SaveCatalog(BIModel bimodel)
        {
            // The lookup on the next line depends on this registration; without it, indexing
            // Databases by the display name could find no entry for a repository not seen before.
            AddDatabase(bimodel.Repository);
            Database repCatalog = Databases[bimodel.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(repCatalog, "insert_bi_catalog"))
            {
                cmd.SetParameter("V_BI_CONN_ID", bimodel.Id);
                cmd.SetParameter("V_CATALOG_ID", bimodel.catalog_id);
                // Each of the nine catalog texts is sent as UTF-16 bytes, two bytes per character,
                // so "ab" becomes a 4-byte array. A null or empty string sends a null parameter
                // instead of a zero-length array.
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_prj1))
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_prj1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_prj2))
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_prj2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk1))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk2))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk3))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK3", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk3));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK3", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view1))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view2))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view3))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW3", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view3));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW3", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_subprj))
                {
                    cmd.SetParameter("V_BI_CATALOG_SUBPRJ", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_subprj));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_SUBPRJ", null);
                }
                // The connection user is stored with the catalog as plain text, not encrypted,
                // unlike the secrets in UpdateBIConnection.
                cmd.SetParameter("V_BI_CONN_USER", bimodel.ActualUserName);

                cmd.ExecuteNonQuery();
                DB.Close(cmd);
                // After execution the V_CATALOG_ID parameter is read back and parsed, so the model
                // carries the id the procedure produced. A null value makes ToString throw, and
                // text that is not an integer makes int.Parse throw a FormatException.
                bimodel.catalog_id = int.Parse(cmd.GetParameterValue("V_CATALOG_ID").ToString());
            }
        }

        /// <summary>
        /// Deletes by BI connection id alone, so the catalog id and texts on the model play no
        /// part.
        /// </summary>
        static public void DeleteCatalog(BIModel bimodel)
        {
            AddDatabase(bimodel.Repository);
            Database repCatalog = Databases[bimodel.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(repCatalog, "DELETE_BI_CATALOG"))
            {
                cmd.SetParameter("V_BI_CONN_ID", bimodel.Id);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Builds the same parameter set as SaveCatalog, with the same null-for-empty rule for the
        /// nine texts, but never reads V_CATALOG_ID back, so the model's catalog_id is left as the
        /// caller set it.
        /// </summary>
        static public void UpdateCatalog(BIModel bimodel)
        {
            AddDatabase(bimodel.Repository);
            Database repCatalog = Databases[bimodel.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(repCatalog, "update_bi_catalog"))
            {
                cmd.SetParameter("V_BI_CONN_ID", bimodel.Id);
                cmd.SetParameter("V_CATALOG_ID", bimodel.catalog_id);
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_prj1))
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_prj1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_prj2))
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_prj2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_PRJ2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk1))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk2))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_wrk3))
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK3", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_wrk3));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_WRK3", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view1))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW1", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view1));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW1", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view2))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW2", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view2));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW2", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_view3))
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW3", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_view3));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_VIEW3", null);
                }
                if (!string.IsNullOrEmpty(bimodel.Bi_catalog_subprj))
                {
                    cmd.SetParameter("V_BI_CATALOG_SUBPRJ", Encoding.Unicode.GetBytes(bimodel.Bi_catalog_subprj));
                }
                else
                {
                    cmd.SetParameter("V_BI_CATALOG_SUBPRJ", null);
                }
                cmd.SetParameter("V_BI_CONN_USER", bimodel.ActualUserName);

                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Deletes a test plan by id. The repository comes from the plan's BI model when both the
        /// model and its repository are set; otherwise the repository selected in TreeModelData is
        /// used. A null testPlan throws at the first line, which is outside the try.
        /// </summary>
        static public void RemoveTestPlan(TestPlan testPlan)
        {
            BIModel bimodel = testPlan.BIModel;
            // Any failure, including one from the database, is logged and swallowed, so the caller
            // gets no sign that the delete did not happen.
            try
            {
                if (bimodel != null && bimodel.Repository != null)
                {
                    AddDatabase(testPlan.BIModel.Repository);
                    Database repCatalog = Databases[testPlan.BIModel.Repository.Display_name];
                    using (var cmd = DB.CreateProcedure(repCatalog, "DELETE_TESTPLAN"))
                    {
                        cmd.SetParameter("V_TP_ID", testPlan.Id);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                    }
                }
                else
                {
                    // Fallback for a plan without a BI model or repository; it relies on
                    // TreeModelData having a selected repository.
                    AddDatabase(TreeModelData.Instance.SelectedRepository);
                    Database repCatalog = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                    using (var cmd = DB.CreateProcedure(repCatalog, "DELETE_TESTPLAN"))
                    {
                        cmd.SetParameter("V_TP_ID", testPlan.Id);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes every field of a BI connection through UPDATE_BICONNECTIONS. Secrets (basic, SSO,
        /// main and vault passwords, application id, secret and access token) are encrypted with the
        /// configured SecurityKey before they leave the process, so the same key must be present to
        /// read them back.
        /// </summary>
        static public void UpdateBIConnection(BIModel bIModel)
        {
            // For the actual user the act-as and impersonation names are cleared on the caller's
            // model itself, so they are both stored empty and left empty in memory afterwards.
            if (bIModel.IsActualUser)
            {
                bIModel.ActAsUserName = string.Empty;
                bIModel.ImpersonateUserName = string.Empty;
            }

            AddDatabase(bIModel.Repository);
            Database repCatalog = Databases[bIModel.Repository.Display_name];
            using (var cmd = DB.CreateProcedure(repCatalog, "UPDATE_BICONNECTIONS"))
            {
                cmd.SetParameter("V_ID", bIModel.Id);
                // Catalog models are saved under their display name; every other model type is
                // saved under Name.
                if (bIModel.ModelType == BIModelType.CATALOG)
                {
                    cmd.SetParameter("V_NAME", bIModel.DisplayName);
                }
                else
                {
                    cmd.SetParameter("V_NAME", bIModel.Name);
                }
                cmd.SetParameter("V_URL", bIModel.Url);
                cmd.SetParameter("V_IMPERSONATEUSER", bIModel.ImpersonateUserName);
                // Boolean flags are stored as integers, 1 for true and 0 for false, throughout
                // this procedure call.
                cmd.SetParameter("V_ISIMPERSONATE", bIModel.IsImpersonate ? 1 : 0);
                cmd.SetParameter("V_REPOSITORYNAME", bIModel.Repository.Display_name);
                cmd.SetParameter("V_MAPPING", bIModel.Mapping);
                cmd.SetParameter("V_VERSION", bIModel.ModelVersion.ToString());
                cmd.SetParameter("V_ACTASUSER", bIModel.ActAsUserName);
                cmd.SetParameter("V_ISACTAS", bIModel.IsActAs ? 1 : 0);
                cmd.SetParameter("V_CON_TYPE", (int)bIModel.BI_Conn_Type);
                cmd.SetParameter("V_SSO_URL", bIModel.Additional_url);

                // The Selenium scripts table is turned into XML and kept on the model before it is
                // sent; empty XML sends null, otherwise UTF-16 bytes as with the catalog texts.
                bIModel.Selenium_Scripts_XML = bIModel.ConvertDatatableToXML(bIModel.Selenium_Scripts);
                if (!string.IsNullOrEmpty(bIModel.Selenium_Scripts_XML))
                {
                    cmd.SetParameter("V_SEL_SCRIPTS", Encoding.Unicode.GetBytes(bIModel.Selenium_Scripts_XML));
                }
                else
                {
                    cmd.SetParameter("V_SEL_SCRIPTS", null);
                }
                cmd.SetParameter("V_BI_SOFT_TYPE", (int)bIModel.BI_Type.softwareType);
                cmd.SetParameter("V_SAP_AUTH_TYPE", (int)bIModel.Selected_AuthType.authType);
                cmd.SetParameter("V_BI_NAMESPACE", bIModel.Bi_namespace);
                cmd.SetParameter("V_SAP_REST_URL", bIModel.SAP_Rest_Url);
                cmd.SetParameter("V_SAP_SDK_TYPE", bIModel.sap_bi_sdk_type.Id);
                cmd.SetParameter("V_OBIEE_SERVICE_VER", (int)bIModel.Obiee_webservice_version);
                cmd.SetParameter("V_PROJECT", bIModel.Project_Id);
                cmd.SetParameter("V_PORT", bIModel.Port.ToString());
                cmd.SetParameter("V_BASIC_USERNAME", bIModel.BasicAuth_UserName);
                // The basic and SSO passwords are encrypted whether or not they are empty, unlike
                // the application id, secret and token below.
                cmd.SetParameter("V_BASIC_PASSWORD", SecurityCryptography.Crypt(bIModel.BasicAuth_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_MS_AUTH_TYPE", (int)bIModel.Selected_MSAuthType.authType);
                cmd.SetParameter("V_SSO_CRED_TYPE", (int)bIModel.SSO_credential_type);
                cmd.SetParameter("V_SSO_USERNAME", bIModel.SSO_UserName);
                cmd.SetParameter("V_SSO_PASSWORD", SecurityCryptography.Crypt(bIModel.SSO_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                // API access levels travel as serialized XML, and V_SETTINGS takes whatever the
                // model's ToString override produces.
                string serializedXmlAccesslevel = XmlHelper.Serialize(bIModel.APIAccess);
                cmd.SetParameter("V_ACCESSLEVELS", serializedXmlAccesslevel);
                cmd.SetParameter("V_SETTINGS", bIModel.ToString());

                // Application id, secret and access token stay an empty string when missing
                // instead of being encrypted, so an unset value is stored as empty text.
                cmd.SetParameter("V_APPLICATION_ID", string.IsNullOrEmpty(bIModel.ApplicationId) ? string.Empty : SecurityCryptography.Crypt(bIModel.ApplicationId, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_APPLICATION_SECRET", string.IsNullOrEmpty(bIModel.ApplicationSecret) ? string.Empty : SecurityCryptography.Crypt(bIModel.ApplicationSecret, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_ACCESS_TOKEN", string.IsNullOrEmpty(bIModel.AccessToken) ? string.Empty : SecurityCryptography.Crypt(bIModel.AccessToken, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_TOKEN_EXPIRESON", bIModel.ExpiresOn);
                cmd.SetParameter("V_TOKEN_CACHE", bIModel.TokenCache);
                cmd.SetParameter("V_TOKEN_DURATION", bIModel.Token_Duration);
                cmd.SetParameter("V_TENANT_ID", bIModel.Tenant_Id);
                cmd.SetParameter("V_APP_TYPE", ((int)bIModel.App_Type).ToString());
                // The auth type parameter is always sent empty from here.
                cmd.SetParameter("V_AUTH_TYPE", string.Empty);

                if (bIModel.SSO_credential_type == BICustomSSOCredentials.LDAP_AD)
                {
                    cmd.SetParameter("V_USER_NAME", "{LOGINUSERNAME}");
                    cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt("{LOGINPASSWORD}", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }

                // With Login credentials the stored user name and password are the placeholder
                // tokens, the password one encrypted. Any other credential type stores the model's
                // own user name and its encrypted password.
                if (bIModel.SSO_credential_type == BICustomSSOCredentials.Login)
                {
                    cmd.SetParameter("V_USER_NAME", "{LOGINUSERNAME}");
                    cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt("{LOGINPASSWORD}", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                else
                {
                    cmd.SetParameter("V_USER_NAME", bIModel.UserName);
                    cmd.SetParameter("V_PASSWORD", SecurityCryptography.Crypt(bIModel.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                }
                // Vault use is a 1/0 flag; the vault password is encrypted the same way as the
                // other passwords.
                cmd.SetParameter("V_USEPASSWORD_VAULT", bIModel.UsePassword_Vault ? 1 : 0);
                cmd.SetParameter("V_PASSWORD_VAULTID", bIModel.Password_Vault_Id);
                cmd.SetParameter("V_VAULT_PASSWORD", SecurityCryptography.Crypt(bIModel.Vault_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
                cmd.SetParameter("V_USEACCESSTOKEN_TABLEAU", bIModel.UseAccessToken_Tableau ? 1 : 0);
                cmd.SetParameter("V_USELOGINVALUES", bIModel.UseLoginValues ? 1 : 0);

                cmd.SetParameter("V_BI_SITES", bIModel.Site_List);

                cmd.ExecuteNonQuery();
                DB.Close(cmd);
                // The catalog for this connection is dropped from TreeModelData after the update
                // is saved. A failure there is only logged, so the saved connection is not rolled
                // back.
                try
                {
                    TreeModelData.Instance.RemoveCatalogFromDatabase(bIModel);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Writes every test plan field through UPDATE_TESTPLAN. A null plan or null BI model is
        /// logged as an error and the method returns without touching the database; the BI model's
        /// Repository must still be non-null.
        /// </summary>
        static public void UpdateTestPlan(TestPlan testPlan)
        {
            if (testPlan == null || testPlan.BIModel == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for test plan can not be null.");
                return;
            }

            AddDatabase(testPlan.BIModel.Repository);
            Database repCatalog = Databases[testPlan.BIModel.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(repCatalog, "UPDATE_TESTPLAN"))
            {
                cmd.SetParameter("V_TP_NAME", testPlan.Name);
                cmd.SetParameter("V_BI_CONN_ID", testPlan.BIModel.Id);
                cmd.SetParameter("V_BI_CONN_NAME", testPlan.BIModel.Name);
                cmd.SetParameter("V_BI_USER_NAME", testPlan.BIModel.UserName);
                cmd.SetParameter("V_TP_TYPE_ID", testPlan.TestPlanId);
                cmd.SetParameter("V_REPOSITORY_NAME", testPlan.BIModel.Repository.Display_name);
                cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                cmd.SetParameter("V_TP_ID", testPlan.Id);
                cmd.SetParameter("V_OWNER_ID", testPlan.Owner);
                // A plan with no second BI connection is stored with id 0 and an empty name.
                if (testPlan.BIModelTwo != null)
                {
                    cmd.SetParameter("V_BI_CONN_TWO_ID", testPlan.BIModelTwo.Id);
                    cmd.SetParameter("V_BI_CONN_TWO_NAME", testPlan.BIModelTwo.Name);
                }
                else
                {
                    cmd.SetParameter("V_BI_CONN_TWO_ID", 0);
                    cmd.SetParameter("V_BI_CONN_TWO_NAME", string.Empty);
                }

                // An empty folder selection is normalised to string.Empty on the plan itself, so
                // GetBytes receives a non-null string and sends a zero-length array rather than
                // null.
                if (string.IsNullOrEmpty(testPlan.BIFolderSelection))
                {
                    testPlan.BIFolderSelection = string.Empty;
                }

                // UTF-16 bytes, the same encoding the catalog texts use.
                cmd.SetParameter("V_SELECTED_FOLDERS", Encoding.Unicode.GetBytes(testPlan.BIFolderSelection));

                cmd.SetParameter("V_ALM_CONN_ID", testPlan.ALM_Con_Id);
                cmd.SetParameter("V_ALM_TESTPLAN_PATH", testPlan.ALM_Test_Plan_Path);

                // Same normalisation as the folder selection: the plan's ALM run info becomes
                // string.Empty and is sent as an empty byte array.
                if (string.IsNullOrEmpty(testPlan.ALM_Run_Info))
                {
                    testPlan.ALM_Run_Info = string.Empty;
                }
                cmd.SetParameter("V_ALM_RUN_INFO", Encoding.Unicode.GetBytes(testPlan.ALM_Run_Info));

                // The database model is cast to Repository for its id, so a model of another type
                // throws InvalidCastException; no model is stored as id 0.
                if (testPlan.DBModel != null)
                {
                    cmd.SetParameter("V_DB_CONN_ID", ((Repository)testPlan.DBModel).Id);
                }
                else
                {
                    cmd.SetParameter("V_DB_CONN_ID", 0);
                }
                cmd.SetParameter("V_COMPARE_TYPE", (int)testPlan.Compare_Type);

                // Adv_Settings is not normalised like the two fields above, so it must be non-null
                // here, since GetBytes throws ArgumentNullException on null.
                cmd.SetParameter("V_ADV_SETTINGS", Encoding.Unicode.GetBytes(testPlan.Adv_Settings));

                cmd.SetParameter("V_BI_SITE", testPlan.Site_Name_One);
                cmd.SetParameter("V_BI_SITE_TWO", testPlan.Site_Name_Two);

                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }
        #region DB Connection strings
        /// <summary>
        /// Builds an embedded Firebird connection string. INTERNAL always uses Database\Selvivik.fdb
        /// under the application directory. EXTERNAL needs an existing file, and a missing or
        /// absent path raises the coded error message. Any other DBType leaves Database unset.
        /// </summary>
        public static string GetFbConnectionString(Repository repository)
        {
            // Starts from an empty connection string and sets only the properties below, so any
            // other builder property keeps its default.
            var builder = new FbConnectionStringBuilder("");
            if (repository.DBType == SupportedDBType.FirebirdLocal)
            {
                builder.Database = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "Selvivik.fdb");
            }
            else if (repository.DBType == SupportedDBType.Firebird)
            {
                // The empty check runs first so a missing path and a path to a missing file raise
                // different coded messages.
                if (string.IsNullOrEmpty(repository.Path))
                    throw new Exception(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV109").ToString());

                if (!File.Exists(repository.Path))
                    throw new Exception(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV110").ToString());

                builder.Database = repository.Path;
            }
            // User name and password are copied from the repository for every DBType, including
            // FirebirdLocal.
            builder.UserID = repository.UserName;
            builder.Password = repository.Password;
            builder.Charset = "UTF8";
            // Embedded server type with UTF8 charset is used by all three builders in this region.
            builder.ServerType = FbServerType.Embedded;

            return builder.ToString();
        }
        /// <summary>
        /// Points at Selvivik.fdb in the executing directory instead of the app directory. It also
        /// copies the repository port, which the other builders never set.
        /// </summary>
        public static string GetFbConnectionStringExecutableDirectory(Repository repository)
        {
            // Ignores DBType and Path entirely, so every repository passed here maps to the same
            // file.
            var builder = new FbConnectionStringBuilder("");
            builder.Database = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Selvivik.fdb");
            builder.UserID = repository.UserName;
            builder.Password = repository.Password;
            builder.Port = repository.Port;
            builder.Charset = "UTF8";
            builder.ServerType = FbServerType.Embedded;

            return builder.ToString();
        }
        /// <summary>
        /// Accepts only FirebirdLocal repositories; every other DBType ends at the
        /// InvalidOperationException below.
        /// </summary>
        public static string GetFbConnectionString1(Repository repository)
        {
            if (repository.DBType == SupportedDBType.FirebirdLocal)
            {
                var builder = new FbConnectionStringBuilder("");
                // Only an exactly empty path is replaced, and the default is written back into
                // repository.Path, so later callers see it. A null path is not replaced and
                // reaches builder.Database as null.
                if (repository.Path == "")
                {
                    repository.Path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "Selvivik.fdb");
                }
                builder.Database = repository.Path;
                builder.UserID = repository.UserName;
                builder.Password = repository.Password;
                builder.Charset = "UTF8";
                builder.ServerType = FbServerType.Embedded;

                return builder.ToString();
            }

            // Reached for any DBType other than FirebirdLocal, carrying the coded error message
            // text.
            throw new InvalidOperationException(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV111").ToString());
        }
        #endregion
    }
}
