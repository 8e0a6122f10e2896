/*
 * Code-behind for a WPF control that lets a user drag nodes from Telerik tree views of BI and
 * database connections onto report panels, and manage those trees through context menus. Panel
 * drag-over handlers test the first dragged node against the test plan's chosen models and store
 * the verdict in the view model's shared canDrag flag. Drop handlers test again, clone each node
 * and pass the clones to the view model, with the hasDropped field making sure a drag is handled
 * only once. Load-on-demand handlers renew sessions or tokens for each BI software before fetching
 * child nodes, then spread the newest session through the tree. DataSource wraps DataContext, and
 * nearly every handler casts it to ReportViewModel.
 */
using Selvivik.Common.Controls;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Threading.Tasks;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for SourceReport.xaml
    /// </summary>
    public partial class SourceReport : UserControl, IView
    {

        /// <summary>
        /// Guard shared by the panel drag-over and drop handlers. Each of the three panel drag-over
        /// handlers sets it to false. Each drop handler runs only while it is false and sets it to
        /// true at once. After one drop has been taken, further drop events are ignored until a
        /// drag-over runs again.
        /// </summary>
        bool _hasDropped;

        /// <summary>
        /// Wires the drag handlers, sets up the PDF viewer and loads the SQL highlighting
        /// definition. InitializeComponent has to run first because BIReport_One, pdfViewer and
        /// xTreeView1 are the elements it creates from the XAML. Before that call those fields are
        /// null.
        /// </summary>
        public SourceReport()
        {
            InitializeComponent();
      
            // The third argument, true, subscribes to events that are already marked handled. The
            // panel still sees drag-over and drop events that a control nested inside it has
            // consumed.
            DragDropManager.AddDragOverHandler(BIReport_One, OnDragOver_One, true);
            DragDropManager.AddDropHandler(BIReport_One, OnDrop_One, true);

            // ReadAllAtOnce makes the viewer parse the whole PDF when it loads, not page by page
            // on demand. Pan mode makes mouse drags scroll the document and not select content.
            pdfViewer.DefaultFormatProviderSettings = Telerik.Windows.Documents.Fixed.FormatProviders.FormatProviderSettings.ReadAllAtOnce;
            pdfViewer.Mode = Telerik.Windows.Documents.Fixed.UI.FixedDocumentViewerMode.Pan; 

            // The tree gets only a drag-over handler. OnDragOverTree sets tree-to-tree drags to
            // DropAction.None, so nodes cannot be rearranged inside the tree itself.
            DragDropManager.AddDragOverHandler(xTreeView1, OnDragOverTree, true);

            // The file name is joined to the application base directory, so SQL.xshd must sit next
            // to the executable. The read happens during construction, so a missing or malformed
            // file throws out of the constructor. The using block still disposes the reader when
            // that happens.
            using (XmlTextReader reader = new XmlTextReader(System.AppDomain.CurrentDomain.BaseDirectory + "SQL.xshd"))
            {
                HighlightingLoader.LoadXshd(reader);
            }           
        }

        /// <summary>
        /// Opens a PDFSelection window on the source PDF bytes and the current source coordinates.
        /// When the window closes, it writes one of three results back to DataCompare_Model. A save
        /// takes the window's new coordinates and viewport. A reset empties both strings. Any other
        /// close writes back the values read before the window opened. Exceptions raised while the
        /// delegate runs synchronously are logged and not rethrown.
        /// </summary>
        private void Get_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataSource != null && DataSource != null)
                {           
                    // All dialog work runs inside the delegate passed to
                    // ApplicationDispatcher.Instance.Dispatch, so the window is created where that
                    // dispatcher runs it.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        ReportViewModel vm = (ReportViewModel)DataSource;
                        // Snapshot of the current values. coordinate and viewport also serve as
                        // the fallback that the Closed handler writes back when the window closes
                        // neither saved nor reset. The viewport string is stored in
                        // Target_Coordinates, as the save branch shows.
                        byte[] data = vm.DataCompare_Model.Source_Data;
                        string coordinate = vm.DataCompare_Model.Source_Coordinates;
                        string viewport = vm.DataCompare_Model.Target_Coordinates;

                        if (vm.DataCompare_Model != null)
                        {                          
                            // The window receives the raw PDF bytes and the existing source
                            // coordinate string. Header, owner, centred start position and fixed
                            // size are set before it is shown.
                            PDFSelection _parametersView = new PDFSelection(data, coordinate);
                            _parametersView.Header = "Select areas on pdf";
                            _parametersView.Owner = Application.Current.MainWindow;
                            _parametersView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            _parametersView.ResizeMode = ResizeMode.NoResize;

                            // Subscribed before the window is shown, so the write-back happens
                            // however the window is closed. The lambda captures coordinate and
                            // viewport by reference, so the else branch sees the pre-dialog
                            // snapshot unless the save branch has replaced it.
                            _parametersView.Closed += (s, f) =>
                            {
                                if (_parametersView.save_coordinates)
                                {
                                    // GetCoordintes is called before Source_Coordinates and
                                    // ViewPort are read. The two values are then copied into the
                                    // model as a pair.
                                    _parametersView.GetCoordintes();

                                    coordinate = _parametersView.Source_Coordinates;
                                    viewport = _parametersView.ViewPort;
                                    vm.DataCompare_Model.Source_Coordinates = coordinate;
                                    vm.DataCompare_Model.Target_Coordinates = viewport;
                                }
                                else
                                {
                                    if(_parametersView.is_reset)
                                    {
                                        vm.DataCompare_Model.Source_Coordinates = string.Empty;
                                        vm.DataCompare_Model.Target_Coordinates = string.Empty;
                                    }
                                    else
                                    {
                                        vm.DataCompare_Model.Source_Coordinates = coordinate;
                                        vm.DataCompare_Model.Target_Coordinates = viewport;
                                    }
                                }
                                
                            };

                            // The Closed handler above performs the model update, not code after
                            // this call.
                            _parametersView.ShowDialog();
                        }                                                                        
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Drag-over handler for the tree itself. A payload without TreeViewDragDropOptions,
        /// meaning a drag that did not start in a RadTreeView, is allowed as Copy. A tree drag gets
        /// DropAction.None with a refreshed drag visual, so the tree rejects its own nodes. The
        /// event is marked handled in both cases.
        /// </summary>
        private void OnDragOverTree(object sender, DragEventArgs e)
        {
    
            // RadTreeView attaches TreeViewDragDropOptions to the drags it starts, stored under
            // TreeViewDragDropOptions.Key. For any other payload the as-cast gives null.
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }

            options.DropAction = DropAction.None;
            options.UpdateDragVisual();

            e.Handled = true;
        }

        void Drop(object sender, System.Windows.DragEventArgs e)
        {
            
        }
        
        private void OnDrop(object sender, DragEventArgs e)
        {

        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {           
        }

        /// <summary>
        /// Public access to the shared _hasDropped guard. The drag-over and drop handlers below
        /// read and write it.
        /// </summary>
        public bool hasDropped
        {
            get { return _hasDropped; }
            set { _hasDropped = value; }
        }

        /// <summary>
        /// Drag-over for the first report panel. It clears hasDropped, lets non-tree payloads
        /// through as Move, then tests the first dragged node with IsDragPossible_ReportOne. The
        /// verdict goes into the view model's canDrag flag, and the tree's drag visual and
        /// DropAction are updated from it. On refusal it logs message 0xBIV048 and returns without
        /// marking the event handled.
        /// </summary>
        private void OnDragOver_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;

            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            // The test runs only while vm.canDrag is already true. After one refusal the flag
            // stays false, and later drag-over events skip this block entirely until other
            // view-model code sets it back to true. Because canDrag is shared with OnDragOver_Two
            // and OnDragOverDB_Two, a refusal on one panel also stops the tests on the others.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ((ReportViewModel)DataSource).canDrag)
            {
                try
                {
                    // Only the first dragged node decides for the whole selection. If that node is
                    // not a BIModel, canDrag keeps its current value, which is true inside this
                    // block, so the drop is shown as possible.
                    var dragitem = options.DraggedItems.FirstOrDefault();

                    if (dragitem is BIModel)
                    {
                        ((ReportViewModel)DataSource).canDrag = IsDragPossible_ReportOne(dragitem);
                    }

                    // IsDropPossible is set only on the accepting path. The refusing path relies
                    // on DropAction.None alone. UpdateDragVisual must follow each change so the
                    // cursor visual reflects it.
                    if (((ReportViewModel)DataSource).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ((ReportViewModel)DataSource).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }

                    if (!((ReportViewModel)DataSource).canDrag)
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any failure in the block falls back to DropAction.None, for example a
                    // DragVisual that is not a TreeViewDragVisual, which turns the as-cast into
                    // null. The event is then marked handled below.
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Lenient drag-over test for panel one. It returns true when the plan has no BIModel.
        /// Otherwise it returns true when either of the plan's two model slots is empty (Id 0) or
        /// has the dragged node's Mapping. Example: slot one has Id 5 and Mapping "A", slot two has
        /// Id 0, so any mapping passes because slot two is free. With slot one "A", slot two "B"
        /// and a dragged node "C", it returns false.
        /// </summary>
        private bool IsDragPossible_ReportOne(object item)
        {
            bool canDrag = true;
            if (((ReportViewModel)DataSource).Test_Plan.BIModel != null)
            {
                var draggedItem = (BIModel)item;
                if (((ReportViewModel)DataSource).Test_Plan.BIModel.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModel.Mapping == draggedItem.Mapping || ((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Mapping == draggedItem.Mapping)
                {
                    canDrag = true;
                }
                else
                {
                    canDrag = false;
                }
            }

            return canDrag;
        }

        /// <summary>
        /// Drop handler for panel one. It runs only if no drop has been taken since the last
        /// drag-over, then tests the first node again with the stricter
        /// IsDragPossible_ReportOne_Main. On success every BIModel in the selection is cloned and
        /// passed to AddDataToControlReportOne one after another. The event is marked handled at
        /// the end whether or not anything was added.
        /// </summary>
        private async void OnDrop_One(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // The guard is set before any check, so a drop that is rejected or fails still
                // uses up the guard until the next drag-over.
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                // Unlike the drag-over handlers, this one checks DataSource for null before
                // casting it.
                if (DataSource != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    var draggedItem = options.DraggedItems.FirstOrDefault();
                    bool canDrag = false;

                    if (draggedItem is BIModel)
                    {
                        // If the first node is not a BIModel, canDrag stays false and nothing is
                        // dropped, even when later nodes in the selection are BIModels.
                        canDrag = IsDragPossible_ReportOne_Main(draggedItem);
                    }

                    if (canDrag)
                    {
                        try
                        {
                            foreach (object item in options.DraggedItems.AsEnumerable())
                            {
                                if (item is BIModel)
                                {
                                    // The view model gets the object returned by Clone, not the
                                    // tree node itself. Clone returns object, so the result is
                                    // cast back to BIModel.
                                    BIModel model = (BIModel)(item as BIModel).Clone();
                                    
                                    // A DashboardExtract node marks the event as Move and handled
                                    // and sets DropAction to None on the drag options. It is still
                                    // passed to AddDataToControlReportOne on the next line like
                                    // any other node.
                                    if (model.ModelType == BIModelType.DashboardExtract)
                                    {
                                        e.Effects = DragDropEffects.Move;
                                        e.Handled = true;
                                        options.DropAction = DropAction.None;
                                    }                                 
                                    ((ReportViewModel)DataSource).AddDataToControlReportOne(model);
                                    
                                }
                            }
                        }
                        catch (Exception)
                        {
                            options.DropAction = DropAction.None;
                            options.UpdateDragVisual();
                        }
                    }
                }

                e.Handled = true;
            }   
        }

        /// <summary>
        /// Strict drop-time test for panel one, which looks only at the plan's first model slot. A
        /// null slot accepts. A slot that is empty or has the same Mapping goes through the Tableau
        /// rules below. A slot bound to another mapping logs message 0xBIV026 together with that
        /// slot's Mapping, and refuses. The Tableau rules check the software of the plan's slot,
        /// not of the dragged node.
        /// </summary>
        private bool IsDragPossible_ReportOne_Main(object draggedItem)
        {
            bool canDrag = true;
            if (((ReportViewModel)DataSource).Test_Plan.BIModel != null)
            {
                var dragitem = (BIModel)draggedItem;
                if (((ReportViewModel)DataSource).Test_Plan.BIModel.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModel.Mapping == dragitem.Mapping)
                {
                    if (((ReportViewModel)DataSource).Test_Plan.Compare_Type == DataCompareTypes.Visual_Comparison || ((ReportViewModel)DataSource).Test_Plan.Compare_Type == DataCompareTypes.Hybrid_Comparison)
                    {
                        // Rule for Visual or Hybrid comparisons with Tableau. When DefaultFormat
                        // is not "PDF" (compared upper-cased), only Report nodes are accepted.
                        // Example: Hybrid with format "csv" gives "CSV", and a dragged Dashboard
                        // returns false here. A dragged Report, or any node when the format is
                        // "pdf", goes on to the next rule.
                        if (((((ReportViewModel)DataSource).DataCompare_Model.DefaultFormat.ToUpper() != "PDF" && dragitem.ModelType != BIModelType.Report)) &&
                           ((ReportViewModel)DataSource).Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)

                        {
                            canDrag = false;
                            return canDrag;
                        }
                    }

                    // Second Tableau rule, for Visual comparisons only. With format PDF, a Report
                    // node is refused. Example: Visual with "pdf" refuses a Report but accepts a
                    // Dashboard. Taken with the first rule, a Visual Tableau plan accepts Reports
                    // only for non-PDF formats and non-Reports only for PDF. Every other case sets
                    // canDrag to true.
                    if (((ReportViewModel)DataSource).Test_Plan.Compare_Type == DataCompareTypes.Visual_Comparison &&
                            ((ReportViewModel)DataSource).DataCompare_Model.DefaultFormat.ToUpper() == "PDF" && dragitem.ModelType == BIModelType.Report &&
                            ((ReportViewModel)DataSource).Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                          canDrag = false;
                    }
                    else
                    {
                          canDrag = true;
                    }
                }
                else
                {
                    // The log entry is written through the dispatcher. It names the mapping the
                    // plan's slot is already bound to, after the message text.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + ((ReportViewModel)DataSource).Test_Plan.BIModel.Mapping);

                    });
                    canDrag = false;
                }
            }

            return canDrag;
        }

        /// <summary>
        /// Drag-over for panel two, with the same steps as OnDragOver_One but tested by
        /// IsDragPossible_ReportTwo. It clears hasDropped and reads and writes the same shared
        /// vm.canDrag flag, so a refusal recorded by another panel also skips the test here.
        /// </summary>
        private void OnDragOver_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;

            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            // The block runs only while the shared canDrag is true. One refusal stops later tests
            // until view-model code resets the flag.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ((ReportViewModel)DataSource).canDrag)
            {
                try
                {
                    var dragitem = options.DraggedItems.FirstOrDefault();

                    if (dragitem is BIModel)
                    {
                        ((ReportViewModel)DataSource).canDrag = IsDragPossible_ReportTwo(dragitem);
                    }

                    if (((ReportViewModel)DataSource).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ((ReportViewModel)DataSource).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }

                    if (!((ReportViewModel)DataSource).canDrag)
                    {
                        // Logged once per refusal for the same reason as in OnDragOver_One. The
                        // event is left unhandled on this path.
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Lenient drag-over test for panel two. It guards on the second slot instead of the first,
        /// but then ORs the same four conditions as IsDragPossible_ReportOne in another order. When
        /// both slots are non-null, the two methods give the same answer for the same node.
        /// Example: slot two has Mapping "B" and slot one has Id 0, so a node with Mapping "Z"
        /// passes.
        /// </summary>
        private bool IsDragPossible_ReportTwo(object item)
        {
            bool canDrag = true;

            if (((ReportViewModel)DataSource).Test_Plan.BIModelTwo != null)
            {
                var draggedItem = (BIModel)item;
                if (((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Mapping == draggedItem.Mapping || ((ReportViewModel)DataSource).Test_Plan.BIModel.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModel.Mapping == draggedItem.Mapping)
                {
                    canDrag = true;
                }
                else
                {
                    canDrag = false;
                }
            }

            return canDrag;
        }
        
        /// <summary>
        /// Strict drop-time test for panel two. It accepts when the plan's second slot is null,
        /// empty (Id 0) or bound to the dragged node's Mapping. Otherwise it logs message 0xBIV026
        /// with slot two's Mapping and refuses. Unlike IsDragPossible_ReportOne_Main, no
        /// comparison-type, format or Tableau rule is applied.
        /// </summary>
        private bool IsDragPossible_ReportTwo_Main(object item)
        {
            bool canDrag = true;

            if (((ReportViewModel)DataSource).Test_Plan.BIModelTwo != null)
            {
                var draggedItem = (BIModel)item;
                if (((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Mapping == draggedItem.Mapping)
                {              
                    canDrag = true;
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + ((ReportViewModel)DataSource).Test_Plan.BIModelTwo.Mapping);

                    });
                    canDrag = false;
                }
            }

            return canDrag;
        }
        
        /// <summary>
        /// Drop handler for panel two, with the same guard and first-node test as OnDrop_One, using
        /// IsDragPossible_ReportTwo_Main. Each cloned BIModel is passed to
        /// AddDataToControlReportTwo inside Task.Run and awaited before the next one, so the
        /// view-model method runs on a thread-pool thread and nodes are added in order. There is no
        /// DashboardExtract handling here.
        /// </summary>
        private async void OnDrop_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (DataSource != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    var draggedItem = options.DraggedItems.FirstOrDefault();
                    bool canDrag = false;

                    if (draggedItem is BIModel)
                    {
                        canDrag = IsDragPossible_ReportTwo_Main(draggedItem);
                    }

                    if (canDrag)
                    {
                        try
                        {
                            foreach (object item in options.DraggedItems.AsEnumerable())
                            {
                                if (item is BIModel)
                                {
                                    BIModel model = (BIModel)(item as BIModel).Clone();
                                    // Awaiting inside the loop means the handler returns to its
                                    // caller at the first await. The rest of the loop and the
                                    // e.Handled assignment run as each task completes.
                                    await Task.Run(() => ((ReportViewModel)DataSource).AddDataToControlReportTwo(model));
                                }
                            }
                        }
                        catch (Exception)
                        {
                            options.DropAction = DropAction.None;
                            options.UpdateDragVisual();
                        }
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Drag-over for the database query panel, with the same flow as the report panels. It
        /// tests the first dragged DBModel with IsDragPossible_QueryTwo and stores the verdict in
        /// the shared vm.canDrag flag. A first node that is not a DBModel leaves the flag
        /// unchanged.
        /// </summary>
        private void OnDragOverDB_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;

            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ((ReportViewModel)DataSource).canDrag)
            {
                try
                {
                    var dragitem = options.DraggedItems.FirstOrDefault();

                    if (dragitem is DBModel)
                    {
                        ((ReportViewModel)DataSource).canDrag = IsDragPossible_QueryTwo(dragitem);
                    }

                    if (((ReportViewModel)DataSource).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ((ReportViewModel)DataSource).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }

                    if (!((ReportViewModel)DataSource).canDrag)
                    {
                        // Uses the same 0xBIV048 message as the report panels and likewise returns
                        // without marking the event handled.
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Accepts a dragged database node when the plan has no DBModel, when it is empty (Id 0),
        /// or when its Name equals the name of the dragged node's parent. The node is therefore
        /// matched through its parent. Example: plan DBModel named "Sales" accepts a node whose
        /// Parent.Name is "Sales" and refuses one under "HR".
        /// </summary>
        private bool IsDragPossible_QueryTwo(object item)
        {
            bool canDrag = true;

            if (((ReportViewModel)DataSource).Test_Plan.DBModel != null)
            {
                var draggedItem = (DBModel)item;
                if (((ReportViewModel)DataSource).Test_Plan.DBModel.Id == 0 || ((ReportViewModel)DataSource).Test_Plan.DBModel.Name == draggedItem.Parent.Name)
                {
                    canDrag = true;
                }
                else
                {
                    canDrag = false;
                }
            }

            return canDrag;
        }
        
        private void logoutRequest_Drop(object sender, System.Windows.DragEventArgs e)
        {

        }

        /// <summary>
        /// Drops every DBModel in the selection as clones, after checking the first one against the
        /// plan's repository again, as the drag-over does.
        /// </summary>
        private void OnDropDB_Two(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // Set before any checks, as in the report drop handlers, so a rejected drop still
                // uses up the guard.
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (DataSource != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    try
                    {
                        var dragitem = options.DraggedItems.FirstOrDefault();
                        // The parent-name check runs only when the first node is a DBModel.
                        // Otherwise the loop still runs, but it adds only the DBModel entries it
                        // finds.
                        if (dragitem is DBModel && !IsDragPossible_QueryTwo(dragitem))
                        {
                            e.Handled = true;
                            return;
                        }
                        foreach (object item in options.DraggedItems.AsEnumerable())
                        {
                            if (item is DBModel)
                            {
                                // Each database node is cloned before it reaches
                                // AddDataToControlDBQueryOne, so the tree's own node is not the
                                // object the view model receives.
                                DBModel model = (DBModel)(item as DBModel).Clone();
                                ((ReportViewModel)DataSource).AddDataToControlDBQueryOne(model);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Gives typed access to DataContext. The getter returns it only when it implements
        /// IViewModel and returns null otherwise. The setter writes DataContext directly. The
        /// handlers cast the result to ReportViewModel, so a DataContext that implements IViewModel
        /// but is not a ReportViewModel makes those casts throw InvalidCastException.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                {
                    return (IViewModel)DataContext;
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
        /// Creates a new ReportViewModel and installs it as DataContext through DataSource,
        /// replacing any earlier view model along with its bindings.
        /// </summary>
        public void InitializeViewSource()
        {
            ReportViewModel viewModel = new ReportViewModel();
            this.DataSource = viewModel;
        }

        /// <summary>
        /// Stores the step on vm.CurrentStep_Mapping. RadTreeView_LoadOnDemand reads
        /// CurrentStep_Mapping.IsSelected before its try block, so this must be called before any
        /// BI tree node is expanded. Tree nodes load only while that step is selected.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                ReportViewModel vm = (ReportViewModel)DataSource;
                vm.CurrentStep_Mapping = currentStep;

                // The three parameter values are read from the step's parameters. The values
                // returned here are not assigned.
                currentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One);
                currentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two);
                currentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel);
            }
        }

        /// <summary>
        /// Copies the editor's ScriptText into DataCompare_Model.Target_Query on every text change,
        /// so the model always holds the current query. The sender is expected to be an
        /// MvvmTextEditor, and the as-cast gives null for anything else.
        /// </summary>
        private void DBQuery_Two_TextChanged(object sender, EventArgs e)
        {
            if (DataSource != null && DataSource != null)
            {
                ReportViewModel vm = (ReportViewModel)DataSource;
                MvvmTextEditor txtEditor = sender as MvvmTextEditor;
                vm.DataCompare_Model.Target_Query = txtEditor.ScriptText;
            }
        }

        private void loginRequest_Drop(object sender, System.Windows.DragEventArgs e)
        {

        }

        /// <summary>
        /// Loads child nodes for an expanded BI tree node. It first gives the node a live session:
        /// it inherits the parent's when the parent is newer, or the matching software's service
        /// context checks it and creates a new one. It then copies that session to the Source
        /// ancestor, fetches children for the software and node type, and updates HasChildren.
        /// Finally it pushes the session up to the matching Source node and down to older
        /// descendants. Inner failures are logged. Outer failures are logged and shown in an alert.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {

            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem;
            ReportViewModel viewmodel = this.DataContext as ReportViewModel;
            // Nothing is loaded unless the mapping step is the selected one. CurrentStep_Mapping
            // must already be set by SetCurrentStep, because this line runs outside the try block.
            if (viewmodel.CurrentStep_Mapping.IsSelected)
            {
                try
                {
                    if (item != null && item.Item is BIModel)
                    {
                        var model = (BIModel)item.Item;
                        try
                        {
                            // A node whose parent is not a Source reuses the parent's session when
                            // the parent's CookieSession_CreatedTime is the same or later.
                            // Example: parent time 5 and child time 3 copy all five session
                            // fields, and equal times also copy. When the parent is older, the
                            // child's SessionId, wSession and cookies are cleared but its time is
                            // kept, and the alive check below decides whether a new session is
                            // created.
                            if (model.Parent != null && model.Parent.ModelType != BIModelType.Source)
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
                            // ConnectionGroup nodes skip all session checks. The other types are
                            // checked by the service context that matches BI_Type.softwareType.
                            // When a session is no longer alive, the model's session fields are
                            // cleared and a new SessionId is created on a thread-pool thread.
                            if (model.ModelType != BIModelType.ConnectionGroup)
                            {
                                if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    if (!BIServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        // The fields are cleared before the new session is
                                        // requested. If CreateSessionId throws, the model is left
                                        // without a session and the inner catch logs the error.
                                        // The awaited result is assigned back to the model when
                                        // the task completes.
                                        model.SessionId = await Task.Run(() => { return BIServiceContext.Instance.CreateSessionId(model); });
                                    }
                                }
                                else if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    if (!SAPBOServiceContext.Instance.IsSessionAlive(model))
                                    {
                                        model.SessionId = string.Empty;
                                        model.Cookie = null;
                                        model.Additional_cookie = null;
                                        model.wSession = null;
                                        model.SessionId = await Task.Run(() => { return SAPBOServiceContext.Instance.CreateSessionId(model); });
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
                                        model.SessionId = await Task.Run(() => { return CognosServiceContext.Instance.CreateSessionId(model); });
                                    }
                                }
                                else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    // Tableau workbooks and dashboards need WebDataConnector in
                                    // the connection's APIAccess. Without it the user gets an
                                    // alert asking to edit the connection's SSO details, the event
                                    // is logged, the loading indicator stops and no children are
                                    // fetched. With it, the session is checked and created through
                                    // CreateSessionIdwithSite with false.
                                    if (((model.ModelType).Equals(BIModelType.TableauWorkbook) || (model.ModelType).Equals(BIModelType.Dashboard))
                                        && !model.APIAccess.Contains(API_ACCESSLEVEL.WebDataConnector))
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = "Connection does not have access to WebApi, Edit the connection and update SSO details." + Environment.NewLine + " Refresh BI Connections if you have already saved SSO details.".ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });

                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                        item.IsLoadingOnDemand = false;
                                        return;
                                    }
                                    else
                                    {

                                        if (!TableauServiceContext.Instance.IsSessionAlive(model))
                                        {
                                            model.SessionId = string.Empty;
                                            model.Cookie = null;
                                            model.Additional_cookie = null;
                                            model.wSession = null;
                                            model.SessionId = await Task.Run(() => { return TableauServiceContext.Instance.CreateSessionIdwithSite(model, false); });
                                        }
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
                                        model.SessionId = await Task.Run(() => { return BIPublisherServiceContext.Instance.CreateSessionId(model); });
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
                                        model.SessionId = await Task.Run(() => { return MicroStrategyServiceContext.Instance.CreateSessionId(model); });
                                    }
                                }
                                else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    // Power BI uses an access token, not a session. Only
                                    // AccessToken is renewed when IsTokenAlive fails, and
                                    // SessionId and cookies are not touched.
                                    if (!PowerBIServiceContext.Instance.IsTokenAlive(model))
                                    {

                                        model.AccessToken = await Task.Run(() => { return PowerBIServiceContext.Instance.Get_Token(model); });
                                    }
                                }
                            }

                            // After renewal, a non-Power BI node still without SessionId, or a
                            // Power BI node without AccessToken on the next check, ends the load.
                            // It shows and logs message 0xBIV065 and stops the loading indicator.
                            if (String.IsNullOrEmpty(model.SessionId) && model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }

                            if(String.IsNullOrEmpty(model.AccessToken)&& model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }

                            // GetBIModelUser returns the nearest Source node up the Parent chain,
                            // or the node itself if it is a Source. For software other than Power
                            // BI, the node's current session is copied onto that Source node so it
                            // holds the latest session.
                            BIModel user = GetBIModelUser(model);

                            if (model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                user.Additional_cookie = model.Additional_cookie;
                                user.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                user.wSession = model.wSession;
                                user.SessionId = model.SessionId;
                            }

                            if (user != null && user.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                // The timeout comes from the CommonTimeOut configuration entry. If
                                // the text is not a valid integer, int.TryParse leaves timeout at
                                // 0. Business Objects then gets a cookie created for this one
                                // Source node through Cookie_Container, with false as the last
                                // argument.
                                int timeout = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeout);

                                List<BIModel> bIModel = new List<BIModel>();
                                bIModel.Add(user);
                                await Cookie_Container.CreateUsersCookie(bIModel, timeout, false);
                            }

                            List<BIModel> results = new List<BIModel>();

                            // Children are fetched by node type first, then by software, and the
                            // order of the branches matters. Power BI dashboards are handled
                            // before the folder-like types. ConnectionGroup nodes fetch nothing.
                            // Folder-like types call ExtractDashboardReportList only for Business
                            // Objects and OBIEE, and leave results empty. Every other type goes by
                            // software to that service context's GetBIModelChildren.
                            if (model.ModelType == BIModelType.ConnectionGroup)
                            {
                                // No Child Nodes
                            }
                            else if (model.ModelType == BIModelType.Dashboard && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                string datasetId = string.Empty;
                                if ((model.ModelType).Equals(BIModelType.DashboardExtract))
                                {
                                    datasetId = model.Parent.DataSetId;
                                }

                                // Power BI dashboards fetch children with the view model's
                                // Source_UserandRoles. The results are added to Children here,
                                // with the collection created first when it is null, and
                                // HasChildren is set from the count.
                                List<BIModel> sresults = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, viewmodel.Source_UserandRoles));
                                results = sresults;
                                if (results != null)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    results.ForEach(f => model.Children.AddItem(f));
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
                            else if (model.ModelType == BIModelType.Connection || model.ModelType == BIModelType.Application || model.ModelType == BIModelType.ServiceEndPoint || model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.DataFolder || model.ModelType == BIModelType.VisualizationFolder || model.ModelType == BIModelType.ModelCube)
                            {
                                // Folder-like nodes of Business Objects or OBIEE call
                                // ExtractDashboardReportList on a thread-pool thread. results
                                // stays empty in this branch, so HasChildren below depends only on
                                // what model.Children holds after the call. Folder-like nodes of
                                // other software types fetch nothing.
                                if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    await Task.Run(() => { BIServiceContext.Instance.ExtractDashboardReportList(model); });
                                }
                                else if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    await Task.Run(() => { SAPBOServiceContext.Instance.ExtractDashboardReportList(model); });
                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                List<BIModel> sresults = await Task.Run(() => BIServiceContext.Instance.GetBIModelChildren(model));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                List<BIModel> sresults = await Task.Run(() => SAPBOServiceContext.Instance.GetBIModelChildren(model));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                List<BIModel> sresults = await Task.Run(() => CognosServiceContext.Instance.GetBIModelChildren(model));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // Tableau children are fetched with an empty string as the second
                                // argument. Each software branch runs its service call through
                                // Task.Run, so the UI thread is not blocked while the request
                                // runs.
                                List<BIModel> sresults = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                List<BIModel> sresults = await Task.Run(() => BIPublisherServiceContext.Instance.GetBIModelChildren(model));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                List<BIModel> sresults = await Task.Run(() => MicroStrategyServiceContext.Instance.GetBIModelChildren(model));
                                results = sresults;
                            }
                            else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                // For Power BI DashboardExtract and Data_Table_Label nodes, the
                                // dataset id is taken from the parent and also stored on the node
                                // itself. Other Power BI nodes pass an empty dataset id. The view
                                // model's Source_UserandRoles is passed with every Power BI
                                // request.
                                string datasetId = string.Empty;
                                if ((model.ModelType).Equals(BIModelType.DashboardExtract) || (model.ModelType).Equals(BIModelType.Data_Table_Label))
                                {
                                    datasetId = model.Parent.DataSetId;
                                    model.DataSetId = model.Parent.DataSetId;
                                }
                                List<BIModel> sresults = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, viewmodel.Source_UserandRoles));
                                results = sresults;
                                if ((model.ModelType).Equals(BIModelType.Data_Table_Label))
                                {
                                    model.HasChildren = true;
                                }
                            }

                            if (results != null && results.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new BIModelCollection();
                                }
                                // Under a Report node, children of type Data_Table_Label are
                                // dropped unless DefaultFormat is "DATA", compared upper-cased.
                                // Example: format "pdf" keeps every child except the
                                // Data_Table_Label ones, while "data" keeps them all. Results that
                                // are empty or null leave Children as it was.
                                if ((model.ModelType).Equals(BIModelType.Report) && viewmodel.DataCompare_Model.DefaultFormat.ToUpper() != "DATA")
                                {
                                    results.Where(p => p.ModelType != BIModelType.Data_Table_Label).ToList().ForEach(f => model.Children.AddItem(f));
                                }
                                else { results.ForEach(f => model.Children.AddItem(f)); }
                            }

                            // HasChildren is set from the final child count, so a node with
                            // nothing to show loses its expander.
                            if (model.Children.Count > 0)
                            {
                                model.HasChildren = true;
                            }
                            else
                            {
                                model.HasChildren = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }

                        // This runs even after an inner exception. An empty node stops its loading
                        // indicator here. A node that gained children keeps the flag as it is.
                        if (model.Children == null || model.Children.Count == 0)
                        {
                            item.IsLoadingOnDemand = false;
                        }

                        // Walks up from the loaded node to the first ancestor that is a Source
                        // with the same Mapping. If that Source's session is the same age or
                        // older, it takes the node's session. Example: Source time 4 and node time
                        // 7 copy the fields, while Source time 9 keeps its own. topModel becomes
                        // that Source, or stays the node when no match is found, and
                        // ChildRecursive then pushes the session down from it.
                        BIModel parentmodel = model;
                        BIModel topModel = model;
                        while (parentmodel.Parent != null)
                        {
                            if (parentmodel.Parent.Mapping == model.Mapping && parentmodel.Parent.ModelType == BIModelType.Source)
                            {
                                if (parentmodel.Parent.CookieSession_CreatedTime <= parentmodel.CookieSession_CreatedTime)
                                {
                                    parentmodel.Parent.Additional_cookie = model.Additional_cookie;
                                    parentmodel.Parent.Cookie = model.Cookie;
                                    parentmodel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    parentmodel.Parent.SessionId = model.SessionId;
                                    parentmodel.Parent.wSession = model.wSession;
                                }
                                topModel = parentmodel.Parent;
                                break;
                            }
                            parentmodel = parentmodel.Parent;
                        }

                        if (topModel.Children != null)
                        {
                            ChildRecursive(topModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    item.IsLoadingOnDemand = false;
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }

            }
        }

        /// <summary>
        /// Recursively copies the parent's session onto each child whose CookieSession_CreatedTime
        /// is strictly older. Equal times are left alone, and the walk continues into every
        /// non-null child either way. Children is never null: its getter creates an empty collection
        /// when none is set.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (var item in parent.Children)
            {
                if (item != null)
                {
                    // Example: parent time 8 and child time 5 copy all five session fields to the
                    // child, and the walk goes on into the child's children with time 8. A child
                    // already at time 8 or later keeps its own session, but its subtree is still
                    // visited.
                    if (item.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        item.Additional_cookie = parent.Additional_cookie;
                        item.Cookie = parent.Cookie;
                        item.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        item.SessionId = parent.SessionId;
                        item.wSession = parent.wSession;
                    }
                    ChildRecursive(item);
                }
            }
        }



        /// <summary>
        /// Recursive climb along Parent. It returns the first node of type Source, starting with
        /// the node itself, and null when the chain ends without one. Example: Report, then Folder,
        /// then a Source parent returns that Source after two calls.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel user = null;
            if (model.ModelType == BIModelType.Source)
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
        /// Loads child nodes for an expanded database tree node through
        /// TreeModelData.GetDBModelChildren, called on a thread-pool thread with an empty string.
        /// New children are appended to Children, with the collection created first when it is
        /// null, and HasChildren follows the final count. Failures outside the inner try are shown
        /// in an alert and logged, and stop the loading indicator.
        /// </summary>
        private async void RadTreeView_DB_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {

            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem;

            try
            {
                if (item != null && item.Item is DBModel)
                {
                    var model = (DBModel)item.Item;
                    bool loadFailed = false;
                    try
                    {
                        // ConnectionGroup, DATABASE_MODEL and Attribute nodes are never fetched.
                        // When they have no children, the check below switches off load-on-demand
                        // for them.
                        if (model.ModelType != BIModelType.ConnectionGroup && model.ModelType != BIModelType.DATABASE_MODEL && model.ModelType != BIModelType.Attribute)
                        {
                            List<DBModel> results = new List<DBModel>();

                            results = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(model, ""));
                            if (results != null && results.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new DBModelCollection();
                                }
                                results.ForEach(f => model.Children.Add(f));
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
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        // A failed load sets HasChildren to true so the node keeps its expander,
                        // and marks loadFailed so the node stays loadable and can be expanded
                        // again to retry.
                        model.HasChildren = true;
                        loadFailed = true;
                    }

                    // Empty nodes whose load did not fail switch off load-on-demand so they are
                    // not queried again.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        item.IsLoadingOnDemand = false;
                        if (!loadFailed)
                        {
                            item.IsLoadOnDemandEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                item.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Context-menu handler for a BI tree. It chooses its action by the Name of the menu item
        /// control that raised the click, and applies it to the BIModel of the tree item the menu
        /// opened on. The cast to BIModel, and any failure in a branch, is caught and logged. A
        /// Name that matches no case does nothing.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            RadContextMenu menu = sender as RadContextMenu;
            RadTreeViewItem clickedItem = menu.GetClickedElement<RadTreeViewItem>();
            try
            {
                string menuingName = (e.Source as Control).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel model = (BIModel)clickedItem.Item;
                    switch (menuingName)
                    {
                        // Raises two navigation events in order: Home with a Navigate parameter of
                        // BIConnections, then BI_NewConnection carrying a blank BIModel for the
                        // new connection form.
                        case "AddBIConnection":
                            ProgressBarItem pbiHome = new ProgressBarItem();
                            pbiHome.Text = "Home";
                            pbiHome.Parameters.SetParameterValue("Navigate", "BIConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = pbiHome });
                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = new BIModel() });

                            break;
                        // The three item names share one branch. A new BIModel copies Name, Url,
                        // BI_Type, ModelType and Repository from the clicked node and gets the
                        // license's currently selected software types. It is then sent with the
                        // BI_New_User_Connection event after navigation to BI Connections.
                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            if (model != null)
                            {
                                BIModel source = model;
                                BIModel newUser = new BIModel { Name = source.Name, Url = source.Url, BI_Type = source.BI_Type, ModelType = source.ModelType };
                                newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                newUser.BI_Type = source.BI_Type;
                                newUser.Repository = model.Repository;

                                ProgressBarItem pbiUser = new ProgressBarItem();
                                pbiUser.Text = "BI Connections";
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_New_User_Connection", Data = newUser });
                            }
                            break;
                        case "RefreshConnections":
                            ReportViewModel vm = (ReportViewModel)this.DataContext;
                            vm.RefreshBIConnections();

                            break;
                        // Refreshes the node through TreeModelData, then clears the Selenium
                        // driver pool of each child. Each pool key is "{Id}_{ActualUserName}", so
                        // a child with Id 12 and ActualUserName "u1" clears pool "12_u1".
                        case "RefreshUser":

                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }

                            break;

                        // Same as RefreshUser, but the stored catalog is removed from the database
                        // first, so the refresh starts from an empty catalog.
                        case "ResetConnection":

                            TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }
                            break;

                        // Asks for confirmation with message 0xBIV049. That message is logged at
                        // Error level whatever the answer, and DropUser runs only when the user
                        // confirms.
                        case "RemoveUser":
                            bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            if (result)
                            {
                                TreeModelData.Instance.DropUser(model);

                            }
                            break;
                        // Confirmation uses message 0xBIV050, which is also logged regardless of
                        // the answer. Only a confirmed removal reaches the view model's
                        // RemoveConnectionFromDatabase.
                        case "RemoveConnection":
                            bool result_Con = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (result_Con)
                            {
                                ReportViewModel vm_rem = (ReportViewModel)this.DataContext;
                                vm_rem.RemoveConnectionFromDatabase(model);
                            }
                            break;
                        // The edit branches (EditUser, EditSite and EditConnection) all work the
                        // same way. The clicked model travels in the ProgressBarItem parameter
                        // "BI_EditConnection" and as the Data of the BI_EditConnection event.
                        // Navigation to BI Connections is raised first.
                        case "EditUser":
                            if (model != null)
                            {
                                BIModel m = model;

                                ProgressBarItem pbiEditUser = new ProgressBarItem();
                                pbiEditUser.Text = "BI_EditConnection";
                                pbiEditUser.Parameters.SetParameterValue("BI_EditConnection", m);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = m });
                            }
                            break;

                        case "Export":
                            ReportViewModel mode = (ReportViewModel)this.DataContext;
                            mode.Export_Connection(model);

                            break;
                        case "EditSite":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditSite = new ProgressBarItem();
                                pbiEditSite.Text = "BI_EditConnection";
                                pbiEditSite.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditSite });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        case "EditConnection":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditConnection = new ProgressBarItem();
                                pbiEditConnection.Text = "BI_EditConnection";
                                pbiEditConnection.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditConnection });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        // Reconnect and PurgeCache raise the same OnAdd event with the model as
                        // sender. The menu item name in Tag, and the clicked tree item in RadItem,
                        // let the receiver tell them apart.
                        case "Reconnect":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        case "PurgeCache":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        // Adds selected Folder, Connection and ServiceEndPoint nodes to the
                        // favourites of the clicked node's Source ancestor with the same Mapping.
                        // Items are added only when the clicked node's parent is a ModelCube. The
                        // list is then serialized to XML and stored, inserted when FavoruiteId is
                        // 0 and updated otherwise, and the favourites are reloaded. Finally the
                        // reloaded list is attached to the Source node and its "Favorites" child.
                        // Each selected item must be a BIModel, or the cast throws and the catch
                        // logs it.
                        case "AddToFavourites":
                            {
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r=>(BIModel)r).Where(r=> r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    // The loop has no break, so it climbs to the root. When
                                    // several ancestors are Sources with the same Mapping, the
                                    // highest one's favourite id and list are the ones copied onto
                                    // the model.
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }

                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            // A selected node counts as already present when a
                                            // favourite has the same Name and the same Paths.
                                            // Example: Name "Sales" with Paths "/a/b" matches only
                                            // an entry with both values, so the node is not added
                                            // twice.
                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel == null)
                                            {
                                                favo.Add(r_model); 
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    // FavoruiteId 0 means no favourites record is known yet, so a
                                    // record is saved. Afterwards model.FavoruiteId is read to
                                    // build the local BIFavourite entry, which is added to
                                    // FavouritesCollection only if no entry with that id is
                                    // present.
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    // Reloads the favourites for this id from the selected
                                    // repository with the current login. The second walk then uses
                                    // the refreshed FavouritesCollection entry.
                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            // Stops at the first matching Source ancestor, whether
                                            // or not a favourites entry is found. Each favourite
                                            // gets the node below the Source as its Parent and the
                                            // Source's session time, and its context menus are
                                            // rebuilt through the dispatcher. The Source's child
                                            // named "Favorites", if present, then shows the
                                            // reloaded list.
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }
                                }
                                break;
                            }
                        // Mirror of AddToFavourites. Selected nodes matched by Name and Paths are
                        // taken out of the list, again only when the clicked node's parent is a
                        // ModelCube. Saving, reloading and re-attaching to the Source ancestor
                        // follow the same steps.
                        case "RemoveFavourites":
                            {
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel != null)
                                            {
                                                // The matched entry is removed.
                                                favo.Remove(extmodel);
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    // The list without the removed entries is saved as a new
                                    // record when FavoruiteId is 0, and updated otherwise.
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Same menu actions as treeContextMenu_ItemClick, with the same cases and the same order
        /// of navigation events. The favourites branches read the selection from xTreeView1,
        /// whichever tree opened the menu.
        /// </summary>
        private void treeContextMenu_ItemClick1(object sender, RadRoutedEventArgs e)
        {
            RadContextMenu menu = sender as RadContextMenu;
            RadTreeViewItem clickedItem = menu.GetClickedElement<RadTreeViewItem>();
            try
            {
                string menuingName = (e.Source as Control).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel model = (BIModel)clickedItem.Item;
                    switch (menuingName)
                    {
                        case "AddBIConnection":
                            ProgressBarItem pbiHome = new ProgressBarItem();
                            pbiHome.Text = "Home";
                            pbiHome.Parameters.SetParameterValue("Navigate", "BIConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = pbiHome });
                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = new BIModel() });

                            break;
                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            if (model != null)
                            {
                                BIModel source = model;
                                BIModel newUser = new BIModel { Name = source.Name, Url = source.Url, BI_Type = source.BI_Type, ModelType = source.ModelType };
                                newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                newUser.BI_Type = source.BI_Type;
                                newUser.Repository = model.Repository;

                                ProgressBarItem pbiUser = new ProgressBarItem();
                                pbiUser.Text = "BI Connections";
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_New_User_Connection", Data = newUser });
                            }
                            break;
                        case "RefreshConnections":
                            ReportViewModel vm = (ReportViewModel)this.DataContext;
                            vm.RefreshBIConnections();

                            break;
                        case "RefreshUser":

                            // RefreshUser here also clears each child's driver pool under the key
                            // "{Id}_{ActualUserName}" after the refresh.
                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }

                            break;

                        case "ResetConnection":

                            TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }
                            break;

                        case "RemoveUser":
                            bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            if (result)
                            {
                                TreeModelData.Instance.DropUser(model);

                            }
                            break;
                        case "RemoveConnection":
                            bool result_Con = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (result_Con)
                            {
                                ReportViewModel vm_rem = (ReportViewModel)this.DataContext;
                                vm_rem.RemoveConnectionFromDatabase(model);
                            }
                            break;
                        case "EditUser":
                            if (model != null)
                            {
                                BIModel m = model;

                                ProgressBarItem pbiEditUser = new ProgressBarItem();
                                pbiEditUser.Text = "BI_EditConnection";
                                pbiEditUser.Parameters.SetParameterValue("BI_EditConnection", m);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = m });
                            }
                            break;

                        case "Export":
                            ReportViewModel mode = (ReportViewModel)this.DataContext;
                            mode.Export_Connection(model);

                            break;
                        case "EditSite":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditSite = new ProgressBarItem();
                                pbiEditSite.Text = "BI_EditConnection";
                                pbiEditSite.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditSite });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        case "EditConnection":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditConnection = new ProgressBarItem();
                                pbiEditConnection.Text = "BI_EditConnection";
                                pbiEditConnection.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditConnection });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        case "Reconnect":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        case "PurgeCache":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        case "AddToFavourites":
                            {
                                // Only Folder, Connection and ServiceEndPoint nodes from the
                                // selection of xTreeView1 are considered. If none remain, the
                                // click does nothing.
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r=>(BIModel)r).Where(r=> r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }

                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel == null)
                                            {
                                                favo.Add(r_model); 
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    // Inserts the favourites record when FavoruiteId is 0,
                                    // otherwise updates it, as in the first handler.
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }
                                }
                                break;
                            }
                        case "RemoveFavourites":
                            {
                                // Removes matching favourites by Name and Paths, then saves,
                                // reloads and re-attaches them, as in the first handler.
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel != null)
                                            {
                                                favo.Remove(extmodel);
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Third copy of the BI tree menu handler, with the same cases and effects as
        /// treeContextMenu_ItemClick, including the favourites branches that read xTreeView1's
        /// selection. A cast failure or any other failure in a branch is logged.
        /// </summary>
        private void treeContextMenu_ItemClick2(object sender, RadRoutedEventArgs e)
        {
            RadContextMenu menu = sender as RadContextMenu;
            RadTreeViewItem clickedItem = menu.GetClickedElement<RadTreeViewItem>();
            try
            {
                string menuingName = (e.Source as Control).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    BIModel model = (BIModel)clickedItem.Item;
                    switch (menuingName)
                    {
                        case "AddBIConnection":
                            ProgressBarItem pbiHome = new ProgressBarItem();
                            pbiHome.Text = "Home";
                            pbiHome.Parameters.SetParameterValue("Navigate", "BIConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = pbiHome });
                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = new BIModel() });

                            break;
                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            if (model != null)
                            {
                                BIModel source = model;
                                BIModel newUser = new BIModel { Name = source.Name, Url = source.Url, BI_Type = source.BI_Type, ModelType = source.ModelType };
                                newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                newUser.BI_Type = source.BI_Type;
                                newUser.Repository = model.Repository;

                                ProgressBarItem pbiUser = new ProgressBarItem();
                                pbiUser.Text = "BI Connections";
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_New_User_Connection", Data = newUser });
                            }
                            break;
                        case "RefreshConnections":
                            ReportViewModel vm = (ReportViewModel)this.DataContext;
                            vm.RefreshBIConnections();

                            break;
                        case "RefreshUser":

                            // Refresh, then clear each child's driver pool, matching the other two
                            // handlers.
                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }

                            break;

                        case "ResetConnection":

                            // Removes the catalog before the refresh, as ResetConnection does in
                            // the other handlers.
                            TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                            TreeModelData.Instance.RefershUser(model);
                            foreach (BIModel child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }
                            break;

                        case "RemoveUser":
                            bool result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            if (result)
                            {
                                TreeModelData.Instance.DropUser(model);

                            }
                            break;
                        case "RemoveConnection":
                            bool result_Con = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (result_Con)
                            {
                                ReportViewModel vm_rem = (ReportViewModel)this.DataContext;
                                vm_rem.RemoveConnectionFromDatabase(model);
                            }
                            break;
                        case "EditUser":
                            if (model != null)
                            {
                                BIModel m = model;

                                ProgressBarItem pbiEditUser = new ProgressBarItem();
                                pbiEditUser.Text = "BI_EditConnection";
                                pbiEditUser.Parameters.SetParameterValue("BI_EditConnection", m);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditUser });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = m });
                            }
                            break;

                        case "Export":
                            ReportViewModel mode = (ReportViewModel)this.DataContext;
                            mode.Export_Connection(model);

                            break;
                        case "EditSite":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditSite = new ProgressBarItem();
                                pbiEditSite.Text = "BI_EditConnection";
                                pbiEditSite.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditSite });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        case "EditConnection":
                            if (model != null)
                            {
                                ProgressBarItem pbiEditConnection = new ProgressBarItem();
                                pbiEditConnection.Text = "BI_EditConnection";
                                pbiEditConnection.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = pbiEditConnection });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        case "Reconnect":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        case "PurgeCache":
                            EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = menuingName, RadItem = clickedItem });
                            break;
                        case "AddToFavourites":
                            {
                                // The selection filter keeps Folder, Connection and
                                // ServiceEndPoint nodes. Any selected entry that is not a BIModel
                                // makes the cast throw, and the catch below logs it.
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r=>(BIModel)r).Where(r=> r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }

                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel == null)
                                            {
                                                favo.Add(r_model); 
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    // Inserts when FavoruiteId is 0, otherwise updates the stored
                                    // XML list.
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }
                                }
                                break;
                            }
                        case "RemoveFavourites":
                            {
                                // Removes matching favourites by Name and Paths, then persists and
                                // re-attaches them as the add branch does.
                                List<BIModel> selectedItems = ((ObservableCollection<object>)xTreeView1.SelectedItems).Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.Connection || r.ModelType == BIModelType.ServiceEndPoint).ToList();
                                if (selectedItems.Count > 0)
                                {
                                    BIModelCollection tmp = new BIModelCollection(selectedItems);

                                    //Get root parent and check for model favourites. if favourites not present then start creating the hierarchy  
                                    BIModel parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            model.FavoruiteId = parent.Parent.FavoruiteId;
                                            model.Favourites = parent.Parent.Favourites;
                                        }
                                        parent = parent.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(model.Favourites as IEnumerable<BIModel>);

                                    if (model.Parent != null && model.Parent.ModelType == BIModelType.ModelCube)
                                    {
                                        List<BIModel> onlymc = tmp.ToList();
                                        onlymc.ForEach(r => {
                                            BIModel r_model = r;

                                            BIModel extmodel = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();

                                            if (extmodel != null)
                                            {
                                                favo.Remove(extmodel);
                                            }
                                        });

                                    }

                                    string favo_str = XmlHelper.Serialize(favo);
                                    if (model.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                        BIFavourite fav = new BIFavourite();
                                        fav.Fav_Id = model.FavoruiteId;
                                        fav.BI_Conn_Id = model.Id;
                                        fav.User_Id = Selvivik.Data.TreeModelData.Instance.LoginCredentials.UserId;
                                        fav.Fav_Collection = new BIModelCollection();
                                        if (Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Add(fav);
                                        }
                                    }
                                    else
                                    {
                                        DBManager.UpdateBIFavourites(Selvivik.Data.TreeModelData.Instance.SelectedRepository, model, favo_str);
                                    }

                                    Selvivik.Data.TreeModelData.Instance.ReLoadFavouritesConnections_FavId(Selvivik.Data.TreeModelData.Instance.SelectedRepository, Selvivik.Data.TreeModelData.Instance.LoginCredentials, model.FavoruiteId);
                                    // code to refresh child node

                                    parent = model;
                                    while (parent.Parent != null)
                                    {
                                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Source)
                                        {
                                            BIFavourite fav = Selvivik.Data.TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                List<BIModel> childfav = fav.Fav_Collection.ToList();
                                                childfav.ForEach(r => {
                                                    r.Parent = parent;
                                                    r.CookieSession_CreatedTime = parent.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                BIModel dis_fav = parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (dis_fav != null)
                                                {
                                                    dis_fav.Children = fav.Fav_Collection;
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                        parent = parent.Parent;
                                    }


                                }
                                break;
                            }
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
        /// Context-menu handler for the database tree. It acts by menu item name on the DBModel of
        /// the clicked tree item. Add and edit navigate to the database connection screens, remove
        /// asks for confirmation before the view model deletes the connection, and refresh reloads
        /// the database connections. Failures, including a cast of a node that is not a DBModel,
        /// are logged.
        /// </summary>
        private void treeContextMenu_DB_ItemClick(object sender, RadRoutedEventArgs e)
        {
            RadContextMenu menu = sender as RadContextMenu;
            RadTreeViewItem clickedItem = menu.GetClickedElement<RadTreeViewItem>();
            try
            {
                string menuingName = (e.Source as Control).Name;
                if (clickedItem != null && clickedItem.Item != null)
                {
                    DBModel model = (DBModel)clickedItem.Item;
                    switch (menuingName)
                    {
                        // Navigates Home with Navigate set to DBConnections, then raises
                        // DB_NewConnection with a blank DBModel.
                        case "AddDBConnection":
                            ProgressBarItem pbiHome = new ProgressBarItem();
                            pbiHome.Text = "Home";
                            pbiHome.Parameters.SetParameterValue("Navigate", "DBConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = pbiHome });
                            EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs { Name = "DB_NewConnection", Data = new DBModel() });

                            break;
                        // The clicked model is marked IsEnabled, then sent in the ProgressBarItem
                        // parameter "DB_EditConnection" and as the Data of the DB_EditConnection
                        // event, after navigation to DB Connections.
                        case "EditDBConnection":
                            model.IsEnabled = true;
                            if (model != null)
                            {

                                ProgressBarItem pbiEditConnection = new ProgressBarItem();
                                pbiEditConnection.Text = "DB_EditConnection";
                                pbiEditConnection.Parameters.SetParameterValue("DB_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "DB Connections", Data = pbiEditConnection });
                                EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs { Name = "DB_EditConnection", Data = model });
                            }
                            break;
                        case "RemoveDBConnection":
                            // Uses the same confirmation message 0xBIV050 as the BI
                            // RemoveConnection item. The message is logged at Error level whatever
                            // the answer.
                            bool result_Con = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (result_Con)
                            {
                                ReportViewModel vm_rem = (ReportViewModel)this.DataContext;
                                vm_rem.RemoveDBConnectionFromDatabase(model);
                            }
                            break;
                        case "RefreshDBConnections":

                            ReportViewModel vm_ref = (ReportViewModel)this.DataContext;
                            vm_ref.RefreshDBConnections();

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
            RadContextMenu menu = sender as RadContextMenu;
            RadTreeViewItem clickedItem = menu.GetClickedElement<RadTreeViewItem>();
        }

        /// <summary>
        /// Runs the view model's CaptureConnectionCommand with the BIModel held in the clicked
        /// button's CommandParameter. A sender that is not a RadButton, or a parameter that is not
        /// a BIModel, throws, and the catch logs it.
        /// </summary>
        private void capture_img_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportViewModel vm = (ReportViewModel)this.DataContext;
                BIModel model = (BIModel)((RadButton)sender).CommandParameter;
                vm.CaptureConnectionCommand.Execute(model);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Button version of the ResetConnection menu item for the BIModel in the button's
        /// CommandParameter. It removes the stored catalog, refreshes the node, then clears each
        /// child's Selenium driver pool under the key "{Id}_{ActualUserName}". Failures are logged.
        /// </summary>
        private void RefreshCatalog_TableauClick(object sender, RoutedEventArgs e)
        {
            try
            {
                RadButton button = sender as RadButton;
                BIModel model = (BIModel)button.CommandParameter;
                {

                    TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                    TreeModelData.Instance.RefershUser(model);
                    foreach (BIModel child in model.Children)
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }

}
