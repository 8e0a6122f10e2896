/*
 * Holds one named database connection setting for several providers and derives the provider type
 * from the concrete connection string builder it holds. The constructors that take a DatabaseType
 * build the matching provider builder and parse the connection string into it. They then assign it
 * through ConnectionStringBuilder, whose setter recomputes DatabaseType from the builder's type
 * name, and finally push the connection timeout into that builder. ConnectionString and all the
 * typed builder properties read and write that one shared builder, so a change through any of them
 * is seen by the others. Dialect-specific SQL text and schema checks come from subclasses through
 * the abstract members, and command creation is handed to DB.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Data.OleDb;
using System.Data.Odbc;

using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using TypeHelper = Selvivik.Entities.TypeHelper;

using Devart.Data.Oracle;
using FirebirdSql.Data.FirebirdClient;
using Npgsql;
using Snowflake.Data.Client;

namespace Selvivik.Common.Data
{
    /// <summary>
    /// This class is abstract class of all the datbases classes which have unique behaviours of databases like connection String.
    /// Each database follows their own construction of the connectionString  
    /// </summary>
    public abstract partial class Database : System.IDisposable
    {
        /// <summary>
        /// Set only by constructors and exposed read-only through Name; DatabaseCollection stores
        /// each instance under this same string.
        /// </summary>
        string _name = string.Empty;
        /// <summary>
        /// Overwritten by the ConnectionStringBuilder setter whenever a builder is assigned, so it
        /// follows the builder's type rather than a value passed in separately.
        /// </summary>
        DatabaseType _databaseType = DatabaseType.SqlServer;

        /// <summary>
        /// get the name of the database connection
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// get or set Connection string
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // The text is whatever the builder renders, so keys written later, such as Connect
                // Timeout from ConnectionTimeout, show up in it.
                return ConnectionStringBuilder.ConnectionString;
            }
            set
            {
                // Setting the text re-parses it into the same builder object; DatabaseType is not
                // recomputed because the builder's type does not change.
                ConnectionStringBuilder.ConnectionString = value;
            }
        }

        private DbConnectionStringBuilder _connectionStringBuilder;
        /// <summary>
        /// get or set ConnectionStringBuilder
        /// </summary>
        public System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder
        {

            get { return _connectionStringBuilder; }
            set
            {
                _connectionStringBuilder = value;

                // Reset before the name checks: when no name matches, the new builder is already
                // stored and DatabaseType is left Unknown when the exception below is thrown.
                _databaseType = DatabaseType.Unknown;

                // Matching is on the type's simple name and is case-sensitive:
                // NpgsqlConnectionStringBuilder ends in lower-case sqlConnectionStringBuilder, so
                // it fails this test and reaches the Npgsql check. A null value is stored first
                // and then throws here when GetType is called.
                if (value.GetType().Name.EndsWith("SqlConnectionStringBuilder"))
                    _databaseType = DatabaseType.SqlServer;
                else if (value.GetType().Name.EndsWith("OracleConnectionStringBuilder"))
                    _databaseType = DatabaseType.Oracle;
                else if (value.GetType().Name.EndsWith("OleDbConnectionStringBuilder"))
                    _databaseType = DatabaseType.OLEDB;
                else if (value.GetType().Name.EndsWith("OdbcConnectionStringBuilder"))
                    _databaseType = DatabaseType.ODBC;
                else if (value.GetType().Name.Contains("FbConnectionStringBuilder"))
                    _databaseType = DatabaseType.Firebird;
                else if (value.GetType().Name.Contains("NpgsqlConnectionStringBuilder"))
                    _databaseType = DatabaseType.PostgreSql;
                else if (value.GetType().Name.Contains("SnowflakeDbConnectionStringBuilder"))
                    _databaseType = DatabaseType.Snowflake;
                else
                    throw new System.Exception("Unsupported database type in DB.ConnectionStringBuilder:  " + value.GetType().Name);
            }
        }
        /// <summary>
        /// get or set Sql connection string
        /// </summary>
        public System.Data.SqlClient.SqlConnectionStringBuilder SqlConnectionStringBuilder
        {
            get
            {
                // Each typed getter is a plain cast of the shared builder and throws
                // InvalidCastException when the stored builder belongs to another provider; each
                // setter goes through ConnectionStringBuilder so DatabaseType is recomputed.
                return (SqlConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }
        /// <summary>
        /// get or set Oracle Connection String
        /// </summary>
        public OracleConnectionStringBuilder OracleConnectionStringBuilder
        {
            get
            {
                return (OracleConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }

        /// <summary>
        /// get or set Oledb conenction String
        /// </summary>
        public OleDbConnectionStringBuilder OleDbConnectionStringBuilder
        {
            get
            {
                return (OleDbConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }

        /// <summary>
        /// get or set Odbc connection string
        /// </summary>
        public OdbcConnectionStringBuilder OdbcConnectionStringBuilder
        {
            get
            {
                return (OdbcConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }
        /// <summary>
        /// get or set Firebird connection string
        /// </summary>
        public OdbcConnectionStringBuilder FirebirdConnectionStringBuilder
        {
            get
            {
                return (OdbcConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }

        /// <summary>
        /// Typed access to a Snowflake builder: it casts on read and reclassifies through
        /// ConnectionStringBuilder on write, like the other typed properties.
        /// </summary>
        public SnowflakeDbConnectionStringBuilder SnowflakeDbConnectionStringBuilder
        {
            get
            {
                return (SnowflakeDbConnectionStringBuilder)this.ConnectionStringBuilder;
            }
            set
            {
                this.ConnectionStringBuilder = value;
            }
        }
        /// <summary>
        /// Fetching the databaseType
        /// </summary>
        public DatabaseType DatabaseType
        {
            get { return _databaseType; }
        }

        /// <summary>
        /// This default of 3600 is returned when the builder has no Connect Timeout key, and it is
        /// also what OLEDB instances keep, since their constructor path skips the setter.
        /// </summary>
        int _connectionTimeout = 60 * 60; //60 minutes
        /// <summary>
        /// Fetching and setting the Connection Time out
        /// </summary>
        public int ConnectionTimeout 
        {
            get 
            {
                // When the builder has the key, its value wins over the field and also overwrites
                // it, so a timeout written into the connection string text is what the getter
                // returns.
                if (ConnectionStringBuilder.ContainsKey("Connect Timeout"))
                {
                    _connectionTimeout = TypeHelper.ToInt(ConnectionStringBuilder["Connect Timeout"]);
                }
                return _connectionTimeout;
            }
            set
            {
                // Zero passes the check; only negative values are rejected, and this happens
                // before anything is stored.
                if (value < 0)
                    throw new ArgumentException("ConnectionTimeout can not be less than zero.");
                _connectionTimeout = value; 
                switch (DatabaseType)
                {
                    // For Oracle the builder is left untouched and the field becomes 0 whatever
                    // value was given; the getter can still report a Connect Timeout key if the
                    // builder contains one.
                    case DatabaseType.Oracle:
                        _connectionTimeout = 0; 
                        break;
                    // For PostgreSQL the value goes under the Timeout key; for example, 30 stores
                    // the string "30" in the builder.
                    case DatabaseType.PostgreSql:
                        ConnectionStringBuilder["Timeout"] = "" + value.ToString();
                        break;
                    // Every other type, including SQL Server, ODBC, Firebird and Snowflake, gets a
                    // Connect Timeout key; the field also keeps the value for the getter's
                    // fallback.
                    default:
                        ConnectionStringBuilder["Connect Timeout"] = "" + value.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// The default of 3600 matches the default that the shorter constructors pass along.
        /// </summary>
        int _commandTimeout = 60 * 60; //60 minutes
        /// <summary>
        /// Setting and Getting the command time out
        /// </summary>
        public int CommandTimeout
        {
            get { return _commandTimeout; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("CommandTimeout can not be less than zero.");
                _commandTimeout = value;
            }
        }

        /// <summary>
        /// Not validated: the setter accepts zero or negative values as given.
        /// </summary>
        int _fetchRowCount = 100*1000; // 100,000 ; big enough but not too big
        /// <summary>
        /// Getting of Setting the Fetchrow count
        /// </summary>
        public int FetchRowCount
        {
            get { return _fetchRowCount; }
            set { _fetchRowCount = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name)
            : this(name, string.Empty)
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name, string connectionString)
            : this(name, connectionString, DatabaseType.SqlServer)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name, DbConnectionStringBuilder connectionStringBuilder)
        {
            // This constructor keeps the builder's own settings: the timeouts and fetch count keep
            // their defaults, IsSysDBA stays false, and nothing is written into the builder.
            _name = name;
            this.ConnectionStringBuilder = connectionStringBuilder;
        }
        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name, string connectionString, DatabaseType databaseType)
            : this(name, connectionString, databaseType, 60 * 60, 60 * 60, 100 * 1000)
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name, string connectionString, DatabaseType databaseType, int connectionTimeout, int commandTimeout, int fetchRowCount)
            : this(name, connectionString, databaseType, connectionTimeout, commandTimeout, false, fetchRowCount)
        {
        }

        /// <summary>
        /// Set from an argument only by the seven-argument constructor; the other constructors pass
        /// or leave false. For Oracle it switches the builder to SysDba connect mode at
        /// construction, and changing it later does not touch the builder.
        /// </summary>
        public bool IsSysDBA { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        protected Database(string name, string connectionString, DatabaseType databaseType, int connectionTimeout, int commandTimeout, bool isSysDba, int fetchRowCount)
        {
            _name = name;
            // Provisional: the assignment to ConnectionStringBuilder after the switch recomputes
            // it from the builder's type.
            _databaseType = databaseType;
            IsSysDBA = isSysDba;
            DbConnectionStringBuilder connectionStringBuilder = null;

            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    {
                        // Each branch creates an empty builder of the provider's type and then
                        // parses the given text into it; an empty string yields a builder with no
                        // keys.
                        connectionStringBuilder = new SqlConnectionStringBuilder("");
                        // After parsing, NetworkLibrary is forced to dbmssocn (the TCP/IP
                        // library), which overrides any network library key in the given text.
                        connectionStringBuilder.ConnectionString = connectionString;
                        ((SqlConnectionStringBuilder)connectionStringBuilder).NetworkLibrary = "dbmssocn";
                    }
                    break;

                case DatabaseType.Oracle:
                    {
                        connectionStringBuilder = new OracleConnectionStringBuilder("");
                        connectionStringBuilder.ConnectionString = connectionString;

                        // SysDba connect mode is applied only in the Oracle branch; the other
                        // types ignore isSysDba.
                        if (isSysDba)
                        {
                            ((OracleConnectionStringBuilder)connectionStringBuilder).ConnectMode = Devart.Data.Oracle.OracleConnectMode.SysDba;
                        }
                    }
                    break;


                case DatabaseType.OLEDB:
                    {
                        connectionStringBuilder = new OleDbConnectionStringBuilder("");
                        connectionStringBuilder.ConnectionString = connectionString;
                    }
                    break;

                case DatabaseType.ODBC:
                    {
                        connectionStringBuilder = new OdbcConnectionStringBuilder("");
                        connectionStringBuilder.ConnectionString = connectionString;
                    }
                    break;

                case DatabaseType.Firebird:
                    {
                        connectionStringBuilder = new FbConnectionStringBuilder("");
                        connectionStringBuilder.ConnectionString = connectionString;
                    }
                    break;
                case DatabaseType.PostgreSql:
                    {
                        connectionStringBuilder = new NpgsqlConnectionStringBuilder("");
                        connectionStringBuilder.ConnectionString = connectionString;
                    }
                    break;
                case DatabaseType.Snowflake:
                    {
                        // The Snowflake builder is created with its parameterless constructor and
                        // then parsed like the others.
                        connectionStringBuilder = new SnowflakeDbConnectionStringBuilder();
                        connectionStringBuilder.ConnectionString = connectionString;
                    }
                    break;

                default:
                    // Types without a branch here, such as FirebirdLocal or Unknown, are rejected
                    // before any builder is stored.
                    throw new Exception("Unsupported database type in DB.Database:  " + databaseType.ToString());
            }

            // This must come before ConnectionTimeout, because the timeout setter switches on
            // DatabaseType and writes into this builder.
            this.ConnectionStringBuilder = connectionStringBuilder;
            // For OLEDB the given connectionTimeout is not applied: the field keeps 3600 and no
            // timeout key is added to the builder.
            if (databaseType != DatabaseType.OLEDB)             
                ConnectionTimeout = connectionTimeout;
            // Written to the fields directly, so the CommandTimeout setter's negative check does
            // not run here and a negative commandTimeout is kept.
            _commandTimeout = commandTimeout;
            _fetchRowCount = fetchRowCount;
        }

        /// <summary>
        /// To Get the current Date from the Database
        /// </summary>
        public abstract DateTime GetCurrentDate();
        /// <summary>
        /// Date parse according to the database
        /// </summary>
        public abstract string SqlDate(DateTime date);
        /// <summary>
        /// Date Time Stamp parse according to the database
        /// </summary>
        public abstract string SqlTimeStamp(DateTime date);

        /// <summary>
        /// Character Escaping function
        /// </summary>
        public abstract string EscapeIdentifier(string identifier);

        /// <summary>
        /// Substring Function of the database
        /// </summary>
        public abstract string SubstringFunction { get; }
        /// <summary>
        /// Current Date Function of the Database
        /// </summary>
        public abstract string CurrentDateFunction { get; }
        
        /// <summary>
        /// Is Table or not
        /// </summary>
        public abstract bool IsTable(string schemaName, string tableName);
        /// <summary>
        /// Is Column or not
        /// </summary>
        public abstract bool IsColumn(string schemaName, string tableName, string columnName);
        /// <summary>
        /// A command that calls the stored procedure on this database (as DB.CreateProcedure)
        /// </summary>
        public DbCommand CreateProcedure(string storedProcedureName)
        {
            return DB.CreateProcedure(this, storedProcedureName);
        }
        /// <summary>
        /// Runs the command and reads its whole result into a table of that name (as DB.CreateCachedDataSet)
        /// </summary>
        public System.Data.DataSet CreateCachedDataSet(DbCommand command, string tableName)
        {
            return DB.CreateCachedDataSet(command, tableName);
        }
        #region IDisposable
        /// <summary>
        /// Disposing changes neither the builder nor any setting.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
