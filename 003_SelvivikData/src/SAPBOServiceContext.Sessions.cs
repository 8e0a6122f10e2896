/*
 * Logs a BIModel on to an SAP BusinessObjects server and stores the resulting token, cookies and
 * session object on the model. It uses the DSWS web-service SDK for the Java SDK type, or posts an
 * XML logon to the REST biprws endpoint. Both CreateSAPSession overloads first set process-wide
 * ServicePointManager options, then, only when CheckOBIEESession is true, reuse the stored
 * SessionId until the refresh interval passes and IsSessionAlive fails. CreateSessionId calls
 * CreateSAPSession, returns the token, and copies the session state to a matching
 * WebiFileConnection ancestor and down through ChildRecursive. Errors are logged and swallowed;
 * the ref overload also reports them through message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS.ReportEngine;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;


namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Logs on with the model's credentials. The timeout argument is used as is for the DSWS
        /// connection, and multiplied by 1000 as the REST request timeout in milliseconds.
        /// Exceptions never escape this method: DSWS and all other failures are only logged, so
        /// callers must inspect model.SessionId or model.wSession afterwards to learn whether a
        /// session exists.
        /// </summary>
        public void CreateSAPSession(BIModel model, int timeout)
        {
            try
            {
                bool checkSession = false;

                // If the value doesn't parse as a boolean, checkSession is false and only the
                // ServicePointManager settings below take effect.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                // These ServicePointManager settings are static and apply to every HTTP connection
                // the process opens afterwards, not only to this logon. POST bodies go out without
                // waiting for a 100-Continue reply, and up to 48 concurrent connections are
                // allowed per endpoint.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // Server certificates are accepted only when the platform reports no SSL policy
                // errors. Assigning this callback replaces any other callback for the whole
                // process.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                                                                                        {
                                                                                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                                                                                        };

                // SystemDefault lets the operating system choose the TLS version.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                // The setting is read in seconds and converted to milliseconds, e.g. 30 gives an
                // idle time of 30000 ms. TryParse writes 0 to delay when parsing fails, so the
                // initial 100 is overwritten rather than kept.
                int delay = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out delay);
                System.Net.ServicePointManager.MaxServicePointIdleTime = delay * 1000;
                // With the check disabled nothing below runs. A model whose sap_bi_sdk_type is
                // null, or neither Java nor REST, also gets no session.
                if (checkSession == true)
                {
                    if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                    {
                        // The DSWS base address is the text before the first BOE or InfoViewApp
                        // segment of model.Url, e.g. prefix/BOE/BI yields prefix/ and the service
                        // address becomes prefix/dswsbobje/services/Session. RemoveEmptyEntries
                        // skips an empty leading piece. For an empty Url, FirstOrDefault gives
                        // null, which the concatenation treats as empty text.
                        string url_Part1 = model.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        url_Part1 = url_Part1 + "dswsbobje/services/";
                        string sessionURL = url_Part1 + "Session";
                        BusinessObjects.DSWS.Connection wconn = new BusinessObjects.DSWS.Connection(sessionURL);
                        wconn.TimeOut = timeout;
                        // Credentials are only built here and are sent solely when a new login is
                        // needed below; AuthType is the name of the selected authentication enum
                        // value.
                        var enterprisecredentials = new EnterpriseCredential
                        {
                            Login = model.UserName,
                            Password = model.Password,
                            Domain = model.Bi_namespace,
                            AuthType = model.Selected_AuthType.authType.ToString()
                        };
                        // interval is in seconds. If the setting doesn't parse it is 0, so every
                        // call with a stored session checks liveness.
                        int interval = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        // Refresh rule: a stored session is reused until CookieSession_CreatedTime
                        // plus interval is reached. Example with interval 300: a session stamped
                        // at T is not checked at T+299 s but is checked at T+300 s. If
                        // IsSessionAlive then returns false, Logoff runs and the token, both
                        // cookie containers and the session object are cleared, so the block below
                        // logs on again.
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                            {
                                if (!IsSessionAlive(model))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Info, $"SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {model.Name} - User: {model.ActualUserName}");
                                }
                                // The stamp is reset whether or not the session was alive, so a
                                // live session is not rechecked for another full interval.
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        // Reached with no prior session or after the clearing above.
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            // Cookie_Container.CheckSeleniumConnection runs before the DSWS login
                            // only for SAPBICommonConnection and SAPBOWebIModel connections;
                            // elapsedTime is passed by ref and not read afterwards.
                            if (model.BI_Conn_Type != BIConnectionType.WebiFileConnection && model.BI_Conn_Type != BIConnectionType.UnivBIConnection)
                            {
                                if (model.BI_Conn_Type == BIConnectionType.SAPBICommonConnection || model.BI_Conn_Type == BIConnectionType.SAPBOWebIModel)
                                {
                                    double elapsedTime = 0;
                                    Cookie_Container.CheckSeleniumConnection(model, true, ref elapsedTime);
                                }
                            }
                            // The new session object is stored on the model before Login. A
                            // DSWSException from Login or GetSessionInfo therefore reaches the
                            // first catch below with wSession already set and SessionId still
                            // empty.
                            model.wSession = new Session(wconn);
                            model.wSession.Login(enterprisecredentials);
                            if (model.wSession != null)
                            {
                                // DefaultToken from the session info becomes SessionId; in this
                                // branch it is stored without the surrounding quotes the REST
                                // branch adds.
                                var sessionInfo = model.wSession.GetSessionInfo();
                                model.SessionId = sessionInfo.DefaultToken;
                                Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);

                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                            // Cookie receives the DSWS connection's cookie container, which
                            // CreateSessionId later copies to related models together with the
                            // token.
                            model.Cookie = model.wSession.ConnectionState.CookieContainer;
                        }
                        // Runs for reused sessions too, so the timeout from this call replaces
                        // whatever the stored session had; any failure while setting it is
                        // ignored.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = timeout;
                            }
                        }
                        catch
                        {

                        }
                    }
                    else if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    {
                        // In the REST branch this check runs on every call, before the refresh
                        // test, and again below when a fresh logon is needed.
                        if (model.BI_Conn_Type != BIConnectionType.WebiFileConnection && model.BI_Conn_Type != BIConnectionType.UnivBIConnection)
                        {
                            if (model.BI_Conn_Type == BIConnectionType.SAPBICommonConnection || model.BI_Conn_Type == BIConnectionType.SAPBOWebIModel)
                            {
                                double elapsedTime = 0;
                                Cookie_Container.CheckSeleniumConnection(model, true, ref elapsedTime);
                            }
                        }
                        string url = string.Empty;
                        // The logon address is the text before the first biprws in SAP_Rest_Url
                        // followed by biprws/logon/long, e.g. prefix/biprws/ gives
                        // prefix/biprws/logon/long.
                        url = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        url = url + "biprws/logon/long";
                        XmlDocument doc = new XmlDocument();
                        // The logon body is built on every call, even when the stored session is
                        // later reused. Namespace, user name and password pass through
                        // SecurityElement.Escape so characters such as & or < can't break the XML;
                        // the auth value is the enum name inserted as is. LoadXml parses the text,
                        // so malformed input throws before any request is sent.
                        doc.LoadXml("<attrs xmlns='http://www.sap.com/rws/bip/'><attr name='cms' type='string'>" + System.Security.SecurityElement.Escape(model.Bi_namespace) + "</attr><attr name='userName' type='string'>" + System.Security.SecurityElement.Escape(model.UserName) + "</attr><attr name='password' type='string'>" + System.Security.SecurityElement.Escape(model.Password) + "</attr><attr name='auth' type='string' possibilities='secEnterprise,secLDAP,secWinAD'>" + model.Selected_AuthType.authType.ToString() + "</attr></attrs>");
                        // OuterXml is serialised from the parsed document and encoded as UTF-8;
                        // the byte count, not the character count, later goes into ContentLength.
                        byte[] PostData = Encoding.UTF8.GetBytes(doc.OuterXml);
                        int interval = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        // Same refresh rule as the DSWS branch: reuse until the interval passes,
                        // then verify with IsSessionAlive and clear everything on failure.
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                            {
                                if (!IsSessionAlive(model))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Info, $"SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {model.Name} - User: {model.ActualUserName}");
                                }
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.BI_Conn_Type != BIConnectionType.WebiFileConnection && model.BI_Conn_Type != BIConnectionType.UnivBIConnection)
                            {
                                if (model.BI_Conn_Type == BIConnectionType.SAPBICommonConnection || model.BI_Conn_Type == BIConnectionType.SAPBOWebIModel)
                                {
                                    double elapsedTime = 0;
                                    Cookie_Container.CheckSeleniumConnection(model, true, ref elapsedTime);
                                }
                            }
                            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                            // A new HttpWebRequest is built for each logon; WebRequest.Create
                            // throws for a malformed address, which the generic catch logs.
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                            try
                            {
                                // NetworkCredentialsType must name a NetWorkConnectionType member.
                                // Enum.Parse throws for any other value; the catch below logs it
                                // and the request continues with no credentials set. Only the
                                // three names compared below assign credentials.
                                string networkCredenials = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                var networkCred_switch = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredenials);
                                if (networkCred_switch.ToString() == "DefaultCredentials")
                                {
                                    // DefaultCredentials and DefaultNetworkCredentials both answer
                                    // server authentication challenges with the process's current
                                    // Windows identity.
                                    request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }
                                if (networkCred_switch.ToString() == "DefaultNetworkCredentials")
                                {
                                    request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                }
                                if (networkCred_switch.ToString() == "CustomNetworkCredentials")
                                {
                                    // A custom account is read from three settings and combined
                                    // into a NetworkCredential of user name, password and domain.
                                    var customNetwork_username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    var customNetwork_password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    var customNetwork_domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    request.Credentials = new System.Net.NetworkCredential(customNetwork_username, customNetwork_password, customNetwork_domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Method and content type match the XML logon document written to the
                            // request stream below.
                            request.Method = "POST";
                            request.ContentType = "application/xml";
                            // timeout is in seconds here, e.g. 60 gives 60000 ms, which covers
                            // GetRequestStream and GetResponse.
                            request.Timeout = timeout * 1000;
                            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool allowAutoRedirect = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                            request.AllowAutoRedirect = allowAutoRedirect;
                            // The redirect limit is set only when the setting parses as true.
                            // Otherwise AllowAutoRedirect is false and redirects are not followed.
                            if (allowAutoRedirect)
                            {
                                request.AllowAutoRedirect = allowAutoRedirect;
                                int maxRedirect = 0;
                                // MaximumAutomaticRedirections rejects values of zero or less. A
                                // missing or zero WebRequestMaxNoOfRedirects therefore throws
                                // here, and the generic catch ends the logon.
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirect);
                                request.MaximumAutomaticRedirections = maxRedirect;
                            }
                            bool includeKeepAlive = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                            // With KeepAlive false the connection is not kept open for reuse after
                            // the response.
                            request.KeepAlive = includeKeepAlive;
                            // ContentLength must be set before GetRequestStream, because the
                            // stream is sized to it and writing a different byte count fails.
                            request.ContentLength = PostData.Length;
                            // Additional_cookie supplies cookies to the request and receives any
                            // the server sets; when it is null, no cookies are sent or kept.
                            request.CookieContainer = model.Additional_cookie;
                            // Disposing the stream completes the body. GetResponse then throws
                            // WebException for error status codes such as 401, and the generic
                            // catch logs it.
                            using (var stream = request.GetRequestStream())
                            {
                                stream.Write(PostData, 0, PostData.Length);
                            }
                            string resxml;
                            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                            using (StreamReader responseStream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                // The whole response is read as UTF-8 text before any parsing.
                                resxml = responseStream.ReadToEnd().ToString();
                            }
                            resxml.Replace("&#38", "&").Replace("&amp;", "&");
                            // ReadToFollowing moves to the first attr element in document order,
                            // and its text becomes the token. If the response has no attr element,
                            // ReadElementContentAsString throws and SessionId stays empty.
                            using (XmlReader reader = XmlReader.Create(new StringReader(resxml)))
                            {
                                reader.ReadToFollowing("attr");
                                // The token is stored wrapped in literal double quotes, so every
                                // later user of SessionId in the REST case receives it quoted.
                                model.SessionId = "\"" + reader.ReadElementContentAsString() + "\"";
                            }
                            // The stamp is set only after the token was parsed; it starts the
                            // refresh interval for this session.
                            model.CookieSession_CreatedTime = DateTime.Now;
                            Logger4Net.Write(LogLevel.Info, "Created Session ID for : " +  model.ActualUserName);

                        }
                    }
                }
            }
            catch (DSWSException dsw_ex)
            {
                // This handler must precede catch (Exception) because it is more specific; it also
                // logs the CauseMessage the SDK exception carries.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(dsw_ex);
                // Each detail is logged in its own try with an empty catch, so a failure in one
                // write, such as ToString on a null InnerException, doesn't stop the others.
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including web, XML and configuration errors from the REST
                // path, is logged with the user name and swallowed.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Follows the same logon flow as the timeout overload, but takes its timeout from the
        /// CommonTimeOut setting and reports errors to the caller through message. checkSelenium is
        /// consulted only in the Java branch. Both CheckSeleniumConnection calls in this overload
        /// pass two extra arguments, false and true.
        /// </summary>
        public void CreateSAPSession(BIModel model, ref string message, bool checkSelenium = true)
        {
            try
            {
                bool checkSession = false;

                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);

                // Process-wide connection settings identical to the other overload; whichever call
                // runs last leaves its values in place.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                int delay = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out delay);
                System.Net.ServicePointManager.MaxServicePointIdleTime = delay * 1000;

                if (checkSession == true)
                {
                    // CommonTimeOut is read in seconds. A value that doesn't parse gives 0, which
                    // becomes both the DSWS connection timeout and a REST request timeout of 0 ms.
                    int timeout = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);

                    if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                    {
                        // DSWS session address is derived from model.Url as in the other overload.
                        string url_Part1 = model.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        url_Part1 = url_Part1 + "dswsbobje/services/";
                        string sessionURL = url_Part1 + "Session";
                        BusinessObjects.DSWS.Connection wconn = new BusinessObjects.DSWS.Connection(sessionURL);
                        wconn.TimeOut = timeout;
                        var enterprisecredentials = new EnterpriseCredential
                        {
                            Login = model.UserName,
                            Password = model.Password,
                            Domain = model.Bi_namespace,
                            AuthType = model.Selected_AuthType.authType.ToString()
                        };
                        int interval = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        // Refresh rule as above: after the interval, a session that IsSessionAlive
                        // rejects is logged off and cleared.
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                            {
                                if (!IsSessionAlive(model))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Info, $"SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {model.Name} - User: {model.ActualUserName}");
                                }
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            // With checkSelenium false the DSWS login goes ahead without calling
                            // CheckSeleniumConnection.
                            if (checkSelenium == true)
                            {
                                if (model.BI_Conn_Type != BIConnectionType.WebiFileConnection && model.BI_Conn_Type != BIConnectionType.UnivBIConnection)
                                {
                                    if (model.BI_Conn_Type == BIConnectionType.SAPBICommonConnection || model.BI_Conn_Type == BIConnectionType.SAPBOWebIModel)
                                    {
                                        double elapsedTime = 0;
                                        Cookie_Container.CheckSeleniumConnection(model, true, ref elapsedTime,false,true);
                                    }
                                }
                            }
                            // If Login throws, the model keeps this unlogged session object while
                            // SessionId stays empty, and the DSWS handler fills message.
                            model.wSession = new Session(wconn);
                            model.wSession.Login(enterprisecredentials);
                            if (model.wSession != null)
                            {
                                var sessionInfo = model.wSession.GetSessionInfo();
                                model.SessionId = sessionInfo.DefaultToken;
                                Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);

                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                            // The DSWS connection's cookie container is stored on the model for
                            // later sharing.
                            model.Cookie = model.wSession.ConnectionState.CookieContainer;
                        }
                        try
                        {
                            if (model.wSession != null)
                            {
                                // The timeout applies to a reused session as well; failures here
                                // are ignored.
                                model.wSession.Connection.TimeOut = timeout;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    {
                        // Unlike the other overload's REST branch, no CheckSeleniumConnection call
                        // precedes the refresh test here, and checkSelenium is not consulted in
                        // this branch.
                        string url = string.Empty;
                        url = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        url = url + "biprws/logon/long";
                        XmlDocument doc = new XmlDocument();
                        // Same escaped XML logon document as the other overload.
                        doc.LoadXml("<attrs xmlns='http://www.sap.com/rws/bip/'><attr name='cms' type='string'>" + System.Security.SecurityElement.Escape(model.Bi_namespace) + "</attr><attr name='userName' type='string'>" + System.Security.SecurityElement.Escape(model.UserName) + "</attr><attr name='password' type='string'>" + System.Security.SecurityElement.Escape(model.Password) + "</attr><attr name='auth' type='string' possibilities='secEnterprise,secLDAP,secWinAD'>" + model.Selected_AuthType.authType.ToString() + "</attr></attrs>");
                        byte[] PostData = Encoding.UTF8.GetBytes(doc.OuterXml);
                        int interval = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out interval);
                        // Same refresh rule, applied before deciding whether a REST logon is
                        // needed.
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.CookieSession_CreatedTime.AddSeconds(interval) <= DateTime.Now)
                            {
                                if (!IsSessionAlive(model))
                                {
                                    Logoff(model);
                                    model.SessionId = string.Empty;
                                    model.SessionId = string.Empty;
                                    model.Cookie = null;
                                    model.Additional_cookie = null;
                                    model.wSession = null;
                                    Logger4Net.Write(LogLevel.Info, $"SAP Session exists but expired(refresh interval).Generating SAP Session for - Connection: {model.Name} - User: {model.ActualUserName}");
                                }
                                model.CookieSession_CreatedTime = DateTime.Now;
                            }
                        }
                        if (string.IsNullOrEmpty(model.SessionId))
                        {
                            if (model.BI_Conn_Type != BIConnectionType.WebiFileConnection && model.BI_Conn_Type != BIConnectionType.UnivBIConnection)
                            {
                                if (model.BI_Conn_Type == BIConnectionType.SAPBICommonConnection || model.BI_Conn_Type == BIConnectionType.SAPBOWebIModel)
                                {
                                    double elapsedTime = 0;
                                    Cookie_Container.CheckSeleniumConnection(model, true, ref elapsedTime, false, true);
                                }
                            }
                            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                            try
                            {
                                // Credential selection matches the other overload: an unknown
                                // NetworkCredentialsType is logged and the request goes out
                                // without credentials.
                                string networkCredenials = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                var networkCred_switch = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredenials);
                                if (networkCred_switch.ToString() == "DefaultCredentials")
                                {
                                    request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }
                                if (networkCred_switch.ToString() == "DefaultNetworkCredentials")
                                {
                                    request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                }
                                if (networkCred_switch.ToString() == "CustomNetworkCredentials")
                                {
                                    var customNetwork_username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    var customNetwork_password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    var customNetwork_domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    request.Credentials = new System.Net.NetworkCredential(customNetwork_username, customNetwork_password, customNetwork_domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            request.Method = "POST";
                            request.ContentType = "application/xml";
                            // timeout here comes from CommonTimeOut, converted from seconds to
                            // milliseconds.
                            request.Timeout = timeout * 1000;
                            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool allowAutoRedirect = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                            request.AllowAutoRedirect = allowAutoRedirect;
                            if (allowAutoRedirect)
                            {
                                request.AllowAutoRedirect = allowAutoRedirect;
                                int maxRedirect = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirect);
                                request.MaximumAutomaticRedirections = maxRedirect;
                            }
                            bool includeKeepAlive = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                            request.KeepAlive = includeKeepAlive;
                            request.ContentLength = PostData.Length;
                            // The model's Additional_cookie container is both sent and updated by
                            // this request.
                            request.CookieContainer = model.Additional_cookie;
                            using (var stream = request.GetRequestStream())
                            {
                                stream.Write(PostData, 0, PostData.Length);
                            }
                            string resxml;
                            // Error status codes make GetResponse throw; the generic catch below
                            // puts the exception text into message.
                            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                            using (StreamReader responseStream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                resxml = responseStream.ReadToEnd().ToString();
                            }
                            resxml.Replace("&#38", "&").Replace("&amp;", "&");
                            using (XmlReader reader = XmlReader.Create(new StringReader(resxml)))
                            {
                                reader.ReadToFollowing("attr");
                                // The REST token is stored in literal double quotes, as in the
                                // other overload.
                                model.SessionId = "\"" + reader.ReadElementContentAsString() + "\"";
                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                }

            }
            catch (DSWSException dsw_ex)
            {
                // Appends the SDK's CauseMessage, or Message when that is empty, to the caller's
                // message before the detailed logging.
                Logger4Net.WriteException(dsw_ex);
                
                if(!string.IsNullOrEmpty(dsw_ex.CauseMessage))
                {
                    message = message + " " + dsw_ex.CauseMessage;
                }
                else
                {
                    message = message + " " + dsw_ex.Message;
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.InnerException.ToString());
                }
                catch
                {
                }
                // On return, message holds CauseMessage when it is non-empty, otherwise Message;
                // this replaces both the caller's text and the appended form built above.
                if(!string.IsNullOrEmpty(dsw_ex.CauseMessage))
                {
                    message = dsw_ex.CauseMessage;
                }
                else
                {
                    message = dsw_ex.Message;
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Other failures hand the exception's Message to the caller through message.
                message = ex.Message;
                Logger4Net.WriteException(ex);

            }
        }

        /// <summary>
        /// Returns the session token for the model, or an empty string when CheckOBIEESession is
        /// off or logon fails; exceptions are logged, never thrown. After a successful logon it
        /// copies the model's token, cookies, session object and stamp to related models in its
        /// Parent and Children tree.
        /// </summary>
        public string CreateSessionId(BIModel model)
        {
            string sessionId = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);

                bool checkSession = false;

                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkSession);
                if (checkSession == true)
                {
                    if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                    {
                        // The session is created by the CreateSAPSession call with only the model,
                        // and the token is then read again from the DSWS session info.
                        CreateSAPSession(model);

                        if (model.wSession != null)
                        {
                            // GetSessionInfo is a further call on the stored session; a
                            // DSWSException here goes to the handler below and the method returns
                            // an empty string.
                            SessionInfo sessionInfo = model.wSession.GetSessionInfo();
                            sessionId = sessionInfo.DefaultToken;
                            Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);

                        }

                    }
                    else
                    {
                        // Any other SDK type, including a null sap_bi_sdk_type, also goes through
                        // CreateSAPSession and returns model.SessionId, which is empty if no logon
                        // happened.
                        CreateSAPSession(model);
                        if (!string.IsNullOrEmpty(model.SessionId))
                            sessionId = model.SessionId;
                        Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                    }
                    // Propagation happens only when a token exists; in the Java case this replaces
                    // the DefaultToken read above with model.SessionId.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        sessionId = model.SessionId;
                        // Walks upward to the nearest ancestor with the same Mapping whose
                        // ModelType is WebiFileConnection. Example: model M under P under G, where
                        // only G matches: parent moves from M to P, G is found as P.Parent, and
                        // G's stamp is compared with P's.
                        var parent = model;
                        var ultimateparent = model;
                        while (parent.Parent != null)
                        {
                            if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.WebiFileConnection)
                            {

                                // The ancestor takes M's session state only when its own stamp is
                                // not newer than that of the node just below it; equal stamps
                                // still copy.
                                if (parent.Parent.CookieSession_CreatedTime <= parent.CookieSession_CreatedTime)
                                {
                                    parent.Parent.Additional_cookie = model.Additional_cookie;
                                    parent.Parent.Cookie = model.Cookie;
                                    parent.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    parent.Parent.SessionId = model.SessionId;
                                    parent.Parent.wSession = model.wSession;
                                }
                                // ultimateparent stays the model itself when no ancestor matches,
                                // so pushing down then starts at the model.
                                ultimateparent = parent.Parent;
                                break;
                            }
                            else
                            {
                                parent = parent.Parent;
                            }
                        }
                        // From the matching ancestor, or from the model, ChildRecursive pushes the
                        // state down to every descendant with an older stamp.
                        if (ultimateparent.Children != null)
                        {
                            ChildRecursive(ultimateparent);
                        }
                    }
                }
            }
            catch (DSWSException dsw_ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(dsw_ex);
                // sessionId is emptied on failure, so a token obtained before the exception is not
                // returned.
                sessionId = "";
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, dsw_ex.InnerException.ToString());
                }
                catch
                {
                }
                sessionId = string.Empty;
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(ex);
                // Any other failure also returns an empty token after logging.
                sessionId = "";
            }
            // Callers get string.Empty on every failure path as well as when session checking is
            // disabled.
            return sessionId;
        }

		/// <summary>
		/// Copies a parent's token, cookies, session object and stamp into each non-null child
		/// whose stamp is strictly older than the parent's; equal stamps are left alone. Traversal
		/// is depth-first and continues into every non-null child whether or not it was updated.
		/// Because the parent's stamp is copied as well, an updated child then passes the same
		/// state on to its own older children.
		/// </summary>
		private void ChildRecursive(BIModel parent)
        {
            foreach (var child in parent.Children)
            {
                if (child != null)
                {
                    if (child.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        child.Additional_cookie = parent.Additional_cookie;
                        child.Cookie = parent.Cookie;
                        child.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        child.SessionId = parent.SessionId;
                        child.wSession = parent.wSession;
                    }
                    ChildRecursive(child);
                }
            }
        }
    }

}
