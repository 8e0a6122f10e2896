/*
 * Signs a connection model in to the Tableau REST API and returns the session token, reusing a
 * token the model already holds unless a periodic liveness check finds it dead. The single method
 * reads its switches from ConfigSharedData, sets process-wide ServicePointManager options, builds
 * an XML sign-in body from either a personal access token or a password, posts it, and reads the
 * token, site id and user id back into the model. When impersonation is on, a second sign-in
 * naming the target user replaces the token. A resulting token is copied to the nearest matching
 * connection ancestor and handed on through ChildRecursive, and any failure is logged and yields
 * an empty string.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.Data
{
	public partial class TableauServiceContext
	{
        /// <summary>
        /// Returns the session token, or an empty string when CheckOBIEESession is not true, when
        /// no token was read, or on any exception. timeout is in seconds and applies to each HTTP
        /// request separately. The model is changed in place, and fields set before a failure stay
        /// set: if the impersonation request throws, model.SessionId keeps the first token while
        /// the return value is empty.
        /// </summary>
        public string CreateSessionIdwithSite_stress(BIModel model, int timeout)
        {
            string result = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);
                bool checkobiee = false;
                // checkobiee stays false when the setting does not parse as a boolean, and then
                // nothing below runs: no request is made and the method returns an empty string
                // without logging completion.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkobiee);
                // These ServicePointManager settings are static and affect every HTTP request in
                // the process, not only this one, and they are applied again on each call. The
                // certificate callback accepts a server certificate only when the validation
                // reports no SSL policy errors.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int MaxServicePointIdleTime = 100;
                // TryParse writes 0 when parsing fails, so the starting value of 100 is replaced
                // in that case; a setting of 30 gives an idle time of 30000 ms.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                if (checkobiee)
                {
                    // An unparsable interval becomes 0, which makes the liveness check run on
                    // every call that already holds a token.
                    int CookieSessionRefreshInterval = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"],
                        out CookieSessionRefreshInterval);
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Example: with an interval of 600 and a token stamped 10:00:00, calls
                        // before 10:10:00 reuse the token untouched, and the first call from
                        // 10:10:00 on asks IsSessionAlive.
                        if (model.CookieSession_CreatedTime.AddSeconds(CookieSessionRefreshInterval) <= DateTime.Now)
                        {
                            if (!IsSessionAlive(model))
                            {
                                // A dead session is logged off and its session fields cleared, so
                                // the empty SessionId below forces a fresh sign-in and that
                                // request goes out with a null cookie container.
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;

                                Logger4Net.Write(LogLevel.Debug,
                                    string.Format(
                                        "Tableau Session exists but expired(refresh interval).Generating Tableau Session for - Connection: {0} - User: {1}",
                                        model.Name, model.ActualUserName));
                            }

                            // The stamp is reset whether or not the session was alive, so the next
                            // check is a full interval away.
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }

                    string service = string.Empty;
                    // Keeps everything before the first occurrence of signin and appends signin
                    // again, so a URL ending in auth/signin maps to itself and one without signin
                    // gets it added. An empty URL splits into no entries, leaving just signin.
                    service = model.SAP_Rest_Url.Split(new[] { "signin" }, StringSplitOptions.RemoveEmptyEntries)
                        .FirstOrDefault();
                    service += "signin";
                    XmlDocument xmlPostdata = new XmlDocument();
                    var TestConnSiteId = string.Empty;
                    try
                    {
                        // The site content URL is the first comma-separated entry of
                        // Bi_namespace_display; a null value throws here and the empty catch
                        // leaves the site empty.
                        TestConnSiteId = (model.Bi_namespace_display.Split(new[] { "," }, StringSplitOptions.None))
                            .FirstOrDefault();
                    }
                    catch
                    {
                    }

                    if (string.IsNullOrEmpty(TestConnSiteId))
                    {
                        TestConnSiteId = string.Empty;
                    }

                    // DEFAULT in any letter case, with surrounding spaces, is sent as an empty
                    // contentUrl, which the Tableau REST sign-in reads as the default site. Any
                    // other value is sent untrimmed.
                    if (TestConnSiteId.ToUpper().Trim() == "DEFAULT")
                    {
                        TestConnSiteId = string.Empty;
                    }

                    // A personal access token sign-in sends UserName as the token name and
                    // AccessToken as the secret; otherwise UserName and Password are sent. The
                    // secret and the password pass through HtmlEncode, so quotes or ampersands in
                    // them keep the attribute well formed.
                    if (model.UseAccessToken_Tableau)
                    {
                        xmlPostdata.LoadXml(
                            "<tsRequest><credentials personalAccessTokenName=\"" + model.UserName +
                            "\" personalAccessTokenSecret=\"" + System.Net.WebUtility.HtmlEncode(model.AccessToken) +
                            "\"><site contentUrl=\"" + TestConnSiteId + "\" /></credentials></tsRequest>");
                    }
                    else
                    {
                        xmlPostdata.LoadXml(
                            "<tsRequest><credentials name=\"" + model.UserName + "\" password=\"" +
                            System.Net.WebUtility.HtmlEncode(model.Password) + "\"><site contentUrl=\"" + TestConnSiteId +
                            "\" /> </credentials></tsRequest>");
                    }

                    // The body bytes are UTF-8, which is how the server reads them, and ContentLength
                    // is taken from this same array, so the two always agree.
                    byte[] postBytes = Encoding.UTF8.GetBytes(xmlPostdata.OuterXml);
                    // Sign-in happens only when no token is held, which after the refresh check
                    // means either a first call or a session found dead.
                    if (string.IsNullOrEmpty(model.SessionId))
                    {
                        // For the two Power BI connection types CheckSeleniumConnection runs
                        // first; the elapsed time it reports through timespent is not used here.
                        if (model.BI_Conn_Type == BIConnectionType.PowerBIOnPremises ||
                            model.BI_Conn_Type == BIConnectionType.PowerBICloud)
                        {
                            double timespent = 0;
                            Cookie_Container.CheckSeleniumConnection(model, true, ref timespent, false, false, true);
                        }

                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + service);
                        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(service);
                        // Credentials come from NetworkCredentialsType. If that setting does not
                        // name a NetWorkConnectionType member, Enum.Parse throws, the exception is
                        // logged, and the request is sent with no credentials set.
                        try
                        {
                            string networkCredentials =
                                ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType networkCredentialsType =
                                (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentials);
                            if (networkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }

                            if (networkCredentialsType.ToString() ==
                                NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }

                            if (networkCredentialsType.ToString() ==
                                NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string _username =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string _password =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string _domain =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(_username, _password, _domain);
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger4Net.WriteException(exp);
                        }

                        request.Method = "POST";
                        request.ContentType = "application/xml";
                        // timeout is in seconds while HttpWebRequest.Timeout takes milliseconds,
                        // so 30 becomes 30000.
                        request.Timeout = timeout * 1000;
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool webRequestAutoRedirectEnabled = false;

                        bool.TryParse(
                            ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(),
                            out webRequestAutoRedirectEnabled);
                        request.AllowAutoRedirect = webRequestAutoRedirectEnabled;
                        if (webRequestAutoRedirectEnabled)
                        {
                            // The redirect limit is only configured when the setting is true.
                            // MaximumAutomaticRedirections rejects values of zero or less, so an
                            // unparsable maximum throws, and the outer catch then returns an empty
                            // result.
                            request.AllowAutoRedirect = webRequestAutoRedirectEnabled;

                            int MaxNoOfRedirects = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"],
                                out MaxNoOfRedirects);
                            request.MaximumAutomaticRedirections = MaxNoOfRedirects;
                        }

                        bool keepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(),
                            out keepAlive);
                        request.KeepAlive = keepAlive;
                        request.ContentLength = postBytes.Length;
                        // Additional_cookie is null here after a dead session was cleared, and the
                        // request then sends and keeps no cookies.
                        request.CookieContainer = model.Additional_cookie;
                        // ContentLength must be set before the request stream is opened, and the
                        // body must be fully written before GetResponse is called.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }
                        string output;
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            output = reader.ReadToEnd().ToString();
                        }
                        // The reader resolves no external resources and caps characters produced
                        // by entity expansion at 1024; a response going past that throws, and the
                        // outer catch returns an empty string.
                        var XReaderSettings = new XmlReaderSettings();
                        XReaderSettings.XmlResolver = null;
                        XReaderSettings.ProhibitDtd = false;
                        XReaderSettings.DtdProcessing = DtdProcessing.Parse;
                        XReaderSettings.MaxCharactersFromEntities = 1024;
                        // The loop looks for the credentials, site and user elements by name in
                        // any letter case: credentials gives the token, site gives SiteId, and
                        // user gives Tab_UserId and ends the loop. Without a user element it reads
                        // to the end, and an element missing from the response leaves the matching
                        // model field unchanged.
                        using (XmlReader reader3 = XmlReader.Create(new StringReader(output), XReaderSettings))
                        while (!reader3.EOF)
                        {
                            // MoveToContent skips whitespace and declarations so the checks land
                            // on an element, and Read at the end advances one node.
                            reader3.MoveToContent();
                            if ((((reader3.NodeType == XmlNodeType.Element) && (reader3.Name.ToUpper() == "CREDENTIALS")) &&
                                 (reader3.HasAttributes)))
                            {
                                model.SessionId = Convert.ToString(reader3.GetAttribute("token"));
                            }

                            if ((((reader3.NodeType == XmlNodeType.Element) && (reader3.Name.ToUpper() == "SITE")) &&
                                 (reader3.HasAttributes)))
                            {
                                model.SiteId = Convert.ToString(reader3.GetAttribute("id"));
                            }

                            if ((((reader3.NodeType == XmlNodeType.Element) && (reader3.Name.ToUpper() == "USER")) &&
                                 (reader3.HasAttributes)))
                            {
                                model.Tab_UserId = Convert.ToString(reader3.GetAttribute("id"));
                                break;
                            }

                            reader3.Read();
                        }

                        // Stamps when the new token was obtained; the refresh check and the parent
                        // copy below both compare against this time.
                        model.CookieSession_CreatedTime = DateTime.Now;
                    }

                    // Impersonation runs on every call with IsImpersonate set, even when an
                    // existing token was reused, and signs in again with the same credentials plus
                    // a user element naming the target.
                    if (model.IsImpersonate)
                    {
                        // GetUserId is called with the current token state before the second
                        // sign-in, and its result is placed as is into the user id attribute.
                        string impersonateuserid = GetUserId(model, model.ImpersonateUserName, timeout);
                        XmlDocument xmlPostdata2 = new XmlDocument();
                        if (model.UseAccessToken_Tableau)
                        {
                            xmlPostdata2.LoadXml(
                                "<tsRequest><credentials personalAccessTokenName=\"" + model.UserName +
                                "\" personalAccessTokenSecret=\"" +
                                System.Net.WebUtility.HtmlEncode(model.AccessToken) + "\"><site contentUrl=\"" + TestConnSiteId +
                                "\" /><user id=\"" + impersonateuserid + "\" /></credentials></tsRequest>");
                        }
                        else
                        {
                            xmlPostdata2.LoadXml(
                                "<tsRequest><credentials name=\"" + model.UserName + "\" password=\"" +
                                System.Net.WebUtility.HtmlEncode(model.Password) + "\"><site contentUrl=\"" + TestConnSiteId +
                                "\" /><user id=\"" + impersonateuserid + "\" /></credentials></tsRequest>");
                        }

                        // The same encoding and length rule as the first request applies to this
                        // body.
                        byte[] postedBytes = Encoding.UTF8.GetBytes(xmlPostdata2.OuterXml);
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + service);
                        // The second request is configured exactly like the first, reading the
                        // same settings again.
                        HttpWebRequest request2 = (HttpWebRequest)HttpWebRequest.Create(service);
                        try
                        {
                            string networkCredentials =
                                ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType networkCredentialsType =
                                (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentials);
                            if (networkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                request2.Credentials = CredentialCache.DefaultCredentials;
                            }

                            if (networkCredentialsType.ToString() ==
                                NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                request2.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }

                            if (networkCredentialsType.ToString() ==
                                NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string _username =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string _password =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string _domain =
                                    ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request2.Credentials = new NetworkCredential(_username, _password, _domain);
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger4Net.WriteException(exp);
                        }

                        request2.Method = "POST";
                        request2.ContentType = "application/xml";
                        request2.Timeout = timeout * 1000;
                        request2.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool webRequestAutoRedirectEnabled = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(),
                            out webRequestAutoRedirectEnabled);
                        request2.AllowAutoRedirect = webRequestAutoRedirectEnabled;
                        if (webRequestAutoRedirectEnabled)
                        {
                            request2.AllowAutoRedirect = webRequestAutoRedirectEnabled;

                            int MaxNoOfRedirects = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"],
                                out MaxNoOfRedirects);
                            request2.MaximumAutomaticRedirections = MaxNoOfRedirects;
                        }

                        bool keepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(),
                            out keepAlive);
                        request2.KeepAlive = keepAlive;
                        request2.ContentLength = postedBytes.Length;
                        request2.CookieContainer = model.Additional_cookie;
                        using (Stream requestStream2 = request2.GetRequestStream())
                        {
                            requestStream2.Write(postedBytes, 0, postedBytes.Length);
                        }
                        string output2;
                        using (HttpWebResponse response2 = (HttpWebResponse)request2.GetResponse())
                        using (StreamReader reader22 = new StreamReader(response2.GetResponseStream(), Encoding.UTF8))
                        {
                            output2 = reader22.ReadToEnd().ToString();
                        }
                        var XReaderSettings = new XmlReaderSettings();
                        XReaderSettings.XmlResolver = null;
                        XReaderSettings.ProhibitDtd = false;
                        XReaderSettings.DtdProcessing = DtdProcessing.Parse;
                        XReaderSettings.MaxCharactersFromEntities = 1024;
                        // The impersonated response is scanned the same way, except that the site
                        // id goes to sap_item_CUID rather than SiteId, and the new token
                        // overwrites the first one in SessionId.
                        using (XmlReader reader23 = XmlReader.Create(new StringReader(output2), XReaderSettings))
                        while (!reader23.EOF)
                        {
                            reader23.MoveToContent();
                            if ((((reader23.NodeType == XmlNodeType.Element) && (reader23.Name.ToUpper() == "CREDENTIALS")) &&
                                 (reader23.HasAttributes)))
                            {
                                model.SessionId = Convert.ToString(reader23.GetAttribute("token"));
                            }

                            if ((((reader23.NodeType == XmlNodeType.Element) && (reader23.Name.ToUpper() == "SITE")) &&
                                 (reader23.HasAttributes)))
                            {
                                model.sap_item_CUID = Convert.ToString(reader23.GetAttribute("id"));
                            }

                            if ((((reader23.NodeType == XmlNodeType.Element) && (reader23.Name.ToUpper() == "USER")) &&
                                 (reader23.HasAttributes)))
                            {
                                model.Tab_UserId = Convert.ToString(reader23.GetAttribute("id"));
                                break;
                            }

                            reader23.Read();
                        }

                        // The stamp is taken again so it reflects the impersonated token.
                        model.CookieSession_CreatedTime = DateTime.Now;
                    }

                    // Only a non-empty token is returned and shared; otherwise result stays empty
                    // even though every request succeeded.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        result = model.SessionId;
                        // Records the signing-in user on this context instance, where it stays for
                        // later calls.
                        ActualUserName = model.UserName;
                        BIModel startnode = model;
                        BIModel endnode = model;
                        // Walks up to the nearest ancestor that is a Connection with the same
                        // Mapping. Its session fields are replaced only if its stamp is not newer
                        // than that of startnode, the node just below it, which can be an
                        // intermediate node rather than model: a parent stamped 10:05 keeps its
                        // own session when that node is stamped 10:00.
                        while (startnode.Parent != null)
                        {
                            if (startnode.Parent.Mapping == model.Mapping &&
                                startnode.Parent.ModelType == BIModelType.Connection)
                            {
                                if (startnode.Parent.CookieSession_CreatedTime <= startnode.CookieSession_CreatedTime)
                                {
                                    startnode.Parent.Additional_cookie = model.Additional_cookie;
                                    startnode.Parent.Cookie = model.Cookie;
                                    startnode.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    startnode.Parent.SessionId = model.SessionId;
                                    startnode.Parent.wSession = model.wSession;
                                }

                                // endnode becomes that ancestor whether or not it was overwritten;
                                // if no ancestor matches, endnode stays the model itself.
                                endnode = startnode.Parent;
                                break;
                            }

                            startnode = startnode.Parent;
                        }

                        // ChildRecursive receives the matched ancestor, or the model when none
                        // matched, and is skipped when that node has no Children list.
                        if (endnode.Children != null)
                        {
                            ChildRecursive(endnode);
                        }
                    }

                    // Logged only on the path where CheckOBIEESession is true and no exception was
                    // thrown.
                    Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (SoapException exp)
            {
                // A SoapException is logged through SoapExceptionHelper in two forms, each in its
                // own empty catch, so a failure to format one neither stops the other nor escapes
                // the method.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                result = string.Empty;
                SoapExceptionHelper sopexp = new SoapExceptionHelper(exp);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(exp));
                }
                catch
                {
                }

                try
                {
                    Logger4Net.Write(LogLevel.Error, sopexp.ToString());
                }
                catch
                {
                }
            }
            catch (Exception exp)
            {
                // Every other exception, including HTTP errors from GetResponse and XML parse
                // failures, is logged and empties the result; model changes made before the throw
                // are not rolled back.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(exp);
                result = string.Empty;
            }

            // Returns the token, or an empty string in every case where no token was read or a
            // step failed.
            return result;
        }
    }
}
