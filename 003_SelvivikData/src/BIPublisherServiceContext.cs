using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Web;
using System.Threading.Tasks;

using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Data.Helper;
using Selvivik.Common.Behaviors;

using Telerik.Windows.Controls;
using Selvivik.Data.BIP_Service;
using System.Net.Security;
using Selvivik.Data.BIP_ReportService;
using System.IO.Compression;

namespace Selvivik.Data
{
    /// <summary>
    /// Reached through the lazily created Instance, so every caller shares one BiLookup table and
    /// one BICollection.
    /// </summary>
    public class BIPublisherServiceContext
    {
        #region Constructor

        /// <summary>
        /// Backing field for Instance, filled on the first read; with the constructor private,
        /// Instance is the way to obtain the object.
        /// </summary>
        private static BIPublisherServiceContext instance;

        public static BIPublisherServiceContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BIPublisherServiceContext();
                }
                return instance;
            }
        }

        /// <summary>
        /// Type table read by ConvertItemInfoToBIModel and ProcessItem to give each catalog item
        /// its icon, display type, ModelType and whether it can expand; assigning a new list
        /// replaces the entries the constructor seeds.
        /// </summary>
        public List<BILookup> BiLookup
        {
            get
            {
                return _biLookup;
            }
            set
            {
                _biLookup = value;
            }
        }
        /// <summary>
        /// Holds the models passed to AddToCollection.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                return _bICollection;
            }
            set
            {
                _bICollection = value;
            }
        }
        private List<BILookup> _biLookup = new List<BILookup>();
        private BIModelCollection _bICollection = new BIModelCollection();

        /// <summary>
        /// Seeds BiLookup. Lookups take the first match, so order counts: an item of type report
        /// whose file name does not end in .xdo matches the second entry (folder icon,
        /// TABLE_FOLDER, no children), while .xdo files skip the type test and match the fifth
        /// entry by Signature.
        /// </summary>
        private BIPublisherServiceContext()
        {

            // Matched by type FOLDER, and also the entry used when the type lookup throws, for
            // example on an item with no type.
            _biLookup.Add(new BILookup() { Signature = "", Type = "FOLDER", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.TABLE_FOLDER });
            _biLookup.Add(new BILookup() { Signature = "", Type = "REPORT", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.TABLE_FOLDER });
            _biLookup.Add(new BILookup() { Signature = "dashboarditem1", Type = "Dashboard", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Dashboard.png", ModelType = BIModelType.Orcl_BI_Dashboard });
            _biLookup.Add(new BILookup() { Signature = "dashboardpageitem1", Type = "Dashboard Page", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.DashboardPage });
            _biLookup.Add(new BILookup() { Signature = ".xdo", Type = "REPORT", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/PublishedReport.png", ModelType = BIModelType.Orcl_BI_BI_Publisher_Report });
            _biLookup.Add(new BILookup() { Signature = ".xdm", Type = "DataModel", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/datamodel.png", ModelType = BIModelType.Orcl_BI_BI_Publisher_Data_Model});
        }

        #endregion

        #region Add To BI Models Collections

        /// <summary>
        /// Applies the shared connection settings only when the model has no session yet, then
        /// appends the model to BICollection either way; it opens no session itself.
        /// </summary>
        public async void AddToCollection(BIModel model)
        {
            if (string.IsNullOrEmpty(model.SessionId))
            {
                string desktopUrl = model.Url.Split('?').FirstOrDefault();

                // ServicePointManager settings are static and affect every HTTP connection in the
                // process: no wait for a 100-Continue reply before sending a request body, up to
                // 48 concurrent connections per host, and the TLS version left to the operating
                // system.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // The configured value is in seconds and is turned into milliseconds, e.g. 30
                // becomes 30000 ms before an idle pooled connection is closed.
                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

            }
            this.BICollection.Add(model);
        }

        /// <summary>
        /// Picks the cookie container to send with a proxy call. A null Additional_cookie gives a
        /// new empty container; with IncludeDuplicateCookieCheckWebService off, the model's own
        /// container object is returned; with it on, the cookies stored for model.Url are copied
        /// into a new container, leaving out each cookie whose upper-cased name occurs in the
        /// SkipDuplicateCookie setting.
        /// </summary>
        private static CookieContainer DuplicateCookieChecker(BIModel model)
        {
            bool includeDuplicateCookieCheckerWebSevice = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out includeDuplicateCookieCheckerWebSevice);
            // Upper-cased and trimmed once so the match below ignores case. Contains is a
            // substring test on the whole setting, so with a setting of ALPHA,BETA a cookie named
            // beta is dropped, and so is one named et.
            string skipCookie = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();



            CookieContainer finalSiteMinderCookie = new CookieContainer();


            if (model.Additional_cookie != null)
            {
                if (includeDuplicateCookieCheckerWebSevice)
                {
                    
                    Logger4Net.Write(LogLevel.Debug, "Duplicate Cookies may exist while using webserver");
                    Logger4Net.Write(LogLevel.Debug, "Attempting to relogin by removing duplicate Cookies in webserver");
                    bool cookieFound = false;

                    // GetCookies returns only cookies whose domain and path fit model.Url, so
                    // cookies held for other hosts are not copied into the new container.
                    foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Url)))
                    {
                        cookieFound = true;
                        if (!skipCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                        {
                            finalSiteMinderCookie.Add(cookie);
                        }
                    }
                    // No cookie applied to this URL: the original container is returned rather
                    // than an empty one.
                    if (!cookieFound)
                    {
                        finalSiteMinderCookie = model.Additional_cookie;
                    }
                }
                else
                {
                    finalSiteMinderCookie = model.Additional_cookie;
                }
            }
            return finalSiteMinderCookie;
        }

        /// <summary>
        /// Logs in afresh whenever CheckOBIEESession is true and returns the new session ID,
        /// without storing it on the model or reusing an existing one. With the setting false, or
        /// on any exception, it returns an empty string; on an exception the message is also
        /// written to exception_message.
        /// </summary>
        public string CreateSessionId_Error(BIModel model, ref string exception_message)
        {
            string sessionID = string.Empty;

            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);

                bool checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                if (checkSession)
                {

                    // Same process-wide connection settings as in AddToCollection, applied before
                    // the proxy is built.
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;


                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds





                    // A new proxy per call, so its cookie container and redirect setting apply to
                    // this login only.
                    BIP_Service.SecurityService srv_security = new BIP_Service.SecurityService(model.Url);
                    srv_security.AllowAutoRedirect = true;

                    // SiteMinder and Browser connections get no cookie container in this method;
                    // only the two Selenium types have cookies attached.
                    if ((model.BI_Conn_Type == BIConnectionType.SiteMinder) || (model.BI_Conn_Type == BIConnectionType.Browser))
                    {

                    }
                    else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                    {
                        double cookie_session_refresh_interval = 0;
                        // Runs before DuplicateCookieChecker, which reads model.Additional_cookie,
                        // so the cookies this check leaves on the model are the ones sent with the
                        // login.
                        Cookie_Container.CheckSeleniumConnection(model, true, ref cookie_session_refresh_interval, false, true, false);

                        CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);                          


                        srv_security.CookieContainer = finalSiteMinderCookie;
                    }

                    // Plain login unless impersonation is requested without act-as: IsImpersonate
                    // false gives login, IsImpersonate and IsActAs both true also give login, and
                    // only IsImpersonate true with IsActAs false calls impersonate for
                    // ImpersonateUserName.
                    if (!(model.IsImpersonate) || model.IsActAs)
                    {
                        sessionID = srv_security.login(model.UserName, model.Password);
                    }
                    else if (model.IsImpersonate)
                    {
                        sessionID = srv_security.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                    }
                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionID = string.Empty;
            }
            return sessionID;
        }

        /// <summary>
        /// Takes the same steps as CreateSessionId_Error, returning a new session ID or an empty
        /// string and filling exception_message on failure, with debug entries written on entry and
        /// exit.
        /// </summary>
        public string Create_WebApiSessionId(BIModel model, ref string exception_message)
        {
            Logger4Net.Write(LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} Method Entry:");

            string sessionID = string.Empty;

            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);

                bool checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                if (checkSession)
                {

                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;


                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds





                    BIP_Service.SecurityService srv_security = new BIP_Service.SecurityService(model.Url);
                    srv_security.AllowAutoRedirect = true;

                    if ((model.BI_Conn_Type == BIConnectionType.SiteMinder) || (model.BI_Conn_Type == BIConnectionType.Browser))
                    {

                    }
                    else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                    {
                        double cookie_session_refresh_interval = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref cookie_session_refresh_interval, false, true, false);

                        CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);                       

                        srv_security.CookieContainer = finalSiteMinderCookie;
                    }

                    if (!(model.IsImpersonate) || model.IsActAs)
                    {
                        sessionID = srv_security.login(model.UserName, model.Password);
                    }
                    else if (model.IsImpersonate)
                    {
                        sessionID = srv_security.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                    }
                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionID = string.Empty;
            }
            Logger4Net.Write(LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} Method Exit:");
            return sessionID;
        }

        /// <summary>
        /// Does not call the security service. For the two Selenium connection types it runs the
        /// cookie check and returns the marker text Success when the model then holds at least one
        /// cookie in Additional_cookie. Every other case, including other connection types and any
        /// exception, returns an empty string, so callers should test for non-empty rather than
        /// treat the result as a session ID.
        /// </summary>
        public string Create_SeleniumSession(BIModel model, ref string exception_message)
        {

            string sessionID = string.Empty;


            Logger4Net.Write(LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} Method Entry:");
            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Selenium Session for : " + model.ActualUserName);


                if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                {
                    double cookie_session_refresh_interval = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref cookie_session_refresh_interval, false, true, false);

                    // Count is the success test: a container left empty by the check counts as
                    // failure just like a null one.
                    if (model.Additional_cookie != null && model.Additional_cookie.Count > 0)
                    {

                        sessionID = "Success";

                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionID = string.Empty;
            }
            Logger4Net.Write(LogLevel.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} Method Exit:");
            return sessionID;
        }

        /// <summary>
        /// Opens or reuses a session for each model in order through CreateSessionId(model,
        /// timeout) and stores the result in SessionId, even when it is empty. The first empty
        /// result logs the 0xBIV365 message and stops the loop, leaving later models untouched; a
        /// null or empty list counts as success. When CheckOBIEESession is false, CreateSessionId
        /// returns an empty string, so a non-empty list then fails on its first model.
        /// </summary>
        public bool CheckBISessionNormal(List<BIModel> biModels, int timeout)
        {
            bool isSuccess = true;
            if (biModels == null || biModels.Count == 0)
            {
                return isSuccess;
            }

            foreach (BIModel user in biModels)
            {
                user.SessionId = CreateSessionId(user, timeout);
                if (string.IsNullOrEmpty(user.SessionId))
                {
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    isSuccess = false;
                    break;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Same loop as CheckBISessionNormal, but each CreateSessionId runs on the thread pool and
        /// is awaited before the next starts, so models are still handled one at a time. On the
        /// first failure, a client instance also shows a RadWindow alert owned by the main window.
        /// </summary>
        public async Task<bool> CheckBISession(List<BIModel> biModels)
        {
            bool isSuccess = true;
            if (biModels == null || biModels.Count == 0)
            {
                return isSuccess;
            }

            foreach (BIModel user in biModels)
            {
                // Dispatch the function onto the ThreadPool and await the result.
                user.SessionId = await Task.Run(() => CreateSessionId(user));
                // SessionId has already been overwritten with the result, so a failed model is
                // left with an empty ID.
                if (string.IsNullOrEmpty(user.SessionId))
                {
                    // Await resumes on the caller's synchronization context, so when this is
                    // called from the UI thread the alert window is created there; server
                    // instances skip the dialog and only log.
                    if (!(GlobalSharedData.Instance.IsServer))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());

                    isSuccess = false;
                    break;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Probes the session by listing the catalog root. Any exception, including the one
        /// GetSessionEnvironment throws for an empty SessionId, reports the session as dead. When a
        /// session ID is set, each call costs one request to the server.
        /// </summary>
        public bool IsSessionAlive(BIModel model)
        {
            bool isAlive = false;

            BIP_Service.CatalogContents contents;
            try
            {
                contents = GetSessionEnvironment(model);
                isAlive = true;
            }
            catch
            {
                isAlive = false;
            }

            return isAlive;
        }

        /// <summary>
        /// Lists the catalog root folder within the model's session and lets every exception reach
        /// the caller, which is what IsSessionAlive relies on. Cookies come from
        /// DuplicateCookieChecker for the SiteMinder, Browser and Selenium types, without first
        /// being refreshed through Cookie_Container; other connection types send none.
        /// </summary>
        public BIP_Service.CatalogContents GetSessionEnvironment(BIModel model)
        {
            string desktopUrl = model.Url.Split('?').FirstOrDefault();

            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            BIP_Service.CatalogContents contents = null;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            int maxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds

            BIP_Service.CatalogService srv_catalog = new BIP_Service.CatalogService(model.Url);
            srv_catalog.AllowAutoRedirect = true;

            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);   
                srv_catalog.CookieContainer = finalSiteMinderCookie;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);  

                srv_catalog.CookieContainer = finalSiteMinderCookie;
            }
            else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
            {
                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);   
                srv_catalog.CookieContainer = finalSiteMinderCookie;
            }

            // A missing session fails here, after the proxy is set up but before any request, so
            // IsSessionAlive reports false without contacting the server.
            if (string.IsNullOrEmpty(model.SessionId))
            {
                throw new Exception();
            }

            contents = srv_catalog.getFolderContentsInSession("/", model.SessionId);
            return contents;

        }

        /// <summary>
        /// Returns a usable session ID for the model, reusing its current one when possible, or an
        /// empty string when CheckOBIEESession is false or on any exception. An existing session
        /// older than CookieSessionRefreshInterval seconds is probed and, if dead, logged off and
        /// cleared; an empty SessionId then triggers a fresh login. A freshly obtained ID is only
        /// returned, not stored, so callers assign it themselves; an existing ID is also copied
        /// across the connection tree.
        /// </summary>
        public string CreateSessionId(BIModel model)
        {
            string sessionID = string.Empty;

            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);

                bool checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                if (checkSession)
                {

                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;


                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds





                    BIP_Service.SecurityService srv_security = new BIP_Service.SecurityService(model.Url);
                    srv_security.AllowAutoRedirect = true;

                    // Only a model that already has a session is checked for age; a model without
                    // one goes straight to the login below.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        int interval = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        // Example: with an interval of 300 and a session created 240 seconds ago,
                        // no probe is made; at 301 seconds IsSessionAlive is called. An interval
                        // of 0, which is also what a non-numeric setting parses to, makes every
                        // call probe.
                        if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                        {
                            if (!(IsSessionAlive(model)))
                            {
                                // Logoff leaves fresh empty cookie containers on the model; the
                                // lines after it null them instead. Clearing SessionId makes the
                                // login block below run on this same call.
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Logger4Net.Write(LogLevel.Debug, $"BIP Session exists but expired(refresh interval).Generating BIP Session for - Connection: {model.Name} - User: {model.ActualUserName}");

                            }
                            // Reset whether or not the probe succeeded, so a live session is not
                            // probed again until another full interval has passed.
                            model.CookieSession_CreatedTime = System.DateTime.Now;
                        }

                    }

                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        // As in CreateSessionId_Error, only the Selenium types get a cookie
                        // container on the login proxy.
                        if ((model.BI_Conn_Type == BIConnectionType.SiteMinder) || (model.BI_Conn_Type == BIConnectionType.Browser))
                        {
                        }
                        else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                        {
                            double cookie_session_refresh_interval = 0;
                            Cookie_Container.CheckSeleniumConnection(model, true, ref cookie_session_refresh_interval, false, false, false);



                            CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);                         
             

                            srv_security.CookieContainer = finalSiteMinderCookie;
                        }

                        // Same login-or-impersonate choice as in CreateSessionId_Error.
                        if (!(model.IsImpersonate) || model.IsActAs)
                        {
                            sessionID = srv_security.login(model.UserName, model.Password);
                        }
                        else if (model.IsImpersonate)
                        {
                            sessionID = srv_security.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                        }

                        // Stamped even when login returns an empty ID; this stamp is what the age
                        // test above and the tree copying below compare.
                        model.CookieSession_CreatedTime = DateTime.Now;
                        Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                    }

                    // Runs only for a session that already existed on entry and survived the age
                    // check, because a new login's result sits in sessionID while model.SessionId
                    // is still empty. It walks up Parent links to the first ancestor that is a
                    // Table_Connection with the same Mapping, and copies the session onto it when
                    // that ancestor's stamp is not later than the stamp of the node just below it
                    // on the path.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        sessionID = model.SessionId;
                        BIModel currentModel = model;
                        BIModel mainParent = model;

                        while (currentModel.Parent != null)
                        {
                            if (currentModel.Parent.Mapping == model.Mapping && currentModel.Parent.ModelType == BIModelType.Table_Connection)
                            {
                                if (currentModel.Parent.CookieSession_CreatedTime <= currentModel.CookieSession_CreatedTime)
                                {
                                    currentModel.Parent.Additional_cookie = model.Additional_cookie;
                                    currentModel.Parent.Cookie = model.Cookie;
                                    currentModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    currentModel.Parent.SessionId = model.SessionId;
                                    currentModel.Parent.wSession = model.wSession;
                                }
                                // Copying downward then starts from that ancestor, or from the
                                // model itself when no such ancestor exists.
                                mainParent = currentModel.Parent;
                                break;
                            }
                            currentModel = currentModel.Parent;
                        }
                        if (mainParent.Children != null)
                        {
                            // ChildRecursive spreads the starting node's session to each
                            // descendant with an older stamp.
                            ChildRecursive(mainParent);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(ex);
                sessionID = string.Empty;
            }
            return sessionID;

        }

        /// <summary>
        /// Takes the same steps as CreateSessionId(BIModel), including the age probe, the fresh
        /// login and the tree copying; CheckBISessionNormal calls this overload.
        /// </summary>
        public string CreateSessionId(BIModel model, int timeout)
        {
            string sessionID = string.Empty;

            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);

                bool checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                if (checkSession)
                {

                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;


                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds





                    BIP_Service.SecurityService srv_security = new BIP_Service.SecurityService(model.Url);
                    srv_security.AllowAutoRedirect = true;

                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        int interval = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                        {
                            if (!(IsSessionAlive(model)))
                            {
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Logger4Net.Write(LogLevel.Debug, $"BIP Session exists but expired(refresh interval).Generating BIP Session for - Connection: {model.Name} - User: {model.ActualUserName}");

                            }
                            model.CookieSession_CreatedTime = System.DateTime.Now;
                        }

                    }

                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        if ((model.BI_Conn_Type == BIConnectionType.SiteMinder) || (model.BI_Conn_Type == BIConnectionType.Browser))
                        {
                        }
                        else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                        {
                            double cookie_session_refresh_interval = 0;
                            Cookie_Container.CheckSeleniumConnection(model, true, ref cookie_session_refresh_interval, false, false, false);



                            CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);                           

                            srv_security.CookieContainer = finalSiteMinderCookie;
                        }

                        if (!(model.IsImpersonate) || model.IsActAs)
                        {
                            sessionID = srv_security.login(model.UserName, model.Password);
                        }
                        else if (model.IsImpersonate)
                        {
                            sessionID = srv_security.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                        }

                        model.CookieSession_CreatedTime = DateTime.Now;
                        Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                    }

                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        sessionID = model.SessionId;
                        BIModel currentModel = model;
                        BIModel mainParent = model;

                        while (currentModel.Parent != null)
                        {
                            if (currentModel.Parent.Mapping == model.Mapping && currentModel.Parent.ModelType == BIModelType.Table_Connection)
                            {
                                if (currentModel.Parent.CookieSession_CreatedTime <= currentModel.CookieSession_CreatedTime)
                                {
                                    currentModel.Parent.Additional_cookie = model.Additional_cookie;
                                    currentModel.Parent.Cookie = model.Cookie;
                                    currentModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    currentModel.Parent.SessionId = model.SessionId;
                                    currentModel.Parent.wSession = model.wSession;
                                }
                                mainParent = currentModel.Parent;
                                break;
                            }
                            currentModel = currentModel.Parent;
                        }
                        if (mainParent.Children != null)
                        {
                            ChildRecursive(mainParent);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(ex);
                sessionID = string.Empty;
            }
            return sessionID;

        }

        /// <summary>
        /// Depth-first copy of the parent's session, cookies, wSession and stamp onto each non-null
        /// child whose stamp is strictly older. It recurses into every non-null child whether or
        /// not that child was updated, so a newer child does not shield its own older descendants.
        /// Example: parent stamped at 12 s, child at 15 s, grandchild at 5 s: the child keeps its
        /// session, and the grandchild is compared with the child and receives the child's.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel model in parent.Children)
            {
                if (model != null)
                {
                    if (model.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        model.Additional_cookie = parent.Additional_cookie;
                        model.Cookie = parent.Cookie;
                        model.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        model.SessionId = parent.SessionId;
                        model.wSession = parent.wSession;
                    }
                    ChildRecursive(model);
                }
            }
        }
        #endregion

        #region  Get Catalog Methods

        /// <summary>
        /// Lists the catalog items under the model's Absolute_paths and returns them as new child
        /// models, without adding them to model.Children (GetChildren does that). The session is
        /// rebuilt first if IsSessionAlive fails. Cookies are refreshed through Cookie_Container,
        /// and the model's Additional_cookie is attached directly, without DuplicateCookieChecker.
        /// An exception anywhere ends the whole listing and returns the models gathered so far.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model)
        {
            List<BIModel> responseModels = new List<BIModel>();

            try
            {
                string desktopUrl = model.Url.Split('?').FirstOrDefault();
                if (!(IsSessionAlive(model)))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    // CreateSessionId returns an empty string when CheckOBIEESession is false or
                    // login fails; the listing below then runs with an empty session ID.
                    model.SessionId = CreateSessionId(model);
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds



                // A connection's user node has no path of its own: it stands for the catalog root.
                if (!string.IsNullOrEmpty(model.Absolute_paths) || model.ModelType == BIModelType.User)
                {
                    var paths = string.IsNullOrEmpty(model.Absolute_paths) ? "/" : model.Absolute_paths;
                    // Absolute_paths may hold several paths joined by '|'; each is listed with its
                    // own proxy and the items are appended in order, e.g. /Sales|/Finance gives
                    // two requests. desktopUrl drops any query string from model.Url.
                    foreach (var path in paths.Split('|'))
                    {
                        var path_i = path;
                        BIP_Service.CatalogService srv_catalog = new BIP_Service.CatalogService(desktopUrl);
                        srv_catalog.AllowAutoRedirect = true;

                        if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(model, true);
                            // The model's own container is attached here, so the
                            // SkipDuplicateCookie filtering of DuplicateCookieChecker does not
                            // apply in this method.
                            srv_catalog.CookieContainer = model.Additional_cookie;
                        }
                        else if (model.BI_Conn_Type == BIConnectionType.Browser)
                        {
                            Cookie_Container.CreateBrowserBasedCookie(model);
                            srv_catalog.CookieContainer = model.Additional_cookie;
                        }
                        else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                        {
                            double cookie_session_refresh_interval = 0;
                            Cookie_Container.CheckSeleniumConnection(model, ref cookie_session_refresh_interval, true, false, false);
                            srv_catalog.CookieContainer = model.Additional_cookie;
                        }

                        // A null catalogContents makes the loop below throw, which ends the
                        // listing through the outer catch.
                        var contents = srv_catalog.getFolderContentsInSession(path_i, model.SessionId);
                        var x = contents.catalogContents;

                        

                        foreach (BIP_Service.ItemData i in x)
                        {
                            // Types are compared in upper case and items of other types are
                            // skipped; an item with a null type throws, which ends the listing
                            // through the outer catch.
                            if (i.type.ToString().ToUpper() == "FOLDER" || i.type.ToString().ToUpper() == "OBJECT" || i.type.ToString().ToUpper() == "REPORT")
                            {
                                var biModel = this.ConvertItemInfoToBIModel(model, path_i, i);
                                if (biModel != null)
                                {
                                    biModel.Inherit(model);
                                    // Menu building is handed to ApplicationDispatcher instead of
                                    // running directly on the calling thread, after Inherit has
                                    // been applied to the node.
                                    ApplicationDispatcher.Instance.Dispatch(delegate
                                    {
                                        biModel.ContextMenuCollection = biModel.GetMenuItems(biModel, false);
                                        biModel.ContextMenuCollection_Group = biModel.GetMenuItemsGroup(biModel, false);
                                    });
                                    responseModels.Add(biModel);
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return responseModels;
        }

        /// <summary>
        /// Turns one ItemData into a BIModel using BiLookup, or returns null when no entry fits. A
        /// file name ending in .xdo (case-sensitive) picks the entry by Signature; any other item
        /// is matched on Type against its upper-cased type, and if that throws, for instance on a
        /// null type, the FOLDER entry is used. Example: an item of type OBJECT finds no entry
        /// whose Type is OBJECT, so null is returned and GetBIModelChildren skips it. An item that
        /// is not an ItemData makes the cast throw to the caller.
        /// </summary>
        private BIModel ConvertItemInfoToBIModel(BIModel model, string path, object item)
        {
            BIModel m = null;
            BILookup browseModel = null;
            bool isXDO = false;


            BIP_Service.ItemData temp_item = (BIP_Service.ItemData)item;
            if (temp_item != null && temp_item.type != null && Path.GetExtension(temp_item.fileName) == ".xdo")
            {
                isXDO = true;
            }

            try
            {
                if (isXDO)
                {
                    browseModel = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                }
                else
                {
                    browseModel = BiLookup.Where(l => l.Type.Equals(temp_item.type.ToUpper())).FirstOrDefault();
                }
            }
            catch
            {
                browseModel = BiLookup.Where(l => l.Type.Equals("FOLDER")).FirstOrDefault();
            }
            if (browseModel != null)
            {
                if (!String.IsNullOrEmpty(browseModel.Type))
                {
                    var temp = (BIP_Service.ItemData)item;
                    // Paths gets a leading slash added for display, while Absolute_paths keeps the
                    // server's path, which GetBIModelChildren and GetChildren list when this node
                    // is expanded.
                    m = new BIModel() { Name = temp.displayName, Image = browseModel.Image, Type = browseModel.Type, HasChildren = browseModel.HasChild, Paths = "/" + temp.absolutePath, Absolute_paths = temp.absolutePath, ModelType = browseModel.ModelType };


                    if (temp != null && temp.owner != null)
                    {
                        m.Owner = temp.owner;
                    }

                    m.CreatedDate = temp.creationDate;
                    m.ModifiedDate = temp.lastModified;
                    // AccessedDate repeats lastModified; the tooltip is built from the values just
                    // set, one per line.
                    m.AccessedDate = temp.lastModified;
                    m.ToolTip = "Owner: " + m.Owner + "\r\nCreated Date: " + m.CreatedDate.ToString() + "\r\nModified Date: " + m.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + m.AccessedDate.ToString();
                }
            }
            return m;
        }

        /// <summary>
        /// Works like ConvertItemInfoToBIModel but finishes the node itself: it applies Inherit,
        /// builds the menus through ApplicationDispatcher and appends the node to model.Children.
        /// When no lookup entry fits, it sets model.HasChildren to false, though GetChildren
        /// recomputes that flag from the Children count after each path.
        /// </summary>
        private void ProcessItem(BIModel model, string path, object item)
        {
            BILookup browseModel = null;
            bool isXDO = false;


            BIP_Service.ItemData temp_item = (BIP_Service.ItemData)item;
            if (temp_item != null && temp_item.type != null && Path.GetExtension(temp_item.fileName) == ".xdo")
            {
                isXDO = true;
            }

            try
            {
                if (isXDO)
                {
                    browseModel = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                }
                else
                {
                    browseModel = BiLookup.Where(l => l.Type.Equals(temp_item.type.ToUpper())).FirstOrDefault();
                }
            }
            catch
            {
                browseModel = BiLookup.Where(l => l.Type.Equals("FOLDER")).FirstOrDefault();
            }
            if (browseModel != null)
            {
                if (!String.IsNullOrEmpty(browseModel.Type))
                {
                    var temp = (BIP_Service.ItemData)item;
                    BIModel modelData = new BIModel() { Name = temp.displayName, Image = browseModel.Image, Type = browseModel.Type, HasChildren = browseModel.HasChild, Paths = "/" + temp.absolutePath, Absolute_paths = temp.absolutePath, ModelType = browseModel.ModelType };


                    if (temp != null && temp.owner != null)
                    {
                        modelData.Owner = temp.owner;
                    }

                    modelData.CreatedDate = temp.creationDate;
                    modelData.ModifiedDate = temp.lastModified;
                    modelData.AccessedDate = temp.lastModified;
                    modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString() + "\r\nModified Date: " + modelData.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + modelData.AccessedDate.ToString();


                    modelData.Inherit(model);

                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                        modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                    });

                    model.Children.Add(modelData);
                }
            }
            else
            {
                model.HasChildren = false;
            }
        }

        private BIModel ProcessAllItems(BIModel model, string path, object item)
        {
            BIModel biModel = new BIModel();
            return biModel;
        }

        /// <summary>
        /// Loads the catalog items under model.Absolute_paths into model.Children, appending to
        /// whatever the list already holds, since it is not cleared here. It uses model.Url as is,
        /// filters cookies through DuplicateCookieChecker, and gives each '|'-separated path its
        /// own try block, so one failing path is logged while the others still load. Nothing is
        /// listed when Absolute_paths is empty, user nodes included.
        /// </summary>
        public void GetChildren(BIModel model)
        {

            try
            {
                string desktopUrl = model.Url;

                // Same session rebuild as in GetBIModelChildren: on a failed probe the cookies are
                // dropped and the result of CreateSessionId, possibly empty, becomes the session
                // ID.
                if (!(IsSessionAlive(model)))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds



                if (!string.IsNullOrEmpty(model.Absolute_paths))
                {
                    var paths = model.Absolute_paths;
                    foreach (var path in paths.Split('|'))
                    {

                        try
                        {
                            string path_i = path;
                            BIP_Service.CatalogService srv_catalog = new BIP_Service.CatalogService(desktopUrl);
                            srv_catalog.AllowAutoRedirect = true;

                            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                            {
                                Cookie_Container.CreateSiteMinderCookie(model, true);

                                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);   

                                srv_catalog.CookieContainer = finalSiteMinderCookie;
                            }
                            else if (model.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(model);

                                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);   

                                srv_catalog.CookieContainer = finalSiteMinderCookie;
                            }
                            else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                            {
                                double cookie_session_refresh_interval = 0;
                                Cookie_Container.CheckSeleniumConnection(model, ref cookie_session_refresh_interval, true, false, false);


                                CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);   

                                srv_catalog.CookieContainer = finalSiteMinderCookie;
                            }

                            var contents = srv_catalog.getFolderContentsInSession(path_i, model.SessionId);
                            var x = contents.catalogContents;
                            foreach (BIP_Service.ItemData i in x)
                            {
                                if (i.type.ToString().ToUpper() == "FOLDER" || i.type.ToString().ToUpper() == "OBJECT" || i.type.ToString().ToUpper() == "REPORT")
                                {
                                    this.ProcessItem(model, path_i, i);
                                }
                            }
                            // Set from the running total after each path, so with two paths the
                            // flag reflects the children from both once the loop ends.
                            if (model.Children.Count > 0)
                            {
                                model.HasChildren = true;
                            }
                            else
                            {
                                model.HasChildren = false;
                            }
                        }
                        catch (Exception exe2)
                        {
                            Logger4Net.WriteException(exe2);
                        }

                    }
                }

            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
        }

        #endregion

        #region Get Reports

        /// <summary>
        /// Runs a report in the model's session and returns its bytes, or null when the run fails
        /// (the exception is logged). format picks the output type, Parameters carries prompt
        /// values, timeout is in seconds, and for DATA the CSV is parsed and rewritten with at most
        /// row_count rows.
        /// </summary>
        public byte[] GetReportDocumentData(BIModel model, string docpath, string format, string Parameters, int row_count, int timeout)
        {
            byte[] resultBytes = null;


            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            int maxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds
            try
            {
                if (row_count <= 0)
                {
                    // A row_count of zero or less takes the MaxRowsCount setting; int.TryParse
                    // leaves it at 0 when that setting is not a number.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }

                // Probed before the proxy is built, so a rebuilt session ID is the one sent with
                // runReportInSession.
                if (!(IsSessionAlive(model)))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                BIP_ReportService.ReportService webService = new BIP_ReportService.ReportService(model.Url);
                // Seconds to milliseconds: a timeout of 120 waits 120000 ms for the report.
                webService.Timeout = timeout * 1000;
                webService.AllowAutoRedirect = true;

                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Cookie_Container.CreateSiteMinderCookie(model, true);



                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);
     

                    webService.CookieContainer = finalSiteMinderCookie;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);


                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);

                    webService.CookieContainer = finalSiteMinderCookie;
                }
                else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                {
                    double cookie_session_refresh_interval = 0;
                    Cookie_Container.CheckSeleniumConnection(model, ref cookie_session_refresh_interval, true, false, false);


                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);
               

                    webService.CookieContainer = finalSiteMinderCookie;
                }

                BIP_ReportService.ReportRequest request = new BIP_ReportService.ReportRequest();
                // Format is matched case-insensitively: PDF gives pdf, DATA gives csv, EXCEL2003
                // gives excel2000 and EXCEL2007 gives excel (both with flattenXML), HTML gives
                // html, and any other value stays pdf. Only the PDF and DATA tests trim first, so
                // ' HTML' with a leading space falls back to pdf.
                string outputFormat = "pdf";

                if (format.ToUpper().Trim().ToUpper() == "PDF")
                {
                    outputFormat = "pdf";
                }
                else if (format.ToUpper().Trim().ToUpper() == "DATA")
                {
                    outputFormat = "csv";
                }
                else if (format.ToUpper() == "EXCEL2003")
                {
                    outputFormat = "excel2000";
                    request.flattenXML = true;
                }
                else if (format.ToUpper() == "EXCEL2007")
                {
                    outputFormat = "excel";
                    request.flattenXML = true;
                }
                else if (format.ToUpper() == "HTML")
                {
                    outputFormat = "html";

                }
                request.sizeOfDataChunkDownload = -1;
                request.attributeFormat = outputFormat;
                request.attributeLocale = "en-US";
                // Normalised to one leading slash: ' Sales/r.xdo' and '//Sales/r.xdo' both become
                // '/Sales/r.xdo'.
                request.reportAbsolutePath = "/" + docpath.Trim().TrimStart('/');
                request.byPassCache = true;
                // Parameters holds entries separated by '&', each split on '#_#' or '=' into name,
                // UI type and values, e.g. Region#_#Menu#_#East,West&From=Date=a,b. A null
                // Parameters makes Trim throw and the method return null; an empty one sends no
                // parameters.
                if (!string.IsNullOrEmpty(Parameters.Trim()))
                {
                    ObservableCollection<BIP_ReportService.ParamNameValue> param_list = new ObservableCollection<BIP_ReportService.ParamNameValue>();


                    string[] sep = new string[] { "&" };
                    string[] val_sep = new string[] { "," };
                    string[] parameter_set = Parameters.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string parameter in parameter_set)
                    {
                        BIP_ReportService.ParamNameValue param_name_value = new BIP_ReportService.ParamNameValue();
                        string key = string.Empty;
                        string values = string.Empty;

                        string[] seperator = new string[] { "#_#", "=" };
                        var split_result = parameter.Split(seperator, StringSplitOptions.None);
                        string ui_type = string.Empty;
                        if (split_result.Length > 0)
                        {
                            key = split_result[0];
                        }

                        if (split_result.Length > 1)
                        {
                            ui_type = split_result[1];
                        }

                        if (split_result.Length > 2)
                        {
                            values = split_result[2];
                        }
                        param_name_value.name = key;
                        // TEXT and MENU values are split on commas: East,West gives two values.
                        if (ui_type.ToUpper() == "TEXT" || ui_type.ToUpper() == "MENU")
                        {
                            param_name_value.values = values.Split(val_sep, StringSplitOptions.None).ToArray();
                        }
                        else if (ui_type.ToUpper() == "DATE")
                        {
                            // For DATE, the first comma-separated part becomes dateFrom and the
                            // second dateTo; any further parts are dropped.
                            var date_split = values.Split(val_sep, StringSplitOptions.None);
                            if (date_split.Length > 0)
                            {
                                param_name_value.dateFrom = date_split[0];
                            }
                            if (date_split.Length > 1)
                            {
                                param_name_value.dateTo = date_split[1];
                            }
                        }
                        else
                        {
                            // Other types split on '&', which cannot occur inside an entry after
                            // the outer split, so the whole value text becomes a single value.
                            param_name_value.values = values.Split(sep, StringSplitOptions.None).ToArray();
                        }

                        // Enum.Parse is case-sensitive and throws on an unknown or empty type,
                        // e.g. an entry with no '#_#' or '=', which ends the run through the outer
                        // catch and returns null.
                        param_name_value.UIType = ((BIP_UIType)Enum.Parse(typeof(BIP_UIType), ui_type)).ToString();
                        param_list.Add(param_name_value);
                    }
                    if (request.parameterNameValues == null)
                    {
                        request.parameterNameValues = new BIP_ReportService.ParamNameValues();
                    }
                    request.parameterNameValues.listOfParamNameValues = param_list.ToArray();
                }
                // Sent with model.SessionId as it stands after the probe; a server error here ends
                // in the outer catch and the method returns null.
                BIP_ReportService.ReportResponse resultset = webService.runReportInSession(request, model.SessionId);
                resultBytes = resultset.reportBytes;


                // For DATA, the server's CSV is written to a GUID-named file under the TEMP folder
                // of AppDirectory, read back and deleted, then parsed and rewritten. On any
                // failure inside this block the exception is logged, and whatever bytes
                // resultBytes holds at that moment are returned.
                if (format.ToUpper().Trim() == "DATA" && resultBytes != null && resultBytes.Length > 0)
                {
                    string App_path = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                    string temp_file = Path.Combine(App_path, Guid.NewGuid().ToString() + ".csv");

                    if (!File.Exists(temp_file))
                    {
                        if (!(Directory.Exists(App_path)))
                        {
                            Directory.CreateDirectory(App_path);
                        }

                        try
                        {
                            using (var fs = new FileStream(temp_file, FileMode.Create, FileAccess.Write))
                                {
                                fs.Write(resultBytes, 0, resultBytes.Length);
                                fs.Close();
                            }

                            resultBytes = File.ReadAllBytes(temp_file);
                            File.Delete(temp_file);
                            // ByteDataHelper parses the CSV bytes into a DataTable and is also
                            // given row_count.
                            DataTable t = ByteDataHelper.ReadToDataTable(resultBytes, row_count, true, false, ".csv");

                            StringBuilder sb = new StringBuilder("");
                            // Every header and field is wrapped in double quotes with inner quotes
                            // doubled: a value He said "hi" becomes "He said ""hi""".
                            var headerFields = t.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");

                            bool replaceCommainCSV = true;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replaceCommainCSV);
                            // Replaces each comma in a quoted header with '_', e.g. "x,y" becomes
                            // "x_y"; data fields keep their commas.
                            if (replaceCommainCSV)
                            {
                                headerFields = headerFields.Select(r => r.Replace(',', '_'));
                            }

                            // A table with no columns yields an empty string and so an empty byte
                            // array.
                            if (headerFields.Count() > 0)
                            {
                                sb.AppendLine(string.Join(",", headerFields));
                                int curCount = 0;

                                // Loop to re-format table data in rows of csv
                                foreach (DataRow row in t.Rows)
                                {
                                    var fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                    sb.AppendLine(string.Join(",", fields));
                                    curCount = curCount + 1;
                                    // Stops after row_count data rows; a row_count of 0, reachable
                                    // when MaxRowsCount is 0 or not a number, still lets one row
                                    // through, because the test follows the append.
                                    if (curCount >= row_count)
                                        break;
                                }
                            }

                            // The rebuilt CSV is returned as UTF-8 bytes in place of the server's
                            // bytes.
                            resultBytes = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                        }
                        catch (Exception exp)
                        {
                            Logger4Net.WriteException(exp);
                        }
                    }
                }

            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }

            return resultBytes;
        }

        /// <summary>
        /// Fetches the report's parameter definitions in the model's current session, without the
        /// liveness probe that GetReportDocumentData makes, and returns them as an XML-serialised
        /// BIP_PromptModelCollection. HIDDEN and SEARCH parameters are left out. It returns an
        /// empty string when the server sends no parameter list or on any error; a list holding
        /// only hidden parameters still gives the XML of an empty collection.
        /// </summary>
        public string GetReportPrompts(BIModel model, string docpath, int timeout)
        {
            string parameters = string.Empty;

            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            int maxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds
            try
            {
                BIP_ReportService.ReportService webService = new BIP_ReportService.ReportService(model.Url);
                webService.Timeout = timeout * 1000;
                webService.AllowAutoRedirect = true;

                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Cookie_Container.CreateSiteMinderCookie(model, true);
                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);


                    webService.CookieContainer = finalSiteMinderCookie;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);         
                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);


                    webService.CookieContainer = finalSiteMinderCookie;
                }
                else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                {
                    double cookie_session_refresh_interval = 0;
                    Cookie_Container.CheckSeleniumConnection(model, ref cookie_session_refresh_interval, true, false, false);


                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);


                    webService.CookieContainer = finalSiteMinderCookie;
                }

                BIP_ReportService.ReportRequest request = new BIP_ReportService.ReportRequest();
                string outputFormat = "html";


                request.attributeFormat = outputFormat;
                request.attributeLocale = "en-US";
                // Normalised to one leading slash, as in GetReportDocumentData.
                request.reportAbsolutePath = "/" + docpath.Trim().TrimStart('/');

                request.sizeOfDataChunkDownload = -1;
                request.byPassCache = true;

                BIP_ReportService.ParamNameValues nameValues = webService.getReportParametersInSession(request, model.SessionId);


                BIP_PromptModelCollection collection = new BIP_PromptModelCollection();

                if (nameValues != null && nameValues.listOfParamNameValues != null)
                {
                    BIP_PromptModel model_parameters;
                    foreach (var name_value in nameValues.listOfParamNameValues)
                    {
                        if (name_value.UIType.ToString().ToUpper() != "HIDDEN" && name_value.UIType.ToString().ToUpper() != "SEARCH")
                        {
                            model_parameters = new BIP_PromptModel();
                            model_parameters.Prompt_Label = name_value.name;
                            // URL-encoded, so a label such as Start Date is stored as Start+Date
                            // in the XML.
                            model_parameters.Prompt_Label = HttpUtility.UrlEncode(model_parameters.Prompt_Label);
                            model_parameters.Prompt_DefaultValue = name_value.defaultValue;
                            model_parameters.Prompt_EndDate = name_value.dateTo;
                            // Same case-sensitive Enum.Parse as in GetReportDocumentData: one
                            // unknown UIType ends the whole call with an empty result.
                            model_parameters.Prompt_Type = (BIP_UIType)Enum.Parse(typeof(BIP_UIType), name_value.UIType);
                            model_parameters.Prompt_StartDate = name_value.dateFrom;
                            if (name_value.lovLabels != null)
                            {
                                model_parameters.Prompt_Lov_Values = name_value.lovLabels.ToList();
                            }

                            if (name_value.values != null)
                            {
                                model_parameters.Prompt_Values = name_value.values.ToList();
                            }
                            collection.Add(model_parameters);
                        }
                    }
                    // XmlHelper serialises the whole collection into the single string the method
                    // returns.
                    parameters = XmlHelper.Serialize(collection);
                }

            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
            return parameters;
        }

        #endregion

        #region Auxillary Methods

        /// <summary>
        /// Reads the catalog metadata for one path in the model's session, rebuilding the session
        /// first if the probe fails. It uses the URL without its query string, prepares cookies as
        /// GetChildren does, and returns null on any error.
        /// </summary>
        public BIP_Service.CatalogObjectInfo GetCatalogObject(BIModel model, string path)
        {
            BIP_Service.CatalogObjectInfo catalogObject = null;

            try
            {
                string desktopUrl = model.Url.Split('?').FirstOrDefault();
                if (!(IsSessionAlive(model)))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds

                BIP_Service.CatalogService srv_catalog = new BIP_Service.CatalogService(desktopUrl);
                srv_catalog.AllowAutoRedirect = true;

                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Cookie_Container.CreateSiteMinderCookie(model, true);

                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);


                    srv_catalog.CookieContainer = finalSiteMinderCookie;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);

                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);

                    srv_catalog.CookieContainer = finalSiteMinderCookie;
                }
                else if ((model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_IE) || (model.BI_Conn_Type == BIConnectionType.SELENIUM_FOR_FIREFOX))
                {
                    double cookie_session_refresh_interval = 0;
                    Cookie_Container.CheckSeleniumConnection(model, ref cookie_session_refresh_interval, true, false, false);


                    CookieContainer finalSiteMinderCookie = DuplicateCookieChecker(model);


                    srv_catalog.CookieContainer = finalSiteMinderCookie;
                }


                // Normalised to one leading slash: 'a/b' and '/a/b' both become '/a/b'.
                path = "/" + path.Trim().TrimStart('/');
                catalogObject = srv_catalog.getObjectInfoInSession(path, model.SessionId);

            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
            return catalogObject;
        }

        /// <summary>
        /// Ends the session on the server (the security service's logout) when one exists.
        /// Whatever happens, the model is left with no session
        /// ID, empty cookie containers and a new creation time.
        /// </summary>
        public void Logoff(BIModel model)
        {
            try
            {
                // The server is asked to log out only when a session ID exists; the proxy gets no
                // cookie container, so no cookies go with this request.
                if (!(string.IsNullOrEmpty(model.SessionId)))
                {
                    string desktopUrl = model.Url.Split('?').FirstOrDefault();


                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                    int maxServicePointIdleTime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //miliseconds



                    // Built on the URL without its query string, while the login proxies use
                    // model.Url in full.
                    BIP_Service.SecurityService service = new BIP_Service.SecurityService(desktopUrl);
                    service.AllowAutoRedirect = true;
                    service.logout(model.SessionId);
                }
            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
            model.SessionId = string.Empty;
            model.wSession = null;
            // Empty containers rather than null; CreateSessionId nulls both right after calling
            // this.
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();
            model.CookieSession_CreatedTime = DateTime.Now;
        }
        #endregion
    }
}
