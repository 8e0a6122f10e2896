using System.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// The plan run's steps on the work schema that need no test case: a work table made again
    /// from a test case's built query, and the rows a compare query finds there.
    /// </summary>
    public static class WorkTableCompare
    {
        /// <summary>
        /// Drops the work table an earlier run left and makes it from the built query, in the form
        /// the work schema's database takes: SELECT ... INTO for Teradata, CREATE TABLE ... AS for
        /// Oracle, Snowflake and PostgreSQL. Other databases get no table.
        /// </summary>
        public static void MakeWorkTable(WorkschemaModel workschema, string tableName, string builtQuery, int testCaseId, int testPlanId)
        {
            DataCompareLib.Instance.DropTable(tableName, workschema, testCaseId, testPlanId);
            string sql = string.Empty;
            if (workschema.DBType_Connection == SupportedDBType_Connection.TERADATA)
            {
                // Replace acts on every "FROM" in the query, matched by case, subqueries included.
                sql = builtQuery.Replace("FROM", " INTO " + tableName + " FROM ");
            }
            else if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake
                || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                sql = "CREATE TABLE " + tableName + " AS (" + builtQuery + ")";
            }
            DataCompareLib.Instance.CreateTable(sql, workschema, testCaseId, testPlanId);
        }

        /// <summary>
        /// The rows a compare query finds on the work schema; none for a blank query or a failed one
        /// (the failure is logged).
        /// </summary>
        public static DataTable Rows(WorkschemaModel workschema, string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
            {
                return new DataTable();
            }
            DataSet ds = DBHelper.ExecuteQuery(workschema, sql);
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }
    }
}
