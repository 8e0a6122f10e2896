/*
 * Registers named database connections in a shared, lock-guarded collection and copies DataTable
 * rows into those databases. Each AddDatabase overload first builds an Oracle connection string,
 * chosen by the SID or service flag and the driver type. It then replaces that string when the
 * database type has its own branch, and stores the result under the display name, replacing any
 * earlier entry. The bulk upload entry points pick a routine per database type. The PostgreSQL
 * path registers the repository again before every copy, looks it up through Databases, and
 * retries a failed copy up to two times on a new connection. Templates and the connection timeout
 * come from ConfigSharedData settings, and the timeout is held in a static field shared by all
 * overloads.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Reflection;


namespace Selvivik.Data
{
   public static partial class DBManager
    {
        /// <summary>
        /// Shared registry that the bulk copy methods read after AddDatabase has filled it. The
        /// getter returns the collection object itself, so callers see later additions and
        /// removals.
        /// </summary>
        public static Selvivik.Common.Data.DatabaseCollection Databases
        {
            get
            {
                return _databases;
            }
        }


        /// <summary>
        /// Entry point for any Repository. Objects whose runtime type is exactly DBModel,
        /// WorkschemaModel or ETLDBModel go to the DBModel overload through an as-cast, with true
        /// for is_DBModel. Because the test compares exact types, a further subclass of those types
        /// falls through to the Repository logic below.
        /// </summary>
        public static void AddDatabase(Selvivik.Entities.Repository repository)                   
        {
            if (repository.GetType() == typeof(Selvivik.Entities.DBModel) || repository.GetType() == typeof(Selvivik.Entities.WorkschemaModel) || repository.GetType() == typeof(Selvivik.Entities.ETLDBModel))
            {
                AddDatabase(repository as Selvivik.Entities.DBModel, true);
                // Returning here keeps the Repository logic from registering the same name a
                // second time.
                return;
            }
            // All reads and writes of _databases and connectionTimeout happen under lockThis, so
            // the remove-then-add pair for one display name can't interleave with another thread's
            // registration.
            lock (lockThis)
            {
                // An empty or null display name registers nothing and leaves both the collection
                // and the timeout unchanged.
                if (!string.IsNullOrEmpty(repository.Display_name))
                {
                    // Removing first lets a repeated call with the same display name replace the
                    // stored connection string, since the new values are then added under that
                    // name.
                    if (_databases.ContainsKey(repository.Display_name))
                    {
                        _databases.Remove(repository.Display_name);
                    }

                    // This overload reads the timeout for every type before branching.
                    // Convert.ToInt32 throws on a non-numeric setting, and that exception leaves
                    // the method after the old entry for this name has already been removed.
                    string dBConnectionTimeout = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DBConnectionTimeout"].ToString();

                    int connectionTimeout = Convert.ToInt32(dBConnectionTimeout);

                    // The parsed value is kept in the static field, which the other two overloads
                    // pass to Add even on paths where they don't read the setting themselves.
                    DBManager.connectionTimeout = connectionTimeout;
                    
                    string connectionString = string.Empty;

                    // The Oracle string is built for every type, and SID_IsSelected is checked
                    // before Service_IsSelected, so with both flags set the SID form wins. Later
                    // type branches overwrite the string, so only types with no branch below keep
                    // it.
                    if (repository.SID_IsSelected)
                    {
                        if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface )
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                        }                        
                        else if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            // Autonomous connections take their template from config rather than a
                            // class constant and fill only three slots: user name, password and
                            // SID, with no host or port. The same setting key serves the service
                            // branch as well.
                            string connectionTemplate_OracleCloudWallet_SID = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_SID, repository.UserName, repository.Password, repository.SID);
                        }                        
                        else
                        {
                            // Any other driver type uses the constant SID template, with slots in
                            // the order user name, password, host, SID, port.
                            connectionString = string.Format(DBManager.connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                        }
                        
                    }
                    else if (repository.Service_IsSelected)
                    {
                        if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface)
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
                        }                        
                        else if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            string connectionTemplate_OracleCloudWallet_Service = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_Service, repository.UserName, repository.Password, repository.Service_Name);
                        }
                        else
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
                        }
                    }
                    else
                    {
                        // With neither flag set, the SID template is still used; a null SID
                        // becomes an empty slot, since string.Format writes null arguments as
                        // empty text.
                        connectionString = string.Format(DBManager.connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                    }

                    // The PostgreSQL template gets host, port, database, user name and password as
                    // slots 0 to 4, discarding the Oracle string built above.
                    if (repository.DBType == Selvivik.Entities.SupportedDBType.PostgreSql)
                    {
                        string connectionTemplate_Pgsql = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Postgres_ConnectionString_Template"].ToString();

                        connectionString = string.Format(connectionTemplate_Pgsql, repository.Host, repository.Port, repository.Database, repository.UserName, repository.Password);

                        // The SSL suffix, and with it AdditionalParameters, is added only when the
                        // mode isn't Disable. Nothing is inserted between the template text and
                        // the suffix. For a description of Require and AdditionalParameters of
                        // "Pooling=false;", the text "SSL Mode=Require;Pooling=false;" is
                        // appended.
                        if (repository.SSLMode != Selvivik.Entities.DBSSLMode.Disable)
                        {
                            string SSLModeName = Selvivik.Common.Helper.EnumHelper.GetEnumDescription(repository.SSLMode);

                            connectionString += string.Format("SSL Mode={0};{1}", SSLModeName, repository.AdditionalParameters);
                        }                        
                    }
                    else if(repository.DBType == Selvivik.Entities.SupportedDBType.SnowFlake)
                    {
                        string snowflake_connectionTemplate = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["snowflake_connectionTemplate"].ToString();
                        // Slot 8 is the text before the first dot of Host. For a host of
                        // "acct.region.cloud" it is "acct"; a host with no dot yields the whole
                        // host, and a null host throws here.
                        connectionString = string.Format(snowflake_connectionTemplate, repository.UserName, repository.Password, repository.Host, repository.Port, repository.SnowFlakeRoleType, repository.Driver, repository.Database, repository.Owner_Name, repository.Host.Split('.')[0]);
                    }
                    else if (repository.DBType == Selvivik.Entities.SupportedDBType.Firebird || repository.DBType == Selvivik.Entities.SupportedDBType.FirebirdLocal)
                    {
                        // Both Firebird kinds share one builder, which works from the whole
                        // repository.
                        connectionString = GetFbConnectionString(repository);                       
                    } else if( repository.DBType == Selvivik.Entities.SupportedDBType.SqlServer)
                    {
                        connectionString = GetSqlConnectionString(repository);
                    }   

                    // The collection is created just before the first Add if it is still missing.
                    if (_databases == null)
                    {
                        _databases = new Selvivik.Common.Data.DatabaseCollection();
                    }
                    // The entry is keyed by display name and carries the database type; the
                    // timeout goes into two argument positions, followed by the constant 1000.
                    _databases.Add(repository.Display_name, connectionString, repository.DBType,
                        connectionTimeout, connectionTimeout, 1000);

                }
            }
        }

       /// <summary>
       /// Builds the same kind of string for a DBModel, branching on DBType_Connection instead of
       /// DBType. Unlike the Repository overload, it reads the timeout setting only for PostgreSQL;
       /// every other type is added with whatever value the static field holds from an earlier
       /// registration.
       /// </summary>
       public static void AddDatabase(Selvivik.Entities.DBModel DbConnectionModel, bool is_DBModel)                   
        {         
            lock (lockThis)
            {
                if (!string.IsNullOrEmpty(DbConnectionModel.Display_name))
                {
                    if (_databases.ContainsKey(DbConnectionModel.Display_name))
                    {
                        _databases.Remove(DbConnectionModel.Display_name);
                    }

                    string connectionString = string.Empty;

                    // Oracle selection works as in the Repository overload: SID first, then
                    // service, then the SID template as the fallback.
                    if (DbConnectionModel.SID_IsSelected)
                    {
                        if (DbConnectionModel.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface)
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_SID, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.SID, DbConnectionModel.Port);
                        }
                        else if (DbConnectionModel.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            string connectionTemplate_OracleCloudWallet_SID = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_SID, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.SID);
                        }
                        else
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_SID, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.SID, DbConnectionModel.Port);
                        }
                    }                    
                    else if (DbConnectionModel.Service_IsSelected)
                    {
                        if (DbConnectionModel.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface)
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_Service, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.Service_Name, DbConnectionModel.Port);
                        }
                        else if (DbConnectionModel.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            string connectionTemplate_OracleCloudWallet_Service = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_Service, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Service_Name);
                        }
                        else
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_Service, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.Service_Name, DbConnectionModel.Port);
                        }
                    }
                    else
                    {
                        connectionString = string.Format(DBManager.connectionTemplate_SID, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.SID, DbConnectionModel.Port);
                    }

                    if (DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.PostgreSql)
                    {
                        string connectionTemplate_Pgsql = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Postgres_ConnectionString_Template"].ToString();

                        connectionString = string.Format(connectionTemplate_Pgsql, DbConnectionModel.Host, DbConnectionModel.Port, DbConnectionModel.Database, DbConnectionModel.UserName, DbConnectionModel.Password);

                        if (DbConnectionModel.SSLMode != Selvivik.Entities.DBSSLMode.Disable)
                        {
                            string SSLModeName = Selvivik.Common.Helper.EnumHelper.GetEnumDescription(DbConnectionModel.SSLMode);

                            connectionString += string.Format("SSL Mode={0};{1}", SSLModeName, DbConnectionModel.AdditionalParameters);
                        }

                        // In this overload, only the PostgreSQL branch refreshes the shared
                        // timeout, and it does so after the string is built.
                        string dBConnectionTimeout = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DBConnectionTimeout"].ToString();

                        int connectionTimeout = Convert.ToInt32(dBConnectionTimeout);

                        DBManager.connectionTimeout = connectionTimeout;
                    }
                    else if (DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.SnowFlake)
                    {
                        string snowflake_connectionTemplate = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["snowflake_connectionTemplate"].ToString();
                        // As in the Repository overload, slot 8 is the part of Host before its
                        // first dot, and a null Host throws.
                        connectionString = string.Format(snowflake_connectionTemplate, DbConnectionModel.UserName, DbConnectionModel.Password, DbConnectionModel.Host, DbConnectionModel.Port, DbConnectionModel.SnowFlakeRoleType, DbConnectionModel.Driver, DbConnectionModel.Database, DbConnectionModel.Owner_Name, DbConnectionModel.Host.Split('.')[0]);
                    }
                    else if(DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.SqlServer)
                    {
                        connectionString = GetSqlConnectionString(DbConnectionModel);
                    }
                    else if(DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.AzureSynapse)
                    {
                        connectionString = GetAzureSynapseConnectionString(DbConnectionModel);
                    }
                    // ODBC and OLEDB are tested with separate ifs after the chain, and each
                    // replaces the string when it matches.
                    if(DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.ODBC)
                    {
                        connectionString = GetOdbcConnectionString(DbConnectionModel);
                    }
                    if (DbConnectionModel.DBType_Connection == Selvivik.Entities.SupportedDBType_Connection.OLEDB)
                    {
                        connectionString = GetOledbConnectionString(DbConnectionModel);
                    }

                    if(_databases == null)
                    {
                        _databases = new Selvivik.Common.Data.DatabaseCollection();
                    }
                    // The caller's flag is stored with the entry; the Repository overload always
                    // forwards true.
                    _databases.Add(DbConnectionModel.Display_name, connectionString, DbConnectionModel.DBType_Connection,
                         connectionTimeout, connectionTimeout, 1000, is_DBModel);
                    
                }
            }
        }

        /// <summary>
        /// Variant of the Repository overload whose bool parameter is not read in the body.
        /// Choosing it changes the behaviour in three ways. Firebird strings come from
        /// GetFbConnectionStringExecutableDirectory. The DBModel redirect and the up-front timeout
        /// read are skipped, so only PostgreSQL refreshes the shared timeout. Snowflake has no
        /// branch here and keeps the Oracle string.
        /// </summary>
        public static void AddDatabase(Selvivik.Entities.Repository repository , bool ExecutableDirectory)
        {
            lock (lockThis)
            {
                if (!string.IsNullOrEmpty(repository.Display_name))
                {
                    if (_databases.ContainsKey(repository.Display_name))
                    {
                        _databases.Remove(repository.Display_name);
                    }

                    string connectionString = string.Empty;

                    if (repository.SID_IsSelected)
                    {
                        if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface)
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                        }
                        else if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            string connectionTemplate_OracleCloudWallet_SID= Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_SID, repository.UserName, repository.Password, repository.SID);
                        }
                        else
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                        }
                    }
                    else if (repository.Service_IsSelected)
                    {
                        if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Oracle_Call_Interface)
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_OCI_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
                        }
                        else if (repository.OracleDriverType == Selvivik.Entities.OracleDriverType.Autonomous)
                        {
                            string connectionTemplate_OracleCloudWallet_Service = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                            connectionString = string.Format(connectionTemplate_OracleCloudWallet_Service, repository.UserName, repository.Password, repository.Service_Name);
                        }
                        else
                        {
                            connectionString = string.Format(DBManager.connectionTemplate_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
                        }
                    }
                    else
                    {
                        connectionString = string.Format(DBManager.connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                    }

                    if (repository.DBType == Selvivik.Entities.SupportedDBType.PostgreSql)
                    {
                        string connectionTemplate_Pgsql = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Postgres_ConnectionString_Template"].ToString();

                        connectionString = string.Format(connectionTemplate_Pgsql, repository.Host, repository.Port, repository.Database, repository.UserName, repository.Password);

                        if (repository.SSLMode != Selvivik.Entities.DBSSLMode.Disable)
                        {
                            string SSLModeName = Selvivik.Common.Helper.EnumHelper.GetEnumDescription(repository.SSLMode);

                            connectionString += string.Format("SSL Mode={0};{1}", SSLModeName, repository.AdditionalParameters);
                        }

                        // The setting is parsed and stored only for PostgreSQL; a non-numeric
                        // value throws after the old entry has been removed.
                        string connectionTimeoutValue = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DBConnectionTimeout"].ToString();

                        int connectionTimeoutParsedValue = Convert.ToInt32(connectionTimeoutValue);

                        DBManager.connectionTimeout = connectionTimeoutParsedValue;
                    }
                    else if (repository.DBType == Selvivik.Entities.SupportedDBType.Firebird || repository.DBType == Selvivik.Entities.SupportedDBType.FirebirdLocal)
                    {
                        connectionString = GetFbConnectionStringExecutableDirectory(repository);
                    }
                    // SQL Server is tested with a separate if after the chain and replaces the
                    // Oracle string built above.
                    if (repository.DBType == Selvivik.Entities.SupportedDBType.SqlServer)
                    {
                        connectionString = GetSqlConnectionString(repository);
                    }

                    if (_databases == null)
                    {
                        _databases = new Selvivik.Common.Data.DatabaseCollection();
                    }
                    _databases.Add(repository.Display_name, connectionString, repository.DBType,
                        connectionTimeout, connectionTimeout, 1000);

                }
            }
        }

#region BULK UPLOAD
        /// <summary>
        /// Dispatches on DBType. The two ids reach only the Firebird routine, and the column type
        /// map reaches only the PostgreSQL copy. Snowflake and Azure Synapse return without
        /// writing, as does any type with no case in the switch.
        /// </summary>
        public static void BulkUploadData(Entities.Repository repository, DataTable tableData, string tableName, int testCase_Id, int testPlan_Id, Dictionary<string, string> columnsWithDatatypes)
        {
            switch (repository.DBType)
            {
                case Entities.SupportedDBType.SqlServer:
                    SQLServerBulkUpload(repository, tableData, tableName);
                    break;
                case Entities.SupportedDBType.Oracle:
                    OracleBulkUpload(repository, tableData, tableName);
                    break;
                case Entities.SupportedDBType.Firebird:
                case Entities.SupportedDBType.FirebirdLocal:
                    // Both Firebird kinds go to SQLiteBulkUpload, which is the only branch here
                    // that receives the test case and test plan ids.
                    SQLiteBulkUpload(repository, tableData, tableName, testCase_Id, testPlan_Id);
                    break;
                case Entities.SupportedDBType.PostgreSql:
                    PgsqlBulkCopy(repository, tableName, tableData, columnsWithDatatypes);
                    break;
                case Entities.SupportedDBType.SnowFlake: 
                case Entities.SupportedDBType.AzureSynapse: 
                    break;
            }
        }
        /// <summary>
        /// Workschema counterpart, switched on DBType_Connection. It has no Firebird case, so no
        /// branch uses the two ids; Snowflake, Azure Synapse and any type without a case write
        /// nothing.
        /// </summary>
        public static void BulkUploadData(Entities.WorkschemaModel  workschema, DataTable tableData, string tableName, int testCase_Id, int testPlan_Id, Dictionary<string, string> columnsWithDatatypes)
        {
            switch( workschema.DBType_Connection)
            {
                case Entities.SupportedDBType_Connection.SqlServer:
                    SQLServerBulkUpload(workschema, tableData, tableName);
                    break;
                case Entities.SupportedDBType_Connection.Oracle:
                    OracleBulkUpload(workschema, tableData, tableName);
                    break;
                case Entities.SupportedDBType_Connection.PostgreSql:
                    PgsqlBulkCopy(workschema, tableName, tableData, columnsWithDatatypes);
                    break;
                case Entities.SupportedDBType_Connection.SnowFlake:
                case Entities.SupportedDBType_Connection.AzureSynapse:                    
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Copies a DataTable into a PostgreSQL table through serializeDataTable. A null table
        /// returns before any registration. The repository is registered again on each call, so the
        /// copy uses settings built from its current values, and the entry is then fetched by
        /// display name.
        /// </summary>
        public static void PgsqlBulkCopy(Selvivik.Entities.Repository repository,
            string tableName, DataTable data, Dictionary<string, string> columnsDatatypesList)
        {
            if (data == null) return;
            AddDatabase(repository);
            Selvivik.Common.Data.Database database = Databases[repository.Display_name];

            // The connection is opened only if it is closed, so a connection that comes back
            // already open is used as it is.
            using (var conn = Selvivik.Common.Data.DB.CreateConnection(database))
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                using (DbCommand cmd = conn.CreateCommand())
                {
                    // Column names are taken in the DataTable's column order and handed to
                    // serializeDataTable together with the name-to-type map.
                    var columnsToBeApndInTable = data.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).ToArray();

                    // Logs at Debug level the current method and the text of the command created
                    // above; the command is not executed in this method.
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod()}{Environment.NewLine}{cmd.CommandText}");

                    try
                    {
                        // If this single call succeeds, the whole table has been written and no
                        // retry or handler runs.
                        serializeDataTable(conn, data, tableName, columnsToBeApndInTable, columnsDatatypesList);
                    }
                    catch (Exception e)
                    {
                        // The retry loop and its handlers sit inside the first catch, so the first
                        // error e is never logged on its own. It is dropped if a retry succeeds
                        // and appears only in the wrapped message below. An exception thrown by
                        // the NpgsqlException handler is not caught by the general handler beside
                        // it, so that wrapped error leaves the method without being logged here.
                        try
                        {
                            // After a failed copy, up to two retry passes follow. Each pass waits 4000
                            // ms and then copies the whole table again on a fresh connection.
                            int retryLimit = 2;
                            // With retryLimit 2, attempts 0 and 1 run. A failure on attempt 0 is
                            // logged and the loop continues; a failure on attempt 1 is logged and
                            // rethrown. The worst case adds 8000 ms of sleep before the error
                            // surfaces.
                            for (int attempts = 0; attempts < retryLimit; attempts++)
                            {
                                // The sleep blocks the calling thread, and the first connection,
                                // owned by the outer using, stays open throughout.
                                System.Threading.Thread.Sleep(4000);
                                try
                                {
                                    // Each retry rebuilds the registration and opens its own
                                    // connection instead of reusing conn; break ends the loop at
                                    // the first retry that returns.
                                    PgsqlBulkCopyRetry(repository, tableName, data, columnsDatatypesList);
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // A failed retry is logged and the loop goes on; the error of
                                    // the last retry is passed on to the handlers below.
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                    // On the last attempt the error leaves the loop. A
                                    // NpgsqlException whose base message contains the undo text is
                                    // then swallowed, and the method returns normally although no
                                    // copy completed.
                                    if (attempts == retryLimit - 1)
                                        throw;
                                }
                            }
                        }
                        catch (Npgsql.NpgsqlException e3)
                        {
                            // Ignore exception of type NpgsqlException with message "An exception was thrown from a handler during an export or copy operation. Undo copy on exception."
                            if (!e3.GetBaseException().Message.Contains("Undo copy on exception."))
                                throw new Exception("Failed to cancel copy:" + e3 + " upon failure: " + e);
                        }
                        catch (Exception e4)
                        {
                            // Any other error in the retry block is logged and rethrown.
                            Selvivik.Common.Logging.Logger4Net.WriteException(e4);
                            // A bare throw keeps the stack trace of the retry error that reached
                            // this handler.
                            throw;
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Single copy attempt used by the retry loop. It repeats the registration, connection and
        /// serialization steps of the first attempt, with no retry or handling of its own, so any
        /// failure goes straight back to the loop. A null table returns at once, which the loop
        /// counts as success.
        /// </summary>
        public static void PgsqlBulkCopyRetry(Selvivik.Entities.Repository repository,
            string tableName, DataTable data, Dictionary<string, string> columnsDatatypesList)
        {
            if (data == null) return;
            // Registration runs under the shared lock again, replacing the entry with one rebuilt
            // from the repository's current values.
            AddDatabase(repository);
            Selvivik.Common.Data.Database database = Databases[repository.Display_name];

            using (var conn = Selvivik.Common.Data.DB.CreateConnection(database))
            {
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                using (DbCommand cmd = conn.CreateCommand())
                {
                    var columnsToBeApndInTable = data.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).ToArray();

                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod()}{Environment.NewLine}{cmd.CommandText}");

                    // Rows are written from the same DataTable as in the first attempt, so a retry
                    // sends the whole table again.
                    serializeDataTable(conn, data, tableName,  columnsToBeApndInTable, columnsDatatypesList);
                }
            }
        }
    }
}
