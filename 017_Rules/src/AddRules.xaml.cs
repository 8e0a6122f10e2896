using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rules
{
    /// <summary>
    /// The rules of one column of a work table: lists them and adds, edits and deletes custom SQL
    /// rules through the SQL rule dialog. Every change is made in Rule_Collection and announced
    /// through Rules_Changed.
    /// </summary>
    public partial class AddRules : UserControl
    {
        /// <summary>Raised, with the control as sender, after a rule was added, edited or deleted.</summary>
        public static event EventHandler Rules_Changed;

        private DBModel _connection;
        private string _tableName;
        private string _columnName;
        private string _columnType;
        private ObservableCollection<DBModel> _tableColumns;
        private string _schemaName;
        private int _ruleId;
        private int _testPlanId;
        private int _modelId;
        private string _sqlQuery;

        public AddRules(DBModel connection, List<string> selectedColumns, string tableName, string columnName, string columnType, ObservableCollection<DBModel> tableColumns, string schemaName, bool isEdit, int ruleId, int testPlanId, int modelId, string sqlQuery)
        {
            InitializeComponent();
            _ruleId = ruleId;
            _modelId = modelId;
            _sqlQuery = sqlQuery;
            UpdateRules(connection, isEdit, tableName, columnName, columnType, tableColumns, testPlanId, schemaName);
        }

        private DataRulesModelCollection _ruleCollection = new DataRulesModelCollection();
        /// <summary>The rules of the work table; the control shows those of its column.</summary>
        public DataRulesModelCollection Rule_Collection
        {
            get { return _ruleCollection; }
            set { _ruleCollection = value ?? new DataRulesModelCollection(); }
        }

        /// <summary>When set, the SQL rule dialog runs its queries in the work schema.</summary>
        public bool workshemaRun { get; set; }

        /// <summary>Points the control at another connection, table or column.</summary>
        public void UpdateRules(DBModel connection, bool isEdit, string tableName, string columnName, string columnType, ObservableCollection<DBModel> tableColumns, int testPlanId, string schemaName)
        {
            _connection = connection;
            _tableName = tableName;
            _columnName = columnName;
            _columnType = columnType;
            _tableColumns = tableColumns ?? new ObservableCollection<DBModel>();
            _testPlanId = testPlanId;
            _schemaName = schemaName;
            lblColumn.Text = string.Format("Rules for {0}.{1}", tableName, columnName);
        }

        /// <summary>Shows the rules of the given table for the current column.</summary>
        public void LoadRules(string tableName)
        {
            _tableName = tableName;
            gridRules.ItemsSource = Rule_Collection.Where(r => string.Equals(r.TABLE_NAME, tableName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(r.COLUMN_NAME, _columnName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>Clears the selection left from the previous column.</summary>
        public void ClearData()
        {
            gridRules.SelectedItem = null;
            _sqlQuery = string.Empty;
        }

        private List<ColumnNamesData> ColumnsList()
        {
            List<ColumnNamesData> columns = new List<ColumnNamesData>();
            foreach (DBModel table in _tableColumns)
            {
                foreach (DBModel column in table.Children ?? new DBModelCollection())
                {
                    columns.Add(new ColumnNamesData(column.Name, column.Name, string.Empty, string.Empty, null, false, false, 0, table.Name, _schemaName));
                }
            }
            return columns;
        }

        private void btnAddRule_Click(object sender, RoutedEventArgs e)
        {
            ShowRuleDialog(null);
        }

        private void btnEditRule_Click(object sender, RoutedEventArgs e)
        {
            DataRulesModel rule = gridRules.SelectedItem as DataRulesModel;
            if (rule != null)
            {
                ShowRuleDialog(rule);
            }
        }

        private void btnDeleteRule_Click(object sender, RoutedEventArgs e)
        {
            DataRulesModel rule = gridRules.SelectedItem as DataRulesModel;
            if (rule != null && RadWindowConfirmation.Confirm("Delete the rule " + rule.RULE_NAME + "?"))
            {
                Rule_Collection.Remove(rule);
                RulesChanged();
            }
        }

        /// <summary>
        /// Opens the SQL rule dialog for a new rule (rule null) or the given one, and applies what
        /// it returns: the rule is added or updated, or removed when the dialog's Delete was used.
        /// </summary>
        private void ShowRuleDialog(DataRulesModel rule)
        {
            // An existing rule is opened with a rule id, so the dialog offers Delete for it.
            CustomRulesControlSqlQuery dialog = rule == null
                ? new CustomRulesControlSqlQuery(_connection, _testPlanId, ColumnsList(), _columnName, string.Empty, _sqlQuery, _schemaName, _ruleId, _modelId, string.Empty)
                : new CustomRulesControlSqlQuery(_connection, _testPlanId, ColumnsList(), _columnName, rule.MSG_TYPE, rule.RULE_DESC, _schemaName, Math.Max(rule.RULE_ID, 1), _modelId, rule.exist_Notexist);
            dialog.workshemaRun = workshemaRun;
            dialog.RuleName = rule?.RULE_NAME;
            dialog.QueryXml = rule?.CUSTOM_RULE_XML;
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            if (dialog.IsDelete)
            {
                if (rule != null)
                {
                    Rule_Collection.Remove(rule);
                    RulesChanged();
                }
                return;
            }
            if (rule == null)
            {
                rule = new DataRulesModel();
                rule.RULE_NUM = Rule_Collection.Count == 0 ? 1 : Rule_Collection.Max(r => r.RULE_NUM) + 1;
                Rule_Collection.Add(rule);
            }
            rule.RULE_NAME = dialog.RuleName;
            rule.RULE_DESC = dialog.RetQuery;
            // The rule's query returns the failing rows; the run counts them against all rows of
            // the table.
            rule.CNT_QUERY = "select count(*) from (" + dialog.RetQuery + ") t";
            rule.TOTAL_QUERY = "select count(*) from " + _tableName;
            rule.IS_CUSTOM_RULE = "Y";
            rule.CUSTOM_RULE_XML = dialog.QueryXml;
            rule.MSG_TYPE = dialog.cmbMsgType.SelectedIndex == 1 ? "WARNING" : "ERROR";
            rule.exist_Notexist = dialog.Sel_exist_notexist;
            rule.TABLE_NAME = _tableName;
            rule.COLUMN_NAME = _columnName;
            rule.COLUMN_DATATYPE = _columnType;
            rule.SELECTED_TABLE_SCHEMA = _schemaName;
            RulesChanged();
        }

        private void RulesChanged()
        {
            LoadRules(_tableName);
            Rules_Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
