/*
 * Code-behind for a WPF user control where a data-compare test plan gets its target side: BI
 * reports are dragged from a connection tree into two report slots, and database items are dragged
 * into a query area. Each drop is checked against what the plan already holds. The drag-over
 * handlers write their verdict into the view model's shared canDrag flag and clear the hasDropped
 * latch; the drop handlers check again and pass cloned items to TargetReportViewModel. When a BI
 * tree node expands, it first gets a live session or token for its platform, then its children are
 * fetched on a worker thread, and the session is pushed up to the owning user node and down
 * through its subtree. Context-menu handlers use the clicked menu item's name to choose navigation
 * events, connection maintenance or favourites storage, and BI nodes only load while the step in
 * the view model's CurrentStep_Mapping is selected.
 */
using Selvivik.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls.TreeView;
using System.Threading.Tasks;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Converter;
using Selvivik.Common.Logging;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using Telerik.Windows.DragDrop;
using Selvivik.Common.Controls;
using Selvivik.Data;
using BusinessObjects.DSWS.Session;
using System.Collections.Generic;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.BIDataCompare.ViewModel;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for TargetReport.xaml
    /// </summary>
    public partial class TargetReport : UserControl, IView
    {
        /// <summary>
        /// Latch shared by every drag-over and drop handler in this class. A drag-over clears it
        /// and the first drop sets it. After one drop has been processed, any further drop event is
        /// ignored until a drag-over is seen again.
        /// </summary>
        private bool _hasDropped;
        /// <summary>
        /// Registers Telerik drag-drop handlers on the elements created by InitializeComponent,
        /// which must run first so that BIReport_Two, DBQuery_one and xTreeView2 exist. It then
        /// loads the SQL syntax-highlighting definition.
        /// </summary>
        public TargetReport()
        {
            InitializeComponent();

            // Add handler for DragOver
            DragDropManager.AddDragOverHandler(BIReport_Two, OnDragOver_Two, true);
            // Add handler for Drop
            DragDropManager.AddDropHandler(BIReport_Two, OnDrop_Two, true);

            // The database query area gets its own pair of handlers, which judge DBModel items
            // rather than reports. The final true argument is handledEventsToo, so these handlers
            // still run when an inner control has already marked the drag event handled.
            DragDropManager.AddDragOverHandler(DBQuery_one, OnDragOverDB_Two, true);
            // Add handler for Drop
            DragDropManager.AddDropHandler(DBQuery_one, OnDropDB_Two, true);

            // The source tree only gets a drag-over handler. Its job is to stop nodes from being
            // dropped back onto the tree itself.
            DragDropManager.AddDragOverHandler(xTreeView2, OnDragOverTree, true);
            
            // The definition is read from SQL.xshd in the application base directory. If that file
            // is absent, the read throws and construction of the control fails.
            using (XmlTextReader reader = new XmlTextReader(AppDomain.CurrentDomain.BaseDirectory + "SQL.xshd"))
            {
                // With XmlResolver set to null, the reader does not fetch any external DTD or
                // entity that the file refers to.
                reader.XmlResolver = null;
                HighlightingLoader.LoadXshd(reader);
            }

        }
        private void Get_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Drag-over on xTreeView2. A payload that carries no tree drag options is shown with the
        /// Copy effect. A tree drag gets DropAction None, and UpdateDragVisual refreshes the drag
        /// cue so the tree visibly refuses to reorder its own nodes.
        /// </summary>
        private void OnDragOverTree(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }

            options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
            options.UpdateDragVisual();

            e.Handled = true;
        }

        private void Drop(object sender, System.Windows.DragEventArgs e)
        {
        }
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
        }
        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
        }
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
        /// Drag-over check for a first report slot. It follows the same steps as OnDragOver_Two but
        /// validates with IsDragPossible_ReportOne. It clears hasDropped first so that the next
        /// drop is processed, then stores its verdict in ViewModel.canDrag for the drop side to
        /// see.
        /// </summary>
        private void OnDragOver_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            // A payload without tree drag options is not validated; it is given the Move effect,
            // marked handled, and left to the drop handler.
            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            // Validation needs at least one dragged item and canDrag still true. In this class
            // canDrag is only written inside blocks like this one, so once a check stores false,
            // these handlers skip the check on later drag-over events.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ViewModel.canDrag)
            {
                try
                {

                    // Only the first dragged item decides. When that item is not a BIModel,
                    // canDrag keeps whatever value it had before.
                    object dragged = options.DraggedItems.FirstOrDefault();
                    if (dragged is BIModel model)
                    {
                        ViewModel.canDrag = IsDragPossible_ReportOne(dragged);
                    }


                    // On acceptance, IsDropPossible is set on the drag visual and the action
                    // becomes Move. If DragVisual is not a TreeViewDragVisual, the as-cast gives
                    // null and the exception from using it lands in the catch below, which shows
                    // the drop as refused.
                    if (ViewModel.canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ViewModel.canDrag;
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }
                    // A refusal logs message 0xBIV048 and returns before e.Handled is set. Because
                    // canDrag is now false, later drag-over events do not reach this log line
                    // again.
                    if (!ViewModel.canDrag)
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during validation shows the drop as impossible instead of
                    // letting it escape the drag operation.
                    options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }
        /// <summary>
        /// Loose hover-time check for slot one. With no first model on the plan it allows anything.
        /// Otherwise an item passes when either slot is still empty (Id 0) or its Mapping equals
        /// the Mapping of either slot. Example: slot one holds Id 12 with mapping M1 and slot two
        /// has Id 0, so an item with mapping M2 passes because slot two is empty. If slot two also
        /// held M1, that M2 item would be refused.
        /// </summary>
        private bool IsDragPossible_ReportOne(Object item)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            bool drang = true;
            if (ViewModel.Test_Plan.BIModel != null)
            {
                Selvivik.Entities.BIModel selectedtree_Item = (Selvivik.Entities.BIModel)item;
                if (ViewModel.Test_Plan.BIModel.Id == 0 || ViewModel.Test_Plan.BIModel.Mapping == selectedtree_Item.Mapping || ViewModel.Test_Plan.BIModelTwo.Id == 0 || ViewModel.Test_Plan.BIModelTwo.Mapping == selectedtree_Item.Mapping)
                {
                    drang = true;
                }
                else
                {
                    drang = false;
                }
            }
            return drang;
        }
        /// <summary>
        /// Drop into a first report slot. At most one drop per drag is handled, through hasDropped.
        /// The first item is checked again with the stricter IsDragPossible_ReportOne_Main, and if
        /// it passes, a clone of each BIModel in the payload goes to AddDataToControlReportOne in
        /// payload order.
        /// </summary>
        private void OnDrop_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // The latch is set before any early return, so even a drop without tree options,
                // or a rejected drop, uses up the latch.
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;

                // Without a view model or dragged items, nothing is added, but the event is still
                // marked handled.
                if (ViewModel != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    object draggedItem = options.DraggedItems.FirstOrDefault();
                    bool canReplace = false;
                    // canReplace stays false when the first item is not a BIModel. Such a payload
                    // adds nothing, even if later items are BIModels.
                    if (draggedItem is BIModel model)
                    {
                        canReplace = IsDragPossible_ReportOne_Main(draggedItem);
                    }
                    if (canReplace)
                    {
                        try
                        {

                            // Only the first item was validated, yet every BIModel in the payload
                            // is added. Each one is cloned, so the tree's own node object is not
                            // the one passed to the view model.
                            foreach (var cloneableObject in options.DraggedItems.AsEnumerable())
                            {
                                if (cloneableObject is BIModel)
                                {
                                    BIModel Element = ((BIModel)cloneableObject).Clone() as BIModel;
                                    ViewModel.AddDataToControlReportOne(Element);

                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            // If cloning or the view model throws, the items already added stay in
                            // place and only the drag visual is switched to refused.
                            options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                            options.UpdateDragVisual();
                        }
                    }
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Drop-time check for slot one. Unlike the hover check, it looks at slot one only: it
        /// accepts when slot one is empty (Id 0) or has the same Mapping. Example: slot one holds
        /// M1 and the dropped item is M2, so it returns false and logs message 0xBIV026 followed by
        /// M1. With no first model on the plan, every item passes.
        /// </summary>
        private bool IsDragPossible_ReportOne_Main(Object draggedItem)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            bool drang = true;
            if (ViewModel.Test_Plan.BIModel != null)
            {
                Selvivik.Entities.BIModel selectedtree_Item = (Selvivik.Entities.BIModel)draggedItem;
                if (ViewModel.Test_Plan.BIModel.Id == 0 || ViewModel.Test_Plan.BIModel.Mapping == selectedtree_Item.Mapping)
                {
                    drang = true;
                }
                else
                {
                    // The log write is handed to ApplicationDispatcher rather than written
                    // directly, while the method goes on to return false.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + ViewModel.Test_Plan.BIModel.Mapping);
                    });
                    drang = false;
                }
            }
            return drang;
        }
        /// <summary>
        /// Drag-over for BIReport_Two. It has the same flow as OnDragOver_One but is judged by
        /// IsDragPossible_ReportTwo. Hovering therefore accepts an item that fits either slot,
        /// while the drop itself, through IsDragPossible_ReportTwo_Main, checks slot two only.
        /// </summary>
        private void OnDragOver_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Clearing the latch here makes OnDrop_Two ready again for the coming drop.
            hasDropped = false;
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            // The same shared canDrag flag gates this check as in the other drag-over handlers. A
            // false verdict from any of the three areas therefore also skips the check here.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ViewModel.canDrag)
            {
                try
                {

                    object dragged = options.DraggedItems.FirstOrDefault();
                    if (dragged is BIModel model)
                    {
                        // A first item that is not a BIModel leaves canDrag unchanged. The visual
                        // then follows the flag's earlier value.
                        ViewModel.canDrag = IsDragPossible_ReportTwo(dragged);
                    }


                    // When allowed, the visual is marked as droppable and the action becomes Move.
                    // An unexpected visual type throws into the catch, which refuses the drop.
                    if (ViewModel.canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ViewModel.canDrag;
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }
                    if (!ViewModel.canDrag)
                    {
                        // The same refusal message code is used for both report slots and for the
                        // query area.
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while judging the hover ends as a visibly refused drop instead
                    // of an exception escaping the drag.
                    options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }
        /// <summary>
        /// Hover-time check for slot two, mirroring IsDragPossible_ReportOne with the slots
        /// swapped. It is guarded on slot two being present, and then any empty slot, or a Mapping
        /// match with either slot, allows the item. Example: with slot two at Id 0 any item passes;
        /// with slot two M1 and slot one M3, items mapped M1 or M3 pass and M2 is refused.
        /// </summary>
        private bool IsDragPossible_ReportTwo(Object item)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            bool drang = true;
            if (ViewModel.Test_Plan.BIModelTwo != null)
            {
                Selvivik.Entities.BIModel selectedtree_Item = (Selvivik.Entities.BIModel)item;
                if (ViewModel.Test_Plan.BIModelTwo.Id == 0 || ViewModel.Test_Plan.BIModelTwo.Mapping == selectedtree_Item.Mapping || ViewModel.Test_Plan.BIModel.Id == 0 || ViewModel.Test_Plan.BIModel.Mapping == selectedtree_Item.Mapping)
                {
                    drang = true;
                }
                else
                {
                    drang = false;
                }
            }
            return drang;
        }
        /// <summary>
        /// Drop-time check for slot two. The item must share slot two's Mapping unless slot two is
        /// empty; a mismatch logs 0xBIV026 with slot two's mapping and returns false. Even a
        /// matching item can be refused by the Tableau rule below, and with no second model on the
        /// plan every item passes.
        /// </summary>
        private bool IsDragPossible_ReportTwo_Main(Object item)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            bool drang = true;
            if (ViewModel.Test_Plan.BIModelTwo != null)
            {
                Selvivik.Entities.BIModel selectedtree_Item = (Selvivik.Entities.BIModel)item;
                if (ViewModel.Test_Plan.BIModelTwo.Id == 0 || ViewModel.Test_Plan.BIModelTwo.Mapping == selectedtree_Item.Mapping)
                {
                    // Rule for report-to-report plans whose slot one uses Tableau. A default
                    // format other than PDF refuses any item that is not a dashboard, and a PDF
                    // format refuses dashboards. ToUpper makes the format check case-insensitive.
                    // Example: format "pdf" with a report item passes, but the same format with a
                    // dashboard item is refused.
                    if (ViewModel.Test_Plan.Compare_Type == DataCompareTypes.ReportToReport && ViewModel.DataCompare_Model.DefaultFormat.ToUpper() != "PDF" && selectedtree_Item.ModelType != BIModelType.Dashboard && ViewModel.Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        drang = false;
                    }
                    else if (ViewModel.Test_Plan.Compare_Type == DataCompareTypes.ReportToReport && ViewModel.DataCompare_Model.DefaultFormat.ToUpper() == "PDF" && selectedtree_Item.ModelType == BIModelType.Dashboard && ViewModel.Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        drang = false;
                    }
                    else
                    {
                        // All other combinations are accepted, including other compare types and a
                        // slot one on another platform.
                        drang = true;
                    }
                }
                 
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + ViewModel.Test_Plan.BIModelTwo.Mapping);
                    });
                    drang = false;
                }
            }
            return drang;
        }
        /// <summary>
        /// Drop into BIReport_Two. It uses the same latch, payload and cloning steps as OnDrop_One,
        /// but validates with IsDragPossible_ReportTwo_Main and passes the clones to
        /// AddDataToControlReportTwo.
        /// </summary>
        private void OnDrop_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // The latch is set first, so a second drop event for the same drag returns without
                // doing anything.
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;

                if (ViewModel != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    object draggedItem = options.DraggedItems.FirstOrDefault();
                    bool canReplace = false;
                    // Only a BIModel as the first item can make canReplace true. Any other first
                    // item makes the drop a no-op that is still marked handled.
                    if (draggedItem is BIModel model)
                    {
                        canReplace = IsDragPossible_ReportTwo_Main(draggedItem);
                    }
                    if (canReplace)
                    {
                        try
                        {

                            // Every BIModel in the payload is cloned and added in order. Items of
                            // other types are skipped silently.
                            foreach (var cloneableObject in options.DraggedItems.AsEnumerable())
                            {
                                if (cloneableObject is BIModel)
                                {
                                    BIModel Element = ((BIModel)cloneableObject).Clone() as BIModel;
                                    ViewModel.AddDataToControlReportTwo(Element);

                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            // An exception part-way through keeps the earlier additions and only
                            // switches the drag visual to refused.
                            options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                            options.UpdateDragVisual();
                        }
                    }
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Drag-over for the query area DBQuery_one. Only a first item that is a DBModel is
        /// checked, against the plan's repository, through IsDragPossible_QueryTwo. It shares the
        /// canDrag flag and the hasDropped latch with the report handlers.
        /// </summary>
        private void OnDragOverDB_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Clearing the latch makes OnDropDB_Two ready for the next drop.
            hasDropped = false;
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            // As in the report handlers, the check only runs while canDrag is still true and at
            // least one item is dragged.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ViewModel.canDrag)
            {
                try
                {

                    object dragged = options.DraggedItems.FirstOrDefault();
                    // A BIModel or any other non-DBModel first item leaves canDrag as it was. The
                    // visual then shows that earlier verdict.
                    if (dragged is DBModel model)
                    {
                        ViewModel.canDrag = IsDragPossible_QueryTwo(dragged);
                    }

                    if (ViewModel.canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ViewModel.canDrag;
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }
                    if (!ViewModel.canDrag)
                    {
                        // A refused query drop logs the same message 0xBIV048 used by the report
                        // slots.
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception ex)
                {
                    options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }
        /// <summary>
        /// Query check. Both the plan's DBModel and the dragged item's Parent are cast to
        /// Repository. The item passes when the plan's repository has Id 0 or the two repository
        /// Names are equal, and everything passes when the plan has no DBModel. Example: a plan
        /// repository named Sales with Id 4 accepts a query whose parent repository is Sales and
        /// refuses one under Finance. A failing cast throws, and both callers run this check inside
        /// a try.
        /// </summary>
        private bool IsDragPossible_QueryTwo(Object item)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;
            bool drang = true;
            if (ViewModel.Test_Plan.DBModel != null)
            {
                Selvivik.Entities.DBModel selectedtree_Item = (Selvivik.Entities.DBModel)item;
                if (((Repository)ViewModel.Test_Plan.DBModel).Id == 0 || ((Repository)ViewModel.Test_Plan.DBModel).Name == ((Repository)selectedtree_Item.Parent).Name)
                {
                    drang = true;
                }
                else
                {
                    drang = false;
                }
            }
            return drang;
        }
        private void logoutRequest_Drop(object sender, System.Windows.DragEventArgs e)
        {
        }
        /// <summary>
        /// Drop handler for the database query area. It checks the first dragged DBModel against
        /// the plan's repository again at drop time.
        /// </summary>
        private void OnDropDB_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // The latch is set before the payload is inspected, so only the first drop event
                // of a drag is acted on.
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                TargetReportViewModel ViewModel = (TargetReportViewModel)DataSource;

                if (ViewModel != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {

                    try
                    {
                        object draggedItem = options.DraggedItems.FirstOrDefault();
                        // When the first item is not a DBModel, no repository check is made and
                        // the drop goes ahead. A DBModel from another repository ends the drop
                        // before the editor or the plan is changed.
                        if (draggedItem is DBModel && !IsDragPossible_QueryTwo(draggedItem))
                        {
                            e.Handled = true;
                            return;
                        }
                        // The DBQuery_Two editor is emptied before the new items are added. Any
                        // error while doing so is ignored, so the add still happens.
                        try
                        {
                            Selvivik.CommonControls.ViewModel.MvvmTextEditor editor = this.DBQuery_Two;
                            editor.Text = string.Empty;
                        }
                        catch
                        {
                        }
                        // Each DBModel in the payload is cloned and passed, in order, to
                        // AddDataToControlDBQueryOne. Other item types are skipped.
                        foreach (var cloneableObject in options.DraggedItems.AsEnumerable())
                        {
                            if (cloneableObject is DBModel)
                            {
                                DBModel Element = ((DBModel)cloneableObject).Clone() as DBModel;
                                ViewModel.AddDataToControlDBQueryOne(Element);

                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        // A failure after the editor was cleared leaves it empty and only marks
                        // the drag as refused.
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Typed access to DataContext. The getter gives null when the context is unset or is not
        /// an IViewModel, and the setter writes straight through to DataContext. The handlers in
        /// this class cast the result to TargetReportViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                return this.DataContext is IViewModel ? (IViewModel)this.DataContext : (IViewModel)null;
            }
            set
            {
                this.DataContext = (object)value;
            }
        }

        /// <summary>
        /// Prepares the view for a new plan. The query editor is emptied first, while the previous
        /// view model is still the DataContext, and then a new TargetReportViewModel replaces it.
        /// An error from the editor is swallowed, so it does not stop the replacement.
        /// </summary>
        public void InitializeViewSource()
        {
            try
            {
                Selvivik.CommonControls.ViewModel.MvvmTextEditor editor = this.DBQuery_Two;
                editor.Text = string.Empty;
            }
            catch
            {
            }
            TargetReportViewModel dataModel = new TargetReportViewModel();
            this.DataSource = (IViewModel)dataModel;
        }

        /// <summary>
        /// Stores the given progress step on the view model as CurrentStep_Mapping.
        /// RadTreeView_LoadOnDemand checks that step's IsSelected before it loads any BI node.
        /// Nothing happens when DataSource is null.
        /// </summary>
        public void SetCurrentStep(Selvivik.Entities.ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                TargetReportViewModel viewModel = (TargetReportViewModel)DataSource;
                viewModel.CurrentStep_Mapping = currentStep;
                object obj1 = currentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One);
                object obj2 = currentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two);
                object objREPC = currentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel);

            }
        }

        /// <summary>
        /// On each edit, copies the editor's ScriptText (not its Text) into
        /// DataCompare_Model.Target_Query, so the compare model carries the current query. The
        /// sender is expected to be an MvvmTextEditor; for any other sender, editor is null.
        /// </summary>
        private void DBQuery_Two_TextChanged(object sender, EventArgs e)
        {
            if (DataSource != null && DataSource != null)
            {
                TargetReportViewModel viewModel = (TargetReportViewModel)DataSource;
                MvvmTextEditor editor = sender as MvvmTextEditor;
                viewModel.DataCompare_Model.Target_Query = editor.ScriptText;

            }
        }

        private void loginRequest_Drop(object sender, System.Windows.DragEventArgs e)
        {

        }
        /// <summary>
        /// Lazy expansion of a BI tree node. The node's session is aligned with its parent, the
        /// session (or Power BI token) is checked and renewed if dead, and it is copied to the
        /// owning user node. Children are then fetched on a worker thread by platform, and finally
        /// the session is pushed up to the user and down through its subtree. As an async void
        /// handler, it catches and shows its own errors.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            TargetReportViewModel ViewModel = (TargetReportViewModel)DataContext;
            // Nothing is loaded unless the step in CurrentStep_Mapping, assigned by
            // SetCurrentStep, is currently selected.
            if (ViewModel.CurrentStep_Mapping.IsSelected)
            {
                RadTreeViewItem radTreeViewItem = (RadTreeViewItem)e.OriginalSource;

                try
                {
                    if (radTreeViewItem != null && radTreeViewItem.Item is BIModel)
                    {
                        BIModel model = (BIModel)radTreeViewItem.Item;

                        // A node under a non-root parent takes the parent's session when the
                        // parent's is at least as new. Example: parent time 200 and node time 150,
                        // so the node copies the parent's cookies, session id, wSession and time
                        // 200. When the node's time is newer, its own session fields are cleared
                        // instead, so the liveness check below starts from an empty session.
                        if (model.Parent != null && model.Parent.ModelType != BIModelType.Root)
                        {
                            if (model.Parent.CookieSession_CreatedTime >= model.CookieSession_CreatedTime)
                            {
                                model.Additional_cookie = model.Parent.Additional_cookie;
                                model.Cookie = model.Parent.Cookie;
                                model.CookieSession_CreatedTime = model.Parent.CookieSession_CreatedTime;
                                model.SessionId = model.Parent.SessionId;
                                model.wSession = model.Parent.wSession;

                            }
                            else
                            {
                                model.SessionId = string.Empty;
                                model.wSession = null;
                                model.Additional_cookie = null;
                                model.Cookie = null;
                            }

                        }
                        // Nodes of type None get neither a session nor children. They only reach
                        // the indicator reset and the session propagation further down.
                        if (model.ModelType != BIModelType.None)
                        {
                            try
                            {
                                // For each platform, if its service reports the session as dead,
                                // every session field is cleared and a new session id is created.
                                // The creation runs on the thread pool so the UI thread is not
                                // blocked while it is awaited.
                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    if (!BIServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        // The await returns to the UI synchronization context, so
                                        // the model and the tree item are touched on the UI thread
                                        // again afterwards.
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return BIServiceContext.Instance.CreateSessionId(model);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    if (!SAPBOServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return SAPBOServiceContext.Instance.CreateSessionId(model);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    if (!CognosServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return CognosServiceContext.Instance.CreateSessionId(model);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    // Tableau crosstab and value nodes need WebAPI access on the
                                    // connection. Without it, an alert asks for the connection's
                                    // SSO details, the loading indicator stops, and the method
                                    // ends before any session work.
                                    if (model.ModelType == BIModelType.CROSSTAB || model.ModelType == BIModelType.Value)
                                    {
                                        if (!model.APIAccess.Contains(API_ACCESSLEVEL.WebAPI))
                                        {
                                            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                                            {
                                                Content = new TextBlock()
                                                {
                                                    MaxWidth = 350,
                                                    TextWrapping = TextWrapping.Wrap,
                                                    Text = "Connection does not have access to WebApi, Edit the connection and update SSO details." + Environment.NewLine + " Refresh BI Connections if you have already saved SSO details.".ToString()
                                                },
                                                Header = "Alert",
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Debug, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                            radTreeViewItem.IsLoadingOnDemand = false;
                                            return;
                                        }
                                    }

                                    // Other Tableau nodes, and crosstab or value nodes that have
                                    // WebAPI access, go through the usual dead-session renewal,
                                    // using the site-aware creation call.
                                    if (!TableauServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return TableauServiceContext.Instance.CreateSessionIdwithSite(model, false);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    if (!BIPublisherServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return BIPublisherServiceContext.Instance.CreateSessionId(model);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    if (!MicroStrategyServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task<string>.Run(() =>
                                        {
                                            return MicroStrategyServiceContext.Instance.CreateSessionId(model);
                                        });
                                    }

                                }
                                else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    // Power BI keeps an access token instead of a session id. Only
                                    // the token is renewed here, and the cookie and session fields
                                    // are left as they are.
                                    if (!PowerBIServiceContext.Instance.IsTokenAlive(model))
                                    {
                                        // The token call is itself asynchronous. The lambda awaits
                                        // it on the thread pool, and the outer await unwraps the
                                        // resulting string.
                                        model.AccessToken = await Task<string>.Run(async () =>
                                        {
                                            return await PowerBIServiceContext.Instance.Get_Token(model);
                                        });
                                    }

                                }

                                // An empty SessionId after the renewal step means no session could
                                // be obtained. Message 0xBIV065 is shown and logged, the indicator
                                // stops and loading ends. Power BI is judged on AccessToken in the
                                // next block.
                                if (string.IsNullOrEmpty(model.SessionId) && model.BI_Type.softwareType != BISoftware.POWER_BI)
                                {
                                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                    radTreeViewItem.IsLoadingOnDemand = false;
                                    return;
                                }
                                // For Power BI, an empty token leads to the same message and the
                                // same early exit.
                                if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                    radTreeViewItem.IsLoadingOnDemand = false;
                                    return;
                                }
                                // GetBIModelUser finds the nearest User node, or the node itself.
                                // For every platform but Power BI, that user takes the node's
                                // current session, so other nodes under the same user start from
                                // it.
                                BIModel user = GetBIModelUser(model);
                                if (model.BI_Type.softwareType != BISoftware.POWER_BI)
                                {
                                    user.Additional_cookie = model.Additional_cookie;
                                    user.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    user.wSession = model.wSession;
                                    user.SessionId = model.SessionId;
                                }
                                // For OBIEE, the user's cookies are rebuilt with the CommonTimeOut
                                // setting. When that value is not an integer, TryParse leaves the
                                // timeout at 0.
                                if (user != null && user.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    int timeout = 0;
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeout);

                                    List<BIModel> biModelList = new List<BIModel>();
                                    biModelList.Add(user);
                                    // CreateUsersCookie takes a list, so the single user is
                                    // wrapped in a one-element list.
                                    await Cookie_Container.CreateUsersCookie(biModelList, timeout);
                                }

                                List<BIModel> biModels = new List<BIModel>();

                                if (model.ModelType != BIModelType.None)
                                {
                                    // Power BI dashboards fetch their children using the view
                                    // model's Target_UserandRoles. The results are appended to the
                                    // node's existing children, and HasChildren then follows the
                                    // resulting count.
                                    if (model.ModelType == BIModelType.Dashboard && model.BI_Type.softwareType == BISoftware.POWER_BI)
                                    {
                                        string datasetId = string.Empty;

                                        if (model.ModelType.Equals(BIModelType.Visual) || model.ModelType.Equals(BIModelType.PaginatedReportVisual))
                                        {
                                            datasetId = model.Parent.DataSetId;
                                        }
                                        biModels = await Task.Run(() =>
                                        {
                                            return PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, ViewModel.Target_UserandRoles);
                                        });
                                        // An empty or null result adds nothing. HasChildren then
                                        // reflects only children the node already had.
                                        if (biModels != null && biModels.Count > 0)
                                        {
                                            if (model.Children == null)
                                            {
                                                model.Children = new BIModelCollection();

                                            }
                                            biModels.ForEach(r =>
                                            {
                                                model.Children.AddItem(r);

                                            });

                                        }

                                        if (model.Children.Count > 0)
                                        {
                                            model.HasChildren = true;
                                        }
                                        else
                                        {
                                            model.HasChildren = false;
                                        }

                                    }
                                    else
                                    {
                                        // Outside the Power BI dashboard case, only nodes that are
                                        // not None, Dashboard or Report are expanded. Reports, and
                                        // dashboards on other platforms, fetch nothing here.
                                        if (model.ModelType != BIModelType.None && model.ModelType != BIModelType.Dashboard && model.ModelType != BIModelType.Report)
                                        {
                                            // Dashboard is already excluded above, so only
                                            // Document nodes enter this branch. For OBIEE and
                                            // BusinessObjects, the service's
                                            // ExtractDashboardReportList runs on the model; other
                                            // platforms do nothing. HasChildren is not updated in
                                            // this branch.
                                            if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.Document)
                                            {
                                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                                {
                                                    await Task.Run(() =>
                                                    {
                                                        BIServiceContext.Instance.ExtractDashboardReportList(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                                {
                                                    await Task.Run(() =>
                                                    {
                                                        SAPBOServiceContext.Instance.ExtractDashboardReportList(model);

                                                    });
                                                }
                                            }
                                            else
                                            {
                                                // Every other node type fetches its children from
                                                // its platform's service on the thread pool. A
                                                // platform not listed here leaves biModels empty.
                                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        return BIServiceContext.Instance.GetBIModelChildren(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        return SAPBOServiceContext.Instance.GetBIModelChildren(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        return CognosServiceContext.Instance.GetBIModelChildren(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        // Tableau children are requested with an empty
                                                        // string as the second argument.
                                                        return TableauServiceContext.Instance.GetBIModelChildren(model, "");

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        return BIPublisherServiceContext.Instance.GetBIModelChildren(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                                {
                                                    biModels = await Task<List<BIModel>>.Run(() =>
                                                    {
                                                        return MicroStrategyServiceContext.Instance.GetBIModelChildren(model);

                                                    });
                                                }
                                                else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                                {
                                                    string datasetId = string.Empty;

                                                    // A Power BI visual uses the dataset id of its
                                                    // parent. Other Power BI nodes pass an empty id.
                                                    if (((object)model.ModelType).Equals(BIModelType.Visual))
                                                    {
                                                        datasetId = model.Parent.DataSetId;
                                                    }
                                                    biModels = await Task.Run(() =>
                                                    {
                                                        return PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, ViewModel.Target_UserandRoles);

                                                    });
                                                }

                                                // Fetched children are appended with AddItem to
                                                // whatever Children already holds. HasChildren is
                                                // then set from whether the collection is non-empty.
                                                if (biModels != null && biModels.Count > 0)
                                                {
                                                    if (model.Children == null)
                                                    {
                                                        model.Children = new BIModelCollection();

                                                    }
                                                    biModels.ForEach(r =>
                                                    {
                                                        model.Children.AddItem(r);

                                                    });

                                                }
                                                if (model.Children.Count > 0)
                                                {
                                                    model.HasChildren = true;
                                                }
                                                else
                                                {
                                                    model.HasChildren = false;
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                // Errors from session or child loading are only logged. Execution
                                // continues, so the indicator is still reset and the session is
                                // still propagated.
                                Logger4Net.WriteException(ex);

                            }
                            // A node that ended with no children turns off its loading indicator
                            // here.
                            if (model.Children == null || model.Children.Count == 0)
                            {
                                radTreeViewItem.IsLoadingOnDemand = false;

                            }
                            // The walk goes up to the first ancestor that is a User node with the
                            // same Mapping. If that user's session time is not newer than the node
                            // directly below it on the path, the user takes this node's session.
                            // Example: user time 100 and child time 200, so the user gets this
                            // node's cookies, session id and time 200.
                            BIModel updateModel = model;

                            BIModel parentModel = model;
                            while (updateModel.Parent != null)
                            {
                                if (updateModel.Parent.Mapping == model.Mapping && updateModel.Parent.ModelType == BIModelType.User)
                                {
                                    if (updateModel.Parent.CookieSession_CreatedTime <= updateModel.CookieSession_CreatedTime)
                                    {
                                        updateModel.Parent.Additional_cookie = model.Additional_cookie;
                                        updateModel.Parent.Cookie = model.Cookie;
                                        updateModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                        updateModel.Parent.SessionId = model.SessionId;
                                        updateModel.Parent.wSession = model.wSession;
                                    }
                                    // parentModel stays the expanded node itself when no matching
                                    // user is found on the path.
                                    parentModel = updateModel.Parent;
                                    break;
                                }
                                else
                                {
                                    updateModel = updateModel.Parent;
                                }

                            }
                            // From that user, or from the node when no user matched,
                            // ChildRecursive spreads the newest session through all descendants.
                            if (parentModel.Children != null)
                            {
                                ChildRecursive(parentModel);
                            }

                        }


                    }
                }
                catch (Exception ex)
                {
                    // Any other failure stops the loading indicator, shows the exception message
                    // in an alert, and then logs it.
                    radTreeViewItem.IsLoadingOnDemand = false;
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);

                }
            }
        }
        /// <summary>
        /// Depth-first push of a session down the subtree. A child whose session time is strictly
        /// older than its parent's takes the parent's cookies, session id, wSession and time; a
        /// child with an equal or newer time keeps its own. The recursion continues into every
        /// non-null child either way. Example: parent 200 and child 150, so the child becomes 200;
        /// a grandchild at 180 is now older than 200 and is updated too.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            // Children is never null: its getter creates an empty collection when none is set.
            foreach (BIModel model in parent.Children)
            {
                if (model != null)
                {
                    if (model.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        model.Additional_cookie = parent.Additional_cookie;
                        model.Cookie = parent.Cookie;
                        model.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        model.SessionId = parent.SessionId;
                        model.wSession = parent.wSession;

                    }
                    ChildRecursive(model);
                }
            }
        }
        /// <summary>
        /// Returns the node itself when it is a User. Otherwise it recurses up Parent to the
        /// nearest User, and returns null when the root is reached without finding one.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel user = null;

            if (model.ModelType == BIModelType.User)
            {
                user = model;
            }
            else if (model.Parent != null)
            {
                user = GetBIModelUser(model.Parent);
            }
            return user;
        }
        /// <summary>
        /// Lazy expansion for database tree nodes. Children come from TreeModelData on a worker
        /// thread and are appended to the node's collection. Unlike the BI handler, there is no
        /// session step and no step-selection check.
        /// </summary>
        private async void RadTreeView_DB_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem radTreeViewItem = (RadTreeViewItem)e.OriginalSource;

            try
            {
                if (radTreeViewItem != null && radTreeViewItem.Item is DBModel)
                {
                    DBModel model = (DBModel)radTreeViewItem.Item;
                    bool loadFailed = false;
                    try
                    {
                        // None and ETLConnection nodes are never expanded. They fall straight
                        // through to the no-children check below.
                        if (model.ModelType != BIModelType.None && model.ModelType != BIModelType.None && model.ModelType != BIModelType.ETLConnection)
                        {
                            List<DBModel> biModels = new List<DBModel>();
                            biModels = await Task<List<DBModel>>.Run(() =>
                            {
                                return TreeModelData.Instance.GetDBModelChildren(model);
                            });
                            // A null or empty result adds nothing. HasChildren then depends only
                            // on children that were already present.
                            if (biModels != null && biModels.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new DBModelCollection();

                                }
                                biModels.ForEach(r =>
                                {
                                    model.Children.Add(r);

                                });

                            }
                            if (model.Children.Count > 0)
                            {
                                model.HasChildren = true;
                            }
                            else
                            {
                                model.HasChildren = false;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        // On failure HasChildren is forced to true and loadFailed is set, so the
                        // node keeps its expander and load-on-demand stays enabled for another
                        // try.
                        model.HasChildren = true;
                        loadFailed = true;
                    }
                    // A node that has no children stops loading; unless its load failed it also
                    // turns off load-on-demand, so it is never queried again.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        radTreeViewItem.IsLoadingOnDemand = false;
                        if (!loadFailed)
                        {
                            radTreeViewItem.IsLoadOnDemandEnabled = false;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try stop the indicator and are shown in an alert with
                // the exception text, then logged.
                radTreeViewItem.IsLoadingOnDemand = false;
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);

            }

        }
        /// <summary>
        /// Context-menu dispatcher for BI tree nodes. The clicked menu item's Name selects the
        /// action, and the clicked tree item's data, cast to BIModel, is the target. A failed cast
        /// or any error inside an action is logged and swallowed.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem clickedItem = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {

                // e.Source is the clicked menu element, so its Name must match one of the case
                // labels exactly; any other name does nothing.
                string tag = ((Control)e.Source).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel menu = (BIModel)clickedItem.Item;
                    switch (tag)
                    {
                        case "AddBIConnection":
                            {
                                // Navigation has two steps. The shell is first sent Home with
                                // Navigate set to BIConnections, and then the BI connections
                                // screen is asked to open a new, empty connection.
                                ProgressBarItem p = new ProgressBarItem() { Text = "Home" };
                                p.Parameters.SetParameterValue("Navigate", "BIConnections");
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "Home", Data = p });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_NewConnection", Data = new BIModel() });

                                break;
                            }

                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    // The new entry copies only the name, URL, platform and model
                                    // type of the clicked node, plus its repository. It gets the
                                    // software types from LicenseModelData whose IsSelected is
                                    // true, and it carries no credentials or session data.
                                    BIModel newUser = new BIModel() { Name = model.Name, Url = model.Url, BI_Type = model.BI_Type, ModelType = model.ModelType };
                                    newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                    newUser.BI_Type = model.BI_Type;
                                    newUser.Repository = menu.Repository;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI Connections" };
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_New_User_Connection", Data = newUser });
                                }
                            }
                            break;
                        case "RefreshConnections":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                // The view model reloads the BI connection list.
                                viewModel.RefreshBIConnections();
                            }
                            break;
                        case "RefreshUser":
                            {
                                // The user is reloaded through TreeModelData, and then each
                                // child's Selenium driver pool is cleared. The pool key is Id and
                                // ActualUserName joined by an underscore; for example, Id 7 and
                                // name analyst give 7_analyst.
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "ResetConnection":
                            {
                                // The stored catalog is removed first, so the refresh that follows
                                // runs without it. The driver pools are then cleared as in
                                // RefreshUser.
                                TreeModelData.Instance.RemoveCatalogFromDatabase(menu);
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "RemoveUser":
                            {
                                // The confirmation text is logged at Error level whether or not
                                // the user confirms. The user is dropped only on a yes.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                if (result)
                                {
                                    TreeModelData.Instance.DropUser(menu);
                                }
                            }
                            break;
                        case "RemoveConnection":
                            {
                                // Same confirm-then-act pattern. On a yes, the connection is
                                // removed through the view model.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                if (result)
                                {
                                    TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                    viewModel.RemoveConnectionFromDatabase(menu);
                                }
                            }
                            break;
                        // EditUser, EditSite and EditConnection all open the same
                        // BI_EditConnection screen. The clicked node is passed both as a step
                        // parameter and as the event data.
                        case "EditUser":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", model);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = model });
                                }
                            }
                            break;
                        case "Export":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                // Export is delegated to the view model with the clicked node.
                                viewModel.Export_Connection(menu);
                            }
                            break;
                        case "EditSite":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "EditConnection":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "Reconnect":
                            {
                                // Reconnect and PurgeCache are not carried out here. They are
                                // raised as an Add event, with the node as sender and the menu tag
                                // and tree item attached, for a subscriber to act on.
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "PurgeCache":
                            {
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "AddToFavourites":
                            {
                                // Only selected items in xTreeView2 of type Report, Dashboard or
                                // AdhocReport take part. If the selection holds data other than
                                // BIModel, the cast throws and the outer catch logs it.
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    BIModel parent = menu;
                                    // Every ancestor that is a User with the same Mapping copies
                                    // its favourites id and list onto the clicked node. The walk
                                    // always runs to the root, so the highest such user is the one
                                    // whose values remain.
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    // favo starts from the clicked node's favourites and is the
                                    // list that gets serialized below.
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);
                                    // The selected items are merged only when the clicked node's
                                    // parent is a Universe. An item with the same Name and Paths
                                    // as an existing entry is not added again. For any other
                                    // parent, the list is saved as it was.
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record == null)
                                            {
                                                favo.Add(r_model);

                                            }
                                        });

                                    }

                                    // The list is stored as XML. A FavoruiteId of 0 means there is
                                    // no record yet, so SaveBIFavourites is used; any non-zero id
                                    // updates the existing record instead.
                                    string xnl = XmlHelper.Serialize(favo);
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        // The placeholder is built from menu after the save, so it
                                        // uses whatever FavoruiteId menu holds by then. It is
                                        // added to FavouritesCollection only when no entry with
                                        // that id exists.
                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    // The reload for this id happens before the walk below, which
                                    // looks up the favourite in FavouritesCollection by the same
                                    // id.
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    // Second walk, which stops at the first User ancestor with the
                                    // same Mapping. If no favourite with the id is found, it stops
                                    // without changing the tree.
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            // Each stored favourite is reparented to the node
                                            // directly below that user and takes the user's
                                            // session time. Its context menus are rebuilt through
                                            // the dispatcher, and a menu-building error is only
                                            // logged.
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;


                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            // The user then holds the reloaded id and list, so the
                                            // next favourites action on this user starts from
                                            // them.
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            // The user's child named Favorites gets its Children
                                            // replaced by the reloaded list. Without such a child,
                                            // the tree is left as it was.
                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;
                        // Same flow as AddToFavourites, except that under a Universe parent the
                        // matching entries are removed from the list before it is saved.
                        case "RemoveFavourites":
                            {
                                // As with adding, only selected Report, Dashboard and AdhocReport
                                // items are considered. With none selected, nothing is saved.
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    // The upward walk again copies the favourites id and list of
                                    // the highest matching User ancestor onto the clicked node.
                                    BIModel parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);

                                    // Removal only happens under a Universe parent. For other
                                    // parents, the unchanged list is saved again.
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            // The entry found by Name and Paths is removed.
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record != null)
                                            {
                                                favo.Remove(Fav_record);

                                            }
                                        });

                                    }


                                    // The possibly shortened list is serialized. A node with id 0
                                    // still gets a new record saved, together with a placeholder
                                    // in FavouritesCollection.
                                    string xnl = XmlHelper.Serialize(favo);
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    // Reloading by id refreshes the entry that the following walk
                                    // reads.
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    // The walk stops at the first matching User. The reloaded
                                    // favourites are reparented under the node below it and take
                                    // its session time, and the user's Favorites child shows the
                                    // result.
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            // With no child named Favorites under the user, the
                                            // stored data changes but the tree does not.
                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;


                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// A second dispatcher with the same cases and behaviour as treeContextMenu_ItemClick. Its
        /// favourites actions also read the selection of xTreeView2.
        /// </summary>
        private void treeContextMenu_ItemClick1(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem clickedItem = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {

                // The action is again chosen by the Name of the clicked menu element, and the
                // target is the tree item's BIModel.
                string tag = ((Control)e.Source).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel menu = (BIModel)clickedItem.Item;
                    switch (tag)
                    {
                        case "AddBIConnection":
                            {
                                // New connections are opened by sending the shell Home and then
                                // asking the BI connections screen for an empty BIModel.
                                ProgressBarItem p = new ProgressBarItem() { Text = "Home" };
                                p.Parameters.SetParameterValue("Navigate", "BIConnections");
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "Home", Data = p });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_NewConnection", Data = new BIModel() });

                                break;
                            }

                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    // The new user entry copies the connection's name, URL,
                                    // platform, model type and repository, but carries no
                                    // credentials.
                                    BIModel newUser = new BIModel() { Name = model.Name, Url = model.Url, BI_Type = model.BI_Type, ModelType = model.ModelType };
                                    newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                    newUser.BI_Type = model.BI_Type;
                                    newUser.Repository = menu.Repository;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI Connections" };
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_New_User_Connection", Data = newUser });
                                }
                            }
                            break;
                        case "RefreshConnections":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                viewModel.RefreshBIConnections();
                            }
                            break;
                        case "RefreshUser":
                            {
                                // After the user is refreshed, the driver pool named
                                // Id_ActualUserName is cleared for each child.
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "ResetConnection":
                            {
                                // The catalog is deleted before the refresh, then the child driver
                                // pools are cleared.
                                TreeModelData.Instance.RemoveCatalogFromDatabase(menu);
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "RemoveUser":
                            {
                                // The confirmation text is logged whatever the answer, and
                                // DropUser runs only when confirmed.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                if (result)
                                {
                                    TreeModelData.Instance.DropUser(menu);
                                }
                            }
                            break;
                        case "RemoveConnection":
                            {
                                // Connection removal goes through the view model, and only after
                                // confirmation.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                if (result)
                                {
                                    TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                    viewModel.RemoveConnectionFromDatabase(menu);
                                }
                            }
                            break;
                        case "EditUser":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", model);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = model });
                                }
                            }
                            break;
                        case "Export":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                viewModel.Export_Connection(menu);
                            }
                            break;
                        case "EditSite":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "EditConnection":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "Reconnect":
                            {
                                // The Add event carries the node, the menu tag and the tree item,
                                // so a subscriber can tell a reconnect from a cache purge.
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "PurgeCache":
                            {
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "AddToFavourites":
                            {
                                // The favourites action works on the selected reports, dashboards
                                // and ad-hoc reports of xTreeView2.
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    BIModel parent = menu;
                                    // Every matching User ancestor up to the root copies its id
                                    // and list onto the clicked node.
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);
                                    // New items are merged only under a Universe parent, and an
                                    // entry is matched on Name and Paths so it is not added twice.
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record == null)
                                            {
                                                favo.Add(r_model);

                                            }
                                        });

                                    }

                                    // An id of 0 creates the record and a placeholder entry;
                                    // otherwise the existing record is updated with the new XML.
                                    string xnl = XmlHelper.Serialize(favo);
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            // The reloaded favourite is looked up by the node's
                                            // id. A missing entry ends the walk with the tree
                                            // unchanged.
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                // Each favourite hangs under the node below the user
                                                // and takes the user's session time before its menus
                                                // are rebuilt on the dispatcher.
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;


                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            // Only a child named Favorites under the user receives
                                            // the reloaded list.
                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;
                        case "RemoveFavourites":
                            {
                                // Removal uses the same selection filter as adding.
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    BIModel parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);

                                    // Entries matching a selected item by Name and Paths are
                                    // removed, but only under a Universe parent.
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record != null)
                                            {
                                                favo.Remove(Fav_record);

                                            }
                                        });

                                    }


                                    // The resulting list is saved as new or as an update depending
                                    // on whether FavoruiteId is 0, and is then reloaded by id.
                                    string xnl = XmlHelper.Serialize(favo);
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        // The first matching User ancestor and its Favorites child
                                        // receive the reloaded list, after which the walk stops.
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;


                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// A third dispatcher with the same cases and behaviour as treeContextMenu_ItemClick, again
        /// casting the clicked item to BIModel and logging any error.
        /// </summary>
        private void treeContextMenu_ItemClick2(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem clickedItem = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {

                // The Name of the clicked menu element selects the case; unknown names fall
                // through and do nothing.
                string tag = ((Control)e.Source).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel menu = (BIModel)clickedItem.Item;
                    switch (tag)
                    {
                        case "AddBIConnection":
                            {
                                ProgressBarItem p = new ProgressBarItem() { Text = "Home" };
                                p.Parameters.SetParameterValue("Navigate", "BIConnections");
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "Home", Data = p });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_NewConnection", Data = new BIModel() });

                                break;
                            }

                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    // Only descriptive fields, the repository and the software
                                    // types with IsSelected true are copied into the new user
                                    // entry.
                                    BIModel newUser = new BIModel() { Name = model.Name, Url = model.Url, BI_Type = model.BI_Type, ModelType = model.ModelType };
                                    newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                    newUser.BI_Type = model.BI_Type;
                                    newUser.Repository = menu.Repository;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI Connections" };
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_New_User_Connection", Data = newUser });
                                }
                            }
                            break;
                        case "RefreshConnections":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                viewModel.RefreshBIConnections();
                            }
                            break;
                        case "RefreshUser":
                            {
                                // The refresh runs first, then each child's Id_ActualUserName
                                // driver pool is cleared.
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "ResetConnection":
                            {
                                // Reset deletes the stored catalog before the refresh and the pool
                                // clean-up.
                                TreeModelData.Instance.RemoveCatalogFromDatabase(menu);
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (BIModel children in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                                }
                            }
                            break;
                        case "RemoveUser":
                            {
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                if (result)
                                {
                                    TreeModelData.Instance.DropUser(menu);
                                }
                            }
                            break;
                        case "RemoveConnection":
                            {
                                // The confirmation is logged at Error level, and the view model
                                // removes the connection only on a yes.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                if (result)
                                {
                                    TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                    viewModel.RemoveConnectionFromDatabase(menu);
                                }
                            }
                            break;
                        case "EditUser":
                            {
                                if (menu != null)
                                {
                                    BIModel model = menu;
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", model);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = model });
                                }
                            }
                            break;
                        case "Export":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                viewModel.Export_Connection(menu);
                            }
                            break;
                        case "EditSite":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "EditConnection":
                            {
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    p.Parameters.SetParameterValue("BI_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "Reconnect":
                            {
                                // Reconnect and PurgeCache are both raised as Add events carrying
                                // the tag, so the subscriber decides what to do.
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "PurgeCache":
                            {
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = tag, RadItem = clickedItem });
                            }
                            break;
                        case "AddToFavourites":
                            {
                                // Only Report, Dashboard and AdhocReport items from the xTreeView2
                                // selection are saved as favourites.
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    BIModel parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        // The highest User ancestor with the same Mapping supplies
                                        // the favourites id and list.
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            // Within a Universe, a selected item is added unless
                                            // an entry with the same Name and Paths already
                                            // exists.
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record == null)
                                            {
                                                favo.Add(r_model);

                                            }
                                        });

                                    }

                                    string xnl = XmlHelper.Serialize(favo);
                                    // FavoruiteId 0 leads to a new record and a placeholder; any
                                    // other id updates the stored XML.
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            // The reloaded entry for the id is required. Without
                                            // it, the walk ends and the tree keeps its old
                                            // favourites.
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                // Reparenting under the node below the user, plus
                                                // the user's session time, lets the favourites reuse
                                                // that user's session.
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;


                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            // The user's Favorites child is refreshed with the
                                            // reloaded list, if that child exists.
                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;
                        case "RemoveFavourites":
                            {
                                List<BIModel> ObjectList = xTreeView2.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == Selvivik.Entities.BIModelType.Report || r.ModelType == Selvivik.Entities.BIModelType.Dashboard || r.ModelType == Selvivik.Entities.BIModelType.AdhocReport).ToList();
                                if (ObjectList.Count > 0)
                                {
                                    BIModelCollection Parent = new BIModelCollection(ObjectList);
                                    BIModel parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            menu.FavoruiteId = parent.Parent.FavoruiteId;
                                            menu.Favourites = parent.Parent.Favourites;

                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);

                                    // Under a Universe parent, the matched entries are taken out
                                    // before saving; elsewhere the list is saved as it was.
                                    if ((menu.Parent != null && menu.Parent.ModelType == BIModelType.Universe))
                                    {
                                        List<BIModel> ObjectParentList = Parent.ToList();
                                        ObjectParentList.ForEach(r =>
                                        {
                                            BIModel r_model = r;
                                            BIModel Fav_record = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (Fav_record != null)
                                            {
                                                favo.Remove(Fav_record);

                                            }
                                        });

                                    }


                                    // The list is serialized and then stored as new or updated
                                    // according to FavoruiteId.
                                    string xnl = XmlHelper.Serialize(favo);
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);

                                        BIFavourite ElementNew = new BIFavourite();
                                        ElementNew.Fav_Id = menu.FavoruiteId;
                                        ElementNew.BI_Conn_Id = menu.Id;
                                        ElementNew.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                        ElementNew.Fav_Collection = new BIModelCollection();

                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(ElementNew);

                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xnl);
                                    }
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    parent = menu;
                                    while (parent.Parent is not null)
                                    {
                                        if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                        {
                                            // The walk stops at the first matching user whether or
                                            // not the favourite is found.
                                            BIFavourite fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav == null)
                                            {
                                                break;
                                            }
                                            List<BIModel> Object = fav.Fav_Collection.ToList();
                                            Object.ForEach(r =>
                                            {
                                                r.Parent = parent;
                                                r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    try
                                                    {
                                                        r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                        r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger4Net.WriteException(ex);
                                                    }
                                                });

                                            });
                                            parent.Parent.FavoruiteId = fav.Fav_Id;
                                            parent.Parent.Favourites = fav.Fav_Collection;

                                            BIModel model = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                            if (model == null)
                                            {
                                                break;
                                            }
                                            model.Children = (Selvivik.Entities.BIModelCollection)fav.Fav_Collection;
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                            }
                            break;


                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void TextBlock_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }
        /// <summary>
        /// Context menu for database tree nodes. The tree item is cast to DBModel, and the clicked
        /// menu element's Name chooses the action. Errors are logged and swallowed.
        /// </summary>
        private void treeContextMenu_DB_ItemClick(object sender, RadRoutedEventArgs e)
        {

            RadTreeViewItem clickedItem = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {

                string tag = ((Control)e.Source).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    DBModel menu = (DBModel)clickedItem.Item;
                    switch (tag)
                    {
                        case "AddDBConnection":
                            {

                                // Like AddBIConnection: the shell goes Home with Navigate set to
                                // DBConnections, and then the DB connections screen is asked for a
                                // new, empty DBModel.
                                ProgressBarItem p = new ProgressBarItem() { Text = "Home" };
                                p.Parameters.SetParameterValue("Navigate", "DBConnections");
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "Home", Data = p });
                                EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs() { Name = "DB_NewConnection", Data = new DBModel() });
                                break;
                            }
                        case "EditDBConnection":
                            {
                                // The node is set enabled before its edit screen opens. It is
                                // passed both as the step parameter and as the event data.
                                menu.IsEnabled = true;
                                if (menu != null)
                                {
                                    ProgressBarItem p = new ProgressBarItem() { Text = "DB_EditConnection" };
                                    p.Parameters.SetParameterValue("DB_EditConnection", menu);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "DB Connections", Data = p });
                                    EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs() { Name = "DB_EditConnection", Data = menu });
                                }
                            }
                            break;
                        case "RemoveDBConnection":
                            {
                                // Unlike the BI removal cases, a declined confirmation returns at
                                // once. The confirmation text is still logged first.
                                bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                if (!result)
                                {
                                    return;
                                }
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                viewModel.RemoveDBConnectionFromDatabase(menu);
                            }
                            break;
                        case "RefreshDBConnections":
                            {
                                TargetReportViewModel viewModel = (TargetReportViewModel)DataContext;
                                // The view model reloads the database connection list.
                                viewModel.RefreshDBConnections();
                            }
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void treeDBContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem clickedItem = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();

        }

        /// <summary>
        /// The BIModel comes from the clicked RadButton's CommandParameter and is passed to the
        /// view model's CaptureConnectionCommand. Any failure, including a sender that is not a
        /// RadButton, is only logged.
        /// </summary>
        private void capture_img_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                TargetReportViewModel ViewModel = (TargetReportViewModel)DataContext;
                BIModel model = (BIModel)(sender as Telerik.Windows.Controls.RadButton).CommandParameter;
                ViewModel.CaptureConnectionCommand.Execute(model);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Button form of ResetConnection. The stored catalog of the button's BIModel is deleted,
        /// the user is refreshed, and each child's Selenium driver pool, keyed Id_ActualUserName,
        /// is cleared.
        /// </summary>
        private void RefreshCatalog_TableauClick(object sender, RoutedEventArgs e)
        {
            try
            {
                RadButton btn = sender as RadButton;
                BIModel model = (BIModel)btn.CommandParameter;
                TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                TreeModelData.Instance.RefershUser(model);
                foreach (BIModel children in model.Children)
                {
                    SeleniumDriverPoolManager.Instance.ClearPool($"{children.Id}_{children.ActualUserName}");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
