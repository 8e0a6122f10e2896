/*
 * Wraps PostgreSQL access behind methods that take a connection string (or a repository or
 * database descriptor) and return DataSets, tables or string lists for a schema browser, a query
 * runner and a usage-tracking reader. Most methods build a new NpgsqlConnection into the shared
 * PostgresqlConn field and hand it to an NpgsqlDataAdapter, whose Fill opens and closes the
 * connection itself; each finally block then closes the field only if it was left open. Failures
 * are usually logged through Logger4Net and rethrown. BulkCopy streams a DataTable into a table
 * through a binary COPY, using serializeDataTable to turn each row into typed values.
 */
using Selvivik.Common;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Npgsql;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using Selvivik.Entities;

namespace Selvivik.Data
{
    /// <summary>
    /// Holds no state between calls apart from the last connection it created, so methods can be
    /// called in any order.
    /// </summary>
    public class Postgresql
    {

        /// <summary>
        /// Replaced by each method that builds its own connection, so it refers to whichever call
        /// ran most recently; methods that pass a connection string straight to the adapter or use
        /// a local connection leave it untouched.
        /// </summary>
        NpgsqlConnection PostgresqlConn;

        /// <summary>
        /// To Test the Connection to Postgresql
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        public KeyValuePair<bool, string> TestConnection(string ConnectionString)
        {
            // Starts as the default pair (false, null) and is replaced on each path, so callers
            // always get either (true, "") or (false, error message).
            KeyValuePair<bool, string> result = new KeyValuePair<bool, string>();
            try
            {
                // Opening the connection is the whole test: bad credentials, an unreachable host
                // or an invalid string all throw and end up in the catch block.
                PostgresqlConn = new NpgsqlConnection(ConnectionString);

                if (PostgresqlConn.State == ConnectionState.Closed)
                {
                    PostgresqlConn.Open();

                    result = new KeyValuePair<bool, string>(true, "");
                    PostgresqlConn.Close();
                }
                else
                {
                    PostgresqlConn.Close();
                    result = new KeyValuePair<bool, string>(true, "");
                }
                return result;
            }
            catch (Exception exc)
            {
                // A failed test is logged and reported in the pair instead of thrown, unlike the
                // query methods below, which rethrow.
                Logger4Net.WriteException(exc);
                result = new KeyValuePair<bool, string>(false, exc.Message);
                return result;
            }
            finally
            {

                // Runs after either return, so the connection is closed even if Close in the try
                // block was skipped by an exception.
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }

        }
        /// <summary>
        /// Used to get the lsit of Databases
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public DataSet GetDatabaseList(string ConnStr, string user)
        {

            try
            {
                // The user parameter is not used; the list comes from pg_database in a single
                // column aliased NAME.
                string SQuery = @"select datname as NAME from pg_database";
                PostgresqlConn = new NpgsqlConnection(ConnStr);

                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                DataSet ds = new DataSet();
                // Fill opens the closed connection, runs the query and closes it again, so the
                // finally check normally finds it closed already.
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {
                // Only closes a connection left open, such as when Fill is interrupted while it is
                // open.
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }

        }
        /// <summary>
        /// To get Table List from the Databse
        /// </summary>
        /// <param name="DataBase"></param>
        /// <returns></returns>
        public DataSet GetTablesList(string ConnStr, string DataBase)
        {
            DataSet ds = new DataSet();

            try
            {
                // The catalog is matched in three spellings because PostgreSQL keeps names in the
                // case they were created with; for "Sales" the filter accepts "Sales", "SALES" or
                // "sales". Only base tables are returned, not views.
                string SQuery = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'BASE TABLE' and (TABLE_CATALOG = @database or TABLE_CATALOG = @databaseUpper or TABLE_CATALOG = @databaseLower)";
                PostgresqlConn = new NpgsqlConnection(ConnStr);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                // Values are bound as parameters, so the database name is never spliced into the
                // SQL text; a null DataBase throws at ToUpper before any query runs.
                dataAdapter.SelectCommand.Parameters.AddWithValue("database", DataBase);
                dataAdapter.SelectCommand.Parameters.AddWithValue("databaseUpper", DataBase.ToUpper());
                dataAdapter.SelectCommand.Parameters.AddWithValue("databaseLower", DataBase.ToLower());
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }


        }
        /// <summary>
        /// To get the Column names for the given table
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Tablename"></param>
        /// <returns></returns>
        public DataSet GetColumns(string ConnStr, string Database, string Tablename, string Node, string root)
        {
            try
            {
                // Table names are compared in upper case on both sides, and the subquery limits
                // matches to names that pg_tables also lists; the aliases give the columns names
                // such as DATA_LENGTH, COLUMN_ID and NULLABLE.
                string SQuery = @"   SELECT COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH as DATA_LENGTH,ORDINAL_POSITION as COLUMN_ID ,IS_NULLABLE as NULLABLE,COLUMN_DEFAULT as DATA_DEFAULT  FROM information_schema.columns WHERE UPPER(TABLE_NAME) = @input and UPPER(TABLE_NAME) IN (SELECT UPPER(TABLENAME) from pg_tables where  UPPER(TABLENAME)=@input)";
                SQuery = SQuery.Replace(":database:", Database.ToUpper().Trim());
                PostgresqlConn = new NpgsqlConnection(ConnStr);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                // The name is trimmed and upper-cased to fit the UPPER comparisons, so "orders "
                // becomes "ORDERS" and matches a table stored as orders or Orders.
                dataAdapter.SelectCommand.Parameters.AddWithValue("input", Tablename.ToUpper().Trim());
                DataSet ds = new DataSet();
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }


        }
        /// <summary>
        /// To get the Column names for the given table
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Tablename"></param>
        /// <returns></returns>
        public DataSet GetTableDescription(string ConnStr, string Database, string Tablename)
        {
            DataSet ds = new DataSet();

            try
            {
                try
                {
                    // Same column metadata under other names (DATA_TYPE is also exposed as
                    // ColumnType and the length as DATA_LENGTH). The catalog accepts three
                    // spellings but TABLE_NAME must match exactly, including case.
                    string SQuery = @"select COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH,IS_NULLABLE,TABLE_CATALOG,TABLE_NAME,DATA_TYPE as ColumnType,CHARACTER_MAXIMUM_LENGTH as DATA_LENGTH from INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_CATALOG=@database or TABLE_CATALOG=@databaseUpper or TABLE_CATALOG=@databaseLower) AND TABLE_NAME=@input";
                    PostgresqlConn = new NpgsqlConnection(ConnStr);
                    NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("database", Database);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("databaseUpper", Database.ToUpper());
                    dataAdapter.SelectCommand.Parameters.AddWithValue("databaseLower", Database.ToLower());
                    // A null table name is sent as an empty string.
                    dataAdapter.SelectCommand.Parameters.AddWithValue("input", Tablename ?? string.Empty);
                    dataAdapter.Fill(ds);

                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                    throw exc;
                }
            }
            finally
            {

                // The DataSet is returned after the finally block, so on success callers get the
                // filled set; on failure the inner catch has already logged and rethrown.
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
            return ds;

        }
        /// <summary>
        /// To get Records for the given table
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="TableName"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public DataSet GetRecords(string ConnStr, string Database, string TableName, int page)
        {
            DataSet ds = new DataSet();
            try
            {
                try
                {
                    // The table name is put into the SQL text as given, so the caller must pass a
                    // ready-to-use identifier (quoted if it needs quoting); it cannot be bound as
                    // a parameter.
                    string SQuery = "select * from :input:";
                    var pageSize = 5000;
                    SQuery = SQuery.Replace(":input:", TableName);
                    SQuery.Trim();
                    PostgresqlConn = new NpgsqlConnection(ConnStr);
                    NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                    dataAdapter.Fill(ds);
                    // An RNUM column, when present in the result, is dropped before the DataSet is
                    // returned; AcceptChanges leaves every remaining row marked unchanged.
                    if (ds.Tables[0].Columns.Contains("RNUM"))
                    {
                        ds.Tables[0].Columns.Remove("RNUM");
                        ds.AcceptChanges();
                    }

                }
                catch (Exception exc)
                {
                    Logger4Net.WriteException(exc);
                    throw exc;
                }
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
            return ds;

        }
        /// <summary>
        /// To execute the Query Plan
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="Query"></param>
        /// <returns></returns>
        public DataSet GetQueryDetails(String connStr, String Query)
        {


            try
            {
                // Runs the caller's SQL text exactly as given, with no parameters or rewriting.
                PostgresqlConn = new NpgsqlConnection(connStr);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(Query, PostgresqlConn);
                DataSet ds = new DataSet();
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
        }
        /// <summary>
        /// To Get the Bi Usage Tracking Data from the BI Repository
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="Table_Name"></param>
        /// <param name="Start_Dt"></param>
        /// <param name="End_Dt"></param>
        /// <param name="RowCount"></param>
        /// <param name="Version"></param>
        /// <returns></returns>
        public DataSet GetBiUsageTrackingData(String ConnStr, String Table_Name, String Start_Dt, String End_Dt, int RowCount, int Version)
        {
            try
            {
                string SQuery = "";
                // Four query texts are possible: the version picks the columns and grouping, and
                // RowCount picks whether TOP(n) caps the rows. A RowCount of 0 means no cap. In
                // each, rows whose QUERY_TEXT begins with '{call NQSGetLevelDrillability' are
                // excluded, and START_TS must lie strictly between the two bounds.
                if (Version == BIVersions.OBIE11G)
                {

                    if (RowCount == 0)
                    {
                        // QUERY_BLOB is cut into six 4000-character pieces starting at 1, 4001,
                        // 8001, 12001, 16001 and 20001, grouped on with user, dashboard and path,
                        // and ranked by RUN_COUNT. For a 9,000-character blob, QUERY_TEXT1 holds
                        // characters 1–4000, QUERY_TEXT2 4001–8000 and QUERY_TEXT3 8001–9000;
                        // pieces past the end come back empty through ISNULL. Text after character
                        // 24,000 is not included.
                        SQuery = "SELECT USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000) AS QUERY_TEXT1, ISNULL(SUBSTRING(QUERY_BLOB, 4001, 4000), '') AS QUERY_TEXT2, ISNULL(SUBSTRING(QUERY_BLOB, 8001, 4000), '') AS QUERY_TEXT3, ISNULL(SUBSTRING(QUERY_BLOB, 12001, 4000), '') AS QUERY_TEXT4, ISNULL(SUBSTRING(QUERY_BLOB, 16001, 4000), '') AS QUERY_TEXT5, ISNULL(SUBSTRING(QUERY_BLOB, 20001, 4000), '') AS QUERY_TEXT6, COUNT(*) AS RUN_COUNT, CAST(AVG(TOTAL_TIME_SEC) as int) AS TOTAL_TIME_SEC FROM " + Table_Name + " WHERE (QUERY_TEXT NOT LIKE '{call NQSGetLevelDrillability%') AND (START_TS > CONVERT(varchar,@startDt, 120)) AND (START_TS < CONVERT(varchar,@endDt, 120)) GROUP BY USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000), ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '') ORDER BY RUN_COUNT DESC";
                    }
                    else
                    {
                        SQuery = "SELECT TOP(" + RowCount + ") USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000) AS QUERY_TEXT1, ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), '') AS QUERY_TEXT2, ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), '') AS QUERY_TEXT3, ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), '') AS QUERY_TEXT4, ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), '') AS QUERY_TEXT5, ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '') AS QUERY_TEXT6, COUNT(*) AS RUN_COUNT, CAST(AVG(TOTAL_TIME_SEC) as int) AS TOTAL_TIME_SEC FROM " + Table_Name + " WHERE (QUERY_TEXT NOT LIKE '{call NQSGetLevelDrillability%') AND (START_TS > CONVERT(varchar,@startDt, 120)) AND (START_TS < CONVERT(varchar,@endDt, 120)) GROUP BY USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000), ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '') ORDER BY RUN_COUNT DESC";
                    }
                }
                else
                {
                    if (RowCount == 0)
                        SQuery = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS,CAST(AVG(TOTAL_TIME_SEC) as INT) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + Table_Name + " WHERE QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@startDt,120) and START_TS<CONVERT(varchar,@endDt,120) GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS ORDER BY COUNT(*) DESC";
                    else
                        SQuery = "select top(" + RowCount + ") USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS,CAST(AVG(TOTAL_TIME_SEC) as INT) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@startDt,120) and START_TS<CONVERT(varchar,@endDt,120) GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS ORDER BY COUNT(*) DESC";

                }
                // Table_Name is part of the text, while both dates are bound as parameters; a null
                // date is sent as an empty string.
                PostgresqlConn = new NpgsqlConnection(ConnStr);

                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                dataAdapter.SelectCommand.Parameters.AddWithValue("startDt", Start_Dt ?? string.Empty);
                dataAdapter.SelectCommand.Parameters.AddWithValue("endDt", End_Dt ?? string.Empty);

                DataSet ds = new DataSet();
                dataAdapter.Fill(ds);

                // For this version the six pieces are joined back into a single QUERY_TEXT column,
                // so callers read the same column name whichever version was queried.
                if (Version == BIVersions.OBIE11G)
                {
                    ds.Tables[0].Columns.Add("QUERY_TEXT");
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // ToString on each piece returns an empty string for DBNull, so missing
                        // pieces add nothing; the 9,000-character example above is rebuilt to its
                        // full length.
                        ds.Tables[0].Rows[i]["QUERY_TEXT"] = ds.Tables[0].Rows[i]["QUERY_TEXT1"].ToString() + ds.Tables[0].Rows[i]["QUERY_TEXT2"].ToString() + ds.Tables[0].Rows[i]["QUERY_TEXT3"].ToString() + ds.Tables[0].Rows[i]["QUERY_TEXT4"].ToString() + ds.Tables[0].Rows[i]["QUERY_TEXT5"].ToString() + ds.Tables[0].Rows[i]["QUERY_TEXT6"].ToString();
                    }
                }
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }

        }
        /// <summary>
        /// To Get the Bi Usage Tracking Data from the BI Repository
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="Table_Name"></param>
        /// <param name="Start_Dt"></param>
        /// <param name="End_Dt"></param>
        /// <param name="Version"></param>
        /// <returns></returns>
        public DataSet GetBiUsageTrackingDataForReplay(String ConnStr, String Table_Name, String Start_Dt, String End_Dt, int Version)
        {
            try
            {
                string SQuery = "";
                if (Version == BIVersions.OBIE11G)
                {
                    // Unlike the tracking query, rows are not grouped, so each tracked run comes
                    // back separately. START_TS is replaced by the timestamp minus the start bound
                    // under the same column name; this variant returns QUERY_BLOB whole.
                    SQuery = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_BLOB,START_TS-CONVERT(varchar,@startDt,120) as START_TS from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@startDt,120) and START_TS<CONVERT(varchar,@endDt,120)";
                }
                else
                {
                    // Same row filter and START_TS arithmetic, returning QUERY_TEXT instead of
                    // QUERY_BLOB.
                    SQuery = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS-CONVERT(varchar,@startDt,120) as START_TS from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@startDt,120) and START_TS<CONVERT(varchar,@endDt,120)";
                }
                PostgresqlConn = new NpgsqlConnection(ConnStr);

                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                // Both bounds are bound by name; @startDt appears twice in the text and both uses
                // take this one value.
                dataAdapter.SelectCommand.Parameters.AddWithValue("startDt", Start_Dt ?? string.Empty);
                dataAdapter.SelectCommand.Parameters.AddWithValue("endDt", End_Dt ?? string.Empty);

                DataSet ds = new DataSet();
                dataAdapter.Fill(ds);
                return ds;
            }

            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }

        }
        /// <summary>
        /// To Execute the Query
        /// </summary>
        /// <param name="Query"></param>
        /// <returns></returns>
        public DataSet GetAllRows(string Query, string ConnStr)
        {
            try
            {
                DataSet ds = new DataSet();
                // The adapter is built from the connection string, so it creates and owns its own
                // connection and PostgresqlConn is not involved. Exceptions here are rethrown
                // without being logged.
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(Query, ConnStr);
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }

        }
        /// <summary>
        /// To Execute the Query
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="Query"></param>
        /// <param name="PageNo"></param>
        /// <returns></returns>
        public DataSet ExecuteQuery(string ConnStr, string Query, int PageNo)
        {

            try
            {
                // Tabs and line breaks become spaces and the ends are trimmed, so a multi-line
                // query reaches the server as a single line.
                Query = Query.Replace("\t", " ");
                Query = Query.Replace("\n", " ");
                Query = Query.Trim();
                DataSet ds = new DataSet();
                // The adapter takes its own copy of the text at this point; the query it runs is
                // the cleaned text above.
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(Query, ConnStr);
                if (Query.ToLower().Contains("count(*)") || Query.Contains("TOP(100)"))
                    Query = Query;
                else
                    Query = Query + " LIMIT 100";
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
        }
        /// <summary>
        /// To get the Count of the Rows for the given query
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="Query"></param>
        /// <returns></returns>
        public int ExecuteQueryCount(string ConnStr, string Query, int PageNo)
        {
            int count = 0;
            try
            {
                Query = Query.Replace("\t", " ");
                Query = Query.Replace("\n", " ");
                Query = Query.Trim();
                DataSet ds = new DataSet();
                // Uses a local connection rather than the shared field.
                NpgsqlConnection ObjConn = new NpgsqlConnection(ConnStr);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(Query, ObjConn);
                if (Query.ToLower().Contains("count(*)") || Query.Contains("TOP(100)"))
                    Query = Query;
                else
                    Query = Query + " LIMIT 100";
                dataAdapter.Fill(ds);
                return count;
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
        }
        /// <summary>
        /// Used to get the Table Schema for the given Query
        /// </summary>
        /// <param name="ConnStr"></param>
        /// <param name="Query"></param>
        /// <returns></returns>
        public DataTable ExecuteQuerySchema(string ConnStr, string Query)
        {
            try
            {
                Query = Query.Replace("\t", " ");
                Query = Query.Replace("\n", " ");
                Query = Query.Trim();
                DataSet ds = new DataSet();
                // Appends a row cap unless the text has "count(*)" in any case or exactly
                // "TOP(100)": "select * from t" becomes "select * from t LIMIT 100", while "SELECT
                // COUNT(*) FROM t" is left as it is. Here the change is made before the adapter is
                // created, so it takes effect.
                if (Query.ToLower().Contains("count(*)") || Query.Contains("TOP(100)"))
                    Query = Query;
                else
                    Query = Query + " LIMIT 100";
                // Built from the connection string, so the adapter manages its own connection.
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(Query, ConnStr);
                dataAdapter.Fill(ds);
                // Only the first result table is returned; a statement that yields no table throws
                // here, and the exception is logged and rethrown.
                return ds.Tables[0];
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
        }
        public DataSet ExecuteExplainPlan(string ConnStr, string Query, int PageNo)
        {



            DataSet ds = new DataSet();
            try
            {

                // The connection is opened explicitly here, so Fill leaves it open and it has to
                // be closed by the code below or by the finally block.
                PostgresqlConn = new NpgsqlConnection(ConnStr);
                if (PostgresqlConn.State == ConnectionState.Closed)
                {
                    PostgresqlConn.Open();
                }

                NpgsqlCommand cmd = new NpgsqlCommand();
                cmd.Connection = PostgresqlConn;
                cmd.CommandText = Query;
                cmd.CommandType = CommandType.Text;
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
                da.Fill(ds);
                // Closed as soon as the rows are read, before the RNUM step.
                if (PostgresqlConn.State == ConnectionState.Open)
                    PostgresqlConn.Close();
                // RNUM is dropped when present, as in GetRecords.
                if (ds.Tables[0].Columns.Contains("RNUM"))
                {
                    ds.Tables[0].Columns.Remove("RNUM");
                    ds.AcceptChanges();
                }
                DB.Close(cmd);
            }
            catch (Exception exc)
            {
                // Unlike the other query methods, the error is only logged; the caller receives
                // whatever the DataSet held when the failure happened, which may be no tables at
                // all.
                Logger4Net.WriteException(exc);
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                    PostgresqlConn.Close();
            }
            return ds;


        }

        public DataSet GetViewsList(string ConnStr, string Database, string TableSchema)
        {
            DataSet ds = new DataSet();
            try
            {
                // Unlike GetTablesList, the catalog must match exactly in one spelling; a null
                // Database is sent as an empty string. TableSchema is not used.
                string SQuery = "select table_name from INFORMATION_SCHEMA.views WHERE TABLE_CATALOG = @database";
                PostgresqlConn = new NpgsqlConnection(ConnStr);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SQuery, PostgresqlConn);
                dataAdapter.SelectCommand.Parameters.AddWithValue("database", Database ?? string.Empty);
                dataAdapter.Fill(ds);
                return ds;

            }
            catch (Exception exce)
            {
                Logger4Net.WriteException(exce);
                throw exce;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }
        }

        public DataSet GetSynonymsList(string ConnStr, string Database, string TableSchema)
        {
            DataSet ds = new DataSet();
            return ds;
        }

        public bool CreateAlterPrimarykey(string ConnStr, string Tablename, string ColumnName)
        {
            bool result = false;
            try
            {
                PostgresqlConn = new NpgsqlConnection(ConnStr);
                NpgsqlCommand cmd = new NpgsqlCommand();
                cmd.Connection = PostgresqlConn;
                // Calls the database routine PROC_ADD_PRIMARYKEY with the table and column names
                // as text parameters.
                cmd.CommandText = "PROC_ADD_PRIMARYKEY";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_TABLENAME", NpgsqlTypes.NpgsqlDbType.Text).Value = Tablename;
                cmd.Parameters.Add("p_COLUMN_NAME", NpgsqlTypes.NpgsqlDbType.Text).Value = ColumnName;
                if (PostgresqlConn.State == ConnectionState.Closed)
                    PostgresqlConn.Open();

                int id = cmd.ExecuteNonQuery();
                // Returns true only when the affected count is exactly 1; any other count gives
                // false, while errors are logged and rethrown.
                if (id == 1)
                    result = true;
                return result;

            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
                throw exc;
            }
            finally
            {

                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();

            }



        }

        public List<string> GetDatabaseList(Selvivik.Common.Data.Database database)
        {
            List<string> resultList;

            try
            {
                resultList = new List<string>();

                // Template databases are excluded, unlike the DataSet overload of GetDatabaseList,
                // which lists every row of pg_database.
                String metadataQuery = "select datname from pg_database where datistemplate = false;";
                // An empty list is returned when DB.CreateDataSet gives null or a set with no
                // tables.
                DataSet metadataset = DB.CreateDataSet(database, metadataQuery, "pg_database_list");
                if (metadataset != null && metadataset.Tables.Count > 0)
                {
                    // Takes the datname column of every row in order; a null name stays null in
                    // the list.
                    resultList = metadataset.Tables[0].AsEnumerable().Select(r =>
                            r.Field<string>("datname")).ToList();
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace, unlike the throw exc calls above.
                throw;
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();
            }

            return resultList;
        }
        public List<string> GetDatabaseList(string connectionString)
        {
            List<string> resultList;

            try
            {
                resultList = new List<string>();

                String metadataQuery = "select datname from pg_database where datistemplate = false;";
                // Same query and empty-list rule as the overload above, run through a connection
                // built from the string.
                PostgresqlConn = new NpgsqlConnection(connectionString);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(metadataQuery, PostgresqlConn);
                DataSet metadataset = new DataSet();
                dataAdapter.Fill(metadataset);
                if (metadataset != null && metadataset.Tables.Count > 0)
                {
                    resultList = metadataset.Tables[0].AsEnumerable().Select(r =>
                            r.Field<string>("datname")).ToList();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();
            }

            return resultList;
        }
        public List<string> GetDatabaseSchemasList(Selvivik.Common.Data.Database database)
        {
            List<string> resultList;

            try
            {
                resultList = new List<string>();

                // No catalog filter: every schema visible through information_schema.schemata is
                // returned.
                String metadataQuery = "select schema_name from information_schema.schemata";

                // The same table name is passed as in GetDatabaseList; the result is read only by
                // column name.
                DataSet metadataset = DB.CreateDataSet(database, metadataQuery, "pg_database_list");
                if (metadataset != null && metadataset.Tables.Count > 0)
                {
                    resultList = metadataset.Tables[0].AsEnumerable().Select(r =>
                            r.Field<string>("schema_name")).ToList();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();
            }

            return resultList;
        }
        public List<string> GetDatabaseSchemasList(string connectionString, string databaseName)
        {
            List<string> resultList;

            try
            {
                resultList = new List<string>();

                // Filters schemas by catalog, matching the name exactly; a null name is sent as an
                // empty string.
                String metadataQuery = "select schema_name from information_schema.schemata where catalog_name=@databaseName";
                PostgresqlConn = new NpgsqlConnection(connectionString);
                NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(metadataQuery, PostgresqlConn);
                dataAdapter.SelectCommand.Parameters.AddWithValue("databaseName", databaseName ?? string.Empty);
                DataSet metadataset = new DataSet();
                dataAdapter.Fill(metadataset);
                if (metadataset != null && metadataset.Tables.Count > 0)
                {
                    resultList = metadataset.Tables[0].AsEnumerable().Select(r =>
                            r.Field<string>("schema_name")).ToList();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open) PostgresqlConn.Close();
            }

            return resultList;
        }
        public void BulkCopy(Repository repository, string tableName, DataTable data)
        {
            // A null table is ignored; an empty table still starts and completes an import with no
            // rows.
            if (data == null) return;

            // The repository is registered with DBManager first, then looked up by its
            // Display_name, so that name is the key into DBManager.Databases.
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            // Column names are taken in the DataTable's own order; this single array drives both
            // the COPY column list and the order of values written per row, which must match.
            string[] columns = data.Columns.Cast<DataColumn>()
                .Select(dc => dc.ColumnName).ToArray();
            using (DbConnection connection = DB.CreateConnection(database))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                using (DbCommand command = connection.CreateCommand())
                {
                    // Each name is double-quoted so case is kept: columns Id and Name give COPY
                    // t("Id", "Name") FROM STDIN (FORMAT BINARY). The outer String.Join over a
                    // one-element array returns that element unchanged.
                    command.CommandText = String.Format("COPY {0}({1}) FROM STDIN (FORMAT BINARY)",
                    tableName, String.Join(",", new string[] { $"\"{String.Join("\", \"", columns)}\"" }));
                    // This text is only logged at debug level; serializeDataTable builds an
                    // identical statement for the import it actually runs.
                    Logger4Net.Write(LogLevel.Debug, System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + command.CommandText);

                    // Any failure during the copy is logged and not rethrown, so the caller gets
                    // no sign that rows were not loaded.
                    try
                    {
                        this.serializeDataTable(connection, data, tableName, columns);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
        }
        void serializeDataTable(DbConnection connection, DataTable datatable, string tableName, string[] columnNamesInFixedOrder)
        {
            // The DbConnection must be an NpgsqlConnection, because only it offers
            // BeginBinaryImport; the as cast gives null otherwise.
            NpgsqlConnection pgConnection = connection as NpgsqlConnection;

            // The COPY text is built the same way as in BulkCopy, from the same column array, so
            // every row is written in that column order.
            using (var writer = pgConnection.BeginBinaryImport($"COPY {tableName}({String.Join(",", new string[] { $"\"{String.Join("\", \"", columnNamesInFixedOrder)}\"" })}) FROM STDIN (FORMAT BINARY)"))
            {
                var rowActions = new List<Action<DataRow>>();

                // Maps each supported .NET column type to a writer call with a fixed PostgreSQL
                // type; every entry sends null as a COPY null. A column of any other type has no
                // entry and makes the dictionary lookup throw on the first row.
                Dictionary<Type, Action<Object>> serializeByType = new Dictionary<Type, Action<Object>>();
                serializeByType.Add(typeof(Boolean), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Boolean)o, NpgsqlTypes.NpgsqlDbType.Boolean); });
                serializeByType.Add(typeof(String), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((String)o, NpgsqlTypes.NpgsqlDbType.Varchar); });
                serializeByType.Add(typeof(DateTime), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((DateTime)o, NpgsqlTypes.NpgsqlDbType.Date); });
                serializeByType.Add(typeof(Byte), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Byte)o, NpgsqlTypes.NpgsqlDbType.Bytea); });
                serializeByType.Add(typeof(Int32), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Int32)o, NpgsqlTypes.NpgsqlDbType.Integer); });
                serializeByType.Add(typeof(Int64), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Int64)o, NpgsqlTypes.NpgsqlDbType.Bigint); });
                serializeByType.Add(typeof(Double), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Double)o, NpgsqlTypes.NpgsqlDbType.Double); });
                serializeByType.Add(typeof(Decimal), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Decimal)o, NpgsqlTypes.NpgsqlDbType.Numeric); });
                serializeByType.Add(typeof(Single), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Single)o, NpgsqlTypes.NpgsqlDbType.Real); });
                serializeByType.Add(typeof(Int16), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((Int16)o, NpgsqlTypes.NpgsqlDbType.Smallint); });
                serializeByType.Add(typeof(TimeSpan), o => { if (o == null) { writer.WriteNull(); return; } else writer.Write((TimeSpan)o, NpgsqlTypes.NpgsqlDbType.Interval); });

                // Builds one closure per column that captures its type and name, so the type
                // lookup is not repeated column by column while reading the DataTable.
                foreach (var column in columnNamesInFixedOrder)
                {
                    var type = datatable.Columns[column].DataType;

                    // DBNull cells are turned into null so the chosen writer emits a COPY null
                    // instead of trying to cast DBNull.
                    rowActions.Add(row => serializeByType[type](row.IsNull(column) ? null : row[column]));
                }

                // Each row is started and then given exactly one value per column, in the order of
                // the COPY column list.
                foreach (DataRow record in datatable.Rows)
                {
                    writer.StartRow();
                    rowActions.ForEach(action => action(record));

                }

                // Complete finishes the import; disposing the importer without calling it cancels
                // the import and loads none of the rows.
                writer.Complete();
            }
        }
    }
}
