/*
 * Logs in to a form-based single sign-on endpoint and collects the session cookie it hands back.
 * CreateCookie is the entry point: LoadSession first fills the shared static form-field names and
 * target URL, then the "ClientOrServerPost" setting picks one path. The server path is a direct
 * HttpWebRequest POST (ServerPost), whose Set-Cookie header ripOutSession parses into an SMSESSION
 * cookie. The client path (ClientPost and Red) shows an auto-submitting hidden HTML form in a
 * WebBrowser on its own STA thread. The two Test methods run fixed two-step login sequences that
 * share one CookieContainer and print cookie values to the console.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Logging;

namespace Selvivik.Entities
{
    /// <summary>
    /// All state lives in the three static fields, so every caller and thread sees the same values,
    /// and later calls overwrite earlier ones.
    /// </summary>
    public static class SiteMinder_Cookie
    {
        /// <summary>
        /// Holds the form field name for the user name, not the user name itself. LoadSession sets
        /// it to "USER"; createPramString and Red read it, so calling them before LoadSession gives
        /// a body like "=name&amp;=pass".
        /// </summary>
        public static string UName = string.Empty;
        /// <summary>
        /// Form field name for the password, set to "PASSWORD" by LoadSession and read by
        /// createPramString and Red in the same way as UName.
        /// </summary>
        public static string Pword = string.Empty;
        /// <summary>
        /// Login form target, written by CreateCookie and LoadSession. Red reads it on the thread
        /// started by ClientPost, so it must be assigned before that thread starts.
        /// </summary>
        public static string URL_Main = string.Empty;

        /// <summary>
        /// Certificate callback installed process-wide through
        /// ServicePointManager.CertificatePolicy. Regardless of the class name, it approves a
        /// server certificate only when the reported problem code is zero.
        /// </summary>
        public class AcceptAllCertificatePolicy : ICertificatePolicy
        {
            public bool CheckValidationResult(ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, WebRequest request, int certificateProblem)
            {
                // Zero means the platform found no problem with the certificate. Any other code
                // returns false, and the HTTPS request then fails with a WebException.
                return certificateProblem == 0;
            }
        }

	
        /// <summary>
        /// Sends a form POST of user, password and target to the login URL, then a second POST to
        /// the same URL with no body. Both requests share cjar, so cookies from the first response
        /// travel with the second. Cookie values are printed before and after each step. Every
        /// exception, network errors included, ends in the empty outer catch, so the method returns
        /// without reporting anything.
        /// </summary>
        public static void TestRed()
        {
            // One container for both requests: HttpWebRequest stores response cookies in it and
            // sends matching ones back. This is what carries the session from the first round trip
            // into the second.
            var cjar = new CookieContainer();
            // UrlEncode keeps '&' or '=' inside a value from splitting fields, e.g. "a&b" becomes
            // "a%26b".
            string postData = "USER=" + HttpUtility.UrlEncode("sample.user") + "&PASSWORD=" + HttpUtility.UrlEncode("YOUR_PASSWORD") + "&target=-SM-HTTPS://apps1.customer.example/cdsso/salesforce.jsp?source=lithium&targeturl=http://forums.customer.example ";
            var url = new Uri(@"https://sso.customer.example/login.fcc");
            try
            {
                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url.AbsoluteUri);
                // WebRequest.Create returns an HttpWebRequest for http and https URIs, so the 'as'
                // cast yields a usable request here.
                var request = WebRequest.Create(url) as HttpWebRequest;
                try
                {
                    // Any failure reading or parsing the setting, including the ArgumentException
                    // from Enum.Parse for a name that is not a NetWorkConnectionType member, is
                    // logged by the catch below. The request then goes on with no credentials.
                    // Each comparison checks a different member name, so at most one branch runs;
                    // any other member also leaves Credentials unset.
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        // Custom mode builds a NetworkCredential from three config entries, and
                        // the request offers it when the server asks for authentication.
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Read outside the credential try, so a failure here reaches only the outer catch
                // and ends the method.
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.CookieContainer = cjar;
                bool AutoRedirect = false;
                // TryParse leaves false when the setting is unreadable. In that case
                // AllowAutoRedirect is set to false as well.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                request.AllowAutoRedirect = AutoRedirect;
                // MaximumAutomaticRedirections accepts only values above zero. With redirects on,
                // "WebRequestMaxNoOfRedirects" must therefore parse to a positive integer;
                // otherwise 0 is assigned, the setter throws ArgumentException and the outer catch
                // ends the method.
                if (AutoRedirect)
                {
                    request.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                bool IncludeKeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                // False when the setting is missing or unreadable; the connection is then closed
                // after the response instead of being kept for reuse.
                request.KeepAlive = IncludeKeepAlive;

                // Assigning ServicePointManager.CertificatePolicy changes validation for every
                // later request in the application domain, not only this one. It must be set
                // before GetRequestStream opens the TLS connection.
                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                // Create POST data and convert it to a byte array.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                // ContentLength must equal the number of bytes written. It is the UTF-8 byte
                // count, not the string length: "é" is one char but two bytes.
                request.ContentLength = byteArray.Length;
                try
                {
                    // Errors while opening or writing the body are discarded here, and the method
                    // goes on to GetResponse.
                    using (Stream dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                catch (Exception ex)
                {
                }
                // cjar was just created and no response has arrived yet, so this loop prints
                // nothing.
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;
                    Console.WriteLine(cookie.Value);
                }
                // Enumerating a WebHeaderCollection yields header names, not values, so this
                // prints names such as User-Agent and Content-Type set above.
                foreach (var ii in request.Headers)
                {
                    Console.WriteLine(ii);
                }
                var strBuilder = new StringBuilder("");
                // GetResponse throws WebException for error statuses, which ends in the outer
                // catch. Append drops line breaks, so the lines end up concatenated.
                // Encoding.Default depends on the platform and machine, so non-ASCII bytes may
                // decode differently elsewhere.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
                    var line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        strBuilder.Append(line);
                    }
                    response.Close();
                }

                // Now lists cookies from the first response's Set-Cookie headers, filtered by
                // GetCookies to those whose domain and path match the login URL.
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;

                    Console.WriteLine(cookie.Value);
                }                    

                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url.AbsoluteUri);
                // A new HttpWebRequest is needed because one instance can be sent only once.
                // Reusing cjar sends the first response's cookies. AutoRedirect and
                // IncludeKeepAlive reuse the values parsed for the first request.
                var request_new = WebRequest.Create(url) as HttpWebRequest;

                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        request_new.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        request_new.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request_new.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Unlike the first request no body is written, so the server receives only the
                // cookies from cjar.
                request_new.ContentType = "application/x-www-form-urlencoded";
                request_new.Method = "POST";
                request_new.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request_new.CookieContainer = cjar;
                request_new.AllowAutoRedirect = AutoRedirect;
                if (AutoRedirect)
                {
                    request_new.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    request_new.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                request_new.KeepAlive = IncludeKeepAlive;
                var strBuilder_new = new StringBuilder("");
                // AppendLine keeps line breaks here, unlike the first response.
                using (var response_new = (HttpWebResponse)request_new.GetResponse())
                {
                    var sr_new = new StreamReader(response_new.GetResponseStream(), Encoding.Default);
                    var line_new = string.Empty;
                    while ((line_new = sr_new.ReadLine()) != null)
                    {
                        strBuilder_new.AppendLine(line_new);
                    }
                    response_new.Close();
                }
                // Shows the cookies after both round trips; a later Set-Cookie with the same name,
                // domain and path replaces the earlier one in cjar.
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;

                    Console.WriteLine(cookie.Value);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Posts the login form, then sends a GET to the same login URL with the cookies received.
        /// Any exception in that try moves to the catch, which sends a GET to url1 with the same
        /// cjar, so cookies that arrived before the failure are still sent. The catch has no
        /// handler of its own, so an exception there leaves the method and skips the final cookie
        /// dump.
        /// </summary>
        public static void TestRedNew()
        {
            var cjar = new CookieContainer();
            // The target field names the page to open after login; url1 below holds the same
            // address.
            string postData = "USER=" + HttpUtility.UrlEncode("YOUR_USERNAME") + "&PASSWORD=" + HttpUtility.UrlEncode("YOUR_PASSWORD") + "&target=-SM-HTTP://bi-server.vendor.example/analytics/saw.dll?Dashboard";
            var url = new Uri(@"https://bi-server.vendor.example/siteminderagent/forms/login.fcc");
            // Used only by the fallback request in the catch block.
            Uri url1 = new Uri(@"HTTP://bi-server.vendor.example/analytics/saw.dll?Dashboard");
            try
            {
                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url.AbsoluteUri);
                var request = WebRequest.Create(url) as HttpWebRequest;
                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Every request property is set before GetRequestStream. After the stream is
                // opened HttpWebRequest rejects such changes with InvalidOperationException, so
                // the order among these lines does not matter.
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                bool AutoRedirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                request.AllowAutoRedirect = AutoRedirect;
                if (AutoRedirect)
                {
                    request.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                bool IncludeKeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                request.KeepAlive = IncludeKeepAlive;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.CookieContainer = cjar;
                // Same process-wide certificate setting as in TestRed; it stays in effect for all
                // later requests, including the fallback in the catch.
                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                // Create POST data and convert it to a byte array.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = byteArray.Length;
                try
                {
                    using (Stream dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                catch (Exception ex)
                {
                }
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;
                    Console.WriteLine(cookie.Value);
                }
                // Prints header names only, as in TestRed.
                foreach (var ii in request.Headers)
                {
                    Console.WriteLine(ii);
                }
                var strBuilder = new StringBuilder("");
                // A WebException from an error status here sends control to the fallback catch,
                // not to a silent exit as in TestRed.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
                    var line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        strBuilder.Append(line);
                    }
                    response.Close();
                }

                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;

                    Console.WriteLine(cookie.Value);
                }

                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url.AbsoluteUri);
                // Second request to the login URL, now as a GET, carrying the cookies the login
                // POST left in cjar.
                var request_new = WebRequest.Create(url) as HttpWebRequest;

                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        request_new.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        request_new.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request_new.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                request_new.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request_new.ContentType = "application/x-www-form-urlencoded";
                // A GET carries no body, so only the URL and the cookies from cjar reach the
                // server.
                request_new.Method = "GET";
                request_new.CookieContainer = cjar;
                request_new.AllowAutoRedirect = AutoRedirect;
                if (AutoRedirect)
                {
                    request_new.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    request_new.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                request_new.KeepAlive = IncludeKeepAlive;

                var strBuilder_new = new StringBuilder("");
                // Failure here also falls through to the url1 fallback, with all cookies from the
                // successful POST still in cjar.
                using (var response_new = (HttpWebResponse)request_new.GetResponse())
                {
                    var sr_new = new StreamReader(response_new.GetResponseStream(), Encoding.Default);
                    var line_new = string.Empty;
                    while ((line_new = sr_new.ReadLine()) != null)
                    {
                        strBuilder_new.AppendLine(line_new);
                    }
                    response_new.Close();
                }
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;

                    Console.WriteLine(cookie.Value);
                }
            }
            catch (Exception ex)
            {

                // Reached on any exception in the try, whether the login POST failed or succeeded.
                // AutoRedirect and IncludeKeepAlive are parsed again because the try block's
                // locals are out of scope here.
                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url1.AbsoluteUri);
                var request = WebRequest.Create(url1) as HttpWebRequest;

                // This credential block has its own catch; exceptions from later lines in this
                // catch block are not handled and leave the method.
                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }
                }
                catch (Exception ex_1)
                {
                    Logger4Net.WriteException(ex_1);
                }
                
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request.ContentType = "application/x-www-form-urlencoded";
               
                request.Method = "GET";
                
                bool AutoRedirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                request.AllowAutoRedirect = AutoRedirect;
                if (AutoRedirect)
                {
                    request.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                bool IncludeKeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                request.KeepAlive = IncludeKeepAlive;
                request.CookieContainer = cjar;
                var strBuilder = new StringBuilder("");
                // Lines are kept with AppendLine. A failure of this request propagates to the
                // caller of TestRedNew.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
                    var line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        strBuilder.AppendLine(line);
                    }
                    response.Close();
                }
                // Lists cookies for the login URL, not url1. GetCookies filters by domain and
                // path, so cookies scoped only to url1's path do not appear.
                foreach (Cookie cookie in cjar.GetCookies(url))
                {
                    var expire = cookie.Expired;

                    Console.WriteLine(cookie.Value);
                }
            }
            // Runs after whichever path finished without an exception.
            foreach (Cookie cookie in cjar.GetCookies(url))
            {
                var expire = cookie.Expired;

                Console.WriteLine(cookie.Value);
            }

        }

        /// <summary>
        /// Entry point. LoadSession must run first because it sets UName, Pword and URL_Main, which
        /// both post paths read. "ClientOrServerPost" is compared exactly: "Client", "SERVER", any
        /// other value or a missing key runs neither post. The client path returns at once, since
        /// its form is submitted on another thread.
        /// </summary>
        public static void CreateCookie(string url, string username, string password)
        {
            // LoadSession assigns the same value again; both assignments happen before either
            // post.
            URL_Main = url;
            LoadSession(URL_Main, username, password);
            if (ConfigSharedData.Instance.ConfigSettings["ClientOrServerPost"] == "client")
            {
                ClientPost(URL_Main, username, password);
            }
            if (ConfigSharedData.Instance.ConfigSettings["ClientOrServerPost"] == "server")
            {
                ServerPost(URL_Main, username, password);
            }
        }
        /// <summary>
        /// Joins the field names from UName and Pword with the encoded values. With the names from
        /// LoadSession, user "a b" and password "x&amp;y" give "USER=a+b&amp;PASSWORD=x%26y", since
        /// UrlEncode writes a space as '+' and '&amp;' as "%26".
        /// </summary>
        public static string createPramString(string username, string password)
        {
            string retValue = string.Empty;
            retValue += UName + "=" + HttpUtility.UrlEncode(username);
            retValue += "&" + Pword + "=" + HttpUtility.UrlEncode(password);
            return retValue;
        }

        /// <summary>
        /// Sends one POST with no CookieContainer, so the response cookies are not stored anywhere.
        /// Instead, the raw Set-Cookie header is parsed by ripOutSession into an HttpCookie.
        /// Network calls have no try here, so their exceptions propagate to the caller of
        /// CreateCookie. Certificate checks use whatever policy ServicePointManager currently
        /// holds.
        /// </summary>
        public static void ServerPost(string url, string username, string password)
        {
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            var request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                // Same credential selection as the other methods; failures are logged and the
                // request proceeds without credentials.
                string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);



                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            request.Method = "POST";
            string postData = createPramString(username, password);
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
            request.ContentType = "application/x-www-form-urlencoded";
            // Byte count of the UTF-8 body, which must be fixed before the request stream is
            // opened.
            request.ContentLength = byteArray.Length;
            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool AutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
            request.AllowAutoRedirect = AutoRedirect;
            if (AutoRedirect)
            {
                request.AllowAutoRedirect = AutoRedirect;
                int MaximumAutomaticRedirections = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
            }
            bool IncludeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
            request.KeepAlive = IncludeKeepAlive;


            // The body must be fully written and the stream closed before GetResponse.
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            // Error statuses throw WebException here and leave the method.
            WebResponse myResponse = request.GetResponse();
            dataStream = myResponse.GetResponseStream();
            int hData = myResponse.Headers.Count;

            var reader = new StreamReader(dataStream);
            string eResponseString = reader.ReadToEnd();

            reader.Close();
            dataStream.Close();
            myResponse.Close();


            // Value, domain and expiry all come from the same Set-Cookie header, and Path "/"
            // covers the whole site. When the server sends several Set-Cookie headers, the header
            // collection joins them with commas, which is why ripOutSession also splits on commas.
            HttpCookie cookie = new HttpCookie("SMSESSION");
            // The cast holds because the request was created as an HttpWebRequest.
            cookie.Value = ripOutSession(((HttpWebResponse)myResponse).GetResponseHeader("Set-Cookie"), "sessionData");
            cookie.Domain = ripOutSession(((HttpWebResponse)myResponse).GetResponseHeader("Set-Cookie"), "domainData");
            cookie.Path = "/";
            // Convert.ToDateTime parses the expires text with the current culture, so the header
            // needs an expires attribute in a form that culture can read.
            cookie.Expires = Convert.ToDateTime(ripOutSession(((HttpWebResponse)myResponse).GetResponseHeader("Set-Cookie"), "expireData"));
        }
        /// <summary>
        /// Ignores its arguments and works from the static URL_Main, UName and Pword set earlier.
        /// WebBrowser is an ActiveX-based control that needs a single-threaded apartment, hence the
        /// STA thread. The thread is not joined, so the method returns before the form is
        /// submitted.
        /// </summary>
        public static void ClientPost(string url, string username, string password)
        {
            Thread thread = new Thread(Red);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Builds a page whose body onload submits a form with hidden fields named by UName and
        /// Pword to URL_Main. Setting DocumentText loads the page, and the onload handler posts the
        /// form from the browser control. Any cookies from that response stay with the browser
        /// control, not in a CookieContainer of this class.
        /// </summary>
        public static void Red()
        {
            WebBrowser log = new WebBrowser();
            StringBuilder postData = new StringBuilder("");
            postData.Append("<body onload=\"document.forms.SecurePass.submit()\">");
            postData.Append("<div>");
            // HtmlAttributeEncode keeps quotes and ampersands in the URL from breaking out of the
            // attribute, e.g. "a&b" becomes "a&amp;b".
            postData.Append("<form action=\"" + HttpUtility.HtmlAttributeEncode(URL_Main) + "\" method=\"post\" id=\"SecurePass\">");
            postData.Append("<input type=\"text\" style=\"display:none\" name=\"" + HttpUtility.HtmlAttributeEncode(UName) + "\" value=\"YOUR_USERNAME\">");
            postData.Append("<input type=\"password\" style=\"display:none\" name=\"" + HttpUtility.HtmlAttributeEncode(Pword) + "\" value=\"YOUR_PASSWORD\">");
            postData.Append("</form>");
            postData.Append("</div>");
            postData.Append("</body>");
            log.DocumentText = postData.ToString();
            log.Show();
        }
        /// <summary>
        /// Sets the form field names and target URL used by the posts, then chooses where user data
        /// comes from. loginUserID returns "" from its try block, which is not "Empty", so
        /// LoadUserFromContext is the branch taken.
        /// </summary>
        public static void LoadSession(string url, string username, string password)
        {
            UName = "USER";
            Pword = "PASSWORD";
            URL_Main = url;
            if (loginUserID() != "Empty")
            {
                LoadUserFromContext();
            }
            else
            {
                LoadUserDataFromCookie();
            }
            // Domain is set only when "CookieDomain" is configured; otherwise it stays unset.
            HttpCookie reauthCookie = new HttpCookie("reauthen");
            if (ConfigSharedData.Instance.ConfigSettings["CookieDomain"] != null)
                reauthCookie.Domain = ConfigSharedData.Instance.ConfigSettings["CookieDomain"];
            // 3.1 minutes is 3 minutes 6 seconds after the local time now.
            reauthCookie.Expires = DateTime.Now.AddMinutes(3.1);
            // Exact string match, so "True" gives false.
            bool testCookies = ConfigSharedData.Instance.ConfigSettings["ShowSession"] == "true";
        }
        /// <summary>
        /// Pulls one attribute out of a Set-Cookie header. Spaces are removed first, except from the expires value, so
        /// "SMSESSION=abc; domain=.d.example" yields "abc" for sessionData and ".d.example" for
        /// domainData. Any other key returns an empty string.
        /// </summary>
        public static string ripOutSession(string validSessionHeader, string valuetoreturn)
        {
            // Both splits run on ';'. Removing spaces never removes a ';', so theSplit and
            // theSplitSpaced have the same length, and index i names the same attribute in both.
            string lithiumSession = validSessionHeader;
            string noSpaces = lithiumSession.Replace(" ", "");
            string[] theSplit = noSpaces.Split(';');
            string[] theSplitSpaced = lithiumSession.Split(';');
            string theSession = string.Empty;
            string domain = string.Empty;
            string expire = string.Empty;
            string theResult = string.Empty;

            // When several segments match, the last one wins. Contains and Replace are
            // case-sensitive, so attributes written "Domain=" or "Expires=" are not picked up.
            for (int i = 0; i < theSplit.Length; i++)
            {
                if (theSplit[i].Contains("SMSESSION"))
                    theSession = theSplit[i];

                if (theSplit[i].Contains("domain"))
                    domain = theSplit[i].Replace("domain=", "");

                //expires=Tue, 09-Jun-2015 14:00:47 GMT
                if (theSplit[i].Contains("expires"))
                    expire = theSplitSpaced[i].Trim().Replace("expires=", "");
            }
            // Handles a header that joins cookies with commas. For "A=1; path=/,SMSESSION=abc",
            // the ';' split gives "path=/,SMSESSION=abc"; the comma split then finds
            // "SMSESSION=abc" and yields "abc".
            string[] theSplitComma = theSession.Split(',');
            for (int i = 0; i < theSplitComma.Length; i++)
            {
                if (theSplitComma[i].Contains("SMSESSION"))
                    theSession = theSplitComma[i].Replace("SMSESSION=", "");
            }

            // Picks the result by key. Only "sessionData", "domainData" and "expireData" match,
            // and any other key returns the empty theResult.
            if (valuetoreturn == "sessionData")
            {
                theResult = theSession;
            }
            if (valuetoreturn == "domainData")
            {
                theResult = domain;
            }
            if (valuetoreturn == "expireData")
            {
                theResult = expire;
            }
            return theResult;
        }
        /// <summary>
        /// Returns "" from the try. The "Empty" marker that LoadSession tests for comes only from
        /// the catch.
        /// </summary>
        public static string loginUserID()
        {
            try
            {
                var returnValue = "";
                return returnValue;
            }
            catch
            {
                return ("Empty");
            }

        }
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public static string loginUP()
        {
            string strReturn = string.Empty;
            return strReturn;
        }
        /// <summary>
        /// Cuts an e-mail-style id down to its local part: "user@host" splits into {"user", "host"}
        /// and keeps "user". Without '@' the id is left unchanged, and the result stays in a local
        /// variable.
        /// </summary>
        public static void LoadUserFromContext()
        {
            loginUP();
            string tempVal = loginUserID();
            bool isEmail = tempVal.Contains("@");
            string[] arrSplit = tempVal.Split('@');
            if (isEmail)
                tempVal = arrSplit[0];
        }

        /// <summary>
        /// Has no body, so the cookie branch of LoadSession changes nothing.
        /// </summary>
        public static void LoadUserDataFromCookie()
        {
        }
    }
}
