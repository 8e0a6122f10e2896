using System;
using System.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.SelectiveDataCompare.View
{
    /// <summary>
    /// Shows a data table as a tree: one node per row, headed by the row's first value, with one
    /// child per column ("column: value"). With a title the rows hang under a node headed by the
    /// table's name; without one they are the top level.
    /// </summary>
    public class SwitchingHeader_TreeView : TreeView
    {
        public SwitchingHeader_TreeView(DataTable table, bool showTitle)
        {
            ItemsControl parent = this;
            if (showTitle)
            {
                TreeViewItem title = new TreeViewItem { Header = table.TableName, IsExpanded = true };
                Items.Add(title);
                parent = title;
            }
            foreach (DataRow row in table.Rows)
            {
                TreeViewItem rowItem = new TreeViewItem
                {
                    Header = table.Columns.Count > 0 ? Convert.ToString(row[0]) : string.Empty
                };
                foreach (DataColumn column in table.Columns)
                {
                    rowItem.Items.Add(new TreeViewItem { Header = column.ColumnName + ": " + Convert.ToString(row[column]) });
                }
                parent.Items.Add(rowItem);
            }
        }
    }
}
