/*
 * Shows a button in a sort row that opens a menu for one column. The menu can change the column's
 * direction, move it within the query's sorted columns, and either remove it or mark it unsorted.
 * The column is fixed at construction. The menu is built only once the template supplies
 * PART_Button. Most menu actions raise ValueChanged from this element so that an enclosing row or
 * panel can react.
 */
using
    System;
using System.Windows;
using System.Windows.Controls;
using Korzh.EasyQuery.WpfControls;
using Korzh.WpfControls;

namespace Korzh.EasyQuery.CustomWpfControls {
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    public class SortingButton : XElement {
        private Button button;
        /// <summary>
        /// The menu handlers change this column's state directly instead of going through the
        /// enclosing row.
        /// </summary>
        private Query.Column column;

        static SortingButton() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SortingButton), new FrameworkPropertyMetadata(typeof(SortingButton)));
        }

        public SortingButton(Query.Column column) {
            this.column = column;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            AttachToVisualTree();
        }

        private void AttachToVisualTree() {
            button = GetTemplateChild("PART_Button") as Button;
            if (button != null) {
                AddContextMenuItems();
                button.Click += OnButtonClick;
            }
        }

        private void AddContextMenuItems() {
            button.ContextMenu = new ContextMenu();

            MenuItem ascItem = new MenuItem {Header = QueryPanel.Texts.Get("CmdAscending")};

            ascItem.Click += ((o, e) => {
                    // The direction is set on the column before ValueChanged is raised, so a
                    // handler that reads Column.Sorting already sees the new value.
                    column.Sorting = SortDirection.Ascending;
                    RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this)); 
                }
            );

            button.ContextMenu.Items.Add(ascItem);

            MenuItem descMenu = new MenuItem {Header = QueryPanel.Texts.Get("CmdDescending")};

            descMenu.Click += (o, e) => {
                    column.Sorting = SortDirection.Descending; 
                    RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
                };

            button.ContextMenu.Items.Add(descMenu);

            MenuItem upMenu = new MenuItem {Header = QueryPanel.Texts.Get("CmdMoveUp")};

            upMenu.Click += (o, e) => {
                // Index 0 (already first) or -1 (not found) leaves the order unchanged, but
                // ValueChanged is still raised; index 2 moves to 1.
                int indexOf = column.ParentQuery.Result.SortedColumns.IndexOf(column);
                if (indexOf > 0)
                    column.ParentQuery.Result.SortedColumns.Move(indexOf, indexOf - 1);
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            };
            button.ContextMenu.Items.Add(upMenu);
            MenuItem downMenu = new MenuItem {Header = QueryPanel.Texts.Get("CmdMoveDown")};

            downMenu.Click += (o, e) => {
                int indexOf = column.ParentQuery.Result.SortedColumns.IndexOf(column);
                // With three columns, index 1 moves to 2, while index 2 (the last) stays where it
                // is.
                if (indexOf >= 0 && indexOf < column.ParentQuery.Result.SortedColumns.Count - 1)
                    column.ParentQuery.Result.SortedColumns.Move(indexOf, indexOf + 1);
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            };
            button.ContextMenu.Items.Add(downMenu);
            // A sorting-only column can be removed from its parent collection, while any other
            // column is kept and set to Unsorted. Neither of these actions raises ValueChanged.
            if (column.IsJustSorting) {
                MenuItem deleteItem = new MenuItem {Header = QueryPanel.Texts.Get("CmdDeleteColumn")};

                deleteItem.Click += (o, e) => { column.Parent.Remove(column); };
                button.ContextMenu.Items.Add(deleteItem);
            }
            else {
                MenuItem notSortedItem = new MenuItem {Header = QueryPanel.Texts.Get("CmdNotSorted")};
                notSortedItem.Click += (o, e) => { column.Sorting = SortDirection.Unsorted; };
                button.ContextMenu.Items.Add(notSortedItem);
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e) {
            // A left click opens the same menu below the button that a right click would show.
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;
        }
    }
}
