/*
 * Builds the child nodes for one node of a Power BI tree in a single method that branches on the
 * node's model type. Power BI and User nodes list workspaces, and a workspace gets fixed
 * Dashboards, Reports and Datasets folders. Those folders list their items through the Power BI
 * REST client, and a report lists a Bookmarks folder plus its pages. Bookmarks and page visuals
 * are read by running a script in a headless or Selenium browser whose pool is keyed by a fresh
 * GUID and cleared afterwards. Errors are logged and the list built so far is returned, but
 * connection and embed-token failures show an alert and return null.
 */
#region namespace

using Selvivik.Entities;

using Microsoft.PowerBI.Api;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Rest;
using System;
using Microsoft.PowerBI.Api.Models;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using System.Windows;
using System.Data;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Selvivik.Controls.Browser;
using System.Windows.Threading;
using Selvivik.Common.Logging;
using System.Web;

#endregion

namespace Selvivik.Data
{
    /// <summary>
    /// Opens a connection to a Power BI service and provides operations for retrieving model data.
    /// </summary>
    /// <seealso cref="Selvivik.Entities.IViewModel" />
    public partial class PowerBIServiceContext : IViewModel
    {
		
		#region API
/// <summary>
/// Returns the children of model for the tree, so each call expands one level. The result is an
/// empty list when the token is not alive or the type has no branch. It is null when a bookmark or
/// page branch fails its connection or embed-token check, so callers must handle both. DatasetId
/// and UserRoles are only forwarded to Initial_Check in those two branches.
/// </summary>
public List<BIModel> GetBIModelChildren(BIModel model, string DatasetId = null, UserandRoles UserRoles = null)
        {
            // Stays empty unless a branch assigns or fills it, and the outer catch returns
            // whatever it holds at that point.
            List<BIModel> chidBIModelEnum = new List<BIModel>();
            try
            {
                // Finds the registered connection whose Id equals the node's Id, using the first
                // match if there are several.
                BIModel conn = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();

                // The registered connection is checked and refreshed here, before any branch runs.
                // Each branch then checks IsTokenAlive on model itself and uses model.AccessToken
                // for its client.
                if (!IsTokenAlive(conn))
                    Get_Token(conn);
                // A connection's user lists its workspaces, as the Power BI node does.
                if (model.ModelType == BIModelType.PowerBI || model.ModelType == BIModelType.User)
                {
                    // If the token is not alive, this branch adds nothing and the method returns
                    // the empty list.
                    if (IsTokenAlive(model))
                    {
                        // Every REST branch wraps the access token as a Bearer credential and
                        // disposes its PowerBIClient when the using block ends.
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // The lookup is the first entry whose Signature is exactly "project",
                            // compared case-sensitively, and it is null if none exists.
                            BILookup bILookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();
                            // Each workspace returned by GetGroups becomes a PowerBIProject node
                            // under model. The node carries the workspace id, name, capacity id
                            // and dedicated-capacity flag, so later folders can copy Capcity_Id.
                            chidBIModelEnum = new List<BIModel>(client.Groups.GetGroups().Value.Select(g => new BIModel(g.Id, g.Name, BIModelType.PowerBIProject, model, bILookup, g.CapacityId,g.IsOnDedicatedCapacity)));
                        }
                    }
                }

                else if (model.ModelType == BIModelType.PowerBIProject)
                {
                    // A workspace expands into fixed folder nodes without any REST call, even
                    // though a client is opened.
                    if (IsTokenAlive(model))
                    {
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // All folder nodes share this folder icon resource path.
                            string imgUrl = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
                            // Paths is the workspace name plus a slash, so for a workspace
                            // "Finance" the folders get "Finance/". Project_Id and Group_Id are
                            // copied so the folder branches below can call the workspace-scoped
                            // APIs.
                            BIModel report = new BIModel()
                            {
                                Name = "Dashboards",
                                Image = imgUrl,
                                ModelType = BIModelType.ProjectDashboards,
                                Project_Id = model.Project_Id,
                                Group_Id=model.Group_Id,
                                Paths= model.Name+"/"
                            };
                            // Inherit is called after the initializer, so whatever it copies from
                            // model is applied after the property values set above.
                            report.Inherit(model);
                            chidBIModelEnum.Add(report);
                            // Unlike the Dashboards folder, Reports and Datasets also carry the
                            // workspace's capacity id.
                            BIModel childModel = new BIModel()
                            {
                                Name = "Reports",
                                Image = imgUrl,
                                ModelType = BIModelType.ProjectReport,
                                Project_Id = model.Project_Id,
                                Group_Id = model.Group_Id,
                                Paths = model.Name + "/",
                                Capcity_Id=model.Capcity_Id
                            };
                            childModel.Inherit(model);
                            chidBIModelEnum.Add(childModel);
                            BIModel datasetModel = new BIModel()
                            {
                                Name = "Datasets",
                                Image = imgUrl,
                                ModelType = BIModelType.ProjectDatasets,
                                Project_Id = model.Project_Id,
                                Group_Id =model.Group_Id,
                                Paths = model.Name + "/",
                                Capcity_Id = model.Capcity_Id

                            };
                            datasetModel.Inherit(model);
                            chidBIModelEnum.Add(datasetModel);


                            BIModel myworkspaceModel = new BIModel()
                            {
                                Name = model.UserName,
                                Image = imgUrl,
                                ModelType = BIModelType.ProjectMyworkspace,
                                Project_Id = model.Project_Id,
                                Group_Id = model.Group_Id,
                                Paths= model.Name + "/",
                                Capcity_Id = model.Capcity_Id
                            };
                            myworkspaceModel.Inherit(model);

                        }
                    }
                }
                else if (model.ModelType == BIModelType.ProjectDashboards)
                {
                    // Dashboards are listed per workspace, and the workspace id here is read from
                    // the parent node's Project_Id.
                    if (IsTokenAlive(model))
                    {
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // The Signature comparison is case-sensitive, so "Dashboard" must
                            // match the lookup exactly, or null is passed on.
                            BILookup bILookup_Dash = BiLookup.Where(l => l.Signature.Equals("Dashboard")).FirstOrDefault();
                            // model.Parent.Project_Id must be a GUID string. new Guid throws a
                            // FormatException on anything else, and the outer catch then returns
                            // the empty list. Each dashboard is stored with its embed URL and no
                            // web URL or dataset id.
                            chidBIModelEnum = new List<BIModel>(client.Dashboards.GetDashboardsInGroup(new Guid(model.Parent.Project_Id)).Value.Select(g => new BIModel(g.Id.ToString(), g.DisplayName, BIModelType.Dashboard, model, string.Empty, g.EmbedUrl,string.Empty, bILookup_Dash,null)));

                        }
                    }
                }
                else if (model.ModelType == BIModelType.ProjectDatasets)
                {
                    if (IsTokenAlive(model))
                    {
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // Datasets reuse the lookup whose Signature is "Report".
                            BILookup lookup_DS = BiLookup.Where(l => l.Signature.Equals("Report")).FirstOrDefault();

                            // Unlike the Dashboards branch, this branch uses the folder's own
                            // Project_Id, which was copied from the workspace when the folder was
                            // built. Each dataset node keeps the dataset's web URL.
                            chidBIModelEnum = new List<BIModel>(client.Datasets.GetDatasetsInGroup(new Guid(model.Project_Id)).Value.Select(g => new BIModel(g.Id, g.Name, BIModelType.DataSet, model, g.WebUrl, string.Empty,string.Empty, lookup_DS,null)));
                        }
                    }
                }
                else if (model.ModelType == BIModelType.ProjectReport)
                {
                    if (IsTokenAlive(model))
                    {
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // Both lookups are passed to every report node, while the node's type
                            // decides between them.
                            BILookup lookup_report = BiLookup.Where(l => l.Signature.Equals("Report")).FirstOrDefault();
                            BILookup lookup_Paginatedreport = BiLookup.Where(l => l.Signature.Equals("PaginatedReport")).FirstOrDefault();
                            // A report whose ReportType is exactly "PaginatedReport" becomes a
                            // PaginatedReport node, and any other value becomes a Report node. The
                            // nodes keep web URL, embed URL and dataset id, and are ordered by
                            // Project_Name.
                            chidBIModelEnum = new List<BIModel>(client.Reports.GetReportsInGroup(new Guid(model.Project_Id)).Value.Select(g => new BIModel(g.Id.ToString(), g.Name, g.ReportType == "PaginatedReport" ? BIModelType.PaginatedReport : BIModelType.Report, model, g.WebUrl, g.EmbedUrl, g.DatasetId,lookup_report,lookup_Paginatedreport)).OrderBy(p => p.Project_Name));

                        }
                    }
                }
                else if (model.ModelType == BIModelType.Report)
                {
                    // A report expands into a Bookmarks folder followed by one node per page.
                    if (IsTokenAlive(model))
                    {
                        // The bookmark icon comes from a different resource assembly than the
                        // workspace folder icon.
                        string imgUrl = "/Selvivik.ResourceManager;component/Images/bookmark.png";

                        // Report_Id is copied so the bookmark branch can identify the report when
                        // it runs the browser script.
                        BIModel report = new BIModel()
                        {
                            Name = "Bookmarks",
                            Image = imgUrl,
                            ModelType = BIModelType.ReportBookmarks,
                            Project_Id = model.Project_Id,
                            Group_Id = model.Group_Id,
                            Report_Id = model.Report_Id,
                            Paths = model.Name + "/",
                            Capcity_Id = model.Capcity_Id
                        };
                        report.Inherit(model);

                        // The folder is added before the pages request. If that request throws,
                        // the outer catch returns a list holding only this folder.
                        chidBIModelEnum.Add(report);
                        List<BIModel> lis = new List<BIModel>();
                        TokenCredentials tokenCredentials = new TokenCredentials(model.AccessToken, "Bearer");
                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            // The workspace id comes from the parent node and falls back to
                            // model.Group_Id when the parent's Project_Id is null or empty.
                            var groupid = model.Parent.Project_Id;
                            if (string.IsNullOrEmpty(groupid))
                                groupid = model.Group_Id;
                            BILookup lookup_report = BiLookup.Where(l => l.Signature.Equals("Page")).FirstOrDefault();
                            // Pages are keyed by their internal Name, which becomes the node id,
                            // with DisplayName as the label. Both groupid and Report_Id must parse
                            // as GUIDs.
                            lis = new List<BIModel>(client.Reports.GetPagesInGroup(new Guid(groupid), new Guid(model.Report_Id)).Value.Select(g => new BIModel(g.Name, g.DisplayName, BIModelType.Page, model, string.Empty, string.Empty, string.Empty, lookup_report, null)));
                            lis.ForEach(f => chidBIModelEnum.Add(f));
                        }
                    }
                }

                else if (model.ModelType == BIModelType.ReportBookmarks)
                {
                    // Connection_Check is made before any token check. On failure the user is
                    // alerted and null is returned instead of an empty list.
                    if (!Connection_Check(model))
                    {
                        var Message = "Failed to Establish Connection.";
                        // Dispatcher.Invoke runs the alert on the UI thread and blocks until the
                        // delegate returns. This lets the method show alerts even when it is
                        // called from a background thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Message },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        }));
                        // The only exits that return null are this one and the embed-token failure
                        // below.
                        return null;
                    }
                    else
                    {
                        if (IsTokenAlive(model))
                        {
                            var acc_Token = string.Empty;
                            var error_Message = string.Empty;
                            // Initial_Check fills in both out values. The embed token is stored on
                            // model before the error is inspected, so the model gets the token
                            // even when an error follows.
                            Initial_Check(out acc_Token, model, out error_Message, DatasetId, UserRoles);
                            model.Embed_Token = acc_Token;

                            // Any non-empty error message stops the expansion, shows the message,
                            // and returns null.
                            if (!string.IsNullOrEmpty(error_Message))
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = error_Message },

                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                }));
                                return null;
                            }

                            DataTable dt = new DataTable();
                            PowerBiDataService DataService = new PowerBiDataService(model);

                            // The returned DataTable holds the steps that the browser run below
                            // executes to read the report's bookmarks.
                            dt = DataService.Get_Bookmarks_List_New(model);
                            var uUID = Guid.NewGuid();
                            // A fresh GUID string names the driver's temporary folder and its pool
                            // key. This lets the finally block clear only the pool created for
                            // this call.
                            var tempFolderForDriver = uUID.ToString();
                            try
                            {
                                dynamic driver = null;
                                // Browser.Other selects the CefSharp headless browser, and any
                                // other choice runs the Selenium steps.
                                if (model.SelectedBrowser == Browser.Other)
                                    driver = DataService.ExecuteUsing_Cefsharp_HeadlessBrowser_New(model, dt, tempFolderForDriver, "Other", false, model.Id.ToString());
                                else
                                    driver = DataService.ExecuteSeleniumSteps(model, dt, true, tempFolderForDriver, false, model.Id.ToString());
                                List<BIModel> LST = new List<BIModel>();
                                Dictionary<string, dynamic> DICT = new Dictionary<string, dynamic>();
                                if (driver != null)
                                {
                                    // The result is used as a dictionary keyed "{parent
                                    // name}_Details", so a parent named "Sales" gives
                                    // "Sales_Details". The as-cast yields null for any other
                                    // result type, and the indexer then throws into the catch
                                    // below.
                                    DICT = driver as Dictionary<string, dynamic>;
                                    var dd = (IDictionary<string, dynamic>)DICT[string.Format("{0}_{1}", model.Parent.Name, "Details")];
                                    // read_Report_Error pulls an error text from the details. If
                                    // it is non-empty, it is shown, and the list returned stays
                                    // empty rather than null.
                                    var Error = read_Report_Error(dd);
                                    if (!string.IsNullOrEmpty(Error))
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            RadWindow.Alert(new DialogParameters
                                            {
                                                Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Error },

                                                Header = "Alert",
                                                Owner = System.Windows.Application.Current.MainWindow
                                            });
                                        }));
                                    }
                                    else
                                    {
                                        // This second lookup URL-decodes the parent name, so
                                        // "Q1%20Sales" becomes "Q1 Sales_Details". For a name with
                                        // no escapes, it is the same key as above.
                                        dynamic x = DICT[string.Format("{0}_{1}", System.Web.HttpUtility.UrlDecode(model.Parent.Name), "Details")];
                                        // If Report_Bookmarks is null, chidBIModelEnum is left as
                                        // the empty list.
                                        if (((IDictionary<string, dynamic>)x)["Report_Bookmarks"] != null)
                                        {
                                            dynamic vv = ((IDictionary<string, dynamic>)x)["Report_Bookmarks"];
                                            // Each bookmark must have "name" and "displayName"
                                            // entries. A missing one throws out of the whole loop,
                                            // and LST is never assigned, so the result stays
                                            // empty.
                                            foreach (var v in (IReadOnlyCollection<object>)vv)
                                            {
                                                var dicttt = (IDictionary<string, dynamic>)v;
                                                var name = dicttt["name"].ToString();
                                                var displayName = dicttt["displayName"].ToString();
                                                // The lookup is searched again for every bookmark,
                                                // and the result does not change between iterations.
                                                BILookup bILookup = BiLookup.Where(l => l.Signature.Equals("Bookmark")).FirstOrDefault();
                                                var BM = (new BIModel(name, displayName, BIModelType.Bookmark, model, string.Empty, string.Empty, string.Empty, bILookup, null));
                                                BM.Image = "/Selvivik.ResourceManager;component/Images/bookmark.png";
                                                LST.Add(BM);
                                            }
                                            // The result list is replaced only after every
                                            // bookmark has been read.
                                            chidBIModelEnum = LST;
                                        }
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures in the browser run or result parsing are logged, and
                                // the method still returns the list, empty unless it was assigned
                                // above.
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                                try
                                {
                                    // The pool is cleared by the same browser choice that created
                                    // it, and clearing failures are logged so they cannot replace
                                    // an earlier exception or result.
                                    if (model.SelectedBrowser == Browser.Other)
                                        BrowserObjectPoolManager.Instance.ClearPool(tempFolderForDriver);
                                    else
                                        SeleniumDriverPoolManager.Instance.ClearPool(tempFolderForDriver);
                                }
                                catch (Exception clearPoolEx)
                                {
                                    Logger4Net.WriteException(clearPoolEx);
                                }
                            }
                        }
                    }
                }
                else if (model.ModelType == BIModelType.Page)
                {
                    // Same connection rule as the bookmark branch: on failure an alert is shown
                    // and null is returned.
                    if (!Connection_Check(model))
                    {
                        var Message = "Failed to Establish Connection.";
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Message },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        }));
                        return null;
                    }
                    // When the token is not alive, the page returns the empty list without any
                    // browser work.
                    if (IsTokenAlive(model))
                    {
                        var acc_Token = string.Empty;
                        var error_Message = string.Empty;
                        // Page expansion has the same embed-token step as bookmarks, and any error
                        // text aborts with null.
                        Initial_Check(out acc_Token, model, out error_Message, DatasetId, UserRoles);
                        model.Embed_Token = acc_Token;

                        if (!string.IsNullOrEmpty(error_Message))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = error_Message },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });
                            }));
                            return null;
                        }

                        DataTable dt = new DataTable();
                        PowerBiDataService DataService = new PowerBiDataService(model);

                        // The DataTable holds the steps that extract the page's visuals, and the
                        // browser run below executes them.
                        dt = DataService.Extract_Visuals_Script_New(model);
                        var uUID = Guid.NewGuid();
                        var tempFolderForDriver = uUID.ToString();
                        try
                        {
                            dynamic driver = null;
                            if (model.SelectedBrowser == Browser.Other)
                                driver = DataService.ExecuteUsing_Cefsharp_HeadlessBrowser_New(model, dt, tempFolderForDriver, "Other", false, model.Id.ToString());

                            else
                                driver = DataService.ExecuteSeleniumSteps(model, dt, true, tempFolderForDriver, false, model.Id.ToString());

                            Dictionary<string, dynamic> DICT = new Dictionary<string, dynamic>();
                            if (driver != null)
                            {
                                try
                                {
                                    DICT = driver as Dictionary<string, dynamic>;
                                    // The details dictionary is keyed by the raw parent name, so
                                    // the report node's Name must match the key the script wrote.
                                    var dd = (IDictionary<string, dynamic>)DICT[string.Format("{0}_{1}", model.Parent.Name, "Details")];

                                    // A report error is shown to the user, and the page then
                                    // returns the empty list.
                                    var Error = read_Report_Error(dd);
                                    if (!string.IsNullOrEmpty(Error))
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            RadWindow.Alert(new DialogParameters
                                            {
                                                Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Error },
                                                Header = "Alert",
                                                Owner = System.Windows.Application.Current.MainWindow
                                            });
                                        }));
                                    }
                                    else
                                    {
                                        List<BIModel> LST = new List<BIModel>();
                                        // Visuals sit in the same details dictionary under
                                        // "{Page_Id}_Visual_List". For a page id "ReportSection1",
                                        // the key is "ReportSection1_Visual_List".
                                        dynamic x = ((IDictionary<string, dynamic>)dd)[string.Format("{0}_{1}", model.Page_Id, "Visual_List")];
                                        foreach (var v in (IReadOnlyCollection<object>)x)
                                        {
                                            // Each visual is wrapped separately, so a malformed
                                            // entry is logged and skipped while the rest are still
                                            // added.
                                            try
                                            {
                                                var visual = (IDictionary<string, dynamic>)v;
                                                var name = visual["name"].ToString();
                                                var displayName = string.Empty;
                                                try
                                                {
                                                    // A visual without a "title" entry throws here, and
                                                    // the empty catch leaves its display name empty.
                                                    displayName = visual["title"].ToString();
                                                }
                                                catch
                                                {

                                                }


                                                // The visual's "type" string is passed in the
                                                // position where other nodes pass a web URL.
                                                var type = visual["type"].ToString();
                                                BILookup bILookup = BiLookup.Where(l => l.Signature.Equals("Visual")).FirstOrDefault();
                                                var BM_Table = (new BIModel(name, displayName, BIModelType.Visual, model, type, string.Empty, string.Empty, bILookup, null));
                                                BM_Table.Image = "/Selvivik.ResourceManager;component/Images/Visual.png";
                                                LST.Add(BM_Table);
                                            }
                                            catch (Exception visualEx)
                                            {
                                                Logger4Net.WriteException(visualEx);
                                            }
                                        }

                                        // Assigned after the loop, so the result holds all visuals
                                        // that parsed.
                                        chidBIModelEnum = LST;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // This inner catch logs parsing failures before the outer
                                    // catch can see them, so the finally block still runs with the
                                    // list left as it was.
                                    Logger4Net.WriteException(ex);
                                }
                            }//if (driver != null)
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            try
                            {
                                // Only the pool for this call's GUID is cleared, and a failure to
                                // clear is logged without changing the result.
                                if (model.SelectedBrowser == Browser.Other)
                                    BrowserObjectPoolManager.Instance.ClearPool(tempFolderForDriver);
                                else
                                    SeleniumDriverPoolManager.Instance.ClearPool(tempFolderForDriver);
                            }
                            catch (Exception clearPoolEx)
                            {
                                Logger4Net.WriteException(clearPoolEx);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception not handled in a branch, such as an invalid GUID string, is
                // logged, and execution falls through to return the current list.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            // The list returned is empty when no branch filled it, never null, except for the
            // early returns above.
            return chidBIModelEnum;
        }

#endregion
	}
}
