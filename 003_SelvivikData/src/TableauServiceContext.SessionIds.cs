/*
 * Signs a BIModel in to a server and keeps the resulting session state on the model.
 * CreateSessionId_Error posts an XML credentials request to a REST sign-in endpoint and reads the
 * token, site id and user id from the reply. CreateSeleniumSession instead checks for a
 * workgroup_session_id cookie. Both methods do nothing and return an empty string unless the
 * CheckOBIEESession setting parses as true. Both first re-check an existing session once its
 * refresh interval has passed, and clear it when it is dead so that a new one is made. Exceptions
 * are caught, their message is written to the ref parameter, and an empty string is returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Returns model.SessionId after any sign-in. It returns empty when the check setting is
        /// off, when no token came back, or when a step threw, and in the last case
        /// exception_message holds the exception's message. When IsImpersonate is set, a second
        /// sign-in runs and its reply overwrites the session fields taken from the first.
        /// </summary>
        public string CreateSessionId_Error(BIModel model, ref string exception_message, bool resetDriver = false)
        {
            // Stays empty unless the closing check finds a session id on the model.
            string str = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);
                bool globalchecksession = false;
                // An unparsable value leaves this false, so the method skips all work below and
                // returns an empty string.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out globalchecksession);
                // ServicePointManager settings are process-wide, so these lines affect every later
                // HttpWebRequest in the process, not only the sign-in.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxservicepointidletime = 100;
                // TryParse writes 0 into the out variable when it fails, so an unparsable value
                // gives 0 rather than the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxservicepointidletime);
                // The setting is in seconds and the property takes milliseconds, so a value of 100
                // becomes 100000.
                ServicePointManager.MaxServicePointIdleTime = maxservicepointidletime * 1000;
                if (globalchecksession)
                {
                    int refreshtime = 0;
                    // If this fails to parse, refreshtime is 0, and an existing session is probed
                    // on every call.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshtime);
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Worked case: a session created at 10:00:00 with an interval of 300 is
                        // probed on the first call at or after 10:05:00.
                        if (model.CookieSession_CreatedTime.AddSeconds(refreshtime) <= System.DateTime.Now)
                        {
                            // A session is dropped only when the probe reports it dead. Clearing
                            // SessionId is what makes the sign-in block below run again.
                            if (!IsSessionAlive(model))
                            {
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Logger4Net.Write(LogLevel.Info, string.Format("Tableau Session exists but expired(refresh interval).Generating Tableau Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            // The timestamp is reset whether or not the session was alive, so a
                            // live session is not probed again until another full interval has
                            // passed.
                            model.CookieSession_CreatedTime = System.DateTime.Now;
                        }
                    }
                    int i = 0;
                    // CommonTimeOut is in seconds. It sets the timeout of both sign-in requests
                    // and is passed to GetUserId.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out i);
                    var url = string.Empty;
                    // Everything from the first "signin" onward is cut off and "signin" is
                    // appended again. For example, ".../auth/signin" and ".../auth/" both become
                    // ".../auth/signin".
                    url = model.SAP_Rest_Url.Split(new[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url += "signin";

                    XmlDocument xmlDoc = new XmlDocument();
                    string ns = string.Empty;
                    try
                    {
                        // The first comma-separated entry is used as the site content URL. The
                        // empty catch covers a null Bi_namespace_display, whose Split call would
                        // throw.
                        ns = model.Bi_namespace_display.Split(new[] {","},StringSplitOptions.None).FirstOrDefault();
                    }
                    catch { }
                    if(string.IsNullOrEmpty(ns))
                    {
                        ns = string.Empty;
                    }
                    // "Default" in any letter case, with or without surrounding spaces, is sent as
                    // an empty contentUrl attribute.
                    if (ns.ToUpper().Trim() == "DEFAULT")
                    {
                        ns = string.Empty;
                    }
                    // In token mode, UserName is sent as the token name and AccessToken as the
                    // secret. Otherwise UserName and Password are sent. The secret and the
                    // password are HTML-encoded so that quotes or ampersands in them do not break
                    // the XML attribute.
                    if(model.UseAccessToken_Tableau)
                    {
                        xmlDoc.LoadXml("<tsRequest><credentials personalAccessTokenName=\"" + model.UserName + "\" personalAccessTokenSecret=\"" + WebUtility.HtmlEncode(model.AccessToken) + "\"><site contentUrl=\"" + ns + "\" /></credentials></tsRequest>");
                    }
                    else
                    {
                        xmlDoc.LoadXml("<tsRequest><credentials name=\"" + model.UserName + "\" password=\"" + WebUtility.HtmlEncode(model.Password) + "\"><site contentUrl=\"" + ns + "\" /></credentials></tsRequest>");
                    }
                    // The body is encoded as UTF-8, which is how the server reads it. ContentLength is
                    // taken from this array, so it stays consistent with the bytes written.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xmlDoc.OuterXml);

                    // Sign-in runs only when there is no session id, either because none was ever
                    // made or because it was cleared above. A live existing session is reused and
                    // returned as it is.
                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        // For the two Selenium_Tableau types this runs before the request is
                        // built, so any cookies it leaves in model.Additional_cookie are attached
                        // to the sign-in request further down.
                        if ((model.BI_Conn_Type == BIConnectionType.Selenium_Tableau) || (model.BI_Conn_Type == BIConnectionType.Selenium_Tableau_On_Premise))
                        {
                            double sessdou = 0;
                            Cookie_Container.CheckSeleniumConnection(model, true, ref sessdou, false, true, false);
                        }

                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                        try
                        {
                            var itemtype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            // Enum.Parse throws on a missing or unknown name. The catch below logs
                            // the error and lets the request go ahead with no credentials set.
                            // Only the three names compared here set credentials.
                            NetWorkConnectionType CredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), itemtype);
                            if (CredentialsType.ToString() == "DefaultCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (CredentialsType.ToString() == "DefaultNetworkCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (CredentialsType.ToString() == "CustomNetworkCredentials")
                            {
                                var user = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(user, password, domain);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                        request.Method = "POST";
                        request.ContentType = "application/xml";
                        // Seconds are converted to milliseconds; for example, a CommonTimeOut of
                        // 60 gives 60000.
                        request.Timeout = i * 1000;

                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                        bool allowredirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowredirect);
                        request.AllowAutoRedirect = allowredirect;
                        // AllowAutoRedirect follows the setting, so false or an unparsable value
                        // turns off following redirects. A missing or zero
                        // WebRequestMaxNoOfRedirects makes the MaximumAutomaticRedirections setter
                        // throw ArgumentException, which fails the whole sign-in.
                        if (allowredirect)
                        {
                            request.AllowAutoRedirect = allowredirect;
                            int maxredirects = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxredirects);
                            request.MaximumAutomaticRedirections = maxredirects;
                        }

                        bool keepalive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                        // Keep-alive stays off unless the setting parses as true.
                        request.KeepAlive = keepalive;

                        request.ContentLength = bytes.Length;
                        // The model's container is shared with the request, so cookies set by the
                        // response land in model.Additional_cookie. When it is null, cookies are
                        // neither sent nor kept.
                        request.CookieContainer = model.Additional_cookie;

                        // The body must be written and its stream closed before GetResponse is
                        // called.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(bytes, 0, bytes.Length);
                        }

                        string retData;
                        // GetResponse throws a WebException on an error status. The general catch
                        // handles it, so the method returns an empty string with the message set.
                        using (var response = (HttpWebResponse)request.GetResponse())
                        using (var stream1 = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            retData = stream1.ReadToEnd().ToString();
                        }

                        // XmlResolver is null, so no external resource is fetched while parsing,
                        // and entity expansion is capped at 1024 characters.
                        XmlReaderSettings settings1 = new XmlReaderSettings();
                        settings1.XmlResolver = null;
                        settings1.ProhibitDtd = false;
                        settings1.DtdProcessing = DtdProcessing.Parse;
                        settings1.MaxCharactersFromEntities = 1024;
                        var reader = XmlReader.Create(new StringReader(retData), settings1);
                        // Scans the reply in document order. From an element named credentials it
                        // takes the token attribute, and from site it takes id into both
                        // sap_item_CUID and SiteId. From user it takes id and then stops. Name
                        // matching ignores case. Elements without attributes are skipped, and
                        // without a user element the scan runs to the end.
                        while (!reader.EOF)
                        {
                            // MoveToContent skips whitespace and comments to the next content
                            // node. Read then advances, so each node is examined once.
                            reader.MoveToContent();
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "CREDENTIALS" && reader.HasAttributes)
                            {
                                model.SessionId = Convert.ToString(reader.GetAttribute("token"));                                
                            }
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "SITE" && reader.HasAttributes)
                            {
                                model.sap_item_CUID = Convert.ToString(reader.GetAttribute("id"));
                                model.SiteId = Convert.ToString(reader.GetAttribute("id"));
                            }
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "USER" && reader.HasAttributes)
                            {
                                model.Tab_UserId = Convert.ToString(reader.GetAttribute("id"));
                                break;
                            }
                            reader.Read();
                        }                        
                        // Marks the sign-in time from which the refresh interval is measured on
                        // later calls.
                        model.CookieSession_CreatedTime = System.DateTime.Now;
                    }
                    // This runs on every call with IsImpersonate set, even when an existing
                    // session was reused. GetUserId is called with the timeout in seconds to look
                    // up the impersonated user's id.
                    if (model.IsImpersonate)
                    {
                        string impersonateduserid=GetUserId(model, model.ImpersonateUserName, i);
                        XmlDocument xmlDoc2 = new XmlDocument();
                        if (model.UseAccessToken_Tableau)
                        {
                            // The body is the same as in the first request plus a user element
                            // carrying the looked-up id. The reply replaces SessionId, the site
                            // ids and Tab_UserId.
                            xmlDoc2.LoadXml("<tsRequest><credentials personalAccessTokenName=\"" + model.UserName + "\" personalAccessTokenSecret=\"" + WebUtility.HtmlEncode(model.AccessToken) + "\"><site contentUrl=\"" + ns + "\" /> <user id=\"" + impersonateduserid + "\" /></credentials></tsRequest>");
                        }
                        else
                        {
                            xmlDoc2.LoadXml("<tsRequest><credentials name=\"" + model.UserName + "\" password=\"" + WebUtility.HtmlEncode(model.Password) + "\"><site contentUrl=\"" + ns + "\" /> <user id=\"" + impersonateduserid + "\" /></credentials></tsRequest>");
                        }
                        byte[] bytes2 = System.Text.Encoding.UTF8.GetBytes(xmlDoc2.OuterXml);

                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                        // Network credentials, timeout, redirect, keep-alive and cookie settings
                        // are applied to this request exactly as to the first one, from the same
                        // configuration keys.
                        HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(url);

                        try
                        {
                            var itemtype2 = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType CredentialsType2 = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), itemtype2);
                            if (CredentialsType2.ToString() == "DefaultCredentials")
                            {
                                request2.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (CredentialsType2.ToString() == "DefaultNetworkCredentials")
                            {
                                request2.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (CredentialsType2.ToString() == "CustomNetworkCredentials")
                            {
                                var user = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request2.Credentials = new NetworkCredential(user, password, domain);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                        request2.Method = "POST";
                        request2.ContentType = "application/xml";
                        request2.Timeout = i * 1000;

                        request2.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                        bool allowredirect2 = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowredirect2);
                        request2.AllowAutoRedirect = allowredirect2;
                        if (allowredirect2)
                        {
                            request2.AllowAutoRedirect = allowredirect2;
                            int maxredirects2 = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxredirects2);
                            request2.MaximumAutomaticRedirections = maxredirects2;
                        }

                        bool keepalive2 = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive2);
                        request2.KeepAlive = keepalive2;

                        request2.ContentLength = bytes2.Length;
                        request2.CookieContainer = model.Additional_cookie;

                        // As with the first request, the body is written and the stream closed
                        // before the response is requested.
                        using (Stream requestStream2 = request2.GetRequestStream())
                        {
                            requestStream2.Write(bytes2, 0, bytes2.Length);
                        }

                        string retData2;
                        using (var response2 = (HttpWebResponse)request2.GetResponse())
                        using (var stream2 = new StreamReader(response2.GetResponseStream(), Encoding.UTF8))
                        {
                            retData2 = stream2.ReadToEnd().ToString();
                        }

                        XmlReaderSettings settings2 = new XmlReaderSettings();
                        settings2.XmlResolver = null;
                        settings2.ProhibitDtd = false;
                        settings2.DtdProcessing = DtdProcessing.Parse;
                        settings2.MaxCharactersFromEntities = 1024;

                        // Parsed with the same rules as the first reply. Afterwards Tab_UserId
                        // holds whatever user id this reply carries.
                        var reader2 = XmlReader.Create(new StringReader(retData2), settings2);
                        while (!reader2.EOF)
                        {
                            reader2.MoveToContent();
                            if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "CREDENTIALS" && reader2.HasAttributes)
                            {
                                model.SessionId = Convert.ToString(reader2.GetAttribute("token"));
                            }
                            if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "SITE" && reader2.HasAttributes)
                            {
                                model.sap_item_CUID = Convert.ToString(reader2.GetAttribute("id"));
                                model.SiteId = Convert.ToString(reader2.GetAttribute("id"));
                            }
                            if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "USER" && reader2.HasAttributes)
                            {
                                model.Tab_UserId = Convert.ToString(reader2.GetAttribute("id"));
                                break;
                            }
                            reader2.Read();
                        }
                        // Restarts the refresh interval from the impersonated sign-in.
                        model.CookieSession_CreatedTime = System.DateTime.Now;
                    }
                    // A reply without a token leaves SessionId empty, and the method then returns
                    // an empty string without setting exception_message.
                    if(!string.IsNullOrEmpty(model.SessionId))
                    {
                        str = model.SessionId;
                    }
                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (SoapException exception)
            {
                // SoapException is caught before Exception because it derives from it. The message
                // is copied and the return value cleared.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = exception.Message;
                str = string.Empty;
                SoapExceptionHelper exHelper = new SoapExceptionHelper(exception);
                // Each debug dump sits in its own try, so a failure while formatting one neither
                // stops the other nor escapes the method.
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(exception));
                }
                catch
                {

                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, exHelper.ToString());
                }
                catch
                {

                }
            }
            catch (Exception exception)
            {
                // Covers every other failure, including WebException from the requests, XML parse
                // errors, and failures while reading configuration.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = exception.Message;
                Logger4Net.WriteException(exception);
                str = string.Empty;
            }
            return str;
        }

        /// <summary>
        /// Returns "Success" when, after CheckSeleniumConnection, model.Additional_cookie holds a
        /// workgroup_session_id cookie whose value is non-empty once quotes are trimmed. Otherwise
        /// it returns empty, usually with exception_message set. It does not set model.SessionId.
        /// Connection types other than the two Selenium_Tableau ones return empty with no message.
        /// </summary>
        public string CreateSeleniumSession(BIModel model, ref string exception_message)
        {
            var session_Id = string.Empty;
            // GetCurrentMethod supplies this method's name for the entry and exit log lines.
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);
                bool globalchecksession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out globalchecksession);
                if (globalchecksession)
                {
                    int refreshtime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshtime);
                    // Same expiry probe as in CreateSessionId_Error: a dead session past its
                    // refresh interval is logged off and cleared, and the timestamp is reset in
                    // either case.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        if (model.CookieSession_CreatedTime.AddSeconds(refreshtime) <= System.DateTime.Now)
                        {
                            if (!IsSessionAlive(model))
                            {
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Logger4Net.Write(LogLevel.Info, string.Format("Tableau Session exists but expired(refresh interval).Generating Tableau Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            model.CookieSession_CreatedTime = System.DateTime.Now;
                        }
                    }
                    int i = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out i);
                    var url = string.Empty;
                    url = model.SAP_Rest_Url.Split(new[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url += "signin";

                    XmlDocument xmlDoc = new XmlDocument();
                    string ns = string.Empty;
                    try
                    {
                        ns = model.Bi_namespace_display.Split(new[] { "," }, StringSplitOptions.None).FirstOrDefault();
                    }
                    catch { }
                    if (string.IsNullOrEmpty(ns))
                    {
                        ns = string.Empty;
                    }
                    if (ns.ToUpper().Trim() == "DEFAULT")
                    {
                        ns = string.Empty;
                    }
                    if (model.UseAccessToken_Tableau)
                    {
                        xmlDoc.LoadXml("<tsRequest><credentials personalAccessTokenName=\"" + model.UserName + "\" personalAccessTokenSecret=\"" + WebUtility.HtmlEncode(model.AccessToken) + "\"><site contentUrl=\"" + ns + "\" /></credentials></tsRequest>");
                    }
                    else
                    {
                        xmlDoc.LoadXml("<tsRequest><credentials name=\"" + model.UserName + "\" password=\"" + WebUtility.HtmlEncode(model.Password) + "\"><site contentUrl=\"" + ns + "\" /> </credentials></tsRequest>");
                    }
                    byte[] bytes = System.Text.Encoding.Default.GetBytes(xmlDoc.OuterXml);
                    if ((model.BI_Conn_Type == BIConnectionType.Selenium_Tableau) || (model.BI_Conn_Type == BIConnectionType.Selenium_Tableau_On_Premise))
                    {
                        double sessdou2 = 0;
                        // This call is expected to leave the login cookies in
                        // model.Additional_cookie. When it leaves null there, the method returns
                        // empty with no message.
                        Cookie_Container.CheckSeleniumConnection(model, true, ref sessdou2, false, true, false);
                        if (model.Additional_cookie != null)
                        {
                            // Cookies are read for the scheme of model.Url, for example "https".
                            var cookieCollection = XmlHelper.GetCookies(model.Additional_cookie, new Uri(model.Url).Scheme);
                            foreach (Cookie cookie in cookieCollection)
                            {
                                // Each cookie with this name is checked. Once one sets "Success",
                                // the result stays "Success" even if a later one with an empty
                                // value sets the message.
                                if (cookie.Name == "workgroup_session_id")
                                {
                                    // Surrounding double quotes are trimmed, so a value of "\"\""
                                    // counts as empty and is treated as a failed login.
                                    if (string.IsNullOrEmpty(cookie.Value.Trim(new char[] { '"' })))
                                    {
                                        exception_message = string.Format("Failed to create Session for user ' {0} '. Unable to login.", model.ActualUserName);
                                    }
                                    else
                                    {
                                        session_Id = "Success";
                                    }
                                }
                            }
                            // Covers the case where no workgroup_session_id cookie exists at all.
                            // The check on exception_message keeps a message that was already set.
                            if (string.IsNullOrEmpty(session_Id) && string.IsNullOrEmpty(exception_message))
                            {
                                exception_message = string.Format("Failed to create Session for user ' {0} '. Unable to login.", model.ActualUserName);
                            }
                        }
                    }
                }
            }
            catch (SoapException exception)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // Unlike CreateSessionId_Error, session_Id is not cleared here. It stays at the
                // value it had when the exception was thrown.
                exception_message = exception.Message;
                SoapExceptionHelper exHelper = new SoapExceptionHelper(exception);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(exception));
                }
                catch
                {

                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, exHelper.ToString());
                }
                catch
                {

                }
            }
            catch (Exception exception)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = exception.Message;
                // Any other exception is logged in full and its message returned through
                // exception_message.
                Logger4Net.WriteException(exception);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
            // The return value is either "Success" or empty, never a session token.
            return session_Id;
        }
    }
}
