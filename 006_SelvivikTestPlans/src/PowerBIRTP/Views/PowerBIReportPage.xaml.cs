/*
 * Code-behind for a WPF user control that holds a Telerik tree of BI connection nodes, a tab
 * control of test-case grids and a breadcrumb bar. Dragging BIModel or DBModel nodes from the tree
 * onto the tab control clones them and raises a change event that carries the test plan name. A
 * BIModel drop is accepted only when the view model has no BIModel, its BIModel has Id 0, or the
 * Mappings match. Expanding a tree node fetches a token and children through PowerBIServiceContext
 * on a worker thread, then spreads cookie and session data through the matching Connection's
 * subtree. Context-menu items navigate to connection screens, refresh or remove users and
 * connections, and add or remove favourite reports. Grid, tab and breadcrumb handlers change
 * selection flags, write the view model's WorkspaceCollection back into the current step, and
 * rebuild the breadcrumb from a test case's Parent chain; most handlers cast DataContext to
 * PowerBIReportPageViewModel, so it must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


using System.Windows.Media;
using System.Windows.Media.Animation;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Telerik.Windows.Controls.TreeView;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;


namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    public partial class PowerBIReportPage : UserControl, IView
    {
        /// <summary>
        /// Breadcrumb parts. Each clickable crumb is an outer TextBlock that holds a Hyperlink,
        /// which in turn holds an inner TextBlock with the label. Build_BreadCrumb replaces most of
        /// these instances on each rebuild. The All_Workspace trio is created only in the
        /// All_Workspaces case and is then reused as the first crumb at every deeper level.
        /// </summary>
        private Hyperlink Hyper_All_Workspace = new Hyperlink();
        private Hyperlink Hyper_Workspace = new Hyperlink();
        private Hyperlink Hyper_Report = new Hyperlink();
        private Hyperlink Hyper_Page = new Hyperlink();
        /// <summary>
        /// Inline_* blocks hold the label text inside a Hyperlink. Outline_* blocks are the
        /// elements added to the Breadcrumb panel. The last crumb of a path is a plain Outline_*
        /// block with Text set and no link.
        /// </summary>
        private TextBlock Inline_Textblock_All_Workspace = new TextBlock();
        private TextBlock Inline_Textblock_Workspace = new TextBlock();
        private TextBlock Inline_Textblock_Report = new TextBlock();
        private TextBlock Inline_Textblock_Page = new TextBlock();
        private TextBlock Inline_Textblock_Visual = new TextBlock();
        private TextBlock Outline_Textblock_All_Workspace = new TextBlock();
        private TextBlock Outline_Textblock_Workspace = new TextBlock();
        private TextBlock Outline_Textblock_Report = new TextBlock();
        private TextBlock Outline_Textblock_Page = new TextBlock();
        private TextBlock Outline_Textblock_Visual = new TextBlock();
        /// <summary>
        /// Separators show " &gt; " between crumbs. Separator0 is created again on every rebuild.
        /// The other three are reused, but each is added only after the panel has been cleared, so
        /// no separator appears twice in the panel.
        /// </summary>
        private TextBlock Separator = new TextBlock();
        private TextBlock Separator1 = new TextBlock();
        private TextBlock Separator2 = new TextBlock();
        private TextBlock Separator0 = new TextBlock();

        /// <summary>
        /// The third argument of each registration is handledEventsToo. It lets these handlers run
        /// even after the tab control's or tree's own drag-drop logic has marked the event handled.
        /// </summary>
        public PowerBIReportPage()
        {
            InitializeComponent();
            // The tab control is the only drop target handled here. OnDragOver checks whether a
            // drop is allowed, and OnDrop turns the dragged nodes into change events.
            DragDropManager.AddDragOverHandler(RTabControl, this.OnDragOver, true);
            DragDropManager.AddDropHandler(RTabControl, this.OnDrop, true);
            // The tree gets only a drag-over handler. It sets DropAction.None for tree payloads,
            // so nodes dragged over the tree itself show that no drop is possible there.
            DragDropManager.AddDragOverHandler(xTreeView, this.OnDragOverTree, true);
        }

        /// <summary>
        /// One-shot guard for OnDrop. OnDragOver clears it on every drag-over and OnDrop sets it
        /// before doing any work. A second Drop event with no drag-over in between is therefore
        /// ignored, so the same nodes are not added twice.
        /// </summary>
        public bool hasDropped { get; set; } = false;

        /// <summary>
        /// Same logic as OnDragOverTree: a payload that is not from a tree gets the Copy effect,
        /// and a tree payload is marked as not droppable.
        /// </summary>
        private void OnDragOverTreeDB(object sender, DragEventArgs e)
        {
            {
                    // GetDataFromObject returns null when the payload carries no
                    // TreeViewDragDropOptions, as when the drag started outside a RadTreeView. In
                    // that case the Copy effect is allowed and the handler stops.
                    var dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                    if (dragOptions == null)
                    {
                        e.Effects = System.Windows.DragDropEffects.Copy;
                        e.Handled = true;
                        return;
                    }

                    dragOptions.DropAction = DropAction.None;
                    dragOptions.UpdateDragVisual();

                    e.Handled = true;
            }
        }

        private void OnDragOverTree(object sender, DragEventArgs e)
        {
            {
                    // A payload that is not from a tree gets the Copy effect. For a tree payload,
                    // DropAction.None plus UpdateDragVisual makes the drag cue show that no drop
                    // is possible over the tree.
                    var dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                    if (dragOptions == null)
                    {
                        e.Effects = System.Windows.DragDropEffects.Copy;
                        e.Handled = true;
                        return;
                    }

                    dragOptions.DropAction = DropAction.None;
                    dragOptions.UpdateDragVisual();

                    e.Handled = true;
            }
        }

        /// <summary>
        /// Runs repeatedly while a drag moves over the tab control. It decides whether the drop
        /// would be accepted and updates the drag cue to match.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Clearing the guard here re-arms OnDrop for the drop that ends this gesture.
            hasDropped = false;
            {
                var dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (dragOptions == null)
                {

                    e.Effects = System.Windows.DragDropEffects.Copy;
                    e.Handled = true;
                    return;
                }

                // The direct cast throws if DataContext is not this view model type, and nothing
                // in this method catches that.
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                // viewModel.canDrag gates the whole check. This method can only lower it: the
                // block runs only while it is true, and the only assignment inside stores
                // IsDragPossible's result. So once a drag is rejected, later drag-overs skip the
                // check and the alert until canDrag is set true elsewhere.
                if (dragOptions.DraggedItems != null && dragOptions.DraggedItems.Count() > 0 && viewModel.canDrag)
                {
                    try
                    {
                        // Only the first dragged item is tested. If that item is not a BIModel (a
                        // DBModel, for example), canDrag is left as it was and the drop is
                        // offered.
                        object rItem = dragOptions.DraggedItems.FirstOrDefault();
                        if (rItem is BIModel)
                        {
                            // Mapping test. For example, if the view model's BIModel has Id 5 and
                            // the dragged node has a different Mapping, the result is false and
                            // the branch below rejects the drop.
                            viewModel.canDrag = IsDragPossible(rItem);
                        }
                        if (viewModel.canDrag)
                        {

                            (dragOptions.DragVisual as TreeViewDragVisual).IsDropPossible = viewModel.canDrag;
                            // Move is what the tree drag visual shows as an allowed drop.
                            // UpdateDragVisual refreshes the cue after IsDropPossible and
                            // DropAction are changed.
                            dragOptions.DropAction = DropAction.Move;
                            dragOptions.UpdateDragVisual();
                        }
                        else
                        {
                            dragOptions.DropAction = DropAction.None;
                            dragOptions.UpdateDragVisual();
                        }
                        // On rejection the user gets an alert with the 0xBIV048 message and a
                        // warning is logged. The return skips e.Handled, so the event continues to
                        // other handlers.
                        if (!viewModel.canDrag)
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                            return;
                        }
                    }

                    catch (Exception)
                    {
                        dragOptions.DropAction = DropAction.None;
                        dragOptions.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when the view model has no BIModel, when that BIModel's Id is 0, or when
        /// its Mapping equals the dragged node's Mapping. Both callers test for BIModel before
        /// calling, because the cast below throws for any other type.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool result = true;
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
            if (viewModel.BIModel != null)
            {

                BIModel model = (BIModel)item;
                if (viewModel.BIModel.Id == 0 || (viewModel.BIModel.Mapping == model.Mapping))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;

        }
        /// <summary>
        /// Turns each accepted dragged node into a change event through AddDataToControl. The
        /// hasDropped guard makes the work happen once per gesture.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!hasDropped)
            {
                hasDropped = true;
                {
                    var dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                    if (dragOptions == null)
                    {
                        // A drop that did not come from a tree is accepted with the Move effect,
                        // but nothing is added.
                        e.Effects = System.Windows.DragDropEffects.Move;
                        e.Handled = true;
                        return;
                    }
                    PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                    if (viewModel != null && dragOptions.DraggedItems != null && dragOptions.DraggedItems.Count() > 0)
                    {
                        try
                        {
                            // Items are handled in drag order. A BIModel that fails the Mapping
                            // test is skipped, and the items after it are still processed.
                            foreach (var item in dragOptions.DraggedItems.AsEnumerable())
                            {
                                if (item is TestPlan)
                                {
                                }
                                else if (item is BIModel)
                                {
                                    if (!IsDragPossible(item))
                                    {
                                        continue;
                                    }
                                    // Clone's result, not the tree's own node object, is what is
                                    // passed on to AddDataToControl.
                                    BIModel refCloned = (BIModel)((BIModel)item).Clone(true);
                                    AddDataToControl(refCloned);
                                }
                                else if (item is DBModel)
                                {
                                    // DBModel items skip the Mapping test and are cloned through
                                    // their own parameterless Clone.
                                    var refCloned = ((DBModel)item).Clone();
                                    AddDataToControl(refCloned);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            dragOptions.DropAction = DropAction.None;
                            dragOptions.UpdateDragVisual();
                        }
                    }
                    e.Handled = true;
                }
            }
        }
        

        /// <summary>
        /// The control adds nothing itself. It raises EventsHandler.RaiseOnChange with the item as
        /// Data, TypeId Behaviour and the current test plan's name, so DataContext and its TestPlan
        /// must both be set.
        /// </summary>
        public void AddDataToControl(object item)
        {
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
            CommonEventArgs eventArgs = new CommonEventArgs { Data = item, TypeId = EventArgType.Behaviour, Name = viewModel.TestPlan.Name };
            EventsHandler.RaiseOnChange(this, eventArgs);
        }

        /// <summary>
        /// Header checkbox of grid_Details. It sets IsSelected on every row in the grid's Items to
        /// match the box, then stores the shared collection in the current step.
        /// </summary>
        private void CheckBox_Checked_Report(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                var dataGrid = this.grid_Details;
                // Cast is lazy, so a row that is not a PBITestCaseBase throws only when the loop
                // reaches it. The catch below then logs it.
                IEnumerable<PBITestCaseBase> dataGridCollection = dataGrid.Items.Cast<PBITestCaseBase>();
                if (viewModel != null)
                {
                    // .Value throws when IsChecked is null (the three-state indeterminate value).
                    // That exception is logged by the catch.
                    if ((sender as CheckBox).IsChecked.Value)
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = true;
                        }
                    }
                    else
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = false;
                        }
                    }
                    // The step keeps WorkspaceCollection under the PBITestCaseBaseModel_Collection
                    // key, so the new IsSelected flags on its items go with the step's parameters.
                    // When the collection is null, the step's parameter is left untouched.
                    if (viewModel.WorkspaceCollection != null)
                        viewModel.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, viewModel.WorkspaceCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same select-all behaviour as the report grid, applied to grid_Page_Details.
        /// </summary>
        private void CheckBox_Checked_Page(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                var dataGrid = this.grid_Page_Details;
                IEnumerable<PBITestCaseBase> dataGridCollection = dataGrid.Items.Cast<PBITestCaseBase>();
                if (viewModel != null)
                {
                    if ((sender as CheckBox).IsChecked.Value)
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = true;
                        }
                    }
                    else
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = false;
                        }
                    }
                    if (viewModel.WorkspaceCollection != null)
                        viewModel.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, viewModel.WorkspaceCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same select-all behaviour for grid_Visual_WithoutData_Details. This handler has no
        /// try/catch, so any exception here goes to the WPF dispatcher instead of the log.
        /// </summary>
        private void CheckBox_Checked_VisualNoData(object sender, RoutedEventArgs e)
        {
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
            var dataGrid = this.grid_Visual_WithoutData_Details;
            IEnumerable<PBITestCaseBase> dataGridCollection = dataGrid.Items.Cast<PBITestCaseBase>();
            if (viewModel != null)
            {
                if ((sender as CheckBox).IsChecked.Value)
                {
                    foreach (PBITestCaseBase testcase in dataGridCollection)
                    {
                        testcase.IsSelected = true;
                    }
                }
                else
                {
                    foreach (PBITestCaseBase testcase in dataGridCollection)
                    {
                        testcase.IsSelected = false;
                    }
                }
                if (viewModel.WorkspaceCollection != null)
                    viewModel.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, viewModel.WorkspaceCollection);

            }
        }
        /// <summary>
        /// Same select-all behaviour for grid_Visual_Details.
        /// </summary>
        private void CheckBox_Checked_VisualData(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                var dataGrid = this.grid_Visual_Details;
                IEnumerable<PBITestCaseBase> dataGridCollection = dataGrid.Items.Cast<PBITestCaseBase>();
                if (viewModel != null)
                {
                    if ((sender as CheckBox).IsChecked.Value)
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = true;
                        }
                    }
                    else
                    {
                        foreach (PBITestCaseBase testcase in dataGridCollection)
                        {
                            testcase.IsSelected = false;
                        }
                    }
                    if (viewModel.WorkspaceCollection != null)
                        viewModel.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, viewModel.WorkspaceCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Load-on-demand for a tree node. The steps run in order: inherit or clear the session
        /// from the parent, make sure a Power BI token exists, fetch and append children, then
        /// spread the newest session through the matching Connection's subtree. This is async void,
        /// so the outer try/catch is the only place its exceptions are seen.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            try
            {
                RadTreeViewItem item = (RadTreeViewItem)e.OriginalSource;
                if (item != null && item.Item is BIModel)
                {
                    BIModel model = (BIModel)item.Item;
                    try
                    {
                        // Session inheritance skips parents of type Host. A node without a parent
                        // keeps its own cookie and session fields.
                        if (model.Parent != null && model.Parent.ModelType != BIModelType.Host)
                        {
                            // Compares creation times. If the parent's session is at least as
                            // recent (parent at T2, child at T1 with T2 >= T1), the child takes
                            // the parent's cookies, session id, wSession and time.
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
                                // The parent's session is older than the child's here. The child's
                                // cookies, SessionId and wSession are cleared, but its
                                // CookieSession_CreatedTime is kept.
                                model.SessionId = string.Empty;
                                model.wSession = null;
                                model.Additional_cookie = null;
                                model.Cookie = null;
                            }

                        }

                        // Repository nodes skip both the token step and the child fetch below.
                        // They still take part in the session pass that follows.
                        if (model.ModelType != BIModelType.Repository)
                        {
                            // The token is fetched on the thread pool only for Power BI nodes
                            // whose token IsTokenAlive reports as dead. In a WPF event handler the
                            // await resumes on the UI thread, so the model and tree-item updates
                            // after it run there.
                            if (model.BI_Type.softwareType == BISoftware.POWER_BI && (!PowerBIServiceContext.Instance.IsTokenAlive(model)))
                            {
                                model.AccessToken = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.Get_Token(model));
                            }

                            // With no token there is nothing to load. The user sees the 0xBIV065
                            // message, a warning is logged, and the node's loading state is
                            // cleared so the expander does not stay in the busy state.
                            if (string.IsNullOrEmpty(model.AccessToken) && (model.BI_Type.softwareType == BISoftware.POWER_BI))
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }
                            BIModel updateModel = GetBIModelUser(model);
                        }
                        // Starts as an empty list. Branches that never fetch then reach the count
                        // checks with zero items instead of null.
                        List<BIModel> refCloned = new List<BIModel>();
                        if (model.ModelType != BIModelType.Repository)
                        {
                            // Power BI Model nodes always fetch their children, and Children is
                            // created if it was null.
                            if (model.ModelType == BIModelType.Model && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                refCloned = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model));


                                if (refCloned != null && refCloned.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    // Fetched children are appended to whatever Children already
                                    // holds; the existing items are not replaced.
                                    refCloned.ForEach((BIModel f) => { model.Children.AddItem(f); });
                                }
                                // HasChildren follows the final Children count, not the number
                                // just fetched. A node that already had children keeps HasChildren
                                // true even when the fetch returns none.
                                if (model.Children.Count > 0)
                                {
                                    model.HasChildren = true;
                                }
                                else
                                {
                                    model.HasChildren = false;
                                }

                            }
                            else if (model.ModelType != BIModelType.Repository && model.ModelType != BIModelType.Model && model.ModelType != BIModelType.Dashboards && model.ModelType != BIModelType.Report && model.ModelType != BIModelType.PaginatedReport)
                            {
                                // For the remaining node types, only Power BI nodes that are not
                                // Page nodes fetch. Other software types and Page nodes keep the
                                // empty list, and only their existing Children decide HasChildren.
                                if (model.BI_Type.softwareType == BISoftware.POWER_BI && model.ModelType != BIModelType.Page)
                                {
                                    refCloned = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model));
                                }
                                if (refCloned != null && refCloned.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    refCloned.ForEach((BIModel f) => { model.Children.AddItem(f); });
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
                    catch (Exception ex)
                    {
                        // Errors from the session, token or child steps are only logged. The
                        // session pass below still runs.
                        Logger4Net.WriteException(ex);
                    }

                    // The loading flag is cleared here only when the node ended up with no
                    // children.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        item.IsLoadingOnDemand = false;
                    }

                    // Walks up to the nearest ancestor that is a Connection with the expanded
                    // node's Mapping. mapingHost stays the expanded node when no such ancestor
                    // exists.
                    BIModel current = model;
                    BIModel mapingHost = model;
                    while (current.Parent != null)
                    {

                        if (current.Parent.Mapping == model.Mapping && current.Parent.ModelType == BIModelType.Connection)
                        {
                            // The time compared is current's, the node directly below the
                            // Connection on the path. The values copied come from the expanded
                            // model. The Connection is updated when its own session is not newer
                            // than current's.
                            if (current.Parent.CookieSession_CreatedTime <= current.CookieSession_CreatedTime)
                            {
                                current.Parent.Additional_cookie = model.Additional_cookie;
                                current.Parent.Cookie = model.Cookie;
                                current.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                current.Parent.SessionId = model.SessionId;
                                current.Parent.wSession = model.wSession;
                            }

                            mapingHost = current.Parent;
                            break;
                        }
                        else
                        {
                            current = current.Parent;
                        }
                    }
                    // Starting from the Connection, or from the expanded node if none was found,
                    // the newest session is pushed down the whole subtree.
                    if (mapingHost.Children != null)
                    {
                        ChildRecursive(mapingHost);
                    }
                }

            }
            catch (Exception ex)
            {
                // Stops the node's loading state and shows the exception message to the user
                // before logging it.
                RadTreeViewItem item = (RadTreeViewItem)e.OriginalSource;
                item.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Depth-first walk that pushes a parent's session into children whose session is strictly
        /// older. Each child is updated before its own children are visited. For example, with a
        /// host at T3, a child at T1 and a grandchild at T2, both end at T3. Null children are
        /// skipped, and children that are not older are still walked.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel child in parent.Children)
            {
                if (child != null)
                {
                    if (child.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        child.Additional_cookie = parent.Additional_cookie;
                        child.Cookie = parent.Cookie;
                        child.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        child.SessionId = parent.SessionId;
                        child.wSession = parent.wSession;
                    }

                    ChildRecursive(child);
                }
            }
        }

        /// <summary>
        /// Follows Parent links up to the first Connection node, starting with the node itself. A
        /// node three levels below a Connection returns that Connection; a chain with no Connection
        /// returns null.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel biModelUser = null;
            if (model.ModelType == BIModelType.Connection)
            {
                biModelUser = model;
            }
            else if (model.Parent != null)
            {
                biModelUser = GetBIModelUser(model.Parent);
            }
            return biModelUser;
        }

        /// <summary>
        /// Context-menu dispatcher. It switches on the Name of the clicked menu control and acts on
        /// the BIModel bound to the right-clicked tree item. The finally block turns the busy
        /// indicator off after every item, including items that never turned it on.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            // Read before the try. The clicked element is captured once, and every case below
            // works on that item.
            RadTreeViewItem treeViewItem = ((RadContextMenu)sender).GetClickedElement<RadTreeViewItem>();
            try
            {
                {
                    var menuName = ((Control)e.Source).Name;

                    if (treeViewItem != null && treeViewItem.Item != null)
                    {
                        // The cast throws for an item that is not a BIModel. The catch logs it and
                        // no action runs.
                        BIModel menu = (BIModel)treeViewItem.Item;


                        switch (menuName)
                        {

                            // Raises two navigation events in order: first to Home with a
                            // Navigate=BIConnections parameter, then a BI_NewConnection event
                            // carrying a new empty BIModel.
                            case "AddBIConnection":
                                ProgressBarItem navigateToHome = new ProgressBarItem();
                                navigateToHome.Text = "Home";
                                navigateToHome.Parameters.SetParameterValue("Navigate", "BIConnections");
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = navigateToHome });
                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = new BIModel() });
                                break;
                            // Starts a new user for an existing connection. It builds a new
                            // BIModel with the node's Name, Url, BI_Type, ModelType and
                            // Repository, plus the licensed software types that are currently
                            // selected, then navigates to BI Connections with
                            // BI_New_User_Connection.
                            case "AddBIUser":
                                if (menu != null)
                                {
                                    BIModel refModel = (BIModel)menu;
                                    BIModel refold = new BIModel
                                    {
                                        Name = refModel.Name,
                                        Url = refModel.Url,
                                        BI_Type = refModel.BI_Type,
                                        ModelType = refModel.ModelType,
                                        BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable()),
                                        Repository = menu.Repository
                                    };
                                    ProgressBarItem navigateToBiconnection = new ProgressBarItem();
                                    navigateToBiconnection.Text = "BI Connections";
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = navigateToBiconnection });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_New_User_Connection", Data = refold });
                                }
                                break;
                            case "AddBISite":
                                break;
                            case "AddSite":
                                break;
                            // Turns the busy indicator on before RefreshBIConnections. The finally
                            // block turns it off as soon as this handler returns.
                            case "RefreshConnections":
                                ((PowerBIReportPageViewModel)DataSource).BusyModel.SetBusyIndicator(true, "Refreshing Connection...");
                                ((PowerBIReportPageViewModel)DataSource).RefreshBIConnections();
                                break;

                            // After the user node is refreshed, each child's Selenium driver pool
                            // is cleared. The pool key is "{Id}_{ActualUserName}", so a child with
                            // Id 12 and user "u1" clears pool "12_u1".
                            case "RefreshUser":
                                TreeModelData.Instance.RefershUser(menu);

                                foreach (var child in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{child.Id}_{child.ActualUserName}");
                                }
                                break;
                            // Same as RefreshUser, but the node's catalog is first removed from
                            // the database, and only then is the user refreshed and the driver
                            // pools cleared.
                            case "ResetConnection":
                                TreeModelData.Instance.RemoveCatalogFromDatabase(menu);
                                TreeModelData.Instance.RefershUser(menu);
                                foreach (var child in menu.Children)
                                {
                                    SeleniumDriverPoolManager.Instance.ClearPool($"{child.Id}_{child.ActualUserName}");
                                }
                                break;
                            // The warning is logged whatever the answer. DropUser runs only if the
                            // user confirms.
                            case "RemoveUser":
                                bool confirmRemove = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                                if (confirmRemove)
                                {

                                    TreeModelData.Instance.DropUser(menu);
                                }
                                break;
                            // Same confirm-then-act pattern as RemoveUser. The removal goes
                            // through the view model's RemoveConnectionFromDatabase.
                            case "RemoveConnection":
                                bool confirm = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                                if (confirm)
                                {

                                    ((PowerBIReportPageViewModel)DataSource).RemoveConnectionFromDatabase(menu);
                                }
                                break;
                            // EditUser, EditSite and EditConnection all navigate the same way. The
                            // step parameter BI_EditConnection and the BIConnections event both
                            // carry the tree's own node instance, not a new model.
                            case "EditUser":
                                BIModel userModel = (BIModel)menu;
                                if (userModel != null)
                                {
                                    BIModel refEditModelUser = userModel;
                                    ProgressBarItem navigateToBiconnection = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    navigateToBiconnection.Parameters.SetParameterValue("BI_EditConnection", refEditModelUser);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = navigateToBiconnection });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = (BIModel)refEditModelUser });
                                }
                                break;
                            // Export is handed to the view model with the clicked node.
                            case "Export":
                                ((PowerBIReportPageViewModel)DataSource).Export_Connection(menu);
                                break;


                            case "EditSite":
                                if (menu != null)
                                {
                                    BIModel refEditModel = (BIModel)menu;
                                    ProgressBarItem navigateToBiconnection = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    navigateToBiconnection.Parameters.SetParameterValue("BI_EditConnection", refEditModel);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = navigateToBiconnection });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = (BIModel)refEditModel });
                                }
                                break;


                            case "EditConnection":
                                if (menu != null)
                                {
                                    BIModel refEditModel = menu;
                                    ProgressBarItem navigateToBiconnection = new ProgressBarItem() { Text = "BI_EditConnection" };
                                    navigateToBiconnection.Parameters.SetParameterValue("BI_EditConnection", refEditModel);
                                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = navigateToBiconnection });
                                    EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = (BIModel)refEditModel });
                                }
                                break;



                            // Reconnect and PurgeCache raise the same OnAdd event, with the node
                            // as sender and the tree item attached. The Tag holding the menu name
                            // is the only thing that tells them apart.
                            case "Reconnect":
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs { Data = true, Tag = menuName, RadItem = treeViewItem });
                                break;
                            case "PurgeCache":
                                EventsHandler.RaiseOnAdd(menu, new CommonEventArgs { Data = true, Tag = menuName, RadItem = treeViewItem });
                                break;

                            // Only selected nodes of type Report, PaginatedReport or Cognos_Report
                            // are taken. The cast throws if any selected tree item is not a
                            // BIModel.
                            case "AddToFavourites":
                                List<BIModel> favouritesReport = xTreeView.SelectedItems.Select(r => ((BIModel)r)).Where(r => r.ModelType == BIModelType.Report || r.ModelType == BIModelType.PaginatedReport || r.ModelType == BIModelType.Cognos_Report).ToList();
                                if (favouritesReport.Count > 0)
                                {
                                    var favouritesReportCollection = new BIModelCollection(favouritesReport);



                                    // Walks to the root and copies FavoruiteId and Favourites from
                                    // every Connection ancestor with the same Mapping. The loop
                                    // does not break, so the topmost match wins.
                                    BIModel host = menu;
                                    while (host.Parent != null)
                                    {

                                        if (host.Parent.Mapping == menu.Mapping && host.Parent.ModelType == BIModelType.Connection)
                                        {
                                            menu.FavoruiteId = host.Parent.FavoruiteId;
                                            menu.Favourites = host.Parent.Favourites;
                                        }
                                        host = host.Parent;
                                    }
                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);
                                    // Merging happens only when the clicked node's parent is a
                                    // Workspaces node. From any other node, the existing
                                    // favourites are saved again without change.
                                    if (menu.Parent != null && menu.Parent.ModelType == BIModelType.Workspaces)
                                    {

                                        List<BIModel> newFavorites = favouritesReportCollection.ToList();
                                        Action<BIModel> action = delegate (BIModel r)
                                        {
                                            BIModel r_model = r;
                                            // Duplicate check on both Name and Paths. A report
                                            // that matches an entry on both is not added again,
                                            // while the same name under another path is added.
                                            var modelFav = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (modelFav == null)
                                            {
                                                favo.Add(r_model);
                                            }

                                        };
                                        newFavorites.ForEach(action);
                                    }

                                    // The favourites are saved as an XML string built from the
                                    // collection.
                                    string fav_Collection = XmlHelper.Serialize(favo);

                                    // A FavoruiteId of 0 means no saved favourites row yet, so it
                                    // is inserted; otherwise the row is updated. The BIFavourite
                                    // built after the insert takes menu.FavoruiteId as it stands
                                    // at that point, starts with an empty collection, and is added
                                    // only if no entry with that id exists.
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, fav_Collection);

                                        BIFavourite newModelFavourite = new BIFavourite()
                                        {
                                            Fav_Id = menu.FavoruiteId,
                                            BI_Conn_Id = menu.Id,
                                            User_Id = TreeModelData.Instance.LoginCredentials.UserId,
                                            Fav_Collection = new BIModelCollection()

                                        };
                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(newModelFavourite);
                                        }


                                    }

                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, fav_Collection);
                                    }

                                    // Reloads this favourites id from the selected repository
                                    // before the tree is updated below.
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                    // Second walk. This one stops at the nearest matching
                                    // Connection. host is then the node directly below it, and
                                    // host.Parent is the Connection.
                                    host = menu;
                                    while (host.Parent != null)
                                    {

                                        if (host.Parent.Mapping == menu.Mapping && host.Parent.ModelType == BIModelType.Connection)
                                        {
                                            var fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                var list_Fav_Insert = fav.Fav_Collection.ToList();
                                                list_Fav_Insert.ForEach(r =>
                                                {
                                                    // Each favourite is re-parented under host and takes
                                                    // the Connection's session time. Its context menus
                                                    // are rebuilt through the application dispatcher,
                                                    // and a failure for one favourite is logged without
                                                    // stopping the others.
                                                    r.Parent = host;
                                                    r.CookieSession_CreatedTime = host.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(() => {
                                                        try
                                                        {
                                                            r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                            r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                        }
                                                        catch(Exception ex)
                                                        {
                                                            Logger4Net.WriteException(ex);
                                                        }
                                                    });
                                                });
                                                // The Connection's favourites fields are updated,
                                                // and its child named "Favorites" gets the reloaded
                                                // collection as Children, so the tree shows the new
                                                // list.
                                                host.Parent.FavoruiteId = fav.Fav_Id;
                                                host.Parent.Favourites = fav.Fav_Collection;

                                                var favModel = host.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (favModel != null)
                                                {
                                                    favModel.Children = fav.Fav_Collection;
                                                }
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            host = host.Parent;
                                        }
                                    }
                                }

                                break;
                            // Mirrors AddToFavourites but removes entries. For each selected
                            // report, the first favourite with the same Name and Paths is taken
                            // out. Collecting ids, saving, reloading and re-parenting work the
                            // same way as when adding.
                            case "RemoveFavourites":
                                List<BIModel> removeFavouritesReport = xTreeView.SelectedItems.Select(r => ((BIModel)r)).Where(r => r.ModelType == BIModelType.Report || r.ModelType == BIModelType.PaginatedReport || r.ModelType == BIModelType.Cognos_Report).ToList();
                                if (removeFavouritesReport.Count > 0)
                                {



                                    var favouritesReportCollection = new BIModelCollection(removeFavouritesReport);
                                    BIModel host = menu;

                                    while (host.Parent != null)
                                    {
                                        if (host.Parent.Mapping == menu.Mapping && host.Parent.ModelType == BIModelType.Connection)
                                        {
                                            menu.FavoruiteId = host.Parent.FavoruiteId;
                                            menu.Favourites = host.Parent.Favourites;
                                        }
                                        host = host.Parent;
                                    }


                                    BIModelCollection favo = new BIModelCollection(menu.Favourites);
                                    // As when adding, entries change only when the clicked node's
                                    // parent is a Workspaces node. Otherwise the list is saved
                                    // unchanged.
                                    if (menu.Parent != null && menu.Parent.ModelType == BIModelType.Workspaces)
                                    {



                                        List<BIModel> newFavorites = favouritesReportCollection.ToList();
                                        Action<BIModel> action = delegate (BIModel r)
                                        {
                                            BIModel r_model = r;
                                            var modelFav = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                            if (modelFav != null)
                                            {
                                                favo.Remove(modelFav);
                                            }

                                        };
                                        newFavorites.ForEach(action);
                                    }

                                    string fav_Collection = XmlHelper.Serialize(favo);

                                    // Even a removal inserts a new favourites row when none exists
                                    // yet (FavoruiteId 0).
                                    if (menu.FavoruiteId == 0)
                                    {
                                        DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, fav_Collection);

                                        BIFavourite newModelFavourite = new BIFavourite()
                                        {
                                            Fav_Id = menu.FavoruiteId,
                                            BI_Conn_Id = menu.Id,
                                            User_Id = TreeModelData.Instance.LoginCredentials.UserId,
                                            Fav_Collection = new BIModelCollection()

                                        };
                                        if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        {
                                            TreeModelData.Instance.FavouritesCollection.Add(newModelFavourite);
                                        }


                                    }

                                    else
                                    {
                                        DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, fav_Collection);
                                    }
                                    TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);

                                    // Re-attaches the reloaded favourites under the nearest
                                    // matching Connection, the same way as after adding.
                                    host = menu;
                                    while (host.Parent != null)
                                    {

                                        if (host.Parent.Mapping == menu.Mapping && host.Parent.ModelType == BIModelType.Connection)
                                        {
                                            var fav = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                            if (fav != null)
                                            {
                                                var list_Fav_Insert = fav.Fav_Collection.ToList();
                                                list_Fav_Insert.ForEach(r =>
                                                {
                                                    r.Parent = host;
                                                    r.CookieSession_CreatedTime = host.Parent.CookieSession_CreatedTime;
                                                    ApplicationDispatcher.Instance.Dispatch(() => {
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
                                                host.Parent.FavoruiteId = fav.Fav_Id;
                                                host.Parent.Favourites = fav.Fav_Collection;

                                                var favModel = host.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                                if (favModel != null)
                                                {
                                                    favModel.Children = fav.Fav_Collection;
                                                }
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            host = host.Parent;
                                        }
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
            finally
            {
                ((PowerBIReportPageViewModel)DataSource).BusyModel.SetBusyIndicator(false);
            }
        }




        #region IView Members

        /// <summary>
        /// Returns DataContext only when it implements IViewModel, and null otherwise. The setter
        /// writes DataContext directly, so every binding on the page follows it.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set { this.DataContext = value; }
        }
        /// <summary>
        /// Each call creates a new view model and replaces the DataContext, so previous state such
        /// as CurrentStep is not carried over.
        /// </summary>
        public void InitializeViewSource()
        {
            PowerBIReportPageViewModel viewModel = new PowerBIReportPageViewModel();
            this.DataSource = viewModel;
        }

        /// <summary>
        /// Stores the step whose Parameters the checkbox handlers write the workspace collection
        /// into. It must be set before those handlers run.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null && this.DataSource != null)
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataSource;
                viewModel.CurrentStep = currentStep;
            }
        }
        #endregion

        /// <summary>
        /// The clicked tree item must be a PBITestCaseBase, or the cast throws. The tab is switched
        /// first; PBI_selected is filled only if it is still null, and then the grid selection
        /// follows the clicked node.
        /// </summary>
        private void xTreeView_Selected(object sender, RadRoutedEventArgs e)
        {
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataSource;
            PBITestCaseBase pbiTestCase = (PBITestCaseBase)((RadTreeViewItem)e.OriginalSource).Item;
            SelectTab(viewModel, pbiTestCase);
            if (viewModel.PBI_selected == null)
            {
                viewModel.PBI_selected = pbiTestCase;
            }
            viewModel.Change_Grid_Selection(pbiTestCase);


        }

        /// <summary>The grid of a node's kind, for a node chosen in the tree or opened from a grid.</summary>
        private static void SelectTab(PowerBIReportPageViewModel viewModel, PBITestCaseBase pbiTestCase)
        {
            // Model types not listed, such as PaginatedReport, fall through and leave the tab
            // index unchanged.
            switch (pbiTestCase.ModelType)
            {
                case BIModelType.WorkSpace:
                    viewModel.TabSelectedIndex = 0;
                    break;
                case BIModelType.Model:
                case BIModelType.Report:
                    viewModel.TabSelectedIndex = 1;
                    break;
                case BIModelType.Page:
                case BIModelType.ReportPage:
                    // During a stress run, page nodes keep the current tab instead of moving to
                    // the page grid.
                    if(!(viewModel.TestPlan.IsStressRun))
                    {
                      viewModel.TabSelectedIndex = 2;
                    }
                    
                    break;
                case BIModelType.Visual:
                    break;
            }
        }

        private void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {

        }

        private void CheckBox_Checked2(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A row checkbox has already changed its own item through binding. This handler only
        /// stores the shared collection in the current step again.
        /// </summary>
        private void CheckBox_Checked_Child(object sender, RoutedEventArgs e)
        {
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataSource;
            if (viewModel != null)
            {

                viewModel.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, viewModel.WorkspaceCollection);
            }
        }

        /// <summary>
        /// Changing the data tab makes the view model refresh grid selection with no specific node.
        /// </summary>
        private void DataTabControl_SelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {
            PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataSource;
            if (viewModel != null)
            {
                viewModel.Change_Grid_Selection();
            }
        }

        private void OnComboBoxLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the selected user's roles in the multi-select combo. The previous selection is
        /// cleared, then each comma-separated role name is trimmed and the first item with exactly
        /// that RoleName is selected. For example, "Admin, Viewer" selects the items named Admin
        /// and Viewer. Names that match no item are ignored.
        /// </summary>
        private void User_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                radComboBox.UnselectAll();
                Selvivik.TestPlans.PowerBIRTP.ViewModel.PowerBIReportPageViewModel viewmodel = (PowerBIReportPageViewModel)this.DataContext;
                string[] UserRoles = viewmodel.SelectedUser.Roles.Split(',');

                foreach (string roleName in UserRoles)
                {
                    foreach (var obj in radComboBox.Items)
                    {
                        Roles role = (Roles)obj;
                        if (role.RoleName.Equals(roleName.Trim()))
                        {
                            radComboBox.SelectedItems.Add(obj);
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
        /// TextBox.Text bindings update their source on lost focus by default. Pressing Enter
        /// pushes the typed value at once instead.
        /// </summary>
        private void tbCurrentPage_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && e.Key == Key.Enter)
            {
                var be = textBox.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
            }
        }

        /// <summary>
        /// Stores the combo's selection text as the selected user's Roles and attaches that user to
        /// the selected test case. If that step fails it is logged, and the save still goes ahead:
        /// IsSaved is cleared and SaveTestcaseCommand runs with an empty parameter.
        /// </summary>
        private void btnSaveAssertions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = (PowerBIReportPageViewModel)this.DataContext;
                try
                {
                    viewModel.SelectedUser.Roles = radComboBox.SelectionBoxItem.ToString();
                    viewModel.PBI_selected.UsersRoleList = viewModel.SelectedUser;
                }
                catch (Exception ex0)
                {
                    Logger4Net.WriteException(ex0);
                }
                viewModel.PBI_selected.IsSaved = false;
                viewModel.SaveTestcaseCommand.Execute("");
            }
            catch { }
        }

        

        /// <summary>
        /// Runs only when the tab at index 3 is chosen and the BIModel is a PBI_Desktop app. It
        /// restores the saved row-level-security user and roles of the selected test case into the
        /// user selector and the role combo.
        /// </summary>
        private void Pages_Tab_Control_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            try
            {
                if ((sender as RadTabControl).SelectedIndex == 3)
                {
                    var viewModel = (PowerBIReportPageViewModel)this.DataContext;

                    if (viewModel.BIModel.App_Type.Equals(PowerBiAppType.PBI_Desktop))
                    {
                        viewModel.rLS_PowerBI_Model = viewModel.Settings.Selected_SecurityModel;
                        if (!string.IsNullOrEmpty(viewModel.PBI_selected.UsersRoleList.UserName))
                        {
                            // The user is found by UserName ignoring case, then given the roles
                            // stored on the test case. Re-selecting the roles in the combo uses
                            // exact, case-sensitive names. If no user matches, the Roles
                            // assignment throws and the catch logs it.
                            viewModel.SelectedUser = viewModel.rLS_PowerBI_Model.UsersList.Where(p => p.UserName.Equals(viewModel.PBI_selected.UsersRoleList.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            viewModel.SelectedUser.Roles = viewModel.PBI_selected.UsersRoleList.Roles;
                            radComboBox.UnselectAll();
                            string [] UserRoles= viewModel.SelectedUser.Roles.Split(',');

                            foreach (string roleName in UserRoles)
                            {
                                foreach (var obj in radComboBox.Items)
                                {
                                    Roles role = (Roles)obj;
                                    if (role.RoleName.Equals(roleName.Trim()))
                                    {
                                        radComboBox.SelectedItems.Add(obj);
                                        break;
                                    }
                                }
                            }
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
        /// The button's CommandParameter must be a BIModel. It is handed to the view model's
        /// CaptureConnectionCommand.
        /// </summary>
        private void capture_img_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewmodel = (PowerBIReportPageViewModel)this.DataContext;
                var model = (BIModel)((RadButton)(sender as RadButton)).CommandParameter;
                viewmodel.CaptureConnectionCommand.Execute(model);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens a test case from a grid hyperlink. The tab is switched first, then OpenCommand
        /// runs, then the breadcrumb is rebuilt from the clicked test case itself, not from
        /// PBI_selected.
        /// </summary>
        private void Open_Click_Action(object sender, RoutedEventArgs e)
        {
            try
            {
                var testcase = (PBITestCaseBase)((Hyperlink)(sender as Hyperlink)).CommandParameter;
                var viewModel = (PowerBIReportPageViewModel)this.DataContext;
                SelectTab(viewModel, testcase);
                viewModel.OpenCommand.Execute(testcase);
                Build_BreadCrumb(testcase);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Rebuilds the breadcrumb from the test case's Parent chain. Each ancestor becomes a
        /// hyperlink whose CommandParameter is that ancestor's Test_CaseId, and the node itself is
        /// plain text. A chain shorter than its type expects throws a NullReferenceException, which
        /// is logged and leaves the crumbs added so far.
        /// </summary>
        private void Build_BreadCrumb(PBITestCaseBase testcase)
        {
            try
            {
                if (testcase == null)
                {
                    // A null test case empties the breadcrumb and stops there.
                    Breadcrumb.Children.Clear();
                    return;
                }

                // This is requirement of every BreadCrumb this textblock creates a > mark
                Separator0 = new TextBlock();
                Separator0.FontSize = 10;
                Separator0.Text = " > ";
                Separator0.VerticalAlignment = VerticalAlignment.Center;
                // Made visible before the switch. A model type with no case here, such as Report,
                // leaves the previous crumbs in place.
                Breadcrumb.Visibility = Visibility.Visible;
                switch (testcase.ModelType)
                {
                    // Top level: the root link "All Reports" (CommandParameter 0) is built and the
                    // bar is hidden. It is built anyway because deeper levels add this same
                    // element as their first crumb.
                    case BIModelType.All_Workspaces:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Visibility = Visibility.Hidden;
                        Hyper_All_Workspace = new Hyperlink();
                        Inline_Textblock_All_Workspace = new TextBlock();
                        Outline_Textblock_All_Workspace = new TextBlock();
                        Hyper_All_Workspace.CommandParameter = 0;
                        // A new Hyperlink is created just before Click is attached, so each link
                        // carries exactly one handler.
                        Hyper_All_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_All_Workspace.Text = "All Reports";
                        Hyper_All_Workspace.Inlines.Add(Inline_Textblock_All_Workspace);
                        Outline_Textblock_All_Workspace.Inlines.Add(Hyper_All_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        break;

                    // Workspace level: root link, separator, then the workspace name as plain text
                    // in the reused Outline_Textblock_Workspace.
                    case BIModelType.WorkSpace:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Outline_Textblock_Workspace.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Workspace.FontSize = 12;
                        Outline_Textblock_Workspace.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);
                        break;

                    // Report level: root > parent workspace link > report name. This needs one
                    // Parent.
                    case BIModelType.Model:
                    case BIModelType.PaginatedReport:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        Hyper_Workspace.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);



                        // The shared Separator instance is safe to re-add only because Clear has
                        // already removed it from the panel.
                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        Outline_Textblock_Report.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Report.FontSize = 12;
                        Outline_Textblock_Report.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Report);
                        break;

                    // Page level: root > grandparent workspace link > parent report link > page
                    // name. This needs two Parent levels.
                    case BIModelType.Page:
                    case BIModelType.ReportPage:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);



                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        Hyper_Report.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);


                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);
                        Outline_Textblock_Page.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Page.FontSize = 12;
                        Outline_Textblock_Page.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Page);
                        break;

                    // Visual level: root > workspace link > report link > page link > visual. This
                    // needs three Parent levels.
                    case BIModelType.Visual:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        Hyper_Report.CommandParameter = testcase.Parent.Parent.Test_CaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);
                        Hyper_Page = new Hyperlink();
                        Inline_Textblock_Page = new TextBlock();
                        Outline_Textblock_Page = new TextBlock();
                        Hyper_Page.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Page.Click += Bread_Crumb_Click;
                        Inline_Textblock_Page.Text = testcase.Parent.Name;
                        Hyper_Page.Inlines.Add(Inline_Textblock_Page);
                        Outline_Textblock_Page.Inlines.Add(Hyper_Page);
                        Breadcrumb.Children.Add(Outline_Textblock_Page);


                        Separator2.FontSize = 10;
                        Separator2.Text = " > ";
                        Separator2.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator2);
                        Outline_Textblock_Visual.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Visual.FontSize = 12;
                        // The visual is shown by its Title when it has one, otherwise by its Name.
                        // The cast throws if the Visual node is not a PBIVisual.
                        if (!string.IsNullOrEmpty(((PBIVisual)testcase).Title))
                        {
                            Outline_Textblock_Visual.Text = ((PBIVisual)testcase).Title;
                        }
                        else
                        {
                            Outline_Textblock_Visual.Text = testcase.Name;
                        }
                        Breadcrumb.Children.Add(Outline_Textblock_Visual);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The crumb's Test_CaseId goes to the view model as a string, so the root crumb sends "0".
        /// The breadcrumb is then rebuilt from whatever PBI_selected is after the view model has
        /// handled the click.
        /// </summary>
        private void Bread_Crumb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                viewModel.Bread_Crumb_Click((sender as Hyperlink).CommandParameter.ToString());
                Build_BreadCrumb(viewModel.PBI_selected);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Keeps the breadcrumb in step with the view model's selected test case after the tree
        /// selection changes.
        /// </summary>
        private void xTreeView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel viewModel = (PowerBIReportPageViewModel)this.DataContext;
                Build_BreadCrumb(viewModel.PBI_selected);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Switches a report row into edit mode. The TextBlock named Report_Name_Hyperlink is
        /// hidden and its text copied into every TextBox in the row; the text boxes are shown, the
        /// edit button is hidden, and Save and Cancel are shown. If several blocks share that name,
        /// the last one's text is used.
        /// </summary>
        private void Report_Name_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Edit_button = sender as RadButton;
                GridViewRow gridViewRow = Edit_button.ParentOfType<GridViewRow>();
                IEnumerable<TextBox> control = gridViewRow.ChildrenOfType<TextBox>();
                string report_name = string.Empty;
                IEnumerable<TextBlock> TextBlock_control = gridViewRow.ChildrenOfType<TextBlock>();
                foreach (TextBlock txtBlock in TextBlock_control)
                {
                    if (txtBlock.Name == "Report_Name_Hyperlink")
                    {
                        txtBlock.Visibility = Visibility.Collapsed;
                        report_name = txtBlock.Text;
                    }
                }
                foreach (TextBox txtbox in control)
                {
                    txtbox.Visibility = Visibility.Visible;
                    txtbox.Text = report_name;
                }
                IEnumerable<RadButton> Btncontrol = gridViewRow.ChildrenOfType<RadButton>();
                foreach (RadButton btn in Btncontrol)
                {
                    if (btn.Name == "editbtn")
                    {
                        btn.Visibility = Visibility.Collapsed;
                    }
                    else if (btn.Name == "savebtn")
                    {
                        btn.Visibility = Visibility.Visible;
                    }
                    else if (btn.Name == "canceltbtn")
                    {
                        btn.Visibility = Visibility.Visible;
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Leaves edit mode and saves only when the name changed. The last TextBox visited gives
        /// the new name. For example, an old name "Sales" and a typed "Sales Q1" calls
        /// Save_Report_Name with the row's Test_CaseId and then renames the row's PBIReport, which
        /// must be the row's Item.
        /// </summary>
        private void Report_Name_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Edit_button = sender as RadButton;
                var viewModel = (PowerBIReportPageViewModel)this.DataContext;
                GridViewRow gridViewRow = Edit_button.ParentOfType<GridViewRow>();
                IEnumerable<TextBlock> TextBlock_control = gridViewRow.ChildrenOfType<TextBlock>();
                IEnumerable<TextBox> control = gridViewRow.ChildrenOfType<TextBox>();
                string report_name = string.Empty;
                string report_name_cell = string.Empty;

                foreach (TextBlock txtBlock in TextBlock_control)
                {
                    if (txtBlock.Name == "Report_Name_Hyperlink")
                    {
                        txtBlock.Visibility = Visibility.Visible;
                        report_name = txtBlock.Text;
                    }
                }
                foreach (TextBox txtbox in control)
                {
                    txtbox.Visibility = Visibility.Collapsed;
                    report_name_cell = txtbox.Text;
                }
                IEnumerable<RadButton> Btncontrol = gridViewRow.ChildrenOfType<RadButton>();
                foreach (RadButton btn in Btncontrol)
                {
                    if (btn.Name == "editbtn")
                    {
                        btn.Visibility = Visibility.Visible;
                    }
                    else if (btn.Name == "savebtn")
                    {
                        btn.Visibility = Visibility.Collapsed;
                    }
                    else if (btn.Name == "canceltbtn")
                    {
                        btn.Visibility = Visibility.Collapsed;
                    }

                }

                // The name on screen is compared with the typed text, so an unchanged name causes
                // no save.
                if (report_name != report_name_cell)
                {
                    PBIReport pbiReport = gridViewRow.Item as PBIReport;
                    viewModel.Save_Report_Name(pbiReport.Test_CaseId, report_name_cell);
                    pbiReport.Name = report_name_cell;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Restores view mode without reading the TextBox. The typed text stays in the hidden box
        /// until the next Edit click overwrites it with the current name.
        /// </summary>
        private void Report_Name_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var Edit_button = sender as RadButton;
                GridViewRow gridViewRow = Edit_button.ParentOfType<GridViewRow>();
                IEnumerable<TextBlock> TextBlock_control = gridViewRow.ChildrenOfType<TextBlock>();
                IEnumerable<TextBox> control = gridViewRow.ChildrenOfType<TextBox>();

                foreach (TextBlock txtBlock in TextBlock_control)
                {
                    if (txtBlock.Name == "Report_Name_Hyperlink")
                    {
                        txtBlock.Visibility = Visibility.Visible;
                    }
                }
                foreach (TextBox txtbox in control)
                {
                    txtbox.Visibility = Visibility.Collapsed;
                }
                IEnumerable<RadButton> Btncontrol = gridViewRow.ChildrenOfType<RadButton>();
                foreach (RadButton btn in Btncontrol)
                {
                    if (btn.Name == "editbtn")
                    {
                        btn.Visibility = Visibility.Visible;
                    }
                    else if (btn.Name == "savebtn")
                    {
                        btn.Visibility = Visibility.Collapsed;
                    }
                    else if (btn.Name == "canceltbtn")
                    {
                        btn.Visibility = Visibility.Collapsed;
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
