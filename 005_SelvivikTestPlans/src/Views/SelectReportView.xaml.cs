/*
 * Code-behind for a view where BI report nodes and database nodes are dragged from tree views onto
 * a tab control, the trees are loaded lazily, and tree nodes are acted on through a context menu.
 * On drag-over, a dragged BIModel is checked against the view model's current BIModel mapping. On
 * drop, each accepted item is cloned and published through EventsHandler with the test plan name.
 * The hasDropped flag is cleared on each drag-over of the tab control and set by the first drop,
 * so one drag yields at most one drop pass. Lazy loading renews or inherits a node's session,
 * fetches its children on a worker thread for each software type, then pushes the freshest session
 * up to the owning User node and down its subtree. Several handlers cast DataContext straight to
 * BIPhysicalQueryViewModel, so they need that view model as the DataContext.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Control = System.Windows.Controls.Control;
namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for SelectReportView.xaml
    /// </summary>
    public partial class SelectReportView : UserControl
    {
        /// <summary>
        /// Guards OnDrop against running twice for one drag. OnDragOver clears it and OnDrop sets
        /// it before doing any work, so a second drop event that arrives without a new drag-over on
        /// RTabControl is ignored.
        /// </summary>
        private bool _hasDropped;

        /// <summary>
        /// Public wrapper over _hasDropped with no extra logic; the drag handlers read and write
        /// the flag through this property.
        /// </summary>
        public bool hasDropped
        {
            get { return _hasDropped; }
            set { _hasDropped = value; }
        }

        public SelectReportView()
        {
            InitializeComponent();
            // The handlers are added with handledEventsToo set to true, so they still run when the
            // Telerik tab control or tree view has already marked the drag event as handled.
            Telerik.Windows.DragDrop.DragDropManager.AddDragOverHandler(RTabControl, OnDragOver, true);
            Telerik.Windows.DragDrop.DragDropManager.AddDropHandler(RTabControl, OnDrop, true);
            // Only a drag-over handler is attached to xTreeView. Its job is to stop nodes from
            // being moved inside the tree itself.
            Telerik.Windows.DragDrop.DragDropManager.AddDragOverHandler(xTreeView, OnDragOverTree, true);
        }

        /// <summary>
        /// Same logic as OnDragOverTree. A payload that carries no TreeViewDragDropOptions, such as
        /// data from outside the tree, gets a Copy effect. A tree-originated drag gets
        /// DropAction.None, so nodes cannot be moved or reordered where this handler is attached.
        /// </summary>
        private void OnDragOverTreeDB(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var treeDragDropOptions = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;

            if (treeDragDropOptions == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            {
                treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                treeDragDropOptions.UpdateDragVisual();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Drag-over handler for xTreeView. A drag from outside the tree gets a Copy effect. For a
        /// drag from the tree itself, the drop action is set to None and the visual is refreshed,
        /// so dragging inside the tree never moves a node.
        /// </summary>
        private void OnDragOverTree(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var treeDragDropOptions = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;

            if (treeDragDropOptions == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            {
                treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                treeDragDropOptions.UpdateDragVisual();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Decides, while the pointer is over RTabControl, whether the dragged tree nodes may be
        /// dropped there. The result is stored in the view model's canDrag flag, which OnDrop does
        /// not read; OnDrop runs IsDragPossible again itself.
        /// </summary>
        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Cleared on each drag-over, which re-arms OnDrop for the next drop.
            hasDropped = false;
            var treeDragDropOptions = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
            if (treeDragDropOptions == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            else
            {
                // The cast throws for any DataContext that is not a BIPhysicalQueryViewModel. This
                // read and the canDrag test below sit outside the try block.
                var viewModel = (BIPhysicalQueryViewModel) DataContext;
                // Once canDrag is false this condition fails, and none of the checks below run
                // again until canDrag is set true again. That is why the alert further down
                // appears once rather than on every drag-over event.
                if (treeDragDropOptions.DraggedItems != null &&
                    Enumerable.Count(treeDragDropOptions.DraggedItems) > 0 && viewModel.canDrag)
                {
                    try
                    {
                        // Only the first dragged item is checked. With a mixed selection, a first
                        // item that is not a BIModel (for example a DBModel) leaves canDrag
                        // unchanged.
                        var draggedItem = Enumerable.FirstOrDefault(treeDragDropOptions.DraggedItems);
                        if (draggedItem is BIModel)
                        {
                            // Example: the view model holds a BIModel with Id 5 and mapping A, and
                            // the dragged node has mapping B. IsDragPossible returns false, so
                            // canDrag becomes false, the drop action becomes None, and the alert
                            // is shown.
                            viewModel.canDrag = IsDragPossible(draggedItem);
                        }

                        // A valid drag marks the drag visual as droppable and uses Move as the
                        // drop action, so the tree's drag visual shows a move rather than a copy.
                        if (viewModel.canDrag)
                        {
                            (treeDragDropOptions.DragVisual as Telerik.Windows.Controls.TreeView.TreeViewDragVisual).IsDropPossible =
                                viewModel.canDrag;

                            treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                            treeDragDropOptions.UpdateDragVisual();
                        }
                        else
                        {
                            treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                            treeDragDropOptions.UpdateDragVisual();
                        }
                        // An invalid drag shows a modal alert owned by the main window, using the
                        // message text from the shared error-code collection, and logs the same
                        // text at Error level.
                        if (!viewModel.canDrag)
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                    {MaxWidth = 350, TextWrapping = TextWrapping.Wrap,Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString()},
                                Header = "Alert",
                                Owner = (ContentControl) Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                            // Returning here skips setting e.Handled below, so this event stays
                            // unhandled after a rejected drag.
                            return;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception during the check turns the drop action off instead of
                        // reaching the caller. canDrag keeps whatever value it had before the
                        // exception.
                        treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        treeDragDropOptions.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when the view model has no BIModel yet, when that model's Id is 0, or when
        /// its Mapping equals the item's Mapping. Every other case returns false. The item is cast
        /// to BIModel, so callers pass only BIModel instances. Example: the view model's BIModel
        /// has Id 0, so any mapping is accepted; with Id 7 and mapping A, only items with mapping A
        /// pass.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool boolDrag = true;
            var viewModel = (BIPhysicalQueryViewModel) DataContext;
            if (viewModel.BIModel != null)
            {
                var bimodel = (BIModel) item;
                if (viewModel.BIModel.Id == 0 || (viewModel.BIModel.Mapping == bimodel.Mapping))
                {
                    boolDrag = true;
                }
                else
                {
                    boolDrag = false;
                }
            }

            return boolDrag;
        }

        /// <summary>
        /// Handles a drop on RTabControl. Each accepted dragged item is cloned and handed to
        /// AddDataToControl, which raises a change event for listeners to consume.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // The flag is set before any work, so it stays set even if the processing below
                // throws. Only the next drag-over clears it.
                hasDropped = true;
                var treeDragDropOptions = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
                // A payload without tree options gets a Move effect and is marked handled, with
                // nothing raised.
                if (treeDragDropOptions == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }
                var viewModel = (BIPhysicalQueryViewModel) DataContext;
                // Unlike OnDragOver, this path tolerates a null view model and then only marks the
                // event handled.
                if (viewModel != null && treeDragDropOptions.DraggedItems != null &&
                    Enumerable.Count(treeDragDropOptions.DraggedItems) > 0)
                {
                    try
                    {
                        // Every dragged item is looked at, not only the first one checked during
                        // drag-over. Items of other types fall through all branches without
                        // effect.
                        foreach (var draggedItem in Enumerable.AsEnumerable(treeDragDropOptions.DraggedItems))
                        {
                            if (draggedItem is TestPlan)
                            {
                                var plan = (TestPlan) draggedItem;
                            }
                            else if (draggedItem is BIModel && IsDragPossible(draggedItem))
                            {
                                // The result of Clone(true) is raised, not the tree node itself.
                                // DBModel items below use the parameterless Clone and have no
                                // mapping check.
                                var dataSources = (BIModel) ((BIModel) draggedItem).Clone(true);
                                AddDataToControl(dataSources);
                            }
                            else if (draggedItem is DBModel)
                            {
                                var dataSources = ((DBModel) draggedItem).Clone();
                                AddDataToControl(dataSources);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // An exception stops the loop. Items already raised by AddDataToControl
                        // stay raised, and the drop action is set to None.
                        treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        treeDragDropOptions.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Public entry point that wraps an item in CommonEventArgs with TypeId Drop and the
        /// current test plan's name, then raises it through EventsHandler.RaiseOnChange with this
        /// view as sender. It needs the DataContext view model and its TestPlan to be non-null,
        /// because the name is read while the args are built.
        /// </summary>
        public void AddDataToControl(object item)
        {
            var viewModel = (BIPhysicalQueryViewModel) DataContext;
            var eventArgs = new CommonEventArgs() { Data = item, TypeId = EventArgType.Drop, Name = viewModel.TestPlan.Name };
            EventsHandler.RaiseOnChange(this, eventArgs);
        }

        /// <summary>
        /// Select-all check box for grid_TPS. It sets IsSelected on every row to the box's current
        /// state. The rows must all be PhysicalQueryModel instances, because Cast throws when it
        /// meets another type during the loop.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var viewModel = (BIPhysicalQueryViewModel) DataContext;
            // Cast is lazy, so the rows are only enumerated and cast inside the foreach loops
            // below, after the view model null check.
            var collection = grid_TPS.Items.Cast<PhysicalQueryModel>();
            if (viewModel!=null)
            {
                // IsChecked.Value needs a checked or unchecked state; a null IsChecked, the
                // indeterminate state, would throw here.
                if (((CheckBox) sender).IsChecked.Value)
                {
                    foreach (var item in collection)
                        item.IsSelected = true;
                }
                else
                {
                    foreach (var item in collection)
                        item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Lazy loader for the BI tree. It makes sure the expanding node has a live session or
        /// token, fetches its children on a worker thread for its software type, then spreads the
        /// session to related nodes. Because the method is async void, every failure must be caught
        /// here: the inner catch logs fetch errors, and the outer catch shows an alert.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var treeitem = (RadTreeViewItem) e.OriginalSource;

            try
            {
                if (treeitem != null && treeitem.Item is BIModel)
                {
                    var model = (BIModel) (treeitem.Item);
                    try
                    {
                        // Session inheritance from the parent, unless the parent is the Root node.
                        // If the parent's session is at least as new as the node's, all session
                        // fields are copied down. Example: parent created at T+5 minutes, node at
                        // T, so the node takes the parent's cookies and session id. Otherwise the
                        // node's session is cleared and must be renewed below.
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
                        // Nodes with ModelType None skip session renewal and child fetching
                        // entirely, but they still reach the propagation step after the try block.
                        if (model.ModelType != BIModelType.None)
                        {
                            // Each software type asks its own service context whether the session
                            // is alive. If it is not, the session fields are cleared and a new
                            // session id is created inside Task.Run so the network call stays off
                            // the UI thread. The await resumes on the UI thread, where the model
                            // is updated.
                            if (model.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                if (!BIServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    model.SessionId = await Task.Run(() => BIServiceContext.Instance.CreateSessionId(model));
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
                                    model.SessionId = await Task.Run(() => SAPBOServiceContext.Instance.CreateSessionId(model));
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
                                    model.SessionId = await Task.Run(() => CognosServiceContext.Instance.CreateSessionId(model));
                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // Tableau workbooks and views need WebAPI access on the
                                // connection. Without it the user is told to edit the connection,
                                // the loading indicator is stopped, and nothing is fetched.
                                if (model.ModelType == BIModelType.TableauWorkbook || model.ModelType == BIModelType.TableauView)
                                {
                                    if (!model.APIAccess.Contains(API_ACCESSLEVEL.WebAPI))
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = new TextBlock()
                                                { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Connection does not have access to WebApi, Edit the connection and update SSO details." + Environment.NewLine + " Refresh BI Connections if you have already saved SSO details.".ToString() },
                                            Header = "Alert",
                                            Owner = (ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Error, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                        treeitem.IsLoadingOnDemand = false;
                                        return;
                                    }
                                }
                                if (!TableauServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    // Tableau creates its session through CreateSessionIdwithSite
                                    // with false as the second argument, not through
                                    // CreateSessionId like the other types.
                                    model.SessionId = await Task.Run(() => TableauServiceContext.Instance.CreateSessionIdwithSite(model, false));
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
                                    model.SessionId = await Task.Run(() => BIPublisherServiceContext.Instance.CreateSessionId(model));
                                }
                            }

                            else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                // POWER_BI uses an access token instead of a session id. Only
                                // AccessToken is refreshed; the session fields are left as they
                                // are.
                                if (!PowerBIServiceContext.Instance.IsTokenAlive(model))
                                {
                                    model.AccessToken = await Task.Run(() => PowerBIServiceContext.Instance.Get_Token(model));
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
                                    model.SessionId = await Task.Run(() => MicroStrategyServiceContext.Instance.CreateSessionId(model));
                                }
                            }
                            // After renewal, an empty session id (or an empty token for POWER_BI)
                            // means no connection could be made. The same error-code message is
                            // shown and logged, the loading indicator is stopped, and the node
                            // gets no children.
                            if (string.IsNullOrEmpty(model.SessionId) && model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString() },
                                    Header = "Alert",
                                    Owner = (ContentControl) Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                treeitem.IsLoadingOnDemand = false;
                                return;
                            }
                            else if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString() },
                                    Header = "Alert",
                                    Owner = (ContentControl)Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                treeitem.IsLoadingOnDemand = false;
                                return;
                            }
                            // GetBIModelUser finds the nearest User node at or above this node.
                            // For types other than POWER_BI, that User node receives this node's
                            // additional cookie, creation time, wSession and session id.
                            var newBIModel = GetBIModelUser(model);
                            if (newBIModel != null && model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                newBIModel.Additional_cookie = model.Additional_cookie;
                                newBIModel.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                newBIModel.wSession = model.wSession;
                                newBIModel.SessionId = model.SessionId;
                            }

                            // For OBIEE the User node's cookie set is built through
                            // Cookie_Container. The timeout comes from the CommonTimeOut config
                            // setting and stays 0 if that value does not parse as an integer.
                            if (newBIModel != null && newBIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                var timeOut = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeOut);
                                var modelList = new List<BIModel>();
                                modelList.Add(newBIModel);
                                await Cookie_Container.CreateUsersCookie(modelList, timeOut,false);
                            }
                        }

                        var children = new List<BIModel>();
                        if (model.ModelType != BIModelType.None)
                        {
                            // A POWER_BI folder is the only Folder type that fetches children. New
                            // children are appended to whatever the collection already holds, and
                            // HasChildren reflects the total count afterwards.
                            if (model.ModelType == BIModelType.Folder && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                var powerdatasources = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model));
                                children = powerdatasources;
                                if (children != null && children.Count > 0)
                                {
                                    if (model.Children == null) model.Children = new BIModelCollection();
                                    children.ForEach(f => model.Children.AddItem(f));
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
                            else if (!(model.ModelType == BIModelType.None || model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.BIReport))
                            {
                                // Dashboards and documents are not expanded into child nodes. For
                                // OBIEE and BUSINESS_OBJECTS, the service call extracts the report
                                // list into the model itself, and HasChildren is not changed on
                                // this path.
                                if (model.ModelType == BIModelType.BIDashboard || model.ModelType == BIModelType.Document)
                                {
                                    if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                        await Task.Run(() => BIServiceContext.Instance.ExtractDashboardReportList(model));
                                    else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                        await Task.Run(() => SAPBOServiceContext.Instance.ExtractDashboardReportList(model));
                                }
                                else
                                {
                                    // Plain container nodes fetch children through the service
                                    // context that matches the software type. Tableau is called
                                    // with an empty string as its extra argument.
                                    if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                        children = await Task.Run(() => BIServiceContext.Instance.GetBIModelChildren(model));
                                    else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                        children = await Task.Run(() => SAPBOServiceContext.Instance.GetBIModelChildren(model));
                                    else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                                        children = await Task.Run(() => CognosServiceContext.Instance.GetBIModelChildren(model));
                                    else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                        children = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model,""));
                                    else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                        children = await Task.Run(() => BIPublisherServiceContext.Instance.GetBIModelChildren(model));
                                    else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                        children = await Task.Run(() => MicroStrategyServiceContext.Instance.GetBIModelChildren(model));
                                    else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                        children = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model));
                                    if (children != null && children.Count > 0)
                                    {
                                        if (model.Children == null) model.Children = new BIModelCollection();
                                        children.ForEach(f => model.Children.AddItem(f));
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
                    catch (Exception exception)
                    {
                        // Fetch errors are only logged, so the session propagation below still
                        // runs for the node.
                        Logger4Net.WriteException(exception);
                    }
                    // The loading indicator is cleared here only when the node ended up with no
                    // children.
                    if (model.Children == null || model.Children.Count == 0) treeitem.IsLoadingOnDemand = false;
                    // Walks up to the nearest ancestor that is a User node with the same Mapping
                    // as this node. If that User's session is no newer than the one directly
                    // beneath it on the path, this node's session fields are copied up to the
                    // User. qModel becomes that User, so the downward pass below covers its whole
                    // subtree. With no such ancestor, qModel stays this node.
                    var ancestorModel = model;
                    var qModel = model;
                    while (ancestorModel.Parent != null)
                    {
                        if (ancestorModel.Parent.Mapping == model.Mapping)
                        {
                            if(ancestorModel.Parent.ModelType == BIModelType.User)
                            {
                                if (ancestorModel.Parent.CookieSession_CreatedTime <= ancestorModel.CookieSession_CreatedTime)
                                {
                                    ancestorModel.Parent.Additional_cookie = model.Additional_cookie;
                                    ancestorModel.Parent.Cookie = model.Cookie;
                                    ancestorModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    ancestorModel.Parent.SessionId = model.SessionId;
                                    ancestorModel.Parent.wSession = model.wSession;
                                }
                                qModel = ancestorModel.Parent;
                                break;
                            }
                        }
                        ancestorModel = ancestorModel.Parent;
                    }
                    if (qModel.Children != null)
                    {
                        // Pushes the newest session down from qModel, so sibling nodes under the
                        // same User reuse the session created here instead of opening their own.
                        ChildRecursive(qModel);
                    }
                }
            }
            catch (Exception exception)
            {
                // The outer catch stops the loading indicator and shows the raw exception message,
                // because an async void handler has no caller that could observe the failure.
                treeitem.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                        {MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exception.Message.ToString()},
                    Header = "Alert",
                    Owner = (ContentControl) Application.Current.MainWindow
                });
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Depth-first pass that copies the parent's session fields to each non-null child whose
        /// session is strictly older, then recurses into that child. Example: parent time T+10
        /// minutes and child time T, so the child gets the parent's cookies and session id; a child
        /// also at T+10 is left as is. The recursion depth equals the subtree depth.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (var child in parent.Children)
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
        /// Returns the node itself if it is a User node, otherwise the nearest User ancestor found
        /// by recursing through Parent. Returns null when the chain reaches a node with no parent
        /// without finding a User.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel userModel = null;
            if (model.ModelType == BIModelType.User)
            {
                userModel = model;
            }
            else if (model.Parent != null)
            {
                userModel = GetBIModelUser(model.Parent);
            }

            return userModel;
        }

        /// <summary>
        /// The database-tree version of load on demand. Workspace and Database nodes get no fetch.
        /// When the node ends with no children and its load did not fail, load on demand is turned
        /// off for that item, so it will not try to load again.
        /// </summary>
        private async void RadTreeView_DB_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            // The cast fails only for a source that is not a RadTreeViewItem. A null item, or an
            // item that is not a DBModel, leaves the event with no effect.
            var treeitem = (RadTreeViewItem) e.OriginalSource;
            try
            {
                if (treeitem != null && treeitem.Item is DBModel)
                {
                    var model = (DBModel) (treeitem.Item);
                    // Records whether the fetch threw, so a failed node is not mistaken for a node
                    // that is really empty.
                    bool loadFailed = false;
                    try
                    {
                        // Nodes of type None and Database are not fetched.
                        if (model.ModelType != BIModelType.None && model.ModelType != BIModelType.Database)
                        {
                            var children = new List<DBModel>();
                            // The children are fetched on a worker thread with an empty string as
                            // the second argument, then appended on the UI thread after the await.
                            children = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(model, ""));
                            if (children != null && children.Count > 0)
                            {
                                if (model.Children == null) model.Children = new DBModelCollection();
                                children.ForEach(f => model.Children.Add(f));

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
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                        // After a failure, HasChildren is forced to true and load on demand stays
                        // enabled, so the expander remains and the user can expand the node again
                        // to retry.
                        model.HasChildren = true;
                        loadFailed = true;
                    }
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        treeitem.IsLoadingOnDemand = false;
                        if (!loadFailed)
                        {
                            treeitem.IsLoadOnDemandEnabled = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                treeitem.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exception.Message.ToString() },
                    Header = "Alert",
                    Owner = (ContentControl)Application.Current.MainWindow
                });
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Runs the tree context-menu action named by the clicked menu control's Name, against the
        /// BIModel bound to the right-clicked tree item. Names that match no case do nothing. Any
        /// exception inside, including a failed cast of a non-BI item, is logged and not shown.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            var item = (sender as RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {
                var name = ((Control)e.Source).Name;
                if (item != null && item.Item != null)
                {
                    var model = (BIModel) item.Item;
                    switch (name)
                    {
                        // Raises two navigation events in order: first to Home, with a Navigate
                        // parameter of BIConnections, then to the new-connection screen with an
                        // empty BIModel.
                        case "AddBIConnection":
                            {
                                var barItem = new ProgressBarItem();
                                barItem.Text = "Home";
                                barItem.Parameters.SetParameterValue("Navigate", "BIConnections");

                                EventsHandler.RaiseOnNavigate(this,
                                    new CommonEventArgs() { Name = "Home", Data = barItem });

                                EventsHandler.RaiseOnNavigate_BIConnections(this,
                                    new CommonEventArgs() { Name = "BI_NewConnection", Data = new BIModel() });
                            }
                            break;

                        // Builds a new user entry that shares the connection's name, URL, BI type,
                        // model type and repository. Its software-type list holds only the
                        // licensed types marked IsSelected. The app then navigates to the new-user
                        // connection screen with it.
                        case "AddBIUser":
                            {
                                if (model != null)
                                {
                                    var newmodel = new BIModel { Name = model.Name, Url = model.Url, BI_Type = model.BI_Type, ModelType = model.ModelType };
                                    newmodel.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                    newmodel.BI_Type = model.BI_Type;
                                    newmodel.Repository = model.Repository;

                                    var barItem = new ProgressBarItem();
                                    barItem.Text = "BI Connections";

                                    EventsHandler.RaiseOnNavigate(this,
                                        new CommonEventArgs() { Name = "BI Connections", Data = barItem });

                                    EventsHandler.RaiseOnNavigate_BIConnections(this,
                                        new CommonEventArgs() { Name = "BI_New_User_Connection", Data = newmodel });
                                }
                            }
                            break;

                        // AddBISite and AddSite are accepted names that do nothing here.
                        case "AddBISite": 
                            break;
                        case "AddSite":
                            break;
                        case "RefreshConnections":
                            var bvm = (BIPhysicalQueryViewModel) DataContext;
                            bvm.RefreshBIConnections();
                            break;
                        // Refreshes the user node, then clears one driver pool per child, keyed as
                        // Id_ActualUserName. Example: a child with Id 12 and user name analyst
                        // clears pool 12_analyst.
                        case "RefreshUser":
                        {
                            TreeModelData.Instance.RefershUser(model);
                            foreach (var child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }
                        }
                            break;
                        // Same as RefreshUser, except that the stored catalog is first removed
                        // from the database, so the refresh rebuilds it rather than reusing it.
                        case "ResetConnection":
                        {
                            TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                            TreeModelData.Instance.RefershUser(model);
                            foreach (var child in model.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                            }
                        }
                            break;
                        // The confirmation text is logged at Error level whatever the answer.
                        // DropUser runs only when the user confirms.
                        case "RemoveUser":
                            var confirmResult = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            if (confirmResult)
                            {
                                TreeModelData.Instance.DropUser(model);
                            }
                            break;

                        // Removal goes through the view model, and only after confirmation. The
                        // prompt is logged at Error level like RemoveUser.
                        case "RemoveConnection":
                            var confirmRemoveConnResult = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (confirmRemoveConnResult)
                            {
                                var vm = (BIPhysicalQueryViewModel) DataContext;
                                vm.RemoveConnectionFromDatabase(model);
                            }
                            break;

                        // EditUser, EditSite and EditConnection all do the same thing: navigate to
                        // BI Connections with the model as the BI_EditConnection parameter, then
                        // open the edit screen for that model.
                        case "EditUser":
                        {
                            if (model != null)
                            {
                                var barItem = new ProgressBarItem();
                                barItem.Text = "BI_EditConnection";
                                barItem.Parameters.SetParameterValue("BI_EditConnection", model);

                                EventsHandler.RaiseOnNavigate(this,
                                    new CommonEventArgs() { Name = "BI Connections", Data = barItem });
                                EventsHandler.RaiseOnNavigate_BIConnections(this,
                                    new CommonEventArgs()
                                        { Name = "BI_EditConnection", Data = model });
                            }
                        }
                            break;

                        case "Export":
                        {
                            var viewModel = (BIPhysicalQueryViewModel) DataContext;
                            viewModel.Export_Connection(model);
                        }
                            break;
                        case "EditSite":
                        {
                            if (model != null)
                            {
                                var barItem = new ProgressBarItem();
                                barItem.Text = "BI_EditConnection";
                                barItem.Parameters.SetParameterValue("BI_EditConnection", model);

                                EventsHandler.RaiseOnNavigate(this,
                                    new CommonEventArgs() { Name = "BI Connections", Data = barItem });
                                EventsHandler.RaiseOnNavigate_BIConnections(this,
                                    new CommonEventArgs()
                                        { Name = "BI_EditConnection", Data = model });
                            }
                        }
                            break;
                        case "EditConnection":
                        {
                            if (model != null)
                            {
                                var barItem = new ProgressBarItem();
                                barItem.Text = "BI_EditConnection";
                                barItem.Parameters.SetParameterValue("BI_EditConnection", model);

                                EventsHandler.RaiseOnNavigate(this,
                                    new CommonEventArgs() { Name = "BI Connections", Data = barItem });
                                EventsHandler.RaiseOnNavigate_BIConnections(this,
                                    new CommonEventArgs()
                                        { Name = "BI_EditConnection", Data = model });
                            }
                        }
                            break;
                        // Reconnect and PurgeCache both raise RaiseOnAdd with the model as sender.
                        // The menu name goes in Tag, so a listener can tell the two actions apart,
                        // and the tree item goes in RadItem.
                        case "Reconnect":
                        {
                            EventsHandler.RaiseOnAdd(model,
                                new CommonEventArgs { Data = true, Tag = name, RadItem = item });
                        }
                            break;
                        case "PurgeCache":
                        {
                            EventsHandler.RaiseOnAdd(model,
                                new CommonEventArgs { Data = true, Tag = name, RadItem = item });
                        }
                            break;
                        // Adds the selected reports, dashboards and Tableau workbooks to the
                        // owning user's favourites. The favourites are saved as XML, the stored
                        // collection is reloaded, and the user's Favorites node is rebuilt. Every
                        // selected tree item must be a BIModel, or the Select cast throws.
                        case "AddToFavourites":
                        {
                            var selectedBIModels = xTreeView.SelectedItems.Select(r => (BIModel) r)
                                .Where(r => r.ModelType == BIModelType.BIReport || r.ModelType == BIModelType.BIDashboard|| r.ModelType == BIModelType.TableauWorkbook);
                            // ToList runs the whole filter each time, so the selection is
                            // evaluated again when the collection is built below.
                            if (selectedBIModels.ToList().Count > 0)
                            {
                                var a = new BIModelCollection(selectedBIModels);
                                var ancestorModel = model;
                                // This walk does not stop at the first match. Every User ancestor
                                // with the same mapping overwrites FavoruiteId and Favourites, so
                                // the topmost one wins.
                                while (ancestorModel.Parent != null)
                                {
                                    if (ancestorModel.Parent.Mapping == model.Mapping && ancestorModel.Parent.ModelType == BIModelType.User)
                                    {
                                        model.FavoruiteId = ancestorModel.Parent.FavoruiteId;
                                        model.Favourites = ancestorModel.Parent.Favourites;
                                    }
                                    ancestorModel = ancestorModel.Parent;
                                }

                                var orgFavs = new BIModelCollection(model.Favourites);
                                // New favourites are merged only when the clicked node's parent is
                                // a Folder. Otherwise the existing list is saved again unchanged.
                                if (model.Parent != null && model.Parent.ModelType == BIModelType.Folder)
                                {
                                    a.ToList().ForEach(r =>
                                    {
                                        // A favourite counts as a duplicate when both Name and
                                        // Paths match an existing entry, so adding the same report
                                        // twice keeps one copy.
                                        var bIModel = orgFavs.Where(rd => rd.Name == r.Name && rd.Paths == r.Paths).FirstOrDefault();
                                        if (bIModel == null)
                                        {
                                            orgFavs.Add(r);
                                        }
                                    });
                                }

                                var xml = XmlHelper.Serialize(orgFavs);
                                // FavoruiteId 0 means no favourites record exists yet, so a new
                                // one is saved instead of updated. The in-memory BIFavourite entry
                                // is built from model.FavoruiteId as read after the save, and it
                                // is added only if no entry with that id is present.
                                if (model.FavoruiteId == 0)
                                {
                                    DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, model, xml);
                                    var f = new BIFavourite
                                    {
                                        Fav_Id = model.FavoruiteId,
                                        BI_Conn_Id = model.Id,
                                        User_Id = TreeModelData.Instance.LoginCredentials.UserId,
                                        Fav_Collection = new BIModelCollection()
                                    };
                                    if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        TreeModelData.Instance.FavouritesCollection.Add(f);
                                }
                                else
                                {
                                    DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, model, xml);
                                }

                                // Reloads the stored favourites for this id, so the rebuild below
                                // works from the saved data rather than from the local collection.
                                TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, model.FavoruiteId);

                                ancestorModel = model;
                                // Unlike the first walk, this one stops at the nearest User
                                // ancestor with the same mapping. The loop breaks early if no
                                // favourites entry with the id is loaded.
                                while (ancestorModel.Parent != null)
                                {
                                    if (ancestorModel.Parent.Mapping == model.Mapping && ancestorModel.Parent.ModelType == BIModelType.User)
                                    {
                                        var favColl = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                        if (favColl == null)
                                            break;
                                        var modelColl =
                                            favColl.Fav_Collection;
                                        modelColl.ToList().ForEach(r =>
                                        {
                                            // Each favourite is re-parented to the node directly
                                            // under the User and takes the User's session time.
                                            // Its context menus are rebuilt through the
                                            // application dispatcher, and errors in that rebuild
                                            // are only logged.
                                            r.Parent = ancestorModel;
                                            r.CookieSession_CreatedTime = ancestorModel.Parent.CookieSession_CreatedTime;
                                            ApplicationDispatcher.Instance.Dispatch(() => {
                                                try
                                                {
                                                    r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                    r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                }
                                                catch (Exception exception)
                                                {
                                                    Logger4Net.WriteException(exception);
                                                }
                                            });
                                        });
                                        // The User node and its child named Favorites then share
                                        // the reloaded collection, so the tree shows the change
                                        // without a full refresh.
                                        ancestorModel.Parent.FavoruiteId = favColl.Fav_Id;
                                        ancestorModel.Parent.Favourites = favColl.Fav_Collection;
                                        var favNode = ancestorModel.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                        if (favNode != null)
                                            favNode.Children = favColl.Fav_Collection;

                                        break;
                                    }
                                    ancestorModel = ancestorModel.Parent;
                                }
                            }
                        }
                            break;
                        // Mirrors AddToFavourites, but removes the matching entries instead of
                        // adding them. The rest is the same: the save or update, the reload, and
                        // the rebuild of the User's Favorites node.
                        case "RemoveFavourites":
                        {
                            var selectedBIModels = xTreeView.SelectedItems.Select(r => (BIModel) r)
                                .Where(r => r.ModelType == BIModelType.BIReport || r.ModelType == BIModelType.BIDashboard || r.ModelType == BIModelType.TableauWorkbook);
                            if (selectedBIModels.ToList().Count > 0)
                            {
                                var a = new BIModelCollection(selectedBIModels);
                                var ancestorModel = model;
                                while (ancestorModel.Parent != null)
                                {
                                    if (ancestorModel.Parent.Mapping == model.Mapping && ancestorModel.Parent.ModelType == BIModelType.User)
                                    {
                                        model.FavoruiteId = ancestorModel.Parent.FavoruiteId;
                                        model.Favourites = ancestorModel.Parent.Favourites;
                                    }
                                    ancestorModel = ancestorModel.Parent;
                                }

                                var orgFavs = new BIModelCollection(model.Favourites);
                                // The stored favourite matched by name and path is removed, as the
                                // selected item is another instance.
                                if (model.Parent != null && model.Parent.ModelType == BIModelType.Folder)
                                {
                                    a.ToList().ForEach(r =>
                                    {
                                        var bIModel = orgFavs.Where(rd => rd.Name == r.Name && rd.Paths == r.Paths)
                                            .FirstOrDefault();
                                        if (bIModel != null)
                                        {
                                            orgFavs.Remove(bIModel);
                                        }
                                    });
                                }

                                var xml = XmlHelper.Serialize(orgFavs);
                                // A user with no favourites record still gets one created here,
                                // holding the unchanged list.
                                if (model.FavoruiteId == 0)
                                {
                                    DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, model, xml);
                                    var f = new BIFavourite
                                    {
                                        Fav_Id = model.FavoruiteId,
                                        BI_Conn_Id = model.Id,
                                        User_Id = TreeModelData.Instance.LoginCredentials.UserId,
                                        Fav_Collection = new BIModelCollection()
                                    };
                                    if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault() == null)
                                        TreeModelData.Instance.FavouritesCollection.Add(f);
                                }
                                else
                                {
                                    DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, model, xml);
                                }

                                TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, model.FavoruiteId);

                                ancestorModel = model;
                                while (ancestorModel.Parent != null)
                                {
                                    if (ancestorModel.Parent.Mapping == model.Mapping && ancestorModel.Parent.ModelType == BIModelType.User)
                                    {
                                        // Removal uses the same stop-at-nearest-User rule as the
                                        // add path when the reloaded favourites are attached back
                                        // to the tree.
                                        var favColl = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == model.FavoruiteId).FirstOrDefault();
                                        if (favColl == null)
                                            break;
                                        var modelColl =
                                            favColl.Fav_Collection;
                                        modelColl.ToList().ForEach(r =>
                                        {
                                            r.Parent = ancestorModel;
                                            r.CookieSession_CreatedTime = ancestorModel.Parent.CookieSession_CreatedTime;
                                            ApplicationDispatcher.Instance.Dispatch(() => {
                                                try
                                                {
                                                    r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                    r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                }
                                                catch (Exception exception)
                                                {
                                                    Logger4Net.WriteException(exception);
                                                }
                                            });
                                        });
                                        ancestorModel.Parent.FavoruiteId = favColl.Fav_Id;
                                        ancestorModel.Parent.Favourites = favColl.Fav_Collection;
                                        var favNode = ancestorModel.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                        if (favNode != null)
                                            favNode.Children = favColl.Fav_Collection;

                                        break;
                                    }
                                    ancestorModel = ancestorModel.Parent;
                                }
                            }
                        }
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }


        /// <summary>
        /// Button handler that takes the BIModel from the button's CommandParameter. It runs the
        /// same steps as the ResetConnection menu item: remove the stored catalog, refresh the
        /// user, and clear each child's Id_ActualUserName driver pool. Failures are only logged.
        /// </summary>
        private void RefreshCatalog_TableauClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as RadButton;
                var model = (BIModel) button.CommandParameter;
                TreeModelData.Instance.RemoveCatalogFromDatabase(model);
                TreeModelData.Instance.RefershUser(model);
                foreach (var child in model.Children)
                {
                    SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
    }
}
