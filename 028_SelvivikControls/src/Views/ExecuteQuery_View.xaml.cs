/*
 * Runs a SQL statement typed by the user against a chosen database and shows the first result
 * table in a grid. A click on the run button reads and trims the script and strips one trailing
 * semicolon. It then picks the target by the selected index of qc_Users: index 0 uses the selected
 * repository and any other index uses the current workschema. Both targets go through
 * near-identical execute methods, which register the database with DBManager, look it up by
 * display name and branch on the statement's first word. Select statements fill a DataSet through
 * a provider factory, insert and update report their outcome in txtHelp, and any other statement
 * is not executed. Errors are logged and rethrown to the click handler, which shows them in an
 * alert, and the busy indicator is cleared on every path.
 */
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Telerik.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for ExecuteQuery_View.xaml
    /// </summary>
    public partial class ExecuteQuery_View : UserControl, IView
    {
        /// <summary>
        /// Collapses the grid at start, so it becomes visible only after a query has returned at
        /// least one table.
        /// </summary>
        public ExecuteQuery_View()
        {
            InitializeComponent();
            ResultGrid.Visibility = Visibility.Collapsed;
        }

        #region INPC

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; the null check skips the call when no
        /// handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));

        }
        /// <summary>
        /// Starts as an empty table rather than null, so reading Target_DataTable before any
        /// assignment yields a table with no rows or columns.
        /// </summary>
        private System.Data.DataTable _Target_DataTable = new System.Data.DataTable();

        public System.Data.DataTable Target_DataTable
        {
            get { return _Target_DataTable; }
            set
            {
                _Target_DataTable = value;
                OnPropertyChanged("Target_DataTable");
            }
        }
        private string _Target_Query;

        public string Target_Query
        {
            get {
                // Null is turned into an empty string and stored back, so the getter never returns
                // null and RadButton_Click can call Trim on it directly.
                if (string.IsNullOrEmpty(_Target_Query))
                    _Target_Query = string.Empty;
                return _Target_Query;
            }
            set
            {
                _Target_Query = value;
                OnPropertyChanged("Target_Query");
            }
        }

        /// <summary>
        /// Workschema variant of ExecuteTargetQuery. The model is cast with as to Repository before
        /// being registered, and the database is then looked up by the model's Display_name.
        /// Returns the filled DataSet for select statements and an empty DataSet with no tables for
        /// every other statement, which makes the caller hide the grid.
        /// </summary>
        public DataSet ExecuteTargetQuery_WS(WorkschemaModel db_model, string query, string table_name)
        {
            DataSet ds = new DataSet();
            try
            {
                DBManager.AddDatabase(db_model as Repository);
                Common.Data.Database DB = DBManager.Databases[db_model.Display_name];
                // The first word is compared after ToLower, so "SELECT" and "Select" match too,
                // and the caller has already trimmed leading spaces. Text that starts with any
                // other word, such as delete or with, falls through both branches, and nothing is
                // executed.
                if (query.ToLower().StartsWith("select"))
                {
                    Common.Configuration.ConfigurationHelper.SetCultureSettings();
                    // The factory is obtained from the connection string builder, so the
                    // connection and command are created for whichever provider that database
                    // uses, and the command takes the database's own timeout.
                    DbProviderFactory factory_target = Common.Data.DB.GetFactory(DB.ConnectionStringBuilder);
                    DbConnection target_connection = factory_target.CreateConnection();
                    target_connection.ConnectionString = DB.ConnectionStringBuilder.ConnectionString;
                    DbCommand target_command = factory_target.CreateCommand();
                    target_command.Connection = target_connection;
                    target_command.CommandText = query;
                    target_command.CommandTimeout = DB.CommandTimeout;
                    // The result table is named by table_name; the click handler passes "TABLE"
                    // and reads only Tables[0].
                    ds = Common.Data.DB.CreateDataSet(target_command, table_name);
                }
                else if (query.ToLower().StartsWith("insert") || query.ToLower().StartsWith("update"))
                {
                    // Only a positive affected-row count is reported as success. For example, an
                    // update that matches no rows returns 0 and is shown as a failure in red.
                    int i = Common.Data.DB.ExecuteNonQuery(DB, query);
                    if (i > 0)
                    {
                        txtHelp.Text = "Command Executed Successfully";
                        txtHelp.Foreground = Brushes.Blue;
                    }
                    else
                    {
                        txtHelp.Text = "Command Execution Failed";
                        txtHelp.Foreground = Brushes.Red;
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {

                    // The exception is logged here, and the final throw then passes the original
                    // exception up to RadButton_Click, which shows its message.
                    Logger4Net.WriteException(ex);
                    throw ex;
                }
                catch { }
                throw;
            }
            return ds;
        }

        /// <summary>
        /// Same steps as ExecuteTargetQuery_WS, but takes the Repository directly; RadButton_Click
        /// uses it when qc_Users has index 0 selected.
        /// </summary>
        public DataSet ExecuteTargetQuery(Repository db_model, string query, string table_name)
        {
            DataSet ds = new DataSet();
            try
            {
                DBManager.AddDatabase(db_model);
                Common.Data.Database DB = DBManager.Databases[db_model.Display_name];
                if (query.ToLower().StartsWith("select"))
                {
                    Common.Configuration.ConfigurationHelper.SetCultureSettings();
                    DbProviderFactory factory_target = Common.Data.DB.GetFactory(DB.ConnectionStringBuilder);
                    DbConnection target_connection = factory_target.CreateConnection();
                    target_connection.ConnectionString = DB.ConnectionStringBuilder.ConnectionString;
                    DbCommand target_command = factory_target.CreateCommand();
                    target_command.Connection = target_connection;
                    target_command.CommandText = query;
                    target_command.CommandTimeout = DB.CommandTimeout;
                    ds = Common.Data.DB.CreateDataSet(target_command, table_name);
                }
                else if (query.ToLower().StartsWith("insert") || query.ToLower().StartsWith("update"))
                {
                    int i = Common.Data.DB.ExecuteNonQuery(DB, query);
                    if (i > 0)
                    {
                        txtHelp.Text = "Command Executed Successfully";
                        txtHelp.Foreground = Brushes.Blue;
                    }
                    else
                    {
                        txtHelp.Text = "Command Execution Failed";
                        txtHelp.Foreground = Brushes.Red;
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {

                    Logger4Net.WriteException(ex);
                    throw ex;
                }
                catch { }
                throw;
            }
            return ds;
        }

        /// <summary>
        /// Handles the run button. The query runs inside this handler; the busy indicator is
        /// switched on first and turned off in finally whatever the outcome.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                radBusyIndicator.IsBusy = true;
                txtHelp.Text = string.Empty;
                // The script text is copied into Target_Query and trimmed in place, so the later
                // checks and the semicolon stripping all work on the trimmed text.
                Target_Query = querycontrol.ScriptText;
                Target_Query = Target_Query.Trim();
                // Blank or whitespace-only input shows an alert and returns early; the finally
                // block still clears the busy indicator.
                if (string.IsNullOrEmpty(Target_Query.Trim()))
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Please enter query."
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                // Index 0 runs against the selected repository; any other index runs against the
                // current workschema.
                if (qc_Users.SelectedIndex == 0)
                {
                    DataSet ds = new DataSet();
                    // Trims and drops one trailing semicolon: "select * from T;  " becomes "select
                    // * from T". Without a semicolon the text is passed on as trimmed above.
                    if (Target_Query.Trim().EndsWith(";"))
                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);
                    // A query that was only ";" is empty after stripping and is not sent. In that
                    // case ds stays an empty DataSet with no tables, so the grid is collapsed.
                    if (!string.IsNullOrEmpty(Target_Query.Trim()))
                        ds = ExecuteTargetQuery(TreeModelData.Instance.SelectedRepository, Target_Query, "TABLE");
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Only the first table of the result is bound, even if the DataSet holds
                        // more.
                        ResultGrid.ItemsSource = ds.Tables[0];
                        ResultGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ResultGrid.Visibility = Visibility.Collapsed;
                        ResultGrid.ItemsSource = null;
                    }
                }
                else
                {
                    if (Target_Query.Trim().EndsWith(";"))
                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);

                    // Unlike the repository branch, an empty query here skips the grid update
                    // entirely, so the previous result stays visible.
                    if (!string.IsNullOrEmpty(Target_Query.Trim()))
                    {
                        WorkschemaModel model = TreeModelData.Instance.CurrentWorkschema;
                        DataSet ds = new DataSet();
                        ds = ExecuteTargetQuery_WS(model, Target_Query, "TABLE");
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            ResultGrid.ItemsSource = ds.Tables[0];
                            ResultGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ResultGrid.ItemsSource = null;
                            ResultGrid.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // After the error is logged, the alert with the exception's message is posted
                // through the application dispatcher.
                Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                });
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
            }
        }

        #endregion
        #region IView Members

        /// <summary>
        /// Exposes DataContext as the view model; the getter casts, so a DataContext of some other
        /// type throws on read.
        /// </summary>
        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion

        public void InitializeViewSource()
        {

        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            
        }
    }
}
