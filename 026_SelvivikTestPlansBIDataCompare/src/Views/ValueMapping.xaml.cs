/*
 * Lets the user move column entries between three drop zones on each of two mirrored sides by drag
 * and drop: Source zones use the view model's "_One" lists and Target zones its "_Two" lists, each
 * side having a columns RadListBox plus a mapping grid and a join grid, each grid inside a Grid.
 * Drag-initialize handlers copy the selected MappingColumn items into a payload and raise a
 * per-zone flag. Drag-over handlers refuse the drop unless a flag on the same side is up, so drags
 * across sides get no effect. Drop handlers add items whose trimmed, upper-cased Column_Name is
 * not yet in the zone's view-model list. Completed handlers then remove an item from its origin
 * when it is found in one of the other two lists on that side, and lower all three flags. The six
 * flags and the view model reached through DataContext are the state these handlers share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using System.Linq;
using Telerik.Windows.DragDrop.Behaviors;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Selvivik.Common;
using Selvivik.Common.Logging;
using DragDrop = Telerik.Windows.DragDrop;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for ValueMapping.xaml
    /// </summary>
    public partial class ValueMapping : UserControl, IView
    {
        /// <summary>
        /// Backing field for hasDropped; OnDragOver_column_One sets it false and OnDrop_column_One
        /// sets it true, so one drop is acted on at most once per drag-over.
        /// </summary>
        private bool _hasDropped;

        public ValueMapping()
        {
            // Must run before AttachDragDropEvents, because that method reads the named elements
            // Source_Columns, Target_ColumnJoin and the rest, which exist only once the XAML has
            // loaded.
            InitializeComponent();
            // The flags start false, so no zone accepts a drop until a drag-initialize handler on
            // the same side has raised one of them.
            DragIsFromSourceColumn = false;
            DragIsFromSourceColumnMapping = false;
            DragIsFromSourceJoin = false;

            DragIsFromTargetColumn = false;
            DragIsFromTargetColumnMapping = false;
            DragIsFromTargetJoin = false;

            AttachDragDropEvents();
        }

        /// <summary>
        /// Wires the same five handler kinds (initialize, feedback, drop, completed, drag over) to
        /// each of the six zones: a zone is the source of a drag through its initialize and
        /// completed handlers, and a target through its drag-over and drop handlers.
        /// </summary>
        private void AttachDragDropEvents()
        {
            // The final true registers each handler for events already marked handled, so these
            // handlers still run when a child control such as the grid or list box has handled the
            // routed drag event first.
            DragDropManager.AddDragInitializeHandler(this.Source_Columns, Source_Columns_OnDragInitialize, true);
            DragDropManager.AddDragInitializeHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDragInitialize, true);
            DragDropManager.AddDragInitializeHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDragInitialize, true);

            // Every zone shares one feedback handler, so the cursor rule is the same across the
            // whole control.
            DragDropManager.AddGiveFeedbackHandler(this.Source_Columns, OnGiveFeedBack, true);
            DragDropManager.AddGiveFeedbackHandler(this.Source_ColumnMapping, OnGiveFeedBack, true);
            DragDropManager.AddGiveFeedbackHandler(this.Source_ColumnJoin, OnGiveFeedBack, true);

            DragDropManager.AddDropHandler(this.Source_Columns, Source_Columns_OnDrop, true);
            DragDropManager.AddDropHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDrop, true);
            DragDropManager.AddDropHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDrop, true);

            DragDropManager.AddDragDropCompletedHandler(this.Source_Columns, Source_Columns_OnDragDropCompleted, true);
            DragDropManager.AddDragDropCompletedHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDragDropCompleted, true);
            DragDropManager.AddDragDropCompletedHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDragDropCompleted, true);

            // Drag-over handlers are what reject cross-side drops; a drag started on the Source
            // side never raises a Target flag, so every Target zone reports no effect for it.
            DragDropManager.AddDragOverHandler(this.Source_Columns, Source_Columns_OnDragOver, true);
            DragDropManager.AddDragOverHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDragOver, true);
            DragDropManager.AddDragOverHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDragOver, true);

            DragDropManager.AddDragInitializeHandler(this.Target_Columns, Target_Columns_OnDragInitialize, true);
            DragDropManager.AddDragInitializeHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDragInitialize, true);
            DragDropManager.AddDragInitializeHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDragInitialize, true);

            DragDropManager.AddGiveFeedbackHandler(this.Target_Columns, OnGiveFeedBack, true);
            DragDropManager.AddGiveFeedbackHandler(this.Target_ColumnMapping, OnGiveFeedBack, true);
            DragDropManager.AddGiveFeedbackHandler(this.Target_ColumnJoin, OnGiveFeedBack, true);

            DragDropManager.AddDropHandler(this.Target_Columns, Target_Columns_OnDrop, true);
            DragDropManager.AddDropHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDrop, true);
            DragDropManager.AddDropHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDrop, true);

            DragDropManager.AddDragDropCompletedHandler(this.Target_Columns, Target_Columns_OnDragDropCompleted, true);
            DragDropManager.AddDragDropCompletedHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDragDropCompleted, true);
            DragDropManager.AddDragDropCompletedHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDragDropCompleted, true);

            DragDropManager.AddDragOverHandler(this.Target_Columns, Target_Columns_OnDragOver, true);
            DragDropManager.AddDragOverHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDragOver, true);
            DragDropManager.AddDragOverHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDragOver, true);
        }

        /// <summary>
        /// Accepts the drag over the Target join zone only while some Target flag is up; otherwise
        /// the effect is forced to None, which also makes OnGiveFeedBack leave the cursor alone.
        /// </summary>
        private void Target_ColumnJoin_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            // Marked handled in both branches, so when a flag is up the effects chosen earlier in
            // the drag are left as they are.
            args.Handled = true;
        }

        private void Target_ColumnMapping_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        private void Target_Columns_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        /// <summary>
        /// Runs on the zone where the drag began, after the drop. It removes each dragged item from
        /// this join grid when its name is now found in ColumnList_Two or ColumnMapping_Two, which
        /// turns a successful drop elsewhere into a move. Dropping back on the same grid removes
        /// nothing, because neither of the other lists holds the name.
        /// </summary>
        private void Target_ColumnJoin_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemJoin, itemMapping;
            // An effect of None means the drop was refused or cancelled, so the origin list is
            // left untouched.
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                // The handler is attached to a Grid, so the RadGridView inside it is found by
                // searching the Grid's visual tree.
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    // The payload holds the ObservableCollection that the initialize handler
                    // stored under typeof(MappingColumn); it is read back as IEnumerable and cast
                    // item by item.
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    // Requires DataContext to be a MappingViewModel; any other IViewModel makes
                    // this cast throw.
                    MappingViewModel mode = (MappingViewModel)DataSource;
                    foreach (MappingColumn item in items)
                    {
                        // Names match after trimming and upper-casing, so "Cust_Id " and "CUST_ID"
                        // count as the same column.
                        itemJoin =
                            mode.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        itemMapping =
                            mode.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        // The lookup is by name, but IList.Remove takes out the dragged instance
                        // itself, using the list's own equality.
                        if (itemJoin != null || itemMapping != null)
                        {
                            ((IList)dropGrid.ItemsSource).Remove(item);
                        }
                    }
                }
            }

            // All three Target flags are lowered whatever the outcome, so the next drag starts
            // with no zone accepting a drop until a new initialize raises a flag.
            DragIsFromTargetColumnMapping = false;
            DragIsFromTargetJoin = false;
            DragIsFromTargetColumn = false;
        }

        // get the visual child of any dependency object.
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first, pre-order search: each child is tested before its own descendants, and
            // the first node of type T is returned. Null comes back when no descendant matches,
            // and callers then skip their work.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T)
                    return (T)child;
                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        /// <summary>
        /// Same move rule as the join grid's completed handler, but for the Target mapping grid: an
        /// item leaves this grid when its name appears in ColumnList_Two or JoinMapping_Two.
        /// </summary>
        private void Target_ColumnMapping_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemJoin, itemMapping;
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;
                    foreach (MappingColumn item in items)
                    {
                        itemJoin =
                            mode.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        itemMapping =
                            mode.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (itemJoin != null || itemMapping != null)
                        {
                            ((IList)dropGrid.ItemsSource).Remove(item);
                        }
                    }
                }
            }

            DragIsFromTargetColumnMapping = false;
            DragIsFromTargetJoin = false;
            DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Target columns list version of the move rule: an item leaves the list box when its name
        /// now appears in ColumnMapping_Two or JoinMapping_Two. The sender here is the RadListBox
        /// itself, so no visual-tree search is needed.
        /// </summary>
        private void Target_Columns_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemOne, itemJoin;
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel mode = (MappingViewModel)DataSource;
                foreach (MappingColumn item in items)
                {
                    itemOne =
                        mode.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    itemJoin =
                        mode.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    if (itemOne != null || itemJoin != null)
                    {
                        ((IList)(sender as RadListBox).ItemsSource).Remove(item);
                    }
                }
            }

            DragIsFromTargetColumnMapping = false;
            DragIsFromTargetJoin = false;
            DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Adds dragged items to the Target join grid. It returns at once when no Target flag is
        /// up, so drops from the Source side, or from outside this control, change nothing.
        /// </summary>
        private void Target_ColumnJoin_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
                return;

            var dataObject = args.Data as IDataObject;
            if (dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;

                    // Count() enumerates the cast sequence once; clearing CurrentItem happens only
                    // when at least one item came in.
                    if (items.Count() > 0)
                    {
                        try
                        {
                            // Any exception while clearing the current item is swallowed, so the
                            // adds below still run.
                            dropGrid.CurrentItem = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (MappingColumn item in items)
                    {
                        // Duplicate check against JoinMapping_Two by trimmed, upper-cased name; a
                        // column already joined is skipped and stays where it was, since the
                        // origin's completed handler will not find it newly added elsewhere.
                        var existing = mode.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (existing == null)
                        {
                            ((IList)dropGrid.ItemsSource).Add(item);
                            // Each added item is selected in turn, so after a multi-item drop the
                            // last new item is the selection.
                            dropGrid.SelectedItem = item;
                        }
                    }
                }
            }

            // Only this zone's flag is lowered here; the origin's completed handler lowers all
            // three for the side.
            DragIsFromTargetJoin = false;
        }

        /// <summary>
        /// Mirrors the join drop for the Target mapping grid, with ColumnMapping_Two as the list
        /// checked for duplicates.
        /// </summary>
        private void Target_ColumnMapping_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
                return;

            var dataObject = args.Data as IDataObject;
            if (dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;

                    if (items.Count() > 0)
                    {
                        try
                        {
                            dropGrid.CurrentItem = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (MappingColumn item in items)
                    {
                        var existing = mode.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (existing == null)
                        {
                            ((IList)dropGrid.ItemsSource).Add(item);
                            dropGrid.SelectedItem = item;
                        }
                    }
                }
            }

            DragIsFromTargetColumnMapping = false;
        }

        /// <summary>
        /// Returns a dragged item to the Target columns list box, unless ColumnList_Two already
        /// holds a column of that name.
        /// </summary>
        private void Target_Columns_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromTargetColumn && !DragIsFromTargetColumnMapping && !DragIsFromTargetJoin)
                return;

            var dataObject = args.Data as IDataObject;
            if (dataObject.GetData(typeof(MappingColumn)) != null && dataObject != null)
            {
                var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel mode = (MappingViewModel)DataSource;

                // Clears the list box selection first, so only the items added below end up
                // selected.
                if (items.Count() > 0)
                {
                    (sender as RadListBox).SelectedIndex = -1;
                }

                foreach (MappingColumn item in items)
                {
                    var existing = mode.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    if (existing == null)
                    {
                        // Join and mapping marks are reset because the item is going back to the
                        // plain column list.
                        item.Is_Join = false;
                        item.Is_Mapped = false;
                        ((IList)(sender as RadListBox).ItemsSource).Add(item);
                        (sender as RadListBox).SelectedItem = item;
                    }
                }
            }

            // Clears only DragIsFromTargetColumn; the origin's completed handler lowers the rest.
            DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Starts a drag from the Target join grid. Its selected rows are copied into a new
        /// collection, so the payload keeps the rows picked at drag start even if the grid's
        /// selection changes during the drag.
        /// </summary>
        private void Target_ColumnJoin_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            // All effects are allowed; whether a drop is accepted is decided by the flags in the
            // drag-over handlers.
            args.AllowedEffects = DragDropEffects.All;

            var draggedData = new ObservableCollection<MappingColumn>();
            var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
            if (dropGrid != null)
            {
                foreach (MappingColumn data in dropGrid.SelectedItems)
                {
                    draggedData.Add(data);
                }

                // With no rows selected the flag stays down, so every zone refuses the empty drag.
                if (dropGrid.SelectedItems.Count > 0)
                {
                    DragIsFromTargetJoin = true;
                }


                // GeneratePayload(null) yields an empty payload; the collection is stored under
                // typeof(MappingColumn), which is the key every drop and completed handler reads.
                var dragPayload = DragDropPayloadManager.GeneratePayload(null);
                dragPayload.SetData(typeof(MappingColumn), draggedData);
                args.Data = dragPayload;

                // The drag visual shows the same collection through the DraggedDataTemplate
                // resource of LayoutRoot; if that resource is missing or is not a DataTemplate,
                // the template is null.
                args.DragVisual = new ContentControl()
                {
                    ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = draggedData
                };
            }

            // Using the start point as offset keeps the visual at the spot where the pointer
            // grabbed it. This line runs even when no grid was found and no payload was set.
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Same as the join grid's initialize, but raises DragIsFromTargetColumnMapping.
        /// </summary>
        private void Target_ColumnMapping_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            var draggedData = new ObservableCollection<MappingColumn>();
            var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
            if (dropGrid != null)
            {
                foreach (MappingColumn data in dropGrid.SelectedItems)
                {
                    draggedData.Add(data);
                }

                if (dropGrid.SelectedItems.Count > 0)
                {
                    DragIsFromTargetColumnMapping = true;
                }


                var dragPayload = DragDropPayloadManager.GeneratePayload(null);
                dragPayload.SetData(typeof(MappingColumn), draggedData);
                args.Data = dragPayload;

                args.DragVisual = new ContentControl()
                {
                    ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = draggedData
                };
            }

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Starts a drag from the Target columns list box; the sender is the RadListBox, so its
        /// SelectedItems are read directly.
        /// </summary>
        private void Target_Columns_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            var draggedData = new ObservableCollection<MappingColumn>();
            // Each selected item must be a MappingColumn, or the foreach cast throws.
            foreach (MappingColumn data in (sender as RadListBox).SelectedItems)
            {
                draggedData.Add(data);
            }

            if ((sender as RadListBox).SelectedItems.Count > 0)
            {
                DragIsFromTargetColumn = true;
            }


            var dragPayload = DragDropPayloadManager.GeneratePayload(null);
            dragPayload.SetData(typeof(MappingColumn), draggedData);
            args.Data = dragPayload;

            args.DragVisual = new ContentControl()
            {
                ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = draggedData
            };
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Forces the effect to None and marks the event handled when a drag leaves;
        /// AttachDragDropEvents does not register it.
        /// </summary>
        private void Source_ColumnJoin_OnDragLeave(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }

        /// <summary>
        /// Source join grid version of the move rule: an item is removed when its name now appears
        /// in ColumnList_One or ColumnMapping_One, and then all Source flags are lowered.
        /// </summary>
        private void Source_ColumnJoin_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemOne, itemMapping;
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;
                    foreach (MappingColumn item in items)
                    {
                        itemOne =
                            mode.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        itemMapping =
                            mode.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (itemOne != null || itemMapping != null)
                        {
                            ((IList)dropGrid.ItemsSource).Remove(item);
                        }
                    }
                }
            }

            DragIsFromSourceColumnMapping = false;
            DragIsFromSourceJoin = false;
            DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Mirrors Target_ColumnJoin_OnDrop on the Source side, guarded by the Source flags and
        /// deduplicated against JoinMapping_One.
        /// </summary>
        private void Source_ColumnJoin_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
                return;

            var dataObject = args.Data as IDataObject;
            if (dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;

                    if (items.Count() > 0)
                    {
                        try
                        {
                            dropGrid.CurrentItem = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (MappingColumn item in items)
                    {

                        var existing = mode.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (existing == null)
                        {
                            ((IList)dropGrid.ItemsSource).Add(item);
                            dropGrid.SelectedItem = item;
                        }



                    }
                }
            }

            DragIsFromSourceJoin = false;
        }

        /// <summary>
        /// Starts a drag from the Source join grid in the same way as the Target join grid, raising
        /// DragIsFromSourceJoin when rows are selected.
        /// </summary>
        private void Source_ColumnJoin_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            var draggedData = new ObservableCollection<MappingColumn>();
            var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
            if (dropGrid != null)
            {
                foreach (MappingColumn data in dropGrid.SelectedItems)
                {
                    draggedData.Add(data);
                }

                if (dropGrid.SelectedItems.Count > 0)
                {
                    DragIsFromSourceJoin = true;
                }


                var dragPayload = DragDropPayloadManager.GeneratePayload(null);
                dragPayload.SetData(typeof(MappingColumn), draggedData);
                args.Data = dragPayload;

                args.DragVisual = new ContentControl()
                {
                    ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = draggedData
                };
            }

            args.DragVisualOffset = args.RelativeStartPoint;
        }


        /// <summary>
        /// Each Source flag is true from a drag-initialize in that zone with a non-empty selection
        /// until a completed handler, or that zone's own drop, lowers it. While any of them is up,
        /// Source zones accept drops.
        /// </summary>
        private bool DragIsFromSourceColumn { get; set; }
        private bool DragIsFromSourceColumnMapping { get; set; }
        private bool DragIsFromSourceJoin { get; set; }

        /// <summary>
        /// Target counterparts; the two sets never mix, which is what keeps drags on one side.
        /// </summary>
        private bool DragIsFromTargetColumn { get; set; }
        private bool DragIsFromTargetColumnMapping { get; set; }
        private bool DragIsFromTargetJoin { get; set; }

        /// <summary>
        /// Starts a drag from the Source columns list box, the same way as the Target columns list
        /// box.
        /// </summary>
        private void Source_Columns_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;
            var draggedData = new ObservableCollection<MappingColumn>();
            foreach (MappingColumn data in (sender as RadListBox).SelectedItems)
            {
                draggedData.Add(data);
            }

            if ((sender as RadListBox).SelectedItems.Count > 0)
            {
                DragIsFromSourceColumn = true;
            }

            var dragPayload = DragDropPayloadManager.GeneratePayload(null);
            dragPayload.SetData(typeof(MappingColumn), draggedData);
            args.Data = dragPayload;

            args.DragVisual = new ContentControl()
            {
                ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = draggedData
            };
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Starts a drag from the Source mapping grid, raising DragIsFromSourceColumnMapping when
        /// rows are selected.
        /// </summary>
        private void Source_ColumnMapping_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            var draggedData = new ObservableCollection<MappingColumn>();
            var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
            if (dropGrid != null)
            {
                foreach (MappingColumn data in dropGrid.SelectedItems)
                {
                    draggedData.Add(data);
                }

                if (dropGrid.SelectedItems.Count > 0)
                {
                    DragIsFromSourceColumnMapping = true;
                }


                var dragPayload = DragDropPayloadManager.GeneratePayload(null);
                dragPayload.SetData(typeof(MappingColumn), draggedData);
                args.Data = dragPayload;

                args.DragVisual = new ContentControl()
                {
                    ContentTemplate = this.LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = draggedData
                };
            }

            args.DragVisualOffset = args.RelativeStartPoint;
        }


        /// <summary>
        /// Shared by all six zones: the hand cursor shows only while the drop would have an effect.
        /// </summary>
        private void OnGiveFeedBack(object sender, DragDrop.GiveFeedbackEventArgs args)
        {
            // When the effect is None the event is left unhandled, so the default no-drop cursor
            // appears.
            if (args.Effects != DragDropEffects.None)
            {
                args.SetCursor(Cursors.Hand);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Returns dragged items to the Source columns list box, skipping names already in
        /// ColumnList_One and clearing their join and mapping marks.
        /// </summary>
        private void Source_Columns_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
                return;

            var incomingData = args.Data as IDataObject;
            if (incomingData.GetData(typeof(MappingColumn)) != null && incomingData != null)
            {
                var data = ((IEnumerable)incomingData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel mode = (MappingViewModel)DataSource;
                if (data.Count() > 0)
                {
                    (sender as RadListBox).SelectedIndex = -1;
                }
                // Each new item is selected after it is added, so after a multi-item drop the last
                // one stays selected.
                foreach (MappingColumn dataItemInvo in data)
                {
                    var existing = mode.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == dataItemInvo.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    if (existing == null)
                    {
                        dataItemInvo.Is_Join = false;
                        dataItemInvo.Is_Mapped = false;
                        ((IList)(sender as RadListBox).ItemsSource).Add(dataItemInvo);
                        (sender as RadListBox).SelectedItem = dataItemInvo;
                    }
                }
            }

            DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Adds dragged items to the Source mapping grid unless ColumnMapping_One already has the
        /// name.
        /// </summary>
        private void Source_ColumnMapping_OnDrop(object sender, DragDrop.DragEventArgs args)
        {
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
                return;

            var dataObject = args.Data as IDataObject;
            if (dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;

                    if (items.Count() > 0)
                    {
                        try
                        {
                            dropGrid.CurrentItem = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (MappingColumn item in items)
                    {

                        var existing = mode.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        // Unlike the Target mapping drop, a name that is already present is not
                        // ignored: its existing entry gets its join mark cleared.
                        if (existing == null)
                        {
                            ((IList)dropGrid.ItemsSource).Add(item);
                            dropGrid.SelectedItem = item;
                        }
                        else
                        {
                            // This changes the entry already in ColumnMapping_One, not the dragged
                            // item.
                            existing.Is_Join = false;
                        }
                    }
                }
            }

            DragIsFromSourceColumnMapping = false;
        }

        /// <summary>
        /// Source drag-over handlers apply the same flag test as the Target ones, using the Source
        /// flags.
        /// </summary>
        private void Source_Columns_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        private void Source_ColumnMapping_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        private void Source_ColumnJoin_OnDragOver(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            if (!DragIsFromSourceColumn && !DragIsFromSourceColumnMapping && !DragIsFromSourceJoin)
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        /// <summary>
        /// Same as Source_ColumnJoin_OnDragLeave: the effect becomes None and the event is handled.
        /// </summary>
        private void Source_ColumnMapping_OnDragLeave(object sender, DragDrop.DragEventArgs args)
        {
            object data = args.Data;
            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }


        /// <summary>
        /// Source columns list version of the move rule: an item leaves the list when its name now
        /// appears in ColumnMapping_One or JoinMapping_One.
        /// </summary>
        public void Source_Columns_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemMapping, itemJoin;
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel mode = (MappingViewModel)DataSource;
                foreach (MappingColumn item in items)
                {
                    itemMapping =
                        mode.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                itemJoin =
                    mode.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    if (itemMapping != null || itemJoin != null)
                    {
                        ((IList)(sender as RadListBox).ItemsSource).Remove(item);
                    }
                }
            }

            DragIsFromSourceColumnMapping = false;
            DragIsFromSourceJoin = false;
            DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Source mapping grid version: an item is removed when its name now appears in
        /// ColumnList_One or JoinMapping_One.
        /// </summary>
        public void Source_ColumnMapping_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var dataObject = args.Data as IDataObject;
            MappingColumn itemOne, itemJoin;
            if (args.Effects != DragDropEffects.None && dataObject != null &&
                dataObject.GetData(typeof(MappingColumn)) != null)
            {
                var dropGrid = FindVisualChild<RadGridView>(sender as Grid);
                if (dropGrid != null)
                {
                    var items = ((IEnumerable)dataObject.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                    MappingViewModel mode = (MappingViewModel)DataSource;
                    foreach (MappingColumn item in items)
                    {
                        itemOne =
                            mode.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        itemJoin =
                            mode.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == item.Column_Name.Trim().ToUpper()).FirstOrDefault();
                        if (itemOne != null || itemJoin != null)
                        {
                            ((IList)dropGrid.ItemsSource).Remove(item);
                        }
                    }
                }
            }

            DragIsFromSourceColumnMapping = false;
            DragIsFromSourceJoin = false;
            DragIsFromSourceColumn = false;
        }


        /// <summary>
        /// Only marks the drag-initialize event handled. Other handlers then see it as handled,
        /// except those registered for handled events, as every handler in AttachDragDropEvents is.
        /// </summary>
        private void OnDrodIniliaze(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
        {


            e.Handled = true;

        }

        /// <summary>
        /// Adds a clone of the first dragged MappingColumn to ColumnMapping_One, but only when the
        /// view model's canDrag is true. The hasDropped guard lets this run once until the next
        /// drag-over resets it.
        /// </summary>
        private void OnDrop_column_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                hasDropped = true;
          // DataObjectHelper.GetData is asked for MappingColumn data; a result that is not a
          // List<Object> becomes null and nothing is added.
          var  data = Telerik.Windows.DragDrop.Behaviors.DataObjectHelper.GetData(e.Data, typeof(MappingColumn), true) as List<Object>;



                if (data != null && data.Count > 0)
                {
                    try
                    {


                        // Only the first item is used; with three items dragged, just the first is
                        // added.
                        var firstItem = data.FirstOrDefault();
                        if (firstItem != null)
                        {
                            if (firstItem is MappingColumn && ((MappingViewModel)DataSource).canDrag)
                            {
                               // The value returned by Clone is added rather than the dragged
                               // instance, so the source list and ColumnMapping_One do not share
                               // this object.
                               var item = (firstItem as MappingColumn).Clone();

                                ((MappingViewModel)DataSource).ColumnMapping_One.Add(item);
                            }
                        }
                    }
                    catch (Exception exe)
                    {

                    }


                }
                // Handled is set only on the first drop after a drag-over; a repeat drop leaves
                // the event unhandled.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Public wrapper over _hasDropped that holds the once-per-drag-over guard.
        /// </summary>
        public bool hasDropped
        {
            get
            {
                return _hasDropped;
            }
            set
            {
                _hasDropped = value;
            }
        }


        /// <summary>
        /// Resets the drop guard on every drag-over and refuses MappingColumn drags while the view
        /// model's canDrag is false.
        /// </summary>
        private void OnDragOver_column_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;
          var  data = Telerik.Windows.DragDrop.Behaviors.DataObjectHelper.GetData(e.Data, typeof(MappingColumn), true) as List<Object>;



            if (data != null && data.Count > 0)
            {
                try
                {
                    var firstItem = data.FirstOrDefault();
                    if (firstItem != null)
                    {
                        if (firstItem is MappingColumn)
                        {

                            // When canDrag is false an error is logged and the effect set to None,
                            // so a drop here has no effect.
                            if (!((MappingViewModel)this.DataSource).canDrag)
                            {
                                // The log text is read from the shared error-message collection by
                                // its code rather than written inline.
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                                e.Effects = DragDropEffects.None;

                              // Returning here skips Handled = true below, so the refusal leaves
                              // the event unhandled.
                              return;
                            }
                        }
                    }
                }
                catch (Exception exe)
                {

                }


            }
            e.Handled = true;

        }

        /// <summary>
        /// Views the DataContext as an IViewModel and returns null when it is unset or of another
        /// type. Setting it replaces the DataContext, which rebinds everything bound to it.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                // The null test is covered by the is check, which is false for null.
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                else
                {
                    return null;
                }


            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Replaces any current DataContext with a fresh MappingViewModel, so state held in the old
        /// one is no longer bound.
        /// </summary>
        public void InitializeViewSource()
        {
            MappingViewModel currentObject = new MappingViewModel();
            this.DataSource = currentObject;
        }

        /// <summary>
        /// Passes the progress step to the view model; it does nothing when no IViewModel is set.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // The cast throws if DataSource is an IViewModel other than MappingViewModel.
                    MappingViewModel SourceObject = (MappingViewModel)this.DataSource;
                    SourceObject.CurrentStep_Mapping = currentStep;
                }
            }
        }
    }
}
