/*
 * Handles drag and drop from two trees onto a tab control, lazy loading of BI and database tree
 * nodes, and a database-connection context menu for a work area whose state lives in a
 * WorkAreaViewModel held as DataContext. Tree drags set a flag that gates the tab control's
 * drag-over and drop handlers. Drag-over checks that a dragged BI item fits the current wizard.
 * Drop adds test plans to a suite tab or hands BI and database items to the view model. Expanding
 * a BI node first reuses or renews its server session, then fetches its children off the UI
 * thread, then may push the newest session up to a matching user node and back down through its
 * descendants.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.DragDrop;
using Selvivik.Entities;
using Selvivik.Controls.ViewModel;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Events;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Data;
using System.Net;
using System.Collections.ObjectModel;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Selvivik.Common.Data;
using System.Data.Common;
using Selvivik.Common;
using BusinessObjects.DSWS.Session;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for WorkAreaView.xaml
    /// </summary>
    public partial class WorkAreaView : UserControl, IView
    {
        /// <summary>
        /// Cleared on every tab drag-over and set by the first OnDrop call, so a drop reported more
        /// than once before the next drag-over is applied only once.
        /// </summary>
        public bool hasDropped { get; set; }

        /// <summary>
        /// True from the start of a drag in either tree that carries data until that drag
        /// completes; the tab control's drag-over and drop handlers act only while it is set.
        /// </summary>
        private bool treeDrag;


        public WorkAreaView()
        {
            // Must run before the handler registrations below, because it creates the named trees
            // and the tab control they use.
            InitializeComponent();
            this.Loaded += WorkAreaView_Loaded;
            // Test plans dragged from the plan tree, and connection items from the connection tree,
            // are dropped on the open tab; drags inside a plan's own screens are left to them, and so
            // is a connection item a plan's screen already took on its own drop area.
            foreach (RadTreeView tree in new[] { testPlansTree, biConnectionsTree })
            {
                // The final true registers for events already marked handled, so the flag still
                // follows drags the tree handles itself; a drag with no data leaves it false.
                DragDropManager.AddDragInitializeHandler(tree, (s, e) => treeDrag = e.Data != null, true);
                DragDropManager.AddDragDropCompletedHandler(tree, (s, e) => treeDrag = false, true);
            }
            // The wrappers forward only drags that began in one of the two trees; any other drag
            // over the tab control gets no handling here.
            DragDropManager.AddDragOverHandler(RTabControl, (s, e) => { if (treeDrag) OnDragOver(s, e); }, true);
            DragDropManager.AddDropHandler(RTabControl, (s, e) => { if (treeDrag) OnDrop(s, e); }, true);
            // Tree payloads dragged over the plan tree get DropAction None, so plans cannot be
            // dropped back among its own items; other payloads just get a Copy effect.
            DragDropManager.AddDragOverHandler(testPlansTree, OnDragOverTree, true);

        }
        /// <summary>
        /// Reads and writes DataContext directly, as DataSource does, so both properties always
        /// refer to the same object.
        /// </summary>
        public IViewModel ViewModel
        {
            get
            {
                return (IViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Re-arms canDrag each time a drag enters a tab; OnDragOver may turn it off and, while it
        /// is off, skips its checks until the next enter.
        /// </summary>
        private void OnTabDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            (this.ViewModel as WorkAreaViewModel).canDrag = true;
        }
        /// <summary>
        /// Runs on tab selection; only when the selected tab's header is Home are the home grid's
        /// test plans refilled, on a pool thread, for the currently selected repository.
        /// </summary>
        private async void OnSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            try
            {
                var item = this.ViewModel as WorkAreaViewModel;
                var tabsData = new ObservableCollection<TabModel>();
                if (this.ViewModel != null)
                {
                    tabsData = new ObservableCollection<TabModel>(item.TreeData.TabsData.Where(t => t.IsSelected));
                    if (tabsData.Count > 0)
                    {
                        // Only the first selected tab is examined; with none selected nothing is
                        // reloaded.
                        var tab = tabsData.FirstOrDefault();
                        if (tab != null && tab.Header == "Home")
                        {
                            // Awaiting keeps the UI thread free while the grid data loads;
                            // exceptions from the load surface here and go to the log.
                            await Task.Run(() => Data.TreeModelData.Instance.FillHomeGridTestPlans(Data.TreeModelData.Instance.SelectedRepository));
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures are logged only; no message is shown to the user.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Released in Dispose after the view model is disposed.
        /// </summary>
        private SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);

        /// <summary>
        /// Same logic as OnDragOverTree: a tree payload is shown as not droppable, any other
        /// payload as a copy.
        /// </summary>
        private void OnDragOverTreeDB(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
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

        /// <summary>
        /// Setting DropAction None and refreshing the drag visual tells the tree not to accept the
        /// drop among its own items.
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
            options.DropAction = DropAction.None;
            options.UpdateDragVisual();
            e.Handled = true;
        }

        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Re-arms the single-drop guard, so the next OnDrop call will be processed.
            hasDropped = false;
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)                 //TreeView header is not draggable
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            
            // canDrag is part of this test, so once a BI item is refused, the block and its alert
            // are skipped on later drag-over events until OnTabDragEnter re-arms the flag.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && (this.ViewModel as WorkAreaViewModel).canDrag)
            {
                try
                {
                    // Only the first dragged item decides; items that are not BIModel leave
                    // canDrag as it is.
                    object dragItem = options.DraggedItems.FirstOrDefault();
                    if (dragItem is BIModel)
                    {
                        (this.ViewModel as WorkAreaViewModel).canDrag = IsDragPossible(dragItem);
                    }
                    // A Move action with IsDropPossible set shows the drop as allowed; None shows
                    // it as refused.
                    if ((this.ViewModel as WorkAreaViewModel).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = (this.ViewModel as WorkAreaViewModel).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }
                    if (!((this.ViewModel as WorkAreaViewModel).canDrag))
                    {
                        // Returns without marking the event handled, after showing and logging
                        // message code 0xBIV048.
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here, for example a DragVisual that is not a TreeViewDragVisual,
                    // refuses the drop instead of propagating.
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
                
            }
            e.Handled = true;
        }

        /// <summary>
        /// Decides whether a BI item may join the current wizard. With no BI model in the wizard
        /// any item fits. Otherwise an empty slot (Id 0) or a matching Mapping allows it; the Data
        /// Compare Test Plan wizard has two slots, BIModel and BIModelTwo, and either one suffices.
        /// Example: a slot with Id 5 and Mapping A accepts an item mapped A and refuses one mapped
        /// B; if BIModelTwo has Id 0, the compare wizard accepts both.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool isDragPossible = true;

            if ((this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModel != null)
            {
                // The cast throws for anything but a BIModel; both callers pass only BIModel
                // items.
                BIModel biModel = (BIModel)item;
                if((this.ViewModel as WorkAreaViewModel).CurrentWizard.Text == "Data Compare Test Plan")
                {
                    isDragPossible = false;
                    if ((this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModel.Id == 0 || (this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModel.Mapping == biModel.Mapping)
                    {
                        isDragPossible = true;
                    }

                    if ((this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModelTwo.Id == 0 || (this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModelTwo.Mapping == biModel.Mapping)
                    {
                        isDragPossible = true;
                    }
                }
                else if((this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModel.Id == 0 
                    || (this.ViewModel as WorkAreaViewModel).CurrentWizard.BIModel.Mapping == biModel.Mapping)
                {
                    isDragPossible = true;
                }
                else
                {
                    isDragPossible = false;
                }
            }

            return isDragPossible;
        }

        /// <summary>
        /// Applies a tree drop to the selected tab. Each dragged item is handled in turn: test
        /// plans may be added to a suite, and BI and database items go to the view model's
        /// AddDataToControl. The event is marked handled at the end, whatever happened in the loop.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {

            // A second call before the next drag-over does nothing.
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
                if (this.ViewModel != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    try
                    {
                        foreach (var item in options.DraggedItems.AsEnumerable())
                        {
                            if (item is TestPlan)
                            {
                                var testPlan = (TestPlan)item;
                                // The selected tab's plan decides the action; plans dropped on a
                                // tab whose TaskName is not TESTSUITE are ignored.
                                var tab = (this.ViewModel as WorkAreaViewModel).TreeData.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                                if (tab.TestPlan.TaskName == "TESTSUITE")
                                {
                                    // A saved test plan dropped on a test suite's tab becomes one of the suite's tests.
                                    TestSuite suite = tab.TestPlan as TestSuite;
                                    // Example: a plan with Id 42 is stored with Obj_ref "42"; if
                                    // an entry with that Obj_ref already exists nothing is added,
                                    // so repeated drops do not duplicate a test. Rule items and
                                    // plans without a parent are skipped.
                                    if (suite != null && testPlan.HasParent && !(testPlan is RuleItem) && !suite.Ts_Tests_collection.Any(t => t.Obj_ref == testPlan.Id.ToString()))
                                        suite.Ts_Tests_collection.Add(new TestSuiteObjects { Obj_ref = testPlan.Id.ToString(), Name = testPlan.Name, Object_Type = BIModelType.TestPlan, Active_flag = true });
                                }
                            }
                            else if (item is BIModel && !e.Handled)
                            {
                                // This branch and the DBModel one run only when no inner drop
                                // handler marked the event handled; since this handler was
                                // registered for handled events too, that check is what leaves
                                // such drops to the plan's screen.
                                var modelItem = (BIModel)item;
                                // AddDataToControl receives the result of Clone(true), not the
                                // tree's own node, together with the current IsDragPossible
                                // verdict.
                                BIModel biModel = (BIModel)modelItem.Clone(true);
                                (this.ViewModel as WorkAreaViewModel).AddDataToControl(biModel, IsDragPossible(item));
                            }
                            else if (item is DBModel && !e.Handled)
                            {
                                var modelItem = (DBModel)item;
                                // Database items are passed on the same way through Clone, without
                                // a fit check.
                                var dbModel = modelItem.Clone();
                                (this.ViewModel as WorkAreaViewModel).AddDataToControl(dbModel);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while adding refuses the drop visually; the event is still
                        // marked handled below.
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }
       

        /// <summary>
        /// Runs on Loaded; a DataContext of another type, for example one inherited from a parent
        /// element, is replaced with a new WorkAreaViewModel bound to this view, while one already
        /// of that type is kept.
        /// </summary>
        void WorkAreaView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is WorkAreaViewModel))
            {
                this.ViewModel = new WorkAreaViewModel(this);
            }
        }



        #region Implementation of IView

        /// <summary>
        /// Same DataContext as ViewModel, exposed for the IView contract.
        /// </summary>
        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Starts over with a fresh view model and clears its tab list by setting TabsData to null.
        /// </summary>
        public void InitializeViewSource()
        {
            this.ViewModel = new WorkAreaViewModel(this);
            (this.ViewModel as WorkAreaViewModel).TreeData.TabsData = null;
        }

        /// <summary>
        /// Hands the progress step to the view model as its current parameters; nothing happens
        /// when no DataSource is set.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem step)
        {
            if (this.DataSource != null && this.DataSource != null)
            {
                var vm = this.DataSource as WorkAreaViewModel;
                vm.Current_Parameters = step;
            }
        }

        #endregion
        /// <summary>
        /// Walks up the Parent chain and returns the first model of type User, the model itself
        /// included, or null when the chain ends without one. Example: a report under a folder
        /// under a user returns the user.
        /// </summary>
        BIModel GetBIModelUser(BIModel model)
        {
            BIModel p = null;
            if (model.ModelType == BIModelType.User)
            {
                p = model;
            }
            else if (model.Parent != null)
            {
                p = GetBIModelUser(model.Parent);
            }
            return p;
        }

        /// <summary>
        /// Runs when a BI tree node expands. It first makes sure the node has a live session (for
        /// POWER_BI, a token), creating one off the UI thread when needed, and stops with an alert
        /// if none results. It then copies the session to the owning user node, fetches children
        /// for the node's software type and sets HasChildren. Finally it may push the node's
        /// session up to a matching user ancestor and down through that subtree with
        /// ChildRecursive.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var item = (RadTreeViewItem)e.OriginalSource;
            try
            {

                if (item != null && item.Item is BIModel)
                {
                    var model = (BIModel)item.Item;
                    try
                    {
                        // Nodes whose parent is a Connection skip this step. If the parent's
                        // session is at least as new as this node's, the node takes the parent's
                        // cookies, session id and session object; otherwise its own values are
                        // cleared while its timestamp is kept, leaving the liveness checks below
                        // to decide.
                        if (model.Parent != null && (model.Parent.ModelType != BIModelType.Connection))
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
                        // BI_Config nodes skip all session handling and child loading.
                        if (model.ModelType != BIModelType.BI_Config)
                        {
                            // Each software type uses its own service context, but the pattern is
                            // the same: if IsSessionAlive reports false, the session id, cookies
                            // and session object are cleared and a new session id is awaited from
                            // a pool thread.
                            if (model.BI_Type.softwareType == BISoftware.OBIEE)
                            {

                                if (!Data.BIServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m = model;
                                    // m refers to the same object as model, so the new id lands on
                                    // the node itself; the await resumes on the UI thread before
                                    // the assignment.
                                    m.SessionId = await Task.Run(() => Data.BIServiceContext.Instance.CreateSessionId(model));
                                }

                            }
                            else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {

                                if (!Data.SAPBOServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m1 = model;
                                    m1.SessionId = await Task.Run(() => Data.SAPBOServiceContext.Instance.CreateSessionId(model));
                                }

                            }
                            else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                            {

                                if (!Data.CognosServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m2 = model;
                                    m2.SessionId = await Task.Run(() => Data.CognosServiceContext.Instance.CreateSessionId(model));
                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // For these two folder-list model types the connection must
                                // include WebAPI access; without it the user is told to edit the
                                // connection, loading stops and the method returns before any
                                // session work.
                                if (model.ModelType == BIModelType.Microsoft_ReportServerConfig_ListView_Folders || model.ModelType == BIModelType.Cognos_ReportServerConfig_ListView_Folders)
                                {
                                    if (!model.APIAccess.Contains(API_ACCESSLEVEL.WebAPI))
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = "Connection does not have access to WebApi, Edit the connection and update SSO details." + System.Environment.NewLine
                                            + " Refresh BI Connections if you have already saved SSO details.",
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Error, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                        item.IsLoadingOnDemand = false;
                                        return;
                                    }
                                }
                                if (!Data.TableauServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m3 = model;
                                    // This type uses CreateSessionIdwithSite instead of
                                    // CreateSessionId.
                                    m3.SessionId = await Task.Run(() => Data.TableauServiceContext.Instance.CreateSessionIdwithSite(model));
                                }

                            }
                            else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                if (!Data.BIPublisherServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m4 = model;
                                    m4.SessionId = await Task.Run(() => Data.BIPublisherServiceContext.Instance.CreateSessionId(model));

                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                if (!Data.MicroStrategyServiceContext.Instance.IsSessionAlive(model))
                                {
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    BIModel m5 = model;
                                    m5.SessionId = await Task.Run(() => Data.MicroStrategyServiceContext.Instance.CreateSessionId(model));

                                }
                            }
                            else if (model.BI_Type.softwareType == BISoftware.POWER_BI && Data.PowerBIServiceContext.Instance.IsTokenAlive(model) == false)
                            {
                                // POWER_BI nodes use an access token instead of a session id: a
                                // token reported not alive is replaced by Get_Token's result, and
                                // no session fields are cleared.
                                BIModel m6 = model;
                                m6.AccessToken = await Task.Run(() => Data.PowerBIServiceContext.Instance.Get_Token(model));
                            }

                            // A node left without a session id, or a POWER_BI node without a token
                            // in the next check, is not browsed: message code 0xBIV065 is shown
                            // and logged, the loading indicator is stopped and nothing is fetched.
                            if (string.IsNullOrEmpty(model.SessionId) && model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString(),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }

                            if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString(),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }

                            // For types other than POWER_BI, the owning user node receives the
                            // session id, session object, extra cookie and timestamp; Cookie
                            // itself is not copied here.
                            var userModel = GetBIModelUser(model);
                            if (model.BI_Type.softwareType != BISoftware.POWER_BI && userModel != null)
                            {
                                userModel.Additional_cookie = model.Additional_cookie;
                                userModel.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                userModel.wSession = model.wSession;
                                userModel.SessionId = model.SessionId;
                            }


                            if (userModel != null && userModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {


                                // An unparsable CommonTimeOut value leaves the expiry at 0; the
                                // cookie for this single user is then created with that expiry
                                // before any children load.
                                int sessionExpiryTime = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out sessionExpiryTime);

                                List<BIModel> usersModelModels = new List<BIModel>();
                                usersModelModels.Add(userModel);

                                await Cookie_Container.CreateUsersCookie(usersModelModels, sessionExpiryTime);

                            }
                        }


                        // Children fetched below are appended to model.Children and never replace
                        // existing entries.
                        List<BIModel> Children = new List<BIModel>();

                        if (model.ModelType != BIModelType.BI_Config)
                        {
                            // A POWER_BI folder list is fetched from the service and appended;
                            // HasChildren then reflects the resulting count.
                            if (model.ModelType == BIModelType.ReportServerConfig_ListView_Folders && model.BI_Type.softwareType == BISoftware.POWER_BI)

                            {
                                Children = await Task.Run(() => Data.PowerBIServiceContext.Instance.GetBIModelChildren(model));

                                if (Children != null && Children.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }

                                    Children.ForEach(f => {
                                        model.Children.Add(f);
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

                            else if (model.ModelType == BIModelType.BI_Config || model.ModelType == BIModelType.ReportServerConfig_ListView_Folders || model.ModelType == BIModelType.ReportServerConfig_ListView_ItemTypes)
                            {
                                    
                            }
                            else if (model.ModelType == BIModelType.BISCHEDULEDREPORT || model.ModelType == BIModelType.BIFAVOURITES)
                            {

                                // Scheduled-report and favourites nodes call
                                // ExtractDashboardReportList instead of fetching a child list;
                                // only two software types are handled, and HasChildren is left as
                                // it was.
                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {

                                    await Task.Run(() => Data.BIServiceContext.Instance.ExtractDashboardReportList(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {

                                    await Task.Run(() => Data.SAPBOServiceContext.Instance.ExtractDashboardReportList(model));
                                }

                            }
                            else
                            {
                                // Every other node type fetches children from the service context
                                // matching its software type; the TABLEAU call passes an empty
                                // string as its second argument.
                                if (model.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    Children = await Task.Run(() => Data.BIServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    Children = await Task.Run(() => Data.SAPBOServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    Children = await Task.Run(() => Data.CognosServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    Children = await Task.Run(() => Data.TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    Children = await Task.Run(() => Data.BIPublisherServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    Children = await Task.Run(() => Data.MicroStrategyServiceContext.Instance.GetBIModelChildren(model));
                                }
                                else if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    Children = await Task.Run(() => Data.PowerBIServiceContext.Instance.GetBIModelChildren(model));
                                }
                                if (Children != null && Children.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    Children.ForEach(f => model.Children.Add(f));
                                }
                                // HasChildren follows the count after appending, so a node that
                                // already had children stays expandable even if this fetch
                                // returned none.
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
                        // A failure in session or child loading is only logged, so the session
                        // propagation below still runs.
                        Logger4Net.WriteException(ex);
                    }

                    // With no children the loading indicator is turned off here.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        item.IsLoadingOnDemand = false;
                    }
                    // reportModel starts as the node itself and becomes the nearest User ancestor
                    // with the same Mapping, if there is one; cookieModel climbs one parent at a
                    // time.
                    var reportModel = model;
                    var cookieModel = model;
                    while (cookieModel.Parent != null)
                    {
                        if (cookieModel.Parent.Mapping == model.Mapping && cookieModel.Parent.ModelType == BIModelType.User)
                        {
                            // The compared timestamp is that of the user's child on this path,
                            // while the values copied are the expanded node's. Example: user at 5
                            // and path child at 8, so the user takes the node's session and
                            // timestamp; with the user at 9 it keeps its own.
                            if (cookieModel.Parent.CookieSession_CreatedTime <= cookieModel.CookieSession_CreatedTime)
                            {
                                cookieModel.Parent.Additional_cookie = model.Additional_cookie;
                                cookieModel.Parent.Cookie = model.Cookie;
                                cookieModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                cookieModel.Parent.SessionId = model.SessionId;
                                cookieModel.Parent.wSession = model.wSession;
                            }
                            reportModel = cookieModel.Parent;
                            break;
                        }
                        cookieModel = cookieModel.Parent;
                    }
                    // ChildRecursive then spreads the newest session from reportModel down to each
                    // descendant with an older timestamp.
                    if (reportModel.Children != null)
                    {
                        ChildRecursive(reportModel);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try stop the loading indicator and show the
                // exception's message, as well as logging it.
                item.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads the children of a database tree node. Config node types fetch nothing. After a
        /// successful fetch HasChildren mirrors the count. A node that ends with no children has
        /// load on demand turned off so it is not requested again, unless the fetch failed; then
        /// HasChildren is forced true and load on demand stays on, so the next expand retries.
        /// </summary>
        async void RadTreeView_DB_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var item = (RadTreeViewItem)e.OriginalSource;
            try
            {
                if (item != null && item.Item is DBModel)
                {
                    var model = (DBModel)item.Item;
                    // Separates an empty result from a failed fetch for the final step.
                    bool loadFailed = false;
                    try
                    {
                        List<DBModel> Children = new List<DBModel>();
                        if (model.ModelType != BIModelType.BI_Config && model.ModelType != BIModelType.BI_Config && model.ModelType != BIModelType.DB_Config)
                        {
                            // The fetch runs on a pool thread; the results are appended to any
                            // existing children.
                            Children = await Task.Run(() => Data.TreeModelData.Instance.GetDBModelChildren(model));
                            if (Children != null && Children.Count > 0)
                            {
                                if (model.Children == null)
                                {
                                    model.Children = new DBModelCollection();
                                }
                                Children.ForEach(f => model.Children.Add(f));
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
                        // Keeps the node marked as having children after a failure, and loadFailed
                        // stops load on demand being disabled below.
                        model.HasChildren = true;
                        loadFailed = true;
                    }
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        item.IsLoadingOnDemand = false;
                        if (!loadFailed)
                        {
                            // Only a load that did not fail disables load on demand; a config
                            // node, which fetches nothing, is disabled too when it has no
                            // children.
                            item.IsLoadOnDemandEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                item.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// This copies a parent's session into every descendant whose session is strictly older. It
        /// recurses depth first, so one newer session flows down all levels. Null children are
        /// skipped; Children is never null, as its getter creates it.
        /// </summary>
        internal static void ChildRecursive(BIModel parent)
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
                    // Recursion continues below children that were not updated, and each level is
                    // compared with its own parent: with parent 5, child 7 and grandchild 3, the
                    // child is left alone and the grandchild gets the child's session at 7.
                    ChildRecursive(child);
                }
            }
        }
        private void RadTreeView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
        }

        private void TextBlock_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Dispatches on the Name of the clicked menu element. Each action needs a clicked tree
        /// item holding a DBModel; a failed cast or other exception is logged only.
        /// </summary>
        private void treeContextMenu_DB_ItemClick(object sender, RadRoutedEventArgs e)
        {
            var contextMenu = (sender as RadContextMenu);
            var item = contextMenu.GetClickedElement<RadTreeViewItem>();
            try
            {
                string header = ((System.Windows.Controls.Control)e.Source).Name;
                if (item != null && item.Item != null)
                {
                    DBModel selectedRepository = (DBModel)item.Item;
                    switch (header)
                    {
                        // Navigates to Home with Navigate set to DBConnections, then raises the DB
                        // connections navigation named DB_NewConnection with a new DBModel.
                        case "AddDBConnection":
                            var cc1 = new ProgressBarItem();
                            cc1.Text = "Home";
                            cc1.Parameters.SetParameterValue("Navigate", "DBConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = cc1 });
                            EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs { Name = "DB_NewConnection", Data = new DBModel() });
                            break;
                        case "EditDBConnection":
                            // Enables the model, then navigates with it as the DB_EditConnection
                            // parameter and raises the matching DB connections event.
                            selectedRepository.IsEnabled = true;
                            if (selectedRepository != null)
                            {
                                var cc4 = new ProgressBarItem();
                                cc4.Text = "DB_EditConnection";
                                cc4.Parameters.SetParameterValue("DB_EditConnection", selectedRepository);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "DB Connections", Data = cc4 });
                                EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs { Name = "DB_EditConnection", Data = selectedRepository });

                            }
                            break;
                        case "RemoveDBConnection":
                            // The confirmation text comes from message code 0xBIV050 and is also
                            // written to the log at Error level; a declined prompt returns without
                            // removing anything.
                            bool confirmation = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());

                            if (confirmation == false)
                            {
                                return;
                            }
                            (this.ViewModel as WorkAreaViewModel).RemoveDBConnectionFromDatabase(selectedRepository);
                            break;
                        // Reloads the database connection list through the view model.
                        case "RefreshDBConnections":
                            {
                                (this.ViewModel as WorkAreaViewModel).RefreshDBConnections();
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
            var contextMenu = (sender as RadContextMenu);
            var item = contextMenu.GetClickedElement<RadTreeViewItem>();
        }


        /// <summary>
        /// Disposes the view model before detaching it from DataContext, then releases the handle,
        /// forces a garbage collection and suppresses finalization for this view.
        /// </summary>
        public void Dispose()
        {
            var ViewModelb = this.ViewModel as WorkAreaViewModel;
            ViewModelb.Dispose();
            this.ViewModel = null;
            handle.Dispose();
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
