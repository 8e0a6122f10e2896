/*
 * Logs a session in to a web application over HTTP and fetches file bytes with the resulting
 * cookies. Get11GDashboardCookie_Stress posts form parameters to a URL, then sends a GET to the
 * same URL through the same CookieContainer, so cookies set by the POST go out with the GET. It
 * may then filter that container and pass it to VerifyLogin before returning it.
 * Download11GFileBytes_async takes a CookieContainer and reads bytes either over HTTP through
 * ReadFully or from a file already on disk. Both methods overwrite process-wide
 * ServicePointManager settings, which then apply to every later request in the process.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using System.Data;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Returns a CookieContainer that the caller can reuse: the one passed in, or a filtered
        /// copy when the GET page shows the not-supported message. Exceptions are logged rather
        /// than thrown, so a failed login still returns a container. Timeout is in seconds and
        /// applies only to the POST.
        /// </summary>
        public static CookieContainer Get11GDashboardCookie_Stress(string url, string parameters, int timeout, int LoginTrialCount, CookieContainer cookieContainer)
        {
            try
            {
                // The caller's LoginTrialCount is discarded, so VerifyLogin always receives 0 from
                // here.
                LoginTrialCount = 0;
                // ServicePointManager settings are static and shared by every request in the
                // process, not only the two made here.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate
                    (
                        object sender,
                        X509Certificate certificate,
                        X509Chain chain,
                        SslPolicyErrors sslPolicyErrors
                        )
                    {
                        // The callback accepts a server certificate only when the platform reports
                        // no policy errors.
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                // int.TryParse writes 0 when parsing fails, so the default of 100 survives only
                // when the setting parses. A setting of "30" gives 30 * 1000 = 30000 ms of idle
                // time.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    // Enum.Parse throws when the setting is not a member name. The catch below
                    // logs it, and the request continues without explicit credentials.
                    NetWorkConnectionType _NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    // The three checks compare enum names, so a value matching none of them leaves
                    // Credentials unset.
                    if (_NetworkCredentialsType.ToString().Equals("DefaultCredentials"))
                    {
                        httpWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }
                    if (_NetworkCredentialsType.ToString().Equals("DefaultNetworkCredentials"))
                    {
                        httpWebRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    }
                    if (_NetworkCredentialsType.ToString().Equals("CustomNetworkCredentials"))
                    {
                        string UserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        httpWebRequest.Credentials = new NetworkCredential(UserName, Password, Domain);
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
                httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                bool AllowAutoRedirect = false;
                // bool.TryParse yields false on failure, so redirects stay off unless the setting
                // parses as true.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                httpWebRequest.AllowAutoRedirect = AllowAutoRedirect;
                if (AllowAutoRedirect)
                {
                    httpWebRequest.AllowAutoRedirect = AllowAutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    httpWebRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                bool IncludeKeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                httpWebRequest.KeepAlive = IncludeKeepAlive;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Method = "POST";

                // Sharing the caller's container lets cookies returned by this POST be stored
                // where the following GET can send them.
                httpWebRequest.CookieContainer = cookieContainer;

                // Timeout is converted from seconds, so 20 becomes 20000 ms.
                httpWebRequest.Timeout = timeout * 1000;

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(parameters);
                // ContentLength has to be set before GetRequestStream is called, and it counts
                // UTF-8 bytes, not characters. For example, "a=é" is 4 bytes.
                httpWebRequest.ContentLength = bytes.Length;

                try
                {
                    using (Stream os = httpWebRequest.GetRequestStream())
                    {
                        os.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception e)
                {
                    // A failed body write is only logged, and execution still reaches GetResponse
                    // below.
                    Logger4Net.WriteException(e);
                }

                int RequestResponseWaitTime = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out RequestResponseWaitTime);
                // The configured wait is in seconds: "2" pauses the thread 2000 ms. A missing or
                // unparsable value gives 0 and no pause.
                Thread.Sleep(RequestResponseWaitTime * 1000);

                StringBuilder sb = new StringBuilder("");
                using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    System.IO.StreamReader result = new System.IO.StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.Default);
                    string sResponseString = string.Empty;
                    // Append adds no newline, so the POST body is kept as one joined string. The
                    // login-text check later runs on this string.
                    while ((sResponseString = result.ReadLine()) != null)
                    {
                        sb.Append(sResponseString);
                    }
                    httpResponse.Close();
                }

                // The same process-wide settings are applied again before the GET, reusing the
                // idle time parsed earlier.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate
                    (
                        object sender,
                        X509Certificate certificate,
                        X509Chain chain,
                        SslPolicyErrors sslPolicyErrors
                        )
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                // The GET goes to the same URL as the POST and sets no Timeout, so the
                // HttpWebRequest default of 100 seconds applies.
                HttpWebRequest httpWebRequest_get = (HttpWebRequest)WebRequest.Create(url);
                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType _NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);
                    if (_NetworkCredentialsType.ToString().Equals("DefaultCredentials"))
                    {
                        httpWebRequest_get.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }
                    if (_NetworkCredentialsType.ToString().Equals("DefaultNetworkCredentials"))
                    {
                        httpWebRequest_get.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    }
                    if (_NetworkCredentialsType.ToString().Equals("CustomNetworkCredentials"))
                    {
                        string UserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        httpWebRequest_get.Credentials = new NetworkCredential(UserName, Password, Domain);
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
                httpWebRequest_get.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                httpWebRequest_get.AllowAutoRedirect = AllowAutoRedirect;
                if (AllowAutoRedirect)
                {
                    httpWebRequest_get.AllowAutoRedirect = AllowAutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    httpWebRequest_get.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                httpWebRequest_get.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest_get.Method = "GET";

                // The same container carries the cookies set by the POST response into this
                // request.
                httpWebRequest_get.CookieContainer = cookieContainer;

                httpWebRequest_get.KeepAlive = IncludeKeepAlive;

                // The thread pauses for the same configured wait before the GET as before the POST
                // response was read.
                Thread.Sleep(RequestResponseWaitTime * 1000);
                StringBuilder stringBuilder = new StringBuilder("");

                using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest_get.GetResponse())
                {
                    System.IO.StreamReader result = new System.IO.StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.Default);
                    string sResponseString = string.Empty;
                    while ((sResponseString = result.ReadLine()) != null)
                    {
                        // AppendLine keeps the line breaks, unlike the POST reader above.
                        stringBuilder.AppendLine(sResponseString);
                    }
                    httpResponse.Close();
                }

                string bi_notsupported_step = "Your browser is not supported by Oracle BI Presentation Services";
                // SkipDuplicateCookie is upper-cased and trimmed once here so that each cookie
                // name can be compared against it.
                string skipduplicatecookie = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                // The match ignores case on both sides, and it runs only on the GET page, not on
                // the POST body.
                if (stringBuilder.ToString().ToLower().Contains(bi_notsupported_step.ToLower()))
                {
                    CookieContainer FinalCookieContainer = new CookieContainer();
                    // Only cookies that the container returns for this URL are copied, so cookies
                    // held for other hosts or paths are not kept in the new container.
                    foreach (Cookie cookie in cookieContainer.GetCookies(new System.Uri(url)))
                    {
                        // This is a substring test on the whole setting. With "SID,TOKEN", a
                        // cookie named "sid" is dropped, and so is one named "ID", because "ID"
                        // occurs inside "SID".
                        if (!skipduplicatecookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                        {
                            FinalCookieContainer.Add(cookie);
                        }
                    }
                    // Reassigning the parameter changes what this method returns and what
                    // VerifyLogin receives. The caller's own variable still refers to the original
                    // container.
                    cookieContainer = FinalCookieContainer;
                }

                string loggedOut = ConfigSharedData.Instance.ConfigSettings["LoginText"].ToString().ToLower();
                // The login check uses the POST body in sb, not the GET page.
                string result_html_data = sb.ToString().ToLower();

                // VerifyLogin is called when the POST body is empty or lacks the configured
                // LoginText, compared in lower case.
                if (string.IsNullOrEmpty(result_html_data) || !result_html_data.Contains(loggedOut))
                {
                    // Its return value, if any, is not used, and the container returned below is
                    // unchanged by this call.
                    VerifyLogin(url, cookieContainer, timeout, LoginTrialCount);
                }

            }
            catch (Exception sx)
            {
                // Any failure, including a GetResponse error, is logged, and the container as it
                // stands at that point is returned.
                Logger4Net.WriteException(sx);
            }
            return cookieContainer;
        }

        /// <summary>
        /// Reads a stream to its end and returns a byte array of exactly the bytes read. An empty
        /// stream gives a zero-length array.
        /// </summary>
        public static byte[] ReadFully(Stream stream)
        {
            // initialLength starts at 0, so the check below always sets the first buffer to 32 KB.
            int initialLength = 0;
            try
            {
                if (initialLength < 1)
                {
                    initialLength = 32 * 1024;
                }
                byte[] buffer = new byte[initialLength];
                int read = 0;

                int chunk;
                // Each Read fills only the space left in the buffer. The loop ends when Read
                // returns 0.
                while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
                {
                    read += chunk;
                    // If we've reached the end of our buffer, check to see if there's
                    // any more information
                    if (read == buffer.Length)
                    {
                        int nextByte = stream.ReadByte();

                        // End of stream? If so, we're done
                        if (nextByte == -1)
                        {
                            // When the buffer is exactly full and the probe byte is -1, the buffer
                            // is already the right length and is returned without copying.
                            return buffer;
                        }

                        // Nope. Resize the buffer, put in the byte we've just
                        // read, and continue
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        // Example with a 40000-byte stream: the first 32768 bytes fill the buffer,
                        // the probe reads byte 32769, and the buffer doubles to 65536. The probe
                        // byte is stored at index 32768 and read becomes 32769. Later reads bring
                        // read to 40000.
                        Array.Copy(buffer, newBuffer, buffer.Length);
                        newBuffer[read] = (byte)nextByte;
                        buffer = newBuffer;
                        read++;
                    }
                }
                // Buffer is now too big. Shrink it.
                byte[] ret = new byte[read];
                // The used part is copied into an array of exactly read bytes, 40000 in the
                // example above.
                Array.Copy(buffer, ret, read);
                return ret;
            }
            catch (Exception ox)
            {
                // The caught exception object is thrown again, so callers see the same exception
                // type.
                throw ox;
            }
        }

        /// <summary>
        /// Returns file bytes for a BI model, either downloaded over GET with the given cookies or
        /// read from bimodel.DownloadedFilePath. Unlike the login method, errors reach the caller.
        /// </summary>
        public static async Task<byte[]> Download11GFileBytes_async(
            string url,
            CookieContainer cookie,
            int timeout,
            BIModel bimodel,
            BIModelType bimodel_type = BIModelType.Report)
        {
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                ServicePointManager.ServerCertificateValidationCallback =
                    (sender, cert, chain, errors) => errors == SslPolicyErrors.None;
                // This sets the shared protocol list to TLS 1.1 and 1.2 only. Every later request
                // in the process uses that list until another method overwrites it.
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                // As in the login method, an unparsable setting leaves 0 rather than 100, and the
                // value is converted from seconds to ms.
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);

                byte[] fileData = null;
                // Every case either assigns fileData or throws, so a null return does not come
                // from this switch.
                switch (bimodel_type)
                {
                    case BIModelType.Report:
                    case BIModelType.InteractiveReport:
                    case BIModelType.Dashboard:
                    case BIModelType.InteractiveDashboard:
                        // For the four report and dashboard types, Use_UI chooses between a file
                        // already written to disk and an HTTP download.
                        if (bimodel.Use_UI)
                        {
                            fileData = File.ReadAllBytes(bimodel.DownloadedFilePath);
                        }
                        else
                        {
                            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                            httpWebRequest.Method = "GET";
                            httpWebRequest.CookieContainer = cookie;
                            httpWebRequest.Timeout = timeout * 1000;
                            // The response and its stream are disposed when the using blocks end,
                            // after ReadFully has copied all the bytes.
                            using (WebResponse response = await httpWebRequest.GetResponseAsync())
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                fileData = ReadFully(responseStream);
                            }
                        }
                        break;

                    // Screen captures always come from the file on disk, whatever Use_UI is set
                    // to.
                    case BIModelType.ScreenCapture:
                        fileData = File.ReadAllBytes(bimodel.DownloadedFilePath);
                        break;

                    // Any other model type is downloaded over GET in the same way as the non-UI
                    // report path.
                    default:
                        HttpWebRequest defaultRequest = (HttpWebRequest)WebRequest.Create(url);
                        defaultRequest.Method = "GET";
                        defaultRequest.CookieContainer = cookie;
                        defaultRequest.Timeout = timeout * 1000;
                        using (WebResponse response = await defaultRequest.GetResponseAsync())
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            fileData = ReadFully(responseStream);
                        }
                        break;
                }

                return fileData;
            }
            catch (Exception)
            {
                // The bare throw passes the exception on to the awaiting caller with its stack
                // trace intact.
                throw;
            }
        }
    }
}
