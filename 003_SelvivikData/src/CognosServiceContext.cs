/*
 * Wraps the BI content manager SOAP service to log a user on, reuse or refresh an existing
 * session, and log off, keeping session state on BIModel objects. A process-wide instance also
 * holds a lookup table that maps item signatures to display type, icon and model kind, and a
 * dictionary of the last bus header received per model Id. CreateSessionId(model) reuses a stored
 * session until the configured refresh interval has passed, then checks it with IsSessionAlive and
 * logs off if it is dead. After a new logon it copies the session into the nearest matching
 * connection ancestor and down its subtree. The overload with a timeout does the same logon but
 * does no tree propagation.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using cognosdotnet_10_2;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Web.Services.Protocols;
using System.Text;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Lazily created by Instance; the private constructor means this is the only way to get an
        /// object.
        /// </summary>
        private static CognosServiceContext instance;
        /// <summary>
        /// Exposes the same list the constructor fills, so callers see and can replace the
        /// signature table.
        /// </summary>
        public List<BILookup> BiLookup { get => _biLookup; set => _biLookup = value; }
        /// <summary>
        /// Creates the instance on first read and returns the same object afterwards; there is no
        /// locking around the null check.
        /// </summary>
        public static CognosServiceContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CognosServiceContext();
                }
                return instance;
            }
        }

        /// <summary>
        /// Per-model bus headers keyed by model.Id.ToString(), filled after each successful logon.
        /// </summary>
        Dictionary<string, biBusHeader> _biBusHeaderValue;

        /// <summary>
        /// Searched by Signature; the constructor adds eight entries, and five of them map to
        /// BIModelType.Folder.
        /// </summary>
        private List<BILookup> _biLookup = new List<BILookup>();

        /// <summary>
        /// Private, so construction only happens through Instance; it seeds the signature table
        /// once per process.
        /// </summary>
        CognosServiceContext()
        {
            // An empty Signature is treated as a folder that has children, so items with no
            // signature still show as expandable folders.
            _biLookup.Add(new BILookup()
            {
                Signature = string.Empty,
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.Folder
            });
            // "folder", "category" and "favoritesfolder" all share the same folder icon and model
            // type, so they display identically.
            _biLookup.Add(new BILookup()
            {
                Signature = "folder",
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.Folder
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "category",
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.Folder
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "favoritesfolder",
                Type = "Folder",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png",
                ModelType = BIModelType.Folder
            });
            // Both "interactivereport" and "report" become a non-expandable Report node.
            _biLookup.Add(new BILookup()
            {
                Signature = "interactivereport",
                Type = "Report",
                HasChild = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif",
                ModelType = BIModelType.Report
            });
            _biLookup.Add(new BILookup()
            {
                Signature = "report",
                Type = "Report",
                HasChild = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif",
                ModelType = BIModelType.Report
            });
            // "reportview" gets its own Published Report type and icon.
            _biLookup.Add(new BILookup()
            {
                Signature = "reportview",
                Type = "Published Report",
                HasChild = false,
                Image = "/Selvivik.Controls;component/Resources/Icons/PublishedReport.png",
                ModelType = BIModelType.PublishedReport
            });
            // A dashboard is marked HasChild = true, unlike reports, so it can be expanded like a
            // folder.
            _biLookup.Add(new BILookup()
            {
                Signature = "dashboard",
                Type = "Dashboard",
                HasChild = true,
                Image = "/Selvivik.Controls;component/Resources/Icons/Dashboard.png",
                ModelType = BIModelType.Dashboard
            });
        }

        /// <summary>
        /// Never returns null: the getter creates an empty dictionary on first read, and the setter
        /// may replace it wholesale.
        /// </summary>
        public Dictionary<string, biBusHeader> biBusHeaderValue
        {
            get
            {
                if (_biBusHeaderValue == null)
                {
                    _biBusHeaderValue = new Dictionary<string, biBusHeader>();
                }
                return _biBusHeaderValue;
            }
            set { _biBusHeaderValue = value; }
        }

        /// <summary>
        /// Ends the server session for the model when it has a SessionId, then always clears the
        /// model's session fields, whether or not the call succeeded or a session existed.
        /// </summary>
        public void Logoff(BIModel model)
        {
            // With no session id there is nothing to end on the server, so only the local reset at
            // the end runs.
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                string htmlValue = string.Empty;
                contentManagerService1 service = new contentManagerService1();
                service.Url = model.Url;
                string username = model.UserName;
                string password = model.Password;
                string namespaceValue = model.Bi_namespace;
                // These ServicePointManager settings are process-wide and affect every later HTTP
                // call, not only this service.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the SSL policy reports no
                // errors.
                ServicePointManager.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                // The setting is in seconds and is multiplied into milliseconds, e.g. "100" gives
                // 100000 ms; int.TryParse writes 0 when parsing fails, so the 100 set above does
                // not survive a bad value.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                try
                {
                    CookieContainer cookieContainer = new CookieContainer();
                    // Both the web service API and Selenium connection types go through
                    // Cookie_Container.CheckSeleniumConnection before the SOAP call; the returned
                    // expiration value is not used here.
                    if ((model.BI_Conn_Type == BIConnectionType.WEBSERVICE_API) || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double sessionexpirationvalue = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref sessionexpirationvalue);
                    }
                    StringBuilder credentialMessage = new StringBuilder("<credential>");
                    bool useNamespace = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCognosNamespace"].ToString(), out useNamespace);
                    if (useNamespace)
                    {
                        if (namespaceValue.Trim() != ":")
                        {
                            credentialMessage.AppendFormat("<namespace>{0}</namespace>", SecurityElement.Escape(namespaceValue));
                        }
                    }
                    else
                    {
                        credentialMessage.AppendFormat("<namespaceid>{0}</namespaceid>", SecurityElement.Escape(namespaceValue));
                    }
                    credentialMessage.AppendFormat("<username>{0}</username>", SecurityElement.Escape(username));
                    credentialMessage.AppendFormat("<password>{0}</password>", SecurityElement.Escape(password));
                    credentialMessage.Append("</credential>");

                    string credentials = credentialMessage.ToString();

                    xmlEncodedXML xmlCredentials = new xmlEncodedXML();
                    xmlCredentials.Value = credentials;

                    if (service.biBusHeaderValue == null)
                    {
                        service.biBusHeaderValue = new biBusHeader();
                    }
                    // Cookies held for Additional_url are copied into the session header as
                    // setCookieVar entries so they travel with the SOAP request.
                    if (model.Additional_cookie != null)
                    {
                        // The array is sized from one GetCookies call and filled from a second
                        // one, so both calls must return the same cookies for the indexes to
                        // match.
                        setCookieVar[] setCookieVar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                        int i = 0;
                        foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                        {
                            setCookieVar[i] = new setCookieVar();
                            setCookieVar[i].domain = cookie.Domain;
                            setCookieVar[i].name = cookie.Name;
                            setCookieVar[i].path = cookie.Path;
                            setCookieVar[i].value = cookie.Value;
                            i++;
                        }
                        if (service.biBusHeaderValue.hdrSession == null)
                        {
                            service.biBusHeaderValue.hdrSession = new hdrSession();
                        }
                        // This replaces any cookie vars already on the header; hdrSession is
                        // created first because a fresh biBusHeader may not have one.
                        service.biBusHeaderValue.hdrSession.setCookieVars = setCookieVar;
                    }
                    // Logoff identifies the session only by the CAM passport id, set from
                    // model.SessionId.
                    service.biBusHeaderValue.CAM = new CAM();
                    service.biBusHeaderValue.CAM.CAMPassport = new CAMPassport();
                    service.biBusHeaderValue.CAM.CAMPassport.id = model.SessionId;
                    service.logoff();
                }
                catch (SoapException soapException)
                {
                    // Both the raw SOAP fault text and the helper's formatted form are logged;
                    // each write is wrapped so a logging failure cannot escape the catch block.
                    SoapExceptionHelper soapHelper = new SoapExceptionHelper(soapException);
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(soapException));
                    }
                    catch { }
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                    }
                    catch { }
                }
                catch (Exception exception)
                {
                    // Non-SOAP failures are only logged; the model is still reset below.
                    Logger4Net.WriteException(exception);
                }
            }
            // This reset runs on every path, so after Logoff the model has an empty SessionId,
            // fresh empty cookie containers, and a creation time of now.
            model.SessionId = string.Empty;
            model.wSession = null;
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();
            model.CookieSession_CreatedTime = DateTime.Now;
        }


        /// <summary>
        /// Returns the session id for the model, reusing a stored one when possible, logging on
        /// when needed, and sharing the result with related models in the tree. Returns an empty
        /// string when no session could be set up or an exception was caught before the result was
        /// assigned.
        /// </summary>
        public string CreateSessionId(BIModel model)
        {
           
            string sessionId = string.Empty;
            string htmlValue = string.Empty;
            contentManagerService1 service = new contentManagerService1();
            service.Url = model.Url;
            string username = model.UserName;
            string password = model.Password;
            string namespaceValue = model.Bi_namespace;
            // Passed as null to logon, so no search path is sent with the credentials.
            searchPathSingleObject[] searchPathValues = null;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                int CookieSession_RefreshInterval = 0;
                // The refresh interval is in seconds; a missing or non-numeric value parses to 0,
                // which makes every call with an existing session run the liveness check.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out CookieSession_RefreshInterval);
                int ReadTimeOut = 0;

                // CommonTimeOut is in seconds and becomes the SOAP timeout below, e.g. "60" gives
                // 60000 ms.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out ReadTimeOut);

                // An existing session is reused only until its refresh interval elapses, e.g. with
                // an interval of 300 s and a session created at time T, any call at T+300 s or
                // later checks it again.
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    if (model.CookieSession_CreatedTime.AddSeconds(CookieSession_RefreshInterval) <= DateTime.Now)
                    {
                        // A live session is kept; only a dead one is logged off and cleared so the
                        // logon branch below runs.
                        bool isSessionAlive = IsSessionAlive(model);

                        if (!isSessionAlive)
                        {
                            // Logoff already clears these fields; the assignments below then set
                            // both cookie containers to null rather than to the empty containers
                            // Logoff leaves.
                            Logoff(model);
                            model.SessionId = string.Empty;
                            model.SessionId = string.Empty;
                            model.Cookie = null;
                            model.Additional_cookie = null;
                            model.wSession = null;
                            Logger4Net.Write(LogLevel.Debug, string.Format("Cognos Session exists but expired(refresh interval).Generating Cognos Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                        }
                        // Resetting the timestamp in both cases means a live session is not
                        // checked again until another full interval passes.
                        model.CookieSession_CreatedTime = DateTime.Now;
                    }
                }

                // Reached for a model that never had a session or whose session was just cleared
                // above.
                if (string.IsNullOrEmpty(model.SessionId))
                {
                    CookieContainer cookieContainer = new CookieContainer();
                    
                    if ((model.BI_Conn_Type == BIConnectionType.WEBSERVICE_API) || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double sessionexpirationvalue = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref sessionexpirationvalue);
                    }
                    // Builds the credential XML; every value goes through SecurityElement.Escape
                    // so characters such as < or & in a password cannot break the markup.
                    StringBuilder credentialMessage = new StringBuilder("<credential>");
                    bool useNamespace = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCognosNamespace"].ToString(), out useNamespace);
                    // With UseCognosNamespace true a <namespace> element is sent, except that a
                    // value which trims to ":" sends no namespace at all; otherwise the value is
                    // sent as <namespaceid>.
                    if (useNamespace)
                    {
                        if (namespaceValue.Trim() != ":")
                        {
                            credentialMessage.AppendFormat("<namespace>{0}</namespace>", SecurityElement.Escape(namespaceValue));
                        }
                    }
                    else
                    {
                        credentialMessage.AppendFormat("<namespaceid>{0}</namespaceid>", SecurityElement.Escape(namespaceValue));
                    }
                    credentialMessage.AppendFormat("<username>{0}</username>", SecurityElement.Escape(username));
                    credentialMessage.AppendFormat("<password>{0}</password>", SecurityElement.Escape(password));
                    credentialMessage.Append("</credential>");

                    string credentials = credentialMessage.ToString();

                    xmlEncodedXML xmlCredentials = new xmlEncodedXML();
                    xmlCredentials.Value = credentials;

                    if (service.biBusHeaderValue == null)
                    {
                        service.biBusHeaderValue = new biBusHeader();
                    }

                    // Cookies for Additional_url are carried into the logon request the same way
                    // as in Logoff.
                    if (model.Additional_cookie != null)
                    {
                        setCookieVar[] setCookieVar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                        int i = 0;
                        foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                        {
                            setCookieVar[i] = new setCookieVar();
                            setCookieVar[i].domain = cookie.Domain;
                            setCookieVar[i].name = cookie.Name;
                            setCookieVar[i].path = cookie.Path;
                            setCookieVar[i].value = cookie.Value;
                            i++;
                        }
                        if (service.biBusHeaderValue.hdrSession == null)
                        {
                            service.biBusHeaderValue.hdrSession = new hdrSession();
                        }
                        service.biBusHeaderValue.hdrSession.setCookieVars = setCookieVar;
                    }
                    // The CommonTimeOut seconds become milliseconds, since the SOAP proxy Timeout
                    // is in milliseconds.
                    service.Timeout = ReadTimeOut * 1000;
                    // On success the service updates its biBusHeaderValue, and the CAM passport
                    // and session cookies are read from it below.
                    service.logon(xmlCredentials, searchPathValues);

                    // Stores the header from this logon under the model's Id, replacing any
                    // earlier header for the same Id.
                    if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    {
                        biBusHeaderValue[model.Id.ToString()] = service.biBusHeaderValue;
                    }
                    else
                    {
                        biBusHeaderValue.Add(model.Id.ToString(), service.biBusHeaderValue);
                    }
                    // The passport id becomes the session id on the model, and the creation time
                    // is reset so the refresh interval starts again.
                    sessionId = service.biBusHeaderValue.CAM.CAMPassport.id;
                    model.SessionId = sessionId;
                    model.CookieSession_CreatedTime = DateTime.Now;

                    // Each cookie the server returned is added to model.Cookie, creating the
                    // container if the reset above left it null.
                    for (int i = 0; i < service.biBusHeaderValue.hdrSession.setCookieVars.Length; i++)
                    {
                        // The cookie domain is taken from the host of model.Url rather than from
                        // the domain the server sent.
                        Cookie cookie = new Cookie(service.biBusHeaderValue.hdrSession.setCookieVars[i].name, service.biBusHeaderValue.hdrSession.setCookieVars[i].value, service.biBusHeaderValue.hdrSession.setCookieVars[i].path, new Uri(model.Url).Host);
                        Logger4Net.Write(LogLevel.Debug, string.Format("Cognos Cookie exists for - Cookie_Name: {0}", service.biBusHeaderValue.hdrSession.setCookieVars[i].name));
                        if (model.Cookie == null)
                        {
                            model.Cookie = new CookieContainer();
                        }

                        model.Cookie.Add(cookie);
                    }




                    // The return value is set only after all cookies have been copied, so a
                    // failure in that loop leaves the result empty even though model.SessionId is
                    // set.
                    htmlValue = sessionId;
                    Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }
                // Runs for both reused and new sessions and shares the session across models that
                // use the same mapping.
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    htmlValue = model.SessionId;
                    var currentModel = model;
                    var commonParent = model;
                    // Walks up the Parent chain and stops at the first ancestor with the same
                    // Mapping whose ModelType is Connection; if none exists, commonParent stays
                    // the model itself.
                    while (currentModel.Parent != null)
                    {
                        if (currentModel.Parent.Mapping == model.Mapping && currentModel.Parent.ModelType == BIModelType.Connection)
                        {
                            // The ancestor is overwritten only when its session is not newer, e.g.
                            // ancestor created at T and model at T+10 s copies down, but an
                            // ancestor at T+20 s keeps its own session.
                            if (currentModel.Parent.CookieSession_CreatedTime <= currentModel.CookieSession_CreatedTime)
                            {
                                currentModel.Parent.Additional_cookie = model.Additional_cookie;
                                currentModel.Parent.Cookie = model.Cookie;
                                currentModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                currentModel.Parent.SessionId = model.SessionId;
                                currentModel.Parent.wSession = model.wSession;
                            }
                            // Propagation down the tree starts from the matching connection even
                            // when its session was newer and was not replaced.
                            commonParent = currentModel.Parent;
                            break;
                        }
                        currentModel = currentModel.Parent;
                    }

                    // Pushes the session state to every descendant of the connection, or of the
                    // model itself when no matching ancestor was found.
                    if (commonParent.Children != null)
                        ChildRecursive(commonParent);
                }
            }
            catch (SoapException soapException)
            {
                SoapExceptionHelper soapHelper = new SoapExceptionHelper(soapException);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(soapException));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }

                // After a SOAP fault the method still returns normally, with whatever htmlValue
                // held, usually an empty string.
                Logger4Net.Write(LogLevel.Warn, "Error while creating Session ID for : " + model.ActualUserName);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                Logger4Net.Write(LogLevel.Warn, "Error while creating Session ID for : " + model.ActualUserName);
            }

            // Holds the session id on success and an empty string when every branch failed before
            // setting it.
            return htmlValue;
        }
        /// <summary>
        /// Depth-first copy of session state from a node to all of its non-null descendants; null
        /// children are skipped along with their subtrees.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (var mChild in parent.Children)
            {
                if (mChild != null)
                {
                    // Strictly older children are updated, so a child with the same timestamp as
                    // its parent keeps its own session.
                    if (mChild.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        mChild.Additional_cookie = parent.Additional_cookie;
                        mChild.Cookie = parent.Cookie;
                        mChild.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        mChild.SessionId = parent.SessionId;
                        mChild.wSession = parent.wSession;
                    }
                    // Recursion continues even when this child was not updated, so a newer child
                    // still passes the parent's session to older grandchildren only through its
                    // own timestamp, since the comparison then uses the child as parent.
                    ChildRecursive(mChild);
                }
            }
        }

        /// <summary>
        /// Same reuse, liveness check and logon as CreateSessionId(model), but the SOAP timeout
        /// comes from the timeout argument in seconds and the session is not copied to ancestors or
        /// descendants.
        /// </summary>
        public string CreateSessionId(BIModel model, int timeout)
        {

            string sessionId = string.Empty;
            string htmlValue = string.Empty;
            contentManagerService1 service = new contentManagerService1();
            service.Url = model.Url;
            string username = model.UserName;
            string password = model.Password;
            string namespaceValue = model.Bi_namespace;
            searchPathSingleObject[] searchPathValues = null;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                int CookieSession_RefreshInterval = 0;
                // A missing or non-numeric interval parses to 0, so every call with a stored
                // session checks whether it is still alive.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out CookieSession_RefreshInterval);
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    if (model.CookieSession_CreatedTime.AddSeconds(CookieSession_RefreshInterval) <= DateTime.Now)
                    {
                        var isSessionAlive = IsSessionAlive(model);

                        if (!isSessionAlive)
                        {
                            Logoff(model);
                            model.SessionId = string.Empty;
                            model.SessionId = string.Empty;
                            model.Cookie = null;
                            model.Additional_cookie = null;
                            model.wSession = null;
                            Logger4Net.Write(LogLevel.Debug, string.Format("Cognos Session exists but expired(refresh interval).Generating Cognos Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                        }

                        model.CookieSession_CreatedTime = DateTime.Now;
                    }
                }
                if (string.IsNullOrEmpty(model.SessionId))
                {
                    CookieContainer cookieContainer = new CookieContainer();

                    if ((model.BI_Conn_Type == BIConnectionType.WEBSERVICE_API) || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double sessionexpirationvalue = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref sessionexpirationvalue);
                    }
                    StringBuilder credentialMessage = new StringBuilder("<credential>");
                    bool useNamespace = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCognosNamespace"].ToString(), out useNamespace);
                    if (useNamespace)
                    {
                        if (namespaceValue.Trim() != ":")
                        {
                            credentialMessage.AppendFormat("<namespace>{0}</namespace>", SecurityElement.Escape(namespaceValue));
                        }
                    }
                    else
                    {
                        credentialMessage.AppendFormat("<namespaceid>{0}</namespaceid>", SecurityElement.Escape(namespaceValue));
                    }
                    credentialMessage.AppendFormat("<username>{0}</username>", SecurityElement.Escape(username));
                    credentialMessage.AppendFormat("<password>{0}</password>", SecurityElement.Escape(password));
                    credentialMessage.Append("</credential>");

                    string credentials = credentialMessage.ToString();

                    xmlEncodedXML xmlCredentials = new xmlEncodedXML();
                    xmlCredentials.Value = credentials;

                    if (service.biBusHeaderValue == null)
                    {
                        service.biBusHeaderValue = new biBusHeader();
                    }
                    if (model.Additional_cookie != null)
                    {
                        setCookieVar[] setCookieVar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                        int i = 0;
                        foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                        {
                            setCookieVar[i] = new setCookieVar();
                            setCookieVar[i].domain = cookie.Domain;
                            setCookieVar[i].name = cookie.Name;
                            setCookieVar[i].path = cookie.Path;
                            setCookieVar[i].value = cookie.Value;
                            i++;
                        }
                        if (service.biBusHeaderValue.hdrSession == null)
                        {
                            service.biBusHeaderValue.hdrSession = new hdrSession();
                        }
                        service.biBusHeaderValue.hdrSession.setCookieVars = setCookieVar;
                    }
                    // The timeout argument is in seconds, e.g. 30 gives a 30000 ms SOAP timeout;
                    // CommonTimeOut is not read here.
                    service.Timeout = timeout * 1000;
                    service.logon(xmlCredentials, searchPathValues);

                    if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    {
                        biBusHeaderValue[model.Id.ToString()] = service.biBusHeaderValue;
                    }
                    else
                    {
                        biBusHeaderValue.Add(model.Id.ToString(), service.biBusHeaderValue);
                    }
                    sessionId = service.biBusHeaderValue.CAM.CAMPassport.id;
                    model.CookieSession_CreatedTime = DateTime.Now;
                    model.SessionId = sessionId;
                    for (int i = 0; i < service.biBusHeaderValue.hdrSession.setCookieVars.Length; i++)
                    {
                        Cookie cookie = new Cookie(service.biBusHeaderValue.hdrSession.setCookieVars[i].name, service.biBusHeaderValue.hdrSession.setCookieVars[i].value, service.biBusHeaderValue.hdrSession.setCookieVars[i].path, new Uri(model.Url).Host);
                        if (model.Cookie == null)
                        {
                            model.Cookie = new CookieContainer();
                        }

                        model.Cookie.Add(cookie);
                    }
                    htmlValue = sessionId;
                    Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }

                // Returns the stored session id when a reused session passed the check, or the new
                // one after logon.
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    htmlValue = model.SessionId;
                }
            }
            catch (SoapException soapException)
            {
                SoapExceptionHelper soapHelper = new SoapExceptionHelper(soapException);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(soapException));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }

                Logger4Net.Write(LogLevel.Warn, "Error while creating Session ID for : " + model.ActualUserName);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                Logger4Net.Write(LogLevel.Warn, "Error while creating Session ID for : " + model.ActualUserName);
            }

            // Empty when the logon failed or an exception was caught before the result was set;
            // errors are logged, not rethrown.
            return htmlValue;
        }
    }
}
