/*
 * Downloads report file bytes over HTTP with a user's cookie container, and prepares signed-in
 * cookies for batches of users. Download11GFileBytes_Post first sets process-wide
 * ServicePointManager options. It then takes one of two routes: a two-step published-report
 * exchange (a form login POST whose response may yield an _id token, then a final POST), or a
 * single request whose response, for MicroStrategy, may be scanned for a follow-up link and
 * fetched again. Every request reads its credential, redirect, keep-alive and user-agent settings
 * from ConfigSharedData and pauses for configured wait times. The CreateUsersCookie overloads walk
 * a set of BIModel users: they get a cookie when none exists, check the login, mark stale sessions
 * for refresh and run the connection-type cookie step, changing each BIModel in place.
 */
namespace Selvivik.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using System.Dynamic;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Selvivik.Common;
    using Selvivik.Common.Events;
    using System.Web;
    using Selvivik.Common.Logging;

    public partial class Cookie_Container
    {
        /// <summary>
        /// Returns the response body as bytes. It returns null when an exception occurs before any
        /// body has been read, because both outer handlers only log. The timeout is in seconds and
        /// becomes milliseconds on each HttpWebRequest. The published-report path ignores
        /// parameters. The other path posts parameters as text/plain when it is not blank, and
        /// otherwise sends a request with the default method.
        /// </summary>
        public static byte[] Download11GFileBytes_Post(string url, CookieContainer cookie, int timeout, BIModel bimodel, string parameters = "", BIModelType bimodel_type = BIModelType.Report)
        {
            byte[] fileBytes = null;
            try
            {
                // These ServicePointManager settings are static, so they apply to every later
                // HttpWebRequest in the process and not only to this call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the framework's own
                // validation reported no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate(Object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
                    {
                        return errors == SslPolicyErrors.None;
                    };
                // Later connections in the process may negotiate only TLS 1.0, 1.1 or 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // MaxServicePointIdleTime is configured in seconds. int.TryParse writes 0 into
                // iMaxSPIT when the text does not parse, so the starting value of 100 is not a
                // fallback. For example, "30" gives 30000 ms and an unparsable value gives 0 ms.
                int iMaxSPIT = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out iMaxSPIT);
                ServicePointManager.MaxServicePointIdleTime = (iMaxSPIT * 1000);

                ServicePointManager.DefaultConnectionLimit = 48;
                // PublishedReport takes the two-request path: a login form POST that may return an
                // _id token, then a final POST to the same url with that token appended. Every
                // other model type makes one request, with an optional MicroStrategy follow-up.
                if (bimodel_type == BIModelType.PublishedReport)
                {

			 Logger4Net.Write(LogLevel.Info , "Requesting Url : " + url );
                    
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        #region network credentials

                        #region network credentials
                        try
                        {
                            // Enum.Parse throws when the configured name is not a
                            // NetWorkConnectionType member. The surrounding catch logs it, and the
                            // request goes on with no credentials assigned. The three checks
                            // compare enum names, so at most one branch sets Credentials.
                            string CredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType currentCredentialType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), CredentialType);
                            if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (currentCredentialType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                // The custom credential is built from three config entries: user
                                // name, password and domain.
                                string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(username, password, domain);
                            }
                        }
                        catch (Exception exc)
                        {
                            Logger4Net.WriteException(exc);
                        }

                        #endregion

                        #region AllowAutoRedirect

                        // bool.TryParse gives false for any value that does not parse, so
                        // redirects stay off unless the setting reads as true. This flag is reused
                        // by request1 further down.
                        bool b_WebRequestAutoRedirect = false;

                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out b_WebRequestAutoRedirect);
                        request.AllowAutoRedirect = b_WebRequestAutoRedirect;

                        if (b_WebRequestAutoRedirect)
                        {
                            request.AllowAutoRedirect = b_WebRequestAutoRedirect;

                            // HttpWebRequest requires MaximumAutomaticRedirections to be greater
                            // than zero. An unparsable count leaves 0 here, the setter throws
                            // ArgumentException, and the outer catch logs it and returns null.
                            int WebRequestMaxNoOfRedirects = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects);

                            request.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects;
                        }
                        #endregion

                        #region KeepAlive
                        // The keep-alive flag is read once here and reused by request1, so both
                        // published-report requests share the same keep-alive setting.
                        bool b_IncludeKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out b_IncludeKeepAlive);
                        request.KeepAlive = b_IncludeKeepAlive;
                        #endregion

                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                        #endregion

                        // The login body is a URL-encoded form. The BIModel user name and password
                        // are escaped, so a password such as a&b=c goes out as a%26b%3Dc and
                        // cannot break the id/passwd field split.
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.Method = "POST";
                        // The cookie parameter is replaced by DuplicateCookieChecker's result, and
                        // that result goes through the checker again for this request. The
                        // replaced value is also what request1 is built from later.
                        cookie = DuplicateCookieChecker(cookie, bimodel);

                        request.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                        // Converts seconds to milliseconds: a timeout of 90 becomes 90000 ms.
                        request.Timeout = timeout * 1000;
                        string pagePublishedFormData = "id=" + WebUtility.UrlEncode(bimodel.UserName) + "&passwd=" + WebUtility.UrlEncode(bimodel.Password);

                        Encoding encoding = Encoding.UTF8;
                        byte[] buffer_PublishedReport = encoding.GetBytes(pagePublishedFormData);
                        // ContentLength is the UTF-8 byte count, not the character count, so
                        // non-ASCII characters in the credentials are counted correctly.
                        request.ContentLength = buffer_PublishedReport.Length;
                        // A failure while writing the body is logged and not rethrown. The code
                        // still goes on to wait and call GetResponse for this request.
                        try
                        {
                            using (Stream reqStream = request.GetRequestStream())
                            {
                                reqStream.Write(buffer_PublishedReport, 0, buffer_PublishedReport.Length);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        // RequestResponseWaitTime is in seconds and blocks the current thread
                        // before the response is read. A value that does not parse gives 0, which
                        // means no pause. The same number is used again before request1.
                        int responseWaitTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out responseWaitTime);
                        System.Threading.Thread.Sleep(responseWaitTime * 1000);

                        StringBuilder sb = new StringBuilder("");

                        // The login response is read line by line and joined without line breaks,
                        // decoded with Encoding.Default. It is only searched for the token and is
                        // never part of the returned bytes.
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {
                            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                            {
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    sb = sb.Append(line);
                                }

                            }

                            // The full login response text goes to the debug log.
                            Logger4Net.Write(LogLevel.Debug, "Retreived Additional Act As POST-response for cookie : " + sb.ToString());

                            response.Close();
                        }

                        //process the sb - after login response for any additional cookies
                        string[] StId = sb.ToString().Split(new string[] { "_id" }, StringSplitOptions.RemoveEmptyEntries);
                        // The text is split at every "_id", and the piece after the first split is
                        // cut at the first quote, ampersand or equals sign. For a response
                        // containing _id=abc123&x=1, the second piece starts =abc123&x=1, which
                        // splits into abc123, x, 1, so the token is abc123. With no _id in the
                        // text there is only one piece, and the token stays empty.
                        string actastoken = string.Empty;
                        if (StId.Length > 1)
                        {
                            string[] filterStId = StId[1].Split(new string[] { "\"", "&", "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (filterStId.Length > 0)
                            {
                                actastoken = filterStId[0];
                            }
                        }
                        // A found token is added to the url for request1. With no token, request1
                        // goes to the same url as the login POST.
                        if (!string.IsNullOrEmpty(actastoken))
                        {
                            url = url + "&fromLoadingPage=true&_id=" + actastoken;
                        }
                        // A second, separate pause in seconds
                        // (RequestResponseWaitTimePublishedReport) sits between reading the login
                        // response and building the final request.
                        int responseWaitTime1 = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTimePublishedReport"], out responseWaitTime1);
                        System.Threading.Thread.Sleep(responseWaitTime1 * 1000);

			 Logger4Net.Write(LogLevel.Info , "Requesting Url : " + url );
                    // request1 repeats the login request's credential, user-agent and timeout
                    // setup. The redirect and keep-alive flags come from the config reads made for
                    // the first request.
                    HttpWebRequest request1 = (HttpWebRequest)WebRequest.Create(url);
                    #region network credentials

                    int WebRequestMaxNoOfRedirects1 = 0;
                    #region network credentials
                    try
                    {
                        string CredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType currentCredentialType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), CredentialType);
                        if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            request1.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            request1.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (currentCredentialType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request1.Credentials = new NetworkCredential(username, password, domain);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger4Net.WriteException(exc);
                    }

                    #endregion
                    // Only the redirect count is parsed again for request1; the redirect flag is
                    // the one read for the login request.
                    request1.AllowAutoRedirect = b_WebRequestAutoRedirect;
                    if (b_WebRequestAutoRedirect)
                    {
                        request1.AllowAutoRedirect = b_WebRequestAutoRedirect;
                        

                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects1);

                        request1.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects1;
                    }

                    #region KeepAlive

                    request1.KeepAlive = b_IncludeKeepAlive;
                    #endregion

                    request1.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                    #endregion

                    request1.ContentType = "application/x-www-form-urlencoded";
                    request1.Method = "POST";
                    // The cookie container here is the one already replaced by
                    // DuplicateCookieChecker before the login request, passed through the checker
                    // once more.
                    request1.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    request1.Timeout = timeout * 1000;

                    // The final POST body is a fixed form fragment. Its UTF-8 byte length sets
                    // ContentLength.
                    string format_Published = "&fromLoadingPage=true&finalRequest=true";

                    byte[] data = encoding.GetBytes(format_Published);

                    request1.ContentLength = data.Length;

                    try
                    {
                        using (Stream stream = request1.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // The pause reuses the RequestResponseWaitTime value read for the login
                    // request.
                    Thread.Sleep(responseWaitTime * 1000);


                    // ReadFully reads the final response to its end, and those bytes are what the
                    // published-report path returns.
                    using (var response = request1.GetResponse())
                    {

                        Logger4Net.Write(LogLevel.Debug, "Request timeout : " + request1.Timeout);
                        using (Stream s2 = response.GetResponseStream())
                        {
                            fileBytes = ReadFully(s2);
                        }

                    }
                }

                else
                {

		     Logger4Net.Write(LogLevel.Info , "Requesting Url : " + url );
                    
                        // The non-published path builds the same credential, redirect, keep-alive
                        // and user-agent setup as the published branch, read into its own locals.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        #region network credentials

                        #region network credentials
                        try
                        {
                            string CredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType currentCredentialType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), CredentialType);
                            if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (currentCredentialType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(username, password, domain);
                            }
                        }
                        catch (Exception exc)
                        {
                            Logger4Net.WriteException(exc);
                        }

                        #endregion

                        #region AllowAutoRedirect

                        bool b_WebRequestAutoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out b_WebRequestAutoRedirect);
                        request.AllowAutoRedirect = b_WebRequestAutoRedirect;

                        if (b_WebRequestAutoRedirect)
                        {
                            request.AllowAutoRedirect = b_WebRequestAutoRedirect;

                            int WebRequestMaxNoOfRedirects = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects);
                            request.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects;
                        }
                        #endregion

                        #region KeepAlive
                        bool b_IncludeKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out b_IncludeKeepAlive);
                        request.KeepAlive = b_IncludeKeepAlive;
                        #endregion

                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                        #endregion


                        // The cookie parameter is again replaced by the checked container, and the
                        // request receives a second pass of the check. The MicroStrategy follow-up
                        // below starts from this replaced value.
                        cookie = DuplicateCookieChecker(cookie, bimodel);
                        request.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                        request.Timeout = timeout * 1000;

                        // Because of the Trim, a parameters string of only spaces counts as empty;
                        // then no body is written and the request keeps HttpWebRequest's default
                        // GET. A non-blank value is posted untrimmed as UTF-8 text/plain. A null
                        // value throws here, and the outer catch logs it and returns null.
                        if (!string.IsNullOrEmpty(parameters.Trim()))
                        {

                            request.ContentType = "text/plain";
                            request.Method = "POST";
                            byte[] data = Encoding.UTF8.GetBytes(parameters);
                            request.ContentLength = data.Length;

                            try
                            {
                                using (Stream stream = request.GetRequestStream())
                                {
                                    stream.Write(data, 0, data.Length);

                                }
                            }
                            catch (System.Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }

                        int responseWaitTime = 0;

                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out responseWaitTime);

                        System.Threading.Thread.Sleep(responseWaitTime * 1000);
                        // The first response body is stored in fileBytes at once. It is therefore
                        // returned if the MicroStrategy follow-up below finds no link or fails.
                        using (var response = request.GetResponse())
                        {
                            Logger4Net.Write(LogLevel.Debug, "Request timeout : " + request.Timeout);

                            using (Stream s2 = response.GetResponseStream())
                            {
                                fileBytes = ReadFully(s2);

                                // For MicroStrategy connections, unless MicroStrategyApiForExport
                                // names MicroApi.API, the body is treated as an HTML page that may
                                // point to a further url. An unknown name makes Enum.Parse throw,
                                // and the outer catch then returns the bytes already read.
                                if (bimodel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    string isMicroApiUsed = ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                                    MicroApi microApiUsage = (MicroApi)Enum.Parse(typeof(MicroApi), isMicroApiUsed);
                                    if (microApiUsage.ToString() != MicroApi.API.ToString())
                                    {
                                        // MicroRequestResponseWaitTime, in seconds, passes before
                                        // the page is parsed; a value that does not parse gives no
                                        // pause.
                                        int waitTimeMicro = 0;

                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroRequestResponseWaitTime"], out waitTimeMicro);

                                        System.Threading.Thread.Sleep(waitTimeMicro * 1000);
                                        bool b_IsMicroSession = false;
                                        // A separate UTF-8 copy of the bytes is decoded for
                                        // parsing, and fileBytes itself is left as read.
                                        using (StreamReader reader = new StreamReader(new MemoryStream(fileBytes), Encoding.UTF8))
                                        {
                                            string responseBPt = reader.ReadToEnd();

                                            // The pattern finds href or src followed by a colon or
                                            // equals sign and an optional quote. It then captures
                                            // the shortest run of text up to a closing quote or
                                            // '>'.
                                            MatchCollection matches = Regex.Matches(responseBPt, @"(?:href|src)(:|=)[""|']?(.*?)[""|'|>]+");
                                            foreach (Match match in matches)
                                            {
                                                string matchText = match.Value;



                                                // The attribute name is cut off. For href="x?y" the
                                                // match is href="x?y"; removing four characters
                                                // leaves ="x?y". The Trim calls that follow then
                                                // strip colons, equals signs, double quotes and
                                                // single quotes from both ends, in that order,
                                                // leaving x?y.
                                                if (matchText.Trim().ToLower().StartsWith("href"))
                                                {
                                                    matchText = matchText.Trim().Substring(4, matchText.Trim().Length - 4);
                                                }
                                                else if (matchText.Trim().ToLower().StartsWith("src"))
                                                {
                                                    matchText = matchText.Trim().Substring(3, matchText.Trim().Length - 3);
                                                }

                                                matchText = matchText.Trim(':').Trim('=').Trim('"').Trim('\'');


                                                // The first link whose cleaned text contains
                                                // mstrWeb?evt=5005, or whose raw match contains
                                                // Main.aspx?evt=5005, is taken and the loop stops;
                                                // both tests are case-sensitive. The new url is the
                                                // part of bimodel.Url before the first mstrWeb or
                                                // Main.aspx, then a page name chosen by a
                                                // case-insensitive look at bimodel.Url, then '?' and
                                                // the cleaned text.
                                                if (matchText.Contains("mstrWeb?evt=5005") || match.Value.Contains("Main.aspx?evt=5005"))
                                                {
                                                    //microstrategy 10.5
                                                    url = bimodel.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                                    if (bimodel.Url.ToLower().Contains("mstrweb"))
                                                    {
                                                        url = url + "mstrWeb";
                                                        url = url + "?" + matchText;
                                                    }
                                                    else
                                                    {
                                                        url = url + "Main.aspx";
                                                        url = url + "?" + matchText;
                                                    }
                                                    b_IsMicroSession = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // With a found link, the BIModel SessionId is added as
                                        // usrSmgr and a second request is sent. With no match, url
                                        // is unchanged and the first response remains the result.
                                        if (b_IsMicroSession)
                                        {
                                            // url and usrSmgr are last parameters
                                            url = url + "&usrSmgr=" + bimodel.SessionId;
                                            
				     Logger4Net.Write(LogLevel.Info , "Requesting Url : " + url );
                                            // The follow-up sets no method or body, so it uses
                                            // HttpWebRequest's default GET. It adds a
                                            // browser-style Accept header the earlier request
                                            // lacks, and reuses the redirect flag, keep-alive flag
                                            // and responseWaitTime read before.
                                            HttpWebRequest request1 = (HttpWebRequest)WebRequest.Create(url);
                                            #region network credentials

                                            #region network credentials
                                            try
                                            {
                                                string CredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                                NetWorkConnectionType currentCredentialType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), CredentialType);
                                                if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                                {
                                                    request1.Credentials = CredentialCache.DefaultCredentials;
                                                }
                                                if (currentCredentialType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                                {
                                                    request1.Credentials = CredentialCache.DefaultNetworkCredentials;
                                                }
                                                if (currentCredentialType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                                {
                                                    string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                    request1.Credentials = new NetworkCredential(username, password, domain);
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                Logger4Net.WriteException(exc);
                                            }

                                            #endregion

                                            #region AllowAutoRedirect

                                            request1.AllowAutoRedirect = b_WebRequestAutoRedirect;
                                            if (b_WebRequestAutoRedirect)
                                            {
                                                request1.AllowAutoRedirect = b_WebRequestAutoRedirect;
                                                int WebRequestMaxNoOfRedirects1 = 0;

                                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects1);

                                                request1.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects1;
                                            }
                                            #endregion

                                            #region KeepAlive

                                            request1.KeepAlive = b_IncludeKeepAlive;
                                            #endregion



                                            request1.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                                            request1.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";



                                            #endregion


                                            // As on the first request, the cookie parameter is
                                            // replaced by DuplicateCookieChecker's result, and the
                                            // request gets a second pass of that check.
                                            cookie = DuplicateCookieChecker(cookie, bimodel);
                                            request1.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                                            request1.Timeout = timeout * 1000;

                                            System.Threading.Thread.Sleep(responseWaitTime * 1000);
                                            
                                            using (var response1 = request1.GetResponse())
                                            {
                                                Logger4Net.Write(LogLevel.Debug, "Requesting again with parsed url from html : " + request1.Timeout);

                                                using (Stream s3 = response1.GetResponseStream())
                                                {
                                                    // The follow-up body replaces the HTML page bytes
                                                    // read earlier. If this request throws, the outer
                                                    // catch returns the page bytes instead.
                                                    fileBytes = ReadFully(s3);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                }
            }
            catch (WebException webEx)
            {
                // WebException covers timeouts, connection failures and HTTP error statuses from
                // GetResponse. Like every other exception it is only logged, and the method
                // returns whatever fileBytes held at that point.
                Logger4Net.WriteException(webEx);
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return fileBytes;
        }

        /// <summary>
        /// Prepares cookies for all users at once, one Task.Run per user, and blocks until every
        /// task ends. The returned flag is shared by the tasks and becomes true only when at least
        /// one user with ModelVersion Eleven_G ends the retry section signed in. Users of other
        /// versions never set it. Task.WaitAll rethrows failures from the tasks wrapped in an
        /// AggregateException.
        /// </summary>
        public static bool CreateUsersCookie(IEnumerable<BIModel> users, int timeout, string parameters, bool normalRun, bool isstressrun = false)
        {
            bool isUserSiggnedin = false;
            if (users != null && users.Count() > 0)
            {
                var tasks = users.Select((user) => Task.Run(() =>
                {
                    // Selenium_BrowserTime is rebuilt on each call. It is zeroed here, then raised
                    // by the browser time reported by the first GetUserCookie call, and finally by
                    // the wall-clock seconds from start to end.
                    user.Selenium_BrowserTime = 0;
                    double Selnium_Btime = 0;

                    bool userSignedIn = false;

                    if (user.Cookie == null)
                    {
                        Logger4Net.Write(LogLevel.Debug, $"Verifying: Obiee Cookie not found.Generating cookie for - Connection: {user.Name} - User: {user.ActualUserName}");
                        user.Cookie = GetUserCookie(user, timeout, parameters, ref Selnium_Btime, isstressrun);
                        user.Selenium_BrowserTime = user.Selenium_BrowserTime + Selnium_Btime;
                        Selnium_Btime = 0;
                    }
                    // start is taken after the first cookie fetch, so that fetch is counted only
                    // through Selnium_Btime and not twice.
                    DateTime start = DateTime.Now;
                    if (user.Cookie != null)
                    {
                        bool valid = false;
                        // A non-Eleven_G cookie is checked with VerifyUserLoginWithTrailCount. An
                        // Eleven_G cookie counts as signed in as soon as it exists. A null cookie
                        // leaves userSignedIn false.
                        if (user.ModelVersion != BIModelVersion.Eleven_G)
                        {
                            valid = VerifyUserLoginWithTrailCount(user, timeout);
                        }
                        else
                        {
                            valid = true;
                        }
                        if (!valid)
                            userSignedIn = false;
                        else
                            userSignedIn = true;
                    }

                    bool refreshSession = false;

                    // A session is refreshed only when it is older than
                    // CookieSessionRefreshInterval seconds and the user is not signed in. With an
                    // interval of 600 and a session created 700 seconds ago, an unsigned user gets
                    // SessionId cleared and the refresh event raised. A signed-in user keeps the
                    // session at any age. An unparsable interval gives 0, so any past creation
                    // time qualifies.
                    int refreshInterval = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshInterval);

                    if (user.CookieSession_CreatedTime.AddSeconds(refreshInterval) <= DateTime.Now && !userSignedIn)
                    {
                        Logger4Net.Write(LogLevel.Warn, $"Obiee Session exists but expired(refresh interval).Generating Obiee Session for - Connection: {user.Name} - User: {user.ActualUserName}");
                        refreshSession = true;
                        user.SessionId = string.Empty;
                        // The refresh event fires with SessionId already empty.
                        // CookieSession_CreatedTime is reset only after the connection-type step
                        // below has run.
                        Selvivik.Common.Events.EventsHandler.RaiseOnRefreshSession(user, new CommonEventArgs());
                    }

                    // At most one connection-type step runs. SiteMinder and
                    // Selenium/ActiveDirectory receive the sign-in state, Browser does not, and
                    // other connection types skip the step. The time CheckSeleniumConnection
                    // reports is not added to Selenium_BrowserTime.
                    if (user.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        CreateSiteMinderCookie(user, userSignedIn);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        CreateBrowserBasedCookie(user);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Selenium || user.BI_Conn_Type == BIConnectionType.ActiveDirectory)
                    {
                        CheckSeleniumConnection(user, ref Selnium_Btime, userSignedIn, false, isstressrun);
                        Selnium_Btime = 0;
                    }
                    if (refreshSession)
                    {
                        user.CookieSession_CreatedTime = DateTime.Now;
                    }

                    // Eleven_G users get up to AutoTrialCount passes; a count that does not parse
                    // gives 0 passes and leaves userSiggnedin false. Each pass fetches a cookie
                    // when there is none. With EnableAutoRefreshCookie false, a present cookie
                    // counts as signed in under the Eleven_G rule, which is logged and ends the
                    // loop. With it true, passes only fetch missing cookies and never set
                    // userSiggnedin.
                    if (user.ModelVersion == BIModelVersion.Eleven_G)
                    {
                        var trailCount = 0;
                        bool rt = false;
                        bool userSiggnedin = false;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out trailCount);
                        for (int i = 0; i < trailCount; i++)
                        {
                            Logger4Net.Write(LogLevel.Debug, $"Auto trail count: {i}");
                            if (user.Cookie == null)
                            {
                                Logger4Net.Write(LogLevel.Debug, $"Obiee Cookie not found.Generating cookie for - Connection: {user.Name} - User: {user.ActualUserName}");
                                user.Cookie = GetUserCookie(user, timeout, parameters, ref Selnium_Btime, isstressrun);
                                Selnium_Btime = 0;
                            }
                            if (user.Cookie != null)
                            {
                                bool enableAutoRefreshCookie = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableAutoRefreshCookie"].ToString(), out enableAutoRefreshCookie);
                                if (!enableAutoRefreshCookie)
                                {
                                    if (user.ModelVersion != BIModelVersion.Eleven_G)
                                    {
                                        userSiggnedin = VerifyUserLoginWithTrailCount(user, timeout);
                                    }
                                    else
                                    {
                                        userSiggnedin = true;
                                    }
                                    if (!userSiggnedin)
                                    {
                                        Logger4Net.Write(LogLevel.Warn, $"Failed to Sign In for - Connection: {user.Name} - User: {user.ActualUserName}");
                                        Logger4Net.Write(LogLevel.Debug, $"Re-generating obiee cookie for - Connection: {user.Name} - User: {user.ActualUserName}");
                                        user.Cookie = GetUserCookie(user, timeout, parameters, ref Selnium_Btime, isstressrun);
                                        Selnium_Btime = 0;
                                        rt = true;
                                    }
                                    else
                                    {
                                        Logger4Net.Write(LogLevel.Info, $"Signed in successfully for - Connection: {user.Name} - User: {user.ActualUserName}");
                                        break;
                                    }
                                }
                            }
                        }
                        // rt is true only if a pass fetched a new cookie after a failed check. In
                        // that case sign-in is decided once more by the same version rule.
                        if (!userSiggnedin)
                        {
                            if (rt)
                            {
                                if (user.ModelVersion != BIModelVersion.Eleven_G)
                                {
                                    userSiggnedin = VerifyUserLoginWithTrailCount(user, timeout);
                                }
                                else
                                {
                                    userSiggnedin = true;
                                }
                            }
                        }
                        // The shared flag is only ever set to true, and it is read after WaitAll,
                        // so the order in which tasks finish does not change the returned value.
                        if (userSiggnedin)
                        {
                            isUserSiggnedin = true;
                        }
                        // Act-as navigation runs only for signed-in Eleven_G users marked IsActAs,
                        // and only when normalRun is true. The cookie NavigateActAs returns
                        // replaces the user's cookie.
                        if (userSiggnedin && user.IsActAs)
                        {
                            //if ActAS server requires to be configured, navigate again / to trigger the ActAs behavior and grab the new cookies
                            if (normalRun)
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, $"Navigating to act as user - Connection: {user.Name} - User: {user.ActualUserName}");
                                user.Cookie = NavigateActAs(user, timeout);
                            }
                        }
                    }
                    // Wall-clock seconds since start are added to Selenium_BrowserTime. They cover
                    // verification, session refresh, the connection step, the retries and act-as
                    // navigation.
                    DateTime end = DateTime.Now;

                    double SeleniumTime = (end - start).TotalSeconds;
                    user.Selenium_BrowserTime = user.Selenium_BrowserTime + SeleniumTime;
                }))
                .ToList();
                // Blocks the calling thread until every per-user task finishes. Results are read
                // from the BIModel objects, which the tasks changed.
                Task.WaitAll(tasks.ToArray());
            }
            return isUserSiggnedin;
        }

        /// <summary>
        /// Returns nothing and writes results onto each BIModel. The async lambda has no await, so
        /// each user's work runs to completion while ToList enumerates the Select. Users are
        /// therefore handled one after another on the caller's thread, and WhenAll receives
        /// finished tasks; an exception in the lambda is stored in its task and rethrown at the
        /// await. Unlike the synchronous overload, every present cookie is checked with
        /// VerifyUserLoginWithTrailCount, whatever the model version.
        /// </summary>
        public static async Task CreateUsersCookie(IEnumerable<BIModel> users, int timeout, bool isPerformance = false)
        {
            if (users != null && users.Count() > 0)
            {
                List<Task> tasks = users.Select(async (user) =>
                {
                    if (user.Cookie == null)
                    {
                        user.Cookie = GetUserCookie(user, timeout);
                    }

                    var success = false;
                    //Token gets reset in Task. So capturing the actual value from current context and then setting back to the correct context.
                    TokenObject cToken = TokenManager.GetTokenForUser(user.UserName);
                    if (user.Cookie != null)
                    {
                        success = VerifyUserLoginWithTrailCount(user, timeout);
                    }

                    bool refreshSession = false;

                    int refreshInterval = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshInterval);

                    // Uses the same refresh rule as the synchronous overload: the session is older
                    // than the interval and the login was not verified.
                    if (user.CookieSession_CreatedTime.AddSeconds(refreshInterval) <= DateTime.Now && !success)
                    {
                        refreshSession = true;
                        user.SessionId = string.Empty;
                        Selvivik.Common.Events.EventsHandler.RaiseOnRefreshSession(user, new CommonEventArgs());
                    }

                    if (user.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        CreateSiteMinderCookie(user, success);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        CreateBrowserBasedCookie(user);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Selenium || user.BI_Conn_Type == BIConnectionType.ActiveDirectory)
                    {
                        // isPerformance is passed as CheckSeleniumConnection's fourth argument.
                        // The browser time it reports is kept only in this local.
                        double Selnium_Btime = 0;
                        CheckSeleniumConnection(user, ref Selnium_Btime, success, isPerformance);
                    }
                    if (refreshSession)
                    {
                        user.CookieSession_CreatedTime = DateTime.Now;
                    }
                }).ToList();
                Task waitforthread = Task.WhenAll(tasks.ToArray());
                await waitforthread;
            }
            else
            {
                // With no users, an empty action still runs on the thread pool and is awaited, so
                // the returned task completes after that hop.
                await Task.Run(new Action(() => { }));
            }
        }

        /// <summary>
        /// Another async pass over the users. It adds duplicate-cookie removal driven by the
        /// ValidateCookies setting. For Selenium or ActiveDirectory users it also runs a stored or
        /// newly captured cookie script and may retry through Internet Explorer cookie injection.
        /// Its lambda has no await either, so users are processed in turn during ToList.
        /// </summary>
        public static async Task CreateUsersCookie_OLd(IEnumerable<BIModel> users, int timeout)
        {
            if (users != null && users.Count() > 0)
            {
                List<Task> tasks = users.Select(async (user) =>
                {
                    var userCookieScript = string.Empty;

                    if (user.Cookie == null)
                    {
                        user.Cookie = GetUserCookie(user, timeout);
                    }

                    //Eliminate duplicate cookies
                    if (user.Cookie != null) 
                    {
                        // ValidateCookies is parsed for each user, and DuplicateCookieChecker runs
                        // only for that member. An unknown name makes Enum.Parse throw, which
                        // faults this user's task and is rethrown at the await below.
                        string value = ConfigSharedData.Instance.ConfigSettings["ValidateCookies"].ToString();
                        ValidateCookies enumCookiesInvalid = (ValidateCookies)Enum.Parse(typeof(ValidateCookies), value);
                        if (enumCookiesInvalid == ValidateCookies.DuplicateCookieChecker )
                        {
                            user.Cookie = DuplicateCookieChecker(user.Cookie, user);
                        }
                    }

                    var success = false;
                    //Token gets reset in Task. So capturing the actual value from current context and then setting back to the correct context.
                    TokenObject cToken = TokenManager.GetTokenForUser(user.UserName);
                    if (user.Cookie != null)
                    {

                        success = VerifyUserLoginWithTrailCount(user, timeout);
                    }

                    bool refreshSession = false;

                    int refreshInterval = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshInterval);

                    if (user.CookieSession_CreatedTime.AddSeconds(refreshInterval) <= DateTime.Now && !success)
                    {
                        refreshSession = true;
                        user.SessionId = string.Empty;
                        Selvivik.Common.Events.EventsHandler.RaiseOnRefreshSession(user, new CommonEventArgs());
                    }

                    if (user.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        CreateSiteMinderCookie(user, success);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        CreateBrowserBasedCookie(user);
                    }
                    else if (user.BI_Conn_Type == BIConnectionType.Selenium || user.BI_Conn_Type == BIConnectionType.ActiveDirectory)
                    {
                        //Get script from config
                        userCookieScript = GetUserCookieFromConfig(user.UserName, user.Cookie_Date);

                        // The script comes from config, keyed by user name and Cookie_Date. Only a
                        // null or empty result leads to RefreshUserCookieScript, which also
                        // receives the sign-in state.
                        if (string.IsNullOrEmpty(userCookieScript))
                        {
                            //Fresh script capture
                            userCookieScript = RefreshUserCookieScript(user, success);
                        }

                        // CheckSeleniumConnection runs before the script. The script runs only
                        // when one was found or captured.
                        double Selnium_Btime = 0;
                        CheckSeleniumConnection(user, ref Selnium_Btime, success);

                        if (!string.IsNullOrEmpty(userCookieScript))
                        {
                            ExecuteSeleniumScript(user, userCookieScript);
                        }

                        // The IE fallback applies only when no cookies are recorded as injected,
                        // the configured WebDriver browser is Internet Explorer and an IE script
                        // exists. When InjectIECookie reports failure, the cookie is fetched again
                        // and the login is checked again.
                        if (user.InjectedCookies == null)
                        {
                            if (ConfigSharedData.Instance.WebDriverBrowserType == ConstantParameters.INTERNET_EXPLORER)
                            {
                                if (user.IEScriptText != null)
                                {
                                    if (!Cookie_Container.InjectIECookie(user.IEScriptText, timeout))
                                    {
                                        // injection has been failed,so retry to generate cookie
                                        user.Cookie = GetUserCookie(user, timeout);

                                        //Eliminate duplicate cookies
                                        if (user.Cookie != null)
                                        {
                                            string value = ConfigSharedData.Instance.ConfigSettings["ValidateCookies"].ToString();
                                            ValidateCookies enumCookiesInvalid = (ValidateCookies)Enum.Parse(typeof(ValidateCookies), value);

                                            // This retry path tests a different ValidateCookies
                                            // member, CheckForDuplicateCookies, and filters with
                                            // CheckDuplicateCookiesWithReqObj.
                                            if (enumCookiesInvalid == ValidateCookies.CheckForDuplicateCookies)
                                            {
                                                user.Cookie = CheckDuplicateCookiesWithReqObj(user.Cookie, user);
                                            }
                                        }

                                        // check the Token
                                        success = VerifyUserLoginWithTrailCount(user, timeout);
                                    }
                                }
                            }
                        }
                    }
                    // The session timestamp changes only when this call cleared SessionId for a
                    // refresh earlier on.
                    if (refreshSession)
                    {
                        user.CookieSession_CreatedTime = DateTime.Now;
                    }

                }).ToList();
                Task waitforthread = Task.WhenAll(tasks.ToArray());
                await waitforthread;
            }
            else
            {
                await Task.Run(new Action(() => { }));
            }
        }
    }
}
