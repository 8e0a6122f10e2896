/*
 * Builds catalog tree nodes for a BI browser from web-service item records. Each method has two
 * parallel branches, one for the 10G and one for the 12C service proxies, chosen by the model's
 * web-service version. ProcessItem and ProcessAllItems map an item's signature through the
 * BiLookup table to a type, image and model type, then fill a new BIModel with the item's path,
 * owner and dates and queue context-menu building through ApplicationDispatcher.
 * ExtractDashboardReportList reads a dashboard's catalog XML and adds a report child for each
 * catalog report reference it finds. The remaining methods look up connections and users, test an
 * impersonated login by opening and closing a session, and ask the server for the SQL behind a
 * catalog path.
 */
using System;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using System.Net;
using System.IO;
using System.Web.Services.Protocols;
using System.Web;
using Telerik.Windows.Data;
using System.Web.Services;
using Selvivik.Common.Behaviors;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Data;
namespace Selvivik.Data
{
	public partial class BIServiceContext
	{
        /// <summary>
        /// Adds one child node to model for a catalog item, or marks model as having no children
        /// when no lookup entry matches. The item must be the ItemInfo type that matches the
        /// model's version, because the second half casts it again and reads its fields without a
        /// null check.
        /// </summary>
        private void ProcessItem(BIModel model, string path, object item)
        {
            // lookup stays null when no BiLookup entry matches, and that null later sets
            // model.HasChildren to false instead of adding a child.
            BILookup lookup = null;
            bool isValidComposite = false;
            bool isValidComposite_Model = false;
            // The 10G and 12C branches run the same steps and differ only in the proxy type they
            // cast to.
            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                var temp_item = item as Service_10G.ItemInfo;
                if (temp_item != null && temp_item.itemProperties != null)
                {
                    foreach (var propName in temp_item.itemProperties)
                    {
                        // A compositeSignature property of ".xdo" or ".xdm" replaces the item's
                        // own signature for the lookup, and the break means the first such
                        // property wins. For example, properties [compositeSignature=".xdm"] set
                        // isValidComposite_Model, so the lookup searches for ".xdm" instead of
                        // temp_item.signature.
                        if (propName.name == "compositeSignature" && propName.value == ".xdo")
                        {
                            isValidComposite = true;
                            break;
                        }
                        else if (propName.name == "compositeSignature" && propName.value == ".xdm")

                        {
                            isValidComposite_Model = true;
                            break;
                        }
                    }
                }
                // If a composite lookup throws, the catch falls back to matching the item's own
                // signature. An exception thrown by that fallback is not caught here.
                try
                {
                    if (isValidComposite)
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                    }
                    else if (isValidComposite_Model)
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(".xdm")).FirstOrDefault();
                    }
                    else
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                    }
                }
                catch
                {
                    lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                }
            }
            else
            {
                // Mirrors the 10G scan of compositeSignature properties above, using the 12C
                // property list.
                var temp_item = item as Service_12C.ItemInfo;
                if (temp_item != null && temp_item.itemProperties != null)
                {
                    foreach (var propName in temp_item.itemProperties)
                    {
                        if (propName.name == "compositeSignature" && propName.value == ".xdo")
                        {
                            isValidComposite = true;
                            break;
                        }
                        else if (propName.name == "compositeSignature" && propName.value == ".xdm")

                        {
                            isValidComposite_Model = true;
                            break;
                        }
                    }
                }
                try
                {
                    if (isValidComposite)
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                    }
                    else if (isValidComposite_Model)
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(".xdm")).FirstOrDefault();
                    }
                    else
                    {
                        lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                    }
                }
                catch
                {
                    lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                }
            }
            if (lookup != null)
            {
                // A matching entry with an empty Type adds no child, and model.HasChildren is left
                // as it was.
                if (!string.IsNullOrEmpty(lookup.Type))
                {
                    if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        Service_10G.ItemInfo temp_item1 = item as Service_10G.ItemInfo;
                        // A missing caption is derived from the item path relative to the parent
                        // path. With path "/shared/Sales" and item path "/shared/Sales/Q1", the
                        // split yields "/Q1" and the trims give "Q1". An item path of
                        // "/shared/Sales/_portal/P" becomes "Dashboards/P".
                        if (string.IsNullOrEmpty(temp_item1.caption))
                        {
                            try
                            {
                                // When the item path equals path exactly, RemoveEmptyEntries
                                // leaves an empty array. FirstOrDefault then gives null, the
                                // Replace on the next line throws, and the empty catch leaves
                                // caption null.
                                temp_item1.caption = temp_item1.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                // "/_portal/" is replaced before "/_portal", so a trailing
                                // "/_portal" with no slash after it is still renamed.
                                temp_item1.caption = temp_item1.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                            }
                            catch { }
                        }
                        // Display attributes come from the lookup entry, so every item with the
                        // same signature gets the same icon, Type, HasChildren and ModelType.
                        BIModel modelData = new BIModel() { Name = temp_item1.caption, Image = lookup.Image, Type = lookup.Type, HasChildren = lookup.HasChild, ModelType = lookup.ModelType };
                        Logger4Net.Write(LogLevel.Debug, "Main Path: " + path + "/" + temp_item1.caption);
                        Logger4Net.Write(LogLevel.Debug, "Used Path: " + temp_item1.path);

                        modelData.Paths = temp_item1.path;

                        // 10G items carry the owner inside acl. When acl or owner is absent, Owner
                        // stays unset and the tooltip shows "Owner: " with nothing after it.
                        if (temp_item1.acl != null && temp_item1.acl.owner != null)
                        {
                            modelData.Owner = temp_item1.acl.owner.name;
                        }
                        modelData.CreatedDate = temp_item1.created;
                        modelData.ModifiedDate = temp_item1.lastModified;
                        modelData.AccessedDate = temp_item1.accessed;
                        // The tooltip reads the Owner and date fields already copied onto
                        // modelData, so it must come after those assignments.
                        modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString() + "\r\nModified Date: " + modelData.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + modelData.AccessedDate.ToString();
                        modelData.Inherit(model);
                        // The context-menu collections are built through ApplicationDispatcher
                        // rather than inline. Inherit(model) has already run by the time the build
                        // is queued.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                            modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);

                        });

                        model.Children.Add(modelData);
                    }
                    else
                    {
                        // Repeats the 10G steps for a 12C item, including the same caption
                        // derivation and empty catch.
                        Service_12C.ItemInfo temp_item1 = item as Service_12C.ItemInfo;
                        if (string.IsNullOrEmpty(temp_item1.caption))
                        {
                            try
                            {
                                temp_item1.caption = temp_item1.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                temp_item1.caption = temp_item1.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                            }
                            catch { }
                        }
                        BIModel modelData = new BIModel() { Name = temp_item1.caption, Image = lookup.Image, Type = lookup.Type, HasChildren = lookup.HasChild, ModelType = lookup.ModelType };
                        Logger4Net.Write(LogLevel.Debug, "Main Path: " + path + "/" + temp_item1.caption);
                        Logger4Net.Write(LogLevel.Debug, "Used Path: " + temp_item1.path);

                        modelData.Paths = temp_item1.path;

                        // 12C items expose owner directly on the item rather than through acl.
                        if (temp_item1 != null && temp_item1.owner != null)
                        {
                            modelData.Owner = temp_item1.owner.name;
                        }
                        modelData.CreatedDate = temp_item1.created;
                        modelData.ModifiedDate = temp_item1.lastModified;
                        modelData.AccessedDate = temp_item1.accessed;
                        modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString() + "\r\nModified Date: " + modelData.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + modelData.AccessedDate.ToString();
                        modelData.Inherit(model);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                            modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);

                        });

                        model.Children.Add(modelData);
                    }
                }
            }
            else
            {
                model.HasChildren = false;
            }
        }

        /// <summary>
        /// Builds a node for any item and returns it without adding it to model.Children. Unlike
        /// ProcessItem, an unmatched signature still yields a node, built from the fallback lookup
        /// below, and a matched entry with an empty Type is not skipped.
        /// </summary>
        private BIModel ProcessAllItems(BIModel model, string path, object item)
        {
            BILookup lookup;
            // This initial instance is replaced in both branches before it is returned.
            BIModel modelData = new BIModel();
            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                Service_10G.ItemInfo temp_item = item as Service_10G.ItemInfo;
                lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                //Added to handle New types
                if (lookup==null)
                {
                    // The fallback entry has Type "UnKnown", a sample icon and HasChild true, so
                    // unrecognised items can still be expanded.
                    lookup = new BILookup()
                    {
                        Signature = "UnKnown",
                        Type = "UnKnown",
                        HasChild = true,
                        Image = "/Selvivik.Controls;component/Resources/Icons/sample.png",
                        ModelType = BIModelType.UnKnown
                    };
                    // Among unrecognised items, those of the Object item type are labelled
                    // "Object" with BIModelType.Service_Object. All others stay UnKnown.
                    if (temp_item.type == Service_10G.ItemInfoType.Object)
                    {
                        lookup.Type = "Object";
                        lookup.ModelType = BIModelType.Service_Object;
                    }
                }
                // Uses the same caption derivation as ProcessItem. If it throws, caption keeps its
                // prior value.
                if (string.IsNullOrEmpty(temp_item.caption))
                {
                    try
                    {
                        temp_item.caption = temp_item.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        temp_item.caption = temp_item.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                    }
                    catch { }
                }
                modelData = new BIModel() { Name = temp_item.caption, Image = lookup.Image, Type = lookup.Type, HasChildren = lookup.HasChild, ModelType = lookup.ModelType };
                Logger4Net.Write(LogLevel.Debug, "Main Path: " + path + "/" + temp_item.caption);
                Logger4Net.Write(LogLevel.Debug, "Used Path: " + temp_item.path);

                modelData.Paths = temp_item.path;

                if (temp_item.acl != null && temp_item.acl.owner != null)
                {
                    modelData.Owner = temp_item.acl.owner.name;
                }
                modelData.CreatedDate = temp_item.created;
                modelData.ModifiedDate = temp_item.lastModified;
                modelData.AccessedDate = temp_item.accessed;
                modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString() + "\r\nModified Date: " + modelData.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + modelData.AccessedDate.ToString();
                modelData.Inherit(model);

                // Menu building runs through the dispatcher, as in ProcessItem.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                    modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                });

            }
            else
            {
                // In the 12C branch the caption is derived before the lookup; the two steps do not
                // depend on each other.
                Service_12C.ItemInfo temp_item = item as Service_12C.ItemInfo;
                if (string.IsNullOrEmpty(temp_item.caption))
                {
                    try
                    {
                        temp_item.caption = temp_item.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        temp_item.caption = temp_item.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                    }
                    catch { }
                }
                // Signature lookup with the same UnKnown fallback as the 10G branch.
                lookup = BiLookup.Where(l => l.Signature.Equals(temp_item.signature)).FirstOrDefault();
                //Added to handle New types
                if (lookup==null)
                {
                    lookup = new BILookup()
                    {
                        Signature = "UnKnown",
                        Type = "UnKnown",
                        HasChild = true,
                        Image = "/Selvivik.Controls;component/Resources/Icons/sample.png",
                        ModelType = BIModelType.UnKnown
                    };
                    if (temp_item.type == Service_12C.ItemInfoType.Object)
                    {
                        lookup.Type = "Object";
                        lookup.ModelType = BIModelType.Service_Object;
                    }
                }
                modelData = new BIModel() { Name = temp_item.caption, Image = lookup.Image, Type = lookup.Type, HasChildren = lookup.HasChild, ModelType = lookup.ModelType };
                Logger4Net.Write(LogLevel.Debug, "Main Path: " + path + "/" + temp_item.caption);
                Logger4Net.Write(LogLevel.Debug, "Used Path: " + temp_item.path);

                modelData.Paths = temp_item.path;


                if (temp_item != null && temp_item.owner != null)
                {
                    modelData.Owner = temp_item.owner.name;
                }
                modelData.CreatedDate = temp_item.created;
                modelData.ModifiedDate = temp_item.lastModified;
                modelData.AccessedDate = temp_item.accessed;
                modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString() + "\r\nModified Date: " + modelData.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + modelData.AccessedDate.ToString();
                modelData.Inherit(model);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                    modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                });
            }
            return modelData;
        }

        /// <summary>
        /// Fetches the catalog object at model.Paths through the Test fetch variants, logs its
        /// text, and returns it. It returns null when the fetch returns null, and it changes no
        /// children.
        /// </summary>
        public string ExtractDashboardReportListTest(BIModel model)
        {
            string stringObject = string.Empty;

            var lookup = BiLookup.Where(l => l.ModelType == BIModelType.Report).FirstOrDefault();

            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                var reportList = GetCatalogObject_10GTest(model, model.Paths);
                if (reportList != null)
                {
                    stringObject = reportList.catalogObject.ToString();
                    Logger4Net.Write(LogLevel.Info, stringObject);
                }
                else
                { return null; }
            }
            else
            {
                var reportList = GetCatalogObject_11GTest(model, model.Paths);
                if (reportList != null)
                {
                    stringObject = reportList.catalogObject.ToString();
                    Logger4Net.Write(LogLevel.Info, stringObject);
                }
                else
                { return null; }
            }
            return stringObject;
        }

        /// <summary>
        /// Rebuilds model.Children as report nodes from the report references in the dashboard at
        /// model.Paths.
        /// </summary>
        public void ExtractDashboardReportList(BIModel model)
        {
            // The existing children are cleared through the dispatcher before the fetch. If the
            // fetch returns null, the method returns and the model is left with no children.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (model.Children != null)
                {
                    model.Children.Clear();
                }
            });
            string stringObject = string.Empty;

            // The first Report entry in BiLookup supplies the image and Type for every report node
            // built below.
            var lookup = BiLookup.Where(l => l.ModelType == BIModelType.Report).FirstOrDefault();

            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {

                var reportList_10G = GetCatalogObject_10G(model, model.Paths);
                if (reportList_10G != null)
                {
                    stringObject = reportList_10G.catalogObject.ToString();
                    Logger4Net.Write(LogLevel.Info, stringObject);
                }
                else
                { return; }
            }
            else
            {

                var reportList_12C = GetCatalogObject_11G(model, model.Paths);
                if (reportList_12C != null)
                {
                    stringObject = reportList_12C.catalogObject.ToString();
                    Logger4Net.Write(LogLevel.Info, stringObject);
                }
                else
                { return; }
            }
            // The catalog XML is read line by line, and each line is split on '<' so that each
            // piece holds roughly one element.
            using (StringReader str = new StringReader(stringObject))
            {
                string line;
                while ((line = str.ReadLine()) != null)
                {
                    string[] parts = line.Split('<');
                    foreach (var part in parts)
                    {
                        // The match is case-insensitive and ignores spaces, so both reportRef
                        // type="catalog" and REPORTREF type = "catalog" qualify.
                        if (part.ToLower().Contains("reportref") && part.ToLower().Replace(" ", "").Contains("type=\"catalog\""))
                        {
                            // The path is taken after the last '=' in the piece, so this relies on
                            // the path being the element's last attribute. For a piece reportRef
                            // type="catalog" path="/shared/Sales/Q1"/>, this yields
                            // "/shared/Sales/Q1"/>, and the next line strips it to
                            // /shared/Sales/Q1.
                            String updatedPath = part.Split('=').LastOrDefault();

                            updatedPath = updatedPath.Replace("/>", "").Replace("\"", "");
                            // Entity-encoded characters in the path are decoded, so &amp; becomes
                            // &.
                            updatedPath = HttpUtility.HtmlDecode(updatedPath.ToString());
                            // The node's Name is the last path segment ("Q1" in the example), and
                            // FromDashboard marks it as coming from a dashboard rather than from a
                            // folder listing.
                            BIModel modelData = new BIModel() { Name = updatedPath.Split('/').LastOrDefault(), Image = lookup.Image, Type = lookup.Type, HasChildren = false, FromDashboard = true, Paths = updatedPath, ModelType = BIModelType.Report };
                            // Setting HasChildren, inheriting, building menus and adding the node
                            // all run inside one dispatched action, in the same way the clearing
                            // above was dispatched.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {

                                model.HasChildren = true;

                                {
                                    modelData.Inherit(model);
                                    modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                                    modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                                    model.Children.Add(modelData);
                                }
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets the list of connections to the applications
        /// </summary>
        /// <returns>Returns the list of connections to the application</returns>
        public BIModelCollection GetConnections()
        {
            return BICollection;
        }

        /// <summary>
        /// Gets the list of users to map to the actual users while running report
        /// </summary>
        public BIModelCollection GetUsers(BIModel model)
        {
            BIModelCollection collection = GetConnections();
            if (collection != null && collection.Count > 0)
            {
                // The connection whose Mapping equals model.Mapping is chosen, and its Children
                // are returned as the user list. A new empty collection is returned when there are
                // no connections or none match.
                BIModel tabModel = collection.Where(c => c.Mapping == model.Mapping).FirstOrDefault();
                if (tabModel != null)
                {
                    return tabModel.Children;
                }
            }
            return new BIModelCollection();
        }

        /// <summary>
        /// Validates the impersonated user
        /// </summary>
        public bool ValidateImpUser(BIModel model, string impUserName)
        {
            bool isValidUser = false;
            // A separate model is built so the caller's model is not touched. The URL's query is
            // replaced, so "base?x" becomes "base?Dashboard", and impersonation is switched on for
            // impUserName with the caller's credentials.
            BIModel modelObj = new BIModel() { Url = model.Url.Split('?').FirstOrDefault() + "?Dashboard", UserName = model.UserName, Password = model.Password, IsImpersonate = true, ImpersonateUserName = impUserName };
            // Any non-empty session id counts as a valid impersonated user.
            string sessionId = CreateSessionId(modelObj);
            if (!string.IsNullOrEmpty(sessionId))
            {
                isValidUser = true;
                modelObj.SessionId = sessionId;
                // The session opened only for this check is logged off straight away.
                Logoff(modelObj);
            }
            return isValidUser;
        }

        /// <summary>
        /// Gets the SQL for the given path of the catalog object
        /// </summary>
        public string GetLogicalQuery(BIModel model, string path)
        {
            string resultSQL = string.Empty;
            try
            {
                // The service proxies take the URL without its query string.
                string url = model.Url.Split('?').FirstOrDefault();
                // These ServicePointManager settings are process-wide and apply to every later
                // request, not only to this call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int MaxServicePointIdleTime = 100;
                // The config value is in seconds and is multiplied by 1000 for milliseconds, so
                // "30" becomes 30000. If parsing fails, TryParse sets the value to 0, not 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

                // Each call opens a new session and stores its id on model. Both services then use
                // that id.
                model.SessionId = CreateSessionId(model);
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Service_10G.ReportEditingService reportEditService = new Service_10G.ReportEditingService(url);
                    Service_10G.WebCatalogService catalog = new Service_10G.WebCatalogService(url);
                    reportEditService.AllowAutoRedirect = true;
                    catalog.AllowAutoRedirect = true;
                    //...............To check the connection type 
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Cookie_Container.CreateSiteMinderCookie(model, true);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        reportEditService.CookieContainer = cc;
                        catalog.CookieContainer = cc;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        reportEditService.CookieContainer = cc;
                        catalog.CookieContainer = cc;
                    }
                    else if ((model.BI_Conn_Type == BIConnectionType.Selenium) || (model.BI_Conn_Type == BIConnectionType.Selenium))
                    {
                        double millisecondsManual = 0.0;
                        Cookie_Container.CheckSeleniumConnection(model, ref millisecondsManual);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        catalog.CookieContainer = cc;
                    }
                    // The report reference carries the path and, when the read succeeds, the
                    // object's XML. If the read returns null, reportXml is left unset.
                    Service_10G.ReportRef reportRef = new Service_10G.ReportRef();
                    reportRef.reportPath = path;
                    var reportList = catalog.readObject(path, true, model.SessionId);
                    if (reportList != null)
                    {
                        reportRef.reportXml = reportList.catalogObject;
                    }
                    // The report editing service gets a fresh container from
                    // DuplicateCookieChecker just before generateReportSQL, whatever the
                    // connection type.
                    CookieContainer cc_1 = DuplicateCookieChecker(model);
                    reportEditService.CookieContainer = cc_1;
                    resultSQL = reportEditService.generateReportSQL(reportRef, null, model.SessionId);
                }
                else
                {
                    Service_12C.ReportEditingService reportEditService_12C = new Service_12C.ReportEditingService(url);
                    Service_12C.WebCatalogService catalog_12C = new Service_12C.WebCatalogService(url);
                    reportEditService_12C.AllowAutoRedirect = true;
                    catalog_12C.AllowAutoRedirect = true;
                    //...............To check the connection type 
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Cookie_Container.CreateSiteMinderCookie(model, true);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        reportEditService_12C.CookieContainer = cc;
                        catalog_12C.CookieContainer = cc;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        reportEditService_12C.CookieContainer = cc;
                        catalog_12C.CookieContainer = cc;
                    }
                    else if ((model.BI_Conn_Type == BIConnectionType.Selenium) || (model.BI_Conn_Type == BIConnectionType.Selenium))
                    {
                        double millisecondsManual = 0.0;
                        Cookie_Container.CheckSeleniumConnection(model, ref millisecondsManual);
                        CookieContainer cc = DuplicateCookieChecker(model);
                        catalog_12C.CookieContainer = cc;
                    }
                    Service_12C.ReportRef reportRef_12C = new Service_12C.ReportRef();
                    reportRef_12C.reportPath = path;
                    Service_12C.CatalogObject[] reportList = null;
                    // 12C reads through readObjects with a one-element path array and the object
                    // returned as a string, and only the first result is used.
                    reportList = catalog_12C.readObjects(new string[] { path }, true, Service_12C.ErrorDetailsLevel.FullDetails, Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                    if (reportList != null && reportList.Length > 0)
                    {
                        reportRef_12C.reportXml = reportList[0].catalogObject;
                    }

                    // As in the 10G branch, the report editing service gets its container just
                    // before the SQL request.
                    CookieContainer cc_1 = DuplicateCookieChecker(model);
                    reportEditService_12C.CookieContainer = cc_1;
                    resultSQL = reportEditService_12C.generateReportSQL(reportRef_12C, null, model.SessionId);
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged, and the empty string is returned, which callers cannot
                // tell apart from an empty SQL result.
                Logger4Net.WriteException(ex);
            }
            return resultSQL;
        }
    }
}
