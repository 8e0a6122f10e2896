/*
 * Keeps Database objects by connection name and builds the provider-specific subclass for each
 * one. The Add overloads pick the subclass from a DatabaseType or DatabaseType_Connection value
 * and store it through the dictionary's own Add, so each name can be added only once. The indexer
 * adds a SQL Server entry on first use for any name found in the application's connection string
 * configuration. Configured names can therefore be looked up without a prior Add, while unknown
 * names fail.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

using Selvivik.Common.Configuration;

using Devart.Data.Oracle;

namespace Selvivik.Common.Data
{
    /// <summary>
    /// The Database Collection that should contain  all the Database objecs created in a Selvivik project
    /// </summary>
    public class DatabaseCollection : System.Collections.Generic.Dictionary<string, Database>, IDisposable
    {
        /// <summary>
        /// Get the the Database object based on the unique conenction name For Selvivik
        /// </summary>
        public new Selvivik.Common.Data.Database this[string name]
        {
            // This indexer hides the dictionary's own: code that holds the object as a
            // Dictionary<string, Database> gets the base indexer, without the configuration
            // lookup. Keys are compared case-sensitively because the dictionary uses the default
            // comparer.
            get
            {
                // A name that is missing from the collection but present in configuration is
                // created as SqlDatabase, whatever server the connection string points to, and
                // stays cached for later lookups. An entry already added under that name, of any
                // type, takes precedence.
                if (!ContainsKey(name) && ConfigurationHelper.ConnectionStringNames.Contains(name))
                {
                    Add(name, new SqlDatabase(name, ConfigurationHelper.ConnectionString(name)));
                }

                // A name that is neither added nor configured throws IndexOutOfRangeException
                // instead of the dictionary's KeyNotFoundException.
                if (!ContainsKey(name))
                    throw new IndexOutOfRangeException("Database " + name + " is not defined.");

                return base[name];
            }
        }
        /// <summary>
        /// Method used to Add the database connectionName, using the connectionStrings And also passing the connectionTimeOut and commandTimeOut
        /// And fetchCount and finally the Type of the Database
        /// </summary>
        public void Add(string name, string connectionString, DatabaseType databaseType, int connectionTimeout, int commandTimeout, int fetchRowCount)
        {
            // Each case calls the inherited Add(string, Database), which throws ArgumentException
            // if the name is already present. The new object is built first, so any error from its
            // constructor surfaces before the duplicate check.
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    Add(name, new SqlDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.Oracle:
                    Add(name, new OracleDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.Firebird:
                    Add(name, new FirebirdDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                // FirebirdLocal builds the same FirebirdDatabase with the same arguments as
                // Firebird.
                case DatabaseType.FirebirdLocal:
                    Add(name, new FirebirdDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.ODBC:
                    Add(name, new OdbcDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.PostgreSql:
                    Add(name, new PostgresDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.OLEDB:
                    Add(name, new OledbDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.Snowflake:
                    Add(name, new SnowFlakeDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                default:
                    // Any enum value without a case, such as Unknown, throws
                    // NotImplementedException and nothing is added.
                    throw new NotImplementedException("Database Type:  " + databaseType.ToString() + " is not implemented.");
            }
        }
        /// <summary>
        /// Method used to Add the database connectionName, using the connectionStrings And also passing the connectionTimeOut and commandTimeOut
        /// And fetchCount and finally the Type of the Database
        /// </summary>
        public void Add(string name, string connectionString, DatabaseType_Connection databaseType, int connectionTimeout, int commandTimeout, int fetchRowCount, bool is_DBModel)
        {
            switch (databaseType)
            {
                case DatabaseType_Connection.SqlServer:
                    Add(name, new SqlDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                // AzureSynapse is served by SqlDatabase, the same class as SqlServer.
                case DatabaseType_Connection.AzureSynapse:
                    Add(name, new SqlDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.Oracle:
                    Add(name, new OracleDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.ODBC:
                    Add(name, new OdbcDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.PostgreSql:
                    Add(name, new PostgresDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.OLEDB:
                    Add(name, new OledbDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.Snowflake:
                    Add(name, new SnowFlakeDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                // Values without a case here throw NotImplementedException and nothing is added.
                default:
                    throw new NotImplementedException("Database Type:  " + databaseType.ToString() + " is not implemented.");
            }
        }
        /// <summary>
        /// Method used to Add the database connectionName, using the connectionStrings And also passing the connectionTimeOut and commandTimeOut
        /// And fetchCount and finally the Type of the Database
        /// </summary>
        public void Add(string name, string connectionString, DatabaseType databaseType, bool isSysDba, int connectionTimeout, int commandTimeout, int fetchRowCount)
        {
            // Unlike the first overload, isSysDba is forwarded to the Oracle and Firebird
            // constructors; the other types are built exactly as in the overload without it.
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    Add(name, new SqlDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.Oracle:
                    Add(name, new OracleDatabase(name, connectionString, connectionTimeout, commandTimeout, isSysDba, fetchRowCount));
                    break;
                case DatabaseType.Firebird:
                    Add(name, new FirebirdDatabase(name, connectionString, connectionTimeout, commandTimeout, isSysDba, fetchRowCount));
                    break;
                case DatabaseType.FirebirdLocal:
                    Add(name, new FirebirdDatabase(name, connectionString, connectionTimeout, commandTimeout, isSysDba, fetchRowCount));
                    break;
                case DatabaseType.ODBC:
                    Add(name, new OdbcDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.PostgreSql:
                    Add(name, new PostgresDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.OLEDB:
                    Add(name, new OledbDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType.Snowflake:
                    Add(name, new SnowFlakeDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                default:
                    throw new NotImplementedException("Database Type:  " + databaseType.ToString() + " is not implemented.");
            }
        }
        /// <summary>
        /// Method used to Add the database connectionName, using the connectionStrings And also passing the connectionTimeOut and commandTimeOut
        /// And fetchCount and finally the Type of the Database
        /// </summary>
        public void Add(string name, string connectionString, DatabaseType_Connection databaseType, bool isSysDba, int connectionTimeout, int commandTimeout, int fetchRowCount, bool is_DBModel)
        {
            // This variant has cases only for SqlServer, Oracle, ODBC, OLEDB and Snowflake.
            // PostgreSql, AzureSynapse and any other value reach the default and throw, even
            // though the DatabaseType_Connection overload without isSysDba accepts PostgreSql and
            // AzureSynapse.
            switch (databaseType)
            {
                case DatabaseType_Connection.SqlServer:
                    Add(name, new SqlDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.Oracle:
                    // In this overload isSysDba reaches only the Oracle constructor.
                    Add(name, new OracleDatabase(name, connectionString, connectionTimeout, commandTimeout, isSysDba, fetchRowCount));
                    break;
                case DatabaseType_Connection.ODBC:
                    Add(name, new OdbcDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.OLEDB:
                    Add(name, new OledbDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                case DatabaseType_Connection.Snowflake:
                    Add(name, new SnowFlakeDatabase(name, connectionString, connectionTimeout, commandTimeout, fetchRowCount));
                    break;
                default:
                    throw new NotImplementedException("Database Type:  " + databaseType.ToString() + " is not implemented.");
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Method to Close the Database
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
