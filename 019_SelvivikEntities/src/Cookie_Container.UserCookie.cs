/*
 * Builds the cookie container that carries one user's OBIEE session for a BIModel connection.
 * GetUserCookie first makes sure Additional_cookie is filled by the helper for the connection
 * type. It copies those cookies for Url and Additional_url into a new container and passes that
 * container by ref to CheckUserCookieLoggedInOrNot. That method posts the login form to the root
 * URL, then sends a GET to the same URL with the cookies the POST collected, and returns the GET
 * body. If that body says the browser is not supported, GetUserCookie drops the configured cookie
 * names and logs in once more. Both methods rewrite process-wide ServicePointManager settings and
 * read timeouts, redirects, credentials and waits from ConfigSharedData on each call.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Logging = Selvivik.Common.Logging;


namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// The container is returned even when login fails: any exception from setup or from the
        /// login requests is logged, and whatever cookies are held at that point are returned,
        /// possibly none. Selenium_BTime is only passed through to CheckSeleniumConnection, and
        /// only when that method is called. This overload passes no parameters to the login check
        /// and passes false as the last argument to CheckSeleniumConnection.
        /// </summary>
        public static CookieContainer GetUserCookie(BIModel userdata, int timeout, ref double Selenium_BTime)
        {
            CookieContainer cookieContainer = new CookieContainer();
            // Each branch calls its helper only while Additional_cookie is null, so a cookie set
            // already captured on userdata is reused rather than rebuilt. Connection types other
            // than the four named here skip the helpers entirely.
            if (userdata.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                if (userdata.Additional_cookie == null)
                {
                    CreateSiteMinderCookie(userdata, true);
                }
            }
            else if (userdata.BI_Conn_Type == BIConnectionType.Browser)
            {
                if (userdata.Additional_cookie == null)
                {
                    CreateBrowserBasedCookie(userdata);
                }
            }
            else if (userdata.BI_Conn_Type == BIConnectionType.Selenium || userdata.BI_Conn_Type == BIConnectionType.ActiveDirectory)
            {
                // For Selenium and ActiveDirectory the helper runs first, and the null check is
                // repeated because the helper may or may not fill Additional_cookie. Only these
                // two types copy cookies for Url at this point.
                if (userdata.Additional_cookie == null)
                {
                    CheckSeleniumConnection(userdata, ref Selenium_BTime, true, false, false);
                }
                if (userdata.Additional_cookie != null)
                {
                    cookieContainer.Add(userdata.Additional_cookie.GetCookies(new Uri(userdata.Url)));
                }
            }
            try
            {
                // Cookies for Additional_url are copied for every connection type, but only when
                // it is set and differs from Url after trimming and lower-casing. For SiteMinder
                // or Browser with no distinct Additional_url, the container is still empty when
                // the login check runs.
                if (!string.IsNullOrEmpty(userdata.Additional_url))
                {
                    if (userdata.Url.Trim().ToLower() != userdata.Additional_url.Trim().ToLower() && userdata.Additional_cookie != null)
                    {
                        cookieContainer.Add(userdata.Additional_cookie.GetCookies(new Uri(userdata.Additional_url)));
                    }
                }
                // These ServicePointManager settings are static and affect every later request in
                // the process, not only this one. CheckUserCookieLoggedInOrNot sets the same
                // values again before and between its two requests. The callback accepts a server
                // certificate only when the SSL policy check reported no errors.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int timeforservicepointidle = 100;
                // MaxServicePointIdleTime is configured in seconds and converted to milliseconds,
                // so a setting of 30 gives 30000. If the text does not parse, TryParse sets the
                // value to 0 rather than keeping 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out timeforservicepointidle);
                ServicePointManager.MaxServicePointIdleTime = timeforservicepointidle * 1000;

                Logger4Net.Write(Logging.LogLevel.Debug, "Generating obiee cookie for user : " + userdata.ActualUserName);
                // The setting is upper-cased once here, so the per-cookie check below only has to
                // upper-case the cookie name.
                string skipCookieNames = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                // cookieContainer is passed by ref, and the login POST adds any cookies the server
                // sets. After this call the variable holds the session cookies, not just the ones
                // copied above.
                string response = CheckUserCookieLoggedInOrNot(userdata, timeout, ref cookieContainer);
                string restrictedMessage = "Your browser is not supported by Oracle BI Presentation Services";
                // A page containing this text is taken as the sign of duplicate cookies. Both
                // sides are lower-cased, so letter case in the response does not matter.
                if ((response.ToLower()).Contains(restrictedMessage.ToLower()))
                {
                    Logger4Net.Write(Logging.LogLevel.Warn, "Duplicate Cookies may exist");
                    Logger4Net.Write(Logging.LogLevel.Warn, "Attempting to relogin by removing duplicate Cookies");

                    CookieContainer cookie_container_temp = new CookieContainer();
                    foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(userdata.Url)))
                    {
                        // This is a substring test against the whole comma-separated setting, not
                        // a match per name. With a setting of SESSIONA,SESSIONB, a cookie named
                        // SESSION is also dropped; with an empty setting, every cookie is kept.
                        if (!skipCookieNames.Contains(cookie.Name.ToUpper().ToString().Trim()))
                            cookie_container_temp.Add(cookie);
                    }
                    if (!string.IsNullOrEmpty(userdata.Additional_url))
                    {
                        if (userdata.Url.Trim().ToLower() != userdata.Additional_url.Trim().ToLower())
                        {
                            // Cookies for Additional_url are filtered the same way and merged in
                            // only when that URL differs from Url, mirroring the copy step above.
                            foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(userdata.Additional_url)))
                            {
                                if (!skipCookieNames.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    cookie_container_temp.Add(cookie);
                            }
                        }
                    }
                    cookieContainer = cookie_container_temp;
                    // Exactly one retry is made and its response is not inspected. A second
                    // unsupported-browser page still ends with whatever container the call leaves
                    // in cookieContainer.
                    CheckUserCookieLoggedInOrNot(userdata, timeout, ref cookieContainer);
                }
                Logger4Net.Write(Logging.LogLevel.Debug, "Retreived obiee cookie for user : " + userdata.ActualUserName);
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a WebException thrown by GetResponse inside
                // the login check. The method still returns the container it holds at that point.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(Logging.LogLevel.Error, "Could not generate obiee cookie for user : " + userdata.ActualUserName);
            }

            // Logs one line per cookie that matches GetRootUrl(userdata, false); the login check
            // itself requests GetRootUrl(userdata, true).
            if (cookieContainer != null && cookieContainer.Count > 0)
            {
                foreach (Cookie c in cookieContainer.GetCookies(new Uri(GetRootUrl(userdata, false))))
                {
                    Logger4Net.Write(Logging.LogLevel.Debug, string.Format("obiee cookie exists for - Connection: {0} - User: {1} - Url : {2} - CName: {3} ", userdata.Name, userdata.ActualUserName, userdata.Url, c.Name));
                }
            }

            return cookieContainer;
        }
        /// <summary>
        /// Same flow as the overload above, with these differences. parameters is forwarded to the
        /// overload of CheckUserCookieLoggedInOrNot that takes it, on both the first call and the
        /// retry. isstressrun is passed as the last argument to CheckSeleniumConnection. The
        /// closing per-cookie log lines are written at Error level instead of Debug.
        /// </summary>
        public static CookieContainer GetUserCookie(BIModel userdata, int timeout, string parameters, ref double seleniumbrowsertime, bool isstressrun = false)
        {
            CookieContainer cookieContainer = new CookieContainer();
            if (userdata.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                if (userdata.Additional_cookie == null)
                {
                    CreateSiteMinderCookie(userdata, true);
                }
            }
            else if (userdata.BI_Conn_Type == BIConnectionType.Browser)
            {
                if (userdata.Additional_cookie == null)
                {
                    CreateBrowserBasedCookie(userdata);
                }
            }
            else if (userdata.BI_Conn_Type == BIConnectionType.Selenium || userdata.BI_Conn_Type == BIConnectionType.ActiveDirectory)
            {
                if (userdata.Additional_cookie == null)
                {                    
                    CheckSeleniumConnection(userdata, ref seleniumbrowsertime, true, false, isstressrun);
                }
                if (userdata.Additional_cookie != null)
                {
                    cookieContainer.Add(userdata.Additional_cookie.GetCookies(new Uri(userdata.Url)));
                }
            }

            try
            {
                if (!string.IsNullOrEmpty(userdata.Additional_url))
                {
                    if (userdata.Url.Trim().ToLower() != userdata.Additional_url.Trim().ToLower() && userdata.Additional_cookie != null)
                    {
                        cookieContainer.Add(userdata.Additional_cookie.GetCookies(new Uri(userdata.Additional_url)));
                    }
                }
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int tmpi = 100;
                // Same seconds-to-milliseconds conversion as above; a setting that fails to parse
                // gives 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out tmpi);
                ServicePointManager.MaxServicePointIdleTime = tmpi * 1000;

                Logger4Net.Write(Logging.LogLevel.Debug, "Generating obiee cookie for user : " + userdata.ActualUserName);
                string skipCookieNames = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                string response = CheckUserCookieLoggedInOrNot(userdata, timeout, ref cookieContainer, parameters);
                string restrictedMessage = "Your browser is not supported by Oracle BI Presentation Services";
                if ((response.ToLower()).Contains(restrictedMessage.ToLower()))
                {
                    Logger4Net.Write(Logging.LogLevel.Warn, "Duplicate Cookies may exist");
                    Logger4Net.Write(Logging.LogLevel.Warn, "Attempting to relogin by removing duplicate Cookies");

                    CookieContainer cookie_container_temp = new CookieContainer();
                    foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(userdata.Url)))
                    {
                        if (!skipCookieNames.Contains(cookie.Name.ToUpper().ToString().Trim()))
                            cookie_container_temp.Add(cookie);
                    }
                    if (!string.IsNullOrEmpty(userdata.Additional_url))
                    {
                        if (userdata.Url.Trim().ToLower() != userdata.Additional_url.Trim().ToLower())
                        {
                            foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(userdata.Additional_url)))
                            {
                                if (!skipCookieNames.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    cookie_container_temp.Add(cookie);
                            }
                        }
                    }
                    cookieContainer = cookie_container_temp;
                    CheckUserCookieLoggedInOrNot(userdata, timeout, ref cookieContainer, parameters);
                }
                Logger4Net.Write(Logging.LogLevel.Debug, "Retreived obiee cookie for user : " + userdata.ActualUserName);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(Logging.LogLevel.Error, "Could not generate obiee cookie for user : " + userdata.ActualUserName);
            }

            if (cookieContainer != null && cookieContainer.Count > 0)
            {
                foreach (Cookie c in cookieContainer.GetCookies(new Uri(GetRootUrl(userdata, false))))
                {
                    Logger4Net.Write(Logging.LogLevel.Error, string.Format("obiee cookie exists for - Connection: {0} - User: {1} - Url : {2} - CName: {3} ", userdata.Name, userdata.ActualUserName, userdata.Url, c.Name));
                }
            }

            return cookieContainer;
        }
        /// <summary>
        /// Logs in by POSTing form data to GetRootUrl(userdata, true), then sends a GET to the same
        /// URL with the cookies the POST collected. It returns the GET body with each line followed
        /// by a newline. Neither body is judged here; GetUserCookie does that. Exceptions from
        /// GetResponse on either request are not caught here, so they reach the caller's catch.
        /// </summary>
        static string CheckUserCookieLoggedInOrNot(BIModel userdata, int timeout, ref CookieContainer cookieContainer)
        {
            string rootUrl = GetRootUrl(userdata, true);
            string dataforrequest = string.Empty;

            // The form body is built only for OBIEE. For other software it stays empty, and the
            // POST goes out with a zero-length body.
            if (userdata != null && userdata.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Username and password go in the body unless the connection is both a Selenium
                // one and uses custom credentials. All three inner branches send the trimmed,
                // URL-encoded NQUser and NQPassword; only impersonation adds Impersonate. Trim is
                // called on each value, so a null UserName, Password or ImpersonateUserName throws
                // here.
                if(!userdata.IsSeleniumConnection || !userdata.UseCustomCredentials)
                {
                    if(userdata.IsImpersonate)
                    {
                        dataforrequest = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim())+"&Impersonate="+WebUtility.UrlEncode(userdata.ImpersonateUserName.Trim());
                    }
                    else if(userdata.IsActAs)
                    {
                        dataforrequest = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim());
                    }
                    else
                    {
                        dataforrequest = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim());
                    }
                }
                else
                {
                    // With Selenium and custom credentials the body holds no login fields, so the
                    // request relies on the cookies already in the container. The body is then
                    // either empty or starts with an ampersand, as in &Impersonate=name.
                    if (userdata.IsImpersonate)
                    {
                        dataforrequest += "&Impersonate=" + WebUtility.UrlEncode(userdata.ImpersonateUserName.Trim());
                    }
                }
            }
            // Reapplies the process-wide ServicePointManager settings that GetUserCookie also
            // sets; they are set once more before the GET.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int timeforservicepointidle = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out timeforservicepointidle);
            ServicePointManager.MaxServicePointIdleTime = timeforservicepointidle * 1000;

            string url = rootUrl;
            Logging.Logger4Net.Write(Logging.LogLevel.Debug, "Requesting Url : " + url);
            HttpWebRequest httpwebrequest = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                // The setting must be one of the NetWorkConnectionType names, matched
                // case-sensitively. An unknown name throws, the catch below logs it, and the
                // request goes out with no credentials set. The three ifs are exclusive, since the
                // value can equal only one member.
                NetWorkConnectionType _NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);

                if (_NetworkCredentialsType == NetWorkConnectionType.DefaultCredentials)
                {
                    httpwebrequest.Credentials = CredentialCache.DefaultCredentials;
                }
                if (_NetworkCredentialsType == NetWorkConnectionType.DefaultNetworkCredentials)
                {
                    httpwebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (_NetworkCredentialsType == NetWorkConnectionType.CustomNetworkCredentials)
                {
                    string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();

                    httpwebrequest.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName,
                        CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            httpwebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            httpwebrequest.ContentType = "application/x-www-form-urlencoded";
            httpwebrequest.Method = "POST";
            // For impersonation, the cookies named in OBIEEImpersonateCookies are left out,
            // compared without regard to case. The container passed in is replaced by one built
            // only from Additional_cookie for Additional_url, or for Url when Additional_url is
            // empty.
            if (userdata.IsImpersonate && userdata.Additional_cookie != null)
            {
                CookieContainer tempcontainer = new CookieContainer();
                string cookienames = ConfigSharedData.Instance.ConfigSettings["OBIEEImpersonateCookies"].ToString();
                string[] namesArr = cookienames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Names are upper-cased but not trimmed. With a setting of A, B, a cookie named A
                // is left out but one named B is kept, because the second entry is " B".
                var names = namesArr.Select(r => r = r.ToUpper());
                foreach (Cookie cook in userdata.Additional_cookie.GetCookies(new Uri(string.IsNullOrEmpty(userdata.Additional_url) ? userdata.Url : userdata.Additional_url)))
                {
                    if (!names.Contains(cook.Name.ToUpper()))
                    {
                        tempcontainer.Add(cook);
                    }
                }
                cookieContainer = tempcontainer;
            }
            // This container also receives cookies from the POST response. The same object is then
            // handed to DuplicateCookieChecker for the GET.
            httpwebrequest.CookieContainer = cookieContainer;
            // timeout is in seconds, so 30 becomes 30000 ms. Only the POST gets this timeout.
            httpwebrequest.Timeout = timeout * 1000;
            bool autoredirect = false;
            // Redirects follow WebRequestAutoRedirect, which counts as false when missing or
            // unparseable. When it is enabled, WebRequestMaxNoOfRedirects must parse to a positive
            // number. HttpWebRequest rejects a MaximumAutomaticRedirections of zero or less with
            // an exception that is not caught here.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoredirect);
            httpwebrequest.AllowAutoRedirect = autoredirect;
            if (autoredirect)
            {
                httpwebrequest.AllowAutoRedirect = autoredirect;
                int noofredirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noofredirects);
                httpwebrequest.MaximumAutomaticRedirections = noofredirects;
            }
            bool includeKeepAlive = false;
            // KeepAlive is read once and reused for the GET.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            httpwebrequest.KeepAlive = includeKeepAlive;
            // ContentLength must equal the bytes written below. The body holds only literal field
            // names and URL-encoded values, so its byte count equals its character count.
            byte[] bytedata = Encoding.UTF8.GetBytes(dataforrequest);
            httpwebrequest.ContentLength = bytedata.Length;
            try
            {
                // A failure while writing the body is only logged; the method still calls
                // GetResponse on the same request.
                using (Stream stream = httpwebrequest.GetRequestStream())
                {
                    stream.Write(bytedata, 0, bytedata.Length);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            int waittime = 0;
            // RequestResponseWaitTime is in seconds, and the same pause comes before each
            // response. A setting of 2 adds 4 seconds per call, and 8 when GetUserCookie retries.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out waittime);
            Thread.Sleep(waittime * 1000);

            // When WriteLoginRequestResponseLog is true, both response bodies are written to the
            // log.
            bool writeLoginResponse = false; bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WriteLoginRequestResponseLog"].ToString(), out writeLoginResponse);
            StringBuilder sbResponseData = new StringBuilder("");
            // The POST body is read only for logging. Its lines are appended with no separator,
            // and the text is discarded once the GET starts.
            HttpWebResponse webresponse = (HttpWebResponse)httpwebrequest.GetResponse();
            using (webresponse)
            {
                // Encoding.Default decodes the body with the process default encoding rather than
                // the charset the response declares.
                using (StreamReader reader = new StreamReader(webresponse.GetResponseStream(), Encoding.Default))
                {
                    string line = String.Empty;

                    while ((line = reader.ReadLine()) != null)
                    {
                        sbResponseData.Append(line);
                    }
                    if (writeLoginResponse)
                    {
                        Logging.Logger4Net.Write(Logging.LogLevel.Debug, "Retreived POST-response for obiee cookie : " + sbResponseData.ToString());
                    }
                    webresponse.Close();
                }
            }
            // Settings are reapplied before the GET, using the idle time parsed earlier.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            ServicePointManager.MaxServicePointIdleTime = timeforservicepointidle * 1000;
            Logging.Logger4Net.Write(Logging.LogLevel.Debug, "Requesting Url : " + url);
            // A fresh request is needed because an HttpWebRequest can be sent only once. It
            // repeats the POST's credential setup and user agent.
            httpwebrequest = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                NetWorkConnectionType _NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);

                if (_NetworkCredentialsType == NetWorkConnectionType.DefaultCredentials)
                {
                    httpwebrequest.Credentials = CredentialCache.DefaultCredentials;
                }
                if (_NetworkCredentialsType == NetWorkConnectionType.DefaultNetworkCredentials)
                {
                    httpwebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (_NetworkCredentialsType == NetWorkConnectionType.CustomNetworkCredentials)
                {
                    string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();

                    httpwebrequest.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName,
                        CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            httpwebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            httpwebrequest.ContentType = "application/x-www-form-urlencoded";
            // The GET carries no body, so no ContentLength or request stream is set; ContentType
            // is kept as for the POST.
            httpwebrequest.Method = "GET";
            // DuplicateCookieChecker receives the container filled by the POST. Its result both
            // goes on the GET and is written back through ref to the caller.
            cookieContainer = DuplicateCookieChecker(cookieContainer, userdata);
            httpwebrequest.CookieContainer = cookieContainer;
            httpwebrequest.AllowAutoRedirect = autoredirect;
            if (autoredirect)
            {
                httpwebrequest.AllowAutoRedirect = autoredirect;
                int noofredirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noofredirects);
                httpwebrequest.MaximumAutomaticRedirections = noofredirects;
            }
            httpwebrequest.KeepAlive = includeKeepAlive;
            Thread.Sleep(waittime * 1000);
            sbResponseData = new StringBuilder("");
            HttpWebResponse webresponse1 = (HttpWebResponse)httpwebrequest.GetResponse();
            using (webresponse1)
            {
                using (StreamReader reader = new StreamReader(webresponse1.GetResponseStream(), Encoding.Default))
                {
                    string line = String.Empty;

                    while ((line = reader.ReadLine()) != null)
                    {
                        // Unlike the POST, each line keeps a trailing newline, so the returned
                        // text has line breaks. The caller's Contains test is not affected by
                        // them.
                        sbResponseData.AppendLine(line);
                    }
                    if (writeLoginResponse)
                    {
                        Logging.Logger4Net.Write(Logging.LogLevel.Warn, "Retreived GET-response for user cookie : " + sbResponseData.ToString());
                    }
                    webresponse1.Close();
                    // Returning from inside both using blocks means the reader and the response
                    // are disposed after the string is built.
                    return sbResponseData.ToString();
                }

            }
        }        
    }
}
