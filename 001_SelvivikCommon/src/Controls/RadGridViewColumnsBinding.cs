/*
 * Attached property that builds a Telerik grid's columns and column groups from an observable
 * collection of ColumnDefinition items and keeps them in step with it. Setting the property runs
 * OnColumnsCollectionChanged, which detaches from the previous collection, clears the grid,
 * creates one group per distinct group name, subscribes a handler, and then creates a column for
 * each item through GetColumn. The subscribed handler is stored on the grid in a second, private
 * attached property so the next change can unsubscribe it. After creation, IsVisible is the only
 * definition property that is copied to the columns.
 */
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;



namespace Selvivik.Common.Controls
{
    /// <summary>
    /// Static helper only; use it from XAML as an attached property on a grid.
    /// </summary>
    public class RadGridViewColumnsBinding
    {
        #region Properties

        // Using a DependencyProperty as the backing store for ColumnsCollection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColumnsCollectionProperty =
            DependencyProperty.RegisterAttached("ColumnsCollection", typeof(ObservableCollection<ColumnDefinition>), typeof(RadGridViewColumnsBinding), new PropertyMetadata(OnColumnsCollectionChanged));

        // Holds the CollectionChanged handler attached to the grid's current collection.
        private static readonly DependencyProperty ColumnsCollectionHandlerProperty =
            DependencyProperty.RegisterAttached("ColumnsCollectionHandler", typeof(NotifyCollectionChangedEventHandler), typeof(RadGridViewColumnsBinding), new PropertyMetadata(null));

        #endregion

        #region Event Handlers

        private static void OnColumnsCollectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Targets other than a GridViewDataControl are ignored without error.
            GridViewDataControl gridView = o as GridViewDataControl;
            if (gridView == null)
            {
                return;
            }
            ObservableCollection<ColumnDefinition> oldCollection = e.OldValue as ObservableCollection<ColumnDefinition>;
            // Without removing the stored handler, a replaced collection would keep adding and
            // removing columns on this grid.
            NotifyCollectionChangedEventHandler oldHandler = gridView.GetValue(ColumnsCollectionHandlerProperty) as NotifyCollectionChangedEventHandler;
            if (oldCollection != null && oldHandler != null)
            {
                oldCollection.CollectionChanged -= oldHandler;
            }
            gridView.ClearValue(ColumnsCollectionHandlerProperty);
            // Clearing happens before the null check, so unsetting the property leaves the grid
            // with no columns and no groups.
            gridView.Columns.Clear();
            gridView.ColumnGroups.Clear();
            if(e.NewValue == null)
            {
                return;
            }

            ObservableCollection<ColumnDefinition> collection = e.NewValue as ObservableCollection<ColumnDefinition>;
            if (collection == null)
            {
                return;
            }

            //Adding grouped columns header
            List<string> columnGroups = (from c in collection where !String.IsNullOrEmpty(c.ColumnGroupName) select c.ColumnGroupName into or orderby or select or).Distinct().ToList();
            // Names are distinct, sorted and non-empty. The group Name has its spaces removed, so
            // "Sales Total" becomes "SalesTotal", matching what GetColumn assigns. Groups are
            // created only here, from the items present at this point.
            foreach (string group in columnGroups)
            {
                GridViewColumnGroup groupItem = new GridViewColumnGroup() { Name = group.Replace(" ", ""), Header = group };
                gridView.ColumnGroups.Add(groupItem);
            }

