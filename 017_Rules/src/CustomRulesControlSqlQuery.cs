/*
 * A dialog for writing a custom SQL rule: the user types a query or builds one visually, previews
 * up to 100 rows in a grid, and then saves or deletes the rule. The caller passes the connection,
 * target column and any existing rule values to the constructor, and may set RuleName before the
 * window loads. After the dialog closes, the caller reads DialogResult together with RetQuery,
 * RuleName, Sel_exist_notexist, SelectedColumns, IsDelete and QueryXml. Preview and save both go
 * through BuildQuery, which normalises the text with TuneQuery, appends a row limit and runs the
 * query through ExecuteQuery.
 */
using Selvivik.Data;
using Selvivik.Entities;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rules
{
    /// <summary>
    /// Interaction logic for CustomRulesControlSqlQuery.xaml
    /// </summary>
    public partial class CustomRulesControlSqlQuery : Telerik.Windows.Controls.RadWindow
    {
        private string DbConString = "";
        /// <summary>
        /// Holds the raw connection string, and only for Oracle connections; other database types
        /// leave it null.
        /// </summary>
        private string DbConnectionOracle;
        /// <summary>
        /// Created only for PostgreSql connections and not opened here; other database types leave
        /// it null.
        /// </summary>
        private NpgsqlConnection DBPostgresqlConnection; 
        private int DbTypeLocal;
        private int DbConnectionId;
        private int DbComponentId;
        private int ModelID;
        private string SqlQuery = "";
        private string SchemaName = "";
        private DBModel SelectedDBConnection;
        private int ModelId;

        public string ColumnName;

        private List<string> _selectedColumns = new List<string>();

        public List<string> SelectedColumns
        {
            get { return _selectedColumns; }
            set { _selectedColumns = value; }
        }

        private List<string> _columnNames = new List<string>();

        public List<string> ColumnNames
        {
            get { return _columnNames; }
            set { _columnNames = value; }
        }
        private CustomRuleDataCollection CustomRuleCollection = new CustomRuleDataCollection();

        /// <summary>
        /// Column metadata that ModelCreateQuery searches to find the table owning ColumnName.
        /// </summary>
        public List<ColumnNamesData> ColumnsList;

        private DBModel _dbConnection;

        public DBModel DbConnection
        {
            get { return _dbConnection; }
            set { _dbConnection = value; }
        }

        /// <summary>
        /// When true, ExecuteQuery runs against the current workschema instead of the selected
        /// repository.
        /// </summary>
        private bool _workshemaRun;

        public bool workshemaRun
        {
            get { return _workshemaRun; }
            set { _workshemaRun = value; }
        }

        /// <summary>
        /// InitializeComponent must run before btnDelete and the combo boxes are touched, because
        /// it creates them. _msgType "warning" in any case selects index 1, and anything else,
        /// including empty, selects 0. EXIST_NOTEXIST "exist" in any case selects index 0, and
        /// anything else, including empty, selects 1. A RuleId of 0 hides the Delete button.
        /// </summary>
        public CustomRulesControlSqlQuery(DBModel Connection, int ComponentId, List<ColumnNamesData> columnsList, string columnName, string _msgType, string _sqlQuery = "",string schema="",int RuleId=0,int Modelid=0,string EXIST_NOTEXIST="")
        {
            DbConnection = Connection;
            DbConString = Connection.ConnectionString;
            ColumnName = columnName;
            SqlQuery = _sqlQuery;
            ColumnsList = columnsList;

            InitializeComponent();
            DataContext = this;
            ModelID = Modelid;
            DbConnectionId = Connection.Id;
            DbTypeLocal = (int)Connection.DBType;
            DbComponentId = ComponentId;
            SchemaName = schema;

            if (DbTypeLocal == (int)SupportedDBType.Oracle)
            {
                DbConnectionOracle = DbConString;
            }
            else if (DbTypeLocal == (int)SupportedDBType.PostgreSql)
            {
                DBPostgresqlConnection = new NpgsqlConnection(DbConString);
            }
            if (RuleId == 0)
                btnDelete.Visibility = System.Windows.Visibility.Hidden;
            this.Loaded += MainWindow_Loaded;
            if (_msgType != "")
            {
                if (_msgType.ToUpper() == "WARNING")
                    cmbMsgType.SelectedIndex = 1;
                else
                    cmbMsgType.SelectedIndex = 0;
            }
            else
            {
                cmbMsgType.SelectedIndex = 0;
            }
            if (EXIST_NOTEXIST != "")
            {
                if (EXIST_NOTEXIST.ToUpper() == "EXIST")
                    cmbExistNotType.SelectedIndex = 0;
                else
                    cmbExistNotType.SelectedIndex = 1;
            }
            else
            {
                cmbExistNotType.SelectedIndex = 1;
            }
            // Errors while reading SQL.xshd from the application base directory are swallowed, so
            // the window still opens without it.
            try
            {
                using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(AppDomain.CurrentDomain.BaseDirectory + "SQL.xshd"))
                {
                    ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.LoadXshd(reader);
                }
            }
            catch (Exception)
            {
            }
        }
        public string Sel_exist_notexist { get; set; }
        /// <summary>
        /// Copies RuleName into the name box, so a value set by the caller before loading appears
        /// as the initial rule name.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            txtRuleName.Text = RuleName;
        }
        public string RuleName { get; set; }
        public string RetQuery { get; set; }
        /// <summary>
        /// Strips one trailing semicolon and writes the text back to the editor before previewing.
        /// Whitespace after the semicolon prevents the strip here, but TuneQuery trims the text
        /// again anyway.
        /// </summary>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            string sqlText = textBoxSql.Text;
            if (sqlText.EndsWith(";"))
            {
                sqlText = sqlText.Substring(0, sqlText.Length - 1);
                
            }
            textBoxSql.Text = sqlText;
            BuildQuery();
        }
        /// <summary>
        /// Trims line breaks and surrounding whitespace, then drops one final semicolon. For
        /// example, " select * from t;\r\n" becomes "select * from t". The semicolon has to go
        /// because BuildQuery appends a row-limit clause after the text.
        /// </summary>
        private static string TuneQuery(string query)
        {
            query = query.TrimEnd(new[] { '\r', '\n' }).Trim();

            if (query != string.Empty)
            {
                string lastQueryChar = query.Trim().Substring(query.Length - 1, 1);
                if (lastQueryChar == ";")
                {
                    query = query.Substring(0, query.Length - 1);
                }
            }

            return query;
        }
        /// <summary>
        /// Builds a DBModel from the selected repository, or from the current workschema when
        /// workshemaRun is set. It registers that model with DBManager and looks it up again by
        /// display name to get the provider factory, connection string and timeout. A data set that
        /// comes back with any extended property is treated as failed, and its first property's
        /// text becomes the exception message. The exception reaches the caller, which BuildQuery
        /// catches.
        /// </summary>
        public System.Data.DataSet ExecuteQuery(string query, string table_name)
        {
            System.Data.DataSet _dataSet = new System.Data.DataSet();
            try
            {
                DBModel _tempDbModel = new DBModel();

                Repository rep, workschemaRep;
                if (!workshemaRun)
                {
                    rep = TreeModelData.Instance.SelectedRepository;
                    _tempDbModel.CreateDBModel(rep);
                }
                else
                {
                    workschemaRep = TreeModelData.Instance.CurrentWorkschema;
                    _tempDbModel.CreateDBModel(workschemaRep);
                }


                DBManager.AddDatabase(_tempDbModel, true);
                Selvivik.Common.Data.Database db = DBManager.Databases[_tempDbModel.Display_name];

                System.Data.Common.DbProviderFactory factory = Selvivik.Common.Data.DB.GetFactory(db.ConnectionStringBuilder);

                System.Data.Common.DbConnection connection = factory.CreateConnection();
                connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;

                System.Data.Common.DbCommand command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandText = query;
                command.CommandTimeout = db.CommandTimeout;

                _dataSet = Selvivik.Common.Data.DB.CreateDataSet(command, table_name);
                if (_dataSet.ExtendedProperties != null && _dataSet.ExtendedProperties.Count > 0)
                {
                    throw new Exception(_dataSet.ExtendedProperties[0].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return _dataSet;
        }
        /// <summary>
        /// Runs the editor text as a preview limited to 100 rows. The limit syntax follows the
        /// selected repository's type even when workshemaRun is set. For example, "select * from
        /// t;" on PostgreSql runs as "select * from t LIMIT 100", and on Oracle as "select * from t
        /// FETCH FIRST 100 ROWS ONLY". Any failure shows "Please check Query" and leaves the grid
        /// as it was.
        /// </summary>
        private void BuildQuery()
        {
            try
            {
                if (string.IsNullOrEmpty(textBoxSql.Text))
                {
                    return;
                }
                string query = TuneQuery(textBoxSql.Text);
                if (TreeModelData.Instance.SelectedRepository.DBType.Equals(SupportedDBType.Oracle))
                {
                    query = query + " FETCH FIRST 100 ROWS ONLY";
                }
                else
                {
                    query = query + " LIMIT 100";
                }
                System.Data.DataSet _dataSet = new System.Data.DataSet();
                _dataSet = ExecuteQuery(query, "Test");
                if (_dataSet == null || _dataSet.Tables.Count == 0)
                {
                    return;
                }
                System.Data.DataTable _dataTable;
                _dataTable = _dataSet.Tables[0];

                // The grid only receives a data source when the result has columns. btnSave_Click
                // relies on this to tell success from failure.
                if (_dataTable.Columns.Count > 0)
                {
                    datGrid.ItemsSource = _dataTable.DefaultView;
                    datGrid.Visibility = System.Windows.Visibility.Visible;

                    datGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    string errorMessage = _dataTable.ExtendedProperties["Error"] as string;
                }
            }
            catch (Exception)
            {
                AlertWindow.Alert("Please check Query", this);
            }
        }

        public System.Data.DataTable ExceuteQuery(string sql)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            return dt;
        }

        /// <summary>
        /// TuneQuery has already trimmed and removed one semicolon. The final check therefore
        /// returns false for empty or whitespace-only text, so the save button then does nothing
        /// and shows no message.
        /// </summary>
        private bool ValidateScript()
        {
            ///Remove Semicolon
            string sqlText = TuneQuery(textBoxSql.Text);
            if (sqlText.EndsWith(";"))
            {
                sqlText = sqlText.Substring(0, sqlText.Length - 1);

            }
            var trimmed = sqlText.Trim();
            if (trimmed != null)
            {
                if (sqlText.Trim().Length == 0)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Replaces the grid's columns and ColumnNames with one text column per data column, bound
        /// by position. For example, columns id and name get bindings "[0]" and "[1]".
        /// </summary>
        public void GenerateColumns(System.Windows.Controls.DataGrid dataGrid, System.Data.DataColumnCollection columns)
        {
            ColumnNames = new List<string>();
            dataGrid.Columns.Clear();
            int i = 0;
            foreach (System.Data.DataColumn column in columns)
            {
                System.Windows.Controls.DataGridTextColumn dataGridColumn = new System.Windows.Controls.DataGridTextColumn();
                dataGridColumn.Header = column.ColumnName;
                dataGridColumn.Binding = new System.Windows.Data.Binding(string.Format("[{0}]", i++));
                dataGrid.Columns.Add(dataGridColumn);
                ColumnNames.Add(column.ColumnName);
            }
        }
        /// <summary>
        /// Sets DialogResult only. RetQuery, RuleName and SelectedColumns keep whatever values they
        /// already had.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Saving re-runs the preview. The grid source is cleared first, so a source that is
        /// non-null afterwards proves the current text produced columns. Only then are the column
        /// names, rule name and query copied out for the caller.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateScript() == true)
                {
                    string sqlText = textBoxSql.Text;
                    if (sqlText.EndsWith(";"))
                    {
                        sqlText = sqlText.Substring(0, sqlText.Length - 1);

                    }
                    textBoxSql.Text = sqlText;

                    if (string.IsNullOrEmpty(txtRuleName.Text))
                    {
                        System.Windows.MessageBox.Show("Please provide rule name.");
                        return;
                    }
                    // Index 0 maps to "EXIST" and index 1 to "NOT EXIST", which mirrors how the
                    // constructor reads EXIST_NOTEXIST.
                    if(cmbExistNotType.SelectedIndex == 0)
                        Sel_exist_notexist = "EXIST";
                        else
                        Sel_exist_notexist = "NOT EXIST";
                    datGrid.ItemsSource = null;
                    BuildQuery();
                    if (datGrid.ItemsSource == null)
                        return;
                    fillSelectedColumns();
                    RuleName = txtRuleName.Text;
                    RetQuery = textBoxSql.Text;
                    this.DialogResult = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds _selectedColumns from the grid's DataView in result column order. It expects
        /// ItemsSource to be the DataView that BuildQuery assigns.
        /// </summary>
        private void fillSelectedColumns()
        {
            _selectedColumns.Clear();
            if (datGrid.ItemsSource != null)
            {
                System.Data.DataView dataView = datGrid.ItemsSource as System.Data.DataView;
                System.Data.DataTable dt = dataView.Table;
                foreach (System.Data.DataColumn dc in dt.Columns)
                {
                    _selectedColumns.Add(dc.ColumnName);
                }
            }
        }

        /// <summary>
        /// Clearing RetQuery means a caller that reads it after cancelling gets an empty string.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RetQuery = "";
            this.DialogResult = false;
            this.Close();
        }

        private bool _isDelete = false;

        public bool IsDelete
        {
            get { return _isDelete; }
            set { _isDelete = value; }
        }

        /// <summary>
        /// Delete also returns DialogResult true, so callers have to check IsDelete to tell it
        /// apart from a save.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            IsDelete = true;
            this.DialogResult = true;
        }

        /// <summary>
        /// Loads the stored query into the editor and sizes the window to 80% of the main window.
        /// For example, a 1000×800 main window at Left 100 gives 800×640, and if ActualWidth is 800
        /// then Left becomes 100 + (1000 - 800) / 2 = 200. Any error, such as there being no main
        /// window, is ignored.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            textBoxSql.Text = SqlQuery;

            var mainWindow = Application.Current;
            var mainCon = mainWindow.MainWindow;
           Width = mainCon.Width * 80 / 100;
            Height = mainCon.Height * 80 / 100;

            Left = mainCon.Left + (mainCon.Width - ActualWidth) / 2;
            Top = mainCon.Top + (mainCon.Height - ActualHeight) / 2;
            }
            catch
            {

            }
        }

        private void Modelbuild_Click(object sender, RoutedEventArgs e)
        {
            modelBuildQuery();
        }

        private string _modelString;

        public string ModelString
        {
            get { return _modelString; }
            set { _modelString = value; }
        }

        /// <summary>
        /// Opens the visual rule builder for the table that owns ColumnName. For non-Oracle
        /// databases, double quotes are removed before matching, so "\"Age\"" matches
        /// TableColumnName "Age"; Oracle names match as given. The shared DbConnection gets this
        /// dialog's ModelID before it is passed on.
        /// </summary>
        private async System.Threading.Tasks.Task ModelCreateQuery()
        {
            CustomRulesControl window;
            string strtableName = string.Empty;

            if (TreeModelData.Instance.SelectedRepository.DBType != SupportedDBType.Oracle)
            {
                if (ColumnsList.Count != 0)
                    strtableName = ColumnsList.Where(a => a.TableColumnName == ColumnName.Replace("\"", "")).FirstOrDefault().TableName;
            }
            else
            {
                if (ColumnsList.Count != 0)
                    strtableName = ColumnsList.Where(a => a.TableColumnName == ColumnName).FirstOrDefault().TableName;
            }
            DbConnection.DataModelId = ModelID;
            window = new CustomRulesControl(DbConnection, false, strtableName, ColumnName, 0, "", ModelID);
            window.isCustomSQL = true;
            window.ModelString = ModelString;
            window.RuleName = "temp";
            // Restores the previous builder design, so reopening the builder continues from the
            // last accepted state.
            if (QueryXml != null && QueryXml != "")
            {
                window.LoadFromXml(QueryXml);
            }

            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
            // On OK, the builder state is stored in QueryXml. Generated SQL fills an empty editor
            // directly, but it replaces existing text only after the user confirms.
            if (window.DialogResult == true)
            {
                QueryXml = window.Query.SaveToString();
                if (window.RetQuery != "")
                {
                    if (textBoxSql.Text == "")
                    {
                        textBoxSql.Text = window.RetQuery;
                    }
                    else
                    {
                        if (RadWindowConfirmation.Confirm("Existing query will replace with the new query. Click Ok to confirm."))
                        {
                            textBoxSql.Text = window.RetQuery;
                        }
                    }
                }
            }
        }

        private string _queryXml;

        public string QueryXml
        {
            get { return _queryXml; }
            set { _queryXml = value; }
        }
        /// <summary>
        /// Entry point for Modelbuild_Click, which awaits ModelCreateQuery so the builder result is
        /// applied after its dialog closes.
        /// </summary>
        public async void modelBuildQuery()
        {
            await ModelCreateQuery();
        }
            private string[] GetMessage(string msgCode)
        {
            string msgText = string.Empty;            
            string[] vals = msgText.Split(new string[] { "$#$" }, StringSplitOptions.None);

            return vals;
        }
    }
}
