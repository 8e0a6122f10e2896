/*
 * Deletes one catalog rule row, matched by rule id, from the repository behind a BI connection.
 * The repository is registered with DBManager before it is looked up by its display name. Errors
 * are logged rather than thrown, so the caller cannot tell whether the row was removed.
 */
using System;
using System.Data.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Deletes a catalog rule by its id from the repository of the connection.
        /// </summary>
        internal static void DeleteRule(BIModel BIConnectionOne, Catalog_Rule rule)
        {
            try
            {
                // Registering the repository first makes the display-name lookup below find its
                // database.
                DBManager.AddDatabase(BIConnectionOne.Repository);
                ConfigurationHelper.SetCultureSettings();
                Database database = DBManager.Databases[BIConnectionOne.Repository.Display_name];

                using (DbConnection connection = DB.CreateConnection(database))
                using (DbCommand command = connection.CreateCommand())
                {
                    // The id is passed as a parameter; when no row matches, nothing is deleted and
                    // no error is raised.
                    command.CommandText = "DELETE FROM T_CATALOG_RULES WHERE RULE_ID = @rule_id";
                    DbParameter ruleId = command.CreateParameter();
                    ruleId.ParameterName = "rule_id";
                    ruleId.Value = rule.RuleId;
                    command.Parameters.Add(ruleId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Connection and command failures end up here and do not reach the caller.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