            // Only Add and Remove are handled; Replace, Move and Reset leave the columns as they
            // are.
            NotifyCollectionChangedEventHandler handler = delegate (object sender, NotifyCollectionChangedEventArgs arguments)
            {
                switch (arguments.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (ColumnDefinition cd in arguments.NewItems)
                        {
                            GridViewDataColumn column = GetColumn(cd);
                            gridView.Columns.Add(column);
                            // Places the new column at the position the item was inserted at in
                            // the collection.
                            column.DisplayIndex = arguments.NewStartingIndex;
                            // Any property change on the definition, whatever its name, copies its
                            // IsVisible to the column.
                            cd.PropertyChanged += delegate (object s, PropertyChangedEventArgs args)
                            {
                                ColumnDefinition a = s as ColumnDefinition;
                                column.IsVisible = a.IsVisible;
                            };
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (ColumnDefinition cd in arguments.OldItems)
                        {
                            // Columns are matched by UniqueName, so each definition needs a
                            // distinct unique name for removal to hit the right column.
                            GridViewColumn column = gridView.Columns[cd.UniqueName];
                            if (column != null)
                            {
                                gridView.Columns.Remove(column);
                            }
                        }

                        break;
                }

            };
            collection.CollectionChanged += handler;
            gridView.SetValue(ColumnsCollectionHandlerProperty, handler);

            // Initial columns are added in collection order.
            foreach (ColumnDefinition col in collection)
            {
                GridViewDataColumn column = GetColumn(col);
                gridView.Columns.Add(column);
                col.PropertyChanged += delegate (object s, PropertyChangedEventArgs args)
                {
                    ColumnDefinition a = s as ColumnDefinition;
                    column.IsVisible = a.IsVisible;
                };
            }
            try
            {
                // Moves the first column to the end and then back, so the net column order is
                // unchanged. With no columns the indexes are 0 and -1. Any exception here is
                // logged and not rethrown.
                gridView.ReorderColumns(0, gridView.Columns.Count - 1);
                gridView.ReorderColumns(gridView.Columns.Count - 1, 0);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates a new column from a definition; note that the definition's IsSorteable feeds the
        /// column's IsSortable.
        /// </summary>
        private static GridViewDataColumn GetColumn(ColumnDefinition col)
        {
            GridViewDataColumn column = new GridViewDataColumn() {UniqueName = col.UniqueName, CellStyleSelector=col.CellStyleSelector,
                Header = col.Header,HeaderCellStyle = col.HeaderCellStyle,HeaderTextAlignment = col.HeaderTextAlignment,
                IsFilterable = col.IsFilterable, IsGroupable = col.IsGroupable,IsReadOnly = col.IsReadOnly,IsResizable = col.IsResizable,
                IsSortable = col.IsSorteable,IsVisible = col.IsVisible,CellTemplateSelector=col.CellTemplateSelector,
                TextWrapping=col.TextWrapping
               
            };
            // The template and the binding are assigned only when they are set, so otherwise the
            // column keeps its own defaults.
            if (col.CellDataTemplate != null)
            {
                column.CellTemplate = col.CellDataTemplate;
            }
            if (col.DataMemberBinding != null)
            {
                column.DataMemberBinding = col.DataMemberBinding;
            }
            if (!String.IsNullOrEmpty(col.ColumnGroupName))
            {
                // Spaces are stripped the same way as in the group Name, so the column links to
                // its header group.
                column.ColumnGroupName = col.ColumnGroupName.Replace(" ", "");
            }

            if (col.MinWidth != null)
            {
                column.MinWidth = (double)col.MinWidth;
            }
            else if (!String.IsNullOrEmpty(col.ColumnGroupName))
            {
                 // Without an explicit MinWidth, a grouped column uses the character count of its
                 // group name as its minimum width; for example, "Q1 Sales" gives 8.
                 column.MinWidth = col.ColumnGroupName.Length;
            }

            if (col.MaxWidth != null)
            {
                column.MaxWidth = (double)col.MaxWidth;
            }
            return column;

        }

        /// <summary>
        /// This setter, together with GetColumnsCollection below, lets XAML bind the attached
        /// property, and the change callback runs on each new value.
        /// </summary>
        public static void SetColumnsCollection(DependencyObject o, ObservableCollection<ColumnDefinition> value)
        {
            o.SetValue(ColumnsCollectionProperty, value);
        }

        public static ObservableCollection<ColumnDefinition> GetColumnsCollection(DependencyObject o)
        {
            return o.GetValue(ColumnsCollectionProperty) as ObservableCollection<ColumnDefinition>;
        }

        #endregion

     
    }
}
