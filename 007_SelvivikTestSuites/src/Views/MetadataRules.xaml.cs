/*
 * Code-behind for a view that moves rule items by drag and drop between a source list box
 * (Source_Rules) and a grid of selected rules (Selected_Rules), and lets a checkbox switch every
 * selected rule active or inactive. A drag start copies the selected items into a payload and
 * raises one of two flags. The drag-over and drop handlers refuse anything unless a flag is up,
 * and a drop adds only items whose names are not already present on the target side. The source
 * side's completion handler then removes items that now exist on the other side, turning the copy
 * into a move, and clears both flags. The view model is kept in DataContext and read through
 * DataSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using System.Data;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;

namespace Selvivik.TestSuites.Views
{
    public partial class MetadataRules : UserControl, IView
    {
        public MetadataRules()
        {
            InitializeComponent();
            // Both flags start cleared, so no drop is accepted until a drag begins inside this
            // view.
            DragIsFromRules = false;
            DragIsSelected_Rules = false;
            AttachDragDropEvents();
        }

        #region Cross select/deselect functions

        /// <summary>
        /// Registers the same five drag phases on both controls: initialize, drop, completed and
        /// drag-over have one handler per side, while feedback is shared. The trailing true asks
        /// the manager to call the handler even when the event was already marked handled.
        /// </summary>
        private void AttachDragDropEvents()
        {
            DragDropManager.AddDragInitializeHandler(Source_Rules, Source_Rules_OnDragInitialize, true);
            DragDropManager.AddGiveFeedbackHandler(Source_Rules, OnGiveFeedBack, true);
            DragDropManager.AddDropHandler(Source_Rules, Source_Rules_OnDrop, true);
            DragDropManager.AddDragDropCompletedHandler(Source_Rules, Source_Rules_OnDragDropCompleted, true);
            DragDropManager.AddDragOverHandler(Source_Rules, Source_Rules_OnDragOver, true);

            DragDropManager.AddDragInitializeHandler(Selected_Rules, Selected_Rules_OnDragInitialize, true);
            DragDropManager.AddGiveFeedbackHandler(Selected_Rules, OnGiveFeedBack, true);
            DragDropManager.AddDropHandler(Selected_Rules, Selected_Rules_OnDrop, true);
            DragDropManager.AddDragDropCompletedHandler(Selected_Rules, Selected_Rules_OnDragDropCompleted, true);
            DragDropManager.AddDragOverHandler(Selected_Rules, Selected_Rules_OnDragOver, true);
        }


        /// <summary>
        /// Starts a drag from the source list. The selection is copied into a new collection, so
        /// Source_Rules_OnDrop setting SelectedIndex to -1 cannot empty what is carried. The
        /// collection is stored in the payload under the RuleItem type, which every drop and
        /// completion handler reads back.
        /// </summary>
        private void Source_Rules_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<RuleItem> itemsForDrag = new ObservableCollection<RuleItem>();

            foreach (RuleItem item in (sender as RadListBox).SelectedItems)
            {
                itemsForDrag.Add(item);
            }

            // With nothing selected the payload is still built, but empty, and this flag stays
            // false. Unless the other flag is set, the drag-over handlers then show no effect and
            // the drop handlers return at once.
            if ((sender as RadListBox).SelectedItems.Count > 0) DragIsFromRules = true;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(typeof(RuleItem), itemsForDrag);

            args.Data = payload;
            // The drag visual renders the same carried collection through the DraggedDataTemplate
            // resource of LayoutRoot.
            args.DragVisual = new ContentControl
            {
                ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                Content = itemsForDrag
            };
            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// The sender is the panel hosting the selected-rules RadGridView, so the grid is found by
        /// walking the panel's visual tree.
        /// </summary>
        private void Selected_Rules_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            ObservableCollection<RuleItem> itemsForDrag = new ObservableCollection<RuleItem>();

            RadGridView selectedRulesGridView = FindVisualChild<RadGridView>(sender as Grid);

            // If no RadGridView is found, no payload or visual is set, only the offset is
            // assigned, and the flag stays false.
            if (selectedRulesGridView != null)
            {
                foreach (RuleItem item in selectedRulesGridView.SelectedItems)
                {
                    itemsForDrag.Add(item);
                }

                if (selectedRulesGridView.SelectedItems.Count > 0) DragIsSelected_Rules = true;


                IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
                payload.SetData(typeof(RuleItem), itemsForDrag);

                args.Data = payload;
                args.DragVisual = new ContentControl
                {
                    ContentTemplate = LayoutRoot.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = itemsForDrag
                };
            }

            args.DragVisualOffset = args.RelativeStartPoint;
        }

        /// <summary>
        /// Shows a hand cursor while the drag has any effect and marks the feedback handled; the
        /// sender checks below can then set Handled back to false.
        /// </summary>
        private void OnGiveFeedBack(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            if (args.Effects != DragDropEffects.None)
            {
                args.SetCursor(System.Windows.Input.Cursors.Hand);
                args.Handled = true;
            }
            if (sender is RadListBox)
            {
                RadListBox source = (RadListBox)sender;
                if (source != null || source.Name.ToUpper() != "SOURCE_COLUMNS")
                {
                    args.Handled = false;
                    return;
                }
            }
            else if (sender is RadGridView)
            {
                RadGridView srcDgd = FindVisualChild<RadGridView>(sender as Grid);

                if (srcDgd == null || srcDgd.Name.ToUpper() != "SOURCE_COLUMNMAPPING" || srcDgd.Name.ToUpper() != "SOURCE_COLUMNJOIN")
                {
                    args.Handled = false;
                }
            }
        }

        /// <summary>
        /// Drop onto the source list, accepted only when a drag began in one of this view's two
        /// controls.
        /// </summary>
        private void Source_Rules_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (!(DragIsFromRules || DragIsSelected_Rules)) return;

            IDataObject dataObject = args.Data as IDataObject;

            if (dataObject.GetData(typeof(RuleItem)) != null && dataObject != null)
            {
                IEnumerable<RuleItem> itemsToRemove = ((System.Collections.IEnumerable)dataObject.GetData(typeof(RuleItem))).Cast<RuleItem>();
                MetadataRulesViewModel viewModel = (MetadataRulesViewModel)DataSource;

                // Clearing the selection first means only the newly added items end up selected,
                // each in turn as it is added.
                if (itemsToRemove.Count() > 0)
                    ((RadListBox)sender).SelectedIndex = -1;

                foreach (var item in itemsToRemove)
                {
                    // Names are compared after trimming and upper-casing, so " Rule1 " and "rule1"
                    // count as the same rule. An item matching a rule already in Rules_Collection
                    // is skipped.
                    var match = viewModel.Rules_Collection.Where(r => r.Name.Trim().ToUpper() == item.Name.Trim().ToUpper()).FirstOrDefault();
                    if (match == null)
                    {
                        ((System.Collections.IList)((RadListBox)sender).ItemsSource).Add(item);
                        ((RadListBox)sender).SelectedItem = item;
                    }
                }
            }

            // Only the grid-side flag is cleared here; the other flag is cleared by the completion
            // handler of the drag source.
            DragIsSelected_Rules = false;
        }

        /// <summary>
        /// Drop onto the selected-rules grid, the mirror of Source_Rules_OnDrop, with duplicates
        /// checked against Test_Suite.Ts_Rules_Collection instead of Rules_Collection.
        /// </summary>
        private void Selected_Rules_OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            if (!(DragIsFromRules || DragIsSelected_Rules)) return;

            IDataObject dataObject = args.Data as IDataObject;

            if (dataObject != null && dataObject.GetData(typeof(RuleItem)) != null)
            {

                RadGridView destDgd = FindVisualChild<RadGridView>(sender as Grid);

                if (destDgd != null)
                {
                    IEnumerable<RuleItem> itemsToRemove = ((System.Collections.IEnumerable)dataObject.GetData(typeof(RuleItem))).Cast<RuleItem>();

                    MetadataRulesViewModel viewModel = (MetadataRulesViewModel)DataSource;

                    if (itemsToRemove.Count() > 0)
                    {
                        // Any exception from clearing CurrentItem is swallowed, so the dropped
                        // items are still added.
                        try
                        {
                            destDgd.CurrentItem = null;
                        }
                        catch { }
                    }

                    foreach (var item in itemsToRemove)
                    {
                        var match = viewModel.Test_Suite.Ts_Rules_Collection.Where(r => r.Name.Trim().ToUpper() == item.Name.Trim().ToUpper()).FirstOrDefault();
                        if (match == null)
                        {
                            ((System.Collections.IList)destDgd.ItemsSource).Add(item);
                            destDgd.SelectedItem = item;
                        }
                    }
                }

            }

            // Clears the source-side flag; the grid-side flag is left to the completion handler.
            DragIsFromRules = false;
        }

        /// <summary>
        /// Shows no drop effect for drags that did not start in either control of this view; the
        /// event is always marked handled.
        /// </summary>
        private void Source_Rules_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var data = args.Data;
            if (!(DragIsFromRules || DragIsSelected_Rules))
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        private void Selected_Rules_OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var data = args.Data;
            if (!(DragIsFromRules || DragIsSelected_Rules))
            {
                args.Effects = DragDropEffects.None;
            }
            args.Handled = true;
        }

        /// <summary>
        /// Runs on the source list after its drag ends. An item is removed from the list only when
        /// a rule with the same trimmed, upper-cased name now exists in
        /// Test_Suite.Ts_Rules_Collection, the collection Selected_Rules_OnDrop checks against. A
        /// drag that ends with Effects None removes nothing.
        /// </summary>
        public void Source_Rules_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            IDataObject data = args.Data as IDataObject;
            if (args.Effects != DragDropEffects.None && data != null && data.GetData(typeof(RuleItem)) != null)
            {
                IEnumerable<RuleItem> itemsToRemove = ((System.Collections.IEnumerable)data.GetData(typeof(RuleItem))).Cast<RuleItem>();
                MetadataRulesViewModel viewModel = (MetadataRulesViewModel)DataSource;
                foreach (var item in itemsToRemove)
                {
                    var match = viewModel.Test_Suite.Ts_Rules_Collection.Where(r => r.Name.Trim().ToUpper() == item.Name.Trim().ToUpper()).FirstOrDefault();
                    if (match != null)
                    {
                        ((System.Collections.IList)((RadListBox)sender).ItemsSource).Remove(item);
                    }
                }
            }
            // Both flags are cleared whatever the outcome, ready for the next drag.
            DragIsFromRules = false;
            DragIsSelected_Rules = false;
        }

        /// <summary>
        /// Mirror of Source_Rules_OnDragDropCompleted for the grid: an item is removed from the
        /// grid's ItemsSource only when a rule with the same normalised name exists in
        /// Rules_Collection.
        /// </summary>
        public void Selected_Rules_OnDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragDropCompletedEventArgs args)
        {
            IDataObject data = args.Data as IDataObject;
            if (args.Effects != DragDropEffects.None && data != null && data.GetData(typeof(RuleItem)) != null)
            {

                RadGridView selectedRulesGridView = FindVisualChild<RadGridView>(sender as Grid);

                if (selectedRulesGridView != null)
                {
                    IEnumerable<RuleItem> itemsToRemove = ((System.Collections.IEnumerable)data.GetData(typeof(RuleItem))).Cast<RuleItem>();
                    MetadataRulesViewModel viewModel = (MetadataRulesViewModel)DataSource;
                    foreach (var item in itemsToRemove)
                    {
                        var match = viewModel.Rules_Collection.Where(r => r.Name.Trim().ToUpper() == item.Name.Trim().ToUpper()).FirstOrDefault();
                        if (match != null)
                        {
                            ((System.Collections.IList)selectedRulesGridView.ItemsSource).Remove(item);
                        }
                    }
                }
            }
            DragIsFromRules = false;
            DragIsSelected_Rules = false;
        }
        /// <summary>
        /// Depth-first, pre-order search below parent, which returns the first descendant of type
        /// T; parent itself is never tested. It returns null for a null parent or when nothing
        /// matches. For a Grid holding a Border that holds a RadGridView, the Border fails the type
        /// test and the recursion into it returns the RadGridView.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    if (child != null && child is T)
                        return (T)child;

                    T result = FindVisualChild<T>(child);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Set when a drag starts from the source list with a selection; cleared by
        /// Selected_Rules_OnDrop and by either completion handler.
        /// </summary>
        private bool DragIsFromRules
        {
            get;
            set;
        }

        /// <summary>
        /// Set when a drag starts from the selected-rules grid with a selection; cleared by
        /// Source_Rules_OnDrop and by either completion handler.
        /// </summary>
        private bool DragIsSelected_Rules
        {
            get;
            set;
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Applies the checkbox's state to every item in the selected-rules grid, setting
        /// Rule_Is_Active to true when checked and false otherwise. A null DataContext skips the
        /// work, and a DataContext of any other type makes the cast throw.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            MetadataRulesViewModel viewmodel = (MetadataRulesViewModel)this.DataContext;
            if (viewmodel != null)
            {
                RadGridView grid = this.Selected_Rules_gridview;
                IEnumerable<RuleItem> pra = grid.Items.Cast<RuleItem>();
                if (((CheckBox)sender).IsChecked.Value)
                {
                    foreach (RuleItem ruleItemCollection in pra)
                    {
                        ruleItemCollection.Rule_Is_Active = true;
                    }
                }
                else
                {
                    foreach (RuleItem ruleItemCollection in pra)
                    {
                        ruleItemCollection.Rule_Is_Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Exposes DataContext as the view model. It returns null when DataContext is empty or does
        /// not implement IViewModel; setting it replaces DataContext directly.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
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
        /// Each call builds a new MetadataRulesViewModel and replaces any earlier one as
        /// DataContext.
        /// </summary>
        public void InitializeViewSource()
        {
            MetadataRulesViewModel viewmodel = new MetadataRulesViewModel();
            DataSource = viewmodel;
        }

        /// <summary>
        /// Passes the step on only when the view model is a MetadataRulesViewModel; otherwise the
        /// call does nothing.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
                if (DataSource is MetadataRulesViewModel)
                {
                    MetadataRulesViewModel currentViewModel = (MetadataRulesViewModel)DataSource;
                    currentViewModel.CurrentStep = currentStep;
                }
        }
        #endregion
    }
}
