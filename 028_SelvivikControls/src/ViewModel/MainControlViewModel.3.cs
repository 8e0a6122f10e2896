/*
 * Handles the main view's commands for switching browser, launching, closing the application and
 * acting on a BI connection tree node. Browser switching and launching push their slow work onto
 * pool or background threads so the UI thread only awaits them. Closing raises the
 * application-closed event, and only if a handler sets Close does it clear every connection in the
 * tree through CloseExistingConnections before exiting. Tree node actions branch on the event Tag
 * to add a connection, user or site, reconnect a session or purge cache, and reconnecting copies
 * the new session up to the owning User node.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Task = System.Threading.Tasks.Task;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel : SchedulerViewModelBase
    {
        #region Action for BusyIndicator
        /// <summary>
        /// A null argument only switches the busy indicator off; otherwise the argument's text
        /// chooses the browser, and the models are reloaded only when that choice differs from
        /// SelectedBrowser. The indicator is switched off on both early returns and on an
        /// exception, but not on the reload path.
        /// </summary>
        private async void DoActionForBusyIndicator(object obj)
        {
            #region Logging
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            #endregion
            try
            {
                if (obj == null)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                if (obj != null)
                {
                    Selvivik.Common.Browser browser1 = SelectedBrowser;
                    // Parsing ignores case, so "chrome" and "Chrome" give the same value. If
                    // parsing fails, TryParse sets browser1 to the enum's default value rather
                    // than keeping the SelectedBrowser copy made above.
                    Enum.TryParse(obj.ToString(), true, out browser1);
                    if (browser1 == SelectedBrowser)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        return;
                    }
                    else
                        SelectedBrowser = browser1;

                }
                // BrowseBIModels runs on a pool thread so the UI thread stays free while the
                // models reload.
                await Task.Run(() => BrowseBIModels(null));
            }
            catch (Exception ex)
            {
                Is_BusyModel.SetBusyIndicator(false);
                Logger4Net.WriteException(ex);
            }
            #region logging
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
            #endregion
        }
        #endregion

        #region Action for Launch
        private async void DoActionForLaunch()
        {
            #region Logging
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            #endregion
            // PrepareLaunch must return before the worker thread is created, so the worker never
            // starts on unprepared state.
            await Task.Run(() => PrepareLaunch());
            // As a background thread, the worker does not keep the process alive if the
            // application is closed during a launch.
            Thread launchThread = new Thread(() => StartLaunchWorker())
            {
                IsBackground = true
            };
            launchThread.Start();
            #region logging
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
            #endregion
        }
        #endregion

        #region Action for ApplicationClosing
        private async void DoActionForApplicationClosing(Object item)
        {
            try
            {
                // Every handler of the closing event gets the same args object, so a Close value
                // set by any handler is read back below.
                Is_BusyModel.SetBusyIndicator(true, "Closing Opened Connections and Test Plans ...");
                CommonEventArgs e = new CommonEventArgs
                {
                    Data = item,
                    isApplicationClose = true
                };
                EventsHandler.RaiseOnApplicationClosed(item, e);
                // If no handler sets Close, connections are left as they are and the method goes
                // straight to exit.
                if (e.Close)
                {
                    try
                    {
                        try
                        {
                            // The tree items are copied into a new collection, so clearing works
                            // on a snapshot and later changes to the tree do not affect the loop.
                            var bicollection = new BIModelCollection(TreeData.Collection.ToList());
                            await CloseExistingConnections(bicollection);
                        }
                        catch { }
                        // Stopping active tests is raised on a background thread, and that thread
                        // gets no wait before Environment.Exit below.
                        Thread launchPartificaThread2 = new Thread(() =>
                        {
                            try
                            {
                                CommonEventArgs cmnEvtArgs = new CommonEventArgs();
                                EventsHandler.RaiseActiveTestsStoppedAndClosed(this, cmnEvtArgs);
                            }
                            catch { }
                        })
                        {
                            IsBackground = true
                        };
                        launchPartificaThread2.Start();
                    }
                    catch { }
                }
            }
            catch { }
            // Exit runs whether or not Close was set and whether or not any step above threw,
            // because every exception is swallowed.
            System.Environment.Exit(0);
        }
        #endregion

        /// <summary>
        /// Clears cached connections for every item in the collection, several at once, and marks
        /// each item CLEARED or CLEARFAILED depending on the DoAction callback. Parallel.ForEach
        /// blocks until the loop body has run for each item.
        /// </summary>
        public async Task CloseExistingConnections(BIModelCollection collection)
        {
            int parallelCount = 0;
            // A missing number or text that does not parse leaves parallelCount at 0, which is
            // turned into one item at a time below; for example, a value of "4" lets four items be
            // cleared at once.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out parallelCount);
            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = parallelCount == 0 ? 1 : parallelCount
            };
            Parallel.ForEach(collection, options, (treeitem1, loopState) =>
            {
                // The second delegate is the result callback: a null exception means the clear
                // worked. Related login sessions are cleared on both outcomes.
                treeitem1.DoAction((actions) => actions.ClearCachedConnections(), (data, ex) =>
                {
                    if (ex == null)
                    {
                        treeitem1.ConnnectionState = PartialConnectionStateEnum.CLEARED;
                        ClearRelatedLoginSessions(treeitem1);
                    }
                    else
                    {
                        treeitem1.ConnnectionState = PartialConnectionStateEnum.NONE;
                        treeitem1.ConnnectionState = PartialConnectionStateEnum.CLEARFAILED;
                        ClearRelatedLoginSessions(treeitem1);
                    }
                });
            })
            ;
        }

        #region Action for BIModel Tree Item
        /// <summary>
        /// Only BIModel senders are handled. The Tag string chooses the action, and the tree item
        /// shows its loading state until the action ends.
        /// </summary>
        private async void DoActionForBIModelTreeItem(object sender, CommonEventArgs e)
        {
            if (!(sender is BIModel))
                return;
            // When the event carries no tree item, a throwaway item is used so that the
            // loading-flag lines need no null checks.
            RadTreeViewItem radItem = new RadTreeViewItem();
            if (e.RadItem != null)
                radItem = e.RadItem;
            radItem.IsLoadingOnDemand = true;
            BIModel model = (BIModel)sender;
            if (e.Tag.ToString().Trim() == "AddBIConnection")
            {
                BIModel newModel = (BIModel)model.Clone();
                newModel.BI_Type = model.BI_Type;
                // The suffix falls between 999 and 999998. If the name is taken, another suffix is
                // appended to the current name rather than replacing it, so "OBIEE_12345" can
                // become "OBIEE_12345_67890".
                int suffix = new Random().Next(999, 999999);
                newModel.Name = string.Format(newModel.BI_Type.softwareType.ToString() + "_{0}", suffix);
                while (DBManager.ConnectionNameExists(newModel))
                {
                    suffix = new Random().Next(999, 999999);
                    newModel.Name = string.Format(newModel.Name + "_{0}", suffix);
                }
                AddBIConnectionAction(newModel);
            }
            else if (e.Tag.ToString() == "AddBIUser" || e.Tag.ToString() == "AddBISite")
            {
                BIModel userModel = new BIModel
                {
                    Name = model.Name,
                    Url = model.Url,
                    BI_Type = model.BI_Type
                };
                // The new model offers only the software types marked IsSelected in the license
                // data.
                userModel.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                userModel.BI_Type = model.BI_Type;
                AddBIConnectionAction(userModel);
            }
            else if (e.Tag.ToString().Trim() == "Reconnect")
            {
                try
                {
                    // The stored session fields are cleared first, so each session-alive check
                    // below starts from a model with no session.
                    model.SessionId = string.Empty;
                    model.wSession = null;
                    model.Additional_cookie = null;
                    model.Cookie = null;
                    // Folders get no new session; they only take part in the parent walk and the
                    // refresh below.
                    if (model.ModelType != BIModelType.Folder)
                    {
                        if (model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            if (!BIServiceContext.Instance.IsSessionAlive(model))
                            {
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                // A session is created only when the service reports the current
                                // one as not alive, and it is created on a pool thread.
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
                            // Tableau worksheets and dashboards need WebAPI access. Without it the
                            // user is alerted, and the method returns after clearing the loading
                            // flag itself, because that return skips the reset at the end.
                            if (model.ModelType == BIModelType.Tableau_Worksheet || model.ModelType == BIModelType.Tableau_Dashboard)
                            {
                                if (!model.APIAccess.Contains(API_ACCESSLEVEL.WebAPI))
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = "Connection does not have access to WebApi, Edit the connection and update SSO details." + Environment.NewLine + " Refresh BI Connections if you have already saved SSO details.",
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Warn, "Connection does not have access to WebApi, Edit the connection and update SSO details.");
                                    radItem.IsLoadingOnDemand = false;
                                    return;
                                }
                            }
                            if (!TableauServiceContext.Instance.IsSessionAlive(model))
                            {
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                // Tableau uses the site-aware session call, unlike the other
                                // software types.
                                model.SessionId = await Task.Run(() => TableauServiceContext.Instance.CreateSessionIdwithSite(model));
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
                    }

                    // Walks up to the nearest ancestor that is a User node with the same Mapping.
                    // That ancestor takes the new session only if its cookie time is not later
                    // than that of the node directly below it, and it becomes the root to refresh.
                    // For example, for Report→Folder→User, the User is compared with the Folder's
                    // time. If no such ancestor exists, the model itself is the root.
                    BIModel current = model;
                    BIModel sessionRoot = model;
                    while (current.Parent != null)
                    {
                        if (current.Parent.Mapping == model.Mapping && current.Parent.ModelType == BIModelType.User)
                        {
                            if (current.Parent.CookieSession_CreatedTime <= current.CookieSession_CreatedTime)
                            {
                                current.Parent.Additional_cookie = model.Additional_cookie;
                                current.Parent.Cookie = model.Cookie;
                                current.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                current.Parent.SessionId = model.SessionId;
                                current.Parent.wSession = model.wSession;
                            }
                            sessionRoot = current.Parent;
                            break;
                        }
                        current = current.Parent;
                    }
                    // Only roots that have children are refreshed in the work area view.
                    if (sessionRoot.Children != null)
                        Views.WorkAreaView.ChildRecursive(sessionRoot);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            else if (e.Tag.ToString().Trim() == "PurgeCache" && model != null && model.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Cache purging applies only to OBIEE connections; for any other type this tag
                // does nothing.
                await new Cookie_Container().PurgeAllCache(model);
            }
            // Reached after every branch except the Tableau early return and any exception thrown
            // outside the Reconnect try block.
            radItem.IsLoadingOnDemand = false;
        }
        #endregion
    }
}
