/*
 * Builds a rule's query in a script editor, either by typing or by dragging items from the
 * Available_Views list box onto the QueryText editor. The constructor wires Telerik drag-drop
 * handlers. A drag from the list box packs the selected RuleItems into a payload and sets
 * DragIsFromViews. The editor accepts a drag only while that flag is set, and a drop writes a
 * select statement naming the first dropped item into the view model's Rule_Item.Rule_Query. The
 * view model is created by InitializeViewSource and reached through DataSource, which wraps
 * DataContext.
 */
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.TestPlans.Rules.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;


namespace Selvivik.TestPlans.Rules.Views
{
    /// <summary>
    /// Interaction logic for RuleView.xaml
    /// </summary>
    public partial class RuleView : UserControl, IView
    {
        public RuleView()
        {
            InitializeComponent();

            // The trailing true registers each handler for events already marked handled as well,
            // so the list box's and editor's own handling does not hide them from this view.
            DragDropManager.AddDragInitializeHandler(Available_Views, Available_Views_OnDragInitialize, true);
            DragDropManager.AddGiveFeedbackHandler(Available_Views, OnGiveFeedBack, true);

            DragDropManager.AddDragOverHandler(QueryText, QueryText_OnDragOver, true);
            DragDropManager.AddDropHandler(QueryText, QueryText_OnDrop, true);
            DragDropManager.AddDragDropCompletedHandler(QueryText, QueryText_OnDragDropCompleted, true);
        }

        #region IView Implementation

        public IViewModel DataSource
        {
            get
            {
                // Yields null when DataContext is empty or not an IViewModel, so callers test it
                // before casting.
                if (DataContext != null && DataContext is IViewModel)
                    return (IViewModel)DataContext;
                else
                    return null;
            }
            set
            {
                DataContext = value;
            }
        }


        /// <summary>
        /// SetCurrentStep, typing and dropping do nothing or fail until this has given the view a
        /// view model.
        /// </summary>
        public void InitializeViewSource()
        {
            RuleViewModel viewModel = new RuleViewModel();
            this.DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // The cast assumes DataSource holds the RuleViewModel set by
                    // InitializeViewSource; any other IViewModel type throws InvalidCastException.
                    RuleViewModel viewModel = (RuleViewModel)this.DataSource;
                    viewModel.CurrentStep = (ProgressBarItem)currentStep;
                }
            }
        }
        #endregion

        /// <summary>
        /// A query typed in the editor is the rule's query, as one dropped or built is.
        /// </summary>
        private void QueryText_TextChanged(object sender, EventArgs e)
        {
            // Does nothing when there is no RuleViewModel or no Rule_Item, so text typed before
            // either exists is not stored.
            if (DataSource is RuleViewModel viewModel && viewModel.Rule_Item != null)
                viewModel.Rule_Item.Rule_Query = QueryText.ScriptText;
        }

        #region Drag and Drop Implementation

        private bool _hasDropped;

        public bool hasDropped
        {
            get { return _hasDropped; }
            set
            {
                _hasDropped = value;
            }
        }

        /// <summary>
        /// True from a drag started in Available_Views with at least one selected item until the
        /// next drop on the editor or completion handler run; the editor accepts only drags that
        /// set it.
        /// </summary>
        private bool DragIsFromViews { get; set; }


        private void Available_Views_OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;
            // Each selected item is cast to RuleItem, so a list box holding other types throws
            // here.
            ObservableCollection<RuleItem> testSuitesList = new ObservableCollection<RuleItem>();
            foreach (var ts in (sender as RadListBox).SelectedItems)
            {
                testSuitesList.Add((RuleItem)ts);
            }

            // With nothing selected the flag is left as it was, and the payload carries an empty
            // collection.
            if ((sender as RadListBox).SelectedItems.Count > 0)
            {
                DragIsFromViews = true;
            }
            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            {
                ObservableCollection<RuleItem> draggedItems = testSuitesList;
                // The payload is keyed by typeof(RuleItem); QueryText_OnDrop reads it back with
                // the same key.
                payload.SetData(typeof(RuleItem), draggedItems);
                args.Data = payload;
                args.DragVisual = new ContentControl
                {
                    ContentTemplate = CatalogObject.Resources["DraggedDataTemplate"] as DataTemplate,
                    Content = testSuitesList
                };
                args.DragVisualOffset = args.RelativeStartPoint;
            }
        }



        private void OnGiveFeedBack(object sender, GiveFeedbackEventArgs args)
        {
            // Any effect other than None shows a hand cursor.
            if (args.Effects != DragDropEffects.None)
            {
                args.SetCursor(System.Windows.Input.Cursors.Hand);
                args.Handled = true;
            }

            // Feedback raised by a list box is marked handled even when the effect is None.
            if (sender is RadListBox)
            {
                RadListBox p = (RadListBox)sender;
                if (p != null)
                    args.Handled = true;
            }
        }

        private void QueryText_OnDragOver(object sender, DragEventArgs args)
        {
            // A drag not started from the list box shows the no-drop effect; the event is marked
            // handled in every case.
            if (DragIsFromViews == false)
                args.Effects = DragDropEffects.None;

            args.Handled = true;
        }


        private void QueryText_OnDragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            IDataObject data = args.Data as IDataObject;
            if (args.Effects != DragDropEffects.None && data != null)
            {
                data.GetData(typeof(RuleItem));
            }

            // The flag is cleared whatever the effect, so a later drag has to set it again.
            DragIsFromViews = false;
        }

        /// <summary>
        /// Depth-first search that returns the first visual descendant of type T, or null if none.
        /// Each child is tested before its own subtree is searched, and a subtree is searched fully
        /// before the next sibling. For children [Border containing a TextBox, TextBox], a search
        /// for TextBox returns the one inside the Border.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent)
        where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child != null && child is T)
                    return (T)child;
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != default(T))
                        return childOfChild;
                }
            }

            return default(T);
        }

        private void QueryText_OnDrop(object sender, DragEventArgs args)
        {
            // Drops from anywhere but the list box are ignored, and the flag stays false.
            if (DragIsFromViews == false)
                return;

            IDataObject data = args.Data as IDataObject;
            if (data != null && data.GetData(typeof(RuleItem)) != null)
            {
                MvvmTextEditor objInDrop = (MvvmTextEditor)sender;
                if (objInDrop != null)
                {
                    // Count() > 0 guards against a drag made with nothing selected.
                    IEnumerable<RuleItem> droppedObjects = ((IEnumerable)data.GetData(typeof(RuleItem))).Cast<RuleItem>();
                    if (droppedObjects.Count() > 0)
                    {
                        try
                        {
                            // Only the first item is used and any earlier query is replaced; for
                            // an item named Orders the query becomes "Select * from Orders". An
                            // exception here, such as from a null Rule_Item, is caught and leaves
                            // the query as it was.
                            RuleItem dropTaskObj = droppedObjects.FirstOrDefault();
                            ((RuleViewModel)DataSource).Rule_Item.Rule_Query = "Select * from " + dropTaskObj.Name;
                        }
                        catch { }
                    }
                }
            }

            // Cleared after every accepted drop so the next drag must start from the list box
            // again.
            DragIsFromViews = false;
        }

        #endregion
    }
}
