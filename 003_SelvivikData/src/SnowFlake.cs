/*
 * Reads Snowflake catalog metadata through the Snowflake ADO.NET client, returning DataSets. Each
 * method creates a new connection in the shared field and fills the result with a data adapter.
 * Exceptions are logged and rethrown, and the finally block closes the connection if it is still
 * open.
 */
using System;
using System.Data;
using Snowflake.Data.Client;

namespace Selvivik.Data
{
    public class SnowFlake
    {
        SnowflakeDbConnection PostgresqlConn;

        public DataSet GetTablesList(string ConnStr,string DataBase)
        {
            try
            {
                // Lists all base tables visible through the connection's INFORMATION_SCHEMA,
                // ordered by schema and then by name.
                string Qry = @"select * from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'BASE TABLE' order by table_schema,table_name";
                PostgresqlConn = new SnowflakeDbConnection();
                PostgresqlConn.ConnectionString = ConnStr;
                SnowflakeDbDataAdapter da = new SnowflakeDbDataAdapter(Qry, PostgresqlConn);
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
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }

            }
        }

        public DataSet GetColumns(string ConnStr, string Tablename)
        {
        
            try
            {
                string Qry = @"SELECT *  FROM information_schema.columns WHERE UPPER(TABLE_NAME) = ':input:'";
                // The table name is uppercased, trimmed, and has single quotes doubled before it
                // goes into the literal. For example, "order's " becomes ORDER''S. A null name
                // throws, and the exception is logged and rethrown.
                Qry = Qry.Replace(":input:", Tablename.ToUpper().Trim().Replace("'", "''"));
                PostgresqlConn = new SnowflakeDbConnection();
                PostgresqlConn.ConnectionString = ConnStr;
                SnowflakeDbDataAdapter da = new SnowflakeDbDataAdapter(Qry, PostgresqlConn);
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw ex;
            }
            finally
            {
                if (PostgresqlConn != null && PostgresqlConn.State == ConnectionState.Open)
                {
                    PostgresqlConn.Close();
                }

            }
        }

    }
}
