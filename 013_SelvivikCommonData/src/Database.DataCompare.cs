namespace Selvivik.Common.Data
{
    public abstract partial class Database
    {
        /// <summary>
        /// The provider behind this database's connections.
        /// </summary>
        public DatabaseProvider DatabaseProvider
        {
            get { return new DatabaseProvider(DatabaseType); }
        }
    }

    /// <summary>
    /// What a database's provider allows. Every known provider's connections may be opened on
    /// several threads at once; a database of unknown type has no provider to rely on.
    /// </summary>
    public class DatabaseProvider
    {
        public DatabaseProvider(DatabaseType databaseType)
        {
            DatabaseType = databaseType;
        }

        public DatabaseType DatabaseType { get; private set; }

        public bool ThreadingSupported
        {
            get { return DatabaseType != DatabaseType.Unknown; }
        }
    }
}
