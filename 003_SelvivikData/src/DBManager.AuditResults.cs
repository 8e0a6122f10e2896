/*
 * Shared static state for DBManager (a database collection, a connection timeout and
 * connection-string templates from configuration) and two repository operations: reading audit
 * results through a stored procedure and running a caller-supplied SQL statement. Both operations
 * first register the repository with AddDatabase and then look it up by its display name. Both log
 * errors instead of throwing them.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Net.Cache;
using System.Security;
using Selvivik.Common.Data;
using Selvivik.Entities;
namespace Selvivik.Data
{
    public static partial class DBManager
    {
        private static object lockThis = new object();

        #region Private-Variables
        private static Selvivik.Common.Data.DatabaseCollection _databases = new Selvivik.Common.Data.DatabaseCollection();
        private static int connectionTimeout = 60;
        /// <summary>
        /// The four Oracle templates and the Snowflake template are read from the shared
        /// configuration once, when the class is initialized, so later configuration changes are
        /// not seen by these fields.
        /// </summary>
        private static string connectionTemplate_SID = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_SID"].ToString();
        private static string connectionTemplate_Service = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_Service"].ToString();
        private static string connectionTemplate_OCI_SID = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_SID"].ToString();
        private static string connectionTemplate_OCI_Service = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_Service"].ToString();
        private static string snowflake_connectionTemplate = ConfigSharedData.Instance.ConfigSettings["snowflake_connectionTemplate"].ToString();

        #endregion
        
        #region Repository 

        
        #region Get_Audit_Results

        /// <summary>
        /// AddDatabase must run before the lookup by display name, because the lookup depends on
        /// that registration. Any exception is logged, and the table created up front is returned,
        /// so on failure callers get an empty table rather than null.
        /// </summary>
        public static DataTable Get_Audit_Results(Repository repository, int User_ID,
            System.Nullable<DateTime> startDate, System.Nullable<DateTime> endDate, string EventType)
        {
            DataTable result = new DataTable();
            try
            {
                DBManager.AddDatabase(repository);
                Database database = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_AUDIT_RESULTS"))
                {
                    cmd.SetParameter("V_EVENT_TYPE", EventType);
                    cmd.SetParameter("V_USER_ID", User_ID);
                    // Both dates are nullable and are passed as given; what a missing bound means
                    // is left to the procedure.
                    cmd.SetParameter("V_START_TIME", startDate);
                    cmd.SetParameter("V_END_TIME", endDate);
                    result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    DB.Close(cmd);
                }
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        #endregion

        #region ExecuteQuery_UpdateLdap_Password

        /// <summary>
        /// Runs the given text as a non-query against the repository database. Exceptions are
        /// logged, and a failure while logging is also swallowed, so no exception reaches the
        /// caller and success cannot be told from failure.
        /// </summary>
        public static void ExecuteQuery_UpdateLdap_Password(Repository repository, string query)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(repository);
                Database DBUserManagement = DBManager.Databases[repository.Display_name];
                DB.ExecuteNonQuery(DBUserManagement, query);
            }
            catch (Exception ex)
            {
                try
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                catch (Exception exp)
                {

                }
            }
        }

        #endregion

        #endregion
    }
}
