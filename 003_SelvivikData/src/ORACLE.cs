/*
 * Runs metadata and data queries against an Oracle server and returns the results as ADO.NET
 * DataSets or DataTables. Each public method takes a connection string, builds a fresh connection
 * into the shared OraConn field, fills a result through OracleDataAdapter or a data reader, and
 * closes the connection in a finally block. Most queries are built by text substitution. Schema
 * and table names are upper-cased and then either quote-escaped with EscapeLiteral when they sit
 * inside a string literal, or checked with CheckObjectName when they sit in a FROM clause as
 * identifiers. Most failures are logged through Logger4Net and rethrown; ExecuteExplainPlan only
 * logs, GetAllRows only rethrows, and TestConnection returns the error message in its result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;


using Selvivik.Common.Logging;

using Selvivik.Entities;
using Devart.Data.Oracle;

namespace Selvivik.Data
{
    /// <summary>
    /// Keeps no state besides OraConn, so calls need no particular order: every method works from
    /// the connection string passed to it.
    /// </summary>
    public class ORACLE
    {
        /// <summary>
        /// Most methods overwrite this with a new connection, so it refers only to the latest
        /// call's connection, and each finally block closes whatever it holds at that moment.
        /// GetAllRows and ExecuteQuerySchema leave it untouched, because their adapters take the
        /// connection string directly.
        /// </summary>
        OracleConnection OraConn;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. A'B
        /// becomes A''B; a null input gives null back.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// One part of an object name: either an unquoted identifier that starts with a letter and
        /// continues with letters, digits, _, $ or #, or a double-quoted name holding any
        /// characters except a double quote and NUL.
        /// </summary>
        private const string NamePart = "(?:[\\p{L}][\\p{L}\\p{N}_$#]*|\"[^\"\\u0000]+\")";

        /// <summary>
        /// Accepts only dot-separated chains of NamePart, e.g. SCOTT.EMP or SCOTT."MY TABLE". It
        /// returns the name unchanged, so callers can check and use it in one expression. Spaces
        /// outside quotes, semicolons and empty parts such as A..B are rejected.
        /// </summary>
        private static string CheckObjectName(string name)
        {
            // A null name is rejected here with ArgumentException before Regex.IsMatch sees it.
            if (name == null || !Regex.IsMatch(name, "^" + NamePart + "(?:\\." + NamePart + ")*$"))
            {
                throw new ArgumentException("Invalid object name: " + name);
            }
            return name;
        }

        /// <summary>
        /// Checks the Connection to the oracle server using the connection string
        /// provided
        /// </summary>
        /// <returns>true if successful</returns>
        public KeyValuePair<bool, string> TestConnection(string ConnectionString)
        {
            // Starts as the default pair (false, null), which is what the caller receives if the
            // connection turns out to be neither closed nor open.
            KeyValuePair<bool, string> result = new KeyValuePair<bool, string>();
            try
            {
                OraConn = new OracleConnection(ConnectionString);
                // A newly constructed connection is closed, so this branch attempts Open. If Open
                // succeeds, the result is (true, "") and the finally block closes the connection
                // again.
                if (OraConn.State == ConnectionState.Closed)
                {
                    OraConn.Open();
                    result = new KeyValuePair<bool, string>(true, "");
                    return result;
                }
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                    result = new KeyValuePair<bool, string>(true, "");
                    return result;
                }
                return result;
            }
            catch (Exception exp)
            {
                // Any failure, such as a malformed connection string or an unreachable server, is
                // logged and returned as (false, message) instead of being thrown.
                Selvivik.Common.Logging.Logger4Net.WriteException(exp);
                result = new KeyValuePair<bool, string>(false, exp.Message);
                return result;
            }
            finally
            {                
                // Runs after the return value is fixed, so the connection opened above does not
                // stay open.
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

        /// <summary>
        /// Gets the database list in the Oracle server
        /// </summary>
        /// <param name="ConnStr">connection String</param>
        /// <returns>dataset with a set of database</returns>
        public DataSet GetDatabaseList(string ConnStr)
        {
            try
            {
                // Oracle users correspond to schemas, so this sorted USERNAME list serves as the
                // database list. The result holds one table with one column.
                string Query = @"select USERNAME from all_users order by USERNAME";
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                DataSet dataset = new DataSet();
                // Fill opens the closed connection itself and closes it again afterwards.
                OraAdapter.Fill(dataset);
                return dataset;
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                // Logs, then rethrows, so callers still see the exception.
                throw exp;
            }
            finally
            {
                // Because Fill closes what it opened, this check usually finds nothing to close.
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

        /// <summary>
        /// Gets the views list in the Database
        /// </summary>
        /// <param name="ConnStr">connection string</param>
        /// <param name="Database">db</param>
        /// <returns>dataset with a set of views</returns>
        public DataSet GetViewsList(string ConnStr, string Database)
        {
            DataSet list = new DataSet();
            try
            {
                // The schema name lands inside a quoted literal, so it goes through EscapeLiteral
                // rather than CheckObjectName.
                string Query = @"select VIEW_NAME from all_views where owner = ':database:'";
                // Upper-casing matches how the dictionary stores unquoted names, e.g. scott
                // matches owner SCOTT. A null Database throws NullReferenceException here, which
                // is logged and rethrown.
                Query = Query.Replace(":database:", EscapeLiteral(Database.ToUpper()));
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                OraAdapter.Fill(list);
                return list;
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

        /// <summary>
        /// Gets the synonyms list in the Database
        /// </summary>
        /// <param name="ConnStr">connection string</param>
        /// <param name="Database">db</param>
        /// <returns>dataset with a set of synonyms</returns>
        public DataSet GetSynonymsList(string ConnStr, string Database)
        {
            DataSet list = new DataSet();
            try
            {
                // USER_SYNONYMS lists only synonyms owned by the connected user. The result is
                // therefore that user's synonyms that point at objects in the given schema, not
                // synonyms owned by that schema.
                string Query = "select SYNONYM_NAME from USER_SYNONYMS where TABLE_OWNER = ':database:'";
                Query = Query.Replace(":database:", EscapeLiteral(Database.ToUpper()));
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                OraAdapter.Fill(list);
                return list;
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

        /// <summary>
        /// Lists tables owned by the given schema from ALL_TABLES, so only tables visible to the
        /// connected user appear.
        /// </summary>
        public DataSet GetTablesList(string ConnStr, string DataBase)
        {
            try
            {
                string Query = @"select TABLE_NAME from all_tables where owner = ':database:'";
                // The connection string must split on ';' into at least two parts, and the second
                // part must contain '='. Otherwise these lines throw IndexOutOfRangeException,
                // which is logged and rethrown before any query runs.
                String[] tmpSplit = ConnStr.Split(';');
                String[] tmpSplit1 = tmpSplit[1].Split('=');
                String UserName = tmpSplit1[1].ToUpper();
                Query = Query.Replace(":database:", EscapeLiteral(DataBase.ToUpper()));
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                DataSet dataset = new DataSet();
                OraAdapter.Fill(dataset);
                return dataset;
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }
        /// <summary>
        /// Returns one row per column of the table in column_id order, with type, length,
        /// precision, scale, nullable flag and default. Schema and table names are upper-cased and
        /// quote-escaped as literals, and both must be non-null.
        /// </summary>
        public DataSet GetColumns(string ConnStr, string Database, string Tablename, string Node, string root, bool IsWorkSchema)
        {
            try
            {
                string query = String.Empty;
                query = "select column_name,data_type,data_length,data_precision,data_scale,nullable,column_id,data_default from all_tab_columns where table_name = ':input:' and owner = ':database:' order by column_id asc";
                query = query.Replace(":database:", EscapeLiteral(Database.ToUpper()));
                query = query.Replace(":input:", EscapeLiteral(Tablename.ToUpper()));
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(query, OraConn);
                DataSet dataset = new DataSet();
                OraAdapter.Fill(dataset);
                return dataset;
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

        /// <summary>
        /// Gives a narrower column description than GetColumns: name, type, length and nullable,
        /// with data_type repeated under the unquoted alias ColumnType. The DataSet is returned
        /// after the finally block and holds one table on success.
        /// </summary>
        public System.Data.DataSet GetTableDescription(string ConnStr, string Database, string Tablename)
        {
            String Query = "";
            System.Data.DataSet DbDataSet = new System.Data.DataSet();
            try
            {
                Query = @"SELECT column_name, data_type,data_length, nullable, data_type as ColumnType FROM all_tab_columns WHERE owner = ':database:' and table_name=':input:' order by column_id asc";

                Query = Query.Replace(":database:", EscapeLiteral(Database.ToUpper()));
                Query = Query.Replace(":input:", EscapeLiteral(Tablename.ToUpper()));
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                OraAdapter.Fill(DbDataSet);
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
            return DbDataSet;
        }

        /// <summary>
        /// Reads one page of up to 5000 rows from a table using nested ROWNUM filters; page is
        /// zero-based.
        /// </summary>
        public System.Data.DataSet GetRecords(string ConnStr, string Database, string TableName, int page)
        {
            String Query = "";
            System.Data.DataSet DbDataSet = new System.Data.DataSet();
            try
            {
                // The inner select numbers rows up to the last wanted one as rnum, and the outer
                // select drops those below the first. The innermost select has no ORDER BY, so
                // which rows land on a page follows the order Oracle returns them in.
                Query = @"select * from ( select a.*, rownum rnum from (select * from :database:.:input:) a where rownum <= :lastrow: ) where rnum >= :firstrow:";
                int PAGE_SIZE = 5000;
                // Example: page 2 gives TotalRows 10000, so firstrow is 10001 and lastrow is
                // 15000. Page 0 gives rows 1 to 5000.
                int TotalRows = page * PAGE_SIZE;
                // Schema and table are identifiers in the FROM clause, not literals, so both must
                // pass CheckObjectName after upper-casing. A failure throws ArgumentException,
                // which is logged and rethrown.
                Query = Query.Replace(":database:", CheckObjectName(Database.ToUpper()));
                Query = Query.Replace(":input:", CheckObjectName(TableName.ToUpper()));
                Query = Query.Replace(":firstrow:", Convert.ToString(TotalRows + 1));
                Query = Query.Replace(":lastrow:", Convert.ToString(TotalRows + PAGE_SIZE));
                Query = Query.Trim();
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                OraAdapter.Fill(DbDataSet);
                // The helper column rnum comes back as RNUM and is removed so callers see only the
                // table's own columns. AcceptChanges then marks the loaded rows as unchanged.
                if (DbDataSet.Tables[0].Columns.Contains("RNUM"))
                {
                    DbDataSet.Tables[0].Columns.Remove("RNUM");
                    DbDataSet.AcceptChanges();
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
            return DbDataSet;
        }
        /// <summary>
        /// Aggregates BI usage-tracking rows between two timestamps into one row per distinct
        /// query, with its run count and truncated average time.
        /// </summary>
        public DataSet GetBiUsageTrackingData(string ConnStr, string Table_Name, string Start_Dt, string End_Dt, int RowCount, int Version)
        {
            try
            {
                // The table name lands in FROM, so it is checked as an identifier. The two date
                // strings land inside literals, so they are quote-escaped.
                Table_Name = CheckObjectName(Table_Name);
                Start_Dt = EscapeLiteral(Start_Dt);
                End_Dt = EscapeLiteral(End_Dt);
                string Query = "";
                // For 11g the query text is read from the QUERY_BLOB LOB in six 4000-character
                // slices at offsets 1, 4001, 8001, 12001, 16001 and 20001, covering the first
                // 24000 characters. Each later slice is wrapped in nvl.
                if (Version == BIVersions.OBIE11G)
                {
                    // RowCount 0 means no limit: every group is returned, ordered by count
                    // descending.
                    if (RowCount == 0)
                    {
                        Query = @"select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 1) as QUERY_TEXT1,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 4001),'') as QUERY_TEXT2,nvl( DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 8001),'')  as QUERY_TEXT3,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 12001),'')  as QUERY_TEXT4,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 16001),'')  as QUERY_TEXT5,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 20001),'')  as QUERY_TEXT6,count(*) as RUN_COUNT,TRUNC(AVG(TOTAL_TIME_SEC)) as TOTAL_TIME_SEC from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY:MM:DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY:MM:DD HH24:MI:SS') GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 1), nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 4001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 8001),''),nvl( DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 12001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 16001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 20001),'') order by count(*) desc";
                    }
                    else
                    {
                        // A positive RowCount wraps the grouped, ordered query so that
                        // ROWNUM<=RowCount keeps the top groups, e.g. RowCount 10 gives the ten
                        // most-run queries. Sorting inside the subquery before ROWNUM applies is
                        // why the wrapper is needed.
                        Query = "Select * from(select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 1) as QUERY_TEXT1,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 4001),'') as QUERY_TEXT2,nvl( DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 8001),'')  as QUERY_TEXT3,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 12001),'')  as QUERY_TEXT4,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 16001),'')  as QUERY_TEXT5,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 20001),'')  as QUERY_TEXT6,count(*) as RUN_COUNT,TRUNC(AVG(TOTAL_TIME_SEC)) as TOTAL_TIME_SEC from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY:MM:DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY:MM:DD HH24:MI:SS') GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 1), nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 4001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 8001),''),nvl( DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 12001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 16001),''),nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 20001),'') order by count(*) desc) WHERE ROWNUM<=" + RowCount + " ORDER BY ROWNUM";
                    }
                }
                else
                {
                    // This version reads QUERY_TEXT directly and includes start_ts in the
                    // grouping, so runs of one query at different times give separate rows. With
                    // RowCount 0, no order is applied.
                    if (RowCount == 0)
                    {
                        Query = "Select * from(select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,start_ts,TRUNC(AVG(TOTAL_TIME_SEC)) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY:MM:DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY:MM:DD HH24:MI:SS') GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,start_ts)";
                    }
                    else
                    {
                        // Every branch drops text starting with '{call NQSGetLevelDrillability'
                        // and keeps start_ts strictly between the bounds, parsed with the mask
                        // 'YYYY:MM:DD HH24:MI:SS'.
                        Query = "Select * from(select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,start_ts,TRUNC(AVG(TOTAL_TIME_SEC)) as TOTAL_TIME_SEC,count(*) as RUN_COUNT from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY:MM:DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY:MM:DD HH24:MI:SS') GROUP BY USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,start_ts order by count(*) desc) WHERE ROWNUM<=" + RowCount + " ORDER BY ROWNUM";
                    }
                }
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                DataSet dataset = new DataSet();
                OraAdapter.Fill(dataset);
                // For 11g the six slices are joined back into a new QUERY_TEXT column, so both
                // versions yield QUERY_TEXT. The slice columns stay in the table.
                if (Version == BIVersions.OBIE11G)
                {
                    dataset.Tables[0].Columns.Add("QUERY_TEXT");
                    for (int i = 0; i < dataset.Tables[0].Rows.Count; i++)
                    {
                        dataset.Tables[0].Rows[i]["QUERY_TEXT"] = dataset.Tables[0].Rows[i]["QUERY_TEXT1"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT2"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT3"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT4"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT5"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT6"].ToString();
                    }
                }
                return dataset;
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }
        /// <summary>
        /// Returns each individual usage-tracking execution between the bounds, without grouping,
        /// together with its time offset from Start_Dt.
        /// </summary>
        public DataSet GetBiUsageTrackingDataForReplay(string ConnStr, string Table_Name, string Start_Dt, string End_Dt, int Version)
        {
            try
            {
                Table_Name = CheckObjectName(Table_Name);
                Start_Dt = EscapeLiteral(Start_Dt);
                End_Dt = EscapeLiteral(End_Dt);
                string Query = "";
                if (Version == BIVersions.OBIE11G)
                {
                    // TIME_SEC flattens the interval start_ts minus Start_Dt into seconds as
                    // days*86400 + hours*3600 + minutes*60 + seconds. For example, 1 day 2 h 3 min
                    // 4.5 s gives 86400+7200+180+4.5 = 93784.5. TIME_DIFF keeps the raw interval.
                    // Dates here use the mask 'YYYY-MM-DD HH24:MI:SS', with dashes.
                    Query = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 1) as QUERY_TEXT1,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 4001),'') as QUERY_TEXT2,nvl( DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 8001),'')  as QUERY_TEXT3,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 12001),'')  as QUERY_TEXT4,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 16001),'')  as QUERY_TEXT5,nvl(DBMS_LOB.SUBSTR(QUERY_BLOB, 4000, 20001),'')  as QUERY_TEXT6,start_ts,TOTAL_TIME_SEC,start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS') as TIME_DIFF,Extract(day from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*86400+Extract(HOUR from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*3600+Extract(MINUTE from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*60+Extract(SECOND from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS')) as TIME_SEC from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY-MM-DD HH24:MI:SS')";
                }
                else
                {
                    Query = "select USER_NAME,SAW_DASHBOARD,SAW_SRC_PATH,QUERY_TEXT,start_ts,TOTAL_TIME_SEC,start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS') as TIME_DIFF,Extract(day from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*86400+Extract(HOUR from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*3600+Extract(MINUTE from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS'))*60+Extract(SECOND from start_ts-TO_TIMESTAMP('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS')) as TIME_SEC from " + Table_Name + " where QUERY_TEXT not like '{call NQSGetLevelDrillability%' and start_ts >TO_DATE('" + Start_Dt + "','YYYY-MM-DD HH24:MI:SS') and start_ts<TO_DATE('" + End_Dt + "','YYYY-MM-DD HH24:MI:SS')";
                }
                OraConn = new OracleConnection(ConnStr);
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, OraConn);
                DataSet dataset = new DataSet();
                OraAdapter.Fill(dataset);
                // Joins the six slices into QUERY_TEXT in the same way as GetBiUsageTrackingData.
                if (Version == BIVersions.OBIE11G)
                {
                    dataset.Tables[0].Columns.Add("QUERY_TEXT");
                    for (int i = 0; i < dataset.Tables[0].Rows.Count; i++)
                    {
                        dataset.Tables[0].Rows[i]["QUERY_TEXT"] = dataset.Tables[0].Rows[i]["QUERY_TEXT1"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT2"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT3"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT4"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT5"].ToString() + dataset.Tables[0].Rows[i]["QUERY_TEXT6"].ToString();
                    }
                }
                return dataset;
            }
            catch (Exception exp)
            {

                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }
        /// <summary>
        /// Runs the query text as given through an adapter built from the connection string. The
        /// adapter opens and closes its own connection, OraConn is not touched, and errors are
        /// rethrown without logging.
        /// </summary>
        public DataSet GetAllRows(string Query, string ConnStr)
        {
            try
            {
                DataSet All_Records = new DataSet();
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, ConnStr);
                OraAdapter.Fill(All_Records);
                return All_Records;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }


        /// <summary>
        /// executes the query and returns the dataset
        /// </summary>
        /// <param name="ConnStr">connection string</param>
        /// <param name="Query">query to execute</param>
        /// <returns>Dataset with one table holding at most 100 rows</returns>
        public DataSet ExecuteQuery(string ConnStr, string Query, int PageNo)
        {
            DataSet DbDataSet = new DataSet();

            try
            {
                // Runs the query text as given and copies at most 100 rows into a new table.
                OraConn = new OracleConnection(ConnStr);
                OracleCommand command = new OracleCommand(Query, OraConn);
                OraConn.Open();
                OracleDataReader dbReader = command.ExecuteReader();
                int rowCount = 0;
                DataTable schemaTable = dbReader.GetSchemaTable();
                DataTable dbDataTable = new DataTable();

                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    // Columns are added by name only, so each is typed as string and fetched
                    // values are stored as strings. A query returning two columns with the same
                    // name throws DuplicateNameException here.
                    dbDataTable.Columns.Add(schemaTable.Rows[i]["ColumnName"].ToString());
                }
                // Read is evaluated before the count check, so after the hundredth row one more
                // row is read and dropped before the loop stops. Shorter results end when Read
                // returns false.
                while (dbReader.Read() && rowCount < 100)
                {
                    object[] dbRecord = new object[dbReader.FieldCount];
                    dbReader.GetValues(dbRecord);
                    DataRow dr = dbDataTable.NewRow();
                    dr.ItemArray = dbRecord;
                    dbDataTable.Rows.Add(dr);
                    rowCount++;
                }
                // The reader is closed before the table is attached; the finally block then closes
                // the connection.
                dbReader.Close();
                DbDataSet.Tables.Add(dbDataTable);
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
            return DbDataSet;
        }

        /// <summary>
        /// Gets the empty table of the query - used for mapping the dataset to the DB
        /// </summary>
        /// <param name="ConnStr">connection string</param>
        /// <param name="Query">query to execute</param>
        /// <returns>table</returns>
        public DataTable ExecuteQuerySchema(string ConnStr, string Query)
        {
            // This Fill overload takes a table array, so a single-element array is built for it.
            DataTable[] Tables = new DataTable[] { new DataTable() };
            try
            {
                OracleDataAdapter OraAdapter = new OracleDataAdapter(Query, ConnStr);
                // Keeps Oracle provider types on the columns instead of mapping them to general
                // .NET types.
                OraAdapter.ReturnProviderSpecificTypes = true;
                // With start record 0 and a maximum of 1 record, the table receives the full
                // column layout plus at most the query's first row.
                OraAdapter.Fill(0, 1, Tables);
                return Tables[0];
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                throw exp;
            }

        }

        /// <summary>
        /// explains the query and returns its plan
        /// </summary>
        /// <param name="ConnStr">connection string</param>
        /// <param name="Query">query to explain</param>
        /// <returns>Dataset with the plan table rows</returns>
        public DataSet ExecuteExplainPlan(string ConnStr, string Query, int PageNo)
        {
            DataSet DbDataSet = new DataSet();
            try
            {
                OraConn = new OracleConnection(ConnStr);
                OraConn.Open();
                // Deletes every row of plan_table first, so the select below finds only this
                // statement's rows under id EP1.
                OracleCommand RmCommand1 = new OracleCommand("delete from plan_table", OraConn);
                RmCommand1.ExecuteNonQuery();
                // The query text is appended after FOR as given. EXPLAIN PLAN writes its plan
                // steps into plan_table under EP1 without running the query.
                OracleCommand RmCommand = new OracleCommand("EXPLAIN PLAN SET STATEMENT_ID='EP1' FOR " + Query, OraConn);
                RmCommand.ExecuteNonQuery();
                String ExplainPlanQuery = "";
                ExplainPlanQuery = "select * from plan_table where statement_id='EP1'";

                OracleDataAdapter OraAdapter = new OracleDataAdapter(ExplainPlanQuery, OraConn);
                OraAdapter.Fill(DbDataSet);
                // Closed here on success; the finally block covers the error path.
                OraConn.Close();
                // Same RNUM removal as in GetRecords, applied only if the plan rows carry such a
                // column.
                if (DbDataSet.Tables[0].Columns.Contains("RNUM"))
                {
                    DbDataSet.Tables[0].Columns.Remove("RNUM");
                    DbDataSet.AcceptChanges();
                }
            }
            catch (Exception exp)
            {

                // Unlike most methods here, the error is logged but not rethrown, so a failure
                // returns the DataSet as filled so far, often with no tables.
                Logger4Net.WriteException(exp);
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
            return DbDataSet;
        }
        /// <summary>
        /// Calls the stored procedure PROC_ADD_PRIMARYKEY with the table and column names bound as
        /// VarChar parameters rather than spliced into SQL text.
        /// </summary>
        public bool CreateAlterPrimarykey(string ConnStr, string Tablename, string ColumnName)
        {
            bool result = false;
            try
            {
                OraConn = new OracleConnection(ConnStr);
                OracleCommand PROC_ADD_PRIMARYKEY = new OracleCommand();
                PROC_ADD_PRIMARYKEY.Connection = OraConn;
                PROC_ADD_PRIMARYKEY.CommandText = "PROC_ADD_PRIMARYKEY";
                PROC_ADD_PRIMARYKEY.CommandType = CommandType.StoredProcedure;
                PROC_ADD_PRIMARYKEY.Parameters.Add("p_TABLENAME", OracleDbType.VarChar).Value = Tablename;
                PROC_ADD_PRIMARYKEY.Parameters.Add("p_COLUMN_NAME", OracleDbType.VarChar).Value = ColumnName;
                // A newly built connection is closed, so this opens it before executing.
                if (OraConn.State == ConnectionState.Closed)
                {
                    OraConn.Open();
                }
                int val = PROC_ADD_PRIMARYKEY.ExecuteNonQuery();
                // Returns true only when ExecuteNonQuery reports exactly 1; any other count gives
                // false, while errors are logged and rethrown.
                if (val == 1)
                {
                    result = true;
                }
                return result;
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                throw exp;
            }
            finally
            {
                if (OraConn != null && OraConn.State == ConnectionState.Open)
                {
                    OraConn.Close();
                }
            }
        }

    }
}
