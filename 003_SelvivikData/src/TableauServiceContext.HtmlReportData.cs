/*
 * Fetches a report page over HTTP for a model that carries a Tableau-style session and cookies,
 * and returns the raw response body as bytes. The single method retries up to a configured count.
 * Each attempt applies process-wide ServicePointManager settings, then builds one GET with
 * credentials, cookies, an anti-forgery header and an auth header. When a bootstrap session is
 * requested and the first response gives no X-Session-Id header, it follows with a POST to a vizql
 * startSession URL built from the model. The session id found in any response is handed back
 * through the ref parameter.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System.Xml.Linq;
using Selvivik.Common;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Returns the last response body read, or null if no attempt got a response. The ref
        /// argument is overwritten whenever a response is read, even with null when the header is
        /// absent. With is_bootstrap false the loop ends after the first attempt that completes
        /// without throwing. With is_bootstrap true it ends only once a session id is obtained.
        /// </summary>
        public byte[] GetHTMLReportDocumentData(BIModel model, string url, int timeout, CookieContainer container, ref string tab_boostrapsession, bool is_bootstrap = false)
        {
            // Kept across attempts, so a body read in an earlier attempt is returned if every
            // later attempt throws before reading its own.
            byte[] results = null;
            int cnt = 0;
            int maxrptCnt = 0;
            // If AutoTrialCount is missing from the parse or not a number, TryParse leaves 0, the
            // loop body never runs and the method returns null. For example, "3" allows attempts
            // with cnt 1, 2 and 3.
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out maxrptCnt);
            while (cnt < maxrptCnt)
            {
                cnt += 1;
                try
                {
                    // Validate server certificates.
                    ServicePointManager.Expect100Continue = false;
                    // These ServicePointManager values are static, so they apply to every request
                    // the process makes from now on, not just this one.
                    System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.ServerCertificateValidationCallback =
                        new RemoteCertificateValidationCallback(
                        (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; });
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                    int maxIdleTime = 100;

                    // A failed TryParse writes 0 into maxIdleTime, replacing the initial 100. A
                    // setting of "30" becomes 30000 ms on the next line.
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;

                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {

                        string networkcredentialstype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();


                        // Enum.Parse throws for a name that is not a member; the catch below logs
                        // it and the request continues with no credentials assigned.
                        NetWorkConnectionType networkconnectiontype = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkcredentialstype);

                        // The three checks are independent ifs on distinct enum values, so at most
                        // one branch assigns credentials.
                        if (networkconnectiontype.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            req.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (networkconnectiontype.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            req.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (networkconnectiontype.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            req.Credentials = new NetworkCredential(username, Password, Domain);

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }


                    // The model's container is shared with the request, so cookies set by this
                    // response are stored back into model.Additional_cookie for later calls.
                    req.CookieContainer = model.Additional_cookie;
                    req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,image/avif,image/webp,image/apng,*/*;q=0.8,application/signed-exchange;v=b3;q=0.7";
                    req.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    req.Timeout = timeout * 1000; //miliseconds
                    string xsrftoken = string.Empty;
                    if (model.Additional_cookie != null)
                    {
                        // The cookie lookup uses Additional_url, not the request url. new Uri
                        // throws on a null or malformed value, and the outer catch then counts
                        // that as a failed attempt.
                        foreach (Cookie cok in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                        {
                            // The name is compared upper-cased, so any casing of the token cookie
                            // matches; if several match, the last one wins.
                            if (cok.Name.ToUpper() == "XSRF-TOKEN")
                            {
                                xsrftoken = cok.Value;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(xsrftoken))
                        req.Headers.Add("X-XSRF-TOKEN", xsrftoken);

                    // Sent on every request, even when SessionId is empty.
                    req.Headers.Add("X-Tableau-Auth", model.SessionId);

                    bool allowAutoRedirect = false;
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                    req.AllowAutoRedirect = allowAutoRedirect;
                    // When the setting is false or does not parse, the request does not
                    // follow redirects.
                    if (allowAutoRedirect)
                    {
                        req.AllowAutoRedirect = allowAutoRedirect;

                        int maxNoRedirect = 0;
                        // HttpWebRequest requires a positive redirect limit. A 0 from a failed
                        // parse makes the setter throw, which the outer catch logs as a failed
                        // attempt.
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoRedirect);
                        req.MaximumAutomaticRedirections = maxNoRedirect;
                    }

                    bool keepalive = false;
                    // These parsed values (keepalive, allowAutoRedirect, requestWaitTime) are
                    // reused unchanged by the vizql request below.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                    req.KeepAlive = keepalive;

                    int requestWaitTime = 0;

                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out requestWaitTime);

                    // Waits RequestResponseWaitTime seconds before sending; the same delay
                    // precedes the vizql POST. It is 0 when the setting is absent or not numeric.
                    Thread.Sleep(requestWaitTime * 1000);


                    // GetResponse throws WebException for error statuses. Control then jumps to
                    // the WebException catch, skipping the bootstrap step and the break.
                    using (WebResponse webResponse = req.GetResponse())
                    {
                        Logger4Net.Write(LogLevel.Info, "Request timeout : " + req.Timeout.ToString());

                        using (var resStream = webResponse.GetResponseStream())
                        {
                            try
                            {
                                // The header indexer yields null when X-Session-Id is absent, and
                                // the null is what triggers the bootstrap request below.
                                tab_boostrapsession = webResponse.Headers["X-Session-Id"];
                                Logger4Net.Write(LogLevel.Info, "Got Tableau Boot Strap Session Id: " + tab_boostrapsession);
                            }
                            catch
                            {
                                Logger4Net.Write(LogLevel.Warn, "Unable to get Tableau Boot Strap Session Id " + System.Environment.NewLine);

                            }
                            results = Cookie_Container.ReadFully(resStream);
                        }
                    }
                    #region
                    // The second request runs only for a bootstrap call whose first response
                    // carried no session id. Any exception inside it is swallowed with a warning,
                    // and the loop then retries the whole attempt.
                    if (is_bootstrap && string.IsNullOrEmpty(tab_boostrapsession))
                    {
                        try
                        {
                            string vizql_url = string.Empty;
                            string Site = string.Empty;
                            string Workbook = model.Name;
                            // With no content URL, vizql_url stays empty. WebRequest.Create then
                            // throws, and the catch at the end of this block logs the warning.
                            if (!string.IsNullOrEmpty(model.tableau_content_url))
                            {
                                string[] vals = model.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                                if (vals.Length > 1)
                                {
                                    // Site is the text before the first "sheets/" with trailing
                                    // slashes removed. For "MyBook/sheets/Q1/" it becomes
                                    // "MyBook".
                                    Site = vals[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                                }
                                else
                                {
                                    Site = vals[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                                }
                                try
                                {
                                    // A tag such as "customview,Q1" replaces the workbook segment
                                    // with "Q1"; any failure here keeps model.Name.
                                    if (model.Tag != null && model.Tag.ToString().Contains("customview,"))
                                    {
                                        var customviewfilter = model.Tag.ToString().Split(new string[] { "customview," }, StringSplitOptions.RemoveEmptyEntries);
                                        if (customviewfilter.Length > 0)
                                            Workbook = customviewfilter.FirstOrDefault();


                                    }
                                }
                                catch { }
                                // Additional_url is used only when the model is both a Selenium
                                // connection and uses custom credentials; otherwise Url is used.
                                if (!model.IsSeleniumConnection || !model.UseCustomCredentials)
                                    vizql_url = model.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                else
                                    vizql_url = model.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                // Trimming then appending exactly one slash avoids a doubled
                                // separator before "vizql/".
                                vizql_url = vizql_url.TrimEnd('/', '\\') + "/";
                                vizql_url += "vizql/";
                                if (!string.IsNullOrEmpty(model.Bi_namespace))
                                {
                                    var ns = model.Bi_namespace_display;
                                    // A display name of "DEFAULT" in any case, with surrounding
                                    // spaces ignored, means no site prefix. Any other non-empty
                                    // name adds "t/{name}/".
                                    if (ns.ToUpper().Trim() == "DEFAULT")
                                    {
                                        ns = string.Empty;
                                    }
                                    if (!string.IsNullOrEmpty(ns))
                                        vizql_url = vizql_url + "t/" + model.Bi_namespace_display + "/w/" + Site + "/v/" + Workbook;
                                    else
                                        vizql_url = vizql_url + "w/" + Site + "/v/" + Workbook;
                                }
                                else
                                    vizql_url = vizql_url + "w/" + Site + "/v/" + Workbook;
                                // For example, namespace "Sales", Site "MyBook" and Workbook "Q1"
                                // give ".../vizql/t/Sales/w/MyBook/v/Q1/startSession/viewing".
                                vizql_url += "/startSession/viewing";
                            }

                            HttpWebRequest reqvizql = (HttpWebRequest)WebRequest.Create(vizql_url);
                            try
                            {

                                string networkcredentialstype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();


                                NetWorkConnectionType networkconnectiontype = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkcredentialstype);

                                if (networkconnectiontype.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                {
                                    reqvizql.Credentials = CredentialCache.DefaultCredentials;
                                }
                                if (networkconnectiontype.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                {
                                    reqvizql.Credentials = CredentialCache.DefaultNetworkCredentials;
                                }
                                if (networkconnectiontype.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                {
                                    string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    reqvizql.Credentials = new NetworkCredential(username, Password, Domain);

                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }


                            // The same shared container carries the cookies from the first
                            // response into this request.
                            reqvizql.CookieContainer = model.Additional_cookie;
                            reqvizql.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,image/avif,image/webp,image/apng,*/*;q=0.8,application/signed-exchange;v=b3;q=0.7";
                            reqvizql.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            reqvizql.Timeout = timeout * 1000; //miliseconds
                            string xsrftoken_ = string.Empty;
                            if (model.Additional_cookie != null)
                            {
                                foreach (Cookie cok in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                                {
                                    if (cok.Name.ToUpper() == "XSRF-TOKEN")
                                    {
                                        xsrftoken_ = cok.Value;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(xsrftoken_))
                                reqvizql.Headers.Add("X-XSRF-TOKEN", xsrftoken_);

                            reqvizql.Headers.Add("X-Tableau-Auth", model.SessionId);
                            // The auto-redirect, keep-alive and timeout values match the first
                            // request.
                            reqvizql.AllowAutoRedirect = allowAutoRedirect;
                            if (allowAutoRedirect)
                            {
                                reqvizql.AllowAutoRedirect = allowAutoRedirect;

                                int maxNoRedirect = 0;
                                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoRedirect);
                                reqvizql.MaximumAutomaticRedirections = maxNoRedirect;
                            }
                            reqvizql.KeepAlive = keepalive;
                            reqvizql.Method = "POST";
                            string postData = ":embed=y";
                            var data = Encoding.UTF8.GetBytes(postData);
                            // ContentLength must be set before the request stream is opened; the
                            // body is the 9-byte UTF-8 form field.
                            reqvizql.ContentLength = data.Length;

                            // A failed body write is only logged, and GetResponse is still
                            // attempted below.
                            try
                            {
                                using (var stream = reqvizql.GetRequestStream())
                                {
                                    stream.Write(data, 0, data.Length);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            Thread.Sleep(requestWaitTime * 1000);

                            using (WebResponse webResponse = reqvizql.GetResponse())
                            {
                                // This logs the first request's timeout, which equals this one's
                                // because both derive from the same argument.
                                Logger4Net.Write(LogLevel.Info, "Request timeout : " + req.Timeout.ToString());

                                using (var resStream = webResponse.GetResponseStream())
                                {
                                    try
                                    {
                                        tab_boostrapsession = webResponse.Headers["X-Session-Id"];
                                        Logger4Net.Write(LogLevel.Info, "Got Tableau Boot Strap Session Id: " + tab_boostrapsession);
                                    }
                                    catch
                                    {
                                        Logger4Net.Write(LogLevel.Warn, "Unable to get Tableau Boot Strap Session Id " + System.Environment.NewLine);

                                    }
                                    // On success this body replaces the one from the first request
                                    // as the method's result.
                                    results = Cookie_Container.ReadFully(resStream);
                                }
                            }
                        }
                        catch
                        {
                            Logger4Net.Write(LogLevel.Warn, "Unable to get Tableau Boot Strap Session Id " + System.Environment.NewLine);
                        }
                    }
                    #endregion
                    // A bootstrap that was asked for but not obtained is tried again on the next
                    // attempt.
                    if (!is_bootstrap || !string.IsNullOrEmpty(tab_boostrapsession))
                        break;
                }
                catch (WebException webex)
                {
                    Logger4Net.WriteException(webex);
                    // Error responses such as 4xx or 5xx still carry headers and a body. Both are
                    // read so the caller gets the error page and any session id it carries.
                    if (webex.Response != null)
                    {
                        using (var resStream = webex.Response.GetResponseStream())
                        {
                            try
                            {
                                tab_boostrapsession = webex.Response.Headers["X-Session-Id"];
                                Logger4Net.Write(LogLevel.Info, "Got Tableau Boot Strap Session Id: " + tab_boostrapsession);

                            }
                            catch
                            {
                                Logger4Net.Write(LogLevel.Warn, "Unable to get Tableau Boot Strap Session Id " + System.Environment.NewLine);

                            }
                            results = Cookie_Container.ReadFully(resStream);
                        }
                    }

                    // This only reloads the limit from configuration; cnt is not reset, so the
                    // loop still stops once cnt reaches that value.
                    if (results == null)
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out maxrptCnt);
                }
                catch (Exception ex)
                {
                    // Any other exception, including a config key or URL failure, is logged and
                    // the next attempt starts.
                    Logger4Net.WriteException(ex);
                }

            }

            // This is null only when no attempt read a response body.
            return results;

        }




    }
}
