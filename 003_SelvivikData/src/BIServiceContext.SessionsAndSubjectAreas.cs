/*
 * Opens, checks and inspects sessions on a BI web service through generated SOAP proxies. It uses
 * the Service_10G proxies for Version5 endpoints and the Service_12C proxies for the other cases.
 * Each public method first sets process-wide ServicePointManager options: no Expect 100-continue,
 * 48 connections per host, TLS 1.0 to 1.2, an idle time from config, and a callback that accepts
 * only certificates with no policy errors. It then prepares cookies on the BIModel according to
 * BI_Conn_Type and gives the proxy the container returned by DuplicateCookieChecker. The BIModel
 * is shared mutable state, so the session id, cookies and timestamps written here are read by
 * later calls. The session-environment methods need model.SessionId to be set already, while the
 * subject-area methods overwrite it with CreateSessionId first.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using System.Net.Security;
using Selvivik.Data.Service_10G;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using Newtonsoft.Json;
using Selvivik.Common;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        #region Public Methods

        /// <summary>
        /// Create Session for the passed BI model
        /// </summary>
        /// <param name="model">Entities.BIModel</param>
        /// <returns>Session ID</returns>
        public string CheckSoapApi(BIModel model, ref string exception_message)
        {
            // The result stays empty unless the CheckOBIEESession setting parses as true, so a
            // disabled check returns "" with exception_message untouched and nothing is sent to
            // the service.
            string session = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);

                bool checkObieeSessionValidity = false;
                // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                // whitespace allowed; any other text leaves false and skips the whole body.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkObieeSessionValidity);

                if (checkObieeSessionValidity == true)
                {
                    int CookieSessionRefreshInterval = 0;
                    // An unparsable interval leaves 0, so an existing session is rechecked on
                    // every call because CreatedTime plus 0 seconds is never later than now.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out CookieSessionRefreshInterval);

                    // The liveness check applies only to a session already held on the model; a
                    // first call with no SessionId goes straight to cookie and proxy setup.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        // Example: with an interval of 300 and CookieSession_CreatedTime 10:00:00,
                        // a call at 10:04:59 skips the check and a call at 10:05:00 runs
                        // IsSessionAlive.
                        if (model.CookieSession_CreatedTime.AddSeconds(CookieSessionRefreshInterval) <= DateTime.Now)
                        {
                            Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval"));
                            if (!IsSessionAlive(model))
                            {
                                // Clearing the id, cookies and wSession on a dead session means
                                // CheckLoginStatus below finds model.Cookie null and generates a
                                // fresh cookie instead of reusing the stale one.
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;

                                Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session exists but expired(refresh interval).Generating OBIEE Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval but session is alive"));
                            }
                            // The timestamp is reset whether or not the session was alive, so the
                            // next liveness check waits a full interval again.
                            model.CookieSession_CreatedTime = DateTime.Now;
                        };
                    }


                    // ServicePointManager settings are static and apply to every later HTTP
                    // request in the process, not only to this proxy; every other method here sets
                    // the same values again.
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    // The delegate returns true only when the framework reported
                    // SslPolicyErrors.None. This replaces any callback that other code registered
                    // on ServicePointManager.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
                        (
                            delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                            { return sslPolicyErrors == SslPolicyErrors.None; }
                        );
                    // The flags are OR'd together, so any of TLS 1.0, 1.1 or 1.2 may be
                    // negotiated; TLS 1.3 is not in the set.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    int res = 100;
                    // The config value is in seconds and is multiplied into milliseconds, so 100
                    // gives 100000. TryParse always writes its out argument, so an unparsable
                    // value sets res to 0 rather than keeping the initial 100.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
                    ServicePointManager.MaxServicePointIdleTime = res * 1000;

                    // The login check runs before any proxy exists and may replace model.Cookie.
                    // Its result is passed into the SiteMinder and Selenium cookie builders below.
                    bool SigninCheck = CheckLoginStatus(model);
                    // Only SupportedOBIEEWebServiceVersion.Version5 takes the Service_10G proxy;
                    // every other value, including unknown ones, falls to the default branch and
                    // its Service_12C proxy.
                    switch (model.Obiee_webservice_version)
                    {
                        case SupportedOBIEEWebServiceVersion.Version5:
                            {
                                // Splitting on '?' keeps only the part before any query string, so
                                // "a/b?c=d" becomes "a/b"; a URL with no '?' is used unchanged.
                                var Instance = new Selvivik.Data.Service_10G.SAWSessionService(model.Url.Split('?').FirstOrDefault());
                                Instance.AllowAutoRedirect = true;
                                // Each connection type prepares cookies in its own way, then
                                // attaches the deduplicated container. For any other BI_Conn_Type,
                                // the proxy keeps whatever CookieContainer it was created with.
                                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                                {
                                    Cookie_Container.CreateSiteMinderCookie(model, SigninCheck);
                                    CookieContainer newCookies = DuplicateCookieChecker(model);

                                    Instance.CookieContainer = newCookies;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    Cookie_Container.CreateBrowserBasedCookie(model);

                                    CookieContainer newCookies = DuplicateCookieChecker(model);

                                    Instance.CookieContainer = newCookies;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                                {
                                    double cookiegenerationtime = 0.0;
                                    // cookiegenerationtime is passed by reference to satisfy the
                                    // call, and the value it comes back with is not read again
                                    // here.
                                    Cookie_Container.CheckSeleniumConnection(model, false, ref cookiegenerationtime, SigninCheck, true, false);
                                    CookieContainer newCookies = DuplicateCookieChecker(model);
                                    Instance.CookieContainer = newCookies;
                                }

                                //To for creating session for impersonate users 
                                if ((model.IsImpersonate == false) || (model.IsActAs == true))
                                {
                                    // Act-as users log on with their own credentials, like plain
                                    // users. impersonate runs only when IsImpersonate is true and
                                    // IsActAs is false: for example, IsImpersonate true and
                                    // IsActAs true still takes logon.
                                    session = Instance.logon(model.UserName, model.Password);
                                }
                                else if (model.IsImpersonate == true)
                                {
                                    session = Instance.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                                }
                                break;
                            }
                        default:
                            {
                                // This branch repeats the Version5 steps with the Service_12C
                                // session proxy, so changes to cookie handling or logon have to be
                                // made in both branches.
                                var Instance = new Selvivik.Data.Service_12C.SAWSessionService(model.Url.Split('?').FirstOrDefault());
                                Instance.AllowAutoRedirect = true;
                                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                                {
                                    Cookie_Container.CreateSiteMinderCookie(model, SigninCheck);
                                    CookieContainer newCookies = DuplicateCookieChecker(model);

                                    Instance.CookieContainer = newCookies;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                                {
                                    Cookie_Container.CreateBrowserBasedCookie(model);

                                    CookieContainer newCookies = DuplicateCookieChecker(model);

                                    Instance.CookieContainer = newCookies;
                                }
                                else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                                {
                                    double cookiegenerationtime = 0.0;
                                    Cookie_Container.CheckSeleniumConnection(model, false, ref cookiegenerationtime, SigninCheck, true, false);
                                    CookieContainer newCookies = DuplicateCookieChecker(model);
                                    Instance.CookieContainer = newCookies;
                                }
                                //To for creating session for impersonate users 
                                if ((model.IsImpersonate == false) || (model.IsActAs == true))
                                {
                                    session = Instance.logon(model.UserName, model.Password);
                                }
                                else if (model.IsImpersonate == true)
                                {
                                    session = Instance.impersonate(model.UserName, model.Password, model.ImpersonateUserName);
                                }
                                break;
                            }
                    }
                    // This is logged even when neither logon nor impersonate ran and session is
                    // still empty.
                    Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // The error text goes back through the ref parameter and session is forced to "",
                // so callers detect failure from an empty return plus a message.
                exception_message = e.Message;
                Logger4Net.WriteException(e);
                session = string.Empty;
            }
            return session;
        }
        /// <summary>
        /// Sends no SOAP call. Success is judged from the ORA_BIPS_NQID cookie found in
        /// model.Additional_cookie, and on success the method returns the literal "Success" rather
        /// than a session id.
        /// </summary>
        public string CreateSeleniumSession(BIModel model, ref string exception_message)
        {
            string session = String.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);
                double cookiegenerationtime = 0.0;

                bool checkObieeSessionValidity = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkObieeSessionValidity);

                if (checkObieeSessionValidity == true)
                {
                    int CookieSessionRefreshInterval = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out CookieSessionRefreshInterval);

                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        if (model.CookieSession_CreatedTime.AddSeconds(CookieSessionRefreshInterval) <= DateTime.Now)
                        {
                            // This expiry handling repeats the steps in CheckSoapApi, including
                            // resetting the timestamp whether or not the session was alive.
                            Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval"));
                            if (!IsSessionAlive(model))
                            {
                                Logoff(model);
                                model.SessionId = string.Empty;
                                model.Cookie = null;
                                model.Additional_cookie = null;
                                model.wSession = null;

                                Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session exists but expired(refresh interval).Generating OBIEE Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, string.Format("OBIEE Session crossed  Cookie Session Refresh Interval but session is alive"));
                            }
                            model.CookieSession_CreatedTime = DateTime.Now;
                        }
                    }

                    // RefreshCookieValue is fixed at false, so the condition reduces to the
                    // connection-type test. Non-Selenium connections return "" with no exception
                    // message.
                    bool RefreshCookieValue = false;
                    if (((model.BI_Conn_Type == BIConnectionType.SeleniumChrome) || (model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)) && (RefreshCookieValue == false))
                    {
                        // This is a different CheckSeleniumConnection overload from the one in
                        // CheckSoapApi, with five arguments and no sign-in result passed in.
                        Cookie_Container.CheckSeleniumConnection(model, ref cookiegenerationtime, RefreshCookieValue, true, false);
                        // A null Additional_cookie after the Selenium step leaves both session and
                        // exception_message empty, so the caller gets "" with no explanation.
                        if (model.Additional_cookie != null)
                        {
                            // new Uri throws on a relative or malformed model.Url; the catch below
                            // turns that into an empty result with the exception text.
                            var SeleniumCookiecollection = XmlHelper.GetCookies(model.Additional_cookie, new Uri(model.Url).Scheme);
                            foreach (System.Net.Cookie cookie in SeleniumCookiecollection)
                            {
                                if (cookie.Name == "ORA_BIPS_NQID")
                                {
                                    // Surrounding double quotes are trimmed first, so a cookie
                                    // whose value is just two quote characters counts as empty and
                                    // is reported as a failed login.
                                    if (string.IsNullOrEmpty(cookie.Value.Trim('"')))
                                    {
                                        exception_message = string.Format("Failed to create Session for ' {0} '. Unable to login.", model.ActualUserName);
                                    }
                                    else
                                    {
                                        // The loop does not stop on a match. With several
                                        // ORA_BIPS_NQID cookies, session stays "Success" once any
                                        // one has a value, while an empty one may still have set
                                        // exception_message.
                                        session = "Success";
                                    }
                                }
                            }
                            // If no ORA_BIPS_NQID cookie was present at all, this fallback
                            // supplies the failure text, so an empty result is never left without
                            // a message here.
                            if ((string.IsNullOrEmpty(session))&& (string.IsNullOrEmpty(exception_message)))
                                exception_message = string.Format("Failed to create Session for user ' {0} '. Unable to login.", model.ActualUserName);
                        }
                    }
                    Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = e.Message;
                Logger4Net.WriteException(e);
                session = String.Empty;
            }
            return session;
        }
        /// <summary>
        /// Tries to reach a signed-in cookie on the model up to AutoTrialCount times and returns
        /// true on the first attempt that passes. If the count is 0 or unparsable, the loop never
        /// runs, cookies are left alone and the result is false.
        /// </summary>
        private static bool CheckLoginStatus(BIModel model)
        {

            bool loginstatus = false;
            int AutoTrialCount = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out AutoTrialCount);

            int commonTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);

            double cookiegenerationtime = 0.0;
            for (int i = 0; i < AutoTrialCount; ++i)
            {
                Logger4Net.Write(LogLevel.Info, String.Format("Auto trail count: {0}", i));
                // A missing cookie is generated before verification, so an attempt starting from a
                // cleared model can still succeed on that same attempt.
                if (model.Cookie == null)
                {
                    Logger4Net.Write(LogLevel.Info, String.Format("Verifying Login Status while creating session: Obiee Cookie not found.Generating cookie for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                    model.Cookie = Cookie_Container.GetUserCookie(model, commonTimeOut, ref cookiegenerationtime);
                }
                if (model.Cookie != null)
                {
                    // Added for SignIn api will fail - When having the inproper credentials but cookies are valid.
                    // So all the users login will fail.
                    bool Credentials = false;

                    // Credentials are verified only for non-SelfService models; SelfService models
                    // count as verified whenever a cookie exists.
                    if (model.ModelVersion != BIModelVersion.SelfService)
                    {
                        Credentials = Cookie_Container.VerifyUserLoginWithTrailCount(model, commonTimeOut);
                    }
                    else // Credential check is not valid for Self service users as sign In API is not supported for them.
                    {
                        Credentials = true;
                    }

                    // Act-as navigation runs only after credentials pass, and it replaces
                    // model.Cookie with the cookie it returns.
                    if (Credentials && model.IsActAs)
                    {
                        Logger4Net.Write(LogLevel.Info, string.Format("Navigating to act as user - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                        model.Cookie = Cookie_Container.NavigateActAs(model, commonTimeOut);
                    }
                    if (!Credentials)
                    {
                        loginstatus = false;
                    }
                    else
                    {
                        loginstatus = true;
                    }

                }

                // A failed attempt regenerates the cookie so the next attempt verifies a fresh
                // one. Example: with AutoTrialCount 3 and failures on attempts 0 and 1,
                // GetUserCookie runs in this branch twice and attempt 2 can return true. The last
                // attempt also regenerates before the loop ends with false.
                if (!loginstatus)
                {
                    Logger4Net.Write(LogLevel.Info, String.Format("Failed to Sign In for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                    Logger4Net.Write(LogLevel.Info, String.Format("Re-generating obiee cookie for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                    model.Cookie = Cookie_Container.GetUserCookie(model, commonTimeOut, ref cookiegenerationtime);

                    // The generation time is reset so each attempt starts its measurement from
                    // zero.
                    cookiegenerationtime = 0.0;
                    continue;
                }
                else
                {
                    Logger4Net.Write(LogLevel.Debug, String.Format("Signed in successfully for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                    break;
                }
            }
            return loginstatus;
        }

        /// <summary>
        /// Builds no cookies itself. It only attaches DuplicateCookieChecker's container, so the
        /// model's cookies must already be in place, and model.SessionId must already hold a
        /// session.
        /// </summary>
        public Selvivik.Data.Service_10G.SessionEnvironment GetSessionEnvironment_10G(BIModel model)
        {
            string url = model.Url.Split('?').FirstOrDefault();
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            Selvivik.Data.Service_10G.SessionEnvironment sx = null;

            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
                (
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }
                );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int res = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
            ServicePointManager.MaxServicePointIdleTime = res * 1000;

            var Instance = new Selvivik.Data.Service_10G.SAWSessionService(url);
            Instance.AllowAutoRedirect = true;
            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                // All three connection types take the same step here, and any other type leaves
                // the proxy's CookieContainer unset.
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
            {
                CookieContainer newCookies = DuplicateCookieChecker(model);
                Instance.CookieContainer = newCookies;
            }
            // An empty SessionId throws a plain Exception with no message instead of calling the
            // service, so callers cannot tell it apart from other failures by its text.
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                sx = Instance.getSessionEnvironment(model.SessionId);

                return sx;
            }
            else
                throw new Exception();
        }

        /// <summary>
        /// Matches GetSessionEnvironment_10G step for step but uses the Service_12C session proxy
        /// and return type.
        /// </summary>
        public Selvivik.Data.Service_12C.SessionEnvironment GetSessionEnvironment_11G(BIModel model)
        {
            string url = model.Url.Split('?').FirstOrDefault();
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            Selvivik.Data.Service_12C.SessionEnvironment sx = null;

            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
                (
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }
                );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int res = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
            ServicePointManager.MaxServicePointIdleTime = res * 1000;

            var Instance = new Selvivik.Data.Service_12C.SAWSessionService(url);
            Instance.AllowAutoRedirect = true;
            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
            {
                CookieContainer newCookies = DuplicateCookieChecker(model);
                Instance.CookieContainer = newCookies;
            }
            // As in the 10G variant, a missing session id causes a message-less Exception rather
            // than a service call.
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                sx = Instance.getSessionEnvironment(model.SessionId);

                return sx;
            }
            else
                throw new Exception();
        }

        /// <summary>
        /// Overwrites model.SessionId with a new one from CreateSessionId before anything else, so
        /// any earlier session id on the model is replaced. It then lists all subject areas but
        /// fills in tables for the first one only.
        /// </summary>
        public Selvivik.Data.Service_10G.SASubjectArea[] GetSubjectAreas_10G(BIModel model)
        {
            string url = model.Url.Split('?').FirstOrDefault();
            Selvivik.Data.Service_10G.SASubjectArea[] sx = null;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }
                );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int res = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
            ServicePointManager.MaxServicePointIdleTime = res * 1000;
            model.SessionId = CreateSessionId(model);

            var Instance = new Selvivik.Data.Service_10G.MetadataService(url);
            Instance.AllowAutoRedirect = true;

            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                // Here the SiteMinder cookie builder is always passed true, instead of a result
                // from CheckLoginStatus as in CheckSoapApi.
                Cookie_Container.CreateSiteMinderCookie(model, true);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);
                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
            {
                double cookiegenerationtime = 0.0;
                // The Selvivik overload used here takes true as its third argument, where
                // CreateSeleniumSession passes false.
                Cookie_Container.CheckSeleniumConnection(model, ref cookiegenerationtime, true, false, false);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }

            // The call may return null or an empty array, and both are returned to the caller
            // without any describe call.
            sx = Instance.getSubjectAreas(model.SessionId);

            // Only the first subject area is described; the others are returned as getSubjectAreas
            // produced them.
            if (sx != null && sx.Count() > 0)
            {
                Selvivik.Data.Service_10G.SASubjectArea Domain = sx.FirstOrDefault();
                if (Domain != null)
                {
                    string displayname = Domain.displayName;
                    string name = Domain.name;
                    // A failure to describe the subject area is logged and swallowed: the array is
                    // still returned and Domain.tables keeps its earlier value.
                    try
                    {
                        var sa = Instance.describeSubjectArea(Domain.name, Selvivik.Data.Service_10G.SASubjectAreaDetails.IncludeTablesAndColumns, model.SessionId);
                        var tables = sa.tables;
                        var desc = Domain.description;

                        Domain.tables = tables;
                    }
                    catch (Exception e)
                    {
                        Logger4Net.Write(LogLevel.Error, string.Format("Unable to get table list for - Subject Area: {0} - Display Name: {1}", name, displayname));
                        Logger4Net.WriteException(e);
                    }
                }

            }

            return sx;

        }

        /// <summary>
        /// Returns a single subject area matched by name against the first element of subjectareas
        /// only; any later elements are ignored.
        /// </summary>
        public Selvivik.Data.Service_10G.SASubjectArea GetSubjectAreas_10G(BIModel model, string[] subjectareas)
        {
            string url = model.Url.Split('?').FirstOrDefault();
            Selvivik.Data.Service_10G.SASubjectArea sx = null;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }
                );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int res = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
            ServicePointManager.MaxServicePointIdleTime = res * 1000;
            // As in the array overload, the session id on the model is replaced before the lookup.
            model.SessionId = CreateSessionId(model);

            var Instance = new Selvivik.Data.Service_10G.MetadataService(url);
            Instance.AllowAutoRedirect = true;

            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                Cookie_Container.CreateSiteMinderCookie(model, true);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);
                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
            {
                double cookiegenerationtime = 0.0;
                Cookie_Container.CheckSeleniumConnection(model, ref cookiegenerationtime, true, false, false);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }

            var Domains = Instance.getSubjectAreas(model.SessionId);

            // string == is an ordinal, case-sensitive comparison, so "Sales" does not match
            // "sales"; with no match, sx is null and is returned without a describe call.
            sx = Domains.Where(r => r.name == subjectareas.FirstOrDefault().ToString()).FirstOrDefault();

            if (sx != null)
            {
                string displayname = sx.displayName;
                string name = sx.name;
                try
                {
                    // The tables come from a second round trip; if it fails, the matched subject
                    // area is still returned without them.
                    var sa = Instance.describeSubjectArea(sx.name, Selvivik.Data.Service_10G.SASubjectAreaDetails.IncludeTablesAndColumns, model.SessionId);
                    var tables = sa.tables;
                    var desc = sx.description;

                    sx.tables = tables;
                }
                catch (Exception e)
                {
                    Logger4Net.Write(LogLevel.Error, string.Format("Unable to get table list for - Subject Area: {0} - Display Name: {1}", name, displayname));
                    Logger4Net.WriteException(e);
                }

            }

            return sx;

        }
        /// <summary>
        /// Matches the Service_10G array overload step for step but uses the Service_12C metadata
        /// proxy and types, including replacing model.SessionId first.
        /// </summary>
        public Selvivik.Data.Service_12C.SASubjectArea[] GetSubjectAreas_11G(BIModel model)
        {
            string url = model.Url.Split('?').FirstOrDefault();
            Selvivik.Data.Service_12C.SASubjectArea[] sx = null;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }
                );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int res = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out res);
            ServicePointManager.MaxServicePointIdleTime = res * 1000;
            model.SessionId = CreateSessionId(model);

            var Instance = new Selvivik.Data.Service_12C.MetadataService(url);
            Instance.AllowAutoRedirect = true;

            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                Cookie_Container.CreateSiteMinderCookie(model, true);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);
                Instance.CookieContainer = newCookies;
            }
            else if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
            {
                double cookiegenerationtime = 0.0;
                // These are the same CheckSeleniumConnection arguments as in the 10G subject-area
                // methods.
                Cookie_Container.CheckSeleniumConnection(model, ref cookiegenerationtime, true, false, false);
                // Duplicate Cookie cleanup
                CookieContainer newCookies = DuplicateCookieChecker(model);

                Instance.CookieContainer = newCookies;
            }
            sx = Instance.getSubjectAreas(model.SessionId);

            // Null or empty results skip the describe step and are returned as they are.
            if (sx != null && sx.Count() > 0)
            {
                Selvivik.Data.Service_12C.SASubjectArea Domain = sx.FirstOrDefault();
                if (Domain != null)
                {
                    string displayname = Domain.displayName;
                    string name = Domain.name;
                    try
                    {
                        var sa = Instance.describeSubjectArea(Domain.name, Selvivik.Data.Service_12C.SASubjectAreaDetails.IncludeTablesAndColumns, model.SessionId);
                        var tables = sa.tables;
                        var desc = Domain.description;

                        // Only this first element receives tables; on a describe failure the catch
                        // below logs the error and leaves it unchanged.
                        Domain.tables = tables;
                    }
                    catch (Exception e)
                    {
                        Logger4Net.Write(LogLevel.Error, string.Format("Unable to get table list for - Subject Area: {0} - Display Name: {1}", name, displayname));
                        Logger4Net.WriteException(e);
                    }
                }

            }
            // The array is returned even when describing its first subject area failed, so missing
            // tables do not by themselves mean the list call failed.
            return sx;

        }
        #endregion

    }
}
