/*
 * Builds an embedded Firebird connection string for a database file. It registers the string in a
 * new DatabaseCollection under the name "sysdba" and returns that entry.
 */
using Selvivik.Common.Data;
using FirebirdSql.Data.FirebirdClient;

namespace Selvivik.Data.Utility
{
    public class Helper
    {
        public static object GetFirebirdDatabase(string databaseFile)
        {
            var connString = GetFbConnectionString(databaseFile);

            var name = "sysdba";
            var dbCol = new DatabaseCollection();
            dbCol.Add(name, connString, DatabaseType.Firebird, 3600, 3600, 1000);
            var dbSource = dbCol[name];

            // Returned as object; Upgrade casts such values back to Database.
            return dbSource;
        }


        public static string GetFbConnectionString(string path)
        {
            FbConnectionStringBuilder builder = new FbConnectionStringBuilder();
            builder.Database = path;
            builder.UserID = "sysdba";
            builder.Password = "masterkey";
            builder.Charset = "UTF8";
            // Embedded mode opens the database file inside the calling process instead of through
            // a server.
            builder.ServerType = FbServerType.Embedded;
            return builder.ToString();
        }
    }
}
