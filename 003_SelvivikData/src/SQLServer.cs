/*
 * Runs catalog lookups, table reads, usage-tracking reports, ad-hoc queries and showplan requests
 * against SQL Server, and returns the results as DataSets or a DataTable. Most methods build a new
 * SqlConnection from the connection string they are given, store it in the shared sqlConn field,
 * and let a SqlDataAdapter fill the result. Most catch blocks log the exception before rethrowing
 * it. Table names pass through QuoteTableName, and values such as the database name or date bounds
 * are sent as command parameters. No method relies on another having been called first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security;
using System.Management.Automation;
using System.Text.RegularExpressions;


namespace Selvivik.Data
{

    public class SQLServer
    {
        /// <summary>
        /// Most methods replace this with a fresh connection on each call. The finally blocks close
        /// it only if it is still open, because SqlDataAdapter.Fill closes a connection that it
        /// opened itself.
        /// </summary>
        SqlConnection sqlConn;

        /// <summary>
        /// Returns (true, "") when the connection string opens a connection, and (false, exception
        /// message) when opening throws. The connection is closed again either way.
        /// </summary>
        public KeyValuePair<bool, string> TestConnection(string ConnectionString)
        {
            KeyValuePair<bool, string> Status = new KeyValuePair<bool, string>();
            try
            {
                var connection = new SqlConnection(ConnectionString);
                sqlConn = connection;
                if (sqlConn.State == ConnectionState.Closed)
                {
                    // Opening is the actual test: a bad server, login or database makes Open
                    // throw, which sends control to the catch block.
                    sqlConn.Open();
                    Status = new KeyValuePair<bool, string>(true, "");
                    sqlConn.Close();
                    return Status;
                }
                else
                {
                    sqlConn.Close();
                    Status = new KeyValuePair<bool, string>(true, "");
                    return Status;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                // The failure is logged first, and its message is handed back to the caller
                // instead of being rethrown.
                Status = new KeyValuePair<bool, string>(false, ex.Message);
                return Status;
            }
            finally
            {
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }

            }
        }

        /// <summary>
        /// Lists every database name on the server from sys.databases, as one table with a single
        /// NAME column.
        /// </summary>
        public DataSet GetDatabaseList(string ConnStr, string user)
        {

            try
            {
                string Qry = "select NAME from SYS.DATABASES";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                DataSet obj_Ds = new DataSet();
                da.Fill(obj_Ds);
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            finally
            {
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }

            }
        }

        /// <summary>
        /// Returns the names of the views in the given catalog. The catalog is matched as a
        /// parameter value, never spliced into the SQL text.
        /// </summary>
        public DataSet GetViewsList(string ConnStr, string Database)
        {
            DataSet obj_Ds = new DataSet();
            try
            {
                string Qry = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'VIEW' and TABLE_CATALOG = @database";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                // A null database name is sent as an empty string, so the parameter always has a
                // value.
                da.SelectCommand.Parameters.AddWithValue("@database", Database ?? "");
                da.Fill(obj_Ds);
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same lookup as GetViewsList, but filtered to TABLE_TYPE 'SYNONYM'.
        /// </summary>
        public DataSet GetSynonymsList(string ConnStr, string Database)
        {
            DataSet obj_Ds = new DataSet();
            try
            {

                string Qry = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'SYNONYM' and TABLE_CATALOG = @database";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.SelectCommand.Parameters.AddWithValue("@database", Database ?? "");
                da.Fill(obj_Ds);
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Same lookup as GetViewsList, restricted to TABLE_TYPE 'BASE TABLE', so views are
        /// excluded.
        /// </summary>
        public DataSet GetTablesList(string ConnStr, string DataBase)
        {
            try
            {
                string Qry = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'BASE TABLE' and TABLE_CATALOG = @database";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.SelectCommand.Parameters.AddWithValue("@database", DataBase ?? "");
                DataSet obj_Ds = new DataSet();
                da.Fill(obj_Ds);
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns COLUMN_NAME and DATA_TYPE for the named table in the given catalog. Both values
        /// are bound as parameters, with null sent as an empty string.
        /// </summary>
        public DataSet GetColumns(string ConnStr, string Database, string Tablename, string Node, string root)
        {
           
            try
            {
                string Qry = "SELECT COLUMN_NAME,DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @input and TABLE_CATALOG = @database";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.SelectCommand.Parameters.AddWithValue("@database", Database ?? "");
                da.SelectCommand.Parameters.AddWithValue("@input", Tablename ?? "");
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        public DataSet GetTableDescription(string ConnStr, string Database, string Tablename)
        {
            DataSet obj_Ds = new DataSet();
            try
            {
                // DATA_LENGTH comes from CHARACTER_MAXIMUM_LENGTH, which is null for non-character
                // types. DATA_TYPE is returned a second time as ColumnType. Rows come back in
                // column definition order.
                string Qry = "select COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH as DATA_LENGTH,IS_NULLABLE,TABLE_CATALOG,TABLE_NAME,DATA_TYPE as ColumnType from INFORMATION_SCHEMA.COLUMNS WHERE TABLE_CATALOG=@database AND TABLE_NAME=@input ORDER BY ORDINAL_POSITION ASC";
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.SelectCommand.Parameters.AddWithValue("@database", Database ?? "");
                da.SelectCommand.Parameters.AddWithValue("@input", Tablename ?? "");
                da.Fill(obj_Ds);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            return obj_Ds;

        }

        /// <summary>
        /// Reads every row of the table. Callers get the whole table, not a page.
        /// </summary>
        public DataSet GetRecords(string ConnStr, string Database, string TableName, int page)
        {
            DataSet ds = new DataSet();
            try
            {
                string Qry = "select * from :input:";
                // The table name goes through QuoteTableName, so "dbo.Orders" becomes
                // "[dbo].[Orders]" before it replaces the :input: marker.
                Qry = Qry.Replace(":input:", QuoteTableName(TableName));
                Qry.Trim();
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.Fill(ds);
                // If the result contains a column named RNUM, that column is dropped from the
                // first table before the DataSet is returned.
                if (ds.Tables[0].Columns.Contains("RNUM"))
                {
                    ds.Tables[0].Columns.Remove("RNUM");
                    ds.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// Quotes each dot-separated part of a possibly qualified name with SqlCommandBuilder. A
        /// part that is already bracketed is unquoted first so it is not wrapped twice. For
        /// example, "dbo.[Sales]" gives "[dbo].[Sales]". A null or empty name yields a single
        /// quoted empty part.
        /// </summary>
        private static string QuoteTableName(string tableName)
        {
            SqlCommandBuilder builder = new SqlCommandBuilder();
            string[] parts = (tableName ?? "").Trim().Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                // Only parts that both start with '[' and end with ']' are unquoted. A lone "[" is
                // quoted as it stands.
                if (part.Length > 1 && part.StartsWith("[") && part.EndsWith("]"))
                {
                    part = builder.UnquoteIdentifier(part);
                }
                // QuoteIdentifier wraps the part in brackets and doubles any ']' inside it. This
                // keeps the part a single identifier.
                parts[i] = builder.QuoteIdentifier(part);
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Runs the given SQL text unchanged and returns all result sets the adapter fills.
        /// </summary>
        public DataSet GetQueryDetails(string connStr, string Query)
        {
            try
            {
                sqlConn = new SqlConnection(connStr);
                SqlDataAdapter da = new SqlDataAdapter(Query, sqlConn);
                DataSet obj_Ds = new DataSet();
                da.Fill(obj_Ds);
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Aggregates usage-tracking rows between two timestamps per user, dashboard, source path
        /// and query text, adding run counts and average duration, ordered by run count descending.
        /// Version selects how query text is read, and RowCount limits the rows, with 0 meaning no
        /// limit.
        /// </summary>
        public DataSet GetBiUsageTrackingData(string ConnStr, string Table_Name, string Start_Dt, string End_Dt, int RowCount, int Version)
        {
            try
            {
                string Qry = "";
                // Version 1 reads the query from QUERY_BLOB in 4000-character slices, and any
                // other version uses QUERY_TEXT directly.
                if (Version == 1)
                {
                    // A RowCount of 0 omits TOP, and any other value is placed into TOP(n).
                    if (RowCount == 0)
                    {
                        // The six slices start at positions 1, 4001, 8001, 12001, 16001 and 20001,
                        // covering the first 24000 characters. Slices past the end of the text
                        // become '' through ISNULL. The GROUP BY repeats the same slice
                        // expressions, because SQL Server requires each grouped expression to
                        // match the select list.
                        Qry = "SELECT USER_NAME, " +
                                "SAW_DASHBOARD, " +
                                "SAW_SRC_PATH, " +
                                "SUBSTRING(QUERY_BLOB, 1,4000) AS QUERY_TEXT1, " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 4001, 4000), '') AS QUERY_TEXT2, " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 8001, 4000), '') AS QUERY_TEXT3, " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 12001, 4000), '') AS QUERY_TEXT4, " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 16001, 4000), '') AS QUERY_TEXT5, " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 20001, 4000), '') AS QUERY_TEXT6, " +
                                "COUNT(*) AS RUN_COUNT, " +
                                "CAST(AVG(TOTAL_TIME_SEC) as int) AS TOTAL_TIME_SEC " +
                                "FROM " + QuoteTableName(Table_Name) +
                                " WHERE (QUERY_TEXT NOT LIKE '{call NQSGetLevelDrillability%')" +
                                " AND (START_TS > CONVERT(varchar,@StartDt, 120))" +
                                " AND (START_TS < CONVERT(varchar,@EndDt, 120))" +
                                " GROUP BY USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000), " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), ''), " +
                                "ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '')" +
                                " ORDER BY RUN_COUNT DESC";
                    }
                    else
                    {
                        Qry = "SELECT TOP(" + RowCount + ") USER_NAME, " +
                                 "SAW_DASHBOARD, " +
                                 "SAW_SRC_PATH, " +
                                 "SUBSTRING(QUERY_BLOB, 1,4000) AS QUERY_TEXT1, " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), '') AS QUERY_TEXT2, " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), '') AS QUERY_TEXT3, " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), '') AS QUERY_TEXT4, " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), '') AS QUERY_TEXT5, " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '') AS QUERY_TEXT6, " +
                                 "COUNT(*) AS RUN_COUNT, " +
                                 "CAST(AVG(TOTAL_TIME_SEC) as int) AS TOTAL_TIME_SEC " +
                                 "FROM " + QuoteTableName(Table_Name) +
                                 " WHERE (QUERY_TEXT NOT LIKE '{call NQSGetLevelDrillability%')" +
                                 " AND (START_TS > CONVERT(varchar,@StartDt, 120))" +
                                 " AND (START_TS < CONVERT(varchar,@EndDt, 120))" +
                                 " GROUP BY USER_NAME, SAW_DASHBOARD, SAW_SRC_PATH, SUBSTRING(QUERY_BLOB, 1,4000), " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 4001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 8001,4000), ''), " +
                                 "ISNULL(SUBSTRING(QUERY_BLOB, 12001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 16001,4000), ''), ISNULL(SUBSTRING(QUERY_BLOB, 20001,4000), '')" +
                                 " ORDER BY RUN_COUNT DESC";
                    }
                }
                else
                {
                    if (RowCount == 0)
                    {
                        Qry = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS,CAST(AVG(TOTAL_TIME_SEC) as INT) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + QuoteTableName(Table_Name) + " WHERE QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@StartDt,120) and START_TS<CONVERT(varchar,@EndDt,120) GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS ORDER BY COUNT(*) DESC";
                    }
                    else
                    {
                        Qry = "select top(" + RowCount + ") USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS,CAST(AVG(TOTAL_TIME_SEC) as INT) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + QuoteTableName(Table_Name) + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@StartDt,120) and START_TS<CONVERT(varchar,@EndDt,120) GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS ORDER BY COUNT(*) DESC";
                    }
                }
               
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                // The date bounds are parameters converted with style 120, the yyyy-mm-dd hh:mi:ss
                // form. Both bounds are exclusive because the filter uses > and <.
                da.SelectCommand.Parameters.AddWithValue("@StartDt", Start_Dt ?? "");
                da.SelectCommand.Parameters.AddWithValue("@EndDt", End_Dt ?? "");
                DataSet obj_Ds = new DataSet();
                da.Fill(obj_Ds);
                // For version 1, the slices are joined back into a single QUERY_TEXT column so
                // that callers see the same column name as in the other version.
                if (Version == 1)
                {
                    obj_Ds.Tables[0].Columns.Add("QUERY_TEXT");
                    for (int kcount = 0; kcount < obj_Ds.Tables[0].Rows.Count; kcount++)
                    {
                        // For example, a 9000-character blob arrives as slices of 4000, 4000 and
                        // 1000 characters plus three empty slices, and the concatenation restores
                        // all 9000 characters.
                        obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT"] = obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT1"].ToString() + obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT2"].ToString() + obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT3"].ToString() + obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT4"].ToString() + obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT5"].ToString() + obj_Ds.Tables[0].Rows[kcount]["QUERY_TEXT6"].ToString();
                    }
                }
                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            finally
            {
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }

            }
        }

        /// <summary>
        /// Returns the individual usage rows in the time window without grouping. Version 1 returns
        /// QUERY_BLOB, and other versions return QUERY_TEXT.
        /// </summary>
        public DataSet GetBiUsageTrackingDataForReplay(string ConnStr, string Table_Name, string Start_Dt, string End_Dt, int Version)
        {
            try
            {

                string Qry = "";
                if (Version == 1)
                {
                    // START_TS is returned as the row's timestamp minus the start bound, which
                    // puts each row relative to the beginning of the window.
                    Qry = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_BLOB,START_TS-CONVERT(varchar,@StartDt,120) as START_TS from " + QuoteTableName(Table_Name) + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@StartDt,120) and START_TS<CONVERT(varchar,@EndDt,120)";
                }
                else
                {
                    Qry = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,START_TS-CONVERT(varchar,@StartDt,120) as START_TS from " + QuoteTableName(Table_Name) + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and START_TS >CONVERT(varchar,@StartDt,120) and START_TS<CONVERT(varchar,@EndDt,120)";
                }
                sqlConn = new SqlConnection(ConnStr);
                SqlDataAdapter da = new SqlDataAdapter(Qry, sqlConn);
                da.SelectCommand.Parameters.AddWithValue("@StartDt", Start_Dt ?? "");
                da.SelectCommand.Parameters.AddWithValue("@EndDt", End_Dt ?? "");
                DataSet obj_Ds = new DataSet();
                da.Fill(obj_Ds);

                return obj_Ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            finally
            {
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }

            }
        }
        /// <summary>
        /// Runs the given query through an adapter built from the connection string, so the adapter
        /// opens and closes its own connection. Exceptions are rethrown without being logged.
        /// </summary>
        public DataSet GetAllRows(string Query, string ConnStr)
        {
            try
            {
                DataSet dataset = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(Query, ConnStr);
                da.Fill(dataset);

                return dataset;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Runs an ad-hoc query. A plain SELECT is capped at 100 rows.
        /// </summary>
        public DataSet ExecuteQuery(string ConnStr, string Query, int PageNo)
        {
            try
            {
                // Tabs and newlines become spaces, so the query is one line before the prefix
                // checks run.
                Query = Query.Replace("\t", " ");
                Query = Query.Replace("\n", " ");
                Query = Query.Trim();
                DataSet ds = new DataSet();
                // The adapter is built from the original text, and its CommandText is overwritten
                // later with the possibly capped query.
                SqlDataAdapter da = new SqlDataAdapter(Query, ConnStr);
                // The cap is added only when the text starts with "select" plus whitespace, does
                // not already start with DISTINCT, ALL or TOP, contains no "count(*)" and no
                // literal "TOP(100)".
                if (!Query.ToLower().Contains("count(*)") && !Query.Contains("TOP(100)") && Regex.IsMatch(Query, @"^select\s", RegexOptions.IgnoreCase) && !Regex.IsMatch(Query, @"^select\s+(distinct|all|top)\b", RegexOptions.IgnoreCase))
                {
                    // Substring(6) removes the six letters of "select". For example, "select a
                    // from t" becomes "Select TOP(100)  a from t".
                    Query = "Select TOP(100) " + Query.Substring(6);
                }
                else
                {
                    Query = Query;
                }
                da.SelectCommand.CommandText = Query;
                da.Fill(ds);


                return ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }


        }

        /// <summary>
        /// Applies the same 100-row cap as ExecuteQuery but returns only the first result table. A
        /// statement that returns no result set leaves no table, so the indexer throws, and that
        /// exception is logged and rethrown.
        /// </summary>
        public DataTable ExecuteQuerySchema(string ConnStr, string Query)
        {
            try
            {
                Query = Query.Replace("\t", " ");
                Query = Query.Replace("\n", " ");
                Query = Query.Trim();
                DataSet ds = new DataSet();
                if (!Query.ToLower().Contains("count(*)") && !Query.Contains("TOP(100)") && Regex.IsMatch(Query, @"^select\s", RegexOptions.IgnoreCase) && !Regex.IsMatch(Query, @"^select\s+(distinct|all|top)\b", RegexOptions.IgnoreCase))
                {
                    Query = "Select TOP(100) " + Query.Substring(6);
                }
                else
                {
                    Query = Query;
                }
                
                SqlDataAdapter da = new SqlDataAdapter(Query, ConnStr);
                da.Fill(ds);
               


                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }


        }

        /// <summary>
        /// Returns the estimated plan for a query instead of its results. SHOWPLAN_ALL is a
        /// per-session setting, so every step runs on the one connection opened here.
        /// </summary>
        public DataSet ExecuteExplainPlan(string ConnStr, string Query, int PageNo)
        {
            DataSet dsSrc = new DataSet();
            try
            {
                sqlConn = new SqlConnection(ConnStr);
                if (sqlConn.State == ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlConn;
                cmd.CommandText = "SET SHOWPLAN_ALL ON";
                cmd.CommandType = CommandType.Text;
                // While SHOWPLAN_ALL is on, statements are not executed and only their plan rows
                // are returned.
                cmd.ExecuteNonQuery();
                cmd.CommandText = Query;
                cmd.CommandType = CommandType.Text;
                // Executing the query here discards its plan output. The Fill that follows runs
                // the same command again on the still-open connection to capture the plan rows.
                cmd.ExecuteNonQuery();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dsSrc);
                // Turns the setting back off before the connection is closed.
                cmd.CommandText = "SET SHOWPLAN_ALL OFF";
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
                if (sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }
                if (dsSrc.Tables[0].Columns.Contains("RNUM"))
                {
                    dsSrc.Tables[0].Columns.Remove("RNUM");
                    dsSrc.AcceptChanges();
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged here. The caller gets whatever dsSrc holds, which may
                // have no tables.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }

            }
            return dsSrc;

        }

    }
}
