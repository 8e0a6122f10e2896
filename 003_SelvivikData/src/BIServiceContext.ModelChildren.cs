/*
 * Reads a BI web catalog over SOAP for a BIModel: the caption of one object, the folders and
 * objects under each of the model's paths, and the report references found in a dashboard's
 * catalog text. Most networked methods renew the model's session when IsSessionAlive reports it
 * dead, then set process-wide ServicePointManager options. They then pick the Service_10G or
 * Service_12C proxy from Obiee_webservice_version and attach a cookie container chosen by
 * BI_Conn_Type. The BIModel passed in is shared state: its session id and cookies may be replaced,
 * and GetChildren hands it to ProcessItem and sets its HasChildren. The other methods return new
 * BIModel objects that copy settings from it through Inherit, and build their context menus
 * through ApplicationDispatcher. Exceptions are mostly logged and turned into empty results, but
 * GetBIModelChildrenTest lets them reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Selvivik.Entities;
using Selvivik.Data.Service_10G;
using System.Net;
using System.Net.Security;
using System.IO;
using Selvivik.Common.Logging;
using System.Linq;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Web;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Returns the caption of the catalog object at r_path, or an empty string when the lookup
        /// returns nothing, has no itemInfo, or throws; any exception is logged and swallowed, so
        /// callers can't tell a failure from an object without a caption.
        /// </summary>
        public string GetBIModelObjectName(BIModel model, string r_path)
        {
            string name = string.Empty;
            try
            {
                string biurl = model.Url.Split('?').FirstOrDefault();
                // Session id, cookies and wSession are all cleared before CreateSessionId runs, so
                // the new session is requested with no state left over from the dead one; the new
                // id is then passed to every SOAP call below.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                // ServicePointManager settings are static and apply to every later HTTP request in
                // the process, not only to this proxy, so changing them here changes them for all
                // callers.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the chain reported no SSL
                // policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls12;
                // int.TryParse writes 0 into its out argument when parsing fails, so the starting
                // value of 100 is kept only if the setting parses; a setting of "30" gives 30 ×
                // 1000 = 30000 ms of idle time.
                int MaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                // Version5 servers are read through the Service_10G proxy; every other version
                // value goes to Service_12C.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    var service = new Service_10G.WebCatalogService(biurl);
                    service.AllowAutoRedirect = true;
                    // The connection type decides how cookies reach the proxy: each branch first
                    // prepares cookies on the model through Cookie_Container, then
                    // DuplicateCookieChecker(model) supplies the container the proxy sends. Types
                    // matching none of the branches leave CookieContainer unset.
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        // The SiteMinder cookie must be created before DuplicateCookieChecker
                        // reads the model, or the container would be built without it.
                        Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        double currentConnTimeOut = 0;
                        Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;
                    }



                    // The 10G proxy reads a single object by path; a null result or missing
                    // itemInfo leaves name empty.
                    var catalog = service.readObject(r_path, true, model.SessionId);
                    if (catalog != null && catalog.itemInfo != null)
                    {
                        name = catalog.itemInfo.caption;
                    }

                }
                else
                {
                    // Same session, cookie and connection-type handling as the 10G branch, with
                    // the 12C proxy.
                    var service = new Service_12C.WebCatalogService(biurl);
                    service.AllowAutoRedirect = true;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        double currentConnTimeOut = 0;
                        Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                        var cookie = DuplicateCookieChecker(model);
                        service.CookieContainer = cookie;
                    }


                    Service_12C.CatalogObject catalog = null;
                    // The 12C proxy only offers a batch read, so the one path is wrapped in a
                    // one-element array and only the first returned object is used; an empty or
                    // null array leaves catalog null and name empty.
                    var catalogs = service.readObjects(new string[] { r_path }, true, Service_12C.ErrorDetailsLevel.FullDetails, Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                    if (catalogs != null && catalogs.Length > 0)
                    {
                        catalog = catalogs[0];
                    }
                    if (catalog != null && catalog.itemInfo != null)
                    {
                        name = catalog.itemInfo.caption;
                    }
                }

            }
            catch (Exception exc)
            { Logger4Net.WriteException(exc); }
            // Empty string covers not found, no caption and any exception alike.
            return name;
        }


        /// <summary>
        /// Builds one BIModel per folder or object found under each '|'-separated path in
        /// model.Paths and returns them all in one list. An empty Paths gives an empty list, and an
        /// exception in any path ends the loop, so the list holds only what was gathered before it.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model)
        {
            List<BIModel> models = new List<BIModel>();
            try
            {
                // Same base-URL, session-renewal and ServicePointManager setup as
                // GetBIModelObjectName.
                string biurl = model.Url.Split('?').FirstOrDefault();
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                // With no paths there is nothing to query and the empty list is returned.
                if (!string.IsNullOrEmpty(model.Paths))
                {
                    string paths = model.Paths;
                    // Each path is queried on its own and results are appended in path order, e.g.
                    // "/shared/A|/shared/B" makes two getSubItems calls and one combined list.
                    foreach (string _path in paths.Split('|'))
                    {
                        string path = _path;
                        // The setting is read again for every path. Only the segment written with
                        // slashes on both sides is rewritten: with portal text "X",
                        // "/shared/Sales/X/Main" becomes "/shared/Sales/_portal/Main", but a path
                        // merely containing "X" inside a name is left unchanged.
                        string portalText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                        if (path.Contains(portalText))
                        {
                            path = path.Replace("/" + portalText + "/", "/_portal/");
                        }
                        // A new proxy and cookie container are built for each path, so cookies
                        // prepared on the model for one path are set up again for the next.
                        if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                        {
                            var service = new Service_10G.WebCatalogService(biurl);
                            service.AllowAutoRedirect = true;
                            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                            {
                                Cookie_Container.CreateSiteMinderCookie(model, true);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(model);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                double currentConnTimeOut = 0;
                                Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;
                            }


                            Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);
                            // parameters_10G and the session id are passed with every listing
                            // request; the count is logged before filtering, so it includes item
                            // types that are skipped below.
                            ItemInfo[] items = service.getSubItems(path, "**", true, parameters_10G, model.SessionId);

                            if (items != null)
                            {
                                Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = " + items.Count());
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = 0 ");
                            }
                            // A null response is treated as an empty list, so a path with no
                            // answer adds nothing instead of throwing.
                            foreach (var item in items ?? new ItemInfo[0])
                            {
                                // Only folders and objects become children; every other item type
                                // is dropped.
                                if (item.type == ItemInfoType.Folder || item.type == ItemInfoType.Object)
                                {
                                    // A null result from ConvertItemInfoToBIModel means the item
                                    // is skipped, not an error.
                                    BIModel model1 = ConvertItemInfoToBIModel(model, path, item);
                                    if (model1 != null)
                                    {
                                        // Inherit copies the parent's settings onto the child
                                        // before its menus are built, so the menu builders see the
                                        // child with the parent's connection settings.
                                        model1.Inherit(model);
                                        // Menu collections are assigned through
                                        // ApplicationDispatcher rather than on the calling thread;
                                        // the child is added to the list right after the Dispatch
                                        // call returns.
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            model1.ContextMenuCollection = model1.GetMenuItems(model1);
                                            model1.ContextMenuCollection_Group = model1.GetMenuItemsGroup(model1);
                                        });
                                        models.Add(model1);
                                    }
                                }
                            }

                        }
                        else
                        {
                            // 12C counterpart of the branch above, with the same cookie handling
                            // per connection type.
                            var service = new Service_12C.WebCatalogService(biurl);
                            service.AllowAutoRedirect = true;

                            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                            {
                                Cookie_Container.CreateSiteMinderCookie(model, true);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;

                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(model);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;

                            }
                            else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                double currentConnTimeOut = 0;
                                Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                                var cookie = DuplicateCookieChecker(model);
                                service.CookieContainer = cookie;
                            }

                            Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);



                            // Same listing call as the 10G branch, through the 12C proxy with
                            // parameters_12C.
                            Service_12C.ItemInfo[] items = service.getSubItems(path, "**", true, parameters_12C, model.SessionId);

                            if (items != null)
                            {
                                // The flag read here is local to the try block, so parsing it has
                                // no effect on which items are returned.
                                try
                                {
                                    bool isMyFoldersFilter = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["OBIEEMyFoldersFilter"].ToString(), out isMyFoldersFilter);
                                }
                                catch (Exception err)
                                {
                                    Logger4Net.WriteException(err);
                                }
                                Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = " + items.Count());
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = 0 ");
                            }


                            // Filtering, conversion, Inherit and menu dispatch match the 10G loop,
                            // using the 12C item types.
                            foreach (var item in items ?? new Service_12C.ItemInfo[0])
                            {
                                if (item.type == Service_12C.ItemInfoType.Folder || item.type == Service_12C.ItemInfoType.Object)
                                {
                                    BIModel model1 = ConvertItemInfoToBIModel(model, path, item);
                                    if (model1 != null)
                                    {
                                        model1.Inherit(model);
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            model1.ContextMenuCollection = model1.GetMenuItems(model1);
                                            model1.ContextMenuCollection_Group = model1.GetMenuItemsGroup(model1);
                                        });
                                        models.Add(model1);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            { Logger4Net.WriteException(exc); }
            // Holds the children of all paths handled before any exception, in path order.
            return models;
        }
        /// <summary>
        /// Returns the raw proxy item array for the first path in model.Paths, or null when Paths
        /// is empty. It does no session check and has no try/catch, so a dead session or SOAP fault
        /// surfaces as an exception to the caller.
        /// </summary>
        public object GetBIModelChildrenTest(BIModel model)
        {
            // The session is used as it stands; unlike the other listing methods, nothing here
            // renews it.
            string biurl = model.Url.Split('?').FirstOrDefault();
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            if (!string.IsNullOrEmpty(model.Paths))
            {
                string[] paths = model.Paths.Split('|');
                // Both branches return from inside the loop, so only the first '|'-separated path
                // is ever queried: "/shared/A|/shared/B" lists only /shared/A.
                foreach (string _path in paths)
                {
                    string path = _path;
                    string portalText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                    if (path.Contains(portalText))
                    {
                        path = path.Replace("/" + portalText + "/", "/_portal/");
                    }
                    if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        var service = new Service_10G.WebCatalogService(biurl);
                        service.AllowAutoRedirect = true;
                        if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(model, true);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            Cookie_Container.CreateBrowserBasedCookie(model);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            double currentConnTimeOut = 0;
                            Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;
                        }

                        Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);
                        // The 10G array is returned unfiltered, so it can include item types that
                        // the other methods drop.
                        Service_10G.ItemInfo[] items = service.getSubItems(path, "**", true, parameters_10G, model.SessionId);
                        if (items != null)
                        {
                            Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = " + items.Count());
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = 0 ");
                        }
                        // May be null when the server returns no items.
                        return items;
                    }
                    else
                    {
                        var service = new Service_12C.WebCatalogService(biurl);
                        service.AllowAutoRedirect = true;
                        if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(model, true);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            Cookie_Container.CreateBrowserBasedCookie(model);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;

                        }
                        else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            double currentConnTimeOut = 0;
                            Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                            var cookie = DuplicateCookieChecker(model);
                            service.CookieContainer = cookie;
                        }

                        Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);
                        // The 12C branch logs no item count and returns the array as received,
                        // possibly null.
                        var items = service.getSubItems(path, "**", true, parameters_12C, model.SessionId);
                        return items;
                    }
                }
            }
            // Reached only when Paths is null or empty.
            return null;
        }
        /// <summary>
        /// Collects the report references written in a dashboard's catalog text as ReportRef
        /// children of a new BIModel, which is returned; the passed model only supplies the version
        /// and the settings copied by Inherit. Any failure is logged and the container is returned
        /// with the children found so far.
        /// </summary>
        public BIModel GetDashboardChildren(BIModel model, object catalog)
        {
            // A new container, not the input model, receives the children; HasChildren stays at
            // its default unless a reference is found.
            BIModel model1 = new BIModel();
            try
            {
                string catalogObject = string.Empty;
                // The cast is direct, so a catalog of the other version's type throws
                // InvalidCastException, which is logged and yields an empty container; a null
                // catalog leaves catalogObject empty and nothing is found.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    var catalogOld = (Service_10G.CatalogObject)catalog;
                    if (catalogOld != null)
                    {
                        catalogObject = catalogOld.catalogObject.ToString();
                    }
                }
                else
                {
                    var catalogNew = (Service_12C.CatalogObject)catalog;
                    if (catalogNew != null)
                    {
                        catalogObject = catalogNew.catalogObject.ToString();
                    }
                }
                // The lookup entry for ReportRef supplies each child's Image and Type; if BiLookup
                // has no such entry, the first match below throws on the null entry and only
                // earlier children are kept.
                var lookuoitem = BiLookup.Where(l => l.ModelType == BIModelType.ReportRef).FirstOrDefault();
                // The catalog text is scanned as plain text, line by line, not parsed as XML.
                using (StringReader reader = new StringReader(catalogObject))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Splitting on '<' gives one fragment per tag, so a reference is matched
                        // only when its type and path sit on the same line.
                        foreach (string str in line.Split('<').ToList())
                        {
                            // The match ignores case for "reportref" and removes spaces before
                            // looking for type="catalog", so type = "catalog" also matches.
                            if (str.ToLower().Contains("reportref") && str.ToLower().Replace(" ", "").Contains("type=\"catalog\""))
                            {
                                // The value after the last '=' is taken as the path, so the path
                                // attribute must come last in the tag: reportRef type="catalog"
                                // path="/shared/Sales/Revenue"/> gives /shared/Sales/Revenue. A
                                // path containing '=' is cut at it.
                                var path = str.Split('=').LastOrDefault().Replace("/>", "").Replace("\"", "");
                                // Entities are decoded so an escaped path such as
                                // "/shared/Q&amp;A" becomes "/shared/Q&A".
                                path = HttpUtility.HtmlDecode(path.ToString());
                                // The child is named after the last path segment, "Revenue" in the
                                // example above, and is marked as a leaf that came from a
                                // dashboard.
                                BIModel dashmodel = new BIModel() { Name = path.Split('/').LastOrDefault(), Image = lookuoitem.Image, Type = lookuoitem.Type, HasChildren = false, FromDashboard = true, Paths = path, ModelType = BIModelType.ReportRef };
                                // Set on the first match and never reset, so it means at least one
                                // reference was found.
                                model1.HasChildren = true;
                                dashmodel.Inherit(model);
                                // Menus are built through ApplicationDispatcher after Inherit, as
                                // for catalog children.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    dashmodel.ContextMenuCollection = dashmodel.GetMenuItems(dashmodel);
                                    dashmodel.ContextMenuCollection_Group = dashmodel.GetMenuItemsGroup(dashmodel);
                                });
                                model1.Children.Add(dashmodel);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            { Logger4Net.WriteException(exc); }
            // Returned even after an exception, holding whatever children were added before it.
            return model1;
        }
        /// <summary>
        /// Lists each path in model.Paths and hands every folder or object to ProcessItem together
        /// with the model itself, so results go onto the model rather than into a return value.
        /// Each path has its own try/catch, so a failing path is logged and the next one is still
        /// processed.
        /// </summary>
        public void GetChildren(BIModel model)
        {
            try
            {
                // Session renewal and ServicePointManager setup match GetBIModelObjectName; a
                // failure here is caught by the outer handler and no path is read.
                string biurl = model.Url.Split('?').FirstOrDefault();
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                if (!string.IsNullOrEmpty(model.Paths))
                {
                    string paths = model.Paths;
                   
                    // Paths are processed in order; a path that throws is logged and skipped
                    // without stopping the loop.
                    foreach (string _path in paths.Split('|'))
                    {
                        try
                        {

                            string path = _path;
                            string portalText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                            // Same "/portal text/" to "/_portal/" rewrite as in
                            // GetBIModelChildren.
                            if (path.Contains(portalText))
                            {
                                path = path.Replace("/" + portalText + "/", "/_portal/");
                            }
                            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                            {
                                var service = new Service_10G.WebCatalogService(biurl);
                                service.AllowAutoRedirect = true;
                                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                                {
                                    Cookie_Container.CreateSiteMinderCookie(model, true);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    Cookie_Container.CreateBrowserBasedCookie(model);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    double currentConnTimeOut = 0;
                                    Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;
                                }

                                Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);
                                ItemInfo[] items = service.getSubItems(path, "**", true, parameters_10G, model.SessionId);

                                if (items != null)
                                {
                                    Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = " + items.Count());
                                }
                                else
                                {
                                    Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = 0 ");
                                }
                                // A null response is treated as empty; only folders and objects
                                // are passed on.
                                foreach (var item in items ?? new ItemInfo[0])
                                {
                                    if (item.type == ItemInfoType.Folder || item.type == ItemInfoType.Object)
                                    {
                                        // ProcessItem receives the parent model and the rewritten
                                        // path, not the path as written in model.Paths.
                                        ProcessItem(model, path, item);
                                    }
                                }

                            }
                            else
                            {
                                var service = new Service_12C.WebCatalogService(biurl);
                                service.AllowAutoRedirect = true;

                                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                                {
                                    Cookie_Container.CreateSiteMinderCookie(model, true);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;

                                }
                                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    Cookie_Container.CreateBrowserBasedCookie(model);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;

                                }
                                else if (model.BI_Conn_Type == BIConnectionType.GuiBased || model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    double currentConnTimeOut = 0;
                                    Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                                    var cookie = DuplicateCookieChecker(model);
                                    service.CookieContainer = cookie;
                                }

                                Logger4Net.Write(LogLevel.Debug, "Getting Children for path :" + path);



                                // The 12C listing uses parameters_12C with the same session id.
                                Service_12C.ItemInfo[] items = service.getSubItems(path, "**", true, parameters_12C, model.SessionId);

                                if (items != null)
                                {
                                    try
                                    {
                                        bool isMyFoldersFilter = false;
                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["OBIEEMyFoldersFilter"].ToString(), out isMyFoldersFilter);
                                    }
                                    catch (Exception err)
                                    {
                                        Logger4Net.WriteException(err);
                                    }
                                    Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = " + items.Count());
                                }
                                else
                                {
                                    Logger4Net.Write(LogLevel.Trace, "Number of child items for : " + path + "   = 0 ");
                                }


                                foreach (var item in items ?? new Service_12C.ItemInfo[0])
                                {
                                    if (item.type == Service_12C.ItemInfoType.Folder || item.type == Service_12C.ItemInfoType.Object)
                                    {
                                        // Same hand-off as the 10G branch, with the 12C item type.
                                        ProcessItem(model, path, item);
                                    }
                                }
                            }
                            // Recomputed after every path that doesn't throw, so the flag follows
                            // the Children count left after the last such path; a path that throws
                            // before this point leaves the flag as it was.
                            if (model.Children.Count > 0)
                            {
                                model.HasChildren = true;
                            }
                            else
                            {
                                model.HasChildren = false;
                            }
                        }
                        catch (Exception exc)
                        { Logger4Net.WriteException(exc); }
                    }
                }

            }
            catch (Exception exc)
            { Logger4Net.WriteException(exc); }
        }
    }
}
