/*
 * Runs SQL text and returns the rows as a DataSet, either through a repository connection
 * registered with DBManager or from a local SQLite file kept for one test plan and test case pair.
 * The repository path registers the repository, looks up its Database by display name and fills a
 * DataSet through DB.CreateDataSet. The SQLite path builds the file path from the two ids, opens
 * the file and fills the DataSet with a SQLiteDataAdapter. Every method catches its exceptions,
 * logs them and still returns a DataSet, so callers must check for tables instead of expecting an
 * exception.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ApplicationDispatcher = Selvivik.Common.Behaviors.ApplicationDispatcher;
using DialogParameters = Telerik.Windows.Controls.DialogParameters;
using RadWindow = Telerik.Windows.Controls.RadWindow;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Runs sql against the repository held in runModel.Model.BICONN_ID_ONE.
        /// </summary>
        public static DataSet ExecuteQuery(TestPlan testPlan, DataCompareRunModel runModel, string sql )
        {
            // Created before the try so that a failure returns this empty DataSet rather than
            // null.
            DataSet resultSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(runModel.Model.BICONN_ID_ONE.Repository);

                // The lookup comes after AddDatabase so the repository is in DBManager.Databases
                // when it is read by Display_name.
                Database database = DBManager.Databases[runModel.Model.BICONN_ID_ONE.Repository.Display_name];
                // The result table is named "Table".
                resultSet = DB.CreateDataSet(database, sql, "Table");
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller gets the empty DataSet
                // from the start of the method.
                Logger4Net.WriteException(ex);
            }
            return resultSet;
        }

        /// <summary>
        /// Same steps as the run model overload, but the caller passes the repository directly.
        /// </summary>
        public static DataSet ExecuteQuery(Repository repository, string sql)
        {
            DataSet resultSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);

                Database database = DBManager.Databases[repository.Display_name];
                resultSet = DB.CreateDataSet(database, sql, "Table");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return resultSet;
        }

        /// <summary>
        /// Queries the SQLite file for the given plan and case ids; on failure it logs the error
        /// and shows its message in an alert.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery_runQuery(Repository repository,string sql,int tp_id,int tc_id)
        {
            DataSet dataSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // File name is "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db" under
                // AppDirectory\Database. For example, tp_id 12 and tc_id 7 give
                // SelvivikSQLLite12_7.db, so each plan/case pair has its own file.
                string dbPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();


                var sqlite_conn = "Data Source=" + dbPath.ToString() + ";Version=3;New=False;Compress=True;";
                using (SQLiteConnection conn = new SQLiteConnection(sqlite_conn))
                {
                    // The command comes from conn.CreateCommand, so it is already bound to this
                    // connection when the adapter runs it.
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);

                        // Fill opens nothing new here; it runs the command on the open connection
                        // and adds the returned rows to dataSet.
                        adapter.Fill(dataSet);
                        adapter.Dispose();
                        // Errors from the explicit Close are ignored; the using blocks still
                        // dispose the command and the connection.
                        try
                        {
                            conn.Close();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // This inner try keeps a failure while logging or alerting from escaping, so the
                // method still reaches the return.
                try
                {
                    Logger4Net.WriteException(ex);
                    // The alert goes through ApplicationDispatcher because WPF windows must be
                    // created on the UI thread, and this method may run elsewhere.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // The message is wrapped at 350 pixels wide and the alert is owned by the
                        // application's main window.
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
                catch { }
            }
            return dataSet;
        }

        /// <summary>
        /// Same path building, query and alert handling as ExceuteSQLLIteQuery_runQuery.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(Repository repository, string sql,int tp_id,int tc_id)
        {
            DataSet dataSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string dbPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();


                var sqlite_conn = "Data Source=" + dbPath.ToString() + ";Version=3;New=False;Compress=True;";
                using (SQLiteConnection conn = new SQLiteConnection(sqlite_conn))
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);

                        adapter.Fill(dataSet);
                        adapter.Dispose();
                        try
                        {
                            conn.Close();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Logger4Net.WriteException(ex);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
                catch { }
            }
            return dataSet;
        }
        /// <summary>
        /// Takes the ids from testPlan.Id and runModel.Model.TestCaseId; for example, Id 3 and
        /// TestCaseId 9 open SelvivikSQLLite3_9.db in the Database folder.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(TestPlan testPlan, DataCompareRunModel runModel, string sql)
        {
            DataSet dataSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string dbPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + testPlan.Id + "_" + runModel.Model.TestCaseId + ".db").ToString();


                var sqlite_conn = "Data Source=" + dbPath.ToString() + ";Version=3;New=False;Compress=True;";
                using (SQLiteConnection conn = new SQLiteConnection(sqlite_conn))
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);

                        adapter.Fill(dataSet);
                        adapter.Dispose();
                        try
                        {
                            conn.Close();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the overloads taking ids, this one only logs the error and shows no
                // alert.
                Logger4Net.WriteException(ex);
            }
            // On failure the caller receives whatever dataSet held when the exception was thrown.
            return dataSet;
        }

    }

}
