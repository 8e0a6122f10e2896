// Stand-in for Telerik UI for WPF: RadGridView over WPF's DataGrid, its columns, cells, rows and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewColumn : DataGridTemplateColumn
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true,
                (d, e) => ((DataGridColumn)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        private string uniqueName;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public string UniqueName
        {
            get => uniqueName ?? SortMemberPath ?? Header?.ToString();
            set => uniqueName = value;
        }

        /// <summary>
        /// ColumnGroupName, IsFilterable, IsGroupable, HeaderCellStyle and HeaderTextAlignment are
        /// only stored and nothing in the grid reads them, whereas Telerik uses them for
        /// column-group headers, filtering, dragging a column to group and header styling.
        /// </summary>
        public string ColumnGroupName { get; set; }
        public bool IsFilterable { get; set; } = true;
        public bool IsGroupable { get; set; } = true;
        public bool IsSortable { get => CanUserSort; set => CanUserSort = value; }
        public bool IsResizable { get => CanUserResize; set => CanUserResize = value; }
        public Style HeaderCellStyle { get; set; }
        public TextAlignment HeaderTextAlignment { get; set; }
        public StyleSelector CellStyleSelector { get; set; }
        public TextAlignment TextAlignment { get; set; }

        /// <summary>A template selector here is asked with the cell as its container.</summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellTemplateSelector == null)
                return base.GenerateElement(cell, dataItem);
            var presenter = new ContentPresenter { ContentTemplate = CellTemplateSelector.SelectTemplate(dataItem, cell) };
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            return presenter;
        }
    }

    /// <summary>A column showing DataMemberBinding as text (editable unless read-only), or its CellTemplate when one is given.</summary>
    public class GridViewDataColumn : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get => dataMemberBinding;
            set
            {
                dataMemberBinding = value;
                if (value?.Path != null && string.IsNullOrEmpty(SortMemberPath))
                    SortMemberPath = value.Path.Path;
            }
        }

        public Type DataType { get; set; }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellTemplateSelector != null || DataMemberBinding == null)
                return base.GenerateElement(cell, dataItem);
            var text = new TextBlock { TextWrapping = TextWrapping, TextAlignment = TextAlignment, Margin = new Thickness(2, 0, 2, 0) };
            text.SetBinding(TextBlock.TextProperty, OneWay(DataMemberBinding));
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellEditingTemplate != null || CellEditingTemplateSelector != null || DataMemberBinding == null)
                return base.GenerateEditingElement(cell, dataItem);
            var box = new TextBox { TextWrapping = TextWrapping };
            box.SetBinding(TextBox.TextProperty, DataMemberBinding);
            return box;
        }

        internal static Binding OneWay(Binding source) => new Binding
        {
            Path = source.Path,
            Converter = source.Converter,
            ConverterParameter = source.ConverterParameter,
            StringFormat = source.StringFormat,
            Mode = BindingMode.OneWay,
        };
    }

    public class GridViewCheckBoxColumn : GridViewDataColumn
    {
        /// <summary>
        /// Stored only: the check box shown outside edit mode is bound to the data and stays
        /// enabled unless the column is read-only, so a click toggles the value whatever this flag
        /// says, while in Telerik this flag decides whether the first click toggles it.
        /// </summary>
        public bool AutoSelectOnEdit { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (DataMemberBinding == null)
                return base.GenerateElement(cell, dataItem);
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, IsEnabled = !IsReadOnly };
            box.SetBinding(ToggleButton.IsCheckedProperty, DataMemberBinding);
            return box;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) => GenerateElement(cell, dataItem);
    }

    public class GridViewColumnGroup
    {
        public string Name { get; set; }
        public object Header { get; set; }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public GridViewColumn this[string uniqueName] => this.FirstOrDefault(c => c.UniqueName == uniqueName);
    }

    public enum GroupingEventAction
    {
        Place,
        Remove,
        Grouped,
    }

    public class GridViewGroupingEventArgs : CancelEventArgs
    {
        public GridViewGroupingEventArgs(GroupingEventAction action, IGroupDescriptor descriptor)
        {
            Action = action;
            GroupDescriptor = descriptor;
        }

        public GroupingEventAction Action { get; }
        public IGroupDescriptor GroupDescriptor { get; }
    }

    public class GridViewAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public GridViewColumn Column { get; set; }
        public string PropertyName { get; internal set; }
    }

    public enum GridViewEditOperationType
    {
        None,
        Insert,
        Edit,

        /// <summary>The callers name the added-row case both Insert and New.</summary>
        New = Insert,
    }

    public class GridViewRowEditEndedEventArgs : EventArgs
    {
        public GridViewEditAction EditAction { get; internal set; }
        public GridViewEditOperationType EditOperationType { get; internal set; }
        public object NewData { get; internal set; }
        public IDictionary<string, object> OldValues { get; internal set; }
        public GridViewRow Row { get; internal set; }
    }

    public class GridViewRowValidatingEventArgs : CancelEventArgs
    {
    }

    public class GridViewRowValidatedEventArgs : EventArgs
    {
    }

    public class SelectionChangeEventArgs : SelectionChangedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent id, IList removedItems, IList addedItems) : base(id, removedItems, addedItems)
        {
        }
    }

    public class RadGridView : GridViewDataControl
    {
    }

    /// <summary>Shows its items as grid rows (the hierarchy is not drawn).</summary>
    public class RadTreeListView : GridViewDataControl
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum GridViewEditAction
    {
        Commit,
        Cancel,
    }

    public class ColumnGroupDescriptor : IGroupDescriptor
    {
        public GridViewColumn Column { get; set; }
        public ListSortDirection? SortDirection { get; set; }

        string IGroupDescriptor.Member => Column?.SortMemberPath ?? Column?.UniqueName;
    }

    public class CellEventArgs : RadRoutedEventArgs
    {
        public CellEventArgs(GridViewCellBase cell)
        {
            Cell = cell;
        }

        public GridViewCellBase Cell { get; }
    }

    public class RowLoadedEventArgs : EventArgs
    {
        public RowLoadedEventArgs(GridViewRow row)
        {
            Row = row;
        }

        public GridViewRow Row { get; }
        public object DataElement => Row?.Item;
    }

    public class GridViewDataLoadingEventArgs : EventArgs
    {
        public GridViewDataControl DataControl { get; internal set; }
    }

    public class GridViewAddingNewEventArgs : CancelEventArgs
    {
        public object NewObject { get; set; }
    }

    public class GridViewCellBase : DataGridCell
    {
        public GridViewRow ParentRow => this.ParentOfType<GridViewRow>();

        public new GridViewColumn Column => base.Column as GridViewColumn;
    }

    public class GridViewCell : GridViewCellBase
    {
        public GridViewCell()
        {
            Loaded += (s, e) =>
            {
                if (Column?.CellStyleSelector != null && ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
                    Style = Column.CellStyleSelector.SelectStyle(ParentRow?.Item ?? DataContext, this);
                this.ParentOfType<GridViewDataControl>()?.RaiseCellLoaded(this);
            };
        }

        /// <summary>The value the column's DataMemberBinding reads from the row's item.</summary>
        public object Value
        {
            get
            {
                var item = ParentRow?.Item ?? DataContext;
                if (Column is GridViewDataColumn data && data.DataMemberBinding != null && item != null)
                {
                    var probe = new ContentControl { DataContext = item };
                    probe.SetBinding(ContentControl.ContentProperty, GridViewDataColumn.OneWay(data.DataMemberBinding));
                    return probe.Content;
                }
                return (Content as TextBlock)?.Text;
            }
        }
    }

    public class GridViewHeaderCell : DataGridColumnHeader
    {
    }

    public class RadRowItem : DataGridRow
    {
    }

    /// <summary>A row whose cells are GridViewCells, so cell styles and CellLoaded see the stand-in's cell type.</summary>
    public class GridViewRow : RadRowItem
    {
        public GridViewRow()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            var grid = new FrameworkElementFactory(typeof(SelectiveScrollingGrid));
            var c0 = new FrameworkElementFactory(typeof(System.Windows.Controls.ColumnDefinition));
            c0.SetValue(System.Windows.Controls.ColumnDefinition.WidthProperty, GridLength.Auto);
            var c1 = new FrameworkElementFactory(typeof(System.Windows.Controls.ColumnDefinition));
            grid.AppendChild(c0);
            grid.AppendChild(c1);
            var r0 = new FrameworkElementFactory(typeof(RowDefinition));
            var r1 = new FrameworkElementFactory(typeof(RowDefinition));
            r1.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            grid.AppendChild(r0);
            grid.AppendChild(r1);
            var cells = new FrameworkElementFactory(typeof(GridViewCellsPresenter));
            cells.SetValue(Grid.ColumnProperty, 1);
            cells.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DataGridCellsPanel))));
            grid.AppendChild(cells);
            var details = new FrameworkElementFactory(typeof(DataGridDetailsPresenter));
            details.SetValue(Grid.ColumnProperty, 1);
            details.SetValue(Grid.RowProperty, 1);
            details.SetValue(VisibilityProperty, new TemplateBindingExtension(DetailsVisibilityProperty));
            grid.AppendChild(details);
            var header = new FrameworkElementFactory(typeof(DataGridRowHeader));
            header.SetValue(Grid.RowSpanProperty, 2);
            header.SetBinding(VisibilityProperty, new Binding("HeadersVisibility")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new RowHeaderVisibility(),
            });
            grid.AppendChild(header);
            border.AppendChild(grid);
            Template = new ControlTemplate(typeof(GridViewRow)) { VisualTree = border };
        }

        public GridViewDataControl GridViewDataControl => this.ParentOfType<GridViewDataControl>();

        /// <summary>The row's place among the grid's items.</summary>
        public int Index => GetIndex();

        /// <summary>The row's cells in display order.</summary>
        public IList<GridViewCellBase> Cells => this.ChildrenOfType<GridViewCellBase>().OrderBy(c => c.Column.DisplayIndex).ToList();

        private sealed class RowHeaderVisibility : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                value is DataGridHeadersVisibility v && (v & DataGridHeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }
    }

    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride() => new GridViewCell();
    }

    /// <summary>The data grid under RadGridView: Telerik-named columns, grouping by descriptors, and the row and cell events.</summary>
    public class GridViewDataControl : DataGrid
    {
        /// <summary>
        /// Stored only: no group panel is drawn here, although Telerik's grid shows one by default.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
            "ShowGroupPanel", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty = DependencyProperty.Register(
            "RowIndicatorVisibility", typeof(Visibility), typeof(GridViewDataControl), new PropertyMetadata(Visibility.Visible,
                (d, e) => ((DataGrid)d).HeadersVisibility = (Visibility)e.NewValue == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column));

        /// <summary>
        /// Multiple and Extended both become DataGrid's Extended mode, so a plain click replaces
        /// the selection; in Telerik's Multiple mode each click toggles its row.
        /// </summary>
        public static new readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(SelectionMode), typeof(GridViewDataControl), new PropertyMetadata(SelectionMode.Single,
                (d, e) => ((DataGrid)d).SetValue(DataGrid.SelectionModeProperty,
                    (SelectionMode)e.NewValue == SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended)));

        private readonly Dictionary<object, IDictionary<string, object>> oldValues = new Dictionary<object, IDictionary<string, object>>();

        public GridViewDataControl()
        {
            SetValue(DataGrid.SelectionModeProperty, DataGridSelectionMode.Single);
            HeadersVisibility = DataGridHeadersVisibility.All;
            Columns = new GridViewColumnCollection();
            Columns.CollectionChanged += (s, e) => SyncColumns(e);
            GroupDescriptors.CollectionChanged += (s, e) => ApplyGrouping();
            var header = new FrameworkElementFactory(typeof(TextBlock));
            header.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            header.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            header.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = header } });
            // The grid it stands for shows no insert row by default and never counts one among its Items: one shows only where CanUserInsertRows is set.
            CanUserAddRows = false;
        }

        public new GridViewColumnCollection Columns { get; }

        /// <summary>
        /// These groups are not drawn: no common header appears above columns, unlike Telerik's
        /// column groups.
        /// </summary>
        public ObservableCollection<GridViewColumnGroup> ColumnGroups { get; } = new ObservableCollection<GridViewColumnGroup>();

        public ObservableCollection<IGroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<IGroupDescriptor>();

        public bool ShowGroupPanel
        {
            get => (bool)GetValue(ShowGroupPanelProperty);
            set => SetValue(ShowGroupPanelProperty, value);
        }

        public Visibility RowIndicatorVisibility
        {
            get => (Visibility)GetValue(RowIndicatorVisibilityProperty);
            set => SetValue(RowIndicatorVisibilityProperty, value);
        }

        public new SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public bool CanUserInsertRows { get => CanUserAddRows; set => CanUserAddRows = value; }

        public GridViewClipboardCopyMode ClipboardCopyMode
        {
            get => ClipboardCopyMode2 == DataGridClipboardCopyMode.None ? GridViewClipboardCopyMode.None : GridViewClipboardCopyMode.Cells;
            set => ClipboardCopyMode2 = value == GridViewClipboardCopyMode.None ? DataGridClipboardCopyMode.None : DataGridClipboardCopyMode.ExcludeHeader;
        }

        private DataGridClipboardCopyMode ClipboardCopyMode2
        {
            get => base.ClipboardCopyMode;
            set => base.ClipboardCopyMode = value;
        }

        /// <summary>
        /// Stored only: nothing is ever pasted here, while Telerik pastes clipboard cells into the
        /// grid when this is Cells.
        /// </summary>
        public GridViewClipboardPasteMode ClipboardPasteMode { get; set; }

        public GridViewRow CurrentRow => CurrentItem == null ? null : ItemContainerGenerator.ContainerFromItem(CurrentItem) as GridViewRow;

        public event EventHandler<CellEventArgs> CellLoaded;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;
        public event EventHandler<GridViewDataLoadingEventArgs> DataLoading;
        /// <summary>
        /// Never raised here, since there is no group panel to group from; Telerik raises it as the
        /// user groups or ungroups.
        /// </summary>
        public event EventHandler<GridViewGroupingEventArgs> Grouping;
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded;
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;
        public new event EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>Any list source, as the grid takes it: a DataTable shows its rows through its default view.</summary>
        public new object ItemsSource
        {
            get => base.ItemsSource;
            set => base.ItemsSource = value is System.ComponentModel.IListSource listSource ? listSource.GetList() : (IEnumerable)value;
        }

        public void Rebind() => Items.Refresh();

        /// <summary>Moves the column at sourceIndex to targetIndex.</summary>
        public void ReorderColumns(int sourceIndex, int targetIndex) => Columns.Move(sourceIndex, targetIndex);

        internal void RaiseCellLoaded(GridViewCell cell) => CellLoaded?.Invoke(this, new CellEventArgs(cell));

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            DataLoading?.Invoke(this, new GridViewDataLoadingEventArgs { DataControl = this });
            base.OnItemsSourceChanged(oldValue, newValue);
            ApplyGrouping();
        }

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            if (e.Row is GridViewRow row)
                RowLoaded?.Invoke(this, new RowLoadedEventArgs(row));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            var column = new GridViewDataColumn
            {
                Header = e.PropertyName,
                UniqueName = e.PropertyName,
                DataMemberBinding = new Binding(e.PropertyName),
                DataType = e.PropertyType,
                IsReadOnly = e.Column.IsReadOnly,
            };
            var args = new GridViewAutoGeneratingColumnEventArgs { Column = column, PropertyName = e.PropertyName };
            AutoGeneratingColumn?.Invoke(this, args);
            e.Cancel = args.Cancel;
            e.Column = args.Column;
        }

        protected override void OnAddingNewItem(AddingNewItemEventArgs e)
        {
            base.OnAddingNewItem(e);
            var args = new GridViewAddingNewEventArgs { NewObject = e.NewItem };
            AddingNewDataItem?.Invoke(this, args);
            // Cancel only keeps the handler's NewObject from replacing DataGrid's own item, so a
            // row is still added; in Telerik a cancelled AddingNewDataItem adds no row.
            if (!args.Cancel)
                e.NewItem = args.NewObject;
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            if (!e.Cancel && e.Row.Item != null && !oldValues.ContainsKey(e.Row.Item))
            {
                oldValues[e.Row.Item] = TypeDescriptor.GetProperties(e.Row.Item).Cast<PropertyDescriptor>()
                    .ToDictionary(p => p.Name, p => p.GetValue(e.Row.Item));
            }
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            var row = e.Row as GridViewRow;
            var item = e.Row.Item;
            oldValues.TryGetValue(item ?? this, out var old);
            oldValues.Remove(item ?? this);
            var args = new GridViewRowEditEndedEventArgs
            {
                Row = row,
                EditAction = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel,
                EditOperationType = e.Row.IsNewItem ? GridViewEditOperationType.Insert : GridViewEditOperationType.Edit,
                NewData = item,
                OldValues = old ?? new Dictionary<string, object>(),
            };
            Dispatcher.BeginInvoke(new Action(() => RowEditEnded?.Invoke(this, args)));
        }

        private void SyncColumns(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                base.Columns.Clear();
                foreach (var column in Columns)
                    base.Columns.Add(column);
                return;
            }
            if (e.OldItems != null)
                foreach (GridViewColumn column in e.OldItems)
                    base.Columns.Remove(column);
            if (e.NewItems != null)
            {
                int index = e.NewStartingIndex;
                foreach (GridViewColumn column in e.NewItems)
                {
                    if (index >= 0 && index <= base.Columns.Count)
                        base.Columns.Insert(index++, column);
                    else
                        base.Columns.Add(column);
                }
            }
        }

        private void ApplyGrouping()
        {
            var view = Items;
            if (view == null)
                return;
            view.GroupDescriptions.Clear();
            foreach (var descriptor in GroupDescriptors)
            {
                // Only the member is used: the descriptor's SortDirection is ignored and no sort
                // is added, so groups come in the order their first items appear, whereas Telerik
                // orders groups by key in that direction.
                if (!string.IsNullOrEmpty(descriptor.Member))
                    view.GroupDescriptions.Add(new PropertyGroupDescription(descriptor.Member));
            }
        }

        /// <summary>The visible rows as CSV text (values quoted where needed).</summary>
        public string ToCsv(bool includeHeaders) => Export(includeHeaders, false);

        /// <summary>The visible rows as an HTML table.</summary>
        public string ToHtml(bool includeHeaders) => Export(includeHeaders, true);

        private string Export(bool includeHeaders, bool html)
        {
            var columns = Columns.Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex).ToList();
            var text = new StringBuilder();
            if (html)
                text.Append("<table>");
            if (includeHeaders)
                AppendRow(text, columns.Select(c => c.Header?.ToString()), html, true);
            foreach (var item in Items)
            {
                if (item == CollectionView.NewItemPlaceholder)
                    continue;
                AppendRow(text, columns.Select(c => CellText(c, item)), html, false);
            }
            if (html)
                text.Append("</table>");
            return text.ToString();
        }

        private static void AppendRow(StringBuilder text, IEnumerable<string> values, bool html, bool header)
        {
            if (html)
            {
                string tag = header ? "th" : "td";
                text.Append("<tr>");
                foreach (var v in values)
                    text.Append('<').Append(tag).Append('>').Append(WebUtility.HtmlEncode(v ?? string.Empty)).Append("</").Append(tag).Append('>');
                text.Append("</tr>");
            }
            else
            {
                text.Append(string.Join(",", values.Select(v =>
                    v != null && (v.Contains(",") || v.Contains("\"") || v.Contains("\n")) ? "\"" + v.Replace("\"", "\"\"") + "\"" : v)));
                text.Append(Environment.NewLine);
            }
        }

        private static string CellText(GridViewColumn column, object item)
        {
            if (!(column is GridViewDataColumn data) || data.DataMemberBinding == null)
                return null;
            var probe = new ContentControl { DataContext = item };
            probe.SetBinding(ContentControl.ContentProperty, GridViewDataColumn.OneWay(data.DataMemberBinding));
            return Convert.ToString(probe.Content);
        }
    }

    public enum GridViewClipboardCopyMode
    {
        None,
        Cells,
    }

    public enum GridViewClipboardPasteMode
    {
        None,
        Cells,
    }
}

namespace Telerik.Windows.Data
{
    public interface IGroupDescriptor
    {
        string Member { get; }
    }

    public class GroupDescriptor : IGroupDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection? SortDirection { get; set; }
    }
}
