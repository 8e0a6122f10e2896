/*
 * After a login, fillRepositoryCollections walks DataLoad_Collection in its order, asks
 * GetLoadStep for a delegate matching each step's LoadType, runs it and records the outcome on the
 * step, and then builds the trees from whatever the steps filled. Each delegate writes one
 * collection or setting of this object, so a failed step leaves its data as it was while later
 * steps go on. FillSMTPSettings is the reader behind the "smtp" step and can also be called on its
 * own.
 */
namespace Selvivik.Data {
    using Selvivik.Common;
    using Selvivik.Common.Data;
    using Selvivik.Common.Security;
    using Selvivik.Entities;
    using System;
    using System.Data;

    public partial class TreeModelData
    {
        /// <summary>
        /// After a login: runs the start-up load steps of DataLoad_Collection in their order, each
        /// marked Running, then Pass, or Fail when its read throws (logged; the next step still
        /// runs), and builds the trees. A step the repository code has no reader for stays None.
        /// </summary>
        public void fillRepositoryCollections(Repository repository)
        {
            // Set before any step runs, so code that reads SelectedRepository during the steps
            // sees this login's repository.
            SelectedRepository = repository;
            foreach (InitLoadData step in DataLoad_Collection)
            {
                // The switch compares strings ordinally and is case-sensitive, so a LoadType of
                // "bi_catalog" or "SMTP" gets no reader and its step is skipped.
                System.Action load = GetLoadStep(step.LoadType, repository);
                if (load == null)
                    continue;
                step.LoadStatus = InitLoadDataStatus.Running;
                try
                {
                    load();
                    step.LoadStatus = InitLoadDataStatus.Pass;
                }
                catch (System.Exception ex)
                {
                    step.LoadStatus = InitLoadDataStatus.Fail;
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            // Runs even when some steps failed, using the collections as those steps left them.
            LoadTreeData(repository);
        }

        private System.Action GetLoadStep(string loadType, Repository repository)
        {
            // Each case only builds a delegate that captures repository; nothing is read until
            // fillRepositoryCollections invokes it.
            switch (loadType)
            {
                case "alm": return () => AlmConnectionCollection = DBManager.GetAlmConnections(repository, LoginCredentials);
                case "ldap": return () => LoadLDAPConnections(repository, LoginCredentials);
                case "mapping": return () => Mapping_collection = DBManager.GetAllMappingDataTypes(repository);
                case "format": return () => Format_collection = DBManager.GetAllFormatTypes(repository);
                case "smtp": return () => FillSMTPSettings(repository);
                case "keyword": return () => Keywords_collection = DBManager.GetAllKeywords(repository);
                case "email": return () => emailTemplates = DBManager.LoadEmailTemplates(repository);
                case "label": return () => LoadLabelsTreeCollection(repository);
                case "db": return () => LoadDBConnections(repository);
                case "bi": return () => LoadBiConnections(repository, true);
                case "testplan": return () => RefreshTestPlans(repository);
                case "recent": return () => FillHomeGridTestPlans(repository);
                case "favourite": return () => FavouritesCollection = DBManager.GetBIFavourites(repository, LoginCredentials);
                // GetAwaiter().GetResult() blocks until the async load ends, so the step finishes
                // before the next one starts, and its exception reaches the caller's catch without
                // an AggregateException wrapper.
                case "powerbi_security": return () => LoadSecurityPowerbi().GetAwaiter().GetResult();
                case "BI_CATALOG": return () => GetSQLServierConnectionAsync().GetAwaiter().GetResult();
                default: return null;
            }
        }

        /// <summary>
        /// Reads the repository's mail server settings (the T_SMTP_SETTING row) into SMTPSettings,
        /// the password decrypted with the SecurityKey it was stored with; without a row the
        /// settings are empty.
        /// </summary>
        public void FillSMTPSettings(Repository repository)
        {
            // Registers the repository's database so the Databases lookup by Display_name on the
            // next line finds it.
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            SMTPSettingsModel settings = new SMTPSettingsModel();
            using (DataTable table = DB.CreateDataSet(database, "SELECT * FROM T_SMTP_SETTING", "Result").Tables[0])
            {
                // Only the first row is read; any further rows are ignored.
                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    string password = SecurityCryptography.Crypt(row["SMTP_PASSWORD"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                    settings.Id = Convert.ToInt32(row["ID"]);
                    // ID has no DBNull check and would throw on a null value, while text columns
                    // read as DBNull become empty strings through ToString.
                    settings.USER_ID = row["SMTP_USER_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["SMTP_USER_ID"]);
                    settings.SMTPServer = row["SMTP_SERVER"].ToString();
                    settings.Port = row["SMTP_PORT"].ToString();
                    settings.UserName = row["SMTP_USERNAME"].ToString();
                    settings.Password = password;
                    settings.ConfirmPassword = password;
                    settings.Timeout = row["SMTP_TIMEOUT"].ToString();
                    // Only an exact "Y" enables SSL; "y", "1" or null give false.
                    settings.EnableSSL = row["SMTP_ENABLE_SSL"].ToString() == "Y";
                    settings.CreatedBy = row["SMTP_CREATED_BY"].ToString();
                    settings.UpdatedBy = row["SMTP_UPDATED_BY"].ToString();
                    settings.Authentication_Type = row["SMTP_AUTH_TYPE"] == DBNull.Value ? default(SMTP_Auth_Types) : (SMTP_Auth_Types)Convert.ToInt32(row["SMTP_AUTH_TYPE"]);
                }
            }
            // A fresh object is assigned even when no row exists, so settings from an earlier
            // login do not survive.
            SMTPSettings = settings;
        }
    }
}
