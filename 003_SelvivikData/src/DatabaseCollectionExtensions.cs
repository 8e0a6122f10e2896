namespace Selvivik.Data
{
    using Selvivik.Common.Data;
    using Selvivik.Entities;

    /// <summary>
    /// Adds repository connections by their SupportedDBType / SupportedDBType_Connection kind.
    /// Each kind both enums know has the same number in DatabaseType / DatabaseType_Connection;
    /// a kind the collection does not serve is refused by it.
    /// </summary>
    public static class DatabaseCollectionExtensions
    {
        /// <summary>
        /// DBManager's own defaults: 60 seconds for connecting and for each command, 1000 rows
        /// fetched at a time.
        /// </summary>
        private const int DefaultTimeout = 60;
        private const int DefaultFetchRowCount = 1000;

        public static void Add(this DatabaseCollection databases, string name, string connectionString, SupportedDBType dbType)
        {
            databases.Add(name, connectionString, dbType, DefaultTimeout, DefaultTimeout, DefaultFetchRowCount);
        }

        public static void Add(this DatabaseCollection databases, string name, string connectionString, DatabaseType dbType)
        {
            databases.Add(name, connectionString, dbType, DefaultTimeout, DefaultTimeout, DefaultFetchRowCount);
        }

        public static void Add(this DatabaseCollection databases, string name, string connectionString, SupportedDBType dbType, int connectionTimeout, int commandTimeout, int fetchRowCount)
        {
            databases.Add(name, connectionString, (DatabaseType)(int)dbType, connectionTimeout, commandTimeout, fetchRowCount);
        }

        public static void Add(this DatabaseCollection databases, string name, string connectionString, SupportedDBType_Connection dbType, int connectionTimeout, int commandTimeout, int fetchRowCount, bool is_DBModel)
        {
            databases.Add(name, connectionString, (DatabaseType_Connection)(int)dbType, connectionTimeout, commandTimeout, fetchRowCount, is_DBModel);
        }
    }
}
