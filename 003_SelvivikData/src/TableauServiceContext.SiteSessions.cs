/*
 * Signs a BI model in to a REST sign-in endpoint, keeps the returned session token, site id and
 * user id on the model, and shares that session across a tree of related models. When
 * CheckOBIEESession is set, ValidateTableauRestApi and CreateSessionIdwithSite first test an
 * existing SessionId against a configured refresh interval, and log off and clear it when
 * IsSessionAlive reports it dead. They then post an XML credentials document if SessionId is
 * empty, built from either a personal access token or a name and password, optionally with an
 * impersonated user id, and read the token and ids back from the XML response.
 * CreateSessionIdwithSite also sets process-wide ServicePointManager options and runs a second
 * sign-in for impersonation. It then copies the session up to a matching parent model and down to
 * its descendants through ChildRecursive. Most settings come from ConfigSharedData, and failures
 * are logged and turned into an empty string result.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services;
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
		/// Returns the model's session token, signing in first when the model has none, or an empty
		/// string when sign-in fails. On failure the error text goes to exception_message, which is
		/// left untouched on success. The model itself is changed (SessionId, SiteId,
		/// sap_item_CUID, Tab_UserId, CookieSession_CreatedTime), so callers see the new session on
		/// the model as well as in the result.
		/// </summary>
		public string ValidateTableauRestApi(BIModel model, ref string exception_message)
        {
            Logger4Net.Write(LogLevel.Trace, string.Format("{0} Method Entry:", MethodInfo.GetCurrentMethod().Name));
            // Stays empty unless a token exists at the end of the try block, so every failure path
            // returns an empty string.
            string sessionIdId = string.Empty;
            try
            {
                bool checkOBIEESession = false;
                // The expiry check below runs only when this setting parses as true; otherwise an
                // existing SessionId is reused however old it is.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkOBIEESession);
                if (checkOBIEESession)
                {
                    int sessionExpirationTime = 0;
                    // The interval is in seconds. TryParse leaves 0 when the value does not parse,
                    // which makes every existing session due for a liveness check on each call.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out sessionExpirationTime);
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Example: a session stamped at 10:00:00 with an interval of 300 is
                        // checked on any call from 10:05:00 on; earlier calls skip the check.
                        if (model.CookieSession_CreatedTime.AddSeconds(sessionExpirationTime) <= DateTime.Now)
                        {
                            // A live session keeps its token and only gets a fresh timestamp
                            // below, so the next check is a full interval away. A dead one is
                            // cleared, and the empty SessionId then forces the sign-in further
                            // down.
                            if (!IsSessionAlive(model))
                            {
                                // Logoff is called while the model still holds the old token and
                                // cookies; the fields are cleared only after it returns.
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;
                                Logger4Net.Write(LogLevel.Info, string.Format("Tableau Session exists but expired(refresh interval).Generating Tableau Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            // Set whether the session was alive or not, which restarts the refresh
                            // interval.
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                }
                int formObjectTimeOut = 0;
                // In seconds; it is multiplied by 1000 for HttpWebRequest.Timeout, so 60 becomes
                // 60000 ms. It is also passed unchanged to GetUserId.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out formObjectTimeOut);
                string url = string.Empty;
                // Normalises the configured URL to end at "signin". For a value ending in
                // auth/signin the split keeps the text before "signin" and the append restores it;
                // for a value ending in auth/ the whole string is kept and "signin" is added. Any
                // text after the first "signin" is dropped.
                url = model.SAP_Rest_Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                url += "signin";
                XmlDocument soapEnvelopeXml = new XmlDocument();
                // Impersonation adds a user element with the target user's id and takes the site
                // from Bi_namespace_display, while the plain branch reads Bi_namespace.
                if (model.IsImpersonate)
                {
                    // The id comes from GetUserId with the impersonated name and the same timeout,
                    // and is placed into the request as returned.
                    string new_user_id_impersonate = GetUserId(model, model.ImpersonateUserName, formObjectTimeOut);
                    string site_namespace = string.Empty;
                    try
                    {
                        // Only the part before the first comma names the site, so "SiteA,Extra"
                        // gives "SiteA". A null Bi_namespace_display throws inside Split, the
                        // empty catch swallows it, and the site stays empty.
                        site_namespace = model.Bi_namespace_display.Split(new string[] { ",", }, StringSplitOptions.None).FirstOrDefault();
                    }
                    catch
                    {


                    }
                    if (string.IsNullOrEmpty(site_namespace))
                    {
                        site_namespace = string.Empty;
                    }
                    // An empty contentUrl selects the server's default site, so "Default" in any
                    // letter case and with surrounding spaces is mapped to empty. Other values are
                    // sent as split, without trimming.
                    if (site_namespace.ToUpper().Trim() == "DEFAULT")
                    {
                        site_namespace = string.Empty;
                    }
                    // There are two credential forms: a personal access token name taken from
                    // UserName with its secret, or a user name with a password. Only the secret or
                    // password passes through WebUtility.HtmlEncode before it goes into the quoted
                    // attribute. LoadXml throws on malformed markup, which lands in the general
                    // catch.
                    if (model.UseAccessToken_Tableau)
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials personalAccessTokenName=" + '"' + model.UserName + '"' + " personalAccessTokenSecret=" + '"' + WebUtility.HtmlEncode(model.AccessToken) + '"' + "><site contentUrl = " + '"' + site_namespace + '"' + " /> <user id=" + '"' + new_user_id_impersonate + '"' + " /></credentials></tsRequest>");
                    }
                    else
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials name=" + '"' + model.UserName + '"' + " password=" + '"' + WebUtility.HtmlEncode(model.Password) + '"' + "><site contentUrl = " + '"' + site_namespace + '"' + " />  <user id=" + '"' + new_user_id_impersonate + '"' + " /></credentials></tsRequest>");
                    }
                }
                else
                {
                    string site_namespace = string.Empty;
                    try
                    {
                        // Same first-segment and "Default" handling as the impersonation branch,
                        // but read from Bi_namespace.
                        site_namespace = model.Bi_namespace.Split(new string[] { ",", }, StringSplitOptions.None).FirstOrDefault();
                    }
                    catch
                    {


                    }
                    if (string.IsNullOrEmpty(site_namespace))
                    {
                        site_namespace = string.Empty;
                    }
                    if (site_namespace.ToUpper().Trim() == "DEFAULT")
                    {
                        site_namespace = string.Empty;
                    }
                    if (model.UseAccessToken_Tableau)
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials personalAccessTokenName=" + '"' + model.UserName + '"' + " personalAccessTokenSecret=" + '"' + WebUtility.HtmlEncode(model.AccessToken) + '"' + @"><site contentUrl=" + '"' + site_namespace + '"' + " /></credentials></tsRequest>");
                    }
                    else
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials name=" + '"' + model.UserName + '"' + " password=" + '"' + WebUtility.HtmlEncode(model.Password) + '"' + @"><site contentUrl=" + '"' + site_namespace + '"' + " /> </credentials></tsRequest>");
                    }
                }

                // These are the UTF-8 bytes of the serialised document. Their count becomes
                // ContentLength, so the body must not change after this point.
                byte[] byteArray = Encoding.UTF8.GetBytes(soapEnvelopeXml.OuterXml);


                // Sign-in happens only when no token is held, either from the start or after the
                // expiry check above cleared it; a held token skips straight to the result.
                if (string.IsNullOrEmpty(model.SessionId))
                {
                    if ((model.BI_Conn_Type == BIConnectionType.Tableau || model.BI_Conn_Type == BIConnectionType.Tableau_5_0))
                    {
                        double timetosendrequest = 0;
                        // Runs for the two Tableau connection types only, before the sign-in
                        // request is built; timetosendrequest is passed by reference but not read
                        // afterwards.
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timetosendrequest, false, true, false);
                    }

                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                    try
                    {
                        // Chooses how the request authenticates over HTTP. Enum.Parse throws on an
                        // unknown name; the catch logs it and the request goes out without
                        // explicit Credentials.
                        string requestType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType networkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), requestType);
                        if (networkCredentialsType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }
                        if (networkCredentialsType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                        if (networkCredentialsType.ToString() == "CustomNetworkCredentials")
                        {
                            // Custom credentials come from three config entries, used as read.
                            string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(username, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    request.Method = "POST";
                    request.ContentType = "application/xml";
                    // A zero or unparsable CommonTimeOut gives a timeout of 0 ms.
                    request.Timeout = formObjectTimeOut * 1000;
                    request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool autoRedirect = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                    // Redirects are off unless WebRequestAutoRedirect parses as true.
                    request.AllowAutoRedirect = autoRedirect;
                    if (autoRedirect)
                    {
                        request.AllowAutoRedirect = autoRedirect;
                        int maximumAutomaticRedirections = 0;
                        // HttpWebRequest rejects a value of 0 or less with ArgumentException, so
                        // an unparsable count makes the sign-in fail through the general catch.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maximumAutomaticRedirections);
                        request.MaximumAutomaticRedirections = maximumAutomaticRedirections;
                    }
                    bool includeKeepAlive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                    // Keep-alive is off unless the setting parses as true.
                    request.KeepAlive = includeKeepAlive;
                    request.ContentLength = byteArray.Length;
                    // Gives the request the model's cookie container, so cookies set by the
                    // sign-in response are stored on the model. When Additional_cookie is null,
                    // response cookies are not kept.
                    request.CookieContainer = model.Additional_cookie;

                    // HttpWebRequest needs ContentLength before the body stream is opened, which
                    // is why it is set above; exactly that many bytes are written here.
                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(byteArray, 0, byteArray.Length);
                    }


                    string responseString;
                    // GetResponse throws WebException for error status codes such as 401. That
                    // lands in the general catch and yields an empty result, with the message in
                    // exception_message.
                    using (HttpWebResponse wr = (HttpWebResponse)request.GetResponse())
                    using (var reader = new System.IO.StreamReader(wr.GetResponseStream(), Encoding.UTF8))
                    {
                        responseString = reader.ReadToEnd().ToString();
                    }
                    
                   
                    var settings = new System.Xml.XmlReaderSettings();
                    // With no resolver, external entities and DTDs are not fetched. DTDs inside
                    // the response are parsed, and entity expansion is capped at 1024 characters;
                    // beyond that the reader throws.
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024; 
                    // The using statement covers the whole while loop, so the reader is disposed
                    // when the loop ends or breaks. Each pass moves to the next content node,
                    // checks it, then advances with Read.
                    using (var sxr = System.Xml.XmlReader.Create(new System.IO.StringReader(responseString), settings))
                    while (!sxr.EOF)
                    {
                        sxr.MoveToContent();

                        // Element names are compared in upper case, so credentials, Credentials
                        // and CREDENTIALS all match.
                        if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "CREDENTIALS")
                        {
                            if (sxr.HasAttributes)
                            {
                                // The token attribute becomes the session id. A credentials
                                // element without it leaves SessionId null, which the
                                // IsNullOrEmpty checks below treat like empty.
                                model.SessionId = Convert.ToString(sxr.GetAttribute("token"));
                            }
                        }

                        if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "SITE" )
                        {
                            if (sxr.HasAttributes)
                            {
                                // The same site id is written to both sap_item_CUID and SiteId.
                                model.sap_item_CUID = Convert.ToString(sxr.GetAttribute("id"));
                                model.SiteId = Convert.ToString(sxr.GetAttribute("id"));
                            }
                        }
                        if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "USER" )
                        {
                            if (sxr.HasAttributes)
                            {
                                model.Tab_UserId = Convert.ToString(sxr.GetAttribute("id"));
                                // Reading stops at the first user element that has attributes, so
                                // nothing after it in the response is read. Without one, the loop
                                // runs to the end of the document.
                                break;
                            }
                        }
                        sxr.Read();
                    }

                    // Marks the new session's start for the refresh interval above and for the
                    // timestamp comparisons in ChildRecursive.
                    model.CookieSession_CreatedTime = DateTime.Now;
                }

                // Yields the existing or newly issued token. If the response held no token the
                // result stays empty, and the log line below is written either way.
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    sessionIdId = model.SessionId;
                }
                Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
            }
            catch (SoapException exp)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                
                // exception_message is set on both failure paths, so the caller can report why the
                // result is empty.
                exception_message = exp.Message;
                sessionIdId = string.Empty;
                // Each Debug write below has its own empty catch, so a failure while formatting
                // the fault detail cannot replace the original error.
                SoapExceptionHelper soapExceptionHelperDetail = new SoapExceptionHelper(exp);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(exp));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, soapExceptionHelperDetail.ToString());
                }
                catch
                {
                }
            }
            catch (Exception exp)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = exp.Message;
                // Other failures land here, such as WebException from GetResponse, XmlException
                // from parsing, or a null SAP_Rest_Url in Split. The stack goes to the log and
                // only the message goes to the caller.
                Logger4Net.WriteException(exp);
                sessionIdId = string.Empty;
            }

            Logger4Net.Write(LogLevel.Trace, string.Format("{0} Method Exit:", MethodInfo.GetCurrentMethod().Name));
            return sessionIdId;
        }

        /// <summary>
        /// Pushes a parent's session (cookies, timestamp, token, wSession) down to each child whose
        /// CookieSession_CreatedTime is older than the parent's, then recurses into that child. A
        /// child that is as new or newer is left alone, and its subtree is not visited. Example:
        /// parent at 10:05, child A at 10:00, child B at 10:05; A takes the session and passes it
        /// to its own older children, while B and everything under B are skipped. Each visited
        /// model must have a non-null Children collection, or the foreach throws.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (var item in parent.Children)
            {
                if (item != null && item.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                {
                    item.Additional_cookie = parent.Additional_cookie;
                    item.Cookie = parent.Cookie;
                    item.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                    item.SessionId = parent.SessionId;
                    item.wSession = parent.wSession;
                    ChildRecursive(item);
                }
            }
        }

        /// <summary>
        /// Assigns the parent's Additional_Children to every non-null descendant, with no timestamp
        /// check, walking the whole subtree. Each visited model's Children must be non-null.
        /// </summary>
        private void ChildViewsRecursive(BIModel parent)
        {
            foreach (var item in parent.Children)
            {
                if (item != null)
                {
                    item.Additional_Children = parent.Additional_Children;
                    ChildViewsRecursive(item);
                }
            }
        }

		/// <summary>
		/// Signs the model in like ValidateTableauRestApi, but does its work only when
		/// CheckOBIEESession is true; when it is false the method returns an empty string without
		/// any request. It also signs in a second time for impersonation and then spreads the
		/// resulting session to related models. isstressrun is only forwarded to
		/// CheckSeleniumConnection, and errors are only logged.
		/// </summary>
		public string CreateSessionIdwithSite(BIModel model, bool isstressrun = false)
        {

            string sessionIdId = string.Empty;

            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);
                bool checkOBIEESession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkOBIEESession);
                // These ServicePointManager settings are process-wide and apply to every later
                // HTTP request in the application, not just this sign-in. With Expect100Continue
                // off, the POST body is sent without waiting for a 100 response, and the default
                // limit is 48 concurrent connections per endpoint.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the platform reports no
                // policy errors. TLS 1.0, 1.1 and 1.2 are all enabled.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11;
                int MaxServicePointIdleTime = 100;
                // Configured in seconds and converted to milliseconds, so 100 becomes 100000.
                // TryParse writes 0 into the variable when the setting does not parse, which
                // replaces the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

                // Everything below sits inside this check, including the sign-in and the session
                // sharing.
                if (checkOBIEESession)
                {
                    int sessionExpirationTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out sessionExpirationTime);
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Follows the same expiry rule as ValidateTableauRestApi: a session older
                        // than the interval is probed, cleared if dead, and restamped either way.
                        if (model.CookieSession_CreatedTime.AddSeconds(sessionExpirationTime) <= DateTime.Now)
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
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }
                    int formObjectTimeOut = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out formObjectTimeOut);
                    string url = string.Empty;
                    // Uses the same URL normalisation as above; this url is reused for the
                    // impersonation sign-in further down.
                    url = model.SAP_Rest_Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url += "signin";
                    XmlDocument soapEnvelopeXml = new XmlDocument();
                    // Declared at this level so the impersonation request below can reuse it. Here
                    // the site always comes from Bi_namespace_display, whether impersonating or
                    // not.
                    string site_namespace = string.Empty;
                    try
                    {
                        site_namespace = model.Bi_namespace_display.Split(new string[] { ",", }, StringSplitOptions.None).FirstOrDefault();
                    }
                    catch
                    {


                    }
                    if (string.IsNullOrEmpty(site_namespace))
                    {
                        site_namespace = string.Empty;
                    }
                    if (site_namespace.ToUpper().Trim() == "DEFAULT")
                    {
                        site_namespace = string.Empty;
                    }
                    // This first document never carries a user element; impersonation is added by
                    // a separate request below.
                    if (model.UseAccessToken_Tableau)
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials personalAccessTokenName=" + '"' + model.UserName + '"' + " personalAccessTokenSecret=" + '"' + WebUtility.HtmlEncode(model.AccessToken) + '"' + @"><site contentUrl=" + '"' + site_namespace + '"' + " /></credentials></tsRequest>");
                    }
                    else
                    {
                        soapEnvelopeXml.LoadXml(@"<tsRequest><credentials name=" + '"' + model.UserName + '"' + " password=" + '"' + WebUtility.HtmlEncode(model.Password) + '"' + @"><site contentUrl=" + '"' + site_namespace + '"' + " /> </credentials></tsRequest>");
                    }
                    byte[] byteArray = Encoding.UTF8.GetBytes(soapEnvelopeXml.OuterXml);

                    // The first sign-in runs only without a token. Unlike ValidateTableauRestApi,
                    // it reads SiteId and Tab_UserId but not sap_item_CUID.
                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        if ((model.BI_Conn_Type == BIConnectionType.Tableau || model.BI_Conn_Type == BIConnectionType.Tableau_5_0))
                        {
                            double timetosendrequest = 0;
                            // isstressrun is passed where ValidateTableauRestApi passes a fixed
                            // true.
                            Cookie_Container.CheckSeleniumConnection(model, true, ref timetosendrequest, false, isstressrun, false);
                        }

                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                        try
                        {
                            // Same three credential modes as before; a parse failure is logged and
                            // the request is sent without explicit credentials.
                            string requestType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType networkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), requestType);
                            if (networkCredentialsType.ToString() == "DefaultCredentials")
                            {
                                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (networkCredentialsType.ToString() == "DefaultNetworkCredentials")
                            {
                                request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            }
                            if (networkCredentialsType.ToString() == "CustomNetworkCredentials")
                            {
                                string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(username, password, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        request.Method = "POST";
                        request.ContentType = "application/xml";
                        request.Timeout = formObjectTimeOut * 1000;
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool autoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                        request.AllowAutoRedirect = autoRedirect;
                        if (autoRedirect)
                        {
                            request.AllowAutoRedirect = autoRedirect;
                            int maximumAutomaticRedirections = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maximumAutomaticRedirections);
                            request.MaximumAutomaticRedirections = maximumAutomaticRedirections;
                        }
                        bool includeKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        request.KeepAlive = includeKeepAlive;
                        request.ContentLength = byteArray.Length;
                        // Cookies from this response go into the model's Additional_cookie, which
                        // the impersonation request below also uses.
                        request.CookieContainer = model.Additional_cookie;

                        using (var requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(byteArray, 0, byteArray.Length);
                        }


                        string responseString;
                        using (HttpWebResponse wr = (HttpWebResponse)request.GetResponse())
                        using (var reader = new System.IO.StreamReader(wr.GetResponseStream(), Encoding.UTF8))
                        {
                            responseString = reader.ReadToEnd().ToString();
                        }
                        
                        var settings = new System.Xml.XmlReaderSettings();
                        settings.XmlResolver = null;
                        settings.ProhibitDtd = false;
                        settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                        settings.MaxCharactersFromEntities = 1024;
                        // Same parsing loop and limits as in ValidateTableauRestApi; here the site
                        // element fills SiteId only.
                        using (var sxr = System.Xml.XmlReader.Create(new System.IO.StringReader(responseString), settings))
                        while (!sxr.EOF)
                        {
                            sxr.MoveToContent();

                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "CREDENTIALS")
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.SessionId = Convert.ToString(sxr.GetAttribute("token"));
                                }
                            }

                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "SITE" )
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.SiteId = Convert.ToString(sxr.GetAttribute("id"));
                                }
                            }
                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "USER" )
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.Tab_UserId = Convert.ToString(sxr.GetAttribute("id"));
                                    break;
                                }
                            }
                            sxr.Read();
                        }

                        model.CookieSession_CreatedTime = DateTime.Now;
                    }


                    // Runs on every call with IsImpersonate, not only after a fresh sign-in, and
                    // after the first sign-in has filled SessionId when it was empty. When the
                    // response carries a token, it replaces SessionId, so the returned token
                    // belongs to the impersonated sign-in.
                    if (model.IsImpersonate)
                    {
                        // The lookup gets the same timeout in seconds that the request below uses.
                        string new_user_id_impersonate = GetUserId(model, model.ImpersonateUserName, formObjectTimeOut);
                        XmlDocument soapEnvelopeXml1 = new XmlDocument();
                        if (model.UseAccessToken_Tableau)
                        {
                            // Same body as the non-impersonated document plus a user element with
                            // the looked-up id; the site is the one already derived above.
                            soapEnvelopeXml1.LoadXml(@"<tsRequest><credentials personalAccessTokenName=" + '"' + model.UserName + '"' + " personalAccessTokenSecret=" + '"' + WebUtility.HtmlEncode(model.AccessToken) + '"' + "><site contentUrl = " + '"' + site_namespace + '"' + " /><user id=" + '"' + new_user_id_impersonate + '"' + " /></credentials></tsRequest>");
                        }
                        else
                        {
                            soapEnvelopeXml1.LoadXml(@"<tsRequest><credentials name=" + '"' + model.UserName + '"' + " password=" + '"' + WebUtility.HtmlEncode(model.Password) + '"' + "><site contentUrl = " + '"' + site_namespace + '"' + " /> <user id=" + '"' + new_user_id_impersonate + '"' + " /></credentials></tsRequest>");
                        }
                        byte[] byteArray1 = Encoding.UTF8.GetBytes(soapEnvelopeXml1.OuterXml);
                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                        // A new request object is needed because an HttpWebRequest can be sent
                        // only once; its settings repeat those of the first sign-in.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                        try
                        {
                            string requestType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType networkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), requestType);
                            if (networkCredentialsType.ToString() == "DefaultCredentials")
                            {
                                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (networkCredentialsType.ToString() == "DefaultNetworkCredentials")
                            {
                                request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            }
                            if (networkCredentialsType.ToString() == "CustomNetworkCredentials")
                            {
                                string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(username, password, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        request.Method = "POST";
                        request.ContentType = "application/xml";
                        request.Timeout = formObjectTimeOut * 1000;
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool autoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                        request.AllowAutoRedirect = autoRedirect;
                        if (autoRedirect)
                        {
                            request.AllowAutoRedirect = autoRedirect;
                            int maximumAutomaticRedirections = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maximumAutomaticRedirections);
                            request.MaximumAutomaticRedirections = maximumAutomaticRedirections;
                        }
                        bool includeKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        request.KeepAlive = includeKeepAlive;
                        // The length of the impersonation body, not of the first one.
                        request.ContentLength = byteArray1.Length;
                        request.CookieContainer = model.Additional_cookie;

                        using (var requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(byteArray1, 0, byteArray1.Length);
                        }


                        string responseString;
                        using (HttpWebResponse wr = (HttpWebResponse)request.GetResponse())
                        using (var reader = new System.IO.StreamReader(wr.GetResponseStream(), Encoding.UTF8))
                        {
                            responseString = reader.ReadToEnd().ToString();
                        }
                        
                        var settings = new System.Xml.XmlReaderSettings();
                        settings.XmlResolver = null;
                        settings.ProhibitDtd = false;
                        settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                        settings.MaxCharactersFromEntities = 1024;
                        // In this response the site id goes only to sap_item_CUID, so SiteId keeps
                        // the value from the first sign-in.
                        using (var sxr = System.Xml.XmlReader.Create(new System.IO.StringReader(responseString), settings))
                        while (!sxr.EOF)
                        {
                            sxr.MoveToContent();

                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "CREDENTIALS")
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.SessionId = Convert.ToString(sxr.GetAttribute("token"));
                                }
                            }

                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "SITE" )
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.sap_item_CUID = Convert.ToString(sxr.GetAttribute("id"));


                                }
                            }
                            if (sxr.NodeType == XmlNodeType.Element && sxr.Name.ToUpper() == "USER")
                            {
                                if (sxr.HasAttributes)
                                {
                                    model.Tab_UserId = Convert.ToString(sxr.GetAttribute("id"));

                                    break;
                                }
                            }
                            sxr.Read();
                        }

                        // Restamping here makes the impersonated session the newest, which drives
                        // the comparisons in the sharing step below.
                        model.CookieSession_CreatedTime = DateTime.Now;
                    }



                    // Only a non-empty token is shared; with none, nothing is propagated and an
                    // empty string is returned.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        sessionIdId = model.SessionId;
                        // Stored on this context instance, not on the model, so later calls on the
                        // same context see the last signed-in user name.
                        ActualUserName = model.UserName;
                      
                            // parent walks up from the model. ussapar ends at the first ancestor
                            // with the same Mapping and ModelType Parent, or stays the model when
                            // there is none.
                            BIModel parent = model;
                            BIModel ussapar = model;

                            while (parent.Parent != null)
                            {
                                // Example: model M sits under P, with equal Mapping and P a
                                // Parent. If P's timestamp is not newer than M's, P takes M's
                                // cookies, token, wSession and timestamp. The walk stops with
                                // parent still at M and ussapar at P, so ChildRecursive below
                                // spreads the session to P's other, older children.
                                if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.Parent)
                                {
                                    // The comparison uses the node one level below the ancestor,
                                    // which is the model itself only when the match is its direct
                                    // parent.
                                    if (parent.Parent.CookieSession_CreatedTime <= parent.CookieSession_CreatedTime)
                                    {
                                        parent.Parent.Additional_cookie = model.Additional_cookie;
                                        parent.Parent.Cookie = model.Cookie;
                                        parent.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                        parent.Parent.SessionId = model.SessionId;
                                        parent.Parent.wSession = model.wSession;
                                    }
                                    ussapar = parent.Parent;
                                    break;
                                }
                                // Without a match, the loop ends at the root, whose Parent is
                                // null.
                                parent = parent.Parent;
                            }


                            // After a match this is the node just below the matching ancestor, or
                            // the model itself; without a match it is the root, which gets the
                            // model's timestamp but not its token.
                            parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                            // The null check covers only the start node; ChildRecursive itself
                            // iterates the Children of every node it visits.
                            if (ussapar.Children != null)
                            {
                                ChildRecursive(ussapar);
                            }
                      
                    }
                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                }
                // Also reached when CheckOBIEESession is false, returning an empty string.
                return sessionIdId;
            }
            catch (SoapException exp)
            {
                // This method has no message out-parameter, so the error is visible only in the
                // log.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                sessionIdId = string.Empty;
                SoapExceptionHelper soapExceptionHelperDetail = new SoapExceptionHelper(exp);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(exp));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, soapExceptionHelperDetail.ToString());
                }
                catch
                {
                }
                return sessionIdId;
            }
            catch (Exception exp)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // Any other failure is logged with its stack and reduced to an empty string, for
                // example a WebException from GetResponse or a null SAP_Rest_Url.
                Logger4Net.WriteException(exp);
                sessionIdId = string.Empty;
                return sessionIdId;
            }
        }
    }
}
