/*
 * Loads the child nodes of a BI tree node from a REST API and from cached catalogs, returns them,
 * and merges what it finds into a per-connection, per-user cache of node lists keyed by model
 * type. The method first sets process-wide HTTP settings and renews the model's session if it has
 * expired. It then runs once for every '|'-separated entry in model.Paths and branches on
 * model.ModelType: MyFolders loads sites, TableauSite loads top-level projects, Folder loads "Most
 * Viewed" items or workbooks, TableauWorkbook pages through views, and BI_Folder_Object or
 * WorkSheet loads worksheets. The cache in TreeModelData.Instance.BI_Model_Collection_Data and the
 * caller's sub_prj list are shared state that persists across calls, and changes to tree relations
 * are handed to ApplicationDispatcher. Exceptions are logged rather than rethrown, so a failure
 * yields whatever the result list held at that point.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using System.Threading;
using Path = System.IO.Path;
using FontFamily = System.Drawing.FontFamily;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using Selvivik.Common.Events;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Returns the children of model, using filterexpression as a name filter in view requests
        /// and forwarding it to the project and workbook loaders. sub_prj is the caller's list,
        /// passed by ref; this method appends subprojects and project objects to it, deduplicated
        /// by Id, so it accumulates across calls. CA1031 is suppressed because every failure is
        /// caught as a general Exception and logged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public List<BIModel> GetBIModelChildren_Projects(
            BIModel model,
            string filterexpression,
            ref List<BIModel> sub_prj)
        {
            // Per-type lists of known nodes for this connection and user. It is replaced by the
            // cached entry when one exists, updated by the branches below, and written back to the
            // cache.
            Dictionary<BIModelType, List<BIModel>> dictionary = new Dictionary<BIModelType, List<BIModel>>();
            // Result list, reassigned by most branches. In the workbook branch it is appended to,
            // so views from every Paths entry accumulate.
            List<BIModel> list = new List<BIModel>();
            try
            {
                // These ServicePointManager settings are process-wide, so they also affect every
                // other HttpWebRequest made afterwards in the application.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the TLS handshake reports no
                // policy errors at all.
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                int idleTimeSeconds = 100;
                // int.TryParse writes 0 to its out argument when parsing fails, so an unparsable
                // setting gives 0 rather than the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out idleTimeSeconds);
                // The setting is in seconds and the property takes milliseconds, e.g. a value of
                // 30 becomes 30000.
                ServicePointManager.MaxServicePointIdleTime = idleTimeSeconds * 1000;
                int timeout = 0;
                // CommonTimeOut is in seconds; it is multiplied by 1000 for each request's Timeout
                // and passed unchanged to the Load* helpers.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                // Every request below sends model.SessionId in its auth header and uses
                // model.Additional_cookie, so an expired session must be replaced before any
                // request is built.
                if (!IsSessionAlive(model))
                {
                    // The old id, both cookie containers and the session object are cleared first,
                    // then the id returned by CreateSessionIdwithSite is stored.
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionIdwithSite(model, false);
                }
                try
                {
                    // The cache key joins the connection id and the user name with '#', e.g. Id 7
                    // and user "ann" give "7#ann". If the lookup throws, it is logged and the
                    // empty dictionary from above is kept.
                    dictionary = TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName];
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                if (!string.IsNullOrEmpty(model.Paths))
                {
                    // The path value itself is not read; each entry repeats the branch chosen by
                    // model.ModelType.
                    foreach (string path in model.Paths.Split('|'))
                    {
                        if (model.ModelType == BIModelType.MyFolders)
                        {
                            // Site nodes are loaded and become the result. They are then merged by
                            // Id into the cached Site list.
                            list = LoadTableauSites_MyFolders(model, timeout);
                            try
                            {
                                List<BIModel> biModelList = new List<BIModel>();
                                // If no Site list exists in the dictionary, this indexer throws.
                                // The catch logs it and moves on, so the sites are still returned
                                // but are not cached.
                                biModelList = dictionary[BIModelType.Site];
                                foreach (BIModel mr in list)
                                {
                                    if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                        biModelList.Add(mr);
                                }
                                dictionary[BIModelType.Site] = biModelList;
                                continue;
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                continue;
                            }
                        }
                        else
                        {
                            string ActualPath = string.Empty;
                            // A node that already carries a server user id skips the user lookup.
                            // Otherwise the site's users are paged through to find the id for
                            // ActualUserName.
                            string tabUserId = model.Tab_UserId;
                            if (string.IsNullOrEmpty(tabUserId))
                            {
                                List<BIModel> users = new List<BIModel>();
                                int pageSize = 1000;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
                                int pageCount = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
                                int totalAvailable = 1000;
                                // Paging stops at pageCount pages, or once the server's reported
                                // total is below the start of the next page. For example, with
                                // pageSize 1000 and a total of 2300, pages 1 to 3 are fetched and
                                // index 3 fails because 2300 < 3000. The initial 1000 lets the
                                // first page through, and an unparsable TableauPageCount gives 0,
                                // so no page is requested and tabUserId stays empty.
                                for (int index = 0; index < pageCount && totalAvailable >= index * pageSize; ++index)
                                {
                                    // The base URL is everything in SAP_Rest_Url before the first
                                    // "auth", e.g. "x/api/auth/signin" gives "x/api/". The users
                                    // path is appended only for TableauSite nodes.
                                    ActualPath = model.SAP_Rest_Url.Split(new string[1] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault<string>();
                                    if (model.ModelType == BIModelType.TableauSite)
                                        ActualPath = ActualPath + "sites/" + model.SiteId + "/users?sort=name:desc&pageSize=" + pageSize + "&pageNumber=" + (index + 1);
                                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + ActualPath);
                                    HttpWebRequest tableauApiRequest = (HttpWebRequest)WebRequest.Create(ActualPath);
                                    try
                                    {
                                        string credentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                        // Enum.Parse throws for a name not defined in
                                        // NetWorkConnectionType. The catch logs it, and the
                                        // request then goes out without explicit credentials.
                                        NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), credentialsType);
                                        if (((object)connectionType).ToString() == "DefaultCredentials")
                                            tableauApiRequest.Credentials = CredentialCache.DefaultCredentials;
                                        if (((object)connectionType).ToString() == "DefaultNetworkCredentials")
                                            tableauApiRequest.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
                                        if (((object)connectionType).ToString() == "CustomNetworkCredentials")
                                        {
                                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                            tableauApiRequest.Credentials = (ICredentials)new NetworkCredential(userName, password, domain);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    tableauApiRequest.Method = "GET";
                                    tableauApiRequest.Accept = "*/*";
                                    // The timeout is converted from seconds to milliseconds.
                                    tableauApiRequest.Timeout = timeout * 1000;
                                    tableauApiRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                    bool autoRedirect = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                                    tableauApiRequest.AllowAutoRedirect = autoRedirect;
                                    // The redirect limit is applied only when redirects are
                                    // enabled; otherwise redirects are not followed.
                                    if (autoRedirect)
                                    {
                                        tableauApiRequest.AllowAutoRedirect = autoRedirect;
                                        int maxRedirects = 0;
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                                        tableauApiRequest.MaximumAutomaticRedirections = maxRedirects;
                                    }
                                    bool keepAlive = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                                    tableauApiRequest.KeepAlive = keepAlive;
                                    // These two lines send the session token and cookies obtained
                                    // when the session was created or renewed above.
                                    tableauApiRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                    tableauApiRequest.CookieContainer = model.Additional_cookie;
                                    string responseText;
                                    // GetResponse throws on a failed request, and nothing inside
                                    // the loop catches it. The exception reaches the outermost
                                    // catch, which ends all processing for this call and skips the
                                    // final cache write.
                                    using (HttpWebResponse response = (HttpWebResponse)tableauApiRequest.GetResponse())
                                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                                    {
                                        responseText = reader.ReadToEnd();
                                    }
                                    Logger4Net.Write(LogLevel.Debug, responseText);
                                    // The total count parsed from the response drives the loop
                                    // condition for the next page.
                                    totalAvailable = ParseTableauPagination(responseText);
                                    List<BIModel> collection = ParseTableauObjectsSites(responseText, "");
                                    // An empty page ends paging early, even when the reported
                                    // total suggests more pages.
                                    if (collection.Count > 0)
                                        users.AddRange((IEnumerable<BIModel>)collection);
                                    else
                                        break;
                                }
                                users = users.OrderBy<BIModel, string>((Func<BIModel, string>)(r => r.Name)).ToList<BIModel>();
                                // Matching ignores case through ToUpper on both sides. When no
                                // user matches, the null-conditional leaves tabUserId null, and
                                // that null is passed on to the loaders.
                                BIModel user = users.Where<BIModel>((Func<BIModel, bool>)(r => r.Name.ToUpper() == ActualUserName.ToUpper())).FirstOrDefault<BIModel>();
                                tabUserId = user?.sap_item_CUID;
                            }
                            // A catalog is an in-memory snapshot of this connection's nodes. When
                            // it is available, it is used instead of querying the server.
                            BICatalog catalog = TreeModelData.Instance.BICatalog_Collection.Where<BICatalog>((Func<BICatalog, bool>)(r => r.BI_Conn_Id == model.Id)).FirstOrDefault<BICatalog>();
                            // If no catalog is found even after loading, this stays an empty
                            // collection, so the catalog filters below yield nothing and the
                            // server-loading fallbacks run.
                            BIModelCollection catalogCollections = new BIModelCollection();
                            try
                            {
                                if (catalog != null)
                                {
                                    catalogCollections = catalog.BI_Collection;
                                }
                                else
                                {
                                    // The catalogs for this connection are loaded into
                                    // TreeModelData.Instance.BICatalog_Collection. The lookup is
                                    // then repeated, and if it throws, the failure is logged.
                                    TreeModelData.Instance.LoadBICatalogsByConnection(model);
                                    // The catalogs just loaded for this connection are looked
                                    // up again by its id.
                                    catalog = TreeModelData.Instance.BICatalog_Collection.Where<BICatalog>((Func<BICatalog, bool>)(r => r.BI_Conn_Id == model.Id)).FirstOrDefault<BICatalog>();
                                    if (catalog != null)
                                        catalogCollections = catalog.BI_Collection;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            if (model.ModelType == BIModelType.TableauSite)
                            {
                                BIModelCollection biModelCollection = new BIModelCollection();
                                if (catalog != null)
                                {
                                    // A catalog folder with no Parent_Id is a top-level project of
                                    // the site.
                                    biModelCollection = new BIModelCollection(catalogCollections.ToList<BIModel>().Where<BIModel>((Func<BIModel, bool>)(r => r.ModelType == BIModelType.Folder && string.IsNullOrEmpty(r.Parent_Id))));
                                    // ToList copies only the references, so these ForEach calls
                                    // change the catalog's own node objects. Each node has its tag
                                    // reset, inherits from the site node, is typed as Folder and
                                    // is tagged "folder".
                                    biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.SetbimodeltagNull()));
                                    biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.Inherit(model)));
                                    biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.ModelType = BIModelType.Folder));
                                    biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.Tag = (object)"folder"));
                                    // Catalog folders that do have a parent are subprojects. They
                                    // are added to the caller's sub_prj list only when their Id is
                                    // not already in it.
                                    BIModelCollection subProjects = new BIModelCollection(catalogCollections.ToList<BIModel>().Where<BIModel>((Func<BIModel, bool>)(r => r.ModelType == BIModelType.Folder && !string.IsNullOrEmpty(r.Parent_Id))));
                                    foreach (BIModel mrr in subProjects)
                                    {
                                        if (sub_prj.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mrr.Id)).FirstOrDefault<BIModel>() == null)
                                            sub_prj.Add(mrr);
                                    }
                                }
                                // The server is queried only when the catalog supplied no
                                // top-level projects, either because it is missing or because it
                                // has none.
                                if (biModelCollection.Count <= 0)
                                {
                                    List<BIModel> project_objects = new List<BIModel>();
                                    // The loader returns the projects and also fills
                                    // project_objects through its ref parameter; that second list
                                    // is merged into the workbook cache and sub_prj below.
                                    list = LoadTableauUser_AllProjects(model, filterexpression, timeout, tabUserId, ref project_objects);
                                    try
                                    {
                                        List<BIModel> biModelList = new List<BIModel>();
                                        try
                                        {
                                            // A missing Folder key throws here. It is logged, and
                                            // merging continues into a new empty list, which is
                                            // then stored under that key.
                                            biModelList = dictionary[BIModelType.Folder];
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                        // Items named "Most Viewed" and "Favorites" are appended
                                        // without the Id check that is applied to the other items.
                                        foreach (BIModel biModel in list.Where<BIModel>((Func<BIModel, bool>)(r => r.Name == "Most Viewed" || r.Name == "Favorites")))
                                            biModelList.Add(biModel);
                                        foreach (BIModel mr in list.Where<BIModel>((Func<BIModel, bool>)(r => r.Name != "Most Viewed" && r.Name != "Favorites")))
                                        {
                                            if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                biModelList.Add(mr);
                                        }
                                        // A last pass over the whole result adds, by Id, any item
                                        // that is still not in the cached Folder list.
                                        foreach (BIModel mr in list)
                                        {
                                            if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                biModelList.Add(mr);
                                        }
                                        dictionary[BIModelType.Folder] = biModelList;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    try
                                    {
                                        List<BIModel> biModelList = new List<BIModel>();
                                        try
                                        {
                                            biModelList = dictionary[BIModelType.TableauWorkbook];
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                        // Project objects other than "Most Viewed" and "Favorites"
                                        // are merged by Id into the cached workbook list, and
                                        // below into sub_prj.
                                        foreach (BIModel mr in project_objects.Where<BIModel>((Func<BIModel, bool>)(r => r.Name != "Most Viewed" && r.Name != "Favorites")))
                                        {
                                            if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                biModelList.Add(mr);
                                        }
                                        dictionary[BIModelType.TableauWorkbook] = biModelList;
                                        foreach (BIModel mr in project_objects.Where<BIModel>((Func<BIModel, bool>)(r => r.Name != "Most Viewed" && r.Name != "Favorites")))
                                        {
                                            if (sub_prj.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                sub_prj.Add(mr);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    try
                                    {
                                        // The cache is written back here so it is current before
                                        // listeners handle the save event.
                                        TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictionary;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    // Listeners receive the parent node as Tag and the newly
                                    // loaded children as Data.
                                    EventsHandler.RaiseOnBICatalogSave((object)model, new CommonEventArgs()
                                    {
                                        Tag = (object)model,
                                        Data = (object)list
                                    });
                                }
                            }
                            if (model.ModelType == BIModelType.Folder)
                            {
                                List<BIModel> source = new List<BIModel>();
                                List<BIModel> rest_url = new List<BIModel>();
                                // The folder name is compared case-insensitively. A "Most Viewed"
                                // folder lists items from LoadTableauMostViewed_Items instead of
                                // workbooks.
                                if (model.Name.ToUpper() == "MOST VIEWED")
                                {
                                    list = LoadTableauMostViewed_Items(model, timeout, tabUserId);
                                    try
                                    {
                                        List<BIModel> biModelList = new List<BIModel>();
                                        try
                                        {
                                            // If no BI_Folder_Object list exists, the lookup is
                                            // logged and the items are merged into a new list
                                            // stored under that key.
                                            biModelList = dictionary[BIModelType.BI_Folder_Object];
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                        foreach (BIModel mr in list)
                                        {
                                            if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                biModelList.Add(mr);
                                        }
                                        dictionary[BIModelType.BI_Folder_Object] = biModelList;
                                        // Both the success path and the failure path continue, so
                                        // this Paths entry never reaches the workbook handling
                                        // below.
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                        continue;
                                    }
                                }
                                else
                                {
                                    BIModelCollection biModelCollection = new BIModelCollection();
                                    if (catalog != null)
                                    {
                                        // The catalog's direct children of this folder are
                                        // selected by comparing Parent_Id with the folder's Id as
                                        // a string. Nodes typed Folder, TableauWorkbook or
                                        // DataSource are excluded, and the rest are retyped as
                                        // workbooks below.
                                        biModelCollection = new BIModelCollection(catalogCollections.ToList<BIModel>().Where<BIModel>((Func<BIModel, bool>)(r => r.Parent_Id == model.Id.ToString() && r.ModelType != BIModelType.Folder && r.ModelType != BIModelType.TableauWorkbook && r.ModelType != BIModelType.DataSource)));
                                        biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.SetbimodeltagNull()));
                                        biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.Tag = (object)"workbook"));
                                        biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.Inherit(model)));
                                        biModelCollection.ToList<BIModel>().ForEach((Action<BIModel>)(f => f.ModelType = BIModelType.TableauWorkbook));
                                        ParallelOptions parallelOptions = new ParallelOptions();
                                        parallelOptions.MaxDegreeOfParallelism = 500;
                                        // Parallel.ForEach returns only after
                                        // ProcessParallelTasksForEachWorkBook has run for every
                                        // workbook. Up to 500 of these calls may run at the same
                                        // time.
                                        Parallel.ForEach<BIModel>((IEnumerable<BIModel>)biModelCollection, parallelOptions, new Action<BIModel>(ProcessParallelTasksForEachWorkBook));
                                        Task.Delay(4000);
                                    }
                                    // The server is queried only when the catalog supplied no
                                    // children for this folder.
                                    if (biModelCollection.Count <= 0)
                                    {
                                        // rest_url is passed as a new empty list. The workbooks
                                        // that are merged into the cache come back through source.
                                        list = LoadTableau_AllWorkbooks(model, filterexpression, timeout, tabUserId, rest_url, ref source);
                                        try
                                        {
                                            List<BIModel> biModelList = new List<BIModel>();
                                            try
                                            {
                                                biModelList = dictionary[BIModelType.TableauWorkbook];
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger4Net.WriteException(ex);
                                            }
                                            foreach (BIModel mr in source)
                                            {
                                                if (biModelList.Where<BIModel>((Func<BIModel, bool>)(r => r.Id == mr.Id)).FirstOrDefault<BIModel>() == null)
                                                    biModelList.Add(mr);
                                            }
                                            dictionary[BIModelType.TableauWorkbook] = biModelList;
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                        try
                                        {
                                            // The cache is written back before the event is
                                            // raised, as in the project branch.
                                            TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictionary;
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                        EventsHandler.RaiseOnBICatalogSave((object)model, new CommonEventArgs()
                                        {
                                            Tag = (object)model,
                                            Data = (object)list
                                        });
                                    }
                                }
                            }
                            else
                            {
                                if (model.ModelType == BIModelType.TableauWorkbook)
                                {
                                    List<BIModel> Site_OBJECTS_views = new List<BIModel>();
                                    // ActualPath keeps this base URL unless paging below
                                    // overwrites it. It is also passed to
                                    // ConvertItemInfoToBIModel.
                                    ActualPath = model.SAP_Rest_Url.Split(new string[1] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault<string>();
                                    bool flag = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauGetAllViews"].ToString(), out flag);
                                    // When TableauGetAllViews is on and the parent already holds
                                    // the site's views, those views are reused and no request is
                                    // made.
                                    if (flag && model.Parent != null && model.Parent.Additional_Children != null && model.Parent.Additional_Children.Count > 0)
                                    {
                                        model.Parent.Additional_Children.ToList<BIModel>().ForEach((Action<BIModel>)(f => Site_OBJECTS_views.Add(f)));
                                    }
                                    else
                                    {
                                        int pageSize = 1000;
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
                                        int pageCount = 0;
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
                                        int totalAvailable = 1000;
                                        // Same paging rule as the user lookup. With
                                        // TableauGetAllViews on, one request set fetches all of
                                        // the site's views; with it off, only this workbook's
                                        // views are fetched.
                                        for (int index = 0; index < pageCount && totalAvailable >= index * pageSize; ++index)
                                        {
                                            ActualPath = model.SAP_Rest_Url.Split(new string[1] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault<string>();
                                            // A non-empty filterexpression is inserted as a name
                                            // filter, e.g. "A,B" gives "filter=name:in:(A,B)".
                                            if (string.IsNullOrEmpty(filterexpression))
                                            {
                                                if (flag)
                                                    ActualPath = ActualPath + "sites/" + model.SiteId + "/views?includeUsageStatistics=true&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (index + 1);
                                                else
                                                    ActualPath = ActualPath + "sites/" + model.SiteId + "/workbooks/" + model.Workbook_id + "/views?includeUsageStatistics=true&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (index + 1);
                                            }
                                            else if (flag)
                                                ActualPath = ActualPath + "sites/" + model.SiteId + "/views?includeUsageStatistics=true&filter=name:in:(" + filterexpression + ")&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (index + 1);
                                            else
                                                ActualPath = ActualPath + "sites/" + model.SiteId + "/workbooks/" + model.Workbook_id + "/views?includeUsageStatistics=true&filter=name:in:(" + filterexpression + ")&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (index + 1);
                                            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + ActualPath);
                                            HttpWebRequest tableauApiRequest = (HttpWebRequest)WebRequest.Create(ActualPath);
                                            try
                                            {
                                                string credentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), credentialsType);
                                                if (((object)netWorkConnectionType).ToString() == "DefaultCredentials")
                                                    tableauApiRequest.Credentials = CredentialCache.DefaultCredentials;
                                                if (((object)netWorkConnectionType).ToString() == "DefaultNetworkCredentials")
                                                    tableauApiRequest.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
                                                if (((object)netWorkConnectionType).ToString() == "CustomNetworkCredentials")
                                                {
                                                    string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                    tableauApiRequest.Credentials = (ICredentials)new NetworkCredential(userName, password, domain);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger4Net.WriteException(ex);
                                            }
                                            tableauApiRequest.Method = "GET";
                                            tableauApiRequest.Accept = "*/*";
                                            tableauApiRequest.Timeout = timeout * 1000;
                                            tableauApiRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                            bool autoRedirect = false;
                                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                                            tableauApiRequest.AllowAutoRedirect = autoRedirect;
                                            if (autoRedirect)
                                            {
                                                tableauApiRequest.AllowAutoRedirect = autoRedirect;
                                                int maxRedirects = 0;
                                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                                                tableauApiRequest.MaximumAutomaticRedirections = maxRedirects;
                                            }
                                            bool keepAlive = false;
                                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                                            tableauApiRequest.KeepAlive = keepAlive;
                                            tableauApiRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                            tableauApiRequest.CookieContainer = model.Additional_cookie;
                                            string responseText;
                                            using (HttpWebResponse response = (HttpWebResponse)tableauApiRequest.GetResponse())
                                            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                                            {
                                                responseText = reader.ReadToEnd();
                                            }
                                            Logger4Net.Write(LogLevel.Debug, responseText);
                                            totalAvailable = ParseTableauPagination(responseText);
                                            // The workbook id is passed so the parser can relate
                                            // the views to this workbook.
                                            List<BIModel> collection = ParseTableauObjectsSites(responseText, model.Workbook_id);
                                            // For per-workbook requests, the page's own count
                                            // replaces the reported total. For example, 40 views
                                            // with pageSize 1000 fail the next check (40 < 1000),
                                            // so paging stops, while a full page of 1000 allows
                                            // one more page.
                                            if (!flag)
                                                totalAvailable = collection.Count;
                                            if (collection.Count > 0)
                                                Site_OBJECTS_views.AddRange((IEnumerable<BIModel>)collection);
                                            else
                                                break;
                                        }
                                        // With TableauGetAllViews on, the complete site view list
                                        // is stored so that later calls for sibling workbooks can
                                        // reuse it from their parent.
                                        if (flag)
                                        {
                                            BIModel current = model;
                                            BIModel siteModel = model;
                                            // Walking up from the workbook, each ancestor receives
                                            // the list. The walk stops at the first ancestor that
                                            // is a TableauSite with the same Mapping. If there is
                                            // no such ancestor, every ancestor up to the root
                                            // receives it and siteModel stays the workbook.
                                            for (; current.Parent != null; current = current.Parent)
                                            {
                                                current.Parent.Additional_Children = new BIModelCollection((IEnumerable<BIModel>)Site_OBJECTS_views);
                                                if (current.Parent.Mapping == model.Mapping && current.Parent.ModelType == BIModelType.TableauSite)
                                                {
                                                    siteModel = current.Parent;
                                                    break;
                                                }
                                            }
                                            // ChildViewsRecursive runs only if the chosen node
                                            // already has Children.
                                            if (siteModel.Children != null)
                                                this.ChildViewsRecursive(siteModel);
                                        }
                                    }
                                    // A site-wide list can contain views from other projects, so
                                    // only the views in this workbook's project are kept, sorted
                                    // by name.
                                    List<BIModel> project_objectsr = Site_OBJECTS_views.Where<BIModel>((Func<BIModel, bool>)(r => r.Project_Id == model.Project_Id)).ToList<BIModel>();
                                    project_objectsr = project_objectsr.OrderBy<BIModel, string>((Func<BIModel, string>)(r => r.Name)).ToList<BIModel>();
                                    MenuItemCollection menu_collection = new MenuItemCollection();
                                    if (project_objectsr.Count > 0)
                                    {
                                        // The parent-child relations between the workbook and each
                                        // raw view are adjusted inside the dispatched action, not
                                        // on the current thread.
                                        ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                                        {
                                            foreach (BIModel view in project_objectsr)
                                                this.AdjustParentChildRelations(model, view);
                                        }));
                                    }
                                    foreach (BIModel item in project_objectsr)
                                    {
                                        // The item is converted into a tree node using the base
                                        // URL. Items for which the conversion returns null are
                                        // skipped.
                                        BIModel biModel = ConvertItemInfoToBIModel(ActualPath, item);
                                        if (biModel != null)
                                        {
                                            biModel.Inherit(model);
                                            ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                                            {
                                                // The view is attached to the workbook only if
                                                // AdjustParentChildRelations returns true. When it
                                                // is attached, the view's own additional children
                                                // are re-parented to the new node.
                                                if (!this.AdjustParentChildRelations(model, biModel))
                                                    return;
                                                model.Additional_Children.Add(biModel);
                                                if (biModel.Additional_Children == null)
                                                    return;
                                                foreach (BIModel mr in (Collection<BIModel>)biModel.Additional_Children)
                                                    mr.Parent = biModel;
                                            }));
                                            biModel.Tab_UserId = model.Tab_UserId;
                                            biModel.SiteId = model.SiteId;
                                            // Workbook_id is taken from the workbook node's
                                            // sap_item_CUID, and View_id from the raw item's
                                            // sap_item_CUID.
                                            biModel.Workbook_id = model.sap_item_CUID;
                                            biModel.Project_Id = model.Project_Id;
                                            biModel.FromDashboard = true;
                                            biModel.View_id = item.sap_item_CUID;
                                            biModel.Paths = model.Paths + "/" + biModel.Name;
                                            biModel.ModelType = BIModelType.BI_Folder_Object;
                                            string[] contentUrlParts = model.tableau_content_url.Split(new string[1] { "/" }, StringSplitOptions.None);
                                            string namespaceDisplay = model.Bi_namespace_display;
                                            // The namespace display name "DEFAULT" is replaced by
                                            // an empty string; the comparison ignores case and
                                            // surrounding spaces.
                                            if (namespaceDisplay.ToUpper().Trim() == "DEFAULT")
                                                namespaceDisplay = string.Empty;
                                            string contentSegment = string.Empty;
                                            // Only the second "/"-separated segment of the
                                            // workbook's content URL is kept. For example,
                                            // "a/Sales/b" gives "Sales"; with fewer than two
                                            // segments it stays empty.
                                            for (int index = 0; index < contentUrlParts.Length; ++index)
                                            {
                                                if (index == 1)
                                                    contentSegment = contentUrlParts[index];
                                            }
                                            // With namespace "ns", "Sales", and item URL "v1", the
                                            // result is "ns/Sales/v1". A default namespace gives
                                            // "/Sales/v1".
                                            biModel.tableau_content_url = namespaceDisplay + "/" + contentSegment + "/" + item.tableau_content_url;
                                            bool getWorksheets = false;
                                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauGetWorksheetForViewsIntially"].ToString(), out getWorksheets);
                                            // When TableauGetWorksheetForViewsIntially is true,
                                            // worksheets are fetched right away for each view,
                                            // which means one RetrieveWorkSheets call per view.
                                            if (getWorksheets)
                                            {
                                                List<BIModel> worksheets = this.RetrieveWorkSheets(biModel);
                                                worksheets = worksheets.OrderBy<BIModel, string>((Func<BIModel, string>)(r => r.Name)).ToList<BIModel>();
                                                worksheets.ToList<BIModel>().ForEach((Action<BIModel>)(worksheet =>
                                                {
                                                    worksheet.Parent = biModel;
                                                    // Each worksheet gets a menu item whose header is
                                                    // the worksheet name and whose Tag holds the
                                                    // worksheet node.
                                                    System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
                                                    menuItem.Header = (object)worksheet.Name;
                                                    menuItem.Tag = (object)worksheet;
                                                    menu_collection.Add(menuItem);
                                                }));
                                            }
                                            list.Add(biModel);
                                        }
                                    }
                                    // Skips the worksheet branch for this Paths entry, because a
                                    // workbook's children are its views.
                                    continue;
                                }
                                if (model.ModelType == BIModelType.BI_Folder_Object || model.ModelType == BIModelType.WorkSheet)
                                {
                                    // Views and worksheets list their worksheets, sorted by name.
                                    list = this.RetrieveWorkSheets(model);
                                    list = list.OrderBy<BIModel, string>((Func<BIModel, string>)(r => r.Name)).ToList<BIModel>();
                                }
                            }
                        }
                    }
                }
                try
                {
                    // The final write-back is reached only if no exception escaped the loop; a
                    // failed request skips it.
                    TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictionary;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes is logged, and the result list is returned as it
                // stood, which may be partial or empty.
                Logger4Net.WriteException(ex);
            }
            return list;
        }
    }
}
