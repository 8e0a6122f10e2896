/*
 * Handles application events for the main view model: it keeps sessions to BI servers open or
 * closes them, stores saved test plans and places them in the tree and the list, merges loaded
 * Tableau items into the stored catalog, and writes notification recipients. Session work is sent
 * to the service context that matches each model's software type, and every model's session id,
 * cookies and web session are changed in place. Test plans go through TestPlanManager and
 * TreeData. The collection changes run inside a dispatched action. The sort action keeps its
 * direction in OrderbyFormat and OrderbyDateFormat, which flip after every call, so calls with the
 * same key alternate between ascending and descending.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Ends the sessions of the given models. A view or readable model is logged off through
        /// the service context for its software, and only when it holds a session id. Its children
        /// are then passed to CloseExistingConnections. A model of an unlisted software type logs
        /// nothing off, but its children are still passed on. Any other model type is not logged
        /// off: its session id, web session and both cookie jars are reset and its cookie time is
        /// set to now. The children of such a model are not visited.
        /// </summary>
        private void CloseExistingConnectionsold(BIModelCollection collection)
        {
            foreach (BIModel collectionItem in collection)
            {
                if (collectionItem.ModelType == BIModelType.WebiView || collectionItem.ModelType == BIModelType.ReportView ||
                     collectionItem.ModelType == BIModelType.AggregateReadable || collectionItem.ModelType == BIModelType.ReportReadable ||
                     collectionItem.ModelType == BIModelType.WebiReadable || collectionItem.ModelType == BIModelType.AggregateView ||
                     collectionItem.ModelType == BIModelType.UniverseView || collectionItem.ModelType == BIModelType.UniverseReadable)
                {
                    if (collectionItem.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            BIServiceContext.Instance.Logoff(collectionItem);
                        }
                    }
                    else if (collectionItem.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            SAPBOServiceContext.Instance.Logoff(collectionItem);
                        }
                    }
                    else if (collectionItem.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            CognosServiceContext.Instance.Logoff(collectionItem);
                        }

                    }
                    else if (collectionItem.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            TableauServiceContext.Instance.Logoff(collectionItem);
                        }
                    }
                    else if (collectionItem.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            BIPublisherServiceContext.Instance.Logoff(collectionItem);
                        }
                    }
                    else if (collectionItem.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        if (!string.IsNullOrEmpty(collectionItem.SessionId))
                        {
                            MicroStrategyServiceContext.Instance.Logoff(collectionItem);
                        }
                    }

                    // The recursion happens only for view and readable models, after their own
                    // logoff.
                    if (collectionItem.Children.Count > 0)
                    {
                        CloseExistingConnections(collectionItem.Children);
                    }
                }
                else
                {
                    collectionItem.SessionId = string.Empty;
                    collectionItem.wSession = null;
                    collectionItem.Cookie = new CookieContainer();
                    collectionItem.Additional_cookie = new CookieContainer();
                    collectionItem.CookieSession_CreatedTime = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// The sender must be a BIModel, or the cast throws. A model's session is rebuilt only when
        /// its software's context reports it dead; a live session and models of any other software
        /// are left untouched.
        /// </summary>
        private void EventsHandler_OnSessionRefreshed(object sender, CommonEventArgs e)
        {
            BIModel model = (BIModel)sender;
            if (model.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if ((BIServiceContext.Instance.IsSessionAlive(model) == false))
                {
                    // The session id, cookies and web session are cleared before the create call,
                    // so that call receives the model without its old session state.
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = BIServiceContext.Instance.CreateSessionId(model);
                }
            }
            else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                if ((SAPBOServiceContext.Instance.IsSessionAlive(model) == false))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = SAPBOServiceContext.Instance.CreateSessionId(model);
                }
            }
            else if (model.BI_Type.softwareType == BISoftware.COGNOS)
            {
                if (CognosServiceContext.Instance.IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CognosServiceContext.Instance.CreateSessionId(model);
                }
            }
            else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                if (BIPublisherServiceContext.Instance.IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = BIPublisherServiceContext.Instance.CreateSessionId(model);
                }
            }
            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                if (TableauServiceContext.Instance.IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    // Tableau alone creates its session through CreateSessionIdwithSite rather
                    // than CreateSessionId.
                    model.SessionId = TableauServiceContext.Instance.CreateSessionIdwithSite(model);
                }

            }
            else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                if (MicroStrategyServiceContext.Instance.IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = MicroStrategyServiceContext.Instance.CreateSessionId(model);
                }
            }


        }
        /// <summary>
        /// A plan was saved. A screen that hands its action (TestPlanActionDetails) writes the plan
        /// itself; a plan raised without one is written here, inserted while it has no Id (and no
        /// longer new, so a screen's own save updates it) and updated after. The plan then stands,
        /// added or in place of its older entry, in its type's folder of the tree and in the test
        /// plans page's list.
        /// </summary>
        private void EventsHandler_OnSave(object sender, CommonEventArgs e)
        {
            TestPlanActionDetails details = e.Data as TestPlanActionDetails;
            TestPlan plan = details != null ? details.TestPlan : sender as TestPlan;
            if (plan == null)
                return;
            // A plan with an Id is already stored, so it is updated rather than inserted. When
            // details are present, neither branch writes anything.
            if (details == null && plan.Id == 0)
            {
                TestPlanManager.SaveToDataBase(plan);
                plan.IsNew = false;
            }
            else if (details == null)
                TestPlanManager.UpdateToDatabase(plan);
            // The type folder is the top-level tree node whose TestPlanId matches the plan's. When
            // there is none, folder stays null.
            TestPlan folder = TreeData.TestPlanCollection.FirstOrDefault(p => p.TestPlanId == plan.TestPlanId);
            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
            {
                // The folder's children come first, then the page list. A null entry is skipped,
                // so a plan with no matching folder lands only in the list.
                foreach (TestPlan_Collection plans in new[] { folder == null ? null : folder.Children, TreeData.TestPlan_Collection_List }.Where(c => c != null))
                {
                    // A match is the same object or, for a stored plan, the same Id. A fresh copy
                    // of plan 12 therefore replaces the old plan 12 entry, while two unsaved plans
                    // with Id 0 never match and the second is inserted. New entries go to index 0,
                    // the top.
                    TestPlan entry = plans.FirstOrDefault(p => p == plan || (plan.Id != 0 && p.Id == plan.Id));
                    if (entry == null)
                        plans.Insert(0, plan);
                    else
                        plans[plans.IndexOf(entry)] = plan;
                }
            });
        }

        /// <summary>
        /// A Tableau node's items were loaded from the server (e.Tag the node, which carries its
        /// connection's Id, repository and user; e.Data the items). They join the catalog stored for
        /// that connection and user: the projects in the first project section, the workbooks in the
        /// first workbook section, each a JSON BIModelCollection as the catalog readers parse it, an
        /// item already stored (same id) not again; the sections nothing fills hold an empty one, as
        /// the start-up load parses all eight. Inserted while none is stored, updated after.
        /// </summary>
        private void EventsHandler_OnBICatalogSave(object sender, CommonEventArgs e)
        {
            BIModel model = e.Tag as BIModel;
            var items = e.Data as System.Collections.Generic.List<BIModel>;
            if (model == null || items == null)
                return;
            // The first catalog stored for this connection is used. When none exists, an empty one
            // is used instead: its Id of 0 makes the write below an insert.
            BICatalog stored = DBManager.GetBICatalogsByConnection(model.Repository, model).FirstOrDefault() ?? new BICatalog();
            model.catalog_id = stored.Bi_catalog_Id;
            // Every item that is not a workbook, not only projects, goes into the first project
            // section.
            model.Bi_catalog_prj1 = CatalogSection(stored.Bi_catalog_prj1, items.Where(i => i.ModelType != BIModelType.TableauWorkbook));
            model.Bi_catalog_wrk1 = CatalogSection(stored.Bi_catalog_wrk1, items.Where(i => i.ModelType == BIModelType.TableauWorkbook));
            // The six remaining sections all receive the same empty serialized collection,
            // replacing whatever they held before.
            model.Bi_catalog_prj2 = model.Bi_catalog_wrk2 = model.Bi_catalog_wrk3 = model.Bi_catalog_view1 = model.Bi_catalog_view2 = model.Bi_catalog_view3 = CatalogSection(null, new BIModel[0]);
            if (model.catalog_id == 0)
                DBManager.SaveCatalog(model);
            else
                DBManager.UpdateCatalog(model);
        }

        /// <summary>A stored catalog section (JSON, or none) with the items it lacks by id added, as JSON.</summary>
        private static string CatalogSection(string stored, System.Collections.Generic.IEnumerable<BIModel> items)
        {
            BIModelCollection section = string.IsNullOrEmpty(stored) ? new BIModelCollection() : Newtonsoft.Json.JsonConvert.DeserializeObject<BIModelCollection>(stored);
            // Items are matched by sap_item_CUID. The filter runs as the loop proceeds and sees
            // items added earlier in the loop. For a stored section [A] and items [A, B, B], only
            // the first B is added, giving [A, B].
            foreach (BIModel item in items.Where(i => !section.Any(s => s.sap_item_CUID == i.sap_item_CUID)))
                section.Add(item);
            return Newtonsoft.Json.JsonConvert.SerializeObject(section);
        }

        /// <summary>
        /// Saves the notification rows held in e.Tag, which must be an ICollectionView over an
        /// ObservableCollection of Notification, or the casts throw. When e.Tag is null, nothing is
        /// saved or logged. e.Plan only gives plan its first value; every row then sets it again.
        /// </summary>
        private void EventsHandler_OnNotifySave(object sender, CommonEventArgs e)
        {
            string EmailAddr = "";
            TestPlan plan = null;
            if (e.Plan != null)
            {
                plan = (TestPlan)e.Plan;
            }
            if (e.Tag != null)
            {
                ICollectionView tag = (ICollectionView)e.Tag;
                ObservableCollection<Selvivik.Entities.Notification> nots = (ObservableCollection<Selvivik.Entities.Notification>)tag.SourceCollection;
                if (nots.Any(r => string.IsNullOrEmpty(r.Name) || string.IsNullOrEmpty(r.EmailAddress)))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                foreach (Selvivik.Entities.Notification notitem in nots)
                {
                    // Each row gets a new NotifyModel. Its plan is the row's own plan or, failing
                    // that, the selected tab's plan.
                    NotifyModel n = new NotifyModel();
                    plan = notitem.Notifytestplan;
                    if (plan == null)
                    {
                        plan = TreeData.TabsData.Where(r => r.IsSelected).FirstOrDefault().TestPlan;
                    }
                    // Subscription rows are stored as "Y" and notification rows as "N". Any other
                    // type leaves the field unset.
                    if (notitem.Notification_Type == Selvivik.Entities.Notification.NotificationType.SubscriptionType)
                    {
                        n.EMAIL_SUBSCRIPTION = "Y";
                    }
                    else if (notitem.Notification_Type == Selvivik.Entities.Notification.NotificationType.NotificationType)
                    {
                        n.EMAIL_SUBSCRIPTION = "N";
                    }
                    n.TestPlan_ID = plan.Id;

                    // A row without a name or e-mail stops the whole save after an alert. All rows
                    // are checked before the loop, so no row is stored in that case.
                    if (string.IsNullOrEmpty(notitem.Name) || string.IsNullOrEmpty(notitem.EmailAddress))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }

                    n.NAME = notitem.Name;
                    n.EMAIL_ADDRESS = notitem.EmailAddress;
                    n.NOTIFY_LEVEL = "High";

                    // New rows (ID 0) are inserted and the id returned by the insert is kept.
                    // Existing rows keep their own id and are updated.
                    if (notitem.ID == 0)
                    {
                        n.ID = 0;
                        if (string.IsNullOrEmpty(n.NAME) == false && string.IsNullOrEmpty(n.EMAIL_ADDRESS) == false)
                        {
                            n.ID = TreeModelData.Instance.InsertUpdateNotification(TreeModelData.Instance.SelectedRepository, "Insert", n, plan);
                        }

                        // Despite its name, EmailAddr collects the row ids joined by commas. A new
                        // row given id 7 after existing rows 4 and 9 yields "4,9,7".
                        if (EmailAddr == "")
                        {
                            EmailAddr = n.ID.ToString();
                        }
                        else
                        {
                            EmailAddr = EmailAddr + "," + n.ID.ToString();
                        }
                    }
                    else
                    {
                        n.ID = notitem.ID;
                        if (EmailAddr == "")
                        {
                            EmailAddr = notitem.ID.ToString();
                        }
                        else
                        {
                            EmailAddr = EmailAddr + "," + notitem.ID.ToString();
                        }
                        n.ID = TreeModelData.Instance.InsertUpdateNotification(TreeModelData.Instance.SelectedRepository, "Update", n, plan);
                    }
                }
                // After the loop, plan holds the last row's plan. The selected tab is used only
                // when there were no rows.
                if (plan == null)
                {
                    plan = TreeData.TabsData.Where(r => r.IsSelected).FirstOrDefault().TestPlan;
                }

                // Both branches make the same "Delete" call with the comma-joined id list and the
                // plan's id. An empty list is passed as an empty string.
                if (EmailAddr != "")
                {
                    NotifyModel notifyModel = new NotifyModel();
                    notifyModel.EMAIL_ADDRESS = EmailAddr;
                    notifyModel.TestPlan_ID = plan.Id;
                    notifyModel.ID = TreeModelData.Instance.InsertUpdateNotification(TreeModelData.Instance.SelectedRepository, "Delete", notifyModel, plan);

                }
                else
                {
                    NotifyModel notifyModel = new NotifyModel();
                    notifyModel.EMAIL_ADDRESS = EmailAddr;
                    notifyModel.TestPlan_ID = plan.Id;
                    notifyModel.ID = TreeModelData.Instance.InsertUpdateNotification(TreeModelData.Instance.SelectedRepository, "Delete", notifyModel, plan);
                }
                // The log entry is written only after the "Delete" call returns.
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV283").ToString());
            }
        }
        /// <summary>
        /// The SelectedRepository change is raised on every initialise event. The TreeData and
        /// SelectedRepository changes are raised again only for the "TreeDataInitialized" object
        /// event, and only once both the tree collection and the test plan folders hold at least
        /// one entry.
        /// </summary>
        private void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            OnPropertyChanged<Repository>(() => SelectedRepository);
            if ((e.TypeId == EventArgType.Object) && (e.Name == "TreeDataInitialized"))
            {
                if ((TreeData != null) && (TreeData.Collection != null) && (TreeData.Collection.Count > 0) && (TreeData.TestPlanCollection != null) && (TreeData.TestPlanCollection.Count > 0))
                {
                    OnPropertyChanged<TreeModelData>(() => TreeData);
                    OnPropertyChanged<Repository>(() => SelectedRepository);
                }
            }

        }
        /// <summary>
        /// Sorts each folder's plans by name when item is "name", and by CreatedDate for any other
        /// value. The direction comes from OrderbyFormat for names and OrderbyDateFormat for dates,
        /// and the field used is flipped afterwards. With OrderbyFormat at "Ascending", a "name"
        /// call orders plans A to Z and stores "Descending", so the next "name" call orders them Z
        /// to A. The date direction is unaffected.
        /// </summary>
        private void SorttestplansAction(object item)
        {
            var tpcollection = TestPlanCollection;
            // The comparison is exact, so "Name" sorts by date. A null item throws.
            if (item.Equals("name"))
            {
                foreach (TestPlan tc in tpcollection)
                {
                    if (OrderbyFormat.Equals("Ascending", StringComparison.CurrentCultureIgnoreCase))
                    {
                        var tempCollection = new TestPlan_Collection(tc.Children.OrderBy(p => p.Name));
                        // The folder is looked up again by name and given a new Children
                        // collection. Only that property is assigned, so the collection being
                        // looped over is not modified mid-loop.
                        var model = TestPlanCollection.Where(p => p.Name.Equals(tc.Name)).FirstOrDefault();
                        // The ascending name branch copies the ordered collection once more before
                        // assigning it. The other branches assign theirs directly.
                        model.Children = new TestPlan_Collection(tempCollection);
                    }
                    else
                    {
                        var tempCollection = new TestPlan_Collection(tc.Children.OrderByDescending(p => p.Name));
                        var model = TestPlanCollection.Where(p => p.Name.Equals(tc.Name)).FirstOrDefault();
                        model.Children = tempCollection;
                    }
                }
                // The direction is flipped once per call, not once per folder, so every folder is
                // sorted the same way.
                if (OrderbyFormat.Equals("Ascending", StringComparison.CurrentCultureIgnoreCase))
                {
                    OrderbyFormat = "Descending";
                }
                else
                {
                    OrderbyFormat = "Ascending";
                }
            }
            else
            {
                foreach (TestPlan tc in tpcollection)
                {
                    if (OrderbyDateFormat.Equals("Ascending", StringComparison.CurrentCultureIgnoreCase))
                    {
                        var model = TestPlanCollection.Where(p => p.Name.Equals(tc.Name)).FirstOrDefault();
                        model.Children = new TestPlan_Collection(tc.Children.OrderBy(p => p.CreatedDate));
                    }
                    else
                    {
                        var model = TestPlanCollection.Where(p => p.Name.Equals(tc.Name)).FirstOrDefault();
                        model.Children = new TestPlan_Collection(tc.Children.OrderByDescending(p => p.CreatedDate));
                    }
                }
                if (OrderbyDateFormat.Equals("Ascending", StringComparison.CurrentCultureIgnoreCase))
                {
                    OrderbyDateFormat = "Descending";
                }
                else
                {
                    OrderbyDateFormat = "Ascending";
                }
            }
            // Listeners of TestPlanCollection are told only after every folder has been re-sorted.
            OnPropertyChanged(() => TestPlanCollection);
        }
        private void EventsHandler_OnNavigateToRunHistory(object sender, CommonEventArgs e)
        {
            // e.Tag must be a TestPlan, or the cast throws. The plan is opened with false as its
            // second argument.
            TestPlan item = (TestPlan)e.Tag;
            OpenTestPlan(item, false);
        }
        void NewWizardAction(object item)
        {
            // The wizard item is handed to AddToControl with false and no third value, the same
            // call that the new wizard event makes.
            AddToControl(item, false, null);
        }
        private void EventsHandler_OnNotifyNewWizard(object sender, CommonEventArgs e)
        {
            try
            {
                // A Plan that is not a TestPlan throws an invalid cast here. The catch below logs
                // it and the event returns without opening anything.
                TestPlan plan1 = (TestPlan)e.Plan;
                AddToControl(plan1, false, null);
            }
            catch (System.Exception ex)
            {
                // Any exception from the cast or from AddToControl is logged and not rethrown, so
                // the raiser of the event never sees it.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
