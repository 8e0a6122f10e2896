/*
 * Static ADO.NET helpers that run SQL text and stored procedures against SQL Server, Oracle,
 * Firebird, OLE DB, ODBC, PostgreSQL and Snowflake through one provider-neutral API. A Database
 * object supplies the connection string builder and command timeout. GetFactory turns the
 * builder's type into a provider factory, and GetDatabaseType turns a command's or connection's
 * runtime type name back into a DatabaseType so the switch statements can cast to the provider
 * classes. Methods that take a Database open and close their own connection. Methods that take a
 * DbCommand usually work on one built by CreateProcedure, filled by the SetParameter overloads and
 * finished by ExecuteProcedure, ExecuteFunction, ExecuteReader or CreateDataSet. The Get* readers
 * turn database nulls into defaults such as 0, false or an empty string, and wrap lookup errors
 * with the column name.
 */
using Selvivik.Common.Helper;
using TypeHelper = Selvivik.Entities.TypeHelper;
using Selvivik.Common.Logging;
using Devart.Data.Oracle;
using FirebirdSql.Data.FirebirdClient;
using Npgsql;
using Snowflake.Data.Client;
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using System.Text.RegularExpressions;

namespace Selvivik.Common.Data
{
    /// <summary>
    /// Apart from an empty Dispose, every member is static, so instances carry no state and
    /// disposing one releases nothing.
    /// </summary>
    public class DB : IDisposable
    {
        /// <summary>
        /// Created once when the type initializes and shared by all code in the process; no member
        /// of this class reads or writes it.
        /// </summary>
        public static readonly DatabaseCollection Databases = new DatabaseCollection();

        /// <summary>
        /// Renders the builder to text and follows the string overload, including its rule that the
        /// caller owns the returned reader.
        /// </summary>
        public static DbDataReader CreateReader(Database database, StringBuilder sql)
        {
            return CreateReader(database, sql.ToString());
        }

