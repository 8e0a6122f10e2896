/*
 * Creates and refreshes a login session to an SAP BusinessObjects server for a BIModel, through
 * one shared instance that also holds a table mapping item signatures to display types, icons and
 * model types. CreateSAPSession first applies process-wide ServicePointManager settings, then
 * takes one of two paths by the model's SDK type: the DSWS Session web service, or an XML POST to
 * the REST logon endpoint. Both paths share a refresh step: once the configured interval has
 * passed, a session that IsSessionAlive reports dead is logged off and cleared, so the login step
 * that follows builds a new one. Results are written back onto the model, and errors are logged,
 * not thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using Selvivik.Common;
using System.Net.Security;
using Selvivik.Entities;
using System.Data;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS;
using Selvivik.Common.Logging;
using System.Xml;
using BusinessObjects.DSWS.BICatalog;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using BusinessObjects.DSWS.ReportEngine;
using Selvivik.Common.Helper;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Shared singleton, created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static SAPBOServiceContext instance;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static SAPBOServiceContext Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (sysobj)
                    {
                        if (instance == null)
                        {
                            instance = new SAPBOServiceContext();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Signature lookup table, filled by the constructor; the setter swaps in a whole new list
        /// rather than copying entries into this one.
        /// </summary>
        private List<BILookup> _biLookup = new List<BILookup>();
        public List<BILookup> BiLookup
        {
            get { return _biLookup; }
            set { _biLookup = value; }
        }

        /// <summary>
        /// Seeds the lookup table with nine entries. The empty signature, "folder", "category" and
        /// "favoritesfolder" all map to a Tenant folder that can have children; "webi" and
        /// "dashboards" are containers, while "webi-report", "xl.xcelsiusenterprise" and
        /// "crystalreport" are leaves with HasChild false.
        /// </summary>
        private SAPBOServiceContext()
        {
            _biLookup.Add(new BILookup { Signature = string.Empty, Type = "Folder", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.Tenant });
            _biLookup.Add(new BILookup { Signature = "folder", Type = "Folder", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.Tenant });
            _biLookup.Add(new BILookup { Signature = "category", Type = "Folder", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.Tenant });
            _biLookup.Add(new BILookup { Signature = "favoritesfolder", Type = "Folder", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.Tenant });
            _biLookup.Add(new BILookup { Signature = "webi", Type = "Document", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.Report });
            _biLookup.Add(new BILookup { Signature = "webi-report", Type = "Report", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif", ModelType = BIModelType.OBIEEReport });
            _biLookup.Add(new BILookup { Signature = "dashboards", Type = "Dashboard", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Dashboard.png", ModelType = BIModelType.Dashboard });
            _biLookup.Add(new BILookup { Signature = "xl.xcelsiusenterprise", Type = "Dashboard Page", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.DashboardPage });
            _biLookup.Add(new BILookup { Signature = "crystalreport", Type = "Crystal Report", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/PublishedReport.png", ModelType = BIModelType.CrystalDashboardPage });
        }

        /// <summary>
        /// Ensures model holds a usable session, reusing an existing SessionId when possible.
        /// Nothing happens unless the CheckOBIEESession setting parses as true, and nothing happens
        /// when sap_bi_sdk_type is null or is neither SAPBOSdk nor REST.
        /// </summary>
        public void CreateSAPSession(BIModel model)
        {
            try
            {
                bool ignoreCertificate = false;
                // bool.TryParse yields false for text that is not "true" or "false", so any other
                // value in this setting skips the whole method body.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out ignoreCertificate);
                if (ignoreCertificate)
                {

                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    // The callback accepts a server certificate only when the platform reports no
                    // SSL policy errors. It is assigned to the static ServicePointManager, so it
                    // applies to every request in the process, not just this model.
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                    int idletime = 100;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out idletime);
                    // The setting is read as seconds and converted to milliseconds: 100 becomes
                    // 100000. TryParse writes 0 when the text does not parse, which replaces the
                    // starting value of 100.
                    ServicePointManager.MaxServicePointIdleTime = idletime * 1000;

                    int timeoutValue = 0;
                    // Shared by both paths; the REST path multiplies it by 1000, so it is read as
                    // seconds there (30 gives a 30000 ms request timeout).
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeoutValue);
                    if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                    {
                        // Keeps the part of Url before the first "BOE" or "InfoViewApp" marker, so
                        // a Url of the form server-root/BOE/... becomes server-root/ and then
                        // server-root/dswsbobje/services/Session. Empty pieces are dropped, so a
                        // Url that starts with a marker keeps the text after it.
                        string serviceUrl = (model.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries)).FirstOrDefault();
                        serviceUrl = serviceUrl + ("dswsbobje/services/");

                        string sessionPath = serviceUrl + "Session";
                        Connection connection = new Connection(sessionPath);
                        connection.TimeOut = timeoutValue;

                        BusinessObjects.DSWS.Session.EnterpriseCredential boCredential = new BusinessObjects.DSWS.Session.EnterpriseCredential();
                        boCredential.Login = model.UserName;
                        boCredential.Password = model.Password;
                        boCredential.Domain = model.Bi_namespace;
                        boCredential.AuthType = model.Selected_AuthType.authType.ToString();

                        int customSessionExpiryTime = 0;
                        // Refresh interval in seconds; if it is missing or unparsed it becomes 0,
                        // and then an existing session is checked on every call.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out customSessionExpiryTime);
                        if (!(string.IsNullOrEmpty(model.SessionId)))
                        {
                            // With an interval of 600, a session whose time stamp is 600 or more
                            // seconds old is checked; a younger one is reused without contacting
                            // the server.
                            if (model.CookieSession_CreatedTime.AddSeconds(customSessionExpiryTime) <= DateTime.Now)
                            {
                                // A dead session is logged off and SessionId cleared, which is
                                // what makes the login block below run. A live one is kept.
                                if (!(IsSessionAlive(model)))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Debug, string.Format("SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                                }
                                // The time stamp is reset whether or not the session was alive, so
                                // the next liveness check waits a full interval again.
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        // Runs both for a model that never had a session and for one just cleared
                        // above.
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            // For Selenium-based connection types, CheckSeleniumConnection is run
                            // on the model before the new login.
                            if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumMulti)
                            {
                                double time = 0;
                                Cookie_Container.CheckSeleniumConnection(model, true, ref time, false, false, false);
                            }
                            // A new Session object is bound to the Session service Connection and
                            // logs in with the Enterprise credential built above; a failed login
                            // throws and ends in the catch blocks at the bottom.
                            model.wSession = new BusinessObjects.DSWS.Session.Session(connection);
                            model.wSession.Login(boCredential);
                            if (model.wSession != null)
                            {
                                BusinessObjects.DSWS.Session.SessionInfo sessioninfo = model.wSession.GetSessionInfo();
                                // DefaultToken from the session info becomes the model's
                                // SessionId, which the checks above use to decide reuse.
                                model.SessionId = sessioninfo.DefaultToken;
                                Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);

                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                            // The cookie container from the DSWS connection is kept on the model
                            // for use with this session.
                            model.Cookie = (CookieContainer)model.wSession.ConnectionState.CookieContainer;
                        }
                        // Reapplies the timeout to a reused session's connection; any exception
                        // here is swallowed so it cannot stop the method.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = timeoutValue;
                            }
                        }
                        catch
                        {

                        }
                    }
                    else if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    {

                        string restURI = string.Empty;
                        // Keeps the text before the first "biprws" in SAP_Rest_Url, then appends
                        // "biprws/logon/long" to reach the REST logon resource.
                        restURI = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        restURI = restURI + ("biprws/logon/long");

                        XmlDocument doc = new XmlDocument();
                        // Builds the logon body in the BI platform REST namespace. Namespace, user
                        // name and password go through SecurityElement.Escape so characters such
                        // as & or < cannot break the XML; the auth type is inserted as the enum's
                        // text.
                        doc.LoadXml("<attrs xmlns='http://www.sap.com/rws/bip/'><attr name='cms' type='string'>" + System.Security.SecurityElement.Escape(model.Bi_namespace) + "</attr><attr name='userName' type='string'>" + System.Security.SecurityElement.Escape(model.UserName) + "</attr><attr name='password' type='string'>" + System.Security.SecurityElement.Escape(model.Password) + "</attr><attr name='auth' type='string' possibilities='secEnterprise,secLDAP,secWinAD'>" + model.Selected_AuthType.authType.ToString() + "</attr></attrs>");
                        // The body is encoded as UTF-8, matching the encoding used to size and
                        // send it.
                        byte[] Parameter = Encoding.UTF8.GetBytes(doc.OuterXml);

                        int customSessionExpiryTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out customSessionExpiryTime);
                        if (!(string.IsNullOrEmpty(model.SessionId)))
                        {
                            if (model.CookieSession_CreatedTime.AddSeconds(customSessionExpiryTime) <= DateTime.Now)
                            {
                                if (!(IsSessionAlive(model)))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Debug, string.Format("SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                                }
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumMulti)
                            {
                                double time = 0;
                                Cookie_Container.CheckSeleniumConnection(model, true, ref time, false, false, false);
                            }
                            Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + restURI);
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(restURI);

                            try
                            {
                                string value = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                // Enum.Parse throws for a value that is not a
                                // NetWorkConnectionType name; the catch below logs that and the
                                // request goes on with no credentials set here.
                                NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), value);

                                // The three checks are independent ifs on the enum name; at most
                                // one can match, and any other name leaves Credentials untouched.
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
                                    string uname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();

                                    request.Credentials = new NetworkCredential(uname, pwd, domain);
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            request.Method = "POST";
                            request.ContentType = "application/xml";
                            // CommonTimeOut seconds become the millisecond timeout; an unparsed
                            // setting gives 0.
                            request.Timeout = timeoutValue * 1000;
                            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool allowAutoRedirect = false;
                            // Redirects stay off unless this setting parses as true.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                            request.AllowAutoRedirect = allowAutoRedirect;
                            if (allowAutoRedirect)
                            {
                                // The redirect limit is applied only when enabled.
                                // WebRequestMaxNoOfRedirects must be a number above zero here,
                                // because the setter rejects 0 or less with an exception.
                                request.AllowAutoRedirect = allowAutoRedirect;
                                int redirects = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out redirects);
                                request.MaximumAutomaticRedirections = redirects;
                            }

                            bool isKeepAliveIncluded = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out isKeepAliveIncluded);
                            // Keep-alive is on only when IncludeKeepAlive parses as true.
                            request.KeepAlive = isKeepAliveIncluded;
                            // ContentLength must equal the exact number of bytes written below.
                            // The body is sized in the same encoding it is sent in.
                            request.ContentLength = Parameter.Length;
                            // Sends the model's additional cookies; this may be null after the
                            // session was cleared above.
                            request.CookieContainer = model.Additional_cookie;

                            using (Stream writer = request.GetRequestStream())
                            {
                                writer.Write(Parameter, 0, Parameter.Length);
                            }

                            string resultXML;
                            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                // The whole response body is read as UTF-8 before parsing, so the
                                // response and reader are closed first.
                                resultXML = reader.ReadToEnd().ToString();
                            }
                            // The logon token is taken from the first attr element in the
                            // response.
                            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(resultXML)))
                            {
                                xmlReader.ReadToFollowing("attr");
                                // The token is stored wrapped in double quotes: a token abc is
                                // stored as "abc" with the quote characters included.
                                model.SessionId = "\"" + xmlReader.ReadElementContentAsString() + "\"";
                            }
                            // Marks the new session's time stamp; the refresh check above counts
                            // the interval from here.
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                }
            }
            catch (BusinessObjects.DSWS.DSWSException wex)
            {
                // DSWS failures are logged, then each detail is written in its own guarded call,
                // because InnerException can be null and its ToString would then throw. No
                // exception leaves the method, so callers learn of failure only from the state
                // left on the model.
                Logger4Net.WriteException(wex);
                try { Logger4Net.Write(LogLevel.Error, wex.CauseMessage); } catch { }
                try { Logger4Net.Write(LogLevel.Error, wex.StackTrace); } catch { }
                try { Logger4Net.Write(LogLevel.Error, wex.Message); } catch { }
                try { Logger4Net.Write(LogLevel.Error, wex.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                // All other failures, including REST HTTP errors and XML parse errors, are logged
                // and swallowed the same way.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
