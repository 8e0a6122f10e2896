/*
 * Implements a WPF page for picking report pages for a test plan from a tree of BI connections and
 * database nodes. Dragging a tree item onto RTabControl validates it against the plan's BIModel in
 * OnDragOver, and OnDrop raises a PLAN_DATA_DROPPED change event carrying a clone of each accepted
 * item. Expanding a tree node refreshes or reuses its login session, loads its children through
 * the matching service context, then pushes the newest session up to the owning ConnectionNode and
 * back down through its descendants. A context menu on the tree handles connection, user and
 * favourites actions, mostly by raising navigation events or calling the TreeModelData singleton.
 * Every handler reads its state from DataContext cast to SelectPagesViewModel, so
 * InitializeViewSource or the DataSource setter must run before the control is used.
 */
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using Selvivik.Common.Events;
using System;
using System.Linq;
using System.Windows.Controls;
using Selvivik.Entities;
using Telerik.Windows.DragDrop;
using System.Windows;
using Selvivik.CommonControls.Model.Performance;
using System.Collections.Generic;
using Selvivik.Common.Helper;
using System.Threading.Tasks;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Logging;
using System.Collections;
using System.Net;
using Selvivik.Common;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Common.Controls;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    ///<summary>
    /// Interaction logic for SelectPages.xaml
    ///</summary>
    public partial class SelectPages : UserControl, IView
    {
        /// <summary>
        /// Reset to false by each DragOver on RTabControl and set to true at the start of OnDrop,
        /// so further Drop events are ignored until another DragOver happens.
        /// </summary>
        private bool _hasDropped;
        public SelectPages()
        {
            InitializeComponent();
            // Passing true for handledEventsToo makes these handlers run even when a child element
            // inside the tab control or tree has already marked the drag event handled.
            DragDropManager.AddDragOverHandler(RTabControl, OnDragOver, true);
            DragDropManager.AddDropHandler(RTabControl, OnDrop, true);
            // The tree gets only a DragOver handler, and it always sets DropAction to None, so
            // tree items cannot be reordered or dropped within the tree and can only be dropped on
            // RTabControl.
            DragDropManager.AddDragOverHandler(xTreeView, OnDragOverTree, true);
        }
        /// <summary>
        /// Public wrapper over _hasDropped; OnDragOver and OnDrop read and write the flag through
        /// this property.
        /// </summary>
        public bool hasDropped
        {
            get { return _hasDropped; }
            set { this._hasDropped = value; }
        }


        /// <summary>
        /// Same logic as OnDragOverTree: a tree payload gets DropAction None so no drop is allowed,
        /// and any other payload is marked Copy and handled.
        /// </summary>
        private void OnDragOverTreeDB(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // GetDataFromObject yields null when the payload has no entry under
            // TreeViewDragDropOptions.Key, and the as-cast also yields null for an entry of
            // another type, so both cases take the early branch.
            TreeViewDragDropOptions treeDragDropOptions = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (treeDragDropOptions == null)
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
                e.Handled = true;
                return;
            }

            // UpdateDragVisual must follow a change to DropAction, otherwise the drag cue keeps
            // showing the previous action.
            treeDragDropOptions.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;

            treeDragDropOptions.UpdateDragVisual();

            e.Handled = true;
        }
        private void OnDragOverTree(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
                e.Handled = true;
                return;
            }


            options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;

            options.UpdateDragVisual();

            e.Handled = true;
        }
        /// <summary>
        /// Sets DropAction to Move or None for tree items dragged over the tab control, using
        /// vm.canDrag and IsDragPossible, and alerts the user when the item belongs to a different
        /// connection.
        /// </summary>
        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Clearing the flag here lets the next OnDrop act; a drop always follows at least one
            // DragOver over the same target.
            hasDropped = false;
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options == null)
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
                e.Handled = true;
                return;
            }

            // Hard cast with no null check: DataContext must already be a SelectPagesViewModel
            // when a tree payload reaches the tab control, or reading vm.canDrag below throws
            // outside the try block.
            SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;

            // canDrag acts as a latch: once it is false, later DragOver calls skip this whole
            // block (no new DropAction and no repeated alert) until canDrag becomes true again.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && vm.canDrag)
            {
                try
                {
                    // Only the first dragged item is checked, and only when it is a BIModel; for
                    // any other first item canDrag keeps its current value.
                    var item = options.DraggedItems.FirstOrDefault();
                    if (item is BIModel)
                    {
                        vm.canDrag = IsDragPossible(item);
                    }
                    if (vm.canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = vm.canDrag;

                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }

                    // On a rejected item the user is alerted and the message is logged, and the
                    // method returns before e.Handled is set.
                    if (!vm.canDrag)
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString()},
                            Header = "Alert",
                            Owner = Application.Current.MainWindow                            
                        });
                        // Logs the same text that the alert showed, looked up under code 0xBIV048
                        // in the shared error-message collection.
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }                   
                }
                catch (Exception)
                {
                    // Any failure while evaluating the drag blocks the drop rather than leaving a
                    // stale Move action in place.
                    options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    options.UpdateDragVisual();
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// Returns true when the view model has no BIModel, when that BIModel has Id 0, or when its
        /// Mapping equals the item's Mapping; otherwise false. Example: plan BIModel Id 7 whose
        /// Mapping differs from the item's gives false, while Id 0 accepts any item.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool isDragging = true;
            SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;
            if (vm.BIModel != null)
            {
                // Hard cast: callers must pass a BIModel, which OnDragOver and OnDrop ensure with
                // an is-check first.
                var model = (BIModel)item;
                if (vm.BIModel.Id == 0)
                {
                    isDragging = true;
                }
                else if (vm.BIModel.Mapping == model.Mapping)
                {
                    isDragging = true;
                }
                else
                {
                    isDragging = false;
                }
            }

            return isDragging;
        }

        /// <summary>
        /// Handles one drop per DragOver cycle: each dragged BIModel that passes IsDragPossible and
        /// each DBModel is cloned and sent through AddDataToControl; TestPlan items are matched but
        /// raise nothing.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (hasDropped == false)
            {
                hasDropped = true;
                TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    // A payload without tree options is marked Move here, unlike DragOver, which
                    // marks it Copy.
                    e.Effects = System.Windows.DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }
                SelectPagesViewModel bindingViewModel = (SelectPagesViewModel)this.DataContext;
                // Unlike OnDragOver, this checks the view model for null, so a drop with no
                // DataContext is just marked handled.
                if (bindingViewModel != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    try
                    {
                        foreach (var draggedItem in options.DraggedItems.AsEnumerable())
                        {
                            if (draggedItem is TestPlan)
                            {
                                TestPlan testPlan = (TestPlan)draggedItem;
                            }
                            else if (draggedItem is BIModel && IsDragPossible(draggedItem))
                            {
                                // The clone, not the tree's own node, is what gets raised, so
                                // handlers of the event work on a separate instance from the one
                                // shown in the tree.
                                BIModel model = (BIModel)((BIModel)draggedItem).Clone(true);
                                AddDataToControl(model);
                            }
                            else if (draggedItem is DBModel)
                            {
                                DBModel _model = ((DBModel)draggedItem).Clone();
                                AddDataToControl(_model);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An exception stops the loop partway; items already passed to
                        // AddDataToControl are not undone, and only the drag cue is reset.
                        options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Wraps the item in CommonEventArgs typed PLAN_DATA_DROPPED, named after the current test
        /// plan, and raises it through EventsHandler.RaiseOnChange with this control as sender;
        /// viewModel.TestPlan_Details must be non-null.
        /// </summary>
        public void AddDataToControl(object item)
        {
            SelectPagesViewModel viewModel = (SelectPagesViewModel)this.DataContext;
            CommonEventArgs eventArgs = new CommonEventArgs { Data = item, TypeId = Selvivik.Common.Events.EventArgType.PLAN_DATA_DROPPED, Name = viewModel.TestPlan_Details.Name };
            EventsHandler.RaiseOnChange(this, eventArgs);
        }

        /// <summary>
        /// Exposes DataContext as IViewModel: the getter returns null for any DataContext that is
        /// not an IViewModel, and the setter stores the value unchecked.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Replaces any existing DataContext with a new SelectPagesViewModel; every handler in this
        /// control casts DataContext to that type.
        /// </summary>
        public void InitializeViewSource()
        {
            SelectPagesViewModel viewModel = new SelectPagesViewModel();
            this.DataSource = viewModel;

        }

        /// <summary>
        /// Passes the wizard step to the view model and does nothing when no IViewModel is set; a
        /// DataSource of another IViewModel type makes the cast throw.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                SelectPagesViewModel viewModel = (SelectPagesViewModel)DataSource;
                viewModel.CurrentStep = currentStep;
            }
        }




        /// <summary>
        /// Runs in two passes on each data load: first every column is made visible, then for any
        /// software type other than TABLEAU the "Run Type" and "Metrics" columns are hidden. The
        /// reset pass is needed because IsVisible persists between loads, so a grid that was once
        /// loaded for a non-TABLEAU plan would otherwise keep those columns hidden for a TABLEAU
        /// plan.
        /// </summary>
        private void grid_RunDetails_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
        {
            var vm = (SelectPagesViewModel)this.DataContext;
            if (vm != null)
            {
                var gridView = (RadGridView)sender;
                foreach (Telerik.Windows.Controls.GridViewDataColumn column in gridView.Columns)
                {
                    column.IsVisible = true;
                }
            }

            // TestPlan_Details, its BIModel and BI_Type must all be non-null once a view model is
            // present.
            if (vm != null && vm.TestPlan_Details.BIModel.BI_Type.softwareType != BISoftware.TABLEAU)
            {
                RadGridView gridView = (RadGridView)sender;
                if (gridView != null)
                {
                    foreach (Telerik.Windows.Controls.GridViewDataColumn column in gridView.Columns)
                    {
                        try
                        {
                            // Headers are compared by their trimmed text, so " Metrics " also
                            // matches; a null Header throws in ToString and the empty catch skips
                            // that column.
                            if (column.Header.ToString().Trim() == "Run Type" || column.Header.ToString().Trim() == "Metrics")
                            {
                                column.IsVisible = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsSelected on every row in grid_TPS to the checkbox's state. It reads IsChecked
        /// instead of relying on the event, so the same handler can serve both Checked and
        /// Unchecked; IsChecked must not be null.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectPagesViewModel viewModel = (SelectPagesViewModel)this.DataContext;

			RadGridView grid = grid_TPS;
            // Cast is lazy, so a row that is not a PerformanceModel throws only when the loop
            // reaches it, after the earlier rows have already been changed.
            IEnumerable<PerformanceModel> _model = ((IEnumerable)grid.Items).Cast<PerformanceModel>();
            if (viewModel != null)
            {
                if (((CheckBox)sender).IsChecked.Value == true)
                {
                    foreach (PerformanceModel model in _model)
                    {
                        model.IsSelected = true;
                    }
                }
                else
                {
                    foreach (PerformanceModel model in _model)
                    {
                        model.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Load-on-demand for BI tree nodes. For a BIModel it inherits or renews the login session,
        /// fails with an alert if none can be had, loads the children for the node's type and
        /// software, then spreads the newest session to the owning ConnectionNode and its whole
        /// subtree. Work that calls the service runs in Task.Run and is awaited, so the UI thread
        /// stays free, and because this async void handler starts on the UI thread each await
        /// resumes there.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadTreeViewItem element = (RadTreeViewItem)(e.OriginalSource);
            try
            {
                if (element != null && element.Item is BIModel)
                {
                    var model = (BIModel)element.Item;
                    try
                    {
                        // ExploreFolders nodes load nothing here; switching off the loading
                        // indicator and returning leaves the node as it is.
                        if (model.ModelType == BIModelType.ExploreFolders)
                        {
                            element.IsLoadingOnDemand = false;
                            return;
                        }

                        // A node under anything but a TestPlan first compares session times with
                        // its parent: if the parent's session is the same age or newer (parent
                        // time 200, node time 150), all five session fields are copied from the
                        // parent; if the node's is newer, its own session fields are cleared.
                        if (model.Parent != null && model.Parent.ModelType != BIModelType.TestPlan)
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
                                // CookieSession_CreatedTime is not reset in this branch, only the
                                // session values themselves.
                                model.SessionId = string.Empty;
                                model.wSession = null;
                                model.Additional_cookie = null;
                                model.Cookie = null;
                            }
                        }
                        // ReportHistory nodes skip the whole session check and go straight to
                        // child loading, which also skips them.
                        if (model.ModelType != BIModelType.ReportHistory)
                        {
                            // Each software branch follows the same pattern: ask its service
                            // context whether the session is still alive, and if not, clear the
                            // four session fields and store the id returned by that service's
                            // CreateSessionId, run on a pool thread.
                            if (model.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                if (!BIServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    var temp = model;
                                    // temp refers to the same object as model, so the new
                                    // SessionId lands on the tree node itself.
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => BIServiceContext.Instance.CreateSessionId(model));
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
                                    var temp = model;
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => SAPBOServiceContext.Instance.CreateSessionId(model));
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
                                    var temp = model;
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => CognosServiceContext.Instance.CreateSessionId(model));
                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // For explore nodes the connection's APIAccess must include
                                // PixelPerfect; without it the user is told to edit the connection
                                // and loading stops before any session is created.
                                if (model.ModelType == BIModelType.ExploreFolders || model.ModelType == BIModelType.ExploreDashboards)
                                {
                                    if (!model.APIAccess.Contains(API_ACCESSLEVEL.PixelPerfect))
                                    {
                                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                                        {
                                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = @"Connection does not have access to WebApi, Edit the connection and update SSO details." + Environment.NewLine + " Refresh BI Connections if you have already saved SSO details." },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Error, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                        element.IsLoadingOnDemand = false;
                                        return;
                                    }
                                }

                                if (!TableauServiceContext.Instance.IsSessionAlive(model))
                                {

                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    var temp = model;
                                    // Unlike the other services, TABLEAU uses
                                    // CreateSessionIdwithSite, passing false as its second
                                    // argument.
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => TableauServiceContext.Instance.CreateSessionIdwithSite(model, false));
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
                                    var temp = model;
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => BIPublisherServiceContext.Instance.CreateSessionId(model));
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
                                    var temp = model;
                                    temp.SessionId = await System.Threading.Tasks.Task.Run(() => MicroStrategyServiceContext.Instance.CreateSessionId(model));
                                }

                            }

                            else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {   
                                // POWER_BI is checked by access token instead of session; its
                                // session fields are not cleared, and only AccessToken is
                                // replaced.
                                if(!PowerBIServiceContext.Instance.IsTokenAlive(model))
                                {
                                    var temp = model;
                                    temp.AccessToken = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.Get_Token(model));
                                }
                            }

                            // An empty SessionId after renewal means no session could be obtained,
                            // so the user is alerted with the message under 0xBIV065, loading
                            // stops and no children are requested.
                            if (string.IsNullOrEmpty(model.SessionId) && model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString()},
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                element.IsLoadingOnDemand = false;
                                return;
                            }

                            // POWER_BI gets the same alert and stop when no access token could be
                            // obtained.
                            if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString()},
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                element.IsLoadingOnDemand = false;
                                return;
                            }                    

                            // GetBIModelUser returns the nearest ConnectionNode at or above this
                            // node; the session fields (but not Cookie) are copied onto it so
                            // other branches of the same connection can inherit the session later.
                            var connectionModel = GetBIModelUser(model);

                            if(model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                connectionModel.Additional_cookie = model.Additional_cookie;
                                connectionModel.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                connectionModel.wSession = model.wSession;
                                connectionModel.SessionId = model.SessionId;
                            }

                            if (connectionModel != null && connectionModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {

                                int timeOut = 0;
                                // TryParse leaves timeOut at 0 when the CommonTimeOut setting is
                                // not a number.
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeOut);
                                var credentials = new List<BIModel>() { connectionModel };
                                // Cookies are built for a one-element list holding only the
                                // connection node, after its session fields were copied above.
                                await Cookie_Container.CreateUsersCookie(credentials, timeOut);
                            }
                        }

                        List<BIModel> newList = new List<BIModel>();
                        // Reports nodes are leaves for other software types, but for POWER_BI
                        // their children are fetched from the service and appended.
                        if (model.ModelType == BIModelType.Reports && model.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            var temp = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, null));
                            newList = temp;
                            if (newList != null && newList.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new BIModelCollection();
                                }

                                newList.ForEach(r => model.Children.AddItem(r));
                            }

                            // HasChildren follows the final child count, so a Reports node with
                            // nothing returned loses its expander.
                            if (model.Children.Count > 0)
                            {
                                model.HasChildren = true;
                            }
                            else
                            {
                                model.HasChildren = false;
                            }


                        }
                        else if (model.ModelType != BIModelType.ReportHistory && model.ModelType != BIModelType.Reports && model.ModelType != BIModelType.ReportViews)
                        {
                            // ReportsComparison and ExploreReports nodes are handed to
                            // ExtractDashboardReportList only for OBIEE and BUSINESS_OBJECTS; the
                            // call's result is not read here, and other software types do nothing
                            // for these node types.
                            if (model.ModelType == BIModelType.ReportsComparison || model.ModelType == BIModelType.ExploreReports)
                            {
                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    await System.Threading.Tasks.Task.Run(() => BIServiceContext.Instance.ExtractDashboardReportList(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    await System.Threading.Tasks.Task.Run(() => SAPBOServiceContext.Instance.ExtractDashboardReportList(model));
                                }
                            }
                            else
                            {
                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => BIServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => SAPBOServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => CognosServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => BIPublisherServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => MicroStrategyServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    newList = await System.Threading.Tasks.Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, null));
                                }

                                // Returned children are appended with AddItem; a null or empty
                                // result leaves Children as it was.
                                if (newList != null && newList.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }

                                    newList.ForEach(r => model.Children.AddItem(r));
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
                        // A failure in session or child loading is only logged, and control
                        // carries on to the session spreading below with whatever state the node
                        // has.
                        Logger4Net.WriteException(ex);
                    }

                    // The loading indicator is turned off only when the node ended up with no
                    // children; with children present it is left as is here.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        element.IsLoadingOnDemand = false;
                    }
                    // model1 starts as the expanded node, so when no matching ConnectionNode
                    // ancestor exists the session is spread only through this node's own subtree.
                    BIModel parent = model;
                    BIModel model1 = model;
                    // Walks up to the first ConnectionNode with the same Mapping. If it is not
                    // newer than the node just below it on the path, it takes the expanded node's
                    // session; the walk stops there and that connection becomes the root for the
                    // downward spread.
                    while (parent.Parent != null)
                    {
                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.ConnectionNode)
                        {
                            if (parent.Parent.CookieSession_CreatedTime <= parent.CookieSession_CreatedTime)
                            {
                                parent.Parent.Additional_cookie = model.Additional_cookie;
                                parent.Parent.Cookie = model.Cookie;
                                parent.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                parent.Parent.SessionId = model.SessionId;
                                parent.Parent.wSession = model.wSession;
                            }
                            model1 = parent.Parent;
                            break;
                        }
                        else
                        {
                            parent = parent.Parent;
                        }
                    }

                    // ChildRecursive then passes the newer session down through every descendant
                    // of model1.
                    if (model1.Children != null)
                    {
                        ChildRecursive(model1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner try, such as a failure while spreading the session,
                // stop the indicator and show the exception message to the user as well as logging
                // it.
                element.IsLoadingOnDemand = false;
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Depth-first pass that copies all five session fields from parent to child only when the
        /// child's session is strictly older. Example: parent time 300 and child time 250 gives a
        /// copy, while a child at 300 keeps its own. Each node visited must have a non-null
        /// Children collection, since foreach is applied to it.
        /// </summary>
        void ChildRecursive(BIModel parent)
        {
            foreach (BIModel child in parent.Children)
            {
                // The object cast forces a plain reference comparison with null, so any ==
                // operator defined on BIModel is not used.
                if ((object)child != null)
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
        /// Recursively climbs Parent links and returns the first node whose ModelType is
        /// ConnectionNode, which may be the node itself, or null when none exists; unlike the walk
        /// in RadTreeView_LoadOnDemand it does not compare Mapping.
        /// </summary>
        BIModel GetBIModelUser(BIModel model)
        {
            BIModel user = null;
            if (model.ModelType == BIModelType.ConnectionNode)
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
        /// Load-on-demand for database tree nodes: nodes of any type except DBConnection,
        /// ExploreCatalogDB and ExploreTableDB fetch their children from TreeModelData on a pool
        /// thread, and a node that ends up empty after a successful load is never asked again.
        /// </summary>
        private async void RadTreeView_DB_LoadOnDemand(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadTreeViewItem element = (RadTreeViewItem)(e.OriginalSource);
            try
            {
                if (element != null && element.Item is DBModel)
                {
                    var model = (DBModel)element.Item;
                    bool loadFailed = false;

                    try
                    {
                        // These three node types fetch nothing here; they still pass through the
                        // empty-children check below, so an empty one has load-on-demand turned
                        // off.
                        if (model.ModelType == BIModelType.DBConnection || model.ModelType == BIModelType.ExploreCatalogDB || model.ModelType == BIModelType.ExploreTableDB)
                        {

                        }
                        else
                        {
                            List<DBModel> newList = new List<DBModel>();

                            var temp = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildren(model, ""));
                            newList = temp;
                            if (newList != null && newList.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new DBModelCollection();
                                }

                                // Children are appended to whatever collection the node already
                                // has, and HasChildren is set from the resulting count.
                                newList.ForEach(r => model.Children.Add(r));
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
                        // After a failed load HasChildren is set to true so the expander stays
                        // visible, and load-on-demand is left on below so the node is asked
                        // again.
                        model.HasChildren = true;
                        loadFailed = true;
                    }

                    // loadFailed is what separates a real empty result from a failed one: both
                    // stop the indicator, but only the successful empty load turns
                    // IsLoadOnDemandEnabled off.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        element.IsLoadingOnDemand = false;
                        if (!loadFailed)
                        {
                            element.IsLoadOnDemandEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                element.IsLoadingOnDemand = false;
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Dispatches on the Name of the clicked menu item. The clicked tree item must hold a
        /// BIModel, since it is hard-cast, and any exception from a branch is only logged.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadTreeViewItem treeItem = (sender as RadContextMenu).GetClickedElement<RadTreeViewItem>();
            try
            {
                var menu_clicked_name = ((Control)e.Source).Name;

                if ((treeItem != null) && (treeItem.Item != null))
                {
                    var menu = (BIModel)treeItem.Item;
                    #region ("BI Connections")

                    // Two navigation events are raised in order: first to Home with a Navigate
                    // parameter of BIConnections, then to the new-connection screen with an empty
                    // BIModel.
                    if (menu_clicked_name == "AddBIConnection")
                    {
                        ProgressBarItem progressBarItem = new ProgressBarItem();
                        progressBarItem.Text = "Home";
                        progressBarItem.Parameters.SetParameterValue("Navigate", "BIConnections");
                        EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "Home", Data = progressBarItem });

                        EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_NewConnection", Data = new BIModel() });
                    }
                    else if (menu_clicked_name == "AddBIUser" || menu_clicked_name == "AddBISite" || menu_clicked_name == "AddSite")
                    {
                        if (menu != null)
                        {
                            var tmp = menu;
                            // The new model takes only Name, Url, BI_Type, ModelType and
                            // Repository from the clicked node, plus the BI software types
                            // currently selected in LicenseModelData.
                            var model = new BIModel()
                            {
                                Name = tmp.Name,
                                Url = tmp.Url,
                                BI_Type = tmp.BI_Type,
                                ModelType = tmp.ModelType
                            };
                            model.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected == true).AsEnumerable());
                            model.BI_Type = tmp.BI_Type;
                            model.Repository = menu.Repository;

                            ProgressBarItem progressBarItem = new ProgressBarItem();
                            progressBarItem.Text = "BI Connections";
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = progressBarItem });

                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_New_User_Connection", Data = model });
                        }
                    }
                    else if (menu_clicked_name == "RefreshConnections")
                    {
                        SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;

                        vm.RefreshBIConnections();
                    }
                    else if (menu_clicked_name == "RefreshUser")
                    {
                        // After the user is refreshed, the driver pool of each child is cleared by
                        // the key Id_ActualUserName; a child with Id 12 and ActualUserName u1
                        // gives the key 12_u1.
                        TreeModelData.Instance.RefershUser(menu);
                        foreach (BIModel child in menu.Children)
                        {
                            SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                        }
                    }
                    else if (menu_clicked_name == "ResetConnection")
                    {
                        // Reset removes the stored catalog before refreshing, then clears the same
                        // per-child driver pools as RefreshUser.
                        TreeModelData.Instance.RemoveCatalogFromDatabase(menu);
                        TreeModelData.Instance.RefershUser(menu);
                        foreach (BIModel child in menu.Children)
                        {
                            SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                        }
                    }
                    else if (menu_clicked_name == "RemoveUser")
                    {
                        // The confirmation text is logged at Error level whatever the user
                        // answers; DropUser runs only on confirmation.
                        bool allOk = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                        if (allOk)
                        {
                            TreeModelData.Instance.DropUser(menu);
                        }

                    }
                    else if (menu_clicked_name == "RemoveConnection")
                    {
                        bool allOk = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                        if (allOk)
                        {
                            SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;

                            vm.RemoveConnectionFromDatabase(menu);
                        }
                    }
                    else if (menu_clicked_name == "EditUser")
                    {
                        if (menu != null)
                        {
                            var tmp = menu;
                            // model is the clicked node itself, not a copy, so the edit screen
                            // receives the live tree node both as step parameter and as event
                            // data.
                            var model = tmp;

                            ProgressBarItem progressBarItem = new ProgressBarItem();
                            progressBarItem.Text = "BI_EditConnection";
                            progressBarItem.Parameters.SetParameterValue("BI_EditConnection", model);
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = progressBarItem });

                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = model });
                        }
                    }
                    else if (menu_clicked_name == "Export")
                    {
                        SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;

                        vm.Export_Connection(menu);
                    }
                    else if (menu_clicked_name == "EditSite")
                    {
                        if (menu != null)
                        {
                            var tmp = menu;
                            var model = tmp;

                            ProgressBarItem progressBarItem = new ProgressBarItem();
                            progressBarItem.Text = "BI_EditConnection";
                            progressBarItem.Parameters.SetParameterValue("BI_EditConnection", model);
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = progressBarItem });

                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                        }
                    }
                    else if (menu_clicked_name == "EditConnection")
                    {
                        if (menu != null)
                        {
                            var tmp = menu;
                            var model = tmp;

                            ProgressBarItem progressBarItem = new ProgressBarItem();
                            progressBarItem.Text = "BI_EditConnection";
                            progressBarItem.Parameters.SetParameterValue("BI_EditConnection", model);
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs() { Name = "BI Connections", Data = progressBarItem });

                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs() { Name = "BI_EditConnection", Data = menu });
                        }
                    }
                    else if (menu_clicked_name == "Reconnect")
                    {
                        // Reconnect and PurgeCache both raise OnAdd with the node as sender, the
                        // menu name in Tag and the tree item in RadItem, leaving the action to
                        // whoever handles that event.
                        EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = menu_clicked_name, RadItem = treeItem });
                    }
                    else if (menu_clicked_name == "PurgeCache")
                    {                        
                        EventsHandler.RaiseOnAdd(menu, new CommonEventArgs() { Data = true, Tag = menu_clicked_name, RadItem = treeItem });
                    }
                    else if (menu_clicked_name == "AddToFavourites")
                    {
                        // Only selected items of type ReportViews, ReportsComparison or Explorers
                        // are taken; each selected item must be a BIModel because of the cast in
                        // Select.
                        List<BIModel> selectedModels = xTreeView.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.ReportViews || r.ModelType == BIModelType.ReportsComparison || r.ModelType == BIModelType.Explorers).ToList();
                        if (selectedModels.Count > 0)
                        {
                            BIModelCollection favModels = new BIModelCollection(selectedModels);

                            BIModel _Parent = menu;
                            // This walk has no break, so each matching ConnectionNode on the way
                            // up overwrites the values, and the outermost match supplies
                            // FavoruiteId and Favourites.
                            while (_Parent.Parent != null)
                            {
                                if (_Parent.Parent.Mapping == menu.Mapping && _Parent.Parent.ModelType == BIModelType.ConnectionNode)
                                {
                                    menu.FavoruiteId = _Parent.Parent.FavoruiteId;
                                    menu.Favourites = _Parent.Parent.Favourites;
                                }
                                _Parent = _Parent.Parent;
                            }

                            BIModelCollection favo = new BIModelCollection(menu.Favourites);

                            // Items are added only when the clicked node sits under a
                            // FavouritesFolder; otherwise the list is saved unchanged. An item
                            // already present with the same Name and Paths is not added again.
                            if (menu.Parent != null && menu.Parent.ModelType == BIModelType.FavouritesFolder)
                            {
                                selectedModels.ForEach(r =>
                                {
                                    var r_model = r;
                                    var chk = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                    if (chk == null)
                                    {
                                        favo.Add(r_model);
                                    }
                                });
                            }

                            // The whole favourites list is saved as one XML string per connection.
                            string xml = XmlHelper.Serialize(favo);

                            // A FavoruiteId of 0 means no stored record yet, so it is inserted;
                            // otherwise the existing record is updated. The new BIFavourite entry
                            // is keyed by menu.FavoruiteId as it stands after SaveBIFavourites
                            // returns, and it is added only when no entry with that id exists.
                            if (menu.FavoruiteId == 0)
                            {
                                DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xml);
                                var bi_fav = new BIFavourite();
                                bi_fav.Fav_Id = menu.FavoruiteId;
                                bi_fav.BI_Conn_Id = menu.Id;
                                bi_fav.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                bi_fav.Fav_Collection = new BIModelCollection();
                                var fav_chk = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                if (fav_chk == null)
                                {
                                    TreeModelData.Instance.FavouritesCollection.Add(bi_fav);
                                }
                            }
                            else
                            {
                                DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xml);
                            }

                            // Reloads the favourites for this id from the repository, so the tree
                            // below is rebuilt from the stored state rather than from the local
                            // list.
                            TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);

                            _Parent = menu;
                            // This second walk breaks at the nearest matching ConnectionNode;
                            // there each reloaded favourite is given the node below it on the path
                            // as Parent and the connection's session time, and the connection and
                            // its "Favorites" child get the reloaded collection.
                            while (_Parent.Parent != null)
                            {
                                if (_Parent.Parent.Mapping == menu.Mapping && _Parent.Parent.ModelType == BIModelType.ConnectionNode)
                                {
                                    var fav_chk = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                    if (fav_chk != null)
                                    {
                                        var favs = fav_chk.Fav_Collection.ToList();
                                        favs.ForEach(r =>
                                        {
                                            r.Parent = _Parent;
                                            r.CookieSession_CreatedTime = _Parent.Parent.CookieSession_CreatedTime;
                                            // Context menus are rebuilt through the application
                                            // dispatcher, and an error for one item is logged
                                            // without stopping the others.
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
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

                                        _Parent.Parent.FavoruiteId = fav_chk.Fav_Id;
                                        _Parent.Parent.Favourites = fav_chk.Fav_Collection;
                                        // The folder is found by the exact Name "Favorites"; if it
                                        // is missing the connection still gets the new Favourites
                                        // but no folder is refreshed. The connection's Children
                                        // must be non-null.
                                        var fav_chk_con = _Parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                        if (fav_chk_con != null)
                                        {
                                            fav_chk_con.Children = fav_chk.Fav_Collection;
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    _Parent = _Parent.Parent;
                                }
                            }
                        }
                    }
                    else if (menu_clicked_name == "RemoveFavourites")
                    {
                        // Removal uses the same selection filter, ancestor lookup, save and reload
                        // steps as AddToFavourites; only the list edit differs.
                        List<BIModel> selectedModels = xTreeView.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.ReportViews || r.ModelType == BIModelType.ReportsComparison || r.ModelType == BIModelType.Explorers).ToList();
                        if (selectedModels.Count > 0)
                        {
                            BIModelCollection favModels = new BIModelCollection(selectedModels);

                            BIModel _Parent = menu;
                            while (_Parent.Parent != null)
                            {
                                if (_Parent.Parent.Mapping == menu.Mapping && _Parent.Parent.ModelType == BIModelType.ConnectionNode)
                                {
                                    menu.FavoruiteId = _Parent.Parent.FavoruiteId;
                                    menu.Favourites = _Parent.Parent.Favourites;
                                }
                                _Parent = _Parent.Parent;
                            }

                            BIModelCollection favo = new BIModelCollection(menu.Favourites);

                            // Removal also happens only when the clicked node is under a
                            // FavouritesFolder, and selected items with no stored match are
                            // ignored.
                            if (menu.Parent != null && menu.Parent.ModelType == BIModelType.FavouritesFolder)
                            {
                                selectedModels.ForEach(r =>
                                {
                                    var r_model = r;
                                    // The stored entry with the same Name and Paths is removed.
                                    var chk = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                    if (chk != null)
                                    {
                                        favo.Remove(chk);
                                    }
                                });
                            }

                            string xml = XmlHelper.Serialize(favo);

                            // When nothing was stored yet the list is still inserted as a new
                            // record, so removing from an empty list creates a record.
                            if (menu.FavoruiteId == 0)
                            {
                                DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xml);
                                var bi_fav = new BIFavourite();
                                bi_fav.Fav_Id = menu.FavoruiteId;
                                bi_fav.BI_Conn_Id = menu.Id;
                                bi_fav.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                bi_fav.Fav_Collection = new BIModelCollection();
                                var fav_chk = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                if (fav_chk == null)
                                {
                                    TreeModelData.Instance.FavouritesCollection.Add(bi_fav);
                                }
                            }
                            else
                            {
                                DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, xml);
                            }

                            TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);

                            _Parent = menu;
                            while (_Parent.Parent != null)
                            {
                                if (_Parent.Parent.Mapping == menu.Mapping && _Parent.Parent.ModelType == BIModelType.ConnectionNode)
                                {
                                    var fav_chk = TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                    if (fav_chk != null)
                                    {
                                        var favs = fav_chk.Fav_Collection.ToList();
                                        favs.ForEach(r =>
                                        {
                                            r.Parent = _Parent;
                                            r.CookieSession_CreatedTime = _Parent.Parent.CookieSession_CreatedTime;
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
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

                                        _Parent.Parent.FavoruiteId = fav_chk.Fav_Id;
                                        _Parent.Parent.Favourites = fav_chk.Fav_Collection;
                                        var fav_chk_con = _Parent.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                        if (fav_chk_con != null)
                                        {
                                            fav_chk_con.Children = fav_chk.Fav_Collection;
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    _Parent = _Parent.Parent;
                                }
                            }
                        }
                    }
                }

                #endregion

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reloads the settings stored under ConstantNames.Settings in the current step and runs
        /// SaveCommand only when the view model's DefaultFormat differs from the stored one, so a
        /// selection change that leaves the format as stored saves nothing. Any failure, such as a
        /// missing parameter, is swallowed.
        /// </summary>
        private void RadComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                SelectPagesViewModel viewModel = (SelectPagesViewModel)this.DataContext;
                PerformanceSettings settings = new PerformanceSettings();
                settings.LoadSettings(viewModel.CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                if (!viewModel.Settings.DefaultFormat.Equals(settings.DefaultFormat))
                {
                    viewModel.SaveCommand.Execute();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does the same as the ResetConnection menu entry for the BIModel given as the button's
        /// CommandParameter: remove the catalog, refresh the user, then clear each child's driver
        /// pool.
        /// </summary>
        private void RefreshCatalog_TableauClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RadButton btn = sender as RadButton;

                BIModel treeData = (BIModel)btn.CommandParameter;
                TreeModelData.Instance.RemoveCatalogFromDatabase(treeData);
                TreeModelData.Instance.RefershUser(treeData);
                foreach (BIModel child in treeData.Children)
                {
                    SeleniumDriverPoolManager.Instance.ClearPool(string.Format("{0}_{1}", child.Id, child.ActualUserName));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