        /// <summary>
        /// Opens a fresh connection on every call and returns a live reader. Because it executes
        /// with CommandBehavior.CloseConnection, closing or disposing the reader is what closes the
        /// connection, so the caller must always do so. If anything fails before the reader exists,
        /// the command and connection are closed here, the error and SQL are logged, and the
        /// original exception is rethrown.
        /// </summary>
        public static DbDataReader CreateReader(Database database, string sql)
        {
            DbDataReader dataReader = null;
            DbProviderFactory factory = null;
            DbConnection connection = null;
            DbCommand command = null;

            try
            {
                // The trace records the database name, its type and the full SQL before anything
                // is opened, so a failing factory lookup can still be traced.
                Logger.WriteTrace("CreateReader[" + database.Name + ":" + database.DatabaseType + "]:\t" + sql);

                // The factory is chosen from the type of the connection string builder, so one
                // code path serves every supported provider; an unsupported builder type throws
                // here.
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandText = sql;
                command.CommandTimeout = database.CommandTimeout;
                // The connection is opened only after the command is fully set up, and on success
                // it stays open because the reader still needs it.
                connection.Open();
                dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                // Both closes tolerate objects that were never created, because each Close
                // overload swallows its own errors.
                Close(command);
                Close(connection);
                Logger.WriteError("Error in CreateReader:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);

                throw;
            }

            return dataReader;
        }

        /// <summary>
        /// Runs a query on a short-lived connection of its own and returns the filled DataSet. The
        /// DataSet is named tableName plus " DataSet" and its first table is renamed to tableName,
        /// so for "Orders" the set is "Orders DataSet" holding table "Orders". Errors are written
        /// to both loggers and rethrown after the adapter and connection are closed.
        /// </summary>
        public static DataSet CreateDataSet(Database database, string sql, string tableName)
        {
            DataSet dataSet = null;
            DataAdapter adapter = null;
            DbProviderFactory factory = null;
            DbConnection connection = null;

            try
            {
                Logger.WriteTrace("CreateDataSet[" + database.Name + ":" + database.DatabaseType + "]:\t" + sql);
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                connection.Open();
                adapter = GetDataAdapter(connection, sql, database.CommandTimeout);
                dataSet = new DataSet(tableName + " DataSet");
                // Fill loads every result set the SQL returns; only the first table is renamed
                // below.
                adapter.Fill(dataSet);
                // The adapter is disposed as soon as Fill finishes; the catch path disposes it
                // again through Close, which ignores errors.
                adapter.Dispose();
                // If the SQL returns no result set, Tables[0] throws here and the catch path runs,
                // so this overload never returns a DataSet without a first table.
                dataSet.Tables[0].TableName = tableName;
                Close(connection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger.WriteError("Error in CreateDataSet:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);
                Close(adapter);
                Close(connection);
                throw;
            }

            return dataSet;
        }

        /// <summary>
        /// Runs a query inside a caller's transaction, on that transaction's connection, which this
        /// method leaves open. Only SQL Server is handled. Any other type throws
        /// NotImplementedException, which, like every other error here, is logged and not rethrown,
        /// so the caller receives null instead of an exception.
        /// </summary>
        public static DataSet CreateDataSet(Database database, DbTransaction transaction, string sql, string tableName)
        {
            DataSet dataSet = null;
            DataAdapter adapter = null;

            try
            {
                Logger.WriteTrace("CreateDataSet[" + database.Name + ":" + database.DatabaseType + "]:\t" + sql);
                // The adapter is built on the transaction's connection, but its SELECT command
                // still has to be enlisted in the transaction, which the switch below does for SQL
                // Server.
                adapter = GetDataAdapter(transaction.Connection, sql, database.CommandTimeout);

                switch (database.DatabaseType)
                {
                    case DatabaseType.SqlServer:
                        ((SqlDataAdapter)adapter).SelectCommand.Transaction = (SqlTransaction)transaction;
                        break;
                    default:
                        throw new NotImplementedException("Database type " + database.DatabaseType + " is not implemented.");
                }

                dataSet = new DataSet(tableName + " DataSet");
                adapter.Fill(dataSet);
                adapter.Dispose();
                dataSet.Tables[0].TableName = tableName;
            }
            catch (Exception ex)
            {
                Logger.WriteError("Error in CreateDataSet:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);
                Logger4Net.WriteException(ex);
                Close(adapter);
            }

            return dataSet;
        }

        /// <summary>
        /// Executes a statement as part of a caller-owned transaction and returns the provider's
        /// affected-row count; the Database argument supplies only the command timeout. Because the
        /// command carries the transaction, Close(command) disposes it without closing the shared
        /// connection, so commit, rollback and connection cleanup stay with the caller. Failures
        /// are logged and rethrown.
        /// </summary>
        public static int ExecuteNonQuery(Database database, DbTransaction transaction, string sql)
        {
            int intResult = 0;
            DbCommand command = null;

            try
            {
                Logger.WriteTrace("ExecuteNonQuery[" + transaction.Connection.Database + "]:\t" + sql);
                command = transaction.Connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = sql;
                command.CommandTimeout = database.CommandTimeout;
                intResult = command.ExecuteNonQuery();
                Close(command);
            }
            catch (Exception ex)
            {
                Close(command);
                Logger4Net.Write(LogLevel.Error, "Error in ExecuteNonQuery:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);

                throw;
            }

            return intResult;
        }

        /// <summary>
        /// Runs a statement on a connection supplied by the caller, opening it first if needed.
        /// Afterwards it closes and disposes that connection on success and on failure alike, so
        /// the connection cannot be reused. The inner catch logs and rethrows, and the outer catch
        /// logs again and swallows the exception, so a failure shows only as a return value of 0.
        /// timeOut is the command timeout in seconds and defaults to 3600, one hour.
        /// </summary>
        public static int ExecuteNonQuery(DbConnection connection, string sql, int timeOut = 3600)
        {
            int intResult = 0;
            DbCommand command = null;

            try
            {
                try
                {
                    Logger.WriteTrace("ExecuteNonQuery:        " + sql);
                    command = connection.CreateCommand();
                    command.Connection = connection;
                    command.CommandText = sql;
                    command.CommandTimeout = timeOut;
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }

                    intResult = command.ExecuteNonQuery();
                    Close(command);
                    Close(connection);
                }
                catch (Exception ex)
                {
                    Close(command);
                    Close(connection);
                    Logger4Net.Write(LogLevel.Error, "Error in ExecuteNonQuery:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);

                    throw;
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return intResult;
        }

        /// <summary>
        /// Same error handling as the connection overload, but on a connection opened and closed
        /// here with the Database's timeout. A failing statement is logged twice and returns 0, so
        /// the return value alone does not tell a failure from a statement that affected no rows.
        /// </summary>
        public static int ExecuteNonQuery(Database database, string sql)
        {
            int intResult = 0;
            DbProviderFactory factory = null;
            DbConnection connection = null;
            DbCommand command = null;

            try
            {
                try
                {
                    Logger.WriteTrace("ExecuteNonQuery[" + database.Name + ":" + database.DatabaseType + "]:\t" + sql);
                    factory = GetFactory(database.ConnectionStringBuilder);
                    connection = factory.CreateConnection();
                    connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                    command = factory.CreateCommand();
                    command.Connection = connection;
                    command.CommandText = sql;
                    command.CommandTimeout = database.CommandTimeout;
                    connection.Open();
                    intResult = command.ExecuteNonQuery();
                    Close(command);
                    Close(connection);
                }
                catch (Exception ex)
                {
                    Close(command);
                    Close(connection);
                    Logger4Net.Write(LogLevel.Error, "Error in ExecuteNonQuery:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);

                    throw;
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return intResult;
        }

        /// <summary>
        /// Wraps ExecuteScalar so failures come back as data instead of exceptions: on failure
        /// Success is false, Message holds only the exception message, Exception holds the
        /// exception itself, and Result is not assigned.
        /// </summary>
        public static DataResult ExecuteScalarWithResult(Database database, string sql)
        {
            DataResult result = new DataResult();

            try
            {
                result.Result = ExecuteScalar(database, sql);
                result.Success = true;
                result.Message = string.Empty;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                result.Exception = ex;
            }

            return result;
        }

        /// <summary>
        /// Returns the first column of the first row, on a connection of its own. The initial 0 is
        /// replaced on success by whatever the provider returns, which in ADO.NET is null when the
        /// query yields no rows and DBNull.Value when that cell is null. On failure the command and
        /// connection are closed, the SQL is logged and the exception is rethrown.
        /// </summary>
        public static object ExecuteScalar(Database database, string sql)
        {
            object returnValue = 0;
            DbProviderFactory factory = null;
            DbConnection connection = null;
            DbCommand command = null;

            try
            {
                Logger.WriteTrace("ExecuteScalar[" + database.Name + ":" + database.DatabaseType + "]:\t" + sql);
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandText = sql;
                command.CommandTimeout = database.CommandTimeout;
                connection.Open();
                returnValue = command.ExecuteScalar();
                Close(command);
                Close(connection);
            }
            catch (Exception ex)
            {
                Close(command);
                Close(connection);
                Logger.WriteError("Error in ExecuteScalar:\t" + ex.Message + Environment.NewLine + "SQL:\t" + sql);

                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Opens a connection only to read the server's version string and parse it with the
        /// System.Version constructor, so "15.00.2000" becomes major 15, minor 0, build 2000. Text
        /// the constructor cannot parse throws; the error is written at trace level only and then
        /// rethrown.
        /// </summary>
        public static Version GetServerVersion(Database database)
        {
            Version version = new Version();
            DbProviderFactory factory = null;
            DbConnection connection = null;

            try
            {
                Logger.WriteTrace("GetServerVersion[" + database.Name + ":" + database.DatabaseType + "]");
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                connection.Open();
                string serverVersion = connection.ServerVersion;
                version = new Version(serverVersion);
                Close(connection);
            }
            catch (Exception ex)
            {
                Close(connection);
                Logger.WriteTrace("Error in GetServerVersion:\t" + ex.Message);

                throw;
            }

            return version;
        }

        /// <summary>
        /// Chooses by the reader's runtime class which GetSchemaTable to call. Only SQL Server,
        /// Oracle and Firebird readers are accepted; every other reader type, including Npgsql and
        /// Snowflake readers, throws NotImplementedException.
        /// </summary>
        public static DataTable GetSchemaTable(DbDataReader reader)
        {
            DataTable schemaTable = null;

            if (reader is SqlDataReader)
            {
                schemaTable = ((SqlDataReader)reader).GetSchemaTable();
            }
            else if (reader is OracleDataReader)
            {
                schemaTable = ((OracleDataReader)reader).GetSchemaTable();
            }
            else if (reader is FbDataReader)
            {
                schemaTable = ((FbDataReader)reader).GetSchemaTable();
            }
            else
            {
                throw new NotImplementedException("GetSchemaTable is not implemented for the type:  " + reader.GetType().FullName);
            }

            return schemaTable;
        }

        /// <summary>
        /// Returns an opened connection that the caller owns and must close, for example with
        /// Close(DbConnection). Errors are logged and rethrown.
        /// </summary>
        public static DbConnection CreateConnection(Database database)
        {
            DbProviderFactory factory = null;
            DbConnection connection = null;

            try
            {
                Logger.WriteTrace("CreateConnection[" + database.Name + ":" + database.DatabaseType + "]");
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();

                // For an Oracle database flagged as SYSDBA, the connect mode is set on the
                // connection and also written into the Database's shared connection string
                // builder. That puts the mode into the connection string assigned next, and it
                // stays on the builder for later calls that use the same Database.
                if (database.IsSysDBA && (connection is OracleConnection))
                {
                    ((OracleConnection)connection).ConnectMode = OracleConnectMode.SysDba;
                    ((OracleConnectionStringBuilder)database.ConnectionStringBuilder).ConnectMode = OracleConnectMode.SysDba;
                }

                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                connection.Open();
            }
            catch (Exception ex)
            {
                Logger.WriteError("Error in CreateConnection:\t" + ex.Message);

                throw;
            }

            return connection;
        }

        /// <summary>
        /// Does no caching of its own; it is exactly CreateDataSet(DbCommand, string), with that
        /// method's rules for errors and disposal.
        /// </summary>
        public static DataSet CreateCachedDataSet(DbCommand command, string tableName)
        {
            return CreateDataSet(command, tableName);
        }

        /// <summary>
        /// Fills a DataSet from a prepared command, usually one from CreateProcedure with its
        /// parameters set. No exception escapes: the outer catch replaces the result with an empty
        /// DataSet whose ExtendedProperties["Error"] holds the message, so callers must check that
        /// key instead of catching. The finally disposes the command, and also its connection when
        /// the command has no transaction, so the command cannot run again after this call.
        /// </summary>
        public static DataSet CreateDataSet(DbCommand command, string tableName)
        {
            DataSet dataSet = null;
            DataAdapter adapter = null;

            try
            {
                Logger.WriteTrace("CreateDataSet[" + command.Connection.Database + ":" + GetDatabaseType(command) + "]:\t" + command.CommandText);

                // A PostgreSQL command is moved onto a new connection built from the same
                // connection string; this method opens that connection and closes it in the
                // finally.
                if (command.GetType() == typeof(NpgsqlCommand))
                {
                    NpgsqlCommand npCommand = (NpgsqlCommand)command;

                    NpgsqlConnection npConnection = new NpgsqlConnection(npCommand.Connection.ConnectionString);

                    npCommand.Connection = npConnection;
                    npCommand.CommandType = command.CommandType;

                    if (npConnection.State == ConnectionState.Closed)
                        npConnection.Open();

                    // A PostgreSQL refcursor lives only until its transaction ends, so a
                    // transaction is begun before executing. It is never committed; closing the
                    // connection in the finally ends it.
                    npCommand.Connection.BeginTransaction();
                    try
                    {
                        dataSet = new DataSet();
                        NpgsqlDataAdapter npAdapter = new NpgsqlDataAdapter(npCommand);
                        npAdapter.Fill(dataSet);

                        // When the function returned a cursor instead of rows, the first cell
                        // holds the portal name, such as "<unnamed portal 1>". The first result is
                        // then discarded and replaced by the rows of FETCH ALL IN that portal,
                        // with the name quoted as an identifier.
                        if (HasCursorData(dataSet))
                        {
                            NpgsqlCommand npcursorCommand = new NpgsqlCommand("FETCH ALL IN \"" + dataSet.Tables[0].Rows[0][0].ToString() + "\"");
                            npcursorCommand.Connection = npConnection;

                            try
                            {
                                NpgsqlDataAdapter npCursorAdapter = new NpgsqlDataAdapter(npcursorCommand);
                                // Reset clears the table that held only the portal name, so the
                                // fetched rows become Tables[0].
                                dataSet.Reset();
                                npCursorAdapter.Fill(dataSet);
                            }
                            catch (NpgsqlException)
                            {
                                // If fetching the cursor fails, no error is reported: the reset
                                // DataSet just gets one empty table, which the code after the
                                // branch then names tableName.
                                System.Data.DataTable dt = new System.Data.DataTable();
                                dataSet.Tables.Add(dt);
                            }
                            catch (Exception)
                            {
                                System.Data.DataTable dt = new System.Data.DataTable();
                                dataSet.Tables.Add(dt);
                            }
                        }

                        // Closing the adapter only disposes it; the connection and command are
                        // released in the finally.
                        Close(npAdapter);
                    }
                    catch (NpgsqlException npException)
                    {
                        // A provider error from running the function is noted on the DataSet under
                        // construction, but the outer catch then replaces that DataSet and writes
                        // its own Error property from the same message.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        dataSet.Tables.Add(dt);
                        dataSet.ExtendedProperties.Add("Error", npException.Message);
                        throw npException;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Closing the new connection also ends the open transaction, and disposing
                        // the command means the caller's command object cannot be reused.
                        Close(npConnection);
                        Close(npCommand);
                    }
                }
                else if (command.GetType() == typeof(SnowflakeDbCommand))
                {
                    // Snowflake commands follow the same steps as the PostgreSQL branch: a new
                    // connection from the command's connection string, a transaction that is never
                    // committed, a cursor check on the first cell, and an empty table when the
                    // cursor fetch fails.
                    SnowflakeDbCommand snowflakeCommand = (SnowflakeDbCommand)command;

                    SnowflakeDbConnection snowflakeConnection = new SnowflakeDbConnection();
                    snowflakeConnection.ConnectionString = snowflakeCommand.Connection.ConnectionString;

                    snowflakeCommand.Connection = snowflakeConnection;
                    snowflakeCommand.CommandType = command.CommandType;

                    if (snowflakeConnection.State == ConnectionState.Closed)
                        snowflakeConnection.Open();

                    snowflakeCommand.Connection.BeginTransaction();
                    try
                    {
                        dataSet = new DataSet();
                        SnowflakeDbDataAdapter snowflakeAdapter = new SnowflakeDbDataAdapter(snowflakeCommand);
                        snowflakeAdapter.Fill(dataSet);

                        if (HasCursorData(dataSet))
                        {
                            SnowflakeDbCommand snowflakcursorCommand = new SnowflakeDbCommand();
                            snowflakcursorCommand.Connection = snowflakeConnection;
                            snowflakcursorCommand.CommandText = "FETCH ALL IN \"" + dataSet.Tables[0].Rows[0][0].ToString() + "\"";

                            try
                            {
                                SnowflakeDbDataAdapter snowflakeCursorAdapter = new SnowflakeDbDataAdapter(snowflakcursorCommand);
                                dataSet.Reset();
                                snowflakeCursorAdapter.Fill(dataSet);
                            }
                            catch (SnowflakeDbException)
                            {
                                System.Data.DataTable dt = new System.Data.DataTable();
                                dataSet.Tables.Add(dt);
                            }
                            catch (Exception)
                            {
                                System.Data.DataTable dt = new System.Data.DataTable();
                                dataSet.Tables.Add(dt);
                            }
                        }

                        Close(snowflakeAdapter);
                    }
                    catch (SnowflakeDbException snowflakeException)
                    {
                        DataTable dt = new DataTable();
                        dataSet.Tables.Add(dt);
                        throw snowflakeException;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Close(snowflakeConnection);
                        Close(snowflakeCommand);
                    }
                }
                else
                {
                    // Every other provider uses the generic adapter. DataAdapter.Fill opens the
                    // command's connection if it is closed and closes it again afterwards; if the
                    // caller had already opened it, the finally below handles it.
                    adapter = GetDataAdapter(command);
                    dataSet = new DataSet(tableName + " DataSet");
                    adapter.Fill(dataSet);
                    adapter.Dispose();
                }

                // Guarded so that a command returning no result set yields an empty DataSet
                // instead of throwing.
                if (dataSet != null && dataSet.Tables.Count > 0)
                    dataSet.Tables[0].TableName = tableName;
            }
            catch (Exception ex)
            {
                Logger.WriteError("Error in CreateDataSet:\t" + ex.Message + Environment.NewLine + "Comand:\t" + command.CommandText);
                Logger4Net.WriteException(ex);
                // The DataSet built so far is discarded, so on any failure the caller sees only an
                // empty set carrying the Error property.
                dataSet = new DataSet();
                dataSet.ExtendedProperties.Add("Error", ex.Message);
            }
            finally
            {
                Close(adapter);
                Close(command);
            }

            return dataSet;
        }

        /// <summary>
        /// Detects a PostgreSQL refcursor result: a first table with at least one row whose first
        /// cell text starts with "&lt;unnamed portal", the name PostgreSQL gives a cursor that was
        /// not named explicitly. A cursor with an explicit name is not recognised. Any exception is
        /// logged and treated as false.
        /// </summary>
        private static bool HasCursorData(DataSet data)
        {
            bool bCursorData = false;
            try
            {
                if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                {
                    DataTable table = data.Tables[0];

                    if (table.Rows[0][0].ToString().StartsWith("<unnamed portal"))
                    {
                        bCursorData = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return bCursorData;
        }

        /// <summary>
        /// Variant of CreateDataSet for PostgreSQL functions that return several refcursors in one
        /// row: each column of that row is fetched into its own table, in column order. Other
        /// providers take the plain adapter path. Unlike CreateDataSet, no table is renamed. Errors
        /// that reach the outer catch are only written to the error log, the method returns
        /// whatever DataSet it holds at that point, and the finally always disposes the command.
        /// </summary>
        public static DataSet CreateDataSetMultipleCursors(DbCommand command, string tableName)
        {
            DataSet dataSet = new DataSet();
            DataAdapter adapter = null;

            try
            {
                Logger.WriteTrace("CreateDataSet[" + command.Connection.Database + ":" + GetDatabaseType(command) + "]:\t" + command.CommandText);

                if (command.GetType() == typeof(NpgsqlCommand))
                {
                    NpgsqlCommand npCommand = (NpgsqlCommand)command;
                    NpgsqlConnection npConnection = new NpgsqlConnection(command.Connection.ConnectionString);
                    npCommand.Connection = npConnection;
                    npCommand.CommandType = command.CommandType;

                    if (npConnection.State == ConnectionState.Closed)
                        npConnection.Open();

                    npCommand.Connection.BeginTransaction();
                    // Reset leaves an empty DataSet, which the provider-error catch below adds its
                    // empty table to when the reader fails.
                    dataSet.Reset();
                    try
                    {
                        // SequentialAccess is enough because the helper reads each cursor name
                        // once, from left to right.
                        NpgsqlDataReader npDatareader = npCommand.ExecuteReader(CommandBehavior.SequentialAccess);
                        dataSet = ReturnDatasetFromPgSqlReaderForMultipleCursors(npDatareader, npCommand);
                    }
                    catch (NpgsqlException )
                    {
                        // A provider error yields one empty table instead of an error. Other
                        // exceptions are rethrown to the outer catch, which only logs them.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        dataSet.Tables.Add(dt);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    adapter = GetDataAdapter(command);
                    dataSet = new DataSet(tableName + " DataSet");
                    adapter.Fill(dataSet);
                    adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("Error in CreateDataSet:\t" + ex.Message + Environment.NewLine + "Comand:\t" + command.CommandText);
            }
            finally
            {
                Close(adapter);
                Close(command);
            }

            return dataSet;
        }

        /// <summary>
        /// Copies the reader's current result set by hand into a new single-table DataSet: one
        /// column per schema row, typed from the schema's DataType, then one DataRow per record.
        /// When the reader has no result set, GetSchemaTable returns null and the method returns a
        /// DataSet with no tables and an Error property of "No Data Available".
        /// </summary>
        private static DataSet ReturnDatasetFromPgSqlReader(NpgsqlDataReader dataReader)
        {
            DataSet outputDataSet = new DataSet();
            DataTable dt = new DataTable();
            DataTable schemaTable = dataReader.GetSchemaTable();
            int numRows = 0;
            if (schemaTable == null)
            {
                DataSet ds = new DataSet();
                ds.ExtendedProperties.Add("Error", "No Data Available");
                return ds;

            }
            // numRows counts schema rows, which is the number of columns, not records; the copy
            // loop below uses it as the column count.
            foreach (DataRow dataRow in schemaTable.Rows)
            {
                // Type.GetType resolves the schema's DataType text, such as System.Int32, to the
                // runtime type given to the column.
                dt.Columns.Add(dataRow["ColumnName"].ToString(), Type.GetType(dataRow["DataType"].ToString()));
                numRows = numRows + 1;
            }
            while (dataReader.Read())
            {
                DataRow dataRow = dt.NewRow();
                // The loop runs i from 1 to numRows and reads ordinal i - 1, so a three-column
                // result copies ordinals 0, 1 and 2.
                for (int i = 1; i <= numRows; i++)
                {
                    string dataTypeName = dataReader[i - 1].GetType().ToString();
                    object dataValue = dataReader[i - 1];
                    dataRow[i - 1] = dataValue;
                   
                }
                dt.Rows.Add(dataRow);
            }
            outputDataSet.Tables.Add(dt);
            return outputDataSet;
        }

        /// <summary>
        /// Reads one row of a function result in which every column holds a cursor name, builds a
        /// FETCH ALL IN statement for each name, and runs them one by one on the same connection
        /// and transaction. The fetched tables come back in column order, so a row of ("&lt;unnamed
        /// portal 1&gt;", "&lt;unnamed portal 2&gt;") gives two FETCH commands and two tables.
        /// </summary>
        public static DataSet ReturnDatasetFromPgSqlReaderForMultipleCursors(NpgsqlDataReader dr, NpgsqlCommand cmd)
        {
            DataSet ds = new DataSet();

            System.Collections.Generic.List<StringBuilder> sbFetchAllInCursor = new System.Collections.Generic.List<StringBuilder>();
            // The result of Read is not checked. If the function returns no row, reading the first
            // column throws and the exception reaches the caller.
            dr.Read();
            for (int ColNo = 0; ColNo < dr.FieldCount; ColNo++)
            {
                StringBuilder sbFetchAll = new StringBuilder("");
                sbFetchAll.AppendLine("FETCH ALL IN \"" + dr.GetString(ColNo) + "\";");
                sbFetchAllInCursor.Add(sbFetchAll);
            }
            // The first reader must be closed before the FETCH commands run, because an Npgsql
            // connection allows only one open reader at a time.
            dr.Close();
            foreach (StringBuilder fetchAsStr in sbFetchAllInCursor)
            {
                // Each FETCH runs on a new command that copies the connection, transaction and
                // timeout of the original, so the cursors opened in that transaction are still
                // reachable.
                using (var newCmd = new NpgsqlCommand())
                {
                    NpgsqlDataReader _dr = null;
                    try
                    {
                        newCmd.Connection = cmd.Connection;
                        newCmd.Transaction = cmd.Transaction;
                        newCmd.CommandTimeout = cmd.CommandTimeout;
                        newCmd.CommandText = fetchAsStr.ToString();
                        newCmd.CommandType = CommandType.Text;
                        _dr = newCmd.ExecuteReader();
                        DataSet fetchResultDataSet = ReturnDatasetFromPgSqlReader(_dr);
                        if ((fetchResultDataSet != null)&&(fetchResultDataSet.Tables!=null))
                        {
                            foreach (DataTable dtFetchAllResult in fetchResultDataSet.Tables)
                            {
                                ds.Tables.Add(dtFetchAllResult);
                               
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure stops the remaining fetches and is rethrown as a new
                        // exception that carries only the message text, without the original as
                        // inner exception.
                        System.Exception exception = new System.Exception("Exception in Postgres connection." + System.Environment.NewLine + ex.Message);
                        throw exception;
                    }
                    finally
                    {
                        dr.Close();
                        if (_dr != null)
                        {
                            _dr.Close();
                        }
                        newCmd.Dispose();
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Returns a stored-procedure command on an already open connection, with its parameter
        /// list loaded from the server by DeriveParameters, so SetParameter can then address
        /// parameters by name. The caller owns the command and its connection. ExecuteProcedure,
        /// ExecuteFunction and CreateDataSet release them through Close(DbCommand), and
        /// ExecuteReader passes that duty to the reader it returns.
        /// </summary>
        public static DbCommand CreateProcedure(Database database, string storedProcedureName)
        {
            DbProviderFactory factory = null;
            DbConnection connection = null;
            DbCommand command = null;

            try
            {
                Logger.WriteTrace("CreateProcedure[" + database.Name + ":" + database.DatabaseType + "]:\t" + storedProcedureName);
                factory = GetFactory(database.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = storedProcedureName;
                command.CommandTimeout = database.CommandTimeout;
                // The connection must be open before DeriveParameters, which asks the server for
                // the procedure's parameters.
                connection.Open();
                DeriveParameters(command);
            }
            catch (Exception ex)
            {
                Logger.WriteError("Error in CreateProcedure:\t" + ex.Message + Environment.NewLine + "Procedure:\t" + storedProcedureName);

                throw ex;
            }

            return command;
        }

        public static void DeriveParameters(DbCommand command)
        {
            switch (GetDatabaseType(command))
            {
                case DatabaseType.SqlServer:
                    SqlCommandBuilder.DeriveParameters(GetSqlCommand(command));
                    break;
                case DatabaseType.Oracle:
                    OracleCommandBuilder.DeriveParameters(GetOracleCommand(command));
                    break;
                case DatabaseType.Firebird:
                    FbCommandBuilder.DeriveParameters(GetFirebirdCommand(command));
                    break;
                case DatabaseType.OLEDB:
                    OleDbCommandBuilder.DeriveParameters(GetOleDbCommand(command));
                    break;
                case DatabaseType.ODBC:
                    OdbcCommandBuilder.DeriveParameters(GetOdbcCommand(command));
                    break;
                case DatabaseType.PostgreSql:
                    NpgsqlCommandBuilder.DeriveParameters(GetPostgresCommand(command));
                    break;
                case DatabaseType.Snowflake:
                    break;
                default:
                    throw new Exception("Unsupported Database Type in DB.DeriveParameters:  " + GetDatabaseType(command));
                
            }
        }

        /// <summary>
        /// Runs the script with drop errors not ignored.
        /// </summary>
        public static int ExecuteBatch(Database database, string sql)
        {
            return ExecuteBatch(database, sql, false);
        }

        /// <summary>
        /// Splits a SQL Server script on GO separators and runs each piece in order on one
        /// connection, inside one transaction, returning how many non-empty batches ran. If any
        /// batch fails, all batches run so far are rolled back and a new exception is thrown whose
        /// text includes the failing batch. Other database types throw NotImplementedException.
        /// </summary>
        public static int ExecuteBatch(Database database, string sql, bool ignoreDropErrors)
        {
            DbProviderFactory factory = null;
            DbConnection connection = null;
            DbCommand command = null;
            DbTransaction transaction = null;
            string batch = "";
            int batchCount = 0;
            string regex = null;
            Match matchResult;

            Logger.WriteTrace("ExecuteBatch:  " + sql);
            factory = GetFactory(database.ConnectionStringBuilder);
            connection = factory.CreateConnection();
            connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
            command = factory.CreateCommand();
            connection.Open();
            command.Connection = connection;
            transaction = connection.BeginTransaction();
            command.Transaction = transaction;

            switch (database.DatabaseType)
            {
                case DatabaseType.SqlServer:

                    try
                    {
                        // Lazily takes text up to the next whole word GO in any letter case, or to
                        // the end of the script, and Singleline lets a batch span lines. For
                        // CREATE TABLE t (a int), then a line holding go, then INSERT INTO t
                        // VALUES (1), the matches give two batches. Words such as GOTO or CATEGORY
                        // do not split, because GO must stand alone between word boundaries.
                        regex = @"(?<batch>.+?)((\b(G|g)(O|o)(\b|$))|$)";
                        for (matchResult = Regex.Match(sql, regex, RegexOptions.Singleline); matchResult.Success; matchResult = matchResult.NextMatch())
                        {
                            batch = matchResult.Groups["batch"].ToString().Trim();
                            // Pieces that are empty after trimming, such as the whitespace after a
                            // trailing GO, are skipped and not counted.
                            if (!batch.Equals(""))
                            {
                                batchCount += 1;
                                Logger.WriteTrace("Batch #" + batchCount.ToString() + ":  " + batch);
                                command.CommandText = batch;
                                command.CommandTimeout = database.CommandTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                        // Commit happens only after every batch has succeeded.
                        transaction.Commit();
                        Logger.WriteTrace("Commit");
                        Close(command);
                        Close(connection);
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes the work of the earlier batches in this transaction
                        // before the command and connection are released.
                        transaction.Rollback();
                        Close(command);
                        Close(connection);
                        // The new exception carries the text Logger.FormatException builds from
                        // the original error and the failing batch, not the original as inner
                        // exception.
                        throw new Exception(Logger.FormatException(ex, "Exception processing batch:  " + batch));
                    }
                    break;
                default:
                    throw new NotImplementedException("ExecuteBatch is not supported for " + database.DatabaseType.ToString() + " databases.");                    
            }

            return batchCount;
        }

        public static object ExecuteFunction(DbCommand command)
        {
            object returnValue = null;

            try
            {
                // The command runs first; its return value is read from the parameters afterwards.
                command.ExecuteNonQuery();

                switch (GetDatabaseType(command))
                {
                    case DatabaseType.SqlServer:
                        returnValue = GetSqlCommand(command).Parameters["@RETURN_VALUE"].Value;
                        break;
                    case DatabaseType.Oracle:
                        throw new Exception("Support for Oracle user defined functions is currently not implemented.");
                    case DatabaseType.Firebird:
                        throw new Exception("Support for Firebird user defined functions is currently not implemented.");
                    default:
                        throw new Exception("Support for " + GetDatabaseType(command).ToString() + " user defined functions is currently not implemented.");

                }

                Close(command);
            }
            catch
            {
                Close(command);

                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Closes the command afterwards only when it is not part of a transaction, so commands
        /// inside a caller's transaction keep their connection open.
        /// </summary>
        public static int ExecuteProcedure(DbCommand command)
        {
            return ExecuteProcedure(command, command.Transaction == null);
        }

        /// <summary>
        /// Executes a prepared procedure command and returns an integer result. For Oracle,
        /// Firebird, ODBC, PostgreSQL and Snowflake that result is the value of an output parameter
        /// named exactly intReturnCode, converted with TypeHelper.ToInt, or 0 when the command has
        /// no such parameter; unknown types also give 0. When close is true the command, and its
        /// connection if no transaction is set, is released on success and on failure; exceptions
        /// are rethrown.
        /// </summary>
        public static int ExecuteProcedure(DbCommand command, bool close)
        {
            int returnValue = 0;

            try
            {
                command.ExecuteNonQuery();

                switch (GetDatabaseType(command))
                {
                    case DatabaseType.SqlServer:
                        returnValue = TypeHelper.ToInt(GetSqlCommand(command));
                        break;
                    case DatabaseType.Oracle:
                        // IndexOf returns -1 for a missing parameter name, so the value is read
                        // only when the parameter exists.
                        if (command.Parameters.IndexOf("intReturnCode") >= 0)
                        {
                            returnValue = TypeHelper.ToInt(GetOracleCommand(command).Parameters["intReturnCode"].Value);
                        }
                        else
                        {
                            returnValue = 0;
                        }
                        break;
                    case DatabaseType.Firebird:
                        if (command.Parameters.IndexOf("intReturnCode") >= 0)
                        {
                            returnValue = TypeHelper.ToInt(GetFirebirdCommand(command).Parameters["intReturnCode"].Value);
                        }
                        else
                        {
                            returnValue = 0;
                        }
                        break;
                    case DatabaseType.ODBC:
                        if (command.Parameters.IndexOf("intReturnCode") >= 0)
                        {
                            returnValue = TypeHelper.ToInt(GetOdbcCommand(command).Parameters["intReturnCode"].Value);
                        }
                        else
                        {
                            returnValue = 0;
                        }
                        break;
                    case DatabaseType.PostgreSql:
                        if (command.Parameters.IndexOf("intReturnCode") >= 0)
                        {
                            returnValue = TypeHelper.ToInt(GetPostgresCommand(command).Parameters["intReturnCode"].Value);
                        }
                        else
                        {
                            returnValue = 0;
                        }
                        break;
                    case DatabaseType.Snowflake:
                        if (command.Parameters.IndexOf("intReturnCode") >= 0)
                        {
                            returnValue = TypeHelper.ToInt(GetSnowflakeCommand(command).Parameters["intReturnCode"].Value);
                        }
                        else
                        {
                            returnValue = 0;
                        }
                        break;
                    default:
                        returnValue = 0;
                        break;
                }

                // When close is false, the command and its connection stay usable for further
                // calls by the caller.
                if (close)
                {
                    Close(command);
                }
            }
            catch
            {
                if (close)
                {
                    Close(command);
                }

                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Chooses close the same way as ExecuteProcedure(DbCommand).
        /// </summary>
        public static DataResult ExecuteProcedureWithResult(DbCommand command)
        {
            return ExecuteProcedureWithResult(command, command.Transaction == null);
        }

        /// <summary>
        /// Turns ExecuteProcedure's outcome into a DataResult. On success Number carries the return
        /// value. On failure Number is 0, Success is false and Message holds the full ex.ToString()
        /// text, stack trace included, unlike ExecuteScalarWithResult, which keeps only the
        /// message.
        /// </summary>
        public static DataResult ExecuteProcedureWithResult(DbCommand command, bool close)
        {
            DataResult result = new DataResult();

            try
            {
                result.Number = ExecuteProcedure(command, close);
                result.Success = true;
                result.Message = string.Empty;
                Logger.WriteTrace("Return Value = " + result.Number.ToString());
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Number = 0;
                result.Message = ex.ToString();
                result.Exception = ex;
            }

            return result;
        }

        /// <summary>
        /// Defaults close to true, so without a transaction the connection closes together with the
        /// returned reader.
        /// </summary>
        public static DbDataReader ExecuteReader(DbCommand command)
        {
            return ExecuteReader(command, true);
        }

        /// <summary>
        /// Executes the command and returns an open reader that the caller must close. With no
        /// transaction and close set, CommandBehavior.CloseConnection ties the connection's
        /// lifetime to the reader; with a transaction the plain behavior is always used, so the
        /// transaction's connection outlives the reader. On failure the command is closed and a new
        /// exception naming the command text is thrown, with the original as inner exception.
        /// </summary>
        public static DbDataReader ExecuteReader(DbCommand command, bool close)
        {
            DbDataReader reader = null;

            try
            {
                Logger.WriteTrace("ExecuteReader:\t" + command.CommandText);

                if (command.Transaction == null)
                {
                    if (close)
                    {
                        reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    else
                    {
                        reader = command.ExecuteReader();
                    }
                }
                else
                {
                    reader = command.ExecuteReader();
                }
            }
            catch (Exception ex)
            {
                Close(command);

                throw new Exception("Error executing " + command.CommandText + ":  " + ex.Message, ex);
            }

            return reader;
        }

        /// <summary>
        /// Reads a parameter's Value by the exact name given, with no "@" added, unlike
        /// GetParameterValue. When the lookup throws IndexOutOfRangeException, it is replaced by an
        /// exception naming the parameter; other errors pass through unchanged.
        /// </summary>
        public static object GetParameter(DbCommand command, string parameterName)
        {
            object value = null;

            try
            {
                value = command.Parameters[parameterName].Value;
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception(parameterName + " parameter not found.");
                }
                else
                {
                    throw;
                }
            }

            return value;
        }

        /// <summary>
        /// Assigns a value to a named procedure parameter using per-provider rules. Every single
        /// quote in a string value is doubled first, so it's is stored as it''s. Firebird and SQL
        /// Server look the parameter up with "@" put before the given name and bind null as
        /// DBNull.Value; Oracle and the other providers use the name as given. A missing parameter
        /// raises an exception naming both the parameter and the procedure.
        /// </summary>
        public static void SetParameter(DbCommand command, string parameterName, object value)
        {
            // Logging has its own try so that a value whose text conversion fails cannot stop the
            // parameter from being set.
            try
            {
                Logger.WriteTrace("\tSet Procedure Parameter:\t" + parameterName + " = " + TypeHelper.ToString(value));
            }
            catch
            {
            }

            if (value is string)
            {
                value = value.ToString().Replace("'", "''");
            }

            try
            {
                switch (GetDatabaseType(command))
                {
                    case DatabaseType.Oracle:
                        // Oracle CLOB parameters need an OracleLob: null or empty text binds
                        // OracleLob.NullClob, a string is written into a new lob as UTF-8 bytes, a
                        // byte array is written as is, and any other value is bound directly.
                        if (GetOracleCommand(command).Parameters[parameterName].OracleDbType == OracleDbType.Clob)
                        {
                            if (value == null || TypeHelper.ToString(value).Equals(""))
                            {
                                GetOracleCommand(command).Parameters[parameterName].Value = OracleLob.NullClob;
                            }
                            else
                            {
                                byte[] buffer = null;

                                if (value is string)
                                {
                                    string s = "";
                                    s = TypeHelper.ToString(value);

                                    buffer = Encoding.UTF8.GetBytes(s);
                                    OracleLob lob = new OracleLob(OracleDbType.Clob);
                                    lob.Write(buffer, 0, buffer.Length);

                                    GetOracleCommand(command).Parameters[parameterName].Value = lob;
                                }
                                else if (value is byte[])
                                {
                                    buffer = (byte[])value;
                                    OracleLob lob = new OracleLob(OracleDbType.Clob);
                                    lob.Write(buffer, 0, buffer.Length);

                                    GetOracleCommand(command).Parameters[parameterName].Value = lob;
                                }
                                else
                                {
                                    GetOracleCommand(command).Parameters[parameterName].Value = value;
                                }
                            }
                        }
                        else
                        {
                            command.Parameters[parameterName].Value = value;
                        }
                        break;
                    case DatabaseType.Firebird:
                        if (value == null)
                        {
                            // A null value is bound as DBNull.Value, which ADO.NET uses to send
                            // SQL NULL.
                            command.Parameters["@" + parameterName].Value = DBNull.Value;
                        }
                        else if (command.Parameters["@" + parameterName].DbType == DbType.Binary)
                        {
                            // Firebird binary parameters take a byte array unchanged; any other
                            // value is converted to the UTF-8 bytes of its text first, so the
                            // integer 42 is stored as the two bytes of "42".
                            if (value is byte[])
                            {
                                command.Parameters["@" + parameterName].Value = value;
                            }
                            else
                            {
                                byte[] buffer = Encoding.UTF8.GetBytes(value.ToString());
                                command.Parameters["@" + parameterName].Value = buffer;
                            }
                        }
                        else
                        {
                            command.Parameters["@" + parameterName].Value = value;
                        }
                        break;
                    case DatabaseType.SqlServer:
                        if (value == null)
                        {
                            command.Parameters["@" + parameterName].Value = DBNull.Value;
                        }
                        else
                        {
                            command.Parameters["@" + parameterName].Value = value;
                        }
                        break;
                    default:
                        if (value == null)
                        {
                            command.Parameters[parameterName].Value = DBNull.Value;
                        }
                        else
                        {
                            command.Parameters[parameterName].Value = value;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Parameter " + parameterName + " not found for stored procedure " + command.CommandText + ".", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads a parameter value with the same naming rule as SetParameter: Firebird and SQL
        /// Server put "@" before the name, while Oracle and the other providers use it as given.
        /// Unlike GetParameter, a missing name is not turned into a friendlier exception.
        /// </summary>
        public static object GetParameterValue(DbCommand command, string parameterName)
        {
            object outValue;
            switch (GetDatabaseType(command))
            {
                case DatabaseType.Firebird:
                     outValue = command.Parameters["@" + parameterName].Value;
                    break;
                case DatabaseType.SqlServer:
                    outValue = command.Parameters["@" + parameterName].Value;
                    break;
                case DatabaseType.Oracle:
                    outValue = command.Parameters[parameterName].Value;
                    break;
                default:
                    outValue = command.Parameters[parameterName].Value;
                    break;

            }
            return outValue;
        }

        /// <summary>
        /// Stores true as -1 and false as 0, not as a boolean, and uses the name as given for every
        /// provider, with no "@" prefix.
        /// </summary>
        public static void SetParameter(DbCommand command, string parameterName, bool value)
        {
            try
            {
                Logger.WriteTrace("\tSet Procedure Parameter:\t" + parameterName + " = " + TypeHelper.ToString(value));
                command.Parameters[parameterName].Value = value ? -1 : 0;
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Parameter " + parameterName + " not found for stored procedure " + command.CommandText + ".", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same encoding as the bool overload, with null bound as DBNull.Value.
        /// </summary>
        public static void SetParameter(DbCommand command, string parameterName, bool? value)
        {
            try
            {
                Logger.WriteTrace("\tSet Procedure Parameter:\t" + parameterName + " = " + TypeHelper.ToString(value));

                if (value == null)
                {
                    command.Parameters[parameterName].Value = DBNull.Value;
                }
                else
                {
                    command.Parameters[parameterName].Value = value.Value ? -1 : 0;
                }
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Parameter " + parameterName + " not found for stored procedure " + command.CommandText + ".", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Binds binary data. For Oracle, a temporary BLOB is created on the server on the same
        /// connection and transaction, the bytes are written into it, and that lob becomes the
        /// parameter value; a null array binds OracleBinary.Null. The other providers bind the
        /// array itself, or DBNull.Value for null, by the name as given.
        /// </summary>
        public static void SetParameter(DbCommand command, string parameterName, byte[] value)
        {
            try
            {
                Logger.WriteTrace("\tSet Procedure Parameter:\t" + parameterName + " = Byte[" + (value == null ? "null" : value.Length.ToString()) + "]");

                switch (GetDatabaseType(command))
                {
                    case DatabaseType.Oracle:
                        if (value != null)
                        {
                            OracleCommand createTempBlobCommand = GetOracleCommand(command).Connection.CreateCommand();
                            createTempBlobCommand.Transaction = GetOracleCommand(command).Transaction;
                            // The anonymous PL/SQL block creates a temporary lob through
                            // DBMS_LOB.CREATETEMPORARY and returns it through the tmpBlob output
                            // parameter added on the next line.
                            createTempBlobCommand.CommandText = "DECLARE dpBlob BLOB; BEGIN DBMS_LOB.CREATETEMPORARY(dpBlob, False, 0); :tmpBlob := dpBlob; END;";
                            createTempBlobCommand.Parameters.Add(new OracleParameter("tmpBlob", OracleDbType.Blob)).Direction = ParameterDirection.Output;
                            createTempBlobCommand.ExecuteNonQuery();

                            OracleLob blob = null;

                            // The only parameter of the helper command is tmpBlob, so index 0 is
                            // the lob the block created.
                            blob = (OracleLob)createTempBlobCommand.Parameters[0].Value;

                            blob.Write(value, 0, value.Length);
                            GetOracleCommand(command).Parameters[parameterName].Value = blob;
                        }
                        else
                        {
                            GetOracleCommand(command).Parameters[parameterName].Value = OracleBinary.Null;
                        }
                        break;
                    default:
                        if (value != null)
                        {
                            command.Parameters[parameterName].Value = value;
                        }
                        else
                        {
                            command.Parameters[parameterName].Value = DBNull.Value;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Parameter " + parameterName + " not found for stored procedure " + command.CommandText + ".", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Binds the date when TypeHelper.IsDate accepts it, and SqlDateTime.Null otherwise; the
        /// same test decides whether the trace shows the date or "null".
        /// </summary>
        public static void SetParameter(DbCommand command, string parameterName, DateTime value)
        {
            try
            {
                Logger.WriteTrace("\tSet Procedure Parameter:\t" + parameterName + " = " + (TypeHelper.IsDate(value) ? TypeHelper.ToString(value) : "null"));

                if (TypeHelper.IsDate(value))
                {
                    command.Parameters[parameterName].Value = value;
                }
                else
                {
                    command.Parameters[parameterName].Value = SqlDateTime.Null;
                }
            }
            catch (Exception ex)
            {
                if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Parameter " + parameterName + " not found for stored procedure " + command.CommandText + ".", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns whatever SchemaEquals reports for the two tables; the rules of that method
        /// decide what counts as equal.
        /// </summary>
        public static bool CompareTables(DataTable tableOne, DataTable tableTwo)
        {
            bool blnResult = tableOne.SchemaEquals(tableTwo);

            return blnResult;
        }

        #region --[Closing]------------------------------------------------

        /// <summary>
        /// Disposes an adapter if there is one; any exception from Dispose is swallowed so that
        /// cleanup in catch and finally blocks cannot hide the original error.
        /// </summary>
        public static void Close(DataAdapter dataAdapter)
        {
            try
            {
                if (dataAdapter != null)
                {
                    dataAdapter.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes the command's connection only when no transaction is attached and the connection
        /// is open, so a connection shared with a transaction stays usable for commit or rollback;
        /// the command is then disposed. A null command throws inside the try and is ignored, like
        /// every other error.
        /// </summary>
        public static void Close(DbCommand command)
        {
            try
            {
                if (command.Transaction == null && command.Connection != null && command.Connection.State == ConnectionState.Open)
                {
                    Close(command.Connection);
                }

                command.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counterpart of Close(DbCommand): opens the command's connection only when it has no
        /// transaction and is not already open. Errors are swallowed, so a failed open shows up
        /// only when the command is executed.
        /// </summary>
        public static void OpenConnection(DbCommand command)
        {
            try
            {
                if (command.Transaction == null && command.Connection != null && command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closes and then disposes; a null connection or any failure is ignored, which lets catch
        /// blocks call it on a connection that was never created.
        /// </summary>
        public static void Close(DbConnection connection)
        {
            try
            {
                connection.Close();
                connection.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes and disposes a reader; for readers opened with CommandBehavior.CloseConnection,
        /// as in CreateReader and ExecuteReader, this also closes their connection. Errors,
        /// including a null reader, are ignored.
        /// </summary>
        public static void Close(DbDataReader dataReader)
        {
            try
            {
                dataReader.Close();
                dataReader.Dispose();
            }
            catch
            {
            }
        }

        #endregion

        #region --[DataReader]----------------------------------------------

        /// <summary>
        /// Reads a column as a boolean from a Boolean, Int16, Int32 or Decimal field, where any
        /// non-zero number is true, so a decimal 0.5 gives true and 0 gives false; DBNull gives
        /// false. Other field types, unknown columns and read errors are rethrown through
        /// FormatColumnException with the column name and its database type.
        /// </summary>
        public static bool GetBoolean(DbDataReader dataReader, string columnName)
        {
            bool value = false;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Boolean"))
                    {
                        value = dataReader.GetBoolean(dataReader.GetOrdinal(columnName));
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int16"))
                    {
                        value = !(dataReader.GetInt16(dataReader.GetOrdinal(columnName)) == 0);
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int32"))
                    {
                        value = !(dataReader.GetInt32(dataReader.GetOrdinal(columnName)) == 0);
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Decimal"))
                    {
                        value = !(dataReader.GetDecimal(dataReader.GetOrdinal(columnName)) == 0);
                    }
                    else
                    {
                        throw new Exception("Unsupported boolean FieldType:  " + dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName);
                    }
                }
                else
                {
                    value = false;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetBoolean", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull becomes new DateTime(), the same value as DateTime.MinValue; errors are wrapped
        /// with the column name.
        /// </summary>
        public static DateTime GetDateTime(DbDataReader dataReader, string columnName)
        {
            DateTime value = new DateTime();

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    value = dataReader.GetDateTime(dataReader.GetOrdinal(columnName));
                }
                else
                {
                    value = new DateTime();
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDateTime", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull becomes 0; the field must already be of a type the provider's GetDecimal accepts.
        /// </summary>
        public static decimal GetDecimal(DbDataReader dataReader, string columnName)
        {
            decimal value = 0;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    value = dataReader.GetDecimal(dataReader.GetOrdinal(columnName));
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDecimal", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull becomes 0; the field must be of a type the provider's GetDouble accepts.
        /// </summary>
        public static double GetDouble(DbDataReader dataReader, string columnName)
        {
            double value = 0;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    value = dataReader.GetDouble(dataReader.GetOrdinal(columnName));
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDouble", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull becomes Guid.Empty.
        /// </summary>
        public static Guid GetGuid(DbDataReader dataReader, string columnName)
        {
            Guid value = Guid.Empty;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    value = dataReader.GetGuid(dataReader.GetOrdinal(columnName));
                }
                else
                {
                    value = Guid.Empty;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetGuid", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// Reads a binary column in two steps: GetBytes with a null buffer returns the field's
        /// total length, then a buffer is sized from that length and filled from offset 0. DBNull
        /// gives null, not an empty array.
        /// </summary>
        public static byte[] GetImage(DbDataReader dataReader, string columnName)
        {
            byte[] buffer = null;

            try
            {
                int index = dataReader.GetOrdinal(columnName);
                if (!dataReader.IsDBNull(index))
                {
                    int length = TypeHelper.ToInt(dataReader.GetBytes(index, 0, null, 0, 0));
                    buffer = new byte[length + 1];
                    dataReader.GetBytes(index, 0, buffer, 0, length);
                }
                else
                {
                    buffer = null;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetImage", dataReader, columnName, ex);
            }

            return buffer;
        }

        /// <summary>
        /// Accepts Int16, Int32 and Byte fields; any other field type is read through GetInt16, so
        /// whether that works depends on the provider's conversion for the type. DBNull gives 0.
        /// </summary>
        public static int GetInt(DbDataReader dataReader, string columnName)
        {
            int value = 0;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int16"))
                    {
                        value = dataReader.GetInt16(dataReader.GetOrdinal(columnName));
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int32"))
                    {
                        value = dataReader.GetInt32(dataReader.GetOrdinal(columnName));
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Byte"))
                    {
                        value = dataReader.GetByte(dataReader.GetOrdinal(columnName));
                    }
                    else
                    {
                        value = dataReader.GetInt16(dataReader.GetOrdinal(columnName));
                    }
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetInt", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// Same type handling as GetInt, but DBNull gives null; errors are labelled DB.GetInt.
        /// </summary>
        public static int? GetIntNullable(DbDataReader dataReader, string columnName)
        {
            int? value = null;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int16"))
                    {
                        value = dataReader.GetInt16(dataReader.GetOrdinal(columnName));
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Int32"))
                    {
                        value = dataReader.GetInt32(dataReader.GetOrdinal(columnName));
                    }
                    else if (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName.Equals("System.Byte"))
                    {
                        value = dataReader.GetByte(dataReader.GetOrdinal(columnName));
                    }
                    else
                    {
                        value = dataReader.GetInt16(dataReader.GetOrdinal(columnName));
                    }
                }
                else
                {
                    value = null;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetInt", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// Int16 and Int32 fields are widened to long, and every other type is read with GetInt64;
        /// DBNull gives 0.
        /// </summary>
        public static long GetLong(DbDataReader dataReader, string columnName)
        {
            long value = 0;

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    switch (dataReader.GetFieldType(dataReader.GetOrdinal(columnName)).FullName)
                    {
                        case "System.Int16":
                            value = dataReader.GetInt16(dataReader.GetOrdinal(columnName));
                            break;
                        case "System.Int32":
                            value = dataReader.GetInt32(dataReader.GetOrdinal(columnName));
                            break;
                        default:
                            value = dataReader.GetInt64(dataReader.GetOrdinal(columnName));
                            break;
                    }
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetLong", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives an empty string; a non-string field depends on the provider's GetString.
        /// </summary>
        public static string GetString(DbDataReader dataReader, string columnName)
        {
            string value = "";

            try
            {
                if (!dataReader.IsDBNull(dataReader.GetOrdinal(columnName)))
                {
                    value = dataReader.GetString(dataReader.GetOrdinal(columnName));
                }
                else
                {
                    value = "";
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetString", dataReader, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// Passes an empty format, which makes the formatting overload return TypeHelper.ToString
        /// of the value.
        /// </summary>
        public static string GetUniversalString(DbDataReader dataReader, int ordinal)
        {
            return GetUniversalString(dataReader, ordinal, "");
        }

        /// <summary>
        /// Returns a column as text, optionally formatted. With an empty Format the value goes
        /// through TypeHelper.ToString. Otherwise the provider's data type name chooses the
        /// conversion: datetime and smalldatetime are formatted as DateTime, the integer, money,
        /// decimal and System.* number names are cast to decimal, and float and real are cast to
        /// double. A numeric column holding 12.5 with Format "0.00" gives "12.50". Any other type
        /// name throws.
        /// </summary>
        public static string GetUniversalString(DbDataReader dataReader, int ordinal, string Format)
        {
            string value = "";

            try
            {
                if (!dataReader.IsDBNull(ordinal))
                {
                    if (Format.Equals(""))
                    {
                        value = TypeHelper.ToString(dataReader.GetValue(ordinal));
                    }
                    else if (dataReader.GetDataTypeName(ordinal) == "datetime" || dataReader.GetDataTypeName(ordinal) == "smalldatetime")
                    {
                        value = ((DateTime)dataReader.GetValue(ordinal)).ToString(Format);
                    }
                    else if (dataReader.GetDataTypeName(ordinal).Equals("int") || dataReader.GetDataTypeName(ordinal).Equals("smallint") ||
                        dataReader.GetDataTypeName(ordinal).Equals("money") || dataReader.GetDataTypeName(ordinal).Equals("smallmoney") ||
                        dataReader.GetDataTypeName(ordinal).Equals("decimal") || dataReader.GetDataTypeName(ordinal).Equals("numeric") ||
                        dataReader.GetDataTypeName(ordinal).Equals("System.Int16") || dataReader.GetDataTypeName(ordinal).Equals("System.Int32") ||
                        dataReader.GetDataTypeName(ordinal).Equals("System.Int64") || dataReader.GetDataTypeName(ordinal).Equals("System.Double") ||
                        dataReader.GetDataTypeName(ordinal).Equals("System.Decimal"))
                    {
                        value = ((decimal)dataReader.GetValue(ordinal)).ToString(Format);
                    }
                    else if (dataReader.GetDataTypeName(ordinal) == "float" || dataReader.GetDataTypeName(ordinal) == "real")
                    {
                        value = ((double)dataReader.GetValue(ordinal)).ToString(Format);
                    }
                    else
                    {
                        throw new Exception("GetUniversalString does not currently support Format strings for Data Type " + dataReader.GetDataTypeName(ordinal));
                    }
                }
                else
                {
                    value = "";
                }
            }
            catch (Exception ex)
            {
                // SqlNullValueException and InvalidCastException from the casts above yield an
                // empty string instead of an error; IndexOutOfRangeException means the ordinal
                // does not exist, and anything else is wrapped with the column name and format.
                if (ex is SqlNullValueException || ex is InvalidCastException)
                {
                    value = "";
                }
                else if (ex is IndexOutOfRangeException)
                {
                    throw new Exception("Column " + ordinal + " not found." );
                }
                else
                {
                    throw new Exception("Exception in GetUniversalString attempting to get column:\t" + dataReader.GetName(ordinal) + " with format:\t" + Format, ex);
                }
            }

            return value;
        }
        #endregion

        #region --[Data Record]---------------------------------------------

        /// <summary>
        /// The record overloads test DBNull by ordinal and then convert the value read by name with
        /// TypeHelper, so any value TypeHelper.ToDate accepts works; DBNull gives new DateTime().
        /// </summary>
        public static DateTime GetDateTime(DbDataRecord dataRecord, string columnName)
        {
            DateTime value = new DateTime();

            try
            {
                if (!dataRecord.IsDBNull(dataRecord.GetOrdinal(columnName)))
                {
                    value = TypeHelper.ToDate(dataRecord[columnName]);
                }
                else
                {
                    value = new DateTime();
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDateTime", dataRecord, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives 0; otherwise TypeHelper.ToInt decides which values convert.
        /// </summary>
        public static int GetInt(DbDataRecord dataRecord, string columnName)
        {
            int value = 0;

            try
            {
                if (!dataRecord.IsDBNull(dataRecord.GetOrdinal(columnName)))
                {
                    value = TypeHelper.ToInt(dataRecord[columnName]);
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetInt", dataRecord, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives an empty string; otherwise the text comes from TypeHelper.ToString.
        /// </summary>
        public static string GetString(DbDataRecord dataRecord, string columnName)
        {
            string value = "";

            try
            {
                if (!dataRecord.IsDBNull(dataRecord.GetOrdinal(columnName)))
                {
                    value = TypeHelper.ToString(dataRecord[columnName]);
                }
                else
                {
                    value = "";
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetString", dataRecord, columnName, ex);
            }

            return value;
        }

        #endregion

        #region --[Data Row]------------------------------------------------

        /// <summary>
        /// Null is detected by the value's runtime type name being System.DBNull. Only Boolean,
        /// Int16 and Int32 values are accepted, with non-zero integers meaning true; unlike the
        /// reader overload, a Decimal value throws, and the error is wrapped with the column name
        /// and type.
        /// </summary>
        public static bool GetBoolean(DataRow dataRow, string columnName)
        {
            bool value = false;

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    if (dataRow[columnName].GetType().FullName.Equals("System.Boolean"))
                    {
                        value = TypeHelper.ToBoolean(dataRow[columnName]);
                    }
                    else if (dataRow[columnName].GetType().FullName.Equals("System.Int16"))
                    {
                        value = !(TypeHelper.ToInt(dataRow[columnName]) == 0);
                    }
                    else if (dataRow[columnName].GetType().FullName.Equals("System.Int32"))
                    {
                        value = !(TypeHelper.ToInt(dataRow[columnName]) == 0);
                    }
                    else
                    {
                        throw new Exception("Unsupported boolean FieldType:  " + dataRow[columnName].GetType().FullName);
                    }
                }
                else
                {
                    value = false;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetBoolean", dataRow, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives new DateTime(); any other value goes through TypeHelper.ToDate, whose rules
        /// decide what converts.
        /// </summary>
        public static DateTime GetDateTime(DataRow dataRow, string columnName)
        {
            DateTime value = new DateTime();

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    value = TypeHelper.ToDate(dataRow[columnName]);
                }
                else
                {
                    value = new DateTime();
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDateTime", dataRow, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives 0; other values go through TypeHelper.ToDecimal.
        /// </summary>
        public static decimal GetDecimal(DataRow dataRow, string columnName)
        {
            decimal value = 0;

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    value = TypeHelper.ToDecimal(dataRow[columnName]);
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDecimal", dataRow, columnName, ex);
            }

            return value;
        }

        public static double GetDouble(DataRow dataRow, string columnName)
        {
            double value = 0;

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    value = TypeHelper.ToDouble(dataRow[columnName]);
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetDouble", dataRow, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives 0; other values go through TypeHelper.ToInt.
        /// </summary>
        public static int GetInt(DataRow dataRow, string columnName)
        {
            int value = 0;

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    value = TypeHelper.ToInt(dataRow[columnName]);
                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetInt", dataRow, columnName, ex);
            }

            return value;
        }

        /// <summary>
        /// DBNull gives an empty string; other values go through TypeHelper.ToString.
        /// </summary>
        public static string GetString(DataRow dataRow, string columnName)
        {
            string value = "";

            try
            {
                if (!dataRow[columnName].GetType().FullName.Equals("System.DBNull"))
                {
                    value = TypeHelper.ToString(dataRow[columnName]);
                }
                else
                {
                    value = "";
                }
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetString", dataRow, columnName, ex);
            }

            return value;
        }
        #endregion

        #region --[Data Table]----------------------------------------------

        /// <summary>
        /// Fetches the row by index and wraps a lookup failure with the column name, then applies
        /// the rules of the DataRow overload.
        /// </summary>
        public static bool GetBoolean(DataTable dataTable, int row, string columnName)
        {
            DataRow dataRow = null;

            try
            {
                dataRow = dataTable.Rows[row];
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetBoolean", dataTable, columnName, ex);
            }

            return GetBoolean(dataRow, columnName);
        }

        /// <summary>
        /// Same row lookup as GetBoolean(DataTable, ...), then the DataRow GetInt rules.
        /// </summary>
        public static int GetInt(DataTable dataTable, int row, string columnName)
        {
            DataRow dataRow = null;

            try
            {
                dataRow = dataTable.Rows[row];
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetInt", dataTable, columnName, ex);
            }

            return GetInt(dataRow, columnName);
        }

        /// <summary>
        /// Same row lookup, then the DataRow GetString rules.
        /// </summary>
        public static string GetString(DataTable dataTable, int row, string columnName)
        {
            DataRow dataRow = null;

            try
            {
                dataRow = dataTable.Rows[row];
            }
            catch (Exception ex)
            {
                throw FormatColumnException("DB.GetString", dataTable, columnName, ex);
            }

            return GetString(dataRow, columnName);
        }

        #endregion

        /// <summary>
        /// Always builds a SqlDatabase, so the result is a SQL Server database whatever the
        /// connection string contains.
        /// </summary>
        public static Database CreateDatabase(string name, string connectionString)
        {
            return new SqlDatabase(name, connectionString);
        }

        /// <summary>
        /// Doubles single quotes for embedding text in a SQL string literal, so it's becomes it''s;
        /// the surrounding quotes are not added.
        /// </summary>
        public static string EscQuote(string value)
        {
            return value.Replace("'", "''");
        }

        #region --[Helpers]------------------------------------------------

        /// <summary>
        /// IndexOutOfRangeException is read as an unknown column name. Other errors get the
        /// column's database type name, which GetDataTypeName supplies without throwing, so
        /// formatting the message cannot fail a second time.
        /// </summary>
        private static Exception FormatColumnException(string method, DbDataReader dataReader, string columnName, Exception ex)
        {
            Exception exException = null;
            if (ex is IndexOutOfRangeException)
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + ":\tColumn not found.", ex);
            }
            else
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + "(" + DB.GetDataTypeName(dataReader, columnName) + "):\t" + ex.Message, ex);
            }

            return exException;
        }

        /// <summary>
        /// Same message shapes as the reader version; here the type name is read from the record
        /// directly.
        /// </summary>
        private static Exception FormatColumnException(string method, DbDataRecord dataRecord, string columnName, Exception ex)
        {
            Exception exException = null;
            if (ex is IndexOutOfRangeException)
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + ":\tColumn not found.", ex);
            }
            else
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + "(" + dataRecord.GetDataTypeName(dataRecord.GetOrdinal(columnName)) + "):\t" + ex.Message, ex);
            }

            return exException;
        }

        /// <summary>
        /// A DataRow indexer reports an unknown name with a different exception than a reader, so
        /// the column's presence is checked with Columns.Contains before its DataType is added to
        /// the message.
        /// </summary>
        private static Exception FormatColumnException(string method, DataRow dataRow, string columnName, Exception ex)
        {
            Exception exException = null;
            if (ex is IndexOutOfRangeException)
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + ":\tColumn not found.", ex);
            }
            else if (dataRow.Table.Columns.Contains(columnName))
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + "(" + dataRow.Table.Columns[columnName].DataType + "):\t" + ex.Message, ex);
            }
            else
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + ":\t" + ex.Message, ex);
            }

            return exException;
        }

        /// <summary>
        /// Used when the row lookup fails; the message adds the named column's DataType.
        /// </summary>
        private static Exception FormatColumnException(string method, DataTable dataTable, string columnName, Exception ex)
        {
            Exception exException = null;
            if (ex is IndexOutOfRangeException)
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + ":\tColumn not found.", ex);
            }
            else
            {
                exException = new Exception("Exception in " + method + " for column " + columnName + "(" + dataTable.Columns[columnName].DataType + "):\t" + ex.Message, ex);
            }

            return exException;
        }

        /// <summary>
        /// Builds the provider's own data adapter around SQL text and an existing connection,
        /// chosen by the connection's runtime type, and copies the command timeout onto the
        /// adapter's SELECT command; an unknown connection type throws.
        /// </summary>
        private static DataAdapter GetDataAdapter(DbConnection connection, string sql, int commandTimeout)
        {
            DataAdapter dataAdapter = null;

            switch (GetDatabaseType(connection))
            {
                case DatabaseType.SqlServer:
                    dataAdapter = new SqlDataAdapter(sql, GetSqlConnection(connection));
                    ((SqlDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.Oracle:
                    dataAdapter = new OracleDataAdapter(sql, GetOracleConnection(connection));
                    ((OracleDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.Firebird:
                    dataAdapter = new FbDataAdapter(sql, GetFirebirdConnection(connection));
                    ((FbDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.ODBC:
                    dataAdapter = new OdbcDataAdapter(sql, GetOdbcConnection(connection));
                    ((OdbcDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.PostgreSql:
                    dataAdapter = new NpgsqlDataAdapter(sql, GetPostgresConnection(connection));
                    ((NpgsqlDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.OLEDB:
                    dataAdapter = new OleDbDataAdapter(sql, GetOleDbConnection(connection));
                    ((OleDbDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                case DatabaseType.Snowflake:
                    dataAdapter = new SnowflakeDbDataAdapter(sql, GetSnowFlakeConnection(connection));
                    ((SnowflakeDbDataAdapter)dataAdapter).SelectCommand.CommandTimeout = commandTimeout;
                    break;
                default:
                    throw new Exception("Unsupported DatabaseType in DB.GetDataAdapter:  " + GetDatabaseType(connection).ToString());
            }

            return dataAdapter;
        }

        /// <summary>
        /// Wraps an already prepared command in the matching provider adapter; the command keeps
        /// its own connection, parameters and timeout.
        /// </summary>
        private static DataAdapter GetDataAdapter(DbCommand command)
        {
            DataAdapter dataAdapter = null;

            switch (GetDatabaseType(command))
            {
                case DatabaseType.SqlServer:
                    dataAdapter = new SqlDataAdapter(GetSqlCommand(command));
                    break;
                case DatabaseType.Oracle:
                    dataAdapter = new OracleDataAdapter(GetOracleCommand(command));
                    break;
                case DatabaseType.Firebird:
                    dataAdapter = new FbDataAdapter(GetFirebirdCommand(command));
                    break;
                case DatabaseType.ODBC:
                    dataAdapter = new OdbcDataAdapter(GetOdbcCommand(command));
                    break;
                case DatabaseType.PostgreSql:
                    dataAdapter = new NpgsqlDataAdapter(GetPostgresCommand(command));
                    break;
                case DatabaseType.OLEDB:
                    dataAdapter = new OleDbDataAdapter(GetOleDbCommand(command));
                    break;
                case DatabaseType.Snowflake:
                    dataAdapter = new SnowflakeDbDataAdapter(GetSnowflakeCommand(command));
                    break;
                default:
                    throw new Exception("Unsupported DatabaseType in DB.GetDataAdapter:  " + GetDatabaseType(command).ToString());
            }
            return dataAdapter;
        }

        /// <summary>
        /// Passes the runtime type's full name, for example System.Data.SqlClient.SqlCommand, to
        /// the string overload.
        /// </summary>
        private static DatabaseType GetDatabaseType(DbCommand command)
        {
            return GetDatabaseType(command.GetType().FullName);
        }

        private static DatabaseType GetDatabaseType(DbConnection connection)
        {
            return GetDatabaseType(connection.GetType().FullName);
        }

        /// <summary>
        /// Classifies a provider type by its namespace text, checked in this order: SQL Server,
        /// Oracle.DataAccess, anything containing Firebird, Devart Oracle, OLE DB, ODBC, anything
        /// containing Npgsql., and Snowflake. Npgsql.NpgsqlCommand maps to PostgreSql and
        /// FirebirdSql.Data.FirebirdClient.FbCommand to Firebird. A name matching none gives
        /// Unknown, which most switches here reject, while ExecuteProcedure treats it as a result
        /// of 0.
        /// </summary>
        private static DatabaseType GetDatabaseType(string typeFullName)
        {
            if (typeFullName.StartsWith("System.Data.SqlClient."))
            {
                return DatabaseType.SqlServer;
            }
            else if (typeFullName.StartsWith("Oracle.DataAccess.Client."))
            {
                return DatabaseType.Oracle;
            }
            else if (typeFullName.Contains("Firebird"))
            {
                return DatabaseType.Firebird;
            }
            else if (typeFullName.StartsWith("Devart.Data.Oracle."))
            {
                return DatabaseType.Oracle;
            }
            else if (typeFullName.StartsWith("System.Data.OleDb."))
            {
                return DatabaseType.OLEDB;
            }
            else if (typeFullName.StartsWith("System.Data.Odbc."))
            {
                return DatabaseType.ODBC;
            }
            else if (typeFullName.Contains("Npgsql."))
            {
                return DatabaseType.PostgreSql;
            }
            else if (typeFullName.StartsWith("Snowflake.Data."))
            {
                return DatabaseType.Snowflake;
            }
            else
            {
                return DatabaseType.Unknown;
            }
        }

        /// <summary>
        /// Picks the provider factory from the concrete connection string builder type, which is
        /// where a Database's provider is decided for every method that takes a Database; any other
        /// builder type throws.
        /// </summary>
        public static DbProviderFactory GetFactory(DbConnectionStringBuilder connectionStringBuilder)
        {
            if (connectionStringBuilder is SqlConnectionStringBuilder)
            {
                return SqlClientFactory.Instance;
            }
            else if (connectionStringBuilder is OracleConnectionStringBuilder)
            {
                return OracleClientFactory.Instance;
            }
            else if (connectionStringBuilder is FbConnectionStringBuilder)
            {
                return FirebirdClientFactory.Instance;
            }
            else if (connectionStringBuilder is OleDbConnectionStringBuilder)
            {
                return OleDbFactory.Instance;
            }
            else if (connectionStringBuilder is OdbcConnectionStringBuilder)
            {
                return OdbcFactory.Instance;
            }
            else if (connectionStringBuilder is NpgsqlConnectionStringBuilder)
            {
                return NpgsqlFactory.Instance;
            }
            else if (connectionStringBuilder is SnowflakeDbConnectionStringBuilder)
            {
                return SnowflakeDbFactory.Instance;
            }
            else
            {
                throw new Exception("Unsupported ConnectionStringBuilder type in DB.GetFactory:  " + connectionStringBuilder.GetType().Name);
            }
        }

        /// <summary>
        /// Never throws: on a lookup failure it returns a description of the error in place of the
        /// type name.
        /// </summary>
        public static string GetDataTypeName(DbDataReader dataReader, string columnName)
        {
            string value = "";

            try
            {
                value = dataReader.GetDataTypeName(dataReader.GetOrdinal(columnName));
            }
            catch (Exception ex)
            {
                value = "Unable to determine data type name for " + columnName + ":\t" + ex.Message;
            }

            return value;
        }

        /// <summary>
        /// These casts throw InvalidCastException when the command belongs to another provider, so
        /// they are called only after GetDatabaseType or a type check has chosen the provider.
        /// </summary>
        public static SqlCommand GetSqlCommand(DbCommand command)
        {
            return (SqlCommand)command;
        }

        public static OracleCommand GetOracleCommand(DbCommand command)
        {
            return (OracleCommand)command;
        }

        public static FbCommand GetFirebirdCommand(DbCommand command)
        {
            return (FbCommand)command;
        }

        public static OleDbCommand GetOleDbCommand(DbCommand command)
        {
            return (OleDbCommand)command;
        }

        public static OdbcCommand GetOdbcCommand(DbCommand command)
        {
            return (OdbcCommand)command;
        }

        public static NpgsqlCommand GetPostgresCommand(DbCommand command)
        {
            return (NpgsqlCommand)command;
        }

        public static SnowflakeDbCommand GetSnowflakeCommand(DbCommand command)
        {
            return (SnowflakeDbCommand)command;
        }

        /// <summary>
        /// Like the command casts, each connection cast throws InvalidCastException for a
        /// connection of another provider.
        /// </summary>
        public static SqlConnection GetSqlConnection(DbConnection connection)
        {
            return (SqlConnection)connection;
        }

        public static OracleConnection GetOracleConnection(DbConnection connection)
        {
            return (OracleConnection)connection;
        }

        public static FbConnection GetFirebirdConnection(DbConnection connection)
        {
            return (FbConnection)connection;
        }

        public static OleDbConnection GetOleDbConnection(DbConnection connection)
        {
            return (OleDbConnection)connection;
        }

        public static OdbcConnection GetOdbcConnection(DbConnection connection)
        {
            return (OdbcConnection)connection;
        }

        public static NpgsqlConnection GetPostgresConnection(DbConnection connection)
        {
            return (NpgsqlConnection)connection;
        }

        public static SnowflakeDbConnection GetSnowFlakeConnection(DbConnection connection)
        {
            return (SnowflakeDbConnection)connection;
        }

        /// <summary>
        /// GetOrdinal throws for an unknown name; any exception leaves ordinal at -1, so the result
        /// is false for that and for any other failure.
        /// </summary>
        public static bool HasColumn(DbDataReader dataReader, string columnName)
        {
            int ordinal = -1;

            try
            {
                ordinal = dataReader.GetOrdinal(columnName);
            }
            catch
            {
            }

            return ordinal >= 0;
        }

        #endregion

        /// <summary>
        /// Builds a quoted SQL literal with a four-digit year, then month and day, then 24-hour
        /// time. Because ToString gets no format provider, the "/" and ":" separators come from the
        /// current culture.
        /// </summary>
        public static string SqlDate(DateTime date)
        {
            return "'" + date.ToString("yyyy/MM/dd HH:mm:ss") + "'";
        }

        /// <summary>
        /// Empty because the class holds no instance state; every resource is handled inside the
        /// static methods.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
