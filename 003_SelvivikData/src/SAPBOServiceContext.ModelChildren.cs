/*
 * Lists the direct children of a BIModel node from a BusinessObjects server, either through the
 * DSWS BICatalog SDK for Crystal Reports models or through the REST endpoints under "biprws" for
 * every other model. GetBIModelChildren returns the children as a new list, while
 * ExtractDashboardReportList appends a document's reports straight into the model's own Children
 * collection. Both first set process-wide ServicePointManager options, then call CreateSAPSession,
 * then build one HttpWebRequest per URL from the same shared configuration keys. Each child comes
 * from ConvertItemInfoToBIModel, takes settings from its parent through Inherit, and gets its
 * context menus built inside an ApplicationDispatcher.Instance.Dispatch action. Any exception ends
 * the work and is only logged, so callers get whatever was collected before the failure.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BICatalog = BusinessObjects.DSWS.BICatalog.BICatalog;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Walks each '|'-separated entry of model.Paths and turns every catalog or REST item found
        /// under it into a child BIModel. The result is built fresh on each call, and the parent
        /// model is changed only through its Paths and Cookie in the Crystal Reports branch and
        /// through whatever CreateSAPSession sets.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model)
        {
            // Returned even when an exception is caught below, so a failure part way through
            // yields the children gathered up to that point, or an empty list.
            List<BIModel> childrenModels = new List<BIModel>();
            try
            {

                // These ServicePointManager settings are static and apply to every HTTP connection
                // in the process, not only to the requests made here.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the platform reported no SSL
                // policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                // The setting is read as seconds and multiplied by 1000 below, since
                // MaxServicePointIdleTime is in milliseconds. int.TryParse writes 0 when the text
                // is not an integer, so the starting value of 100 is replaced in that case too.
                int ServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out ServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = ServicePointIdleTime * 1000;

                // Crystal Reports models are browsed through the BICatalog web service. Every
                // other model, including one with no sap_bi_sdk_type, goes through the REST branch
                // further down.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == Entities.SAPSdkType.CrystalReports)
                {
                    CreateSAPSession(model);
                    // CreateSAPSession is expected to fill wSession. If it stays null, nothing is
                    // listed and the empty list is returned.
                    if (model.wSession != null)
                    {
                        // The session's cookie container is kept on the model so later calls can
                        // reuse the same server session.
                        model.Cookie = (CookieContainer)model.wSession.ConnectionState.CookieContainer;
                        string[] services = model.wSession.GetAssociatedServicesURL("BICatalog");
                        // Only the first URL returned for the BICatalog service is used. An empty
                        // array makes this index throw, and the outer catch logs the error.
                        BICatalog bICatalog = BICatalog.GetInstance((Consumer)model.wSession, services[0]);
                        SortType[] sortTypes = new SortType[1] { SortType.name };
                        // Folder names are compared after ToLower and Trim, so case and
                        // surrounding spaces are ignored. If several folders match, the last one
                        // in the name-sorted list wins, and its UID overwrites model.Paths.
                        Folder[] folderList = bICatalog.GetFolderList(null, -1, sortTypes, null, null);

                        foreach (Folder folder in folderList)
                        {
                            if (folder.Name.ToLower().Trim() == model.Name.ToLower().Trim())
                            {
                                model.Paths = folder.UID;
                            }
                        }
                        // When no folder matched and Paths was empty to begin with, no catalog
                        // call is made.
                        if (!string.IsNullOrEmpty(model.Paths)) {
                            foreach (var path in model.Paths.Split('|')) {

                                string parentPath = path;

                                // Each path is used as the parent identifier for one GetCatalog
                                // call, which retrieves all instance types.
                                BICatalogObject[] objects = bICatalog.GetCatalog(parentPath, 1, sortTypes, null, null, null, InstanceRetrievalType.All);

                                if (objects != null)
                                {
                                    foreach (BICatalogObject obj in objects)
                                    {
                                        // Every listed case falls through to default, so each
                                        // object type, known or not, is converted the same way.
                                        switch (obj.ObjectType.ToLower().Trim())
                                        {
                                            case "folder":
                                            case "favorites folder":
                                            case "category":
                                            case "webi":
                                            case "xl.xcelsiusenterprise":
                                            case "crystalreport":
                                            default:
                                                {
                                                    // ConvertItemInfoToBIModel may return null, and such
                                                    // items are skipped.
                                                    BIModel childModel = ConvertItemInfoToBIModel(parentPath, obj, model.Parent_Paths);
                                                    if (childModel != null)
                                                    {
                                                        // Unlike the REST branch, each child gets its own
                                                        // CUID looked up through the live session.
                                                        childModel.sap_item_CUID = GetInfoObjectCUID(model.wSession, obj);
                                                        childModel.Inherit(model);
                                                        // childModel is declared inside the loop body, so
                                                        // each dispatched lambda captures its own child and
                                                        // fills the menus of that child only.
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                            childModel.ContextMenuCollection = childModel.GetMenuItems(childModel);
                                                            childModel.ContextMenuCollection_Group = childModel.GetMenuItemsGroup(childModel);
                                                        });                                                        
                                                        childrenModels.Add(childModel);
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                }
                            }
                        }
                        
                    }
                }
                else
                {
                    // Read once for the whole REST branch and used in seconds. A value of 30
                    // becomes a request Timeout of 30000 ms.
                    int commonWebRequestTimeout = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonWebRequestTimeout);

                    CreateSAPSession(model);
                    string domainUrl = string.Empty;
                    // Takes the text before the first occurrence of "biprws" in the REST URL. The
                    // URLs below then add "biprws/..." back, so they land under the same server
                    // root.
                    domainUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // An empty Paths means no request is sent, though a session has already been
                    // created above.
                    if (!string.IsNullOrEmpty(model.Paths)) {

                        foreach (var path in model.Paths.Split('|')) {
                            // Report models list the reports inside each document through the
                            // raylight endpoint in a single request. All other models page through
                            // the infostore children of each path.
                            if (model.ModelType == BIModelType.Report)
                            {
                                // Each '|'-separated path is used as a document id in the URL.
                                string url = $"{domainUrl}biprws/raylight/v1/documents/{path}/reports/";
                                Logger4Net.Write(LogLevel.Info, $"Requesting Url : {url}");
                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                                try
                                {
                                    string querystringNetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    // Enum.Parse throws on a name that isn't in
                                    // NetWorkConnectionType. The local catch logs that and the
                                    // request goes out with no explicit credentials. A valid name
                                    // other than the three checked below also leaves Credentials
                                    // unset.
                                    NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), querystringNetworkCredentialsType);
                                    if (type.ToString() == "DefaultCredentials")
                                    {
                                        request.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (type.ToString() == "DefaultNetworkCredentials")
                                    {
                                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (type.ToString() == "CustomNetworkCredentials")
                                    {
                                        string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        request.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                // The header and connection settings below are the same in all
                                // three request blocks of this document and are read from
                                // configuration for every request.
                                request.Method = "GET";
                                request.Accept = "*/*";
                                request.Timeout = commonWebRequestTimeout * 1000;
                                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                bool webRequestAutoRedirect = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequestAutoRedirect);
                                request.AllowAutoRedirect = webRequestAutoRedirect;
                                // The redirect limit is set only when the setting parses as true.
                                // Otherwise AllowAutoRedirect is false and redirects are not
                                // followed.
                                if (webRequestAutoRedirect)
                                {
                                    request.AllowAutoRedirect = webRequestAutoRedirect;
                                    int webRequestMaxNoOfRedirects = 0;
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                                    // HttpWebRequest rejects a MaximumAutomaticRedirections value
                                    // of zero or less. A missing or non-positive
                                    // WebRequestMaxNoOfRedirects therefore throws here when
                                    // redirects are enabled, and the outer catch logs the error.
                                    request.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                                }
                                bool includeKeepAlive = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                                // A setting that doesn't parse as a bool leaves KeepAlive false,
                                // so each request closes its connection.
                                request.KeepAlive = includeKeepAlive;
                                // Authentication rests on the logon token in model.SessionId and
                                // on model.Additional_cookie, neither of which this method sets
                                // itself.
                                request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                request.CookieContainer = model.Additional_cookie;
                                // GetResponse throws a WebException for error status codes and
                                // timeouts. That exception leaves every loop and is handled by the
                                // outer catch, which stops all remaining paths.
                                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                                var content = sr.ReadToEnd();
                                // The response text is parsed as a report listing, not as an
                                // infostore children listing.
                                var Items = ParseSAPObjectsReports(content);
                                foreach (var item in Items)
                                {
                                    BIModel childModel = ConvertItemInfoToBIModel(url, item, model.Parent_Paths);
                                    if (childModel != null)
                                    {
                                        // Reports have no catalog path of their own, so the path
                                        // is composed from the document path and the report Id.
                                        // Path "1234" with report Id 5 gives "1234_5".
                                        childModel.Paths = path + "_" + childModel.Id.ToString();
                                        // The report child reuses the parent document's CUID
                                        // rather than getting its own.
                                        childModel.sap_item_CUID = model.sap_item_CUID;
                                        childModel.Inherit(model);
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            childModel.ContextMenuCollection = childModel.GetMenuItems(childModel);
                                            childModel.ContextMenuCollection_Group = childModel.GetMenuItemsGroup(childModel);
                                        });

                                        childrenModels.Add(childModel);
                                    }
                                }
                            }
                            else
                            {
                                // Defaults to 1000 items per page, but an unparsable
                                // TableauPageSize leaves 0.
                                int webRequestPageSize = 1000;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out webRequestPageSize);
                                int pageIteratingCount = 0;
                                // TableauPageCount caps how many pages are requested for each
                                // path. A missing or non-numeric value leaves 0, and then no page
                                // is requested at all.
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageIteratingCount);
                                string url = string.Empty;
                                // Fixed ceiling on how far paging may go, measured in items.
                                int reportMaxLimit = 5000;
                                for (int i = 0; i < pageIteratingCount; i++)
                                {
                                    // Stops once the items skipped so far exceed the ceiling. With
                                    // a page size of 1000, i = 5 gives 5000, which isn't greater
                                    // than 5000, so page 6 is still fetched. At i = 6, 6000 ends
                                    // the loop, so at most 6000 items are read per path.
                                    if (reportMaxLimit < (i * webRequestPageSize))
                                    {
                                        break;
                                    }
                                    // Page numbers in the URL start at 1, so loop index 0 requests
                                    // page=1.
                                    url = $"{domainUrl}biprws/infostore/{path}/children?page={i + 1}&pageSize={webRequestPageSize}";
                                    Logger4Net.Write(LogLevel.Info, $"Requesting Url : {url}");
                                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                                    try
                                    {
                                        string querystringNetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                        NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), querystringNetworkCredentialsType);
                                        if (type.ToString() == "DefaultCredentials")
                                        {
                                            request.Credentials = CredentialCache.DefaultCredentials;
                                        }
                                        if (type.ToString() == "DefaultNetworkCredentials")
                                        {
                                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                                        }
                                        if (type.ToString() == "CustomNetworkCredentials")
                                        {
                                            string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                            string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                            string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                            request.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    request.Method = "GET";
                                    request.Accept = "*/*";
                                    request.Timeout = commonWebRequestTimeout * 1000;
                                    request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                    bool webRequestAutoRedirect = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequestAutoRedirect);
                                    request.AllowAutoRedirect = webRequestAutoRedirect;
                                    if (webRequestAutoRedirect)
                                    {
                                        request.AllowAutoRedirect = webRequestAutoRedirect;
                                        int webRequestMaxNoOfRedirects = 0;
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                                        request.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                                    }
                                    bool includeKeepAlive = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                                    request.KeepAlive = includeKeepAlive;
                                    request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                    request.CookieContainer = model.Additional_cookie;
                                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                                    StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                                    var content = sr.ReadToEnd();
                                    var Items = ParseSAPObjects(content);
                                    // An empty page is taken as the end of the listing, and paging
                                    // of this path stops early.
                                    if (Items.Count <= 0)
                                        break;
                                    foreach (var item in Items)
                                    {
                                        // Children from the infostore keep the Paths and CUID that
                                        // ConvertItemInfoToBIModel gives them. Only the report
                                        // branch overrides those two fields.
                                        BIModel childModel = ConvertItemInfoToBIModel(url, item, model.Parent_Paths);
                                        if (childModel != null)
                                        {
                                            childModel.Inherit(model);
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                childModel.ContextMenuCollection = childModel.GetMenuItems(childModel);
                                                childModel.ContextMenuCollection_Group = childModel.GetMenuItemsGroup(childModel);
                                            });

                                            childrenModels.Add(childModel);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (DSWSException sapException)
            {
                // The full exception is logged first. The fields below are then written one by one
                // as separate error entries.
                Logger4Net.WriteException(sapException);
                // Each field is logged in its own empty try/catch so one failing write doesn't
                // stop the rest. This matters most for a null InnerException, where the ToString
                // call below throws.
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including web and parsing failures, is logged and not
                // rethrown. The method still returns normally.
                Logger4Net.WriteException(ex);
            }
            // Returned in the order the items were read: path by path, and within each path in the
            // order the server listed them.
            return childrenModels;
        }

        /// <summary>
        /// Method to get Reports from Dashboard
        /// </summary>
        /// <param name="model"></param>
        public void ExtractDashboardReportList(BIModel model)
        {
            // Requests the report list of one document through the raylight endpoint and attaches
            // each report to model.Children on the dispatcher. Nothing is returned, so callers see
            // the result only through the model. The same process-wide connection settings as in
            // GetBIModelChildren are applied first.
            try
            {

                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                int ServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out ServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = ServicePointIdleTime * 1000;

                // Crystal Reports models are skipped here, and for them the method only changes
                // the ServicePointManager settings.
                if (!(model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == Entities.SAPSdkType.CrystalReports))
                {

                    CreateSAPSession(model);

                    int commonWebRequestTimeout = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonWebRequestTimeout);

                    string domainUrl = string.Empty;
                    domainUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // Unlike GetBIModelChildren, model.Paths isn't split on '|'. The whole value
                    // is placed into the URL as one document id.
                    string url = $"{domainUrl}biprws/raylight/v1/documents/{model.Paths}/reports/";
                    Logger4Net.Write(LogLevel.Info, $"Requesting Url : {url}");
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string querystringNetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), querystringNetworkCredentialsType);
                        if (type.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (type.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (type.ToString() == "CustomNetworkCredentials")
                        {
                            string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    request.Method = "GET";
                    request.Accept = "*/*";
                    request.Timeout = commonWebRequestTimeout * 1000;
                    request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool webRequestAutoRedirect = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequestAutoRedirect);
                    request.AllowAutoRedirect = webRequestAutoRedirect;
                    if (webRequestAutoRedirect)
                    {
                        request.AllowAutoRedirect = webRequestAutoRedirect;
                        int webRequestMaxNoOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                        request.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                    }
                    bool includeKeepAlive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                    request.KeepAlive = includeKeepAlive;
                    request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                    request.CookieContainer = model.Additional_cookie;
                    // A failed request or an unreadable response goes to the catch blocks below.
                    // Reports already handed to the dispatcher may still be added.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                    var content = sr.ReadToEnd();
                    // Parsed the same way as the report branch of GetBIModelChildren, so both
                    // produce report items of the same shape.
                    var Items = ParseSAPObjectsReports(content);
                    foreach (var item in Items)
                    {
                        BIModel childModel = ConvertItemInfoToBIModel(url, item, model.Parent_Paths);
                        if (childModel != null)
                        {

                            childModel.Paths = model.Paths + "_" + childModel.Id.ToString();
                            childModel.sap_item_CUID = model.sap_item_CUID;
                            // Every report found here is marked TableauServerReports, whatever
                            // type ConvertItemInfoToBIModel gave it.
                            childModel.ModelType = BIModelType.TableauServerReports;
                            // The parent's HasChildren flag, the Inherit call and the addition to
                            // model.Children all run inside a dispatched action. Changes to the
                            // parent model therefore go through ApplicationDispatcher, not the
                            // calling thread.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                model.HasChildren = true;
                                childModel.Inherit(model);
                                // Menu building is dispatched again from inside the outer action,
                                // so it is queued separately from the Children update.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    childModel.ContextMenuCollection = childModel.GetMenuItems(childModel);
                                    childModel.ContextMenuCollection_Group = childModel.GetMenuItemsGroup(childModel);
                                });
                                // Each report is appended to whatever model.Children already
                                // holds. Calling the method twice adds duplicates.
                                model.Children.Add(childModel);
                            });
                        }
                    }

                }
            }
            catch (DSWSException sapException)
            {
                // Same field-by-field logging as in GetBIModelChildren. Each write is guarded so a
                // null InnerException doesn't end the logging.
                Logger4Net.WriteException(sapException);
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, sapException.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged, so the caller can't tell a failed lookup from
                // a document without reports except by model.Children.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
