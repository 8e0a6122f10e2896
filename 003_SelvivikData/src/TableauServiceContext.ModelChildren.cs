/*
 * Loads the child nodes of one Tableau tree node (site-like nodes, folders or projects, workbooks,
 * views and dashboards) for one connection and user, using catalog data held in TreeModelData when
 * it has matching items and paged Tableau REST requests otherwise. The call first sets
 * process-wide ServicePointManager options and renews the model's session if it is no longer
 * alive. It then reads the per-type cache dictionary stored under "Id#ActualUserName", resolves
 * the Tableau user id, finds the catalog, and branches on the node type. Items newly loaded over
 * REST are merged into that dictionary by sap_item_CUID, the dictionary is written back, and
 * RaiseOnBICatalogSave announces them. Any exception is logged and swallowed, so callers receive
 * whatever list was built up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvivik.Entities;
using Selvivik.Common;
using System.Web;
using System.Web.Services.Protocols;
using Telerik.Windows.Controls;
using System.Net;
using System.Xml.Linq;
using Selvivik.Common.Logging;
using System.IO.Compression;
using System.IO;
using Devart.Data.Oracle;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Selvivik.Common.Helper;
using Selvivik.Common.Events;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using Selvivik.Common.Data;
using System.Data.Common;
using System.Data.Odbc;
using Selvivik.Common.Behaviors;

namespace Selvivik.Data
{
    public partial class TableauServiceContext 
    {
        #region Methods

        /// <summary>
        /// Returns the children of model, building them differently per ModelType. Site-like nodes
        /// yield root folders or projects, folders yield subprojects and workbooks, workbooks yield
        /// views, and views or dashboards yield worksheets. filterexpression is used by the project
        /// and workbook loaders and, for workbooks, as a view name filter. The result is never
        /// null; an empty list comes back for unhandled types or on early failure.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model, string filterexpression = "")
        {
            // The result list. Some branches replace it with a loader's list and others append to
            // it, so its contents depend on which branch ran last.
            List<BIModel> list = new List<BIModel>();
            string xml = string.Empty;
            // Starts empty so the per-type merges below still have a dictionary to write into when
            // no cache entry exists yet for this connection and user.
            Dictionary<BIModelType, List<BIModel>> dictBIModelCollection = new Dictionary<BIModelType, List<BIModel>>();

            try
            {
                // These ServicePointManager settings are static and process-wide, so they apply to
                // every later HttpWebRequest in the process, not only to the requests made here.
                // SecurityProtocol is assigned rather than OR-ed, which leaves TLS 1.2 as the only
                // enabled protocol. The certificate callback accepts a server certificate only
                // when there are no policy errors.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                // Int32.TryParse sets its out value to 0 when parsing fails, so the initial 100
                // does not survive a bad setting. The setting is in seconds: a value of 100 gives
                // an idle time of 100000 ms.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;


                //Time out in seconds
                int commonTimeOut = 0;
                // This is the per-request timeout in seconds, multiplied by 1000 where it is
                // applied. A value that does not parse leaves it at 0.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);

                // The session fields are reset and a new session id is stored on the model. Every
                // REST request below sends SessionId in the X-Tableau-auth header and uses
                // Additional_cookie as its cookie container, so both must be current before any
                // request is built.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionIdwithSite(model, false);
                }

                string actualPath = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                try
                {
                    // The cache key combines connection id and user name, e.g. "7#jsmith". If no
                    // entry exists yet, the lookup throws, the exception is logged, and the empty
                    // dictionary from above is kept; the write-back at the end then stores it
                    // under this key.
                    dictBIModelCollection = TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName];
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                // A connection (its node or a user of it), and the connection tree's Shared Folder of a
                // user, stand for the user's site (its projects), as a site node does.
                bool isSite = model.ModelType == BIModelType.TableauSite || model.ModelType == BIModelType.SharedFolder
                    || model.ModelType == BIModelType.User || model.ModelType == BIModelType.Connection;
                // Site-like nodes pass this test even with an empty Paths. Other types, including
                // Tableau_UserSite, need a non-empty Paths. Splitting an empty string on '|' gives
                // one empty segment, so the body runs once in that case.
                if (!String.IsNullOrEmpty(model.Paths) || isSite)
                {
                    // The body runs once per '|'-separated segment of Paths. The continue
                    // statements in the Most Viewed and workbook branches move on to the next
                    // segment.
                    foreach (var path in model.Paths.Split('|'))
                    {
                        if (model.ModelType == BIModelType.Tableau_UserSite)
                        {
                            // The user's sites replace the list here. They are merged into the
                            // TableauUser bucket only if their sap_item_CUID is not already
                            // present.
                            list = LoadTableauSites_MyFolders(model, commonTimeOut);

                            try
                            {
                                List<BIModel> collection = new List<BIModel>();
                                // Unlike the other buckets, a missing TableauUser bucket is not
                                // created: the KeyNotFoundException jumps to the catch, and the
                                // merge is skipped while the loaded list is still returned.
                                collection = dictBIModelCollection[BIModelType.TableauUser];
                                foreach (var mr in list)
                                {
                                    if (collection.Where(r => r.sap_item_CUID == mr.sap_item_CUID).FirstOrDefault() == null)
                                    {
                                        collection.Add(mr);
                                    }
                                }
                                dictBIModelCollection[BIModelType.TableauUser] = collection;
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else
                        {
                            string actualPath2 = string.Empty;
                            string userId = model.Tab_UserId;
                            // The Tableau user id is looked up only when the model does not carry
                            // one. The users endpoint is paged, and the entry whose name matches
                            // the user is picked.
                            if (string.IsNullOrEmpty(userId))
                            {
                                List<BIModel> result1 = new List<BIModel>();
                                int pageSize = 1000;
                                // A setting that does not parse sets pageSize to 0 rather than
                                // keeping 1000. With 0, the j * pageSize test below never stops
                                // the loop, and it ends only on an empty page or on reaching
                                // maxLoopCount.
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);

                                int maxLoopCount = 0;
                                // The TableauPageCount setting caps the number of page requests.
                                // If it is 0 or does not parse, no request is made and userId
                                // stays empty.
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out maxLoopCount);

                                // Seeded with a value large enough to let the first page be
                                // requested before any real total is known.
                                int itemCount = 1000;

                                // Paging example with pageSize 1000 and a parsed total of 2500.
                                // Pages 1, 2 and 3 are requested; at j = 3 the test 2500 < 3000
                                // ends the loop.
                                for (int j = 0; j < maxLoopCount; j++)
                                {
                                    if (itemCount < j * pageSize)
                                        break;

                                    // The base URL is rebuilt on each pass, so the page parameters
                                    // are appended to a fresh string each time.
                                    actualPath2 = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                    if (isSite)
                                    {
                                        // Only a site node (or one standing for the site) gets the
                                        // users endpoint. For any other type, the request goes to
                                        // the bare base URL.
                                        actualPath2 = actualPath2 + "sites/" + model.SiteId + "/users?sort=name:desc&pageSize=" + pageSize + "&pageNumber=" + (j + 1);
                                    }

                                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + actualPath2);

                                    HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(actualPath2);
                                    try
                                    {
                                        string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                        // Enum.Parse throws for a missing or unknown name. The
                                        // exception is logged here and the request goes out with
                                        // no Credentials set. At most one of the three name
                                        // comparisons matches.
                                        NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                                        if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                        {
                                            loginRequest.Credentials = CredentialCache.DefaultCredentials;
                                        }
                                        if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                        {
                                            loginRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                        }
                                        if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                        {
                                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                            loginRequest.Credentials = new NetworkCredential(userName, password, domain);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Logger4Net.WriteException(e);
                                    }

                                    loginRequest.Method = "GET";
                                    loginRequest.Accept = "*/*";
                                    // The configured seconds are converted to milliseconds, e.g.
                                    // 30 becomes 30000.
                                    loginRequest.Timeout = commonTimeOut * 1000; //timeout is milliseconds
                                    loginRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                    //Default value is true, but we are making it false on purpose
                                    bool WebRequestAutoRedirect = false;
                                    // If the value does not parse, it stays false, so redirects
                                    // are not followed.
                                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out WebRequestAutoRedirect);
                                    // AllowAutoRedirect follows the parsed setting. The redirect
                                    // limit is read only when redirects are turned on.
                                    loginRequest.AllowAutoRedirect = WebRequestAutoRedirect;
                                    if (WebRequestAutoRedirect)
                                    {
                                        loginRequest.AllowAutoRedirect = WebRequestAutoRedirect;
                                        int MaxNoOfRedirects = 0;
                                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxNoOfRedirects);
                                        loginRequest.MaximumAutomaticRedirections = MaxNoOfRedirects;
                                    }

                                    //Default value is true, but we are making it false on purpose
                                    bool IncludeKeepAlive = false;
                                    // As with the redirect flag, a value that does not parse
                                    // leaves KeepAlive false.
                                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                                    loginRequest.KeepAlive = IncludeKeepAlive;
                                    loginRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                    // The same cookie container is shared by every request for
                                    // this model, so cookies set by the server carry over between
                                    // pages.
                                    loginRequest.CookieContainer = model.Additional_cookie;
                                    // A non-success status throws WebException and aborts the
                                    // whole call through the outer catch.
                                    String loginResult;
                                    // Both the response and the reader are disposed before the
                                    // body is parsed, so the connection is released even on a long
                                    // page loop.
                                    using (HttpWebResponse loginResponse = (HttpWebResponse)loginRequest.GetResponse())
                                    using (StreamReader loginReader = new StreamReader(loginResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                                    {
                                        loginResult = loginReader.ReadToEnd();
                                    }
                                    Logger4Net.Write(LogLevel.Verbose, loginResult);
                                    // The pagination count parsed from this page drives the stop
                                    // test at the top of the next pass.
                                    itemCount = ParseTableauPagination(loginResult);
                                    // The users page is parsed with an empty workbook id. An empty
                                    // page ends paging, which also guards against a total that is
                                    // larger than the data actually returned.
                                    List<BIModel> result2 = ParseTableauObjectsSites(loginResult, "");
                                    if (result2.Count <= 0)
                                        break;
                                    result1.AddRange(result2);
                                }
                                // The name match below compares against this context's
                                // ActualUserName, not model.ActualUserName, which is the name used
                                // for the cache key.
                                result1 = result1.OrderBy(r => r.Name).ToList();
                                // The name comparison ignores case by upper-casing both sides. If
                                // no user matches, the user id stays empty.
                                var models = result1.Where(r => r.Name.ToUpper() == ActualUserName.ToUpper()).FirstOrDefault();
                                userId = models?.sap_item_CUID;
                            }
                            BICatalog catalog = new BICatalog();
                            // Prefers a catalog already held for this connection and user. If there is
                            // none, the catalogs are loaded once and the lookup is retried.
                            catalog = TreeModelData.Instance.BICatalog_Collection.Where(r => r.BI_Conn_Id == model.Id && r.BI_USERNAME == model.ActualUserName).FirstOrDefault();
                            // Starts empty, so a failed catalog load leaves the branches below
                            // with no catalog items. Those branches then fall through to the REST
                            // loaders.
                            BIModelCollection collection = new BIModelCollection();
                            // If LoadBICatalogsByConnection throws, the exception is only logged;
                            // catalog may still be null afterwards.
                            try
                            {
                                if (catalog != null)
                                {
                                    collection = catalog.BI_Collection;
                                }
                                else
                                {
                                    TreeModelData.Instance.LoadBICatalogsByConnection(model);
                                    catalog = TreeModelData.Instance.BICatalog_Collection.Where(r => r.BI_Conn_Id == model.Id && r.BI_USERNAME == model.ActualUserName).FirstOrDefault();
                                    if (catalog != null)
                                        collection = catalog.BI_Collection;
                                }
                            }
                            catch(Exception exp)
                            {
                                Logger4Net.WriteException(exp);
                            }

                            // Site-like nodes get their root folders here, either from the catalog
                            // or, failing that, from the REST project loader.
                            if (isSite)
                            {
                                BIModelCollection myfolders = new BIModelCollection();
                                if (catalog != null)
                                {
                                    // Root folders are catalog folders with no parent. When they
                                    // exist, they are this node's children (with its connection,
                                    // user and site, each keeping its own project id and content
                                    // URL) and the REST load below is skipped.
                                    myfolders = new BIModelCollection(collection.ToList().Where(r => r.ModelType == BIModelType.Tableau_Folder && string.IsNullOrEmpty(r.Parent_Id)));
                                    // ToList copies only references, so these ForEach calls change
                                    // the catalog's own items. The cached folders therefore keep
                                    // the Paths, type and inherited fields set here.
                                    myfolders.ToList().ForEach(r => r.Paths = r.Name);
                                    myfolders.ToList().ForEach(f => f.sap_item_CUID = f.sap_item_CUID == null ? null : f.sap_item_CUID);
                                    myfolders.ToList().ForEach(f => f.ModelType = BIModelType.Tableau_Folder);
                                    myfolders.ToList().ForEach(f => f.Name = f.Name == null ? null : f.Name);
                                    // Inherit(model) runs between saving and restoring
                                    // tableau_content_url, so the folder keeps its own URL while
                                    // taking the connection, session and site from the parent
                                    // node.
                                    myfolders.ToList().ForEach(f => { string url = f.tableau_content_url; f.Inherit(model); f.Project_Id = f.sap_item_CUID; f.Tab_UserId = userId; f.tableau_content_url = url; });
                                    list.AddRange(myfolders);
                                }

                                // The REST path runs when there is no catalog or when the catalog
                                // holds no root folders for this site.
                                if (myfolders.Count <= 0)
                                {
                                    List<BIModel> result_sites = new List<BIModel>();
                                    // The returned list replaces the result. result_sites is
                                    // filled by reference with the site's projects, which are
                                    // merged into the TableauProject bucket further down.
                                    list = this.LoadTableauUser_AllProjects(model, filterexpression, commonTimeOut, userId, ref result_sites);

                                    try
                                    {
                                        List<BIModel> collection_user = new List<BIModel>();
                                        try
                                        {
                                            // A missing Tableau_Folder bucket is logged, and the
                                            // merge starts from a new empty list that is then
                                            // stored under that key.
                                            collection_user = dictBIModelCollection[BIModelType.Tableau_Folder];
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }

                                        // Entries named "Most Viewed" and "Favorites" are added
                                        // without the sap_item_CUID check that the other folders
                                        // get below.
                                        foreach (var mr in list.Where(r => r.Name == "Most Viewed" || r.Name == "Favorites"))
                                        {
                                            collection_user.Add(mr);
                                        }

                                        foreach (var mr in list.Where(r => r.Name != "Most Viewed" && r.Name != "Favorites"))
                                        {
                                            if (collection_user.Where(r => r.sap_item_CUID == mr.sap_item_CUID).FirstOrDefault() == null)
                                            {
                                                collection_user.Add(mr);
                                            }
                                        }

                                        dictBIModelCollection[BIModelType.Tableau_Folder] = collection_user;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }


                                    try
                                    {
                                        List<BIModel> collection_project = new List<BIModel>();
                                        try
                                        {
                                            collection_project = dictBIModelCollection[BIModelType.TableauProject];
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }
                                        // The same two names are left out of the project bucket,
                                        // so only real projects are merged there, deduplicated by
                                        // sap_item_CUID.
                                        foreach (var mr in result_sites.Where(r => r.Name != "Most Viewed" && r.Name != "Favorites"))
                                        {
                                            if (collection_project.Where(r => r.sap_item_CUID == mr.sap_item_CUID).FirstOrDefault() == null)
                                            {
                                                collection_project.Add(mr);
                                            }
                                        }

                                        dictBIModelCollection[BIModelType.TableauProject] = collection_project;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }

                                    try
                                    {
                                        // The dictionary is written back before the event is
                                        // raised, so handlers that read the cache see the merged
                                        // buckets.
                                        TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictBIModelCollection;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }

                                    // The event is raised only on this REST path, not when folders
                                    // came from the catalog. Data carries the freshly loaded list
                                    // and Tag carries the parent node.
                                    Selvivik.Common.Events.EventsHandler.RaiseOnBICatalogSave(model, new Selvivik.Common.Events.CommonEventArgs { Tag = model, Data = list });
                                }

                            }
                            // A folder node yields its subprojects and workbooks. The special
                            // "Most Viewed" folder instead yields the user's most viewed items.
                            if (model.ModelType == BIModelType.Tableau_Folder)
                            {
                                List<BIModel> result_workbooks = new List<BIModel>();
                                List<BIModel> result_views = new List<BIModel>();
                                // The name is compared case-insensitively by upper-casing it, so
                                // "Most Viewed" and "most viewed" both take this path.
                                if (model.Name.ToUpper() == "MOST VIEWED")
                                {                                    
                                    // The result list is replaced with the loaded items. They are
                                    // merged into the TableauView bucket by sap_item_CUID.
                                    list = this.LoadTableauMostViewed_Items(model, commonTimeOut, userId);
                                    try
                                    {
                                        List<BIModel> collection_views = new List<BIModel>();
                                        try
                                        {
                                            collection_views = dictBIModelCollection[BIModelType.TableauView];
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }
                                        foreach (var mr in list)
                                        {
                                            if (collection_views.Where(r => r.sap_item_CUID == mr.sap_item_CUID).FirstOrDefault() == null)
                                            {
                                                collection_views.Add(mr);
                                            }
                                        }

                                        dictBIModelCollection[BIModelType.TableauView] = collection_views;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                    // This skips the catalog and workbook steps for this segment.
                                    // The cache write-back after the loop still runs.
                                    continue;
                                }


                                BIModelCollection collection_workbooks = new BIModelCollection();
                                if (catalog != null)
                                {
                                    // Child projects of this folder come from the catalog by
                                    // Parent_Id and are turned into folder nodes. The ForEach
                                    // calls change the catalog's own items, not copies; the
                                    // folder type is set only on each node's own copy below, so
                                    // the catalog items stay projects.
                                    BIModelCollection collection_folders = new BIModelCollection(collection.ToList<BIModel>().Where<BIModel>(r => r.ModelType == BIModelType.TableauProject && r.Parent_Id == model.Project_Id));
                                    collection_folders.ToList<BIModel>().ForEach(r => r.Paths = model.Paths + "|" + r.Name);
                                    collection_folders.ToList<BIModel>().ForEach(f => f.Tag = "project");
                                    collection_folders.ToList<BIModel>().ForEach(f => f.Name = f.Name == null ? null : f.Name);

                                    foreach (BIModel item in collection_folders)
                                    {
                                        // actualPath2 is still empty here unless the user lookup
                                        // above set it. It is handed to the conversion as is.
                                        BIModel biModel = ConvertItemInfoToBIModel(actualPath2, item);
                                        if (biModel != null)
                                        {
                                            biModel.Inherit(model);
                                            // Parent is set through the application dispatcher,
                                            // while the other fields are set directly on this
                                            // thread.
                                            ApplicationDispatcher.Instance.Dispatch(() => biModel.Parent = model);
                                            biModel.Tab_UserId = userId;
                                            biModel.SiteId = model.SiteId;
                                            biModel.Project_Id = item.sap_item_CUID;
                                            biModel.Paths = model.Paths + "/" + biModel.Name;
                                            // The child's content URL is built under the parent's:
                                            // a parent "Sales" with item URL "Q1" gives
                                            // "Sales/Q1".
                                            biModel.tableau_content_url = model.tableau_content_url + "/" + item.tableau_content_url;
                                            biModel.ModelType = BIModelType.Tableau_Folder;
                                            list.Add(biModel);
                                        }
                                    }

                                    // Workbooks are the catalog items of type TableauWorkbook
                                    // whose Parent_Id is this folder's Project_Id. The ForEach
                                    // calls that follow change those catalog items themselves.
                                    collection_workbooks = new BIModelCollection(collection.ToList<BIModel>().Where<BIModel>(r => r.ModelType == BIModelType.TableauWorkbook && r.Parent_Id == model.Project_Id));
                                    collection_workbooks.ToList<BIModel>().ForEach(r => r.Paths = model.Paths + "|" + r.Name);
                                    collection_workbooks.ToList<BIModel>().ForEach(f => f.Tag = "workbook");
                                    collection_workbooks.ToList<BIModel>().ForEach(f => f.Project_Id = model.Project_Id);
                                    collection_workbooks.ToList<BIModel>().ForEach(f => f.ModelType = BIModelType.TableauWorkbook);

                                    ParallelOptions parallelOptions = new ParallelOptions();
                                    parallelOptions.MaxDegreeOfParallelism = 500;
                                    // Conversions run in parallel, with up to 500 at once. List<T>
                                    // is not thread-safe, so each add is locked. As a result,
                                    // workbooks are appended in no fixed order after any folder
                                    // nodes already in the list.
                                    Parallel.ForEach(collection_workbooks, parallelOptions, workbook =>
                                    {
                                        BIModel biModel = ConvertItemInfoToBIModel(actualPath2, workbook);
                                        if (biModel != null)
                                        {
                                            biModel.Inherit(model);
                                            biModel.SiteId = model.SiteId;
                                            biModel.Project_Id = model.Project_Id;
                                            biModel.Paths = model.Paths + "/" + biModel.Name;
                                            biModel.ModelType = BIModelType.TableauWorkbook;
                                            lock (list)
                                            {
                                                list.Add(biModel);
                                            }
                                        }
                                    });
                                    Task.Delay(4000);
                                }


                                // The REST load runs when the catalog gave no workbooks for this
                                // project, including when there is no catalog. Folder nodes added
                                // from the catalog above stay in the list, and the loaded
                                // workbooks are appended after them.
                                if (collection_workbooks.Count <= 0)
                                {
                                    // result_views is passed in empty. result_workbooks is filled
                                    // by reference and merged into the TableauWorkbook bucket
                                    // below, while the returned list is what the caller sees.
                                    List<BIModel> workbooks = this.LoadTableau_AllWorkbooks(model, filterexpression, commonTimeOut, userId, result_views, ref result_workbooks);
                                    workbooks.ToList<BIModel>().ForEach(r => list.Add(r));

                                    try
                                    {
                                        List<BIModel> collection_workbook_items = new List<BIModel>();
                                        try
                                        {
                                            collection_workbook_items = dictBIModelCollection[BIModelType.TableauWorkbook];
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }

                                        foreach (var mr in result_workbooks)
                                        {
                                            if (collection_workbook_items.Where(r => r.sap_item_CUID == mr.sap_item_CUID).FirstOrDefault() == null)
                                            {
                                                collection_workbook_items.Add(mr);
                                            }
                                        }

                                        // Only workbooks with a sap_item_CUID not already in the
                                        // bucket are added, so repeated expansions do not grow the
                                        // bucket with the same workbook.
                                        dictBIModelCollection[BIModelType.TableauWorkbook] = collection_workbook_items;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }

                                    try
                                    {
                                        TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictBIModelCollection;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }

                                    // Data here is only the REST-loaded workbooks, not the catalog
                                    // folder nodes that may also be in the result list.
                                    Selvivik.Common.Events.EventsHandler.RaiseOnBICatalogSave(model, new Selvivik.Common.Events.CommonEventArgs { Tag = model, Data = workbooks });
                                }                                
                            }
                            else if (model.ModelType == BIModelType.TableauWorkbook)
                            {
                                // A workbook yields its views. With TableauGetAllViews on, the
                                // site's full view list is fetched once and reused from the
                                // parent's Additional_Children on later calls.
                                List<BIModel> Site_OBJECTS_views = new List<BIModel>();
                                actualPath2 = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                                bool getAllViews = false;
                                // A value that does not parse leaves getAllViews false, so only
                                // this workbook's views endpoint is used.
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauGetAllViews"].ToString(), out getAllViews);

                                // Reuse applies only when the parent already holds views. The list
                                // is then filtered to this workbook further down, without any
                                // request.
                                if (getAllViews && model.Parent != null && model.Parent.Additional_Children != null && model.Parent.Additional_Children.Count > 0)
                                {
                                    model.Parent.Additional_Children.ToList<BIModel>().ForEach(r => Site_OBJECTS_views.Add(r));
                                }
                                else
                                {
                                    Int32 pageSize = 1000;
                                    // As with users, a failed parse sets pageSize to 0 and
                                    // maxLoopCount to 0. A maxLoopCount of 0 means no views are
                                    // requested.
                                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);

                                    Int32 maxLoopCount = 0;
                                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out maxLoopCount);

                                    Int32 itemCount = 1000;
                                    for (Int32 j = 0; j < maxLoopCount; j++)
                                    {
                                        if (itemCount < j * pageSize)
                                            break;

                                        actualPath2 = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                        // The filter is inserted into the URL as given. For
                                        // example, "Sales,Costs" gives
                                        // filter=name:in:(Sales,Costs).
                                        if (string.IsNullOrEmpty(filterexpression))
                                        {
                                            if (getAllViews)
                                            {
                                                actualPath2 = actualPath2 + "sites/" + model.SiteId + "/views?includeUsageStatistics=true&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (j + 1);
                                            }
                                            else
                                            {
                                                actualPath2 = actualPath2 + "sites/" + model.SiteId + "/workbooks/" + model.Workbook_id + "/views?includeUsageStatistics=true&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (j + 1);
                                            }
                                        }
                                        else if (getAllViews)
                                        {
                                            actualPath2 = actualPath2 + "sites/" + model.SiteId + "/views?includeUsageStatistics=true&filter=name:in:(" + filterexpression + ")&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (j + 1);
                                        }
                                        else
                                        {
                                            actualPath2 = actualPath2 + "sites/" + model.SiteId + "/workbooks/" + model.Workbook_id + "/views?includeUsageStatistics=true&filter=name:in:(" + filterexpression + ")&sort=name:asc&pageSize=" + pageSize + "&pageNumber=" + (j + 1);
                                        }

                                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + actualPath2);
                                        HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(actualPath2);
                                        try
                                        {
                                            string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                            NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                                            if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                            {
                                                loginRequest.Credentials = CredentialCache.DefaultCredentials;
                                            }
                                            if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                            {
                                                loginRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                            }
                                            if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                            {
                                                string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                loginRequest.Credentials = new NetworkCredential(userName, password, domain);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }

                                        loginRequest.Method = "GET";
                                        loginRequest.Accept = "*/*";
                                        loginRequest.Timeout = commonTimeOut * 1000; //timeout is milliseconds
                                        loginRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                        //Default value is true, but we are making it false on purpose
                                        bool WebRequestAutoRedirect = false;
                                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out WebRequestAutoRedirect);
                                        loginRequest.AllowAutoRedirect = WebRequestAutoRedirect;
                                        if (WebRequestAutoRedirect)
                                        {
                                            loginRequest.AllowAutoRedirect = WebRequestAutoRedirect;
                                            int MaxNoOfRedirects = 0;
                                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxNoOfRedirects);

                                            loginRequest.MaximumAutomaticRedirections = MaxNoOfRedirects;
                                        }

                                        //Default value is true, but we are making it false on purpose
                                        bool IncludeKeepAlive = false;
                                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                                        loginRequest.KeepAlive = IncludeKeepAlive;
                                        loginRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                        loginRequest.CookieContainer = model.Additional_cookie;
                                        String loginResult;
                                        using (HttpWebResponse loginResponse = (HttpWebResponse)loginRequest.GetResponse())
                                        using (StreamReader loginReader = new StreamReader(loginResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                                        {
                                            loginResult = loginReader.ReadToEnd();
                                        }
                                        Logger4Net.Write(LogLevel.Verbose, loginResult);
                                        itemCount = ParseTableauPagination(loginResult);
                                        // This call passes the workbook's id, where the users
                                        // request passed an empty string.
                                        List<BIModel> Site_OBJECTS_view = ParseTableauObjectsSites(loginResult, model.Workbook_id);
                                        // Without getAllViews, the count of items on this page
                                        // replaces the pagination total. For example, with
                                        // pageSize 1000, a first page of 300 views sets itemCount
                                        // to 300, and the test 300 < 1000 on the next pass stops
                                        // paging.
                                        if (!getAllViews)
                                            itemCount = Site_OBJECTS_view.Count;

                                        if (Site_OBJECTS_view.Count <= 0)
                                            break;

                                        Site_OBJECTS_views.AddRange(Site_OBJECTS_view);
                                    }

                                    if (getAllViews)
                                    {
                                        BIModel parentModel = model;
                                        BIModel siteModel = model;
                                        // The site-wide view list is stored on each ancestor up to
                                        // the first TableauSite ancestor with the same Mapping, so
                                        // later workbook expansions anywhere under it can reuse
                                        // it. If no such site is found, siteModel stays this node.
                                        for (; parentModel.Parent != null; parentModel = parentModel.Parent)
                                        {
                                            parentModel.Parent.Additional_Children = new BIModelCollection(Site_OBJECTS_views);
                                            if (parentModel.Parent.Mapping == model.Mapping && parentModel.Parent.ModelType == BIModelType.TableauSite)
                                            {
                                                siteModel = parentModel.Parent;
                                                break;
                                            }
                                        }
                                        // ChildViewsRecursive is called only when the site node
                                        // has loaded children.
                                        if (siteModel.Children != null)
                                            ChildViewsRecursive(siteModel);
                                    }
                                }

                                // Only views whose Workbook_id matches this workbook are kept,
                                // which is needed when the list covers the whole site. They are
                                // sorted by name.
                                List<BIModel> project_objectsr = Site_OBJECTS_views.Where(r => r.Workbook_id == model.Workbook_id).ToList();
                                project_objectsr = project_objectsr.OrderBy(r => r.Name).ToList();
                                MenuItemCollection menu_collection = new MenuItemCollection();
                                if (project_objectsr.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => menu_collection.Clear());
                                }

                                foreach (BIModel item in project_objectsr)
                                {
                                    BIModel biModel = ConvertItemInfoToBIModel(actualPath2, item);
                                    if (biModel != null)
                                    {
                                        biModel.Inherit(model);
                                        ApplicationDispatcher.Instance.Dispatch(() => biModel.Parent = model);
                                        biModel.Tab_UserId = model.Tab_UserId;
                                        biModel.SiteId = model.SiteId;
                                        // The view's Workbook_id comes from the workbook node's
                                        // own sap_item_CUID, and its View_id comes from the view
                                        // item.
                                        biModel.Workbook_id = model.sap_item_CUID;
                                        biModel.Project_Id = model.Project_Id;
                                        biModel.Project_Name = model.Project_Name;
                                        biModel.View_id = item.sap_item_CUID;
                                        biModel.FromDashboard = true;
                                        biModel.Tab_Name = item.Tab_Name;
                                        biModel.Paths = model.Paths + "/" + biModel.Name;
                                        biModel.ModelType = BIModelType.TableauView;

                                        // The second "/"-separated segment of the workbook's
                                        // content URL is taken as the project name. For example,
                                        // "A/B/C" gives "B"; with fewer than two segments the name
                                        // stays empty.
                                        string[] tableau_content_url = model.tableau_content_url.Split(new string[] { "/" }, StringSplitOptions.None);
                                        string Bi_namespace_display = model.Bi_namespace_display;
                                        // A namespace of "Default", in any case and with
                                        // surrounding spaces, becomes empty. The URL then starts
                                        // with "/", as in "/B/viewurl".
                                        if (Bi_namespace_display.ToUpper().Trim() == "DEFAULT")
                                        {
                                            Bi_namespace_display = string.Empty;
                                        }
                                        string Project_name = string.Empty;
                                        for (int j = 0; j < tableau_content_url.Length; j++)
                                        {
                                            if (j == 1)
                                            {
                                                Project_name = tableau_content_url[j];
                                            }
                                        }
                                        biModel.tableau_content_url = Bi_namespace_display + "/" + Project_name + "/" + item.tableau_content_url;

                                        bool getWorksheets = false;
                                        // When this setting is on, worksheets are fetched for each
                                        // view as it is built. Each worksheet's Parent is set to
                                        // the new view node.
                                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauGetWorksheetForViewsIntially"].ToString(), out getWorksheets);
                                        if (getWorksheets)
                                        {
                                            List<BIModel> worksheets = this.RetrieveWorkSheets(biModel);
                                            worksheets = worksheets.OrderBy(r => r.Name).ToList();
                                            worksheets.ToList<BIModel>().ForEach(r => r.Parent = biModel);
                                        }
                                        list.Add(biModel);
                                    }
                                }
                                // This goes to the next Paths segment, skipping the dashboard and
                                // view branch.
                                continue;
                            }
                            else if (model.ModelType == BIModelType.Tableau_Dashboard || model.ModelType == BIModelType.TableauView)
                            {
                                // Views and dashboards yield their worksheets, which replace the
                                // list and are sorted by name.
                                list = this.RetrieveWorkSheets(model);
                                list = list.OrderBy(r => r.Name).ToList();
                            }
                        }
                    }
                }

                try
                {
                    // This final write-back also runs when nothing was merged. A failure here is
                    // only logged and does not affect the returned list.
                    TreeModelData.Instance.BI_Model_Collection_Data[model.Id + "#" + model.ActualUserName] = dictBIModelCollection;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including a WebException from a non-success
                // response, ends up here. The list is returned as far as it had been filled.
                Logger4Net.WriteException(ex);
            }

            return list;
        }
        #endregion
    }
}
