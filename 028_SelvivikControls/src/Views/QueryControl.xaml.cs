/*
 * Runs SQL typed by the user against the repository currently selected in TreeModelData. In normal
 * mode, ExecuteTargetQuery fills a DataSet and its first table is bound through Target_DataTable.
 * Otherwise the text runs as a non-query, only for SQL Server, SQLite and Firebird repositories,
 * and a success alert is shown. Both paths first register the repository with DBManager and then
 * fetch it back by Display_name. Target_DataTable and Target_Query raise PropertyChanged, so
 * bindings refresh whenever the click handler assigns them.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls;
using Selvivik.Common;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for QueryControl.xaml
    /// </summary>
    public partial class QueryControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Change Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property Changed
        /// </summary>
        /// <param name="property"></param>
        protected void OnPropertyChanged(string property)
        {
            // With no subscribers, raising the event is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #region CONSTRUCTORS
        public QueryControl()
        {
            InitializeComponent();
        }
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Starts as an empty table so bindings have something to show before the first run.
        /// </summary>
        private DataTable _Target_DataTable = new DataTable();
        public DataTable Target_DataTable
        {
            get
            {
                return this._Target_DataTable;
            }
            set
            {
                this._Target_DataTable = value;
                OnPropertyChanged("Target_DataTable");
            }
        }
        private string _Target_Query;
        public string Target_Query
        {
            get
            {
                // The getter never returns null: null is replaced by an empty string and stored
                // without raising PropertyChanged. This lets the Trim calls in RadButton_Click run
                // on any value.
                if (string.IsNullOrEmpty(_Target_Query))
                    _Target_Query = string.Empty;
                return this._Target_Query;
            }
            set
            {
                this._Target_Query = value;
                OnPropertyChanged("Target_Query");
            }
        }
        #endregion
        #region DB CALLS

       /// <summary>
       /// Execute Query
       /// </summary>
       /// <param name="db_model"></param>
       /// <param name="query"></param>
       /// <param name="table_name"></param>
       /// <returns></returns>
        public DataSet ExecuteTargetQuery(Repository db_model, string query, string table_name)
        {
            DataSet ds = new DataSet();
            try
            {
               
                ConfigurationHelper.SetCultureSettings();
                // Registering the repository first lets the next line find it by Display_name.
                DBManager.AddDatabase(db_model);
                Database db1 = DBManager.Databases[db_model.Display_name];
                // The provider factory is chosen from the connection string builder, so the same
                // code serves each supported database type.
                var factory = Common.Data.DB.GetFactory(db1.ConnectionStringBuilder);
                var conn = factory.CreateConnection();
                // The connection is created but not opened here; it reaches CreateDataSet only
                // through the command.
                conn.ConnectionString = db1.ConnectionStringBuilder.ConnectionString;
                var cmd = factory.CreateCommand();
                cmd.Connection = conn;
                cmd.CommandText = query;
                cmd.CommandTimeout = db1.CommandTimeout;
                // table_name names the result table; RadButton_Click passes "TABLE".
                ds = Common.Data.DB.CreateDataSet(cmd, table_name);
            }
            catch (Exception ex)
            {
                // The inner try keeps a failing logger from replacing the original exception, and
                // "throw;" keeps its stack trace.
                try
                {
                   Logger4Net.WriteException(ex);
                }
                catch { }
                throw;
            }
            // On any failure the exception is logged and rethrown, so callers see the error
            // rather than an empty DataSet.
            return ds;
        }
        #endregion
        #region Event Handlers        
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSet results; Repository workdb; Database db1;
                // Checked selects the row-returning query path; unchecked selects the statement
                // path below.
                if (this.rbtn_Normal.IsChecked.Value)
                {
                    results = new DataSet();
                    // Strips one trailing semicolon. For example, " SELECT 1; " trims to "SELECT
                    // 1;" (length 9) and becomes "SELECT 1". Only one is removed, so "x;;" becomes
                    // "x;". Assigning Target_Query also raises PropertyChanged.
                    if (Target_Query.Trim().EndsWith(";"))
                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);
                    if (!String.IsNullOrEmpty(Target_Query.Trim()))
                        results = ExecuteTargetQuery(TreeModelData.Instance.SelectedRepository, Target_Query, "TABLE");
                    // A blank query leaves no tables, so Target_DataTable keeps
                    // whatever it showed before.
                    if (results != null && results.Tables.Count > 0)
                        Target_DataTable = results.Tables[0];
                }
                else
                {
                    if (Target_Query.Trim().EndsWith(";"))
                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);
                    if (!String.IsNullOrEmpty(Target_Query.Trim()))
                    {
                        workdb = TreeModelData.Instance.SelectedRepository;
                        // For any other DBType, the statement is not run and no alert appears.
                        if (workdb.DBType == SupportedDBType.SqlServer ||
                            workdb.DBType == SupportedDBType.SQLite ||
                            workdb.DBType == SupportedDBType.Firebird
                            )
                        {
                            DBManager.AddDatabase(workdb);
                            db1 = DBManager.Databases[workdb.Display_name];
                            // The statement runs on the calling thread; only the alert goes
                            // through the dispatcher.
                            Common.Data.DB.ExecuteNonQuery(db1, this.Target_Query);
                            string message = "Query Executed Successfully";
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // The alert is owned by the main window so it stays over the
                                // application.
                                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters() { Content = message, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from both the query path and the statement path get here.
                // The exception message is shown to the user as an alert.
                Logger4Net.WriteException(ex);
                // The exception is captured by the lambda, so its message is still available when
                // the dispatched alert runs.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters() { Content = ex.Message, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                });
            }
        }        
        #endregion
    }
}
