/*
 * Keeps one shared BIServiceContext that logs on to the BI SAW session web services, keeps each
 * BIModel's session id and cookies current, and lists a model's folder into BICollection.
 * CreateSessionId is the central path: it checks the configured refresh interval, tests the old
 * session with IsSessionAlive, builds a cookie container through Cookie_Container and
 * DuplicateCookieChecker, and logs on or impersonates. It then copies the new session up to a
 * matching connection ancestor and down through that ancestor's children. CheckBISession renews
 * sessions this way and then probes the folder, and AddToCollection fetches sub-items through the
 * 10G, 11G or 12C query client chosen by Obiee_webservice_version. The three GetSubItemsParams
 * fields and the BIModel objects are mutable state that every call reads and writes.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Controls;

using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

using BusinessObjects.DSWS.Session;

#endregion

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        #region Fields
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance.
        /// </summary>
        private static BIServiceContext instance;
        #endregion

        #region Properties
        /// <summary>
        /// Lazily creates the single context on first access. The constructor is private, so this
        /// getter is the only way callers obtain an instance.
        /// </summary>
        public static BIServiceContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BIServiceContext();
                }
                return instance;
            }
        }
        /// <summary>
        /// Holds the most recent folder listing; AddToCollection replaces the whole collection
        /// rather than adding to it.
        /// </summary>
        public Selvivik.Entities.BIModelCollection BICollection
        {
            get { return _bICollection; }
            set
            {
                _bICollection = value;
            }
        }
        /// <summary>
        /// Lookup table filled by the constructor that links an item signature to a display type,
        /// icon, child flag and BIModelType.
        /// </summary>
        public List<Selvivik.Entities.BILookup> BiLookup { get { return _biLookup; } set { _biLookup = value; } }
       #endregion

        #region Private Variables
        /// <summary>
        /// Request options for the 10G getSubItems call, shared by AddToCollection and
        /// CheckBISession; folderPath is overwritten before each request, so this object always
        /// carries the folder of the latest call.
        /// </summary>
        private Selvivik.Data.Service_10G.GetSubItemsParams parameters_10G = new Selvivik.Data.Service_10G.GetSubItemsParams()
                                                                            {
                                                                                withAttributes = 0,
                                                                                includeACL = true,
                                                                                withAttributesMask = 1,
                                                                                withPermission = 1,
                                                                                withPermissionMask = 1
                                                                            };
        /// <summary>
        /// Same request options for the 11G client; folderPath is likewise set per call.
        /// </summary>
        private Selvivik.Data.Service_11G.GetSubItemsParams parameters_11G = new Selvivik.Data.Service_11G.GetSubItemsParams()
                                                                            {
                                                                                withAttributes = 0,
                                                                                includeACL = true,
                                                                                withAttributesMask = 1,
                                                                                withPermission = 1,
                                                                                withPermissionMask = 1
                                                                            };
        /// <summary>
        /// Same request options for the 12C client, which also serves every version other than
        /// Version5 and Version6 in the listing methods.
        /// </summary>
        private Selvivik.Data.Service_12C.GetSubItemsParams parameters_12C = new Selvivik.Data.Service_12C.GetSubItemsParams()
                                                                            {
                                                                                withAttributes = 0,
                                                                                includeACL = true,
                                                                                withAttributesMask = 1,
                                                                                withPermission = 1,
                                                                                withPermissionMask = 1

                                                                            };
        private Selvivik.Entities.BIModelCollection _bICollection = new Selvivik.Entities.BIModelCollection();
        private List<Selvivik.Entities.BILookup> _biLookup = new List<Selvivik.Entities.BILookup>();

        #endregion

        #region Constructor
        /// <summary>
        /// Private so that Instance controls creation; the lookup table is therefore filled exactly
        /// once, when the singleton is built.
        /// </summary>
        private BIServiceContext()
        {
            // The entry with an empty signature is the only one with HasChild set, and it maps to
            // Folder; the Image values are WPF pack paths of the form "/Assembly;component/path"
            // into the Selvivik.Controls resources.
            _biLookup.Add(new BILookup() { Signature = string.Empty, Type = "Folder", HasChild = true, Image="/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.Folder});
            _biLookup.Add(new BILookup() { Signature = "queryitem1", Type = "Report", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif",  ModelType = BIModelType.BIANALYSIS });
            // This dashboard entry also maps to BIModelType.Folder but has HasChild false, unlike
            // the generic folder entry above.
            _biLookup.Add(new BILookup() { Signature = "dashboarditem1", Type = "Folder", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",  ModelType = BIModelType.Folder });
            _biLookup.Add(new BILookup() { Signature = "dashboardpageitem1", Type = "Dashboard Page", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.BIPAGE });
            _biLookup.Add(new BILookup() { Signature = ".xdo", Type = "Published Report", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/PublishedReport.png", ModelType = BIModelType.BIPUBLISHREPORT });
            _biLookup.Add(new BILookup() { Signature = ".xdm", Type = "DataModel", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/datamodel.png", ModelType = BIModelType.BIDATAMODEL });
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Because the method is async void, it returns to the caller at the first await, and
        /// BICollection is assigned later on the continuation; callers cannot await completion or
        /// observe its errors.
        /// </summary>
        public async void AddToCollection(BIModel model)
        {
            try
            {
                // One fresh collection per call; the task returns it even when the service call
                // fails, so a failed listing still replaces BICollection with an empty collection.
                BIModelCollection collection = new BIModelCollection();
                // Version5 uses the 10G client, Version6 the 11G client, and every other value
                // falls through to the 12C client.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    // getSubItems is a blocking web-service call, so it runs on the thread pool
                    // and its result replaces BICollection once it finishes.
                    BICollection = await Task.Run(() =>
                    {
                        parameters_10G.folderPath = model.Folder;
                        try
                        {
                            // Uses the model's existing SessionId; the session must already be
                            // set, for example by CreateSessionId.
                            Selvivik.Data.Service_10G.ItemVecColPair returnVal = model.DsQueryServiceClient_10G.getSubItems(model.SessionId, model.Folder, parameters_10G);
                            Selvivik.Data.Service_10G.ItemCol itemCol = returnVal.first;
                            Selvivik.Data.Service_10G.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                            Selvivik.Data.Service_10G.ItemVec items = itemCol.items;
                            Selvivik.Data.Service_10G.ItemInfoVec itemInfos = itemInfoVecCol.items;
                            // The 10G path counts and converts the item vector (returnVal.first)
                            // through CreateUsingItems, while the 11G and 12C paths use the
                            // item-info vector.
                            int count = items.item.Count();
                            if (count > 0)
                            {
                                collection.AddRange(model.CreateUsingItems(items));
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and swallowed inside the task, so the outer
                            // catch only sees failures from outside the lambda.
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
                        }
                        return collection;
                    });
                }
                else if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    BICollection = await Task.Run(() =>
                    {
                        parameters_11G.folderPath = model.Folder;
                        try
                        {
                            Selvivik.Data.Service_11G.ItemVecColPair returnVal = model.DsQueryServiceClient_11G.getSubItems(model.SessionId, model.Folder, parameters_11G);
                            Selvivik.Data.Service_11G.ItemCol itemCol = returnVal.first;

                            Selvivik.Data.Service_11G.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                            Selvivik.Data.Service_11G.ItemVec items = itemCol.items;
                            Selvivik.Data.Service_11G.ItemInfoVec itemInfos = itemInfoVecCol.items;

                            // Here the item-info vector from returnVal.second decides the count
                            // and is converted with CreateUsingItemsInfo; a count of 0 leaves the
                            // collection empty.
                            int count = itemInfos.itemInfo.Count();
                            if (count > 0)
                            {
                                collection.AddRange(model.CreateUsingItemsInfo(itemInfos));
                            }
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
                        }
                        return collection;
                    });
                }
                else
                {
                    BICollection = await Task.Run(() =>
                   {
                       parameters_12C.folderPath = model.Folder;
                       try
                       {
                           Selvivik.Data.Service_12C.ItemVecColPair returnVal = model.DsQueryServiceClient_12C.getSubItems(model.SessionId, model.Folder, parameters_12C);
                           Selvivik.Data.Service_12C.ItemCol itemCol = returnVal.first;

                           Selvivik.Data.Service_12C.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                           Selvivik.Data.Service_12C.ItemVec items = itemCol.items;
                           Selvivik.Data.Service_12C.ItemInfoVec itemInfos = itemInfoVecCol.items;

                           int count = itemInfos.itemInfo.Count();
                           if (count > 0)
                           {
                               collection.AddRange(model.CreateUsingItemsInfo(itemInfos));
                           }
                       }
                       catch (Exception ex)
                       {
                           Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
                       }
                       return collection;
                   });
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the task bodies, such as a null model, and logs both
                // the message and the full exception.
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Returns true if at least one model ends the loop with a live session and no exception
        /// escapes the loop; an empty list returns false. For example, with two models where only
        /// the second can log on, the result is still true.
        /// </summary>
        public async Task<bool> CheckBISession(List<BIModel> biModels)
        {
            bool isAlive = false;
            try
            {
                foreach (Selvivik.Entities.BIModel model in biModels)
                {
                    // A dead session has its id, cookies and wSession cleared before the new
                    // logon, so CreateSessionId sees an empty SessionId and builds a fresh one.
                    if (!IsSessionAlive(model))
                    {
                        model.SessionId = string.Empty;
                        model.Cookie = null;
                        model.Additional_cookie = null;
                        model.wSession = null;
                        // CreateSessionId blocks on network calls, so it runs on the thread pool;
                        // it returns an empty string when session checking is disabled or logon
                        // fails.
                        model.SessionId = await Task.Run(() => CreateSessionId(model));
                    }
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Checked again after the logon so that isAlive reflects the new session
                        // rather than the old one.
                        if (IsSessionAlive(model))
                        {
                            // The folder listing acts as a probe of the renewed session: its
                            // result stays local, and any exception it throws is only logged.
                            try
                            {
                                BIModelCollection collection = new BIModelCollection();
                                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                                {
                                    await Task.Run(() =>
                                    {
                                        parameters_10G.folderPath = model.Folder;
                                        Selvivik.Data.Service_10G.ItemVecColPair returnVal = model.DsQueryServiceClient_10G.getSubItems(model.SessionId, model.Folder, parameters_10G);
                                        Selvivik.Data.Service_10G.ItemCol itemCol = returnVal.first;
                                        Selvivik.Data.Service_10G.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                                        Selvivik.Data.Service_10G.ItemVec items = itemCol.items;
                                        Selvivik.Data.Service_10G.ItemInfoVec itemInfos = itemInfoVecCol.items;
                                        // Unlike AddToCollection, this path uses Length on the
                                        // item array directly.
                                        int count = items.item.Length;
                                        if (count > 0)
                                        {
                                            collection.AddRange(model.CreateUsingItems(items));
                                        }
                                    });
                                }
                                else if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                                {
                                    await Task.Run(() =>
                                    {
                                        parameters_11G.folderPath = model.Folder;
                                        Selvivik.Data.Service_11G.ItemVecColPair returnVal = model.DsQueryServiceClient_11G.getSubItems(model.SessionId, model.Folder, parameters_11G);
                                        Selvivik.Data.Service_11G.ItemCol itemCol = returnVal.first;

                                        Selvivik.Data.Service_11G.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                                        Selvivik.Data.Service_11G.ItemVec items = itemCol.items;
                                        Selvivik.Data.Service_11G.ItemInfoVec itemInfos = itemInfoVecCol.items;

                                        int count = itemInfos.itemInfo.Count();
                                        if (count > 0)
                                        {
                                            collection.AddRange(model.CreateUsingItemsInfo(itemInfos));
                                        }
                                    });
                                }
                                else
                                {
                                    await Task.Run(() =>
                                    {
                                        parameters_12C.folderPath = model.Folder;
                                        Selvivik.Data.Service_12C.ItemVecColPair returnVal = model.DsQueryServiceClient_12C.getSubItems(model.SessionId, model.Folder, parameters_12C);
                                        Selvivik.Data.Service_12C.ItemCol itemCol = returnVal.first;

                                        Selvivik.Data.Service_12C.ItemInfoVecCol itemInfoVecCol = returnVal.second;
                                        Selvivik.Data.Service_12C.ItemVec items = itemCol.items;
                                        Selvivik.Data.Service_12C.ItemInfoVec itemInfos = itemInfoVecCol.items;

                                        int count = itemInfos.itemInfo.Count();
                                        if (count > 0)
                                        {
                                            collection.AddRange(model.CreateUsingItemsInfo(itemInfos));
                                        }
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
                            }
                            // Reached whether or not the folder listing threw, as long as the
                            // session was reported alive.
                            isAlive = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception that escapes the per-model handling aborts the loop and forces a
                // false result, even if earlier models were alive.
                isAlive = false;
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, ex.Message);
            }
            return isAlive;
        }
        /// <summary>
        /// Returns the model's session id, creating one through the SAW session service when
        /// needed, and shares it with related models; it returns an empty string when
        /// CheckOBIEESession is not true or any step throws.
        /// </summary>
        public string CreateSessionId(BIModel model)
        {
            string str = string.Empty;
            try
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);

                bool isCheckSession = false;
                // Reads the CheckOBIEESession setting; a value that does not parse as a boolean
                // leaves isCheckSession false, and the method then returns an empty string without
                // touching the model.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out isCheckSession);
                if (isCheckSession)
                {
                    int time_in_seconds = 0;
                    // CookieSessionRefreshInterval is in seconds.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out time_in_seconds);
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Example: with an interval of 600 and a session created at 10:00:00, the
                        // check runs at or after 10:10:00. Before that, the existing id is reused
                        // without any liveness call.
                        if (model.CookieSession_CreatedTime.AddSeconds(time_in_seconds) <= DateTime.Now)
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval"));
                            if (!IsSessionAlive(model))
                            {
                                // Logs off the dead session before clearing its id, cookies and
                                // wSession, which forces the logon branch below.
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format("OBIEE Session exists but expired(refresh interval).Generating OBIEE Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            else
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval but session is alive"));
                            }
                            // The timestamp is reset whether the session was alive or not, so the
                            // next liveness check waits a full interval again.
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                    // Reached with an empty id either because the model never had one or because
                    // the refresh check above cleared it.
                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        string url = model.Url.Split('?').FirstOrDefault();

                        // These ServicePointManager settings are process-wide, so they affect
                        // every HttpWebRequest in the application, not just this logon.
                        System.Net.ServicePointManager.Expect100Continue = false;
                        ServicePointManager.DefaultConnectionLimit = 48;
                        // Certificates are accepted only when the SSL policy check reports no
                        // errors.
                        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                        // Enables TLS 1.0, 1.1 and 1.2 for outgoing connections.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        int maxServicePointIdleTime = 100;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                        // The setting is in seconds and the property in milliseconds; for example
                        // a value of 100 gives 100000 ms.
                        ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                        // The login status is computed once and passed to the SiteMinder and
                        // Selenium cookie builders below.
                        bool isCheckLoginStatus = CheckLoginStatus(model);
                        // Only Version5 uses the 10G session service; Version6 and any other value
                        // use the 12C service.
                        if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                        {
                            Selvivik.Data.Service_10G.SAWSessionService service = new Selvivik.Data.Service_10G.SAWSessionService(url);
                            service.AllowAutoRedirect = true;
                            // Each connection type first fills the model's cookies through
                            // Cookie_Container, then DuplicateCookieChecker turns
                            // model.Additional_cookie into the container sent with the logon;
                            // other connection types leave the service's CookieContainer unset.
                            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                            {
                                Cookie_Container.CreateSiteMinderCookie(model, isCheckLoginStatus);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(model);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM2)
                            {
                                double result_seleni = 0;
                                Cookie_Container.CheckSeleniumConnection(model, ref result_seleni, isCheckLoginStatus);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);

                            }
                            // A plain logon runs when impersonation is off or act-as is on;
                            // impersonate runs only when IsImpersonate is set and IsActAs is not.
                            if (!model.IsImpersonate || model.IsActAs)
                            {
                                str = service.logon(model.UserName, model.Password);
                            }
                            else if (model.IsImpersonate)
                            {
                                str = service.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                            }
                        }
                        else
                        {
                            // Same cookie and logon sequence as the 10G branch, using the 12C
                            // session service.
                            Selvivik.Data.Service_12C.SAWSessionService service = new Selvivik.Data.Service_12C.SAWSessionService(url);
                            service.AllowAutoRedirect = true;
                            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                            {
                                Cookie_Container.CreateSiteMinderCookie(model, isCheckLoginStatus);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(model);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM2)
                            {
                                double result_seleni = 0;
                                Cookie_Container.CheckSeleniumConnection(model, ref result_seleni, isCheckLoginStatus);
                                service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);

                            }
                            if (!model.IsImpersonate || model.IsActAs)
                            {
                                str = service.logon(model.UserName, model.Password);
                            }
                            else if (model.IsImpersonate)
                            {
                                str = service.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                            }
                        }
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                        // Stamps the creation time that the refresh interval and the parent and
                        // child propagation both compare against.
                        model.CookieSession_CreatedTime = DateTime.Now;
                        model.SessionId = str;
                    }
                    // Propagation runs whenever the model has an id, whether it was reused or just
                    // created.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        str = model.SessionId;
                        BIModel temp = model;
                        BIModel temp_parent = model;
                        // Walks up the parents to the nearest ancestor that has the same Mapping
                        // and is a connection-type node; if none exists, temp_parent stays the
                        // model itself.
                        while (temp.Parent != null)
                        {
                            if (temp.Parent.Mapping == model.Mapping && temp.Parent.ModelType == BIModelType.BICONNECTIONTYPE)
                            {
                                // The ancestor takes the session only if its own timestamp is not
                                // newer than the node directly below it, so a fresher session on
                                // the ancestor is kept.
                                if (temp.Parent.CookieSession_CreatedTime <= temp.CookieSession_CreatedTime)
                                {
                                    temp.Parent.Additional_cookie = model.Additional_cookie;
                                    temp.Parent.Cookie = model.Cookie;
                                    temp.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    temp.Parent.SessionId = model.SessionId;
                                    temp.Parent.wSession = model.wSession;
                                }
                                // Propagation stops at the first matching ancestor; higher
                                // ancestors are not updated.
                                temp_parent = temp.Parent;
                                break;
                            }
                            else
                            {
                                temp = temp.Parent;

                            }
                        }
                        // Pushes the session down from the matching ancestor, or from the model
                        // itself if none matched, to every descendant with an older timestamp.
                        if (temp_parent.Children != null)
                        {
                            ChildRecursive(temp_parent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                // Any failure, including a missing config key or a logon error, yields an empty
                // id; the model may already have had its old session cleared by then.
                str = string.Empty;
            }
            return str;
        }
        /// <summary>
        /// Depth-first copy of the parent's session id, cookies, wSession and timestamp into
        /// descendants; null entries in a Children list are skipped.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel model in parent.Children)
            {
                if (model != null)
                {
                    // Strictly older only: a child stamped 10:00 under a parent stamped 10:05 is
                    // updated to 10:05, while a child already at 10:05 keeps its values.
                    if (model.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        model.Additional_cookie = parent.Additional_cookie;
                        model.Cookie = parent.Cookie;
                        model.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        model.SessionId = parent.SessionId;
                        model.wSession = parent.wSession;
                    }
                    // Recurses into every non-null child, whether or not it was updated, so older
                    // grandchildren under a current child still get the session.
                    ChildRecursive(model);
                }
            }
        }
        /// <summary>
        /// Builds the start URL for a connection: "?Dashboard" normally and "?BIEEHome" for act-as
        /// or impersonation. For 12C models, credentials are appended as query parameters unless
        /// onlyurl is true.
        /// </summary>
        public static string GetRootUrl(BIModel userdata, bool onlyurl = false)
        {
            string root_url = string.Empty;
            // Only a Selenium connection with custom credentials uses Additional_url as its base;
            // all other models use Url.
            if (!(userdata.IsSeleniumConnection && userdata.UseCustomCredentials))
            {
                root_url = userdata.Url.Split('?').FirstOrDefault() + "?Dashboard";
                if (userdata.IsActAs || userdata.IsImpersonate)
                {
                    root_url = userdata.Url.Split('?').FirstOrDefault() + "?BIEEHome";
                }
            }
            else
            {
                root_url = userdata.Additional_url.Split('?').FirstOrDefault() + "?Dashboard";
                if (userdata.IsActAs || userdata.IsImpersonate)
                {
                    // Even in the custom-credentials case, act-as and impersonation build on Url,
                    // not Additional_url.
                    root_url = userdata.Url.Split('?').FirstOrDefault() + "?BIEEHome";
                }
            }
            // Version-dependent credentials are added only for Twelve_C models; other versions get
            // the bare page URL.
            if (!onlyurl && userdata.ModelVersion == BIModelVersion.Twelve_C)
            {
                if (userdata.IsImpersonate)
                {
                    // Impersonation is checked before act-as, so a model with both flags gets the
                    // Impersonate parameter. Values are trimmed and escaped; for example "a b"
                    // becomes "a%20b".
                    root_url += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(userdata.ImpersonateUserName.Trim());
                }
                else if (userdata.IsActAs)
                {
                    // Act-as sends the target user in the RUNAS parameter alongside the logon
                    // credentials.
                    root_url += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim()) + "&RUNAS=" + Uri.EscapeDataString(userdata.ActAsUserName.Trim());
                }
                else
                {
                    root_url += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim());
                }
            }

            return root_url;
        }
        /// <summary>
        /// Chooses the cookie container for a logon. With no Additional_cookie it returns an empty
        /// container; with duplicate checking disabled it returns model.Additional_cookie itself;
        /// otherwise it builds a copy that keeps only the first cookie for each name listed in
        /// SkipDuplicateCookie.
        /// </summary>
        private static CookieContainer DuplicateCookieChecker(BIModel model)
        {
            bool IncludeDuplicateCookieCheckWebService = false;
            // A missing IncludeDuplicateCookieCheckWebService or SkipDuplicateCookie key makes
            // ToString throw here, and the exception reaches the calling logon's catch block.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out IncludeDuplicateCookieCheckWebService);
            // Upper-cased once so the name checks below are case-insensitive.
            string SkipDuplicateCookie = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
            CookieContainer cNew = new CookieContainer();
            if (model.Additional_cookie != null)
            {
                if (IncludeDuplicateCookieCheckWebService)
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Duplicate Cookies may exist while using webserver");
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Attempting to relogin by removing duplicate Cookies in webserver");
                    bool ismodifiedCookie = false;
                    // Reads the container's non-public m_domainTable field through reflection and
                    // treats it as a Hashtable keyed by domain; each value has a Values property
                    // that yields CookieCollections.
                    Hashtable table = (Hashtable)model.Additional_cookie.GetType().InvokeMember("m_domainTable",
                        BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, model.Additional_cookie, new object[] { });
                    List<Uri> localuris = new List<Uri>();
                    List<string> CookieNamelists = new List<string>();
                    foreach (var pathList in table.Keys)
                    {
                        var pathValues = table[pathList];
                        foreach (CookieCollection cookies in (ICollection)pathValues.GetType().GetProperty("Values").GetGetMethod().Invoke(pathValues, null))
                        {
                            foreach (Cookie cookie in cookies)
                            {
                                // This is a substring test against the whole setting string, not a
                                // list match. With a setting of "AUTH,TOKEN", a cookie named "AUT"
                                // also counts as listed. Cookies whose names are not listed are
                                // copied every time they occur.
                                if (!SkipDuplicateCookie.ToUpper().Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    cNew.Add(cookie);
                                    CookieNamelists.Add(cookie.Name.ToUpper());
                                    ismodifiedCookie = true;
                                }
                                else
                                {
                                    // A listed name is copied only on its first occurrence. For
                                    // example, an "AUTH" cookie stored under two domains keeps
                                    // only the one found first in table order.
                                    if (!CookieNamelists.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        cNew.Add(cookie);
                                        CookieNamelists.Add(cookie.Name.ToUpper());
                                        ismodifiedCookie = true;
                                    }
                                }
                            }
                        }
                    }
                    // If nothing was copied, for example because the table was empty, the original
                    // container is used instead of an empty copy.
                    if (!ismodifiedCookie)
                    {
                        cNew = model.Additional_cookie;
                    }
                }
                else
                {
                    cNew = model.Additional_cookie;
                }
            }
            return cNew;
        }
        /// <summary>
        /// Variant of CreateSessionId that reports the exception text through exception_message. It
        /// always logs on when session checking is enabled and returns the new id without storing
        /// it in model.SessionId, updating the timestamp or propagating it to related models.
        /// </summary>
        public string CreateSessionId_Error(BIModel model, ref string exception_message)
        {
            string str = string.Empty;
            try
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);

                bool isCheckSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out isCheckSession);
                if (isCheckSession)
                {
                    int time_in_seconds = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out time_in_seconds);
                    // The refresh check only logs off and clears an expired session here; unlike
                    // CreateSessionId, a logon follows below even when the existing session is
                    // still valid.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        if (model.CookieSession_CreatedTime.AddSeconds(time_in_seconds) <= DateTime.Now)
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval"));
                            if (!IsSessionAlive(model))
                            {
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session exists but expired(refresh interval).Generating OBIEE Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            else
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval but session is alive"));
                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                    // Same process-wide connection, certificate and protocol settings as in
                    // CreateSessionId.
                    System.Net.ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                    bool isCheckLoginStatus = CheckLoginStatus(model);
                    if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        // As in CreateSessionId, only Version5 uses the 10G session service, and
                        // the URL is cut at the first '?'.
                        Selvivik.Data.Service_10G.SAWSessionService service = new Selvivik.Data.Service_10G.SAWSessionService(model.Url.Split('?').FirstOrDefault());
                        service.AllowAutoRedirect = true;
                        if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(model, isCheckLoginStatus);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            Cookie_Container.CreateBrowserBasedCookie(model);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM2)
                        {
                            double result_seleni = 0;
                            // This path calls a CheckSeleniumConnection overload with extra
                            // arguments that CreateSessionId does not pass.
                            Cookie_Container.CheckSeleniumConnection(model, false, ref result_seleni, isCheckLoginStatus, true);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);

                        }
                        if (!model.IsImpersonate || model.IsActAs)
                        {
                            str = service.logon(model.UserName, model.Password);
                        }
                        else if (model.IsImpersonate)
                        {
                            str = service.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                        }
                    }
                    else
                    {
                        Selvivik.Data.Service_12C.SAWSessionService service = new Selvivik.Data.Service_12C.SAWSessionService(model.Url.Split('?').FirstOrDefault());
                        service.AllowAutoRedirect = true;
                        if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(model, isCheckLoginStatus);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            Cookie_Container.CreateBrowserBasedCookie(model);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM2)
                        {
                            double result_seleni = 0;
                            // The 12C branch uses a different CheckSeleniumConnection overload
                            // from the 10G branch above.
                            Cookie_Container.CheckSeleniumConnection(model, ref result_seleni, isCheckLoginStatus, true);
                            service.CookieContainer = BIServiceContext.DuplicateCookieChecker(model);

                        }
                        if (!model.IsImpersonate || model.IsActAs)
                        {
                            str = service.logon(model.UserName, model.Password);
                        }
                        else if (model.IsImpersonate)
                        {
                            str = service.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                        }
                    }
                    // When CheckOBIEESession is not true, execution skips to this method's return
                    // with an empty string and exception_message unchanged.
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // exception_message is written only on failure; on success it keeps whatever value
                // the caller passed in.
                exception_message = ex.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                str = string.Empty;
            }
            return str;
        }
        #endregion
    }
}
