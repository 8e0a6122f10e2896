/*
 * Shows a query's sort columns as editable rows and lets the user add columns through a context
 * menu or by drag and drop. When Query is set, handlers are attached to its events so that Refresh
 * rebuilds the rows. QueryChanged also rebuilds the add-column menu from the model's entity tree
 * and hooks drop handling on the template grid. Refresh creates a SimpleSortingRow for each
 * sorting-only column and a plain row with button, caption and direction list for every other
 * column. New columns go to Query.Result.JustSortedColumns in ascending order, and the menu and
 * layout code skips its work while the template parts are null.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Korzh.WpfControls;
using Korzh.EasyQuery.WpfControls;

namespace Korzh.EasyQuery.CustomWpfControls {
    /// <summary>
    /// These parts are fetched by name in AttachToVisualTree; if PART_NewRowTextBlock is missing,
    /// the lookup stops before the grid and the list box are fetched.
    /// </summary>
    [TemplatePart(Name = "PART_NewRowTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Grid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ListBox", Type = typeof(ListBox))]
    public class SortColumnsPanel : XPanel {
        private Grid grid;
        private ListBox listBox;
        private TextBlock newRowTextBlock;
        private Hyperlink newRowHyperlink;
        /// <summary>
        /// Remembers the grid whose drag events are already hooked, so that repeated HandleDragDrop
        /// calls from QueryChanged do not attach a second pair of handlers to the same grid.
        /// </summary>
        private Grid dragDropGrid;
        public static readonly DependencyProperty QueryProperty;

        static SortColumnsPanel() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SortColumnsPanel), new FrameworkPropertyMetadata(typeof(SortColumnsPanel)));
            // QueryChanged runs on every change of the property, including changes made through
            // bindings, unlike the extra subscriptions in the Query setter.
            QueryProperty = DependencyProperty.Register("Query", typeof(Query), typeof(SortColumnsPanel), new FrameworkPropertyMetadata(null, QueryChanged));
        }

        public void UpdateModelInfo() {
            // Only the model and the text block are checked; Query itself must already be set.
            if (Query.Model == null || newRowTextBlock == null) {
                return;
            }

            newRowTextBlock.ContextMenu.Items.Clear();
            AddExpressionContextMenuItems(newRowTextBlock.ContextMenu.Items, Query.Model.EntityRoot);
            Refresh();
        }

        private void HandleDragDrop() {
            // Returns without hooking anything while the template has not supplied the grid, so a
            // later call after the template is applied is needed to enable dropping.
            if (grid == null || grid == dragDropGrid) {
                return;
            }
            dragDropGrid = grid;

            grid.DragEnter += (DragEventHandler) ((o, e) => {
                // The drag source must put a CheckedEntity under the format key "myFormat"; any
                // other payload shows the no-drop effect.
                if (!(e.Data.GetData("myFormat") is CheckedEntity)) {
                    e.Effects = DragDropEffects.None;
                }
            });

            grid.Drop += (DragEventHandler) ((o, e) => {
                CheckedEntity data = e.Data.GetData("myFormat") as CheckedEntity;
                if (data == null) {
                    return;
                }

                if (data.Data is DataModel.Entity) {
                    // Dropping an entity adds each direct child attribute marked UseInSorting as
                    // one batch. The finally block ensures EndUpdate runs even if an Add throws.
                    // Nested sub-entities are not walked.
                    Query.Result.JustSortedColumns.BeginUpdate();
                    try {
                        foreach (CheckedEntity entityChild in data.Children) {
                            if (entityChild.Data is DataModel.EntityAttr entityAttr2 && entityAttr2.UseInSorting) {
                                Query.Result.JustSortedColumns.Add(new Query.Column {
                                    Expr = new EntityAttrExpr(Query.Model, entityAttr2, null),
                                    Sorting = SortDirection.Ascending
                                });
                            }
                        }
                    }
                    finally {
                        Query.Result.JustSortedColumns.EndUpdate();
                    }
                }
                else if (data.Data is DataModel.EntityAttr) {
                    // A single dropped attribute is appended on its own, outside any BeginUpdate
                    // batch.
                    Query.Result.JustSortedColumns.Add(new Query.Column {
                        Expr = new EntityAttrExpr(Query.Model, (DataModel.EntityAttr) data.Data, null),
                        Sorting = SortDirection.Ascending
                    });
                }

            });


        }

        public SortColumnsPanel() {
            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));
            Loaded += ((obj, args) => {
                // At load time outside the designer, a missing Query hides the add link and shows
                // one red warning row in place of the sort rows.
                if (!DesignerProperties.GetIsInDesignMode(this) && Query == null) {
                    IsAddRowVisible = false;
                    XRow item = new XRow();
                    XElement item2 = new XElement();
                    item2.Text = "Query is not set! Set Query property to an instance of Query class";
                    item2.Foreground = new SolidColorBrush(Colors.Red);
                    item2.FontSize = 16.0;
                    item.Elements.Add(item2);
                    Rows.Add(item);
                }
            });
        }

        private static void QueryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            // Each non-null assignment subscribes new ColumnsChanged and ModelChanged handlers on
            // that Query object.
            if (!(o is SortColumnsPanel sortColumnsPanel) || sortColumnsPanel.Query == null) {
                return;
            }
            sortColumnsPanel.RefreshMenuItems();
            sortColumnsPanel.Query.ColumnsChanged += delegate {
                sortColumnsPanel.RefreshMenuItems();
                sortColumnsPanel.Refresh();
                sortColumnsPanel.UpdatePanelLayout();
            };
            sortColumnsPanel.Query.ModelChanged += delegate {
                sortColumnsPanel.RefreshMenuItems();
                sortColumnsPanel.Refresh();
                sortColumnsPanel.UpdatePanelLayout();
            };
            // Drag handling is hooked here as well, which does nothing if the template grid is not
            // available yet.
            sortColumnsPanel.HandleDragDrop();
        }

        private void UpdatePanelLayout() {
            if (listBox == null || newRowTextBlock == null || grid == null) {
                return;
            }

            // If the list's desired height plus the add-link height reaches the grid height (e.g.
            // 300 + 20 >= 280), row 0 takes the remaining space and row 2 sizes to content;
            // otherwise the two swap. The template grid must define at least three rows.
            if (listBox.DesiredSize.Height + newRowTextBlock.ActualHeight >= grid.ActualHeight) {
                grid.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Star);
                grid.RowDefinitions[2].Height = new GridLength(1.0, GridUnitType.Auto);
            }
            else {
                grid.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Auto);
                grid.RowDefinitions[2].Height = new GridLength(1.0, GridUnitType.Star);
            }

            UpdateLayout();
        }

        public bool IsAddRowVisible {
            get {
                if (newRowTextBlock != null) {
                    return newRowTextBlock.Visibility == Visibility.Visible;
                }

                return false;
            }
            set {
                // A forced layout pass can make WPF apply the template and fill the parts. If they
                // are still missing afterwards, the setter does nothing.
                if (grid == null || newRowTextBlock == null) {
                    UpdateLayout();
                }

                if (grid == null || newRowTextBlock == null) {
                    return;
                }

                // A visible add link pairs with an Auto-sized row 0; when hidden, row 0 switches
                // to Star and takes the free space.
                if (value) {
                    grid.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Auto);
                    newRowTextBlock.Visibility = Visibility.Visible;
                }
                else {
                    grid.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Star);
                    newRowTextBlock.Visibility = Visibility.Collapsed;
                }

                UpdateLayout();
            }
        }

        private void OnXElementValueChanged(object sender, RoutedEventArgs e) {
            // Any ValueChanged bubbling up from a row element rebuilds every row, so no row object
            // survives an edit.
            Refresh();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            AttachToVisualTree();
        }

        private void AttachToVisualTree() {
            newRowTextBlock = GetTemplateChild("PART_NewRowTextBlock") as TextBlock;
            if (newRowTextBlock == null) {
                return;
            }

            // The menu is created here, and RefreshMenuItems and UpdateModelInfo fill it later;
            // both check newRowTextBlock because they call Items.Clear on this menu.
            newRowTextBlock.ContextMenu = new ContextMenu();
            newRowTextBlock.ContextMenu.MinWidth = 120.0;
            Style style = new Style(typeof(MenuItem));
            // Overriding HighlightBrushKey inside the MenuItem style changes the highlight colour
            // only for the items of this menu.
            style.Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Colors.DarkBlue));
            newRowTextBlock.ContextMenu.ItemContainerStyle = style;
            newRowHyperlink = new Hyperlink();
            newRowHyperlink.Foreground = new SolidColorBrush(Colors.DarkGreen);
            newRowHyperlink.Click += OnNewRowHyperlinkClick;
            TextBlock textBlock = new TextBlock();
            textBlock.Text = "[" + QueryPanel.Texts.Get("CmdClickToAddColumn") + "]";
            newRowHyperlink.Inlines.Add(textBlock);
            newRowTextBlock.Inlines.Add(newRowHyperlink);
            grid = GetTemplateChild("PART_Grid") as Grid;
            if (grid == null) {
                return;
            }

            listBox = GetTemplateChild("PART_ListBox") as ListBox;
            // This hook is added only when Query is already set at template time. Otherwise,
            // ColumnsChanged reaches UpdatePanelLayout through the handler added in QueryChanged.
            if (listBox != null && Query != null) {
                Query query = Query;
                query.ColumnsChanged += delegate {
                    UpdatePanelLayout();
                };
            }
        }

        private void RefreshMenuItems() {
            // Like UpdateModelInfo, this skips the rebuild while Query.Model is null.
            if (newRowTextBlock != null && Query.Model != null) {
                newRowTextBlock.ContextMenu.Items.Clear();
                AddExpressionContextMenuItems(newRowTextBlock.ContextMenu.Items, Query.Model.EntityRoot);
            }
        }

        /// <summary>
        /// Works recursively. Each sub-entity becomes a submenu without a click handler, listing
        /// its own sub-entities first and then its sortable attributes. Only attribute items get a
        /// click handler, and their Tag holds the attribute ID that OnNewRowMenuItemClick reads
        /// back.
        /// </summary>
        private void AddExpressionContextMenuItems(ItemCollection items, DataModel.Entity parent) {
            foreach (DataModel.Entity subEntity in parent.SubEntities) {
                MenuItem item = new MenuItem();
                item.Header = subEntity.Name;
                item.Tag = subEntity.Name;
                items.Add(item);
                AddExpressionContextMenuItems(item.Items, subEntity);
            }

            foreach (DataModel.EntityAttr item2 in from a in parent.Attributes
                where a.UseInSorting
                select a) {
                MenuItem menuItem = new MenuItem {
                    Header = item2.Caption,
                    Tag = item2.ID
                };
                menuItem.Click += OnNewRowMenuItemClick;
                items.Add(menuItem);
            }
        }

        private void OnNewRowMenuItemClick(object sender, RoutedEventArgs e) {
            e.Handled = true;
            if (sender is MenuItem menuItem) {
                string attrID = (string) menuItem.Tag;
                // The ID from the menu item's Tag is searched for across the whole entity tree,
                // starting at the root.
                DataModel.EntityAttr attribute = Query.Model.EntityRoot.FindAttribute(EntAttrProp.ID, attrID);
                Query.Result.JustSortedColumns.Add(new Query.Column {
                    Expr = new EntityAttrExpr(Query.Model, attribute, null),
                    Sorting = SortDirection.Ascending
                });
                if (listBox != null) {
                    // The last entry of the list box's XRowList is taken to be the row for the
                    // column just added; the list scrolls to that entry and selects it.
                    XRowList xRows = (XRowList) listBox.ItemsSource;
                    listBox.ScrollIntoView(xRows[xRows.Count - 1]);
                    listBox.SelectedIndex = xRows.Count - 1;
                }
            }
        }

        private void Refresh() {
            // Rows are rebuilt from scratch in SortedColumns order, and the plain rows keep their
            // column in Tag so that OnValueChanged can write back to it.
            Rows.Clear();
            IEnumerator<Query.Column> enumerator = Query.Result.SortedColumns.GetEnumerator();
            while (enumerator.MoveNext()) {
                Query.Column current = enumerator.Current;
                if (current.IsJustSorting) {
                    Rows.Add(new SimpleSortingRow(current));
                    continue;
                }
                XRow xRow = new XRow();
                xRow.Tag = current;
                xRow.Elements.Add(new SortingButton(current));
                xRow.Elements.Add(new XElement {
                    Text = current.Caption
                });
                ListXElement listXElement = new ListXElement();
                listXElement.Text = QueryPanel.Texts.Get("Cmd" + current.Sorting);
                listXElement.Value = current.Sorting.ToString();
                listXElement.Items.Add(new ValueItem("Ascending", QueryPanel.Texts.Get("CmdAscending")));
                listXElement.Items.Add(new ValueItem("Descending", QueryPanel.Texts.Get("CmdDescending")));
                xRow.Elements.Add(listXElement);
                // Only direction-list changes are handled by OnValueChanged; a ValueChanged raised
                // by a SortingButton in the same row is ignored there because its source is not a
                // ListXElement.
                xRow.AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnValueChanged));
                Rows.Add(xRow);
            }
        }

        private void OnValueChanged(object sender, RoutedEventArgs e) {
            if (e.OriginalSource is ListXElement) {
                ((Query.Column) ((XRow) sender).Tag).Sorting = (SortDirection) Enum.Parse(typeof(SortDirection), ((ListXElement) e.OriginalSource).Value);
            }
        }

        private void OnNewRowHyperlinkClick(object sender, RoutedEventArgs e) {
            // Opens the add-column menu below the text block on a left click, not only on a right
            // click.
            newRowTextBlock.ContextMenu.PlacementTarget = newRowTextBlock;
            newRowTextBlock.ContextMenu.Placement = PlacementMode.Bottom;
            newRowTextBlock.ContextMenu.IsOpen = true;
        }

        public Query Query {
            get => (Query) GetValue(QueryProperty);
            set {
                // Only the first non-null assignment through this setter subscribes Refresh to
                // SortOrderChanged and ColumnsChanged and fills the rows at once. Bindings and
                // XAML go straight to SetValue and skip this branch.
                if (Query == null && value != null) {
                    SetValue(QueryProperty, value);
                    Query query = Query;
                    query.SortOrderChanged += delegate { Refresh(); };
                    Query query2 = Query;
                    query2.ColumnsChanged += delegate { Refresh(); };
                    Refresh();
                }
                else {
                    SetValue(QueryProperty, value);
                }
            }
        }
    }
}
