using System;
using System.Data;
using System.Data.SqlClient;

namespace Selvivik.Controls.DBUpgrade
{
    public static partial class RepositoryUpgrade
    {
        /// <summary>
        /// The databases of a SQL Server, one row each with its name in the NAME column, for the
        /// screens that let the user pick one. Connection errors reach the caller.
        /// </summary>
        public static DataSet GetDatabaseList(String connectionString)
        {
            DataSet databases = new DataSet();
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter("SELECT name AS NAME FROM sys.databases ORDER BY name", connection))
            {
                adapter.Fill(databases, "DATABASES");
            }
            return databases;
        }
    }
}
