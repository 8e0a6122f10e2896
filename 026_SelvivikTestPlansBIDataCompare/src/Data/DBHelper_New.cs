/*
 * Runs SQL against registered databases and returns the rows as DataSets, and wraps select queries
 * so they return a capped number of rows. ExecuteTargetQuery registers the database model with
 * DBManager and looks it up by display name. Snowflake connections are filled through the
 * Snowflake adapter; other types go through a factory-built command whose cancellation is tied to
 * the shared token source that Cancel_Execution triggers. ExceuteQuery logs failures instead of
 * throwing, and Parse_Query only rewrites strings.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public class DBHelper_New
    {
        /// <summary>
        /// Replaced on each ExecuteTargetQuery call, so Cancel_Execution only reaches the command
        /// of the most recent target query.
        /// </summary>
        System.Threading.CancellationTokenSource cts;
        public DBHelper_New()
        {
        }

        public DataSet ExecuteTargetQuery(Selvivik.Entities.DBModel db_model, String query, String table_name)
        {
            // A new source per call means an earlier cancellation does not carry over to this
            // query.
            cts = new System.Threading.CancellationTokenSource();
            var dataSet = new DataSet();
            ConfigurationHelper.SetCultureSettings();

            Selvivik.Data.DBManager.AddDatabase(db_model, true);
            // The lookup key is the display name, so the model must be registered under that name
            // by the AddDatabase call just before.
            var database = Selvivik.Data.DBManager.Databases[db_model.Display_name];

            var dbFac = Selvivik.Common.Data.DB.GetFactory(database.ConnectionStringBuilder);
            var conn = dbFac.CreateConnection();
            conn.ConnectionString = database.ConnectionStringBuilder.ConnectionString;

            // The Snowflake path fills the DataSet directly with its own adapter, so it does not
            // use the command timeout, the cancellation registration or table_name.
            if (db_model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
            {
                Snowflake.Data.Client.SnowflakeDbConnection snowflakeConnection = new Snowflake.Data.Client.SnowflakeDbConnection();

                snowflakeConnection.ConnectionString = conn.ConnectionString;
                Snowflake.Data.Client.SnowflakeDbDataAdapter snowflakeDbAdapter = new Snowflake.Data.Client.SnowflakeDbDataAdapter(query, snowflakeConnection);

                snowflakeDbAdapter.Fill(dataSet);
            }
            else
            {
                var command = dbFac.CreateCommand();
                command.Connection = conn;
                // When Cancel_Execution cancels the token, the callback calls Cancel on this
                // command to stop a running query.
                cts.Token.Register(delegate
                {
                    command.Cancel();
                });
                command.CommandText = query;
                command.CommandTimeout = database.CommandTimeout;
                dataSet = Selvivik.Common.Data.DB.CreateDataSet(command, table_name);
            }

            // Any extended property is treated as a failure, so the method throws instead of
            // returning data.
            if (dataSet.ExtendedProperties != null && dataSet.ExtendedProperties.Count > 0)
            {
                string error = string.Empty;
                try
                {
                    // If there is no "Error" entry, the exception is swallowed and the thrown
                    // exception has an empty message.
                    error = dataSet.ExtendedProperties["Error"].ToString();
                }
                catch
                {

                }
                throw new Exception(error);
            }

            return dataSet;
        }

        /// <summary>
        /// Uses the repository of the run model's BICONN_ID_ONE connection; on any exception it
        /// logs it and returns the empty DataSet created at the start.
        /// </summary>
        public DataSet ExceuteQuery(Selvivik.Entities.TestPlan testPlan, DataCompareRunModel runModel, String sql)
        {
            DataSet dataSet = new DataSet();
            try
            {

                ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(runModel.Model.BICONN_ID_ONE.Repository);
                var database = Selvivik.Data.DBManager.Databases[runModel.Model.BICONN_ID_ONE.Repository.Display_name];

                dataSet = Selvivik.Common.Data.DB.CreateDataSet(database, sql, "Table");

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);

            }

            return dataSet;
        }

        /// <summary>
        /// Any exception from Cancel is swallowed, including when no target query has run yet and
        /// the source is still null.
        /// </summary>
        internal void Cancel_Execution()
        {
            try
            {
                cts.Cancel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only queries that start with "Select" in any letter case are wrapped, and connection
        /// types without a case are returned unchanged. For example, SqlServer with "Select a from
        /// t;" and RowCount 10 gives "select top 10 * from  (Select a from t) as Test", with every
        /// semicolon removed so the query can sit inside the subquery.
        /// </summary>
        internal string Parse_Query(SupportedDBType_Connection supportedDBType_Connection, string Query, int RowCount, string limitfunction = "limit")
        {
            if (Query.StartsWith("Select", StringComparison.InvariantCultureIgnoreCase))
            {
                switch (supportedDBType_Connection)
                {
                    case SupportedDBType_Connection.SqlServer:
                        Query = "select top " + RowCount + " * from  (" + Query.Replace(";", "") + ") as Test";
                        break;
                    case SupportedDBType_Connection.Oracle:
                        Query = "select  * from (" + Query.Replace(";", "") + ")  Test WHERE ROWNUM <=" + RowCount;
                        break;
                    case SupportedDBType_Connection.My_SQL:
                        Query = "select  top " + RowCount + " * from (" + Query.Replace(";", "") + ") as Test";
                        break;
                    case SupportedDBType_Connection.PostgreSql:
                        Query = "select  * from (" + Query.Replace(";", "") + ") as Test limit " + RowCount;
                        break;
                    case SupportedDBType_Connection.ODBC:
                        // limitfunction is matched in any letter case; for values other than LIMIT
                        // or TOP, the row count is appended after the alias with no keyword.
                        if (limitfunction.ToUpper() == "LIMIT")
                            Query = "select  * from (" + Query.Replace(";", "") + ") as Test limit " + RowCount;
                        else if (limitfunction.ToUpper() == "TOP")
                            Query = "select  top " + RowCount + " * from (" + Query.Replace(";", "") + ") as Test";
                        else
                            Query = "select  * from (" + Query.Replace(";", "") + ") as Test " + RowCount;
                        break;
                    case SupportedDBType_Connection.SnowFlake:
                        Query = "select  * from (" + Query.Replace(";", "") + ") as Test limit " + RowCount;
                        break;
                }
            }

            return Query;
        }


    }
}
