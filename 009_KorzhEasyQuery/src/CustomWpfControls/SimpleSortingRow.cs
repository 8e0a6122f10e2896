/*
 * Builds one editable row for a sort column that exists only for sorting. The row holds a sorting
 * button, a list of data-model attributes (baseExpr) and an ascending/descending list (sorting),
 * and the constructor fills both lists from the column. A single ValueChanged handler on the row
 * then writes edits from either list back into the column. A change from any other element, such
 * as the button menu, resyncs the direction list from the column instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32.SafeHandles;
using Korzh.EasyQuery.Shared;
using Korzh.EasyQuery.WpfControls;
using Korzh.WpfControls;

namespace Korzh.EasyQuery.CustomWpfControls {
    public class SimpleSortingRow : XRow, IDisposable {
        /// <summary>
        /// Registered in the static constructor with no metadata, so it has no default value and no
        /// change callback; the Column property only stores into it.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty;

        static SimpleSortingRow() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleSortingRow), new FrameworkPropertyMetadata(typeof(SimpleSortingRow)));
            ColumnProperty = DependencyProperty.Register("Column", typeof(Query.Column), typeof(SimpleSortingRow));
        }

        private SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);
        private ListXElement sorting = new ListXElement();
        private ListXElement baseExpr = new ListXElement();

        public SimpleSortingRow(Query.Column column) {
            // Column must be assigned before FillElementByEntityTree, which reads Column.Model and
            // Column.BaseAttr to build the attribute list.
            Column = column;
            FillElementByEntityTree();
            // The item values "Ascending" and "Descending" are parsed back into SortDirection by
            // Enum.Parse in OnXElementValueChanged, so they must match the enum member names.
            sorting.Items.Add(new ValueItem("Ascending", QueryPanel.Texts.Get("CmdAscending")));
            sorting.Items.Add(new ValueItem("Descending", QueryPanel.Texts.Get("CmdDescending")));
            // The caption key is "Cmd" followed by the direction name, so Descending looks up
            // "CmdDescending".
            sorting.Text = QueryPanel.Texts.Get("Cmd" + column.Sorting);
            sorting.Value = column.Sorting.ToString();
            Elements.Add(new SortingButton(column));
            Elements.Add(baseExpr);
            Elements.Add(sorting);
            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));
        }

        private void OnXElementValueChanged(object sender, RoutedEventArgs e) {
            if (e.OriginalSource == baseExpr) {
                Column.Expr.Value = baseExpr.Value;
                Column.Expr.Text = baseExpr.Text;
            }
            else if (e.OriginalSource == sorting) {
                // Enum.Parse throws if Value is not a SortDirection member name.
                Column.Sorting = (SortDirection) Enum.Parse(typeof(SortDirection), sorting.Value);
            }
            else {
                // Reached when the event comes from another element, e.g. the SortingButton after
                // its menu has already set Column.Sorting, so the list is pulled back in line with
                // the column.
                sorting.Value = Column.Sorting.ToString();
                sorting.Text = Column.Sorting.ToString();
                sorting.Text = QueryPanel.Texts.Get("Cmd" + Column.Sorting);
            }
        }

        private void FillElementByEntityTree() {
            Korzh.WpfControls.ListXElement element = baseExpr;
            element.Items.Clear();
            // The previous items are replaced by a fresh list built from the whole data model, and
            // the current selection is taken from the column's base attribute caption and ID.
            element.Items = SharedMethods.CreateQSValueItemsFromDataModel(Column.Model);
            element.Text = Column.BaseAttr.Caption;
            element.Value = Column.BaseAttr.ID;
        }

        public Query.Column Column {
            get => (Query.Column) GetValue(ColumnProperty);
            set => SetValue(ColumnProperty, value);
        }

        public void Dispose() {
            handle.Dispose();
        }
    }
}
