/*
 * A WPF user control that lets the user drag column entries among six lists: a source column list
 * box with source mapping and join grids, and the same three lists on the target side. Starting a
 * drag copies the selected items into a Telerik drag payload and sets a flag naming the list it
 * came from. Drag-over and drop on one side accept only while a flag from that same side is set,
 * so items never cross between source and target. A drop adds each column whose trimmed,
 * upper-cased name is absent from the receiving view-model collection. When the drag ends, the
 * list it started from removes any column that now appears in one of the other two lists on its
 * side, and every flag on that side is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Selvivik.Common;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Logging;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for ValueMapping - Copy.xaml
    /// </summary>
    public partial class ValueMappingCopy : UserControl, IView
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Backing value for hasDropped. OnDragOver_column_One resets it to false and
        /// OnDrop_column_One sets it to true, so only one drop is handled per drag-over pass.
        /// </summary>
        bool _hasDropped = false;

        /// <summary>
        /// Every origin flag starts false, so no list accepts a drop until a drag starts from a
        /// list that has a selection. The flags must be set before AttachDragDropEvents wires the
        /// handlers that read them.
        /// </summary>
        public ValueMappingCopy()
        {
            InitializeComponent();

            this.DragIsFromSourceColumn = false;
            this.DragIsFromSourceColumnMapping = false;
            this.DragIsFromSourceJoin = false;

            this.DragIsFromTargetColumn = false;
            this.DragIsFromTargetColumnMapping = false;
            this.DragIsFromTargetJoin = false;

            AttachDragDropEvents();
        }

        /// <summary>
        /// Wires each of the six lists to the Telerik DragDropManager with five handlers: drag
        /// initialize, give feedback, drop, drag-drop completed and drag over. All six share
        /// OnGiveFeedBack; every other handler is specific to one list. The source trio and the
        /// target trio only read their own side's flags, and that keeps a drag on its own side.
        /// </summary>
        private void AttachDragDropEvents()
        {
            DragDropManager.AddDragInitializeHandler(this.Source_Columns, this.Source_Columns_OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(this.Source_ColumnMapping, this.Source_ColumnMapping_OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(this.Source_ColumnJoin, this.Source_ColumnJoin_OnDragInitialize);

            DragDropManager.AddGiveFeedbackHandler(this.Source_Columns, OnGiveFeedBack);
            DragDropManager.AddGiveFeedbackHandler(this.Source_ColumnMapping, OnGiveFeedBack);
            DragDropManager.AddGiveFeedbackHandler(this.Source_ColumnJoin, OnGiveFeedBack);

            DragDropManager.AddDropHandler(this.Source_Columns, Source_Columns_OnDrop);
            DragDropManager.AddDropHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDrop);
            DragDropManager.AddDropHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDrop);

            DragDropManager.AddDragDropCompletedHandler(this.Source_Columns, Source_Columns_OnDragDropCompleted);
            DragDropManager.AddDragDropCompletedHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDragDropCompleted);
            DragDropManager.AddDragDropCompletedHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDragDropCompleted);

            DragDropManager.AddDragOverHandler(this.Source_Columns, Source_Columns_OnDragOver);
            DragDropManager.AddDragOverHandler(this.Source_ColumnMapping, Source_ColumnMapping_OnDragOver);
            DragDropManager.AddDragOverHandler(this.Source_ColumnJoin, Source_ColumnJoin_OnDragOver);

            DragDropManager.AddDragInitializeHandler(this.Target_Columns, this.Target_Columns_OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(this.Target_ColumnMapping, this.Target_ColumnMapping_OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(this.Target_ColumnJoin, this.Target_ColumnJoin_OnDragInitialize);

            DragDropManager.AddGiveFeedbackHandler(this.Target_Columns, OnGiveFeedBack);
            DragDropManager.AddGiveFeedbackHandler(this.Target_ColumnMapping, OnGiveFeedBack);
            DragDropManager.AddGiveFeedbackHandler(this.Target_ColumnJoin, OnGiveFeedBack);

            DragDropManager.AddDropHandler(this.Target_Columns, Target_Columns_OnDrop);
            DragDropManager.AddDropHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDrop);
            DragDropManager.AddDropHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDrop);

            DragDropManager.AddDragDropCompletedHandler(this.Target_Columns, Target_Columns_OnDragDropCompleted);
            DragDropManager.AddDragDropCompletedHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDragDropCompleted);
            DragDropManager.AddDragDropCompletedHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDragDropCompleted);

            DragDropManager.AddDragOverHandler(this.Target_Columns, Target_Columns_OnDragOver);
            DragDropManager.AddDragOverHandler(this.Target_ColumnMapping, Target_ColumnMapping_OnDragOver);
            DragDropManager.AddDragOverHandler(this.Target_ColumnJoin, Target_ColumnJoin_OnDragOver);
        }

        /// <summary>
        /// Refuses the drop cursor when no target-side flag is set, for example when the drag
        /// started on a source list. Handled is always set, so the DragDropManager does not apply
        /// its own effects after this handler.
        /// </summary>
        private void Target_ColumnJoin_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;

            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Same rule as the target join grid: no drop effect unless the drag began on one of the
        /// three target lists.
        /// </summary>
        private void Target_ColumnMapping_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;

            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Same rule for the target column list box: effects become None unless a target-side flag
        /// is set.
        /// </summary>
        private void Target_Columns_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;

            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Runs on the target join grid after a drag that started there has ended. It finishes a
        /// move: a column that now exists in another target list is removed from this grid.
        /// </summary>
        private void Target_ColumnJoin_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var eventData = args.Data as IDataObject;

            // Effects of None means no list accepted the drop, so the payload is ignored. The
            // origin flags are still reset below.
            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                // The payload holds the ObservableCollection that
                // Target_ColumnJoin_OnDragInitialize stored under the MappingColumn type key.
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();

                // The DataContext must be a MappingViewModel here; any other view model makes this
                // cast throw.
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    // Names are compared after Trim and ToUpper, so " cust_id" in ColumnList_Two
                    // matches a dragged "CUST_ID".
                    var alreadyExistInTargetColumns = curMD.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnMapping = curMD.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    // The column is removed when it is found in either of the other two target
                    // collections. If the drop target rejected it as a duplicate, it may still be
                    // found there and removed, so the join grid loses its copy.
                    if (alreadyExistInTargetColumns != null || alreadyExistInColumnMapping != null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Remove(column);
                    }
                }

            }

            // All three target flags are cleared, whichever target list the drag came from, so the
            // next drag starts with no origin recorded.
            this.DragIsFromTargetColumnMapping = false;
            this.DragIsFromTargetJoin = false;
            this.DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Completion for drags that started on the target mapping grid. A column is removed from
        /// the grid once it appears in ColumnList_Two or JoinMapping_Two.
        /// </summary>
        private void Target_ColumnMapping_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var eventData = args.Data as IDataObject;

            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();

                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInTargetColumns = curMD.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnJoin = curMD.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInTargetColumns != null || alreadyExistInColumnJoin != null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Remove(column);
                    }
                }

            }

            this.DragIsFromTargetColumnMapping = false;
            this.DragIsFromTargetJoin = false;
            this.DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Completion for drags that started on the target column list box. Here the sender is a
        /// RadListBox, and the check runs against ColumnMapping_Two and JoinMapping_Two.
        /// </summary>
        private void Target_Columns_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var eventData = args.Data as IDataObject;

            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();

                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInColumnMapping = curMD.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnJoin = curMD.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInColumnMapping != null || alreadyExistInColumnJoin != null)
                    {
                        ((sender as RadListBox).ItemsSource as IList).Remove(column);
                    }
                }

            }

            this.DragIsFromTargetColumnMapping = false;
            this.DragIsFromTargetJoin = false;
            this.DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Adds dropped columns to the target join grid. This only happens while a drag from one of
        /// the three target lists is in progress.
        /// </summary>
        private void Target_ColumnJoin_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            // With no target-side flag set, the drag came from a source list or from outside this
            // control, so nothing is added.
            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                // The grid's current item is cleared before rows are added. Any exception from
                // that step is caught and ignored, so the add still runs.
                if (columns.Count() > 0)
                {
                    try
                    {
                        (sender as RadGridView).CurrentItem = null;
                    }
                    catch { }
                }

                foreach (MappingColumn column in columns)
                {
                    // Duplicates are checked against JoinMapping_Two by trimmed, upper-cased name.
                    // Dropping "Amount" when "AMOUNT " is already present adds nothing.
                    var alreadyExistInSourceColumns = curMD.JoinMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    // The column is added to the grid's ItemsSource list, then assigned to
                    // SelectedItem. Each added column replaces the last one there, so the last one
                    // added stays selected.
                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Add(column);
                        (sender as RadGridView).SelectedItem = column;
                    }
                }
            }

            // Only this grid's own flag is cleared here. The flag of the list the drag came from
            // stays set until that list's completion handler clears all three target flags.
            this.DragIsFromTargetJoin = false;
        }

        /// <summary>
        /// Adds dropped columns to the target mapping grid. It follows the join-grid drop, except
        /// that duplicates are checked against ColumnMapping_Two.
        /// </summary>
        private void Target_ColumnMapping_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                if (columns.Count() > 0)
                {
                    try
                    {
                        (sender as RadGridView).CurrentItem = null;
                    }
                    catch { }
                }

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnMapping_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Add(column);
                        (sender as RadGridView).SelectedItem = column;
                    }
                }
            }

            this.DragIsFromTargetColumnMapping = false;
        }

        /// <summary>
        /// Adds dropped columns to the target column list box, checking duplicates against
        /// ColumnList_Two.
        /// </summary>
        private void Target_Columns_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (this.DragIsFromTargetColumn == false && this.DragIsFromTargetColumnMapping == false && this.DragIsFromTargetJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData.GetData(typeof(MappingColumn)) != null && eventData != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                // Setting SelectedIndex to -1 clears the list box selection, so only the columns
                // added below get selected.
                if (columns.Count() > 0)
                {
                    (sender as RadListBox).SelectedIndex = -1;
                }

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnList_Two.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadListBox).ItemsSource as IList).Add(column);
                        (sender as RadListBox).SelectedItem = column;
                    }
                }
            }

            // Only DragIsFromTargetColumn is cleared here. The origin's completion handler resets
            // the rest.
            this.DragIsFromTargetColumn = false;
        }

        /// <summary>
        /// Starts a drag from the target join grid. Any effect is allowed, and the payload is a new
        /// collection holding the grid's currently selected columns.
        /// </summary>
        private void Target_ColumnJoin_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            // The selected items go into their own collection, so later selection changes in the
            // grid do not alter the list that travels with the drag.
            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadGridView).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            // The origin flag is set only when something is selected. A drag with an empty
            // selection carries an empty collection and leaves every target list refusing the
            // drop.
            if ((sender as RadGridView).SelectedItems.Count > 0)
            {
                this.DragIsFromTargetJoin = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            // The payload stores the collection under the MappingColumn type key. Every drop and
            // completion handler reads it back with that key.
            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            // The drag visual shows the copied columns through the DraggedDataTemplate resource of
            // LayoutRoot.
            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            // The visual is offset by the point where the drag began, so it stays under the
            // pointer where the row was grabbed.
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Starts a drag from the target mapping grid. It builds the same payload as the join grid
        /// but sets DragIsFromTargetColumnMapping.
        /// </summary>
        private void Target_ColumnMapping_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadGridView).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            if ((sender as RadGridView).SelectedItems.Count > 0)
            {
                this.DragIsFromTargetColumnMapping = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Starts a drag from the target column list box. It reads SelectedItems from a RadListBox
        /// and sets DragIsFromTargetColumn.
        /// </summary>
        private void Target_Columns_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadListBox).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            if ((sender as RadListBox).SelectedItems.Count > 0)
            {
                this.DragIsFromTargetColumn = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Clears the effects and marks the event handled when the pointer leaves the source join
        /// grid.
        /// </summary>
        private void Source_ColumnJoin_OnDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }

        /// <summary>
        /// Completion for drags that started on the source join grid. A column is removed once its
        /// name appears in ColumnList_One or ColumnMapping_One, and all three source flags are then
        /// cleared.
        /// </summary>
        private void Source_ColumnJoin_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var eventData = args.Data as IDataObject;

            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnMapping = curMD.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns != null || alreadyExistInColumnMapping != null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Remove(column);
                    }
                }
            }

            this.DragIsFromSourceColumnMapping = false;
            this.DragIsFromSourceJoin = false;
            this.DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Adds dropped columns to the source join grid. This only happens while a source-side flag
        /// is set, and duplicates are checked against JoinMapping_One.
        /// </summary>
        private void Source_ColumnJoin_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                // The grid's current item is cleared first. Any exception from that is caught and
                // ignored.
                if (columns.Count() > 0)
                {
                    try
                    {
                        (sender as RadGridView).CurrentItem = null;
                    }
                    catch { }
                }

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Add(column);
                        (sender as RadGridView).SelectedItem = column;
                    }
                }
            }

            // Only the join flag is cleared. The origin's completion handler clears the other
            // source flags.
            this.DragIsFromSourceJoin = false;
        }

        /// <summary>
        /// Starts a drag from the source join grid with a new collection of the selected columns.
        /// DragIsFromSourceJoin is set only when the selection is non-empty.
        /// </summary>
        private void Source_ColumnJoin_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadGridView).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            if ((sender as RadGridView).SelectedItems.Count > 0)
            {
                this.DragIsFromSourceJoin = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            args.DragVisualOffset = args.RelativeStartPoint;
        }
        #endregion

        #region SOURCE_COLUMNS

        /// <summary>
        /// Origin flags for the source side. A drag-initialize handler sets one, drag-over and drop
        /// read them, and the completion handlers clear all three.
        /// </summary>
        bool DragIsFromSourceColumn { get; set; }
        bool DragIsFromSourceColumnMapping { get; set; }
        bool DragIsFromSourceJoin { get; set; }


        /// <summary>
        /// Origin flags for the target side. Source handlers never read these, and that keeps
        /// target drags from landing in source lists.
        /// </summary>
        bool DragIsFromTargetColumn { get; set; }
        bool DragIsFromTargetColumnMapping { get; set; }
        bool DragIsFromTargetJoin { get; set; }


        /// <summary>
        /// Starts a drag from the source column list box. Its selected items are copied into the
        /// payload, and DragIsFromSourceColumn is set when at least one is selected.
        /// </summary>
        private void Source_Columns_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadListBox).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            if ((sender as RadListBox).SelectedItems.Count > 0)
            {
                this.DragIsFromSourceColumn = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Starts a drag from the source mapping grid. It builds the same payload and visual, and
        /// sets DragIsFromSourceColumnMapping for a non-empty selection.
        /// </summary>
        private void Source_ColumnMapping_OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<MappingColumn> copiedColumns = new ObservableCollection<MappingColumn>();

            foreach (MappingColumn column in (sender as RadGridView).SelectedItems)
            {
                copiedColumns.Add(column);
            }

            if ((sender as RadGridView).SelectedItems.Count > 0)
            {
                this.DragIsFromSourceColumnMapping = true;
            }

            ObservableCollection<MappingColumn> columns = copiedColumns;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(MappingColumn), columns);
            args.Data = payload;

            args.DragVisual = new System.Windows.Controls.ContentControl()
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = copiedColumns
            };

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Shared feedback handler for all six lists. While an effect is allowed, the cursor
        /// becomes a hand.
        /// </summary>
        private void OnGiveFeedBack(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            if (args.Effects != DragDropEffects.None)
            {
                args.SetCursor(Cursors.Hand);
                args.Handled = true;
            }

            if (sender is RadListBox)
            {
                RadListBox s = (RadListBox)sender;
                if (s != null || s.Name.ToUpper() != "SOURCE_COLUMNS")
                {
                    args.Handled = false;
                    return;
                }

            }
            else if (sender is RadGridView)
            {
                RadGridView s = (RadGridView)sender;

                if (s == null || (s.Name.ToUpper() != "SOURCE_COLUMNMAPPING" || s.Name.ToUpper() != "SOURCE_COLUMNJOIN"))
                {
                    args.Handled = false;
                }
            }

        }

        /// <summary>
        /// Adds dropped columns to the source column list box, unless a column with the same
        /// trimmed, upper-cased name is already in ColumnList_One.
        /// </summary>
        private void Source_Columns_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData.GetData(typeof(MappingColumn)) != null && eventData != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                // The list box selection is cleared so only the newly added columns end up
                // selected.
                if (columns.Count() > 0)
                {
                    (sender as RadListBox).SelectedIndex = -1;
                }

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadListBox).ItemsSource as IList).Add(column);
                        (sender as RadListBox).SelectedItem = column;
                    }
                }
            }

            // Only DragIsFromSourceColumn is cleared here. The list the drag came from clears the
            // remaining flags when the drag completes.
            this.DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Adds dropped columns to the source mapping grid, skipping names already in
        /// ColumnMapping_One.
        /// </summary>
        private void Source_ColumnMapping_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                return;
            }

            var eventData = args.Data as IDataObject;

            if (eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();
                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                if (columns.Count() > 0)
                {
                    try
                    {
                        (sender as RadGridView).CurrentItem = null;
                    }
                    catch { }
                }

                // With a payload of "A" and "B" and "b" already mapped, only "A" is added, and it
                // is left as the SelectedItem.
                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns == null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Add(column);
                        (sender as RadGridView).SelectedItem = column;
                    }
                }
            }

            this.DragIsFromSourceColumnMapping = false;
        }

        /// <summary>
        /// Refuses the drop effect on the source column list box unless the drag started on one of
        /// the three source lists. The event is always marked handled.
        /// </summary>
        private void Source_Columns_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;

            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Same source-side gate for the source mapping grid.
        /// </summary>
        private void Source_ColumnMapping_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;

            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Same source-side gate for the source join grid.
        /// </summary>
        private void Source_ColumnJoin_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var dropObject = args.Data;
            if (this.DragIsFromSourceColumn == false && this.DragIsFromSourceColumnMapping == false && this.DragIsFromSourceJoin == false)
            {
                args.Effects = DragDropEffects.None;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Clears the effects and marks the event handled when the pointer leaves the source
        /// mapping grid.
        /// </summary>
        private void Source_ColumnMapping_OnDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }

        /// <summary>
        /// Completion for drags that started on the source column list box. A column is removed
        /// from the list box once it appears in ColumnMapping_One or JoinMapping_One, and then
        /// every source flag is cleared.
        /// </summary>
        public void Source_Columns_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {

            var eventData = args.Data as IDataObject;

            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();

                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnJoin = curMD.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns != null || alreadyExistInColumnJoin != null)
                    {
                        ((sender as RadListBox).ItemsSource as IList).Remove(column);
                    }
                }

            }
            this.DragIsFromSourceColumnMapping = false;
            this.DragIsFromSourceJoin = false;
            this.DragIsFromSourceColumn = false;
        }

        /// <summary>
        /// Completion for drags that started on the source mapping grid. A column is removed once
        /// it appears in ColumnList_One or JoinMapping_One.
        /// </summary>
        public void Source_ColumnMapping_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            var eventData = args.Data as IDataObject;

            if (args.Effects != DragDropEffects.None && eventData != null && eventData.GetData(typeof(MappingColumn)) != null)
            {
                var columns = ((IEnumerable)eventData.GetData(typeof(MappingColumn))).Cast<MappingColumn>();

                MappingViewModel curMD = (MappingViewModel)this.DataSource;

                foreach (MappingColumn column in columns)
                {
                    var alreadyExistInSourceColumns = curMD.ColumnList_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();
                    var alreadyExistInColumnJoin = curMD.JoinMapping_One.Where(r => r.Column_Name.Trim().ToUpper() == column.Column_Name.Trim().ToUpper()).FirstOrDefault();

                    if (alreadyExistInSourceColumns != null || alreadyExistInColumnJoin != null)
                    {
                        ((sender as RadGridView).ItemsSource as IList).Remove(column);
                    }
                }

            }

            this.DragIsFromSourceColumnMapping = false;
            this.DragIsFromSourceJoin = false;
            this.DragIsFromSourceColumn = false;
        }


        /// <summary>
        /// Marks a drag-initialize event handled without setting any data or flag.
        /// </summary>
        private void OnDrodIniliaze(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handles a drop by cloning the first dragged column into ColumnMapping_One while the view
        /// model's canDrag is true. Further drop calls are ignored until the next drag-over resets
        /// hasDropped.
        /// </summary>
        private void OnDrop_column_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (hasDropped == false)
            {
                hasDropped = true;
                // DataObjectHelper reads the MappingColumn data from the drag data as a list of
                // objects. A null or empty result skips the add, but the event is still marked
                // handled.
                var eventData = DataObjectHelper.GetData(e.Data, typeof(MappingColumn), true) as List<object>;
                if (eventData != null && eventData.Count > 0)
                {
                    try
                    {
                        object radTreeViewItem = eventData.FirstOrDefault();
                        // Only the first dragged item is used. With a multi-column payload, the
                        // others are not added.
                        if (radTreeViewItem != null && radTreeViewItem is MappingColumn && ((MappingViewModel)this.DataSource).canDrag)
                        {
                            // A clone is added rather than the dragged instance, so the column
                            // kept in ColumnMapping_One is a separate object from the one shown in
                            // the list it came from.
                            MappingColumn Column_Nodes1 = ((MappingColumn)radTreeViewItem).Clone();
                            ((MappingViewModel)this.DataSource).ColumnMapping_One.Add(Column_Nodes1);
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                }
                // Handled is set only on the first drop call of a drag-over pass. Repeat calls
                // leave it unchanged.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Public access to the single-drop guard shared by OnDragOver_column_One and
        /// OnDrop_column_One.
        /// </summary>
        public bool hasDropped { get { return _hasDropped; } set { _hasDropped = value; } }

        /// <summary>
        /// Re-arms the single-drop guard on each drag-over. It then refuses the effect when the
        /// first dragged item is a column and the view model disallows dragging.
        /// </summary>
        private void OnDragOver_column_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;
            // The data is read with the same helper as OnDrop_column_One. Any exception while
            // inspecting it is caught and ignored, and the event is then marked handled.
            var eventData = DataObjectHelper.GetData(e.Data, typeof(MappingColumn), true) as List<object>;
            if (eventData != null && eventData.Count > 0)
            {
                try
                {
                    object radTreeViewItem = eventData.FirstOrDefault();
                    if (radTreeViewItem != null && radTreeViewItem is MappingColumn)
                    {
                        // When the view model disallows dragging, a message is logged, the effects
                        // are set to none and Handled is left false.
                        bool canDrag = ((MappingViewModel)this.DataSource).canDrag;
                        if (!canDrag)
                        {
                            Logger4Net.Write(LogLevel.Info, message: GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                            e.Effects = DragDropEffects.None;
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }

            // This is reached when dragging is allowed or the data holds no column, and the event
            // is marked handled.
            e.Handled = true;
        }
        #endregion
        #region IView Members

        /// <summary>
        /// Maps the view's data source onto DataContext. The getter returns null when DataContext
        /// is unset or not an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            //this method called when corresponding viewmodel is set as a Datacontext of this view.
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Creates a fresh MappingViewModel and makes it the DataContext, replacing any view model
        /// already bound.
        /// </summary>
        public void InitializeViewSource()
        {
            MappingViewModel _vm = new MappingViewModel();
            DataSource = _vm;
        }

        /// <summary>
        /// Passes the progress step to the view model. It does nothing while no view model is set,
        /// and it needs the view model to be a MappingViewModel for the cast.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                MappingViewModel objVm = (MappingViewModel)DataSource;
                objVm.CurrentStep_Mapping = currentStep;
            }
        }

        #endregion

        /// <summary>
        /// Resizes the source mapping grid as each row loads. A height of 300 or less, or unset
        /// (NaN compares false), is reset to 300. A height already above 300 grows by 50 per loaded
        /// row, so 350 becomes 400, then 450.
        /// </summary>
        private void Source_ColumnMapping_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            var radgridview = (RadGridView)sender;

            if ((radgridview).Height > 300)
            {
                radgridview.Height += 50;
            }
            else
                radgridview.Height = 300;
        }

        /// <summary>
        /// Same sizing rule for the source join grid: at or under 300, or unset, it becomes 300.
        /// Above 300, each loaded row adds 50.
        /// </summary>
        private void Source_ColumnJoin_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            var radgridview = (RadGridView)sender;

            if ((radgridview).Height > 300)
            {
                radgridview.Height += 50;
            }
            else
                radgridview.Height = 300;
        }
    }

}
