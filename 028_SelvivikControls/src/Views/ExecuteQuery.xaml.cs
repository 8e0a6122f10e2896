/*
 * Runs a SQL statement typed into querycontrol against either the selected repository or the
 * current workschema, and shows the rows in ResultGrid. The user can then save that grid as a CSV,
 * Word or Excel file through bound commands. Execute_Click trims the text, removes one trailing
 * semicolon and, depending on qc_Users.SelectedIndex, calls ExecuteTargetQuery or
 * ExecuteTargetQuery_WS. Both register the database with DBManager, run select statements into a
 * DataSet and run insert and update statements as non-queries, writing the outcome to txtHelp. The
 * three export commands share ExportData, which reshapes the grid's columns around the
 * serialisation.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Converter;
using Selvivik.Controls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for Execute_Query_New.xaml
    /// </summary>
    public partial class Execute_Query_New : UserControl, Selvivik.Entities.IView
    {
        public Execute_Query_New()
        {
            this.InitializeComponent();
        }

        #region PropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            // Without a subscriber the event is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region Implementation of IView

        public IViewModel DataSource
        {
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            var datasource = new AccountSettingsViewModel();
            // Each call replaces the data context with a new AccountSettingsViewModel, so any
            // state in the previous model is dropped.
            this.DataSource = datasource;
        }

        public void SetCurrentStep(ProgressBarItem step)
        {

        }
        #endregion

        #region propertychanged
        private string _Target_Query;
        public string Target_Query
        {
            get
            {
                // A null backing value is replaced by an empty string, so callers can use Trim and
                // StartsWith on the result without a null check.
                if (string.IsNullOrEmpty(_Target_Query))
                {
                    _Target_Query = string.Empty;
                }
                return _Target_Query;
            }
            set
            {
                _Target_Query = value;
                OnPropertyChanged("Target_Query");

            }
        }
        #endregion

        #region executetargetquery
        /// <summary>
        /// Same steps as ExecuteTargetQuery, except that the workschema model is cast to Repository
        /// both to register it and to find it again by Display_name.
        /// </summary>
        public DataSet ExecuteTargetQuery_WS(WorkschemaModel db_model, string query, string table_name)
        {
            // Statements that start with neither select, insert nor update are not run, and this
            // empty DataSet with no tables is returned.
            DataSet dataset = new DataSet();
            try
            {

                // The database is registered and then looked up by its display name, so
                // Display_name must identify it in DBManager.Databases.
                DBManager.AddDatabase((Repository)db_model);
                Database db = DBManager.Databases[((Repository)db_model).Display_name];
                // The check ignores case but needs the keyword at the very start. Execute_Click
                // trims the text first, so '  SELECT 1' arrives as 'SELECT 1' and matches.
                if (query.ToLower().StartsWith("select"))
                {
                    ConfigurationHelper.SetCultureSettings();
                    DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
                    DbConnection conn = factory.CreateConnection();
                    conn.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                    DbCommand command = factory.CreateCommand();
                    command.Connection = conn;
                    command.CommandText = query;
                    command.CommandTimeout = db.CommandTimeout;
                    // Only the connection string and timeout come from the registered database;
                    // the command itself is handed to DB.CreateDataSet.
                    dataset = DB.CreateDataSet(command, table_name);
                }
                else if (query.ToLower().StartsWith("insert") || query.ToLower().StartsWith("update")) //for dml
                {
                    int res = DB.ExecuteNonQuery(db, query);
                    // Only a positive affected-row count counts as success, so an update that
                    // matches no rows shows the failure text in red.
                    if (res > 0)
                    {
                        txtHelp.Text = "Command Executed Successfully";
                        txtHelp.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtHelp.Text = "Command Execution Failed";
                        txtHelp.Foreground = System.Windows.Media.Brushes.Red;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown, so the caller shows them in an alert.
                Logger4Net.WriteException(e);
                throw;
            }

            return dataset;
        }
        /// <summary>
        /// Execute_Click uses this when the first entry of qc_Users is selected, passing the
        /// repository chosen in the tree.
        /// </summary>
        public DataSet ExecuteTargetQuery(Repository db_model, string query, string table_name)
        {
            DataSet dataset = new DataSet();
            try
            {
                DBManager.AddDatabase(db_model);
                Database db = DBManager.Databases[db_model.Display_name];
                if (query.ToLower().StartsWith("select"))
                {
                    ConfigurationHelper.SetCultureSettings();
                    DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
                    DbConnection conn = factory.CreateConnection();
                    conn.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                    DbCommand command = factory.CreateCommand();
                    command.Connection = conn;
                    command.CommandText = query;
                    command.CommandTimeout = db.CommandTimeout;
                    dataset = DB.CreateDataSet(command, table_name);
                }
                else if (query.ToLower().StartsWith("insert") || query.ToLower().StartsWith("update")) //for dml
                {
                    int res = DB.ExecuteNonQuery(db, query);
                    if (res > 0)
                    {
                        txtHelp.Text = "Command Executed Successfully";
                        txtHelp.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtHelp.Text = "Command Execution Failed";
                        txtHelp.Foreground = System.Windows.Media.Brushes.Red;
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                throw;
            }

            return dataset;
        }
        #endregion

        #region execute
        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The finally block clears the busy indicator, so it is reset both on the early
                // return for an empty query and after any exception.
                busycursor.IsBusy = true;
                txtHelp.Text = string.Empty;

                // Trimming here lets the keyword and semicolon checks below see the real first and
                // last characters.
                Target_Query = querycontrol.ScriptText.Trim();
                if (string.IsNullOrEmpty(Target_Query.Trim()))
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please enter query." },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                // Index 0 of qc_Users selects the repository chosen in the tree; any other index
                // runs the query against the current workschema.
                if (qc_Users.SelectedIndex == 0)
                {
                    DataSet ds = new DataSet();
                    if (Target_Query.Trim().EndsWith(";"))
                    {

                        // Only one trailing semicolon is removed: 'select 1;;' becomes 'select
                        // 1;'. A lone ';' becomes empty, which skips execution and leaves ds as an
                        // empty DataSet.
                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);
                    }
                    if (!string.IsNullOrEmpty(Target_Query.Trim()))
                    {

                        ds = ExecuteTargetQuery(TreeModelData.Instance.SelectedRepository, Target_Query, "TABLE");
                    }
                    // Insert and update also return an empty DataSet, so the message below is
                    // limited to other statements.
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        ResultGrid.ItemsSource = ds.Tables[0];
                        ResultGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // An empty DataTable replaces the old rows, so the hidden grid does not
                        // keep a previous result.
                        ResultGrid.Visibility = Visibility.Collapsed;
                        ResultGrid.ItemsSource = new DataTable();
                        if (!Target_Query.ToLower().StartsWith("insert") && !Target_Query.ToLower().StartsWith("update"))
                        {
                            txtHelp.Text = "No Records Found";
                        }
                    }
                }
                else
                {
                    if (Target_Query.Trim().EndsWith(";"))
                    {

                        Target_Query = Target_Query.Trim().Substring(0, Target_Query.Trim().ToString().Length - 1);
                    }
                    // Unlike the first branch, a query that is empty here leaves the grid as it
                    // was and txtHelp empty.
                    if (!string.IsNullOrEmpty(Target_Query.Trim()))
                    {

                        WorkschemaModel db_Model = TreeModelData.Instance.CurrentWorkschema;
                        DataSet ds_1 = new DataSet();
                        ds_1 = ExecuteTargetQuery_WS(db_Model, Target_Query, "TABLE");

                        if (ds_1 != null && ds_1.Tables.Count > 0)
                        {
                            ResultGrid.ItemsSource = ds_1.Tables[0];
                            ResultGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ResultGrid.ItemsSource = new DataTable();
                            ResultGrid.Visibility = Visibility.Collapsed;
                            if (!Target_Query.ToLower().StartsWith("insert") && !Target_Query.ToLower().StartsWith("update"))
                            {
                                txtHelp.Text = "No Records Found";
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exp.Message.ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                busycursor.IsBusy = false;
            }
        }

        #endregion

        #region exporttoword_excel

        private DelegateCommand<object> _exportToExcelCommand;
        public DelegateCommand<object> ExportToExcelCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards, so every binding
                // gets the same instance.
                return this._exportToExcelCommand ?? (this._exportToExcelCommand =
                    new DelegateCommand<object>(this.ExportToExcelAction));
            }
        }

        private DelegateCommand<object> _exportToWordCommand;
        public DelegateCommand<object> ExportToWordCommand
        {
            get
            {
                return this._exportToWordCommand ?? (this._exportToWordCommand =
                    new DelegateCommand<object>(this.ExportToWordAction));
            }
        }

        private DelegateCommand<object> _exportToCsvCommand;
        public DelegateCommand<object> ExportToCsvCommand
        {
            get
            {
                return this._exportToCsvCommand ?? (this._exportToCsvCommand =
                    new DelegateCommand<object>(this.ExportToCsvAction));
            }
        }

        private void ExportToExcelAction(object item)
        {
            // The configured extension is stored without a leading dot, which is added here: a
            // value of 'xls' becomes '.xls'.
            var extension = ConfigSharedData.Instance.ConfigSettings["ExcelFileExportExtension"].ToString();
            this.ExportData("." + extension, item);
        }
        private void ExportToWordAction(object item)
        {
            this.ExportData(".doc", item);
        }

        private void ExportToCsvAction(object item)
        {
            this.ExportData(".csv", item);
        }

        public void ExportData(string extension, object item)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = "Export"; // Default file name
                dlg.DefaultExt = extension; // Default file extension
                // For '.csv' the filter reads 'Documents (.csv)|*.csv', so only files with that
                // extension are listed.
                dlg.Filter = String.Format("Documents ({0})|*{0}", extension); // Filter files by extension

                // Show save file dialog box
                Nullable<bool> result = dlg.ShowDialog();

                // ShowDialog returns false when the user cancels, and then nothing is written.
                if (result.Value)
                {
                    string values = string.Empty;
                    // Only a RadGridView is exported; for any other item no file is written.
                    if (item is RadGridView)
                    {
                        RadGridView dgrid = (RadGridView)item;
                        GridViewColumn cbox = null;
                        foreach (GridViewColumn column in dgrid.Columns)
                        {
                            // The first column whose header text contains the CheckBox type name
                            // is hidden and then removed.
                            if (column.Header.ToString().ToLower().Contains("system.windows.controls.checkbox"))
                            {
                                cbox = column;
                                column.IsVisible = false;
                                break;
                            }
                        }

                        if (cbox != null)
                        {
                            // Removal happens after the loop has stopped rather than during
                            // enumeration. The column stays removed from the grid after the
                            // export.
                            dgrid.Columns.Remove(cbox);
                        }
                        cbox = null;
                        foreach (GridViewColumn column in dgrid.Columns)
                        {
                            // In the same way, the first column with 'variance' in its header, in
                            // any letter case, is removed from the grid for good.
                            if (column.Header.ToString().ToLower().Contains("variance"))
                            {
                                cbox = column;
                                break;
                            }
                        }

                        if (cbox != null)
                        {
                            dgrid.Columns.Remove(cbox);
                        }

                        // The headers of hidden columns are recorded and those columns are shown,
                        // so the export includes them. The loop after the export hides them again.
                        List<string> cols = new List<string>();
                        foreach (GridViewColumn column in dgrid.Columns)
                        {
                            if (!column.IsVisible)
                            {
                                cols.Add(column.Header.ToString());
                                column.IsVisible = true;
                            }

                        }
                        if (extension.Contains("csv"))
                        {
                            // The .csv extension gets CSV text; the Word and Excel extensions both
                            // receive the grid as HTML text.
                            values = dgrid.ToCsv(true);
                        }
                        else
                        {
                            values = dgrid.ToHtml(true);
                        }

                        foreach (GridViewColumn column in dgrid.Columns)
                        {
                            // A column is hidden again when its header equals one of the recorded
                            // header strings.
                            if (cols.Contains<object>(column.Header))
                            {
                                column.IsVisible = false;
                            }
                        }
                        if (System.IO.File.Exists(dlg.FileName))
                        {
                            System.IO.File.Delete(dlg.FileName);
                        }

                        using (FileStream fs = System.IO.File.Create(dlg.FileName))
                        {

                            // The text is encoded with Encoding.Default, which on .NET Framework
                            // is the system's ANSI code page, not UTF-8.
                            byte[] titleBytes = System.Text.Encoding.Default.GetBytes(values);
                            fs.Write(titleBytes, 0, titleBytes.Length);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is shown as a plain message box, including a null column header or a
                // file error. The grid keeps whatever column changes were already made.
                MessageBox.Show(e.Message);
            }
        }



        #endregion
    }
}
