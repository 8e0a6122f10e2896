/*
 * Fetches report content over HTTP and keeps each user's server cookie and session current.
 * GetResponseDataAsync configures process-wide ServicePointManager settings, builds one or two
 * HttpWebRequests from ConfigSettings values, and returns the raw response bytes, or null when
 * anything throws. RefreshUserSessionsAsync starts one UserSessionRefresher.RefreshSession task
 * per BIModel, all sharing one refresher instance, and awaits them together. Each task creates or
 * verifies the cookie, raises a refresh event when sign-in failed, builds the
 * connection-type-specific cookie, and for Eleven_G models retries verification up to
 * AutoTrialCount times. UserCookieValidator runs a smaller retry loop of the same kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Returns the response body as bytes, or null when any exception is raised before the body
        /// is read. For PublishedReport it sends two POSTs. The first posts the model's user name
        /// and password, and a report id is taken from that reply. The second posts a final-request
        /// body to the URL, which carries that id when one was found, and its body is returned.
        /// Every other model type sends a single request with no Method set, so HttpWebRequest uses
        /// GET. Timeout is in seconds.
        /// </summary>
        public static async Task<byte[]> GetResponseDataAsync(string url, CookieContainer cookie, int timeout, BIModel bimodel, BIModelType bimodel_type)
        {
            // Stays null on every failure path, so callers must treat null as "no data" rather
            // than expect an exception.
            byte[] responseData = null;
            try
            {
                // These ServicePointManager settings are static and process-wide. Every call
                // rewrites them, and they affect every HttpWebRequest in the application domain,
                // not only the ones built here.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The certificate callback accepts a server certificate only when there are no SSL
                // policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxIdleTime = 100;
                // MaxServicePointIdleTime is configured in seconds. A setting that does not parse
                // makes TryParse output 0, which replaces the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                // Converts seconds to milliseconds, e.g. a setting of 90 gives 90000.
                ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;
                ServicePointManager.DefaultConnectionLimit = 48;
                if (bimodel_type == BIModelType.PublishedReport)
                {
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                    HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string credentialsTypeText = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        // Enum.Parse throws on text that names no NetWorkConnectionType member.
                        // The catch below then logs it, and the request goes on with no
                        // credentials assigned.
                        NetWorkConnectionType credentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), credentialsTypeText);
                        // Only these three names assign credentials. Any other valid member leaves
                        // Credentials unset.
                        if (credentialsType.ToString() == "DefaultCredentials")
                        {
                            loginRequest.Credentials = CredentialCache.DefaultCredentials;
                        }

                        if (credentialsType.ToString() == "DefaultNetworkCredentials")
                        {
                            loginRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }

                        if (credentialsType.ToString() == "CustomNetworkCredentials")
                        {
                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            loginRequest.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // User agent, redirect, keep-alive and redirect-limit values are read fresh
                    // from ConfigSettings on every call.
                    loginRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool autoRedirect = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                    loginRequest.AllowAutoRedirect = autoRedirect;
                    // The redirect limit is applied only when the flag parses as true. Otherwise
                    // the request does not follow redirects.
                    if (autoRedirect)
                    {
                        loginRequest.AllowAutoRedirect = autoRedirect;
                        int maxRedirects = 0;
                        // When the limit does not parse, TryParse yields 0 and that value is
                        // assigned as the redirection limit.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                        loginRequest.MaximumAutomaticRedirections = maxRedirects;
                    }

                    bool keepAlive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                    loginRequest.KeepAlive = keepAlive;
                    loginRequest.ContentType = "application/x-www-form-urlencoded";
                    loginRequest.Method = "POST";
                    // The request's container is whatever DuplicateCookieChecker returns for the
                    // passed container and model. The second request below gets its own result
                    // from a separate call.
                    loginRequest.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    // Converts seconds to milliseconds, e.g. timeout 30 gives 30000.
                    loginRequest.Timeout = timeout * 1000;
                    // Form-encoded credentials body. WebUtility.UrlEncode escapes reserved
                    // characters and turns spaces into '+', so "a b" is sent as "a+b".
                    string loginData = "id=" + WebUtility.UrlEncode(bimodel.UserName) + "&passwd=" + WebUtility.UrlEncode(bimodel.Password);
                    byte[] loginBytes = Encoding.UTF8.GetBytes(loginData);
                    // ContentLength is the UTF-8 byte count, not the character count, so
                    // multi-byte characters in the name or password are counted correctly.
                    loginRequest.ContentLength = loginBytes.Length;
                    // A failure while writing the body is only logged. GetResponse below is still
                    // called, and any error it raises reaches the outer catch.
                    try
                    {
                        using (Stream requestStream = loginRequest.GetRequestStream())
                        {
                            requestStream.Write(loginBytes, 0, loginBytes.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    int waitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out waitTime);
                    // Thread.Sleep blocks the calling thread for RequestResponseWaitTime seconds.
                    // It does not yield the way an await would. A missing or unparsable value
                    // gives 0, which means no pause.
                    Thread.Sleep(waitTime * 1000);
                    StringBuilder loginResponseText = new StringBuilder("");
                    using (HttpWebResponse loginResponse = (HttpWebResponse)loginRequest.GetResponse())
                    {
                        // The reply is decoded with Encoding.Default. ReadLine strips line breaks,
                        // so the appended text has no newlines between lines.
                        StreamReader reader = new StreamReader(loginResponse.GetResponseStream(), Encoding.Default);
                        string line = string.Empty;
                        while ((line = reader.ReadLine()) != null)
                        {
                            loginResponseText.Append(line);
                        }

                        Logger4Net.Write(LogLevel.Debug, "Retreived Additional Act As POST-response for cookie : " + loginResponseText.ToString());
                        loginResponse.Close();
                    }

                    string responseContent = loginResponseText.ToString();
                    string[] idSeparator = new string[]
                    {
                        "_id"
                    };
                    // Extracts the report id from the first reply. With RemoveEmptyEntries, text
                    // that begins with "_id" loses its empty leading piece, so idParts[1] is then
                    // the text after the second "_id".
                    string[] idParts = responseContent.Split(idSeparator, StringSplitOptions.RemoveEmptyEntries);
                    string reportId = string.Empty;
                    if (idParts.Length > 1)
                    {
                        // The id is the first non-empty token after "_id", cut at quote, '&' or
                        // '='. For example, "...?_id=abc123&x=1" leaves "=abc123&x=1", which
                        // splits into "abc123", "x", "1", so reportId is "abc123".
                        string[] idValueParts = idParts[1].Split(new string[]
                        {
                            "\"",
                            "&",
                            "="
                        }, StringSplitOptions.RemoveEmptyEntries);
                        if (idValueParts.Length > 0)
                        {
                            reportId = idValueParts[0];
                        }
                    }

                    if (!string.IsNullOrEmpty(reportId))
                    {
                        url = url + "&fromLoadingPage=true&_id=" + reportId;
                    }

                    int publishedReportWaitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTimePublishedReport"], out publishedReportWaitTime);
                    // A second, separately configured pause,
                    // RequestResponseWaitTimePublishedReport, comes between the two requests.
                    Thread.Sleep(publishedReportWaitTime * 1000);
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                    // The second request repeats the credential setup of the first, because
                    // HttpWebRequest instances cannot be reused once a response has been obtained.
                    HttpWebRequest reportRequest = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string credentialsTypeText = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType credentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), credentialsTypeText);
                        if (credentialsType.ToString() == "DefaultCredentials")
                        {
                            reportRequest.Credentials = CredentialCache.DefaultCredentials;
                        }

                        if (credentialsType.ToString() == "DefaultNetworkCredentials")
                        {
                            reportRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }

                        if (credentialsType.ToString() == "CustomNetworkCredentials")
                        {
                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            reportRequest.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    reportRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    // Reuses the autoRedirect and keepAlive values parsed for the first request,
                    // so both requests behave alike.
                    reportRequest.AllowAutoRedirect = autoRedirect;
                    if (autoRedirect)
                    {
                        reportRequest.AllowAutoRedirect = autoRedirect;
                        int maxRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                        reportRequest.MaximumAutomaticRedirections = maxRedirects;
                    }

                    reportRequest.KeepAlive = keepAlive;
                    reportRequest.ContentType = "application/x-www-form-urlencoded";
                    reportRequest.Method = "POST";
                    reportRequest.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    reportRequest.Timeout = timeout * 1000;
                    // The final request carries no credentials in its body. Only the query flags
                    // are sent, with authentication left to the cookie container and request
                    // credentials.
                    string finalRequestData = "&fromLoadingPage=true&finalRequest=true";
                    byte[] finalRequestBytes = Encoding.UTF8.GetBytes(finalRequestData);
                    reportRequest.ContentLength = finalRequestBytes.Length;
                    try
                    {
                        using (Stream requestStream = reportRequest.GetRequestStream())
                        {
                            requestStream.Write(finalRequestBytes, 0, finalRequestBytes.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // Pauses again for RequestResponseWaitTime, on top of the earlier waits,
                    // before the final response is read.
                    Thread.Sleep(waitTime * 1000);
                    using (WebResponse reportResponse = reportRequest.GetResponse())
                    {
                        Logger4Net.Write(LogLevel.Debug, "Request timeout : " + reportRequest.Timeout.ToString());
                        using (Stream responseStream = reportResponse.GetResponseStream())
                        {
                            // These bytes from the second response are the method's result. The
                            // first reply is used only to find the report id.
                            responseData = Cookie_Container.ReadFully(responseStream);
                        }
                    }
                }
                else
                {
                    // In the non-published branch the response is read asynchronously. The
                    // synchronous read runs only when the asynchronous one produced no data.
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string credentialsTypeText = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType credentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), credentialsTypeText);
                        if (credentialsType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }

                        if (credentialsType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }

                        if (credentialsType.ToString() == "CustomNetworkCredentials")
                        {
                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool autoRedirect = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                    request.AllowAutoRedirect = autoRedirect;
                    if (autoRedirect)
                    {
                        request.AllowAutoRedirect = autoRedirect;
                        int maxRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                        request.MaximumAutomaticRedirections = maxRedirects;
                    }

                    // This Accept header is set only in this branch. The published-report POSTs
                    // send none.
                    request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                    request.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    bool keepAlive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                    request.KeepAlive = keepAlive;
                    request.Timeout = timeout * 1000;
                    int waitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out waitTime);
                    Thread.Sleep(waitTime * 1000);
                    // This is the method's only await. Every wait before it is a blocking
                    // Thread.Sleep.
                    using (HttpWebResponse asyncResponse = (HttpWebResponse)await request.GetResponseAsync())
                    {
                        Logger4Net.Write(LogLevel.Debug, "Request timeout : " + request.Timeout.ToString());
                        using (Stream responseStream = asyncResponse.GetResponseStream())
                        {
                            responseData = Cookie_Container.ReadFully(responseStream);
                        }
                    }

                    // Issues GetResponse on the same request object, whose asynchronous response
                    // has already been taken and disposed above.
                    if (responseData == null)
                    using (WebResponse response = request.GetResponse())
                    {
                        Logger4Net.Write(LogLevel.Debug, "Request timeout : " + request.Timeout.ToString());
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            responseData = Cookie_Container.ReadFully(responseStream);
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Holds null, or the bytes from whichever ReadFully call last succeeded.
            return responseData;
        }

        /// <summary>
        /// Holds state shared by all users in one refresh run. timeout lives on this single
        /// instance, and the per-user tasks run in parallel, so they all read and write the same
        /// field.
        /// </summary>
        private sealed class UserSessionRefresher
        {
            /// <summary>
            /// Set to 0 by RefreshUserSessionsAsync. RefreshSession keeps browser time in a local
            /// accumulator and user.Selenium_BrowserTime instead of this field.
            /// </summary>
            public double Selnium_Btime;
            /// <summary>
            /// Timeout in seconds. When it is 0 or negative, the first task that needs a cookie
            /// overwrites it from CommonTimeOut, and every later task then sees that value.
            /// </summary>
            public int timeout;
            /// <summary>
            /// When true and EnableMultipleTrialCheckForPerformance is not true, each task stops
            /// right after the first sign-in check.
            /// </summary>
            public bool isPerformance;
            public UserSessionRefresher()
            {
            }

            /// <summary>
            /// Returns a Task.Run task that does nothing unless the session is older than
            /// CookieSessionRefreshInterval seconds. For example, with an interval of 600, a
            /// session created at time T is handled at T+600 or later. A missing or unparsable
            /// interval gives 0, so every user is handled. The locals are declared up front and
            /// assigned only inside that branch.
            /// </summary>
            public Task RefreshSession(BIModel user)
            {
                return Task.Run(new Action(() =>
                {
                    int refreshInterval = 0;
                    double browserTime = 0.0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshInterval);
                    bool signedIn;
                    bool loginVerified;
                    bool multipleTrialCheck;
                    bool sessionRefreshed;
                    int autoTrialCount;
                    bool loginValid;
                    bool cookieRegenerated;
                    int trial;
                    bool autoRefreshCookie;
                    DateTime createdTime = user.CookieSession_CreatedTime;
                    if (createdTime.AddSeconds((double)refreshInterval) <= DateTime.Now)
                    {
                        // Browser time is reset and then gathered from a per-task
                        // accumulator after each cookie call. The accumulator is zeroed right
                        // after each use, so values are not counted twice.
                        user.Selenium_BrowserTime = 0.0;
                        signedIn = false;
                        // Generates a cookie only when none exists. GetUserCookie adds its browser
                        // time through the ref local, which is then folded into the user's total.
                        if (user.Cookie == null)
                        {
                            Logger4Net.Write(LogLevel.Debug, string.Format("Verifying: Obiee Cookie not found.Generating cookie for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                            if (timeout <= 0)
                            {
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                            }

                            user.Cookie = Cookie_Container.GetUserCookie(user, timeout, ref browserTime);
                            user.Selenium_BrowserTime += browserTime;
                            browserTime = 0.0;
                        }

                        if (user.Cookie != null)
                        {
                            loginVerified = false;
                            // Four_Zero_G models skip the verification call and always count as
                            // signed in.
                            if (user.ModelVersion != BIModelVersion.Four_Zero_G)
                            {
                                loginVerified = Cookie_Container.VerifyUserLoginWithTrailCount(user, timeout);
                            }
                            else
                            {
                                loginVerified = true;
                            }

                            if (!loginVerified)
                            {
                                signedIn = false;
                                Logger4Net.Write(LogLevel.Info, string.Format("Failed to Sign In for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                            }
                            else
                            {
                                signedIn = true;
                                Logger4Net.Write(LogLevel.Debug, string.Format("Signed in successfully for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                            }
                        }

                        multipleTrialCheck = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableMultipleTrialCheckForPerformance"].ToString(), out multipleTrialCheck);
                        // The early return skips the session refresh event, the
                        // connection-specific cookie creation and the Eleven_G retry loop.
                        if (isPerformance && !multipleTrialCheck)
                        {
                            return;
                        }

                        sessionRefreshed = false;
                        // Re-reads CookieSession_CreatedTime after the cookie calls above. The
                        // session is rebuilt only when it is still expired and sign-in failed, so
                        // a signed-in user keeps the existing session.
                        if (user.CookieSession_CreatedTime.AddSeconds((double)refreshInterval) <= DateTime.Now && !signedIn)
                        {
                            Logger4Net.Write(LogLevel.Debug, string.Format("Obiee Session exists but expired(refresh interval).Generating Obiee Session for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                            sessionRefreshed = true;
                            // SessionId is cleared before RaiseOnRefreshSession so handlers see
                            // the emptied value.
                            user.SessionId = string.Empty;
                            EventsHandler.RaiseOnRefreshSession(user, new CommonEventArgs());
                        }

                        // Only SiteMinder, Browser, Selenium and ActiveDirectory connections get
                        // extra cookie work here. Every other type falls through with no action.
                        if (user.BI_Conn_Type == BIConnectionType.SiteMinder)
                        {
                            Cookie_Container.CreateSiteMinderCookie(user, signedIn);
                        }
                        else
                        {
                            if (user.BI_Conn_Type == BIConnectionType.Browser)
                            {
                                Cookie_Container.CreateBrowserBasedCookie(user);
                            }
                            else
                            {
                                if (user.BI_Conn_Type == BIConnectionType.Selenium || user.BI_Conn_Type == BIConnectionType.ActiveDirectory)
                                {
                                    // Only the Selenium and ActiveDirectory path reports browser
                                    // time here, and the accumulator is zeroed again after it is
                                    // added.
                                    Cookie_Container.CheckSeleniumConnection(user, ref browserTime, signedIn, false, false);
                                    user.Selenium_BrowserTime += browserTime;
                                    browserTime = 0.0;
                                }
                            }
                        }

                        // Resets the timestamp only after a refresh. A user who signed in keeps
                        // the old time and is therefore handled again on the next run.
                        if (sessionRefreshed)
                        {
                            user.CookieSession_CreatedTime = DateTime.Now;
                        }

                        // Eleven_G retry loop: up to AutoTrialCount attempts, or none when the
                        // setting is missing or 0. Each attempt creates a cookie if there is none,
                        // then verifies it and regenerates it on failure. For example, with a
                        // count of 3, two failed verifications and a third success, the loop
                        // breaks on the third attempt with loginValid true.
                        if (user.ModelVersion == BIModelVersion.Eleven_G)
                        {
                            autoTrialCount = 0;
                            loginValid = false;
                            cookieRegenerated = false;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out autoTrialCount);
                            for (trial = 0; trial < autoTrialCount; trial++)
                            {
                                Logger4Net.Write(LogLevel.Debug, string.Format("Auto trail count: {0}", trial));
                                if (user.Cookie == null)
                                {
                                    Logger4Net.Write(LogLevel.Debug, string.Format("Obiee Cookie not found.Generating cookie for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                    if (timeout <= 0)
                                    {
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                                    }

                                    user.Cookie = Cookie_Container.GetUserCookie(user, timeout, ref browserTime);
                                    user.Selenium_BrowserTime += browserTime;
                                    browserTime = 0.0;
                                }

                                if (user.Cookie != null)
                                {
                                    autoRefreshCookie = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableAutoRefreshCookie"].ToString(), out autoRefreshCookie);
                                    // When EnableAutoRefreshCookie is true, no attempt verifies
                                    // anything. loginValid stays false, the loop runs all its
                                    // attempts, and the act-as step below is skipped.
                                    if (!autoRefreshCookie)
                                    {
                                        if (user.ModelVersion != BIModelVersion.Four_Zero_G)
                                        {
                                            loginValid = Cookie_Container.VerifyUserLoginWithTrailCount(user, timeout);
                                        }
                                        else
                                        {
                                            loginValid = true;
                                        }

                                        if (!loginValid)
                                        {
                                            Logger4Net.Write(LogLevel.Info, string.Format("Failed to Sign In for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                            Logger4Net.Write(LogLevel.Debug, string.Format("Re-generating obiee cookie for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                            // Falls back to CommonTimeOut again, because the
                                            // shared timeout may still be 0 or negative if no
                                            // earlier step replaced it.
                                            if (timeout <= 0)
                                            {
                                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                                            }

                                            user.Cookie = Cookie_Container.GetUserCookie(user, timeout, ref browserTime);
                                            user.Selenium_BrowserTime += browserTime;
                                            browserTime = 0.0;
                                            cookieRegenerated = true;
                                        }
                                        else
                                        {
                                            Logger4Net.Write(LogLevel.Debug, string.Format("Signed in successfully for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                            break;
                                        }
                                    }
                                }
                            }

                            // The loop verifies a regenerated cookie only on the next attempt, so
                            // a cookie made on the last attempt would go unchecked. This performs
                            // that one final check. For example, with a count of 3 and every check
                            // failing, the cookie regenerated on attempt 3 is verified here.
                            if (!loginValid)
                            {
                                if (cookieRegenerated)
                                {
                                    if (user.ModelVersion != BIModelVersion.Four_Zero_G)
                                    {
                                        loginValid = Cookie_Container.VerifyUserLoginWithTrailCount(user, timeout);
                                    }
                                    else
                                    {
                                        loginValid = true;
                                    }
                                }
                            }

                            // Act-as navigation runs only after a verified sign-in, and its result
                            // replaces the user's cookie.
                            if (loginValid && user.IsActAs)
                            {
                                Logger4Net.Write(LogLevel.Debug, string.Format("Navigating to act as user - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                user.Cookie = Cookie_Container.NavigateActAs(user, timeout);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Builds one UserSessionRefresher shared by every user, so timeout and isPerformance are
        /// common to all tasks. A null or empty sequence returns without starting any task. The
        /// sequence is enumerated once by Count and again by Select.
        /// </summary>
        public static async Task RefreshUserSessionsAsync(IEnumerable<BIModel> users, int timeout, bool isPerformance)
        {
            UserSessionRefresher refresher = new UserSessionRefresher();
            refresher.timeout = timeout;
            refresher.isPerformance = isPerformance;
            refresher.Selnium_Btime = 0.0;
            if (users == null || users.Count<BIModel>() <= 0)
            {
                return;
            }

            // RefreshSession calls Task.Run directly, so each user's work starts when ToList
            // materialises the tasks, not when WhenAll is awaited.
            IEnumerable<Task> refreshTasks = users.Select(new Func<BIModel, Task>(refresher.RefreshSession));
            List<Task> taskList = refreshTasks.ToList<Task>();
            // WhenAll waits for every task. If any task throws, the await rethrows its exception
            // after all tasks have finished.
            await Task.WhenAll(taskList);
        }

        /// <summary>
        /// Per-user cookie check with a retry loop. Unlike RefreshSession, it ignores the refresh
        /// interval and raises no refresh event, and it performs no final check after the loop and
        /// no act-as step.
        /// </summary>
        private sealed class UserCookieValidator
        {
            /// <summary>
            /// Passed by ref to GetUserCookie from every task of one instance, so browser times
            /// from parallel users accumulate in this single field. It is never reset here.
            /// </summary>
            public double Selnium_Btime;
            public int timeout;
            public UserCookieValidator()
            {
            }

            /// <summary>
            /// SiteMinder users always get CreateSiteMinderCookie with the signed-in flag true,
            /// before any verification takes place. Other connection types get nothing beyond the
            /// Eleven_G loop.
            /// </summary>
            public Task ValidateCookie(BIModel user)
            {
                return Task.Run(new Action(() =>
                {
                    if (user.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Cookie_Container.CreateSiteMinderCookie(user, true);
                    }

                    if (user.ModelVersion == BIModelVersion.Eleven_G)
                    {
                        int autoTrialCount = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out autoTrialCount);
                        // The loop runs AutoTrialCount times and stops at the first verified
                        // cookie. A cookie regenerated on the last attempt is left unverified. A
                        // count of 0 or an unparsable value skips the loop entirely.
                        for (int trial = 0; trial < autoTrialCount; trial++)
                        {
                            Logger4Net.Write(LogLevel.Debug, string.Format("Auto trail count: {0}", trial));
                            if (user.Cookie == null)
                            {
                                Logger4Net.Write(LogLevel.Debug, string.Format("Obiee Cookie not found.Generating cookie for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                if (timeout <= 0)
                                {
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                                }

                                user.Cookie = Cookie_Container.GetUserCookie(user, timeout, ref Selnium_Btime);
                            }

                            if (user.Cookie != null)
                            {
                                bool autoRefreshCookie = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableAutoRefreshCookie"].ToString(), out autoRefreshCookie);
                                // With EnableAutoRefreshCookie true, each attempt only creates a
                                // cookie when it is missing and never breaks early.
                                if (!autoRefreshCookie)
                                {
                                    bool loginValid = false;
                                    if (user.ModelVersion != BIModelVersion.Four_Zero_G)
                                    {
                                        loginValid = Cookie_Container.VerifyUserLoginWithTrailCount(user, timeout);
                                    }
                                    else
                                    {
                                        loginValid = true;
                                    }

                                    if (!loginValid)
                                    {
                                        Logger4Net.Write(LogLevel.Debug, string.Format("Obiee Cookie exists but invalid.Generating cookie for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                        if (timeout <= 0)
                                        {
                                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                                        }

                                        // The regenerated cookie is verified only at the start of
                                        // the next attempt, if one remains.
                                        user.Cookie = Cookie_Container.GetUserCookie(user, timeout, ref Selnium_Btime);
                                    }
                                    else
                                    {
                                        Logger4Net.Write(LogLevel.Debug, string.Format("Obiee Cookie exists and valid login for - Connection: {0} - User: {1}", user.Name, user.ActualUserName));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }
    }
}
