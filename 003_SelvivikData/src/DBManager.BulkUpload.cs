/*
 * Bulk-loads an in-memory DataTable into a target database and runs ad hoc queries, for
 * PostgreSQL, SQL Server and Oracle. Each entry point first registers its workschema, repository
 * or model with AddDatabase, then looks up the resulting Database by Display_name in the shared
 * Databases dictionary and connects through DB.CreateConnection or a provider factory. The
 * PostgreSQL path streams every row through a binary COPY built by serializeDataTable, and after a
 * failure it retries up to twice through PgsqlBulkCopyRetry after a pause. The SQL Server and
 * Oracle paths cut the table into batches sized by the BulkUploadRowCount setting and send one
 * batch at a time. The query helpers return a DataSet, run a non-query, or render the first result
 * table as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Devart.Data.Oracle;
using Npgsql;



namespace Selvivik.Data
{
    public static partial class DBManager
    {
        #region void serializeDataTable()
        /// <summary>
        /// Writes every row of datatable to tableName with a PostgreSQL binary COPY over the given
        /// connection. It first builds one writer action per column, in the order of
        /// columnNamesInFixedOrder. Then, for each row, it starts a binary row and runs those
        /// actions in that same order, so the values line up with the column list of the COPY
        /// statement. columnsDatatypesList is not read here.
        /// </summary>
        private static void serializeDataTable(DbConnection connection, DataTable datatable, string tableName, string[] columnNamesInFixedOrder, Dictionary<string, string> columnsDatatypesList)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The cast yields null for any other connection type, and BeginBinaryImport below
            // would then throw a NullReferenceException.
            NpgsqlConnection npgsqlConnection = connection as NpgsqlConnection;
            // Column names are double-quoted and joined. With columns ["id","name"] and table t
            // this gives: COPY t("id", "name") FROM STDIN (FORMAT BINARY). The outer Join gets a
            // one-element array and returns that element unchanged. The table name goes in as
            // given, without quoting.
            string command = string.Format(@"COPY {0}({1}) FROM STDIN (FORMAT BINARY)",
                tableName
                , string.Join(","
                , new string[] { "\"" + string.Join("\", \"", columnNamesInFixedOrder) + "\"" }));

            // The importer holds the connection in COPY mode until it is disposed, so no other
            // command can run on this connection inside the block.
            using (NpgsqlBinaryImporter writer = npgsqlConnection.BeginBinaryImport(command))
            {
                // Holds one entry per column found in the table, filled in column order; the row
                // loop runs them in that same order.
                List<Action<DataRow>> actions = new List<Action<DataRow>>();


                // Maps a CLR type to a writer that sends either a NULL or the value tagged with
                // its PostgreSQL wire type. Each lambda captures writer, so the map can only be
                // used inside this using block.
                var serializeByType = new Dictionary<Type, Action<object>>();
                // A null argument becomes a binary NULL. Any other value is unboxed with a direct
                // cast, so the caller must pass exactly a bool, not a value of another type.
                serializeByType[typeof(bool)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((bool)o, NpgsqlTypes.NpgsqlDbType.Boolean);
                };
                serializeByType[typeof(string)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((string)o.ToString(), NpgsqlTypes.NpgsqlDbType.Text);
                };
                serializeByType[typeof(System.DateTime)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((System.DateTime)o, NpgsqlTypes.NpgsqlDbType.Timestamp);
                };
                serializeByType[typeof(byte[])] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((byte[])o, NpgsqlTypes.NpgsqlDbType.Bytea);
                };
                serializeByType[typeof(int)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((int)o, NpgsqlTypes.NpgsqlDbType.Integer);
                };
                serializeByType[typeof(long)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((long)o, NpgsqlTypes.NpgsqlDbType.Bigint);
                };
                serializeByType[typeof(double)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((double)o, NpgsqlTypes.NpgsqlDbType.Double);
                };
                serializeByType[typeof(decimal)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((decimal)o, NpgsqlTypes.NpgsqlDbType.Numeric);
                };
                serializeByType[typeof(float)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((float)o, NpgsqlTypes.NpgsqlDbType.Real);
                };
                serializeByType[typeof(Int16)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((Int16)o, NpgsqlTypes.NpgsqlDbType.Smallint);
                };
                // TimeSpan values go out as an Interval.
                serializeByType[typeof(TimeSpan)] = o =>
                {
                    if (o == null) writer.WriteNull();
                    else writer.Write((TimeSpan)o, NpgsqlTypes.NpgsqlDbType.Interval);
                };



                // The DataColumn's DataType picks the converter for each column, and the choice is
                // made once here rather than once per row.
                foreach (var column in columnNamesInFixedOrder)
                {
                    Type type;
                    // Columns[column] returns null for an unknown name, so reading DataType throws
                    // and the catch skips that column; no writer is added for it.
                    try
                    {
                        type = datatable.Columns[column].DataType;
                    }
                    catch (Exception ex0)
                    {
                        continue;
                    }
                    // Type.GetType("System.Boolean") resolves to typeof(bool), so each test in
                    // this chain is an exact type match.
                    if (type == Type.GetType("System.Boolean"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(bool)];
                            // The cast to object lets the conditional mix null with a bool. A
                            // DBNull cell becomes null and is written as NULL; any other value
                            // goes through Convert.ToBoolean.
                            var val = row.IsNull(column) ? (object)null : Convert.ToBoolean(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.String"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(string)];
                            // A string's null needs no cast in the conditional, because null
                            // already converts to string.
                            var val = row.IsNull(column) ? null : Convert.ToString(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.DateTime"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(System.DateTime)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToDateTime(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Byte[]"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(byte[])];
                            // The direct cast needs the cell to hold a byte array; any other
                            // content throws InvalidCastException when the row is written.
                            var val = row.IsNull(column) ? null : (byte[])row[column];
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Int32"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(int)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToInt32(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Int64"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(long)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToInt64(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Double"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(double)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToDouble(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Single"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(float)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToSingle(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Decimal"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(decimal)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToDecimal(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.Int16"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(Int16)];
                            var val = row.IsNull(column) ? (object)null : Convert.ToInt16(row[column]);
                            serialize(val);
                        });
                    }
                    else if (type == Type.GetType("System.TimeSpan"))
                    {
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(TimeSpan)];
                            // TimeSpan is unboxed directly rather than through Convert, since
                            // Convert has no TimeSpan conversion.
                            var val = row.IsNull(column) ? (object)null : (TimeSpan)row[column];
                            serialize(val);
                        });
                    }
                    else
                    {
                        // Any other column type, such as Guid, is sent as text through
                        // Convert.ToString. This branch has no IsNull check, so a null cell is
                        // converted to a string rather than written as NULL.
                        actions.Add(row =>
                        {
                            var serialize = serializeByType[typeof(string)];
                            var val = Convert.ToString(row[column]);
                            serialize(val);
                        });
                    }

                }

                // Every row must carry exactly one value per column of the COPY list. StartRow
                // opens the row, and the actions fill it in column order.
                foreach (DataRow record in datatable.Rows)
                {
                    writer.StartRow();
                    actions.ForEach(action => action(record));
                }
                // Complete commits the COPY. If an exception leaves the block before this call,
                // disposing the importer cancels the import and none of the rows are kept.
                writer.Complete();
            }
            sw.Stop();
            // Logs a line such as "850 ms taken to upload 10000 into t", where the count is the
            // number of rows in datatable.
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Trace, sw.ElapsedMilliseconds + " ms taken to upload " + datatable.Rows.Count + " into " + tableName);
        }
        #endregion

        #region Postgres
        /// <summary>
        /// Opens a connection for workschema and sends data to tableName through
        /// serializeDataTable, using every column of data in its own order. If that fails, it waits
        /// 4 seconds and calls PgsqlBulkCopyRetry, up to retryCount times, each call with its own
        /// connection. A null data returns without touching the database.
        /// </summary>
        public static void PgsqlBulkCopy(WorkschemaModel workschema, string tableName, DataTable data, Dictionary<string, string> columnsDatatypesList)
        {
            if (data == null) return;
            // Registers the workschema so that Databases holds an entry under its Display_name
            // before the lookup below.
            DBManager.AddDatabase(workschema, true);
            Database db = Databases[workschema.Display_name];

            using (DbConnection connection = DB.CreateConnection(db))
            {
                // Only a closed connection is opened, so a connection that is already open is used
                // as it is.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }


                // The column order follows data.Columns, so every name is present in the table and
                // the COPY list matches the writers built in serializeDataTable.
                string[] columnNamesInFixedOrder = data.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).ToArray();

                using (DbCommand command = connection.CreateCommand())
                {
                    // The command is never executed; it only supplies CommandText for this debug
                    // line.
                    Logger4Net.Write(LogLevel.Debug, MethodBase.GetCurrentMethod() + Environment.NewLine + command.CommandText);
                    // Counts the retries after the first attempt, so the copy is tried at most
                    // three times.
                    int retryCount = 2;
                try 
                {
                // The exception from this first attempt is not logged. If a retry succeeds, it is
                // dropped; otherwise it shows up only as text inside the message built in the
                // NpgsqlException branch below.
                serializeDataTable(connection, data, tableName, columnNamesInFixedOrder, columnsDatatypesList);
                }catch(Exception ex)
                {
                    try
                    {
                         for (int i = 0; i < retryCount; i++)
                        {
                            // The 4000 ms pause runs before every retry, including the first, so
                            // two failed retries add at least 8 seconds.
                            System.Threading.Thread.Sleep(4000);
                            try
                            {
                                // Each retry opens a fresh connection through PgsqlBulkCopyRetry
                                // and sends the whole DataTable again. A failed retry is logged
                                // and the loop goes on; the last failed retry is passed on.
                                PgsqlBulkCopyRetry(workschema, tableName, data, columnsDatatypesList);
                                break;
                            }
                            catch(Exception exRetry)
                            {
                                  Logger4Net.WriteException(exRetry);
                                  // Only the last retry's failure leaves the loop. Its exception
                                  // becomes the inner exception of one that names tableName.
                                  if (i == retryCount - 1)
                                      throw new Exception("Bulk copy into " + tableName + " failed after retries.", exRetry);
                            }

                         }
                       

                    }
                    catch (NpgsqlException ex0)
                    {
                        // An NpgsqlException that reaches this handler is swallowed when its
                        // innermost message contains the given text. Otherwise it is replaced by
                        // an Exception that carries both it and the first failure as text.
                        if (!ex0.GetBaseException().Message.Contains("Undo copy on exception."))
                        {
                            throw new Exception("Failed to cancel copy:" + ex0 + " upon failure: " + ex);
                        }

                    }
                    catch(Exception exp)
                    {
                        // Any other exception, including the wrapped one from the last retry, is
                        // logged again here and rethrown with its stack intact.
                        Logger4Net.WriteException(exp);
                        throw;
                      
                    }
                    
                }
                                  


                }
            }
        }


        /// <summary>
        /// Performs one bulk copy on a new connection with the same steps as PgsqlBulkCopy, but
        /// with no retry and no catch, so any failure goes straight to the caller. PgsqlBulkCopy
        /// calls it from its retry loop.
        /// </summary>
        public static void PgsqlBulkCopyRetry(WorkschemaModel workschema, string tableName, DataTable data, Dictionary<string, string> columnsDatatypesList)
        {
            if (data == null) return;
            DBManager.AddDatabase(workschema, true);
            Database db = Databases[workschema.Display_name];

            using (DbConnection connection = DB.CreateConnection(db))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }


                // Uses the same column order as the first attempt, so a retry sends the same COPY
                // statement.
                string[] columnNamesInFixedOrder = data.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).ToArray();

                using (DbCommand command = connection.CreateCommand())
                {
                    Logger4Net.Write(LogLevel.Debug, MethodBase.GetCurrentMethod() + Environment.NewLine + command.CommandText);
                    serializeDataTable(connection, data, tableName, columnNamesInFixedOrder, columnsDatatypesList);

                }
            }
        }

        /// <summary>
        /// Maps a type name to a CLR type, ignoring case. For example, "NUMERIC" gives double,
        /// "timestamptz" gives DateTime, and an unlisted name such as "bool" gives string. A null p
        /// throws on ToLower.
        /// </summary>
        private static Type GetSystemType(string p)
        {
            // Starts as string, and every case below assigns the result again.
            Type datatype = typeof(string);
            switch (p.ToLower())
            {
                case "number":
                case "integer":
                    datatype = typeof(int);
                    break;
                case "text":
                case "string":
                case "object":
                    datatype = typeof(string);
                    break;

                case "double":
                case "numeric":
                    datatype = typeof(double);
                    break;

                case "datetime":
                case "timestamptz":
                    datatype = typeof(DateTime);
                    break;
                default:
                    datatype = typeof(string);
                    break;
            }

            return datatype;
        }

        #endregion Postgres

        /// <summary>
        /// Sends dt to tableName on SQL Server in batches. The batch size comes from the
        /// BulkUploadRowCount setting. Each batch is copied into importTable and written with
        /// SqlBulkCopy, with each column mapped by its own name.
        /// </summary>
        public static void SQLServerBulkUpload(Repository repository, DataTable dt, string tableName)
        {
            DBManager.AddDatabase(repository);
            Database db = Databases[repository.Display_name];
            using (DbConnection dbConnection = DB.CreateConnection(db))
            {

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(dbConnection as SqlConnection))
                {
                    int rows_to_fetch = 1;
                    // The setting's text, parsed as an int, becomes the batch size for the whole
                    // upload.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["BulkUploadRowCount"].ToString(), out rows_to_fetch);

                    // Clone copies the schema only, with no rows. The same table is cleared and
                    // refilled for every batch.
                    DataTable importTable = dt.Clone();

                    int record_count = dt.Rows.Count;
                    // This is a ceiling division. With 2500 rows and a batch size of 1000, 2500 /
                    // 1000 = 2 and 2500 % 1000 = 500, so one more batch makes 3: rows 0–999,
                    // 1000–1999 and 2000–2499. An empty dt gives 0 batches and nothing is sent.
                    int record_fetch_limit = dt.Rows.Count / rows_to_fetch;
                    int remainder = dt.Rows.Count % rows_to_fetch;

                    if (remainder != 0)
                        record_fetch_limit = record_fetch_limit + 1;

                    for (int i = 0; i < record_fetch_limit; i++)
                    {
                        // Clearing both the rows and the mappings stops a batch from adding to the
                        // previous batch's data or mapping list.
                        importTable.Clear();
                        bulkCopy.ColumnMappings.Clear();

                        try
                        {
                            // Skip and Take walk dt.Rows from the start for each batch. The query
                            // is lazy, so it runs again at Count() and at the foreach.
                            var row_data = dt.Rows.Cast<DataRow>()
                                                    .Skip(i * rows_to_fetch).Take(rows_to_fetch);


                            if (row_data != null && row_data.Count() > 0)
                            {
                                foreach (DataRow row in row_data)
                                {
                                    // ImportRow copies both the values and the row state into the
                                    // cloned schema.
                                    importTable.ImportRow(row);
                                }

                                foreach (DataColumn col in importTable.Columns)
                                {
                                    // Source and destination column names must match. A column of
                                    // dt with no same-named column in the target table makes
                                    // WriteToServer fail.
                                    bulkCopy.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                                }

                                bulkCopy.DestinationTableName = tableName;
                                bulkCopy.WriteToServer(importTable);
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failed batch is logged and rethrown, which ends the loop. Batches
                            // already written stay in the table, since no transaction is used
                            // here.
                            Logger4Net.WriteException(ex);
                            throw ex;
                        }
                    }

                }


                dbConnection.Close();

            }
        }


        /// <summary>
        /// Uses the same batching as the repository overload, but the database is registered from a
        /// workschema with AddDatabase(workschema, true).
        /// </summary>
        public static void SQLServerBulkUpload(WorkschemaModel workschema, DataTable dt, string tableName)
        {
            DBManager.AddDatabase(workschema, true);
            Database db = Databases[workschema.Display_name];
            using (DbConnection dbConnection = DB.CreateConnection(db))
            {

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(dbConnection as SqlConnection))
                {
                    int rows_to_fetch = 1;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["BulkUploadRowCount"].ToString(), out rows_to_fetch);

                    DataTable importTable = dt.Clone();

                    int record_count = dt.Rows.Count;
                    // This uses the same ceiling division as above, so with 2500 rows and a batch
                    // size of 1000 it sends 3 batches.
                    int record_fetch_limit = dt.Rows.Count / rows_to_fetch;
                    int remainder = dt.Rows.Count % rows_to_fetch;

                    if (remainder != 0)
                        record_fetch_limit = record_fetch_limit + 1;

                    for (int i = 0; i < record_fetch_limit; i++)
                    {
                        importTable.Clear();
                        bulkCopy.ColumnMappings.Clear();

                        try
                        {
                            // Each batch is read again from the start of dt.Rows, skipping i times
                            // the batch size.
                            var row_data = dt.Rows.Cast<DataRow>()
                                                    .Skip(i * rows_to_fetch).Take(rows_to_fetch);

                            if (row_data != null && row_data.Count() > 0)
                            {
                                foreach (DataRow row in row_data)
                                {
                                    importTable.ImportRow(row);
                                }

                                foreach (DataColumn col in importTable.Columns)
                                {
                                    bulkCopy.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                                }

                                bulkCopy.DestinationTableName = tableName;
                                bulkCopy.WriteToServer(importTable);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            // Logs the failed batch and rethrows, which stops any later batches.
                            throw ex;
                        }
                    }

                }


                dbConnection.Close();

            }
        }

        /// <summary>
        /// Runs query against db_model and returns the result in a DataSet under table_name. The
        /// connection and command come from the provider factory for the database's connection
        /// string, using the database's CommandTimeout; opening the connection and filling the
        /// DataSet are left to DB.CreateDataSet. Failures are logged and rethrown.
        /// </summary>
        public static DataSet ExecuteTargetQuery(DBModel db_model, string query, string table_name)
        {
            DataSet dataset = new DataSet();

            try
            {
                // SetCultureSettings runs before any database work, as it does in each query
                // helper here.
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(db_model, true);
                Database db = Databases[db_model.Display_name];

                DbProviderFactory dbProvider = DB.GetFactory(db.ConnectionStringBuilder);
                DbConnection dbConnection = dbProvider.CreateConnection();
                dbConnection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;

                DbCommand dbCommand = dbProvider.CreateCommand();
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = query;
                dbCommand.CommandTimeout = db.CommandTimeout;

                dataset = DB.CreateDataSet(dbCommand, table_name);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }

            return dataset;
        }


        /// <summary>
        /// Executes a non-query for a workschema. Any exception is logged and not rethrown, so
        /// callers cannot tell success from failure. Logging sits inside an empty catch, so a
        /// logging failure is silent too.
        /// </summary>
        public static void ExecuteQuery_Workschema(WorkschemaModel workschema, string query)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(workschema);
                Selvivik.Common.Data.Database db = Databases[workschema.Display_name];
                Selvivik.Common.Data.DB.ExecuteNonQuery(db, query);
            }

            catch (Exception ex)
            {
                try
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                catch { }
            }
        }
        /// <summary>
        /// Executes a non-query for a repository, with the same silent handling: errors are logged,
        /// not rethrown, and a logging failure is ignored.
        /// </summary>
        public static void ExecuteQuery(Repository repository, string query)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                Selvivik.Common.Data.Database db = Databases[repository.Display_name];
               
                
                Selvivik.Common.Data.DB.ExecuteNonQuery(db, query);
             
            }

            catch (Exception ex)
            {
                try
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                catch { }
            }
        }
        /// <summary>
        /// Runs query and returns the first result table as XML, capped at maxRowsToRead rows,
        /// while rowsRead receives the full row count. For example, 500 rows with maxRowsToRead 100
        /// sets rowsRead to 500 and puts 100 rows in the XML. An empty query returns an empty
        /// string and leaves rowsRead unchanged.
        /// </summary>
        public static string ExecuteQuery(Repository repository, string query, int maxRowsToRead, ref int rowsRead)
        {
            string xml = string.Empty;

            if (string.IsNullOrEmpty(query))
            {
                Logger4Net.Write(Common.Logging.LogLevel.Trace, "can not execute empty query.");
                return xml;
            }

            DataSet dataset = new DataSet();

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                Selvivik.Common.Data.Database db = Databases[repository.Display_name];
                // If this fails, the error is logged, dataset stays empty, rowsRead keeps its
                // value, and the method returns an empty string.
                dataset = Selvivik.Common.Data.DB.CreateDataSet(db, query, "Table");
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            if (dataset != null && dataset.Tables.Count > 0)
            {
                rowsRead = dataset.Tables[0].Rows.Count;
            }

            try
            {
                DataSet dsXml = new DataSet();
                DataTable dtTable = new DataTable();
                if (dataset != null && dataset.Tables.Count > 0)
                {

                    // Clone keeps the columns. The rename to "TABLE" sets the element name that
                    // each row gets in the XML.
                    dtTable = dataset.Tables[0].Clone();
                    dtTable.TableName = "TABLE";

                    // Take with zero or a negative count yields no rows, giving XML for a table
                    // with no rows.
                    var table_rows = dataset.Tables[0].Rows.Cast<DataRow>().Take(maxRowsToRead).ToList();

                    foreach (DataRow row in table_rows)
                    {
                        dtTable.ImportRow(row);
                    }

                    // The table passes through GetNullFilledDataTableForXML before it is added to
                    // dsXml and written out with GetXml.
                    dtTable = TreeModelData.Instance.GetNullFilledDataTableForXML(dtTable);
                    dsXml.Tables.Add(dtTable);
                    xml = dsXml.GetXml();
                }

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            return xml;
        }

        /// <summary>
        /// Inserts dt into tableName on Oracle with array binding. One insert statement from
        /// getOracleInsertQuery is run once per batch, with each parameter bound to an array
        /// holding one string per row.
        /// </summary>
        public static void OracleBulkUpload(Repository repository, DataTable dt, string tableName)
        {
            DBManager.AddDatabase(repository);
            Database db = Databases[repository.Display_name];
            // The statement is built once and reused for every batch; only the parameters change.
            string query = getOracleInsertQuery(dt, tableName);
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, MethodBase.GetCurrentMethod() + Environment.NewLine + query);
            using (DbConnection dbConnection = DB.CreateConnection(db))
            {
                OracleCommand cmd = new OracleCommand(query, dbConnection as OracleConnection);
                cmd.CommandType = CommandType.Text;

                int rows_to_fetch = 1;
                // The batch size is the BulkUploadRowCount setting parsed as an int, as in the SQL
                // Server uploads.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["BulkUploadRowCount"].ToString(), out rows_to_fetch);


                DataTable importTable = dt.Clone();

                int record_count = dt.Rows.Count;
                // This uses the same ceiling division as the SQL Server uploads: 2500 rows with a
                // batch size of 1000 gives 3 batches.
                int record_fetch_limit = dt.Rows.Count / rows_to_fetch;
                                int remainder = dt.Rows.Count % rows_to_fetch;

                if (remainder != 0)
                    record_fetch_limit = record_fetch_limit + 1;
                // i_count and row_count hold the current batch number and size so that the catch
                // can log them.
                int i_count = 0; int row_count = 0;

                for (int i = 0; i < record_fetch_limit; i++)
                {
                    i_count = i;
                    importTable.Clear();
                    // Parameters are cleared so that each batch binds fresh arrays instead of
                    // adding to the previous ones.
                    cmd.Parameters.Clear();

                    try
                    {
                        var row_data = dt.Rows.Cast<DataRow>()
                                                .Skip(i * rows_to_fetch).Take(rows_to_fetch);


                        if (row_data != null && row_data.Count() > 0)
                        {
                            foreach (DataRow row in row_data)
                            {
                                importTable.ImportRow(row);
                            }

                            Logger4Net.Write(LogLevel.Debug, MethodBase.GetCurrentMethod() + "Preparing Insert Columns : " + Environment.NewLine);

                            foreach (DataColumn col in importTable.Columns)
                            {
                                Logger4Net.Write(LogLevel.Debug, MethodBase.GetCurrentMethod() + Environment.NewLine + ":" + col.ColumnName);

                                // Each parameter is named ":" plus the column name and bound to
                                // that column's values as strings, in row order. A DBNull cell
                                // becomes an empty string through ToString.
                                cmd.Parameters.Add(":" + col.ColumnName, importTable.Rows.Cast<DataRow>().Select(row => row[col.ColumnName].ToString()).ToArray());
                                // row_count ends up as the batch size, since every column has one
                                // value per row; a last batch of 500 rows gives 500.
                                row_count = importTable.Rows.Cast<DataRow>().Select(row => row[col.ColumnName].ToString()).ToArray().Count();
                            }

                            // ExecuteArray runs the statement row_count times, once for each array
                            // index.
                            cmd.ExecuteArray(row_count);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the batch number and size, then the exception, then rethrows, which
                        // stops any later batches.
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Error while inserting iteration count: " + i_count.ToString() + "----RowsCount" + row_count.ToString());
                        Logger4Net.WriteException(ex);
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, row_count.ToString());
                        throw ex;
                    }
                }

                dbConnection.Close();
            }
        }
    }
}
