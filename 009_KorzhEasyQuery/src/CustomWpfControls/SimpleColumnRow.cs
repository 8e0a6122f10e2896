using System.Runtime.CompilerServices;
using System.Windows;
using Korzh.WpfControls;
using Korzh.EasyQuery.Shared;
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
#if !ACTIVEX
using Microsoft.Win32;
#endif


namespace Korzh.EasyQuery.CustomWpfControls
{
    public class SimpleColumnRow : XRow, IDisposable
    {
        public QueryColumnsPanel.EditModeKind EditMode 
        { 
            get; 
            set; 
        }
        SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);
        #region others
        ListXElement
            sorting = new ListXElement(),
            baseExpr = new ListXElement();
        EditXElement
            title = new EditXElement();
        #endregion others

        #region construction
        static SimpleColumnRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleColumnRow), new FrameworkPropertyMetadata(typeof(SimpleColumnRow)));
            
        }

        public SimpleColumnRow(Query.Column column)
            : this(column, QueryColumnsPanel.EditModeKind.All)
        {
        }

        public SimpleColumnRow(Query.Column column, QueryColumnsPanel.EditModeKind mode)
        {
            this.EditMode = mode;
            this.Column = column;
            FillElementByEntityTree();

            title.Text = column.Caption;
            sorting.Items.Add(new ValueItem(@"None", QueryPanel.Texts.Get(@"CmdNone")));
            sorting.Items.Add(new ValueItem(@"Ascending", QueryPanel.Texts.Get(@"CmdAscending")));
            sorting.Items.Add(new ValueItem(@"Descending", QueryPanel.Texts.Get(@"CmdDescending")));
            sorting.Text = QueryPanel.Texts.Get("Cmd" + column.Sorting);
            sorting.Value = column.Sorting.ToString();

            var asLabel = new XElement() { Text = QueryPanel.Texts.Get("MsgAs") };
            var columnButton = new ColumnButton(column) { EditMode = this.EditMode };
            
            this.Elements.Add(columnButton);
            this.Elements.Add(baseExpr);
            this.Elements.Add(asLabel);
            this.Elements.Add(title);
            this.Elements.Add(sorting);

            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));
        }

        void OnXElementValueChanged(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == title)
            {
                if (this.EditMode == QueryColumnsPanel.EditModeKind.None ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.OrderOnly ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                    this.Column.Parent.EndUpdate();
                else
                    this.Column.Caption = title.Text;
            }
            else if (e.OriginalSource == baseExpr)
            {
                if (this.EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.All)
                {
                    this.Column.Expr.Value = baseExpr.Value;
                    this.Column.Expr.Text = baseExpr.Text;
                }
                else
                {
                    this.Column.Parent.EndUpdate();
                }
            }
            else if (e.OriginalSource == sorting)
            {
                if (this.EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.All ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.FixedColumns ||
                    this.EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                {
                    this.Column.Sorting = (SortDirection)Enum.Parse(typeof(SortDirection), sorting.Value);
                }
                else
                {
                    this.Column.Parent.EndUpdate();
                }
            }
        }


        void FillElementByEntityTree()
        {
            baseExpr.Items.Clear();
            baseExpr.Items = SharedMethods.CreateQCValueItemsFromDataModel(Column.Model);
            baseExpr.Text = Column.BaseAttr.Caption;
            baseExpr.Value = Column.BaseAttr.ID;
        }

        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(Query.Column), typeof(SimpleColumnRow));
        public Query.Column Column
        {
            get { return (Query.Column)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }
        #endregion construction

        #region IDisposable Members

        public void Dispose()
        {
            RemoveHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));
            handle.Dispose();
        }

        #endregion
    }
}
