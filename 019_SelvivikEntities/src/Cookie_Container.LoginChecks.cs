/*
 * Establishes and checks cookie-based sessions with a BI server's root URL through HttpWebRequest.
 * CheckUserCookieLoggedInOrNot and NavigateActAs each send two requests to the same URL: a form
 * POST, then a follow-up request. The follow-up gets cookies only through the shared
 * CookieContainer, which HttpWebRequest fills from each response's Set-Cookie headers. Before each
 * request they set process-wide ServicePointManager options and read credentials, user agent,
 * redirect, keep-alive and wait settings from ConfigSharedData, and they pause the calling thread
 * for a configured number of seconds before reading each response. CheckLoginOrNot and
 * VerifyUserLoginWithTrailCount leave the login test to VerifyUserLogin, the first with one
 * guarded attempt and the second with configured retries.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;

namespace Selvivik.Entities
{
    /// <summary>
    /// Login and get cookie from the server.
    /// </summary>
    public partial class Cookie_Container
    {
        /// <summary>
        /// Check the user is logged in or not
        /// </summary>
        /// <param name="userdata"></param>
        /// <param name="timeout"></param>
        /// <param name="cookieContainer"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static String CheckUserCookieLoggedInOrNot(BIModel userdata, int timeout, ref CookieContainer cookieContainer, string parameters)
        {
            // tempContainer is reassigned only on the impersonation path. Act-as requests (IsActAs
            // without IsImpersonate) do not use it and send the caller's container instead.
            CookieContainer tempContainer = new CookieContainer();

            // Makes two requests to the same URL and returns the second response body as text,
            // with its line breaks kept. The first is always a POST of the given form parameters.
            // The second is a POST of caj_token=value when userdata.IsImpersonate or
            // userdata.IsActAs is set, and a body-less GET otherwise. GetResponse failures and the
            // token parsing below are not caught, so they reach the caller; only credential setup
            // and body writes are logged and passed over.
            string rootUrl = GetRootUrl(userdata, true);
            Logger4Net.Write(LogLevel.Debug, "Generating obiee cookie for user from url : " + rootUrl);
            // ServicePointManager settings are static and process-wide, so from here on they apply
            // to every request made in the process. Expect100Continue false sends the POST body
            // without first waiting for a 100-Continue reply. The callback accepts a server
            // certificate only when validation reported no SSL policy errors.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            // SystemDefault leaves the choice of TLS version to the operating system.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int maxIdletime = 100;
            // int.TryParse writes 0 to its out argument when parsing fails, so the initial 100
            // does not survive a non-numeric setting and the idle time becomes 0. The setting is
            // in seconds: "30" gives 30000 ms.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdletime);
            ServicePointManager.MaxServicePointIdleTime = (maxIdletime * 1000);
            Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + rootUrl);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(rootUrl);
            try
            {
                string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                // Enum.Parse throws for a name that NetWorkConnectionType does not define; the
                // catch below logs it and the request goes on with no credentials set. A defined
                // value that matches none of the three names also leaves Credentials unset.
                NetWorkConnectionType networks = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), type);
                if (networks.ToString() == "DefaultCredentials")
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (networks.ToString() == "DefaultNetworkCredentials")
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (networks.ToString() == "CustomNetworkCredentials")
                {
                    // CustomNetworkCredentials takes the user name, password and domain from the
                    // configuration settings rather than from userdata.
                    string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(username, password, domain);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";

            // Impersonation replaces the caller's container through the ref parameter. After
            // return the caller holds the filtered container, including any cookies the two
            // responses stored in it.
            if (userdata.IsImpersonate && userdata.Additional_cookie != null)
            {
                tempContainer = new CookieContainer();
                string keysString = ConfigSharedData.Instance.ConfigSettings["OBIEEImpersonateCookies"].ToString();
                // OBIEEImpersonateCookies is a comma-separated list of cookie names to leave out.
                // Empty entries are dropped and the names are upper-cased, so the match below
                // ignores case.
                string[] keys = keysString.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                keys = keys.Select(r => r.ToUpper()).ToArray();
                // Only cookies that match Additional_url, or Url when Additional_url is empty, are
                // copied.
                var cookie_list = userdata.Additional_cookie.GetCookies(new Uri(string.IsNullOrEmpty(userdata.Additional_url) ? userdata.Url : userdata.Additional_url));
                foreach (Cookie c in cookie_list)
                {
                    // Cookies named in the list are skipped and every other cookie is copied. For
                    // a setting of "a,b", a cookie named B is dropped and one named c is kept.
                    if (!keys.Contains(c.Name.ToUpper()))
                        tempContainer.Add(c);
                }
                cookieContainer = tempContainer;
            }
            req.CookieContainer = cookieContainer;

            // timeout is in seconds, so 30 gives 30000 ms. Only this first request sets Timeout;
            // the follow-up request keeps the HttpWebRequest default.
            req.Timeout = timeout * 1000;

            bool isautoredirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(),
                out isautoredirect);
            req.AllowAutoRedirect = isautoredirect;

            // When the setting is missing or false, AllowAutoRedirect is false and
            // redirects are not followed.
            if (isautoredirect)
            {
                req.AllowAutoRedirect = isautoredirect;
                int nooofautoredirects = 0;
                // A missing or unparsable setting yields 0, and MaximumAutomaticRedirections
                // throws ArgumentException for values below 1. The setting therefore needs a
                // positive integer whenever WebRequestAutoRedirect is true.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"],
                    out nooofautoredirects);
                req.MaximumAutomaticRedirections = nooofautoredirects;
            }

            bool keepalive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(),
            out keepalive);
            // The keep-alive flag read here is reused for the second request.
            req.KeepAlive = keepalive;

            // Leading and trailing ampersands are removed so the body does not start or end with
            // an empty field: "&a=1&b=2&" becomes "a=1&b=2". A null parameters argument throws
            // here.
            parameters = parameters.Trim(new char[1] { '&' });
            // ContentLength must be the UTF-8 byte count rather than the character count, because
            // a character such as é takes two bytes.
            byte[] byteArray = Encoding.UTF8.GetBytes(parameters);

            // Set the ContentLength property of the WebRequest.
            req.ContentLength = byteArray.Length;
            // If writing the body fails, the failure is only logged and control still reaches
            // GetResponse below.
            try
            {
                // Get the request stream.
                using (Stream postDataStream = req.GetRequestStream())
                {
                    // Write the data to the request stream.

                    postDataStream.Write(byteArray, 0, byteArray.Length);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            int timetowaitfordata = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"],
                out timetowaitfordata);
            // RequestResponseWaitTime is a pause in seconds that blocks the calling thread before
            // the response is read. A missing setting gives 0 and no pause.
            Thread.Sleep(timetowaitfordata * 1000);
            bool iswriteresponseintolog = false;
            bool.TryParse(ConfigSharedData.Instance.
                ConfigSettings["WriteLoginRequestResponseLog"].ToString(), out iswriteresponseintolog);
            StringBuilder sb = new StringBuilder("");
            // HttpWebRequest reports non-success status codes by throwing WebException from
            // GetResponse, and this method does not catch it. Set-Cookie headers in the response
            // are stored in the request's CookieContainer, the same object the second request is
            // given.
            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            {
                // The body is decoded with Encoding.Default whatever charset the response
                // declares.
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                {
                    string responseLine = string.Empty;
                    while ((responseLine = reader.ReadLine()) != null)
                    {
                        // Append drops the line breaks, so the body becomes one string for the
                        // caj_token search below.
                        sb.Append(responseLine);
                    }
                    if (iswriteresponseintolog)
                    {
                        Logger4Net.Write(LogLevel.Info,
                          "Retreived POST-response for obiee cookie : " + sb.ToString());
                    }
                    response.Close();
                }
                string parametersnew = string.Empty;

                // The token is cut out of the first body by text splitting. For
                // {"caj_token":"abc123"}, splitting on caj_token gives {" and ":"abc123"}.
                // Splitting the second part on colons and double quotes, with empties dropped,
                // gives abc123 and }, so the new body is caj_token=abc123. If the body has no
                // caj_token, the array has one element and the [1] index throws
                // IndexOutOfRangeException.
                if (userdata.IsImpersonate || userdata.IsActAs)
                {
                    var caj_tokenarray = sb.ToString().Split(new string[] { "caj_token" }, StringSplitOptions.RemoveEmptyEntries);
                    var splitsclosearray = caj_tokenarray[1].Split(new string[] { ":", "\"" }, StringSplitOptions.RemoveEmptyEntries);
                    var caj_tokenstring = splitsclosearray[0];
                    // The token is posted as read, without URL encoding.
                    parametersnew = "caj_token=" + caj_tokenstring;
                }
                // The static settings are applied again before the second request, and maxIdletime
                // is the value parsed above.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                ServicePointManager.MaxServicePointIdleTime = (maxIdletime * 1000);
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + rootUrl);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(rootUrl);
                try
                {
                    string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType networks = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), type);
                    if (networks.ToString() == "DefaultCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (networks.ToString() == "DefaultNetworkCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (networks.ToString() == "CustomNetworkCredentials")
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

                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request.ContentType = "application/x-www-form-urlencoded";

                if (userdata.IsImpersonate || userdata.IsActAs)
                {
                    request.Method = "POST";
                    // The follow-up request reuses the first request's container, so cookies set
                    // by the first response's Set-Cookie headers carry over along with the
                    // filtered impersonation cookies.
                    request.CookieContainer = cookieContainer;
                }
                else
                {
                    // Without impersonation or act-as the second request is a GET with no body, so
                    // its ContentLength is never set.
                    request.Method = "GET";
                    request.CookieContainer = cookieContainer;
                }
                // The redirect flag parsed for the first request is reused.
                // WebRequestMaxNoOfRedirects is read again and has the same positive-integer
                // requirement.
                request.AllowAutoRedirect = isautoredirect;
                if (isautoredirect)
                {
                    request.AllowAutoRedirect = isautoredirect;
                    int nooofautoredirects = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"],
                        out nooofautoredirects);
                    request.MaximumAutomaticRedirections = nooofautoredirects;
                }

                request.KeepAlive = keepalive;

                if (userdata.IsImpersonate || userdata.IsActAs)
                {
                    byte[] byteArraynew = Encoding.UTF8.GetBytes(parametersnew);
                    // Set the ContentLength property of the WebRequest.
                    request.ContentLength = byteArraynew.Length;
                    try
                    {
                        // Get the request stream.
                        using (Stream postDataStream = request.GetRequestStream())
                        {
                            // Write the data to the request stream.

                            postDataStream.Write(byteArraynew, 0, byteArraynew.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

                // The configured pause is applied a second time, so the method waits twice
                // RequestResponseWaitTime in total: a setting of 2 adds 4 seconds.
                Thread.Sleep(timetowaitfordata * 1000);
                StringBuilder sb_1 = new StringBuilder("");
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.Default))
                    {
                        string responseLine = string.Empty;
                        while ((responseLine = reader.ReadLine()) != null)
                        {
                            // AppendLine keeps each line on its own line in the returned text,
                            // unlike the first response.
                            sb_1.AppendLine(responseLine);
                        }
                        if (iswriteresponseintolog)
                        {
                            Logger4Net.Write(LogLevel.Info, "Retreived GET-response for user cookie : " + sb_1.ToString());
                        }
                        resp.Close();
                    }
                    // The return happens inside the using blocks, so the response is disposed on
                    // the way out.
                    return sb_1.ToString();
                }
            }
        }

        /// <summary>
        /// Runs a two-request exchange on userdata.Cookie: first a POST whose body is RUNAS with
        /// the encoded ActAsUserName for BISoftware.OBIEE and empty otherwise, then a body-less
        /// GET, both to the root URL. Both response bodies are only logged. The result is the
        /// container itself, holding whatever cookies the responses set. Exceptions from the
        /// exchange are caught and logged, and the container is returned as it stands.
        /// </summary>
        public static CookieContainer NavigateActAs(BIModel userdata, int timeout)
        {
            // This empty container is returned only if an exception occurs before userdata.Cookie
            // is assigned below.
            CookieContainer cookieContainer = new CookieContainer();

            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxIdletime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out maxIdletime);
                ServicePointManager.MaxServicePointIdleTime = (maxIdletime * 1000);
                // The requests use userdata.Cookie directly, so cookies set by both responses land
                // in the caller's BIModel as well as in the returned value.
                cookieContainer = userdata.Cookie;
                string rootUrl = GetRootUrl(userdata, false);

                string parameters = string.Empty;

                if (userdata != null && userdata.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // ActAsUserName is trimmed and then form-encoded, so " sales user " is posted
                    // as RUNAS=sales+user. For other software types the POST body is empty and
                    // ContentLength is 0.
                    parameters = parameters + "RUNAS=" + WebUtility.UrlEncode(userdata.ActAsUserName.Trim());
                }

                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + rootUrl);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(rootUrl);
                try
                {
                    string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType networks = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), type);
                    if (networks.ToString() == "DefaultCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (networks.ToString() == "DefaultNetworkCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (networks.ToString() == "CustomNetworkCredentials")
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

                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request.ContentType = "application/x-www-form-urlencoded";

                request.Method = "POST";

                request.CookieContainer = cookieContainer;
                // Only the POST gets this timeout in seconds; the GET below keeps the library
                // default.
                request.Timeout = timeout * 1000;

                bool isautoredirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out isautoredirect);
                request.AllowAutoRedirect = isautoredirect;

                if (isautoredirect)
                {
                    request.AllowAutoRedirect = isautoredirect;
                    int nooofautoredirects = 0;
                    // As in CheckUserCookieLoggedInOrNot, this setting must be a positive integer
                    // when redirects are on.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out nooofautoredirects);
                    request.MaximumAutomaticRedirections = nooofautoredirects;
                }

                bool keepalive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                request.KeepAlive = keepalive;

                byte[] byteArray = Encoding.UTF8.GetBytes(parameters);

                // Set the ContentLength property of the WebRequest.
                request.ContentLength = byteArray.Length;
                try
                {
                    // Get the request stream.
                    using (Stream postDataStream = request.GetRequestStream())
                    {
                        // Write the data to the request stream.

                        postDataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                int timetowaitfordata = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out timetowaitfordata);
                // This pause in seconds comes before the POST response is read and is repeated
                // before the GET, so the total wait is twice the setting.
                Thread.Sleep(timetowaitfordata * 1000);
                StringBuilder sb = new StringBuilder("");
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                    {
                        string responseLine = string.Empty;
                        while ((responseLine = reader.ReadLine()) != null)
                        {
                            sb.Append(responseLine);
                        }
                        // This body is written to the log at Info level every time, without the
                        // WriteLoginRequestResponseLog check used in CheckUserCookieLoggedInOrNot.
                        Logger4Net.Write(LogLevel.Info,
                           "Retreived Additional Act As POST-response for cookie : " + sb.ToString());

                        response.Close();
                    }
                }

                // maxIdletime and the other static settings are applied again before the GET.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                ServicePointManager.MaxServicePointIdleTime = (maxIdletime * 1000);
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + rootUrl);

                HttpWebRequest reqs = (HttpWebRequest)WebRequest.Create(rootUrl);
                try
                {
                    string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType networks = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), type);
                    if (networks.ToString() == "DefaultCredentials")
                    {
                        reqs.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (networks.ToString() == "DefaultNetworkCredentials")
                    {
                        reqs.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (networks.ToString() == "CustomNetworkCredentials")
                    {
                        string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        reqs.Credentials = new NetworkCredential(username, password, domain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                reqs.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                reqs.ContentType = "application/x-www-form-urlencoded";

                // The GET carries no body and sends the cookies the POST response stored in the
                // shared container.
                reqs.Method = "GET";
                reqs.CookieContainer = cookieContainer;

                reqs.AllowAutoRedirect = isautoredirect;
                if (isautoredirect)
                {
                    reqs.AllowAutoRedirect = isautoredirect;
                    int nooofautoredirects = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"],
                        out nooofautoredirects);
                    reqs.MaximumAutomaticRedirections = nooofautoredirects;
                }

                reqs.KeepAlive = keepalive;

                Thread.Sleep(timetowaitfordata * 1000);
                StringBuilder sb_1 = new StringBuilder("");
                // The GET body is read and logged but not returned; its lasting effect here is on
                // the cookies stored in the container.
                using (HttpWebResponse resp = (HttpWebResponse)reqs.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.Default))
                    {
                        string responseLine = string.Empty;
                        while ((responseLine = reader.ReadLine()) != null)
                        {
                            sb_1.AppendLine(responseLine);
                        }
                        Logger4Net.Write(LogLevel.Info, "Retreived GET-response for Act AS  cookie : " + sb_1.ToString());
                        resp.Close();
                    }
                    Logger4Net.Write(LogLevel.Info, "Retreived Act AS  cookie for user : " + userdata.ActualUserName);
                }
            }
            catch (Exception ex)
            {
                // After a failure the container is still returned, possibly holding cookies from a
                // completed POST. The return value alone does not show whether the exchange
                // succeeded.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Could not generate obiee cookie for user : " + userdata.ActualUserName);
            }
            return cookieContainer;
        }

        /// <summary>
        /// Check the User login or not
        /// </summary>
        /// <param name="user"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool CheckLoginOrNot(BIModel user, int timeout)
        {
            // Makes one VerifyUserLogin attempt on the root URL and user.Cookie and returns its
            // result. Any exception, including one from GetRootUrl, is logged and reported as
            // false.
            bool val = false;
            try
            {
                string rootUrl = GetRootUrl(user, false);
                var loginstatus = VerifyUserLogin(rootUrl, user.Cookie, timeout);
                if (loginstatus)
                {
                    val = true;
                }
            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
            return val;
        }

        /// <summary>
        /// Verify user login with trial count 
        /// </summary>
        /// <param name="user"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool VerifyUserLoginWithTrailCount(BIModel user, int timeout)
        {
            // Calls VerifyUserLogin up to LoginTrialCount times and returns true at the first
            // success. After each failed attempt it pauses for LoginTime seconds. Unlike
            // CheckLoginOrNot, it does not catch exceptions.
            bool val = false;
            string rootUrl = GetRootUrl(user, false);
            int loginTrialCount = 0;
            // A missing or unparsable count gives 0, so the loop never runs and the method returns
            // false without logging anything.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["LoginTrialCount"], out loginTrialCount);
            for (int i = 0; i < loginTrialCount; i++)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("Verifying obiee user login Trial :- {0}", i + 1));
                var loginstatus = VerifyUserLogin(rootUrl, user.Cookie, timeout);
                if (loginstatus)
                {
                    val = true;
                    Logger4Net.Write(LogLevel.Debug, "User Login sucessful with obiee cookie");
                    break;
                }
                // LoginTime is read again after every failed attempt. With LoginTrialCount 3 and
                // LoginTime 5, three failures make three calls and sleep 15 seconds in all,
                // including a pause after the last attempt.
                int loginTime = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["LoginTime"], out loginTime);
                Thread.Sleep(loginTime * 1000);
                // This is true only on the final iteration, so the failure summary is logged once,
                // after the last pause.
                if (i + 1 >= loginTrialCount)
                {
                    // The message names the user and, when user.Parent is set, the parent's Name;
                    // otherwise it uses an empty string.
                    Logger4Net.Write(LogLevel.Info, string.Format("Failed to obiee login as login Trial count: {0}{1}User: {2}{3}Connection: {4}", Environment.NewLine, Environment.NewLine, user.Name, Environment.NewLine, user.Parent != null ? user.Parent.Name : string.Empty));
                }
            }
            return val;
        }
    }
}
