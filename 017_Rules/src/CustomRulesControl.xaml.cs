using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Rules
{
    /// <summary>
    /// The rule query builder: lists the tables of a data model with their columns, builds a
    /// SELECT over the columns ticked in one table with an optional condition, and hands the SQL
    /// back in RetQuery and Query.Result.SQL when closed with OK.
    /// </summary>
    public partial class CustomRulesControl : Window
    {
        private readonly DBModel model;
        private readonly string tableName;
        private readonly string columnName;

        /// <summary>
        /// model: the connection whose data model (ModelString, else its DataModelXml, else its
        /// child tables) is listed; tableName / columnName: the table opened and the column ticked
        /// first. The other arguments are taken as the callers pass them; the builder does not
        /// use them.
        /// </summary>
        public CustomRulesControl(DBModel model, bool isEdit, string tableName, string columnName, int ruleId, string ruleText, int modelId,
            bool isEtl = false, int sourceId = 0, int targetId = 0, string context = "", bool readOnly = false, string expression = "")
        {
            InitializeComponent();
            this.model = model;
            this.tableName = tableName ?? string.Empty;
            this.columnName = (columnName ?? string.Empty).Replace("\"", "");
        }

        /// <summary>The data model as XML (entities with their attributes); when empty the model's own is read.</summary>
        public string ModelString { get; set; }

        /// <summary>When true the SQL can also be edited by hand before it is returned.</summary>
        public bool isCustomSQL { get; set; }

        public string RuleName { get; set; }

        /// <summary>The SQL returned with OK; empty otherwise.</summary>
        public string RetQuery { get; private set; } = string.Empty;

        public RuleQuery Query { get; } = new RuleQuery();

        /// <summary>Restores a query saved with Query.SaveToString().</summary>
        public void LoadFromXml(string xml)
        {
            try
            {
                Query.LoadFromString(xml);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(RuleName))
            {
                Title = Title + " - " + RuleName;
            }
            txtSql.IsReadOnly = !isCustomSQL;
            string openTable = !string.IsNullOrEmpty(Query.TableName) ? Query.TableName : tableName;
            List<string> ticked = Query.Columns.Count > 0 ? Query.Columns.ToList() : new List<string> { columnName };
            foreach (KeyValuePair<string, List<string>> table in ReadTables())
            {
                TreeViewItem item = new TreeViewItem { Header = table.Key, Tag = table.Key };
                item.IsExpanded = string.Equals(table.Key, openTable, StringComparison.InvariantCultureIgnoreCase);
                foreach (string column in table.Value)
                {
                    CheckBox box = new CheckBox { Content = column, Tag = table.Key };
                    box.IsChecked = item.IsExpanded && ticked.Contains(column, StringComparer.InvariantCultureIgnoreCase);
                    box.Checked += Column_Checked;
                    item.Items.Add(box);
                }
                treeTables.Items.Add(item);
            }
            txtCondition.Text = Query.Condition ?? string.Empty;
            txtSql.Text = Query.Result.SQL ?? string.Empty;
        }

        /// <summary>Tables with their columns, from ModelString, else the model's DataModelXml, else its child tables.</summary>
        private Dictionary<string, List<string>> ReadTables()
        {
            Dictionary<string, List<string>> tables = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            string xml = !string.IsNullOrWhiteSpace(ModelString) ? ModelString : model?.DataModelXml;
            if (!string.IsNullOrWhiteSpace(xml))
            {
                try
                {
                    foreach (XElement entity in XElement.Parse(xml).Descendants("Entity"))
                    {
                        string name = (string)entity.Attribute("Name");
                        if (!string.IsNullOrEmpty(name) && !tables.ContainsKey(name))
                        {
                            tables[name] = entity.Elements("Attribute").Select(a => (string)a.Attribute("Caption")).Where(c => !string.IsNullOrEmpty(c)).ToList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            if (tables.Count == 0 && model?.Children != null)
            {
                foreach (DBModel table in model.Children)
                {
                    tables[table.Name] = table.Children != null ? table.Children.Select(c => c.Name).ToList() : new List<string>();
                }
            }
            return tables;
        }

        /// <summary>A query reads one table, so ticking a column of another table clears the ticks elsewhere.</summary>
        private void Column_Checked(object sender, RoutedEventArgs e)
        {
            string table = (string)((CheckBox)sender).Tag;
            foreach (TreeViewItem item in treeTables.Items)
            {
                if (!string.Equals((string)item.Tag, table, StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (CheckBox box in item.Items)
                    {
                        box.IsChecked = false;
                    }
                }
            }
        }

        private void btnBuild_Click(object sender, RoutedEventArgs e)
        {
            CheckBox[] boxes = treeTables.Items.Cast<TreeViewItem>().SelectMany(i => i.Items.Cast<CheckBox>()).Where(b => b.IsChecked == true).ToArray();
            string table = boxes.Length > 0 ? (string)boxes[0].Tag : (treeTables.SelectedItem as TreeViewItem)?.Tag as string ?? tableName;
            if (string.IsNullOrEmpty(table))
            {
                MessageBox.Show(this, "Select a table or tick its columns first.", Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            Query.TableName = table;
            Query.Columns.Clear();
            Query.Columns.AddRange(boxes.Select(b => (string)b.Content));
            Query.Condition = txtCondition.Text;
            txtSql.Text = Query.BuildSQL();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSql.Text))
            {
                btnBuild_Click(sender, e);
                if (string.IsNullOrWhiteSpace(txtSql.Text))
                {
                    return;
                }
            }
            Query.Condition = txtCondition.Text;
            Query.Result.SQL = txtSql.Text;
            RetQuery = txtSql.Text;
            DialogResult = true;
        }
    }
}
