/*
 * Builds the run models for one BI catalog node and everything below it, for a cross-environment
 * run. GetChildCollection returns early for nodes that only group content. For other nodes it
 * loads missing children from the OBIEE or Tableau service contexts, recurses into each child on
 * the thread pool, and then adds a run model for the node itself. Parent links and the final add
 * go through the application dispatcher. The popup field is shared across calls, so the dashboard
 * alert is shown at most once while it stays false.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Entities;
using ICSharpCode.AvalonEdit;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.TestPlans;
using BusinessObjects.DSWS.Session;
namespace Selvivik.TestPlans.ViewModel;

public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
{
    /// <summary>
    /// Each child's call returns its own collection, which is awaited and added here. Children are
    /// handled one after another, not in parallel, and this node's run model is dispatched in after
    /// them in code order.
    /// </summary>
    async Task<EnvRunModelCollection> GetChildCollection(BIModel model)
    {
        // This same instance is returned on early exits and after a caught exception, so callers
        // get a non-null collection on every path, possibly empty.
        var collection = new EnvRunModelCollection();
        try
        {
            // These nodes produce an empty collection with no run model, and their children are
            // not visited from here. They are report folders, folders and user folders for any
            // software, Server and User nodes for Tableau, and Apps and MyWorkspace nodes for
            // OBIEE.
            if (model.ModelType == BIModelType.ReportFoler || model.ModelType == BIModelType.Folder ||
                model.ModelType == BIModelType.UserFolder || ((model.ModelType == BIModelType.Server || model.ModelType == BIModelType.User) && model.BI_Type.softwareType == BISoftware.TABLEAU)
                || ((model.ModelType == BIModelType.Apps || model.ModelType == BIModelType.MyWorkspace) && model.BI_Type.softwareType == BISoftware.OBIEE))
            {
                return collection;
            }
            else if (model.ModelType == BIModelType.WebSite || model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.BIFAVOURITES || model.ModelType == BIModelType.ReportFoler)
            {
                // Web site and favourites nodes likewise yield an empty collection.
                return collection;
            }
            // webModel wraps the original node; it is assigned to runModel.EnvObject here and
            // again just before the final add.
            var webModel = new EnvironmentObject();
            webModel.Path = model.Paths;
            webModel.BiModel = model;
            webModel.ObjectType = model.Type;

            var runModel = new EnvRunModel();
            runModel.Settings = Settings;
            runModel.Path = webModel.Path;
            runModel.EnvObject = webModel;
            runModel.ModelType = model.ModelType;
            runModel.UserCollection = TreeModelData.Instance.GetUserCollection(model.Mapping);
            runModel.bIModel.SessionId = model.SessionId;
            runModel.bIModel.wSession = model.wSession;
            // runModel.bIModel becomes the first user-collection entry whose Path equals the
            // node's Paths. If none matches it is null, so any later id copy throws, and the catch
            // below logs it without adding runModel.
            runModel.bIModel = runModel.UserCollection.Where(mapModel => mapModel.Path == model.Paths).FirstOrDefault();
            // For OBIEE, dashboards and reports are expanded into their reports only when
            // Settings.UseDashboard is on. Every other OBIEE node type has its catalog children
            // loaded on demand.
            if (model.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.Report)
                {
                    if (model.BI_Type.softwareType == BISoftware.OBIEE && Settings.UseDashboard)
                    {
                        // Report lists are requested only when the dashboard has no children yet;
                        // a dashboard that already has children reuses them.
                        if (model.Children.Count <= 0)
                        {
                            Logger4Net.Write(LogLevel.Info, string.Format("Retreiving dashboard: {0} reports..", model.Name));
                            BIServiceContext.Instance.ExtractDashboardReportList(model);
                        }
                        if (model.HasChildren)
                        {
                            foreach (var item in model.Children)
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                                // Task.Run with an async delegate unwraps to the child's task, so
                                // the await yields the EnvRunModelCollection built for that child.
                                collection.Add(await System.Threading.Tasks.Task.Run(() => GetChildCollection(item)));
                            }
                        }
                    }
                    else
                    {
                        // With dashboard fetching off, the user is told how to enable it. popup is
                        // cleared either way, so later nodes skip the alert until popup is set
                        // true again.
                        if (popup)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = "Select \"Fetch reports from dashboard\" in adv options to load reports from dashboard".ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                            });
                        }
                        popup = false;
                    }
                }
                else
                {
                    // Children are requested from the service only when none are loaded. The
                    // returned items get their Parent set on the UI thread through the dispatcher,
                    // and only model.Children is walked afterwards.
                    if (model.Children.Count == 0)
                    {
                        BIModelCollection arrChildren = BIServiceContext.Instance.GetAllChildren(model);
                        foreach (var item in arrChildren)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                            });

                        }
                    }
                    if (model.Children.Count > 0)
                    {
                        foreach (var item in model.Children)
                        {
                            collection.Add(await System.Threading.Tasks.Task.Run(() =>
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                                return GetChildCollection(item);
                            }));
                        }
                    }

                }
            }
            else if (webModel.BiModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Tableau sites, projects and shared-with-me nodes without loaded children fetch
                // them asynchronously. The task's Result is read inside Task.Run, so the blocking
                // wait happens on a pool thread rather than the caller's.
                if ((model.ModelType == BIModelType.Site || model.ModelType == BIModelType.Project || model.ModelType == BIModelType.SharedWithMe)
                    && model.Children.Count == 0)
                {
                    List<BIModel> models = new List<BIModel>();
                    models = await System.Threading.Tasks.Task.Run(() => TableauServiceContext.Instance.GetChildrenAsync(model).Result);
                    BIModelCollection arrChildren = new BIModelCollection(models);
                    foreach (var item in arrChildren)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            if (item.Parent == null)
                                item.Parent = model;
                        });

                    }
                    // Recursion walks model.Children, and any child still missing a Parent gets it
                    // set on the pool thread before its own call.
                    if (model.Children.Count > 0)
                    {
                        foreach (var item in model.Children)
                        {
                            collection.Add(await System.Threading.Tasks.Task.Run(() =>
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                                return GetChildCollection(item);
                            }));
                        }
                    }
                }
                else if (model.ModelType == BIModelType.TableauWorkbook)
                {
                    // Workbooks ask the service for their views on every call, whether or not
                    // children are already loaded, then recurse into each view.
                    Logger4Net.Write(LogLevel.Info, string.Format("Retreiving workbook: {0} views..", model.Name));
                    TableauServiceContext.Instance.GetChildren(model);
                    if (model.HasChildren)
                    {
                        foreach (var item in model.Children)
                        {
                            collection.Add(await System.Threading.Tasks.Task.Run(() =>
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                                return GetChildCollection(item);
                            }));
                        }
                    }
                }
                else if (model.Children.Count > 0)
                {
                    // Any other Tableau node with loaded children, including a site or project
                    // that was already expanded, just recurses into them.
                    foreach (var item in model.Children)
                    {
                        collection.Add(await System.Threading.Tasks.Task.Run(() => GetChildCollection(item)));
                    }
                }

                // The node's Tableau workbook, project, view and worksheet ids are copied onto
                // runModel.bIModel, the entry matched from the user collection.
                runModel.Path = webModel.Path;
                runModel.bIModel.Workbook_id = model.Workbook_id;
                runModel.bIModel.Project_Id = model.Project_Id;
                runModel.bIModel.View_id = model.View_id;
                runModel.bIModel.Worksheet_Id = model.Worksheet_Id;
            }
            else if (webModel.BiModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                runModel.Path = webModel.Path;
                // Workspace, shared-with-me and More nodes get their enum name appended to the
                // path. For example, Paths "/Sales" with type WorkSpace yields "/Sales/WorkSpace".
                if (model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.SharedWithMe || model.ModelType == BIModelType.More)
                {
                    runModel.Path = runModel.Path + "/" + model.ModelType.ToString();
                }
                // Such nodes without loaded children fetch them through GetPowerBIChildrenAsync,
                // waited on a pool thread, then set parents and recurse as in the Tableau branch.
                if ((model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.SharedWithMe || model.ModelType == BIModelType.More)
                    && model.Children.Count == 0)
                {
                    List<BIModel> models = new List<BIModel>();
                    models = await System.Threading.Tasks.Task.Run(() => BIServiceContext.Instance.GetPowerBIChildrenAsync(model).Result);
                    BIModelCollection arrChildren = new BIModelCollection(models);
                    foreach (var item in arrChildren)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            if (item.Parent == null)
                                item.Parent = model;
                        });

                    }
                    if (model.Children.Count > 0)
                    {
                        foreach (var item in model.Children)
                        {
                            collection.Add(await System.Threading.Tasks.Task.Run(() =>
                            {
                                if (item.Parent == null)
                                    item.Parent = model;
                                return GetChildCollection(item);
                            }));
                        }
                    }
                }
                else if (model.Children.Count > 0)
                {
                    foreach (var item in model.Children)
                    {
                        collection.Add(await System.Threading.Tasks.Task.Run(() => GetChildCollection(item)));
                    }
                }

                runModel.bIModel.Workbook_id = model.Workbook_id;
                runModel.bIModel.Project_Id = model.Project_Id;
                runModel.bIModel.View_id = model.View_id;
                // The node's Group_Id is stored as the entry's SiteId.
                runModel.bIModel.SiteId = model.Group_Id;
                // A non-empty Report_Id replaces Workbook_id on both the matched entry and the
                // wrapped node. A null or empty one keeps the copy taken from model.Workbook_id.
                if (!string.IsNullOrEmpty(model.Report_Id))
                {
                    runModel.bIModel.Workbook_id = model.Report_Id;
                    webModel.BiModel.Workbook_id = model.Report_Id;
                }
            }

            runModel.EnvObject = webModel;
            // The node's own run model is added through the dispatcher rather than directly from
            // this possibly pool-thread context.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                collection.Add(runModel);
            });
        }
        catch (Exception ex)
        {
            // Any failure, such as a service error or a null entry, is logged and swallowed. The
            // method then returns whatever child results were already added.
            Logger4Net.WriteException(ex);
        }

        return collection;
    }
}
