/*
 * Picks and creates a query generator for a database engine from a database type value, with one
 * overload per enum type. Each call returns a new generator instance, and any value without a case
 * throws an ApplicationException that names the value. The connection-type overload maps fewer
 * types than the first.
 */
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Used to create a query generator depending on the database type.
    /// </summary>
    public class DataCompareQueryFactory : CompareQueryFactory
    {
        /// <summary>
        /// returns the query generator based on the database type
        /// </summary>
        /// <param name="databaseType">the type of database.</param>
        public override ICompareQueryGenerator GetCompareQueryGenerator(SupportedDBType databaseType)
        {
            switch (databaseType)
            {
                case SupportedDBType.SqlServer:
                    return new SqlServerCompareQueryGenerator();

                case SupportedDBType.Oracle:
                    return new OracleCompareQueryGenerator();

                case SupportedDBType.SQLite:
                    return new SqliteCompareQueryGenerator();

                // CSV data is compared through the SQLite generator, so any change to SQLite query
                // output also changes CSV comparisons.
                case SupportedDBType.CSV:
                    // For CSV, we use SQLite
                    return new SqliteCompareQueryGenerator();

                case SupportedDBType.PostgreSql:
                    return new PostgresCompareQueryGenerator();

                // Any other value raises an error at call time instead of returning null, so
                // callers never receive a missing generator.
                default:
                    throw new System.ApplicationException(string.Format("Database of type '{0}' is not supported in this version.", databaseType.ToString()));
            }
        }

        /// <summary>
        /// Only three connection types are mapped here; every other value falls to the default case
        /// and throws.
        /// </summary>
        public override ICompareQueryGenerator GetCompareQueryGenerator(SupportedDBType_Connection databaseType)
        {
            switch (databaseType)
            {
                case SupportedDBType_Connection.SqlServer:
                    return new SqlServerCompareQueryGenerator();

                case SupportedDBType_Connection.Oracle:
                    return new OracleCompareQueryGenerator();

                case SupportedDBType_Connection.PostgreSql:
                    return new PostgresCompareQueryGenerator();

                default:
                    throw new System.ApplicationException(string.Format("Database of type '{0}' is not supported in this version.", databaseType.ToString()));
            }
        }
    }
}
