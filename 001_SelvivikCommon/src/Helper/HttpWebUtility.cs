/*
 * Builds, masks and parses query strings and sends HTTP requests whose connection settings come
 * from ConfigSharedData. ReplaceQueryStringParam blanks password-like parameters so that
 * ReadWebPage and RaiseHttpRequest can log the URL they request. ParseUrl turns a query string
 * into a KeyValCollection, and ConstructQueryString joins a KeyVal list back into one. ReadWebPage
 * and RaiseHttpRequest both change the process-wide ServicePointManager settings, then give a
 * fresh HttpWebRequest the same configured credentials, user agent, redirect and keep-alive
 * options. ReadWebPage returns the body as text and swallows errors, while RaiseHttpRequest hands
 * the open response to the caller and lets errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;
using Selvivik.Common.Logging;
using System.Web;

namespace Selvivik.Common.Helper
{
    public class HttpWebUtility
    {
        private static RemoteCertificateValidationCallback _cb;
        private static RemoteCertificateValidationCallback _prevCb;

        public static String ReplaceQueryStringParam(string currentPageUrl)
        {
            try
            {
                var baseUrl = currentPageUrl.IndexOf('?') >= 0 ? currentPageUrl.Substring(0, currentPageUrl.IndexOf('?')) : currentPageUrl;
                var queryFrmUrl = currentPageUrl.IndexOf('?') >= 0 ? currentPageUrl.Substring(currentPageUrl.IndexOf('?')) : null;

                // ParseQueryString drops a leading '?', and the collection's ToString re-encodes
                // the pairs when the URL is rebuilt below.
                var queryString = queryFrmUrl != null ? HttpUtility.ParseQueryString(queryFrmUrl) : HttpUtility.ParseQueryString(string.Empty);
                var lstQryParams = new string[] { "NQPassword", "passwd", "CAMPassword", "pwd" };

                foreach (var item in lstQryParams)
                {
                    if (queryString[item] != null)
                    {
                        // The key is kept with an empty value so the masked URL still shows which
                        // parameters were sent.
                        queryString[item] = "";
                    }
                }
                return string.Format("{0}?{1}", baseUrl, queryString);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return currentPageUrl;
        }

        /// <summary>
        /// Treats the whole string as a query. With isUrl, the value of the first entry is stored
        /// under "Url"; when the first '&amp;'-separated segment has no '=', that value is the
        /// segment's text. Every other named parameter except _SCID (any case) is added with its
        /// key and value trimmed; the key is URL-encoded and the value stays decoded. For example
        /// "rpt.aspx&amp;a= 1 &amp;_scid=9" gives Url=rpt.aspx and a=1. Null or empty input yields
        /// an empty collection.
        /// </summary>
        public static KeyValCollection ParseUrl(string url, bool isUrl = true)
        {
            var keyvalCollection = new KeyValCollection();

            if(!string.IsNullOrEmpty(url))
            { 
                var queryCollection = HttpUtility.ParseQueryString(url);

                if (isUrl)
                {
                    keyvalCollection.Add(new KeyVal() { Key = "Url", Value = queryCollection[0] });
                }

                foreach (var key in queryCollection)
                {
                    // A segment without '=' has a null key and is skipped here, so its text
                    // appears only as the Url entry.
                    if (key != null && !string.IsNullOrEmpty(key.ToString()))
                    {
                        string value = string.Empty;
                        string newKey = string.Empty;

                        if (key.ToString().ToUpper() != "_SCID")
                        {
                            // Iterating the collection yields distinct keys, and a repeated key's
                            // lookup returns its values joined by commas, e.g. "a=1&a=2" gives
                            // "1,2".
                            value = queryCollection[key.ToString()];
                            newKey = key.ToString();

                            if (!string.IsNullOrEmpty(value))
                            {
                                value = value.Trim();
                            }
                            if (!string.IsNullOrEmpty(newKey))
                            {
                                newKey = newKey.Trim();
                            }
                            keyvalCollection.Add(new KeyVal() { Key = HttpUtility.UrlEncode(newKey.ToString()), Value = value });
                        }
                    }
                }
            }

            return keyvalCollection;
        }

        /// <summary>
        /// Joins entries as key=value with '&amp;', e.g. [a:"x y", b:"1"] gives "a=x%20y&amp;b=1".
        /// Keys are written as given, since ParseUrl already encoded them, and entries with a null
        /// or empty key are left out. Values are escaped with Uri.EscapeDataString, which throws on
        /// a null value. An empty list gives an empty string.
        /// </summary>
        public static string ConstructQueryString(List<KeyVal> parameters)
        {
            List<string> items = new List<string>();
            foreach (KeyVal keyVal in parameters)
            {
                if (!string.IsNullOrEmpty(keyVal.Key))
                {
                    items.Add(String.Concat(keyVal.Key, "=", Uri.EscapeDataString(keyVal.Value)));
                }
            }

            return string.Join("&", items.ToArray());
        }

        /// <summary>
        /// Downloads the body at url and decodes it as UTF-8. Any failure, including a non-success
        /// status that GetResponse raises as WebException, is logged and the text read so far is
        /// returned, so an empty string can mean either an empty page or an error.
        /// </summary>
        public static String ReadWebPage(String url)
        {
            StringBuilder sb = new StringBuilder("");
            // These ServicePointManager settings are process-wide and apply to every later
            // request, not only this one; certificates are accepted only when the SSL policy
            // reports no errors.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            int maxServicePointIdleTime = 100;
            // The setting is in seconds, so "30" gives 30000 ms. If it does not parse, TryParse
            // writes 0 into the variable, replacing the default of 100.
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

            try
            {
                byte[] data = new byte[1024 * 8];

                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + ReplaceQueryStringParam(url));
                var webrequest = (HttpWebRequest)HttpWebRequest.Create(url);

                try
                {
                    string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    // Enum.Parse throws on a name that is not a NetWorkConnectionType member; the
                    // inner catch logs it and the request goes on without credentials being set.
                    NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);

                    if (type.ToString() == "DefaultCredentials")
                    {
                        webrequest.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (type.ToString() == "DefaultNetworkCredentials")
                    {
                        webrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if(type.ToString() == "CustomNetworkCredentials")
                    {
                        string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domainval = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webrequest.Credentials = new NetworkCredential(username, password, domainval);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                
                webrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                bool autoRedirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                webrequest.AllowAutoRedirect = autoRedirect;
                // The redirect limit is read only when redirects are on. HttpWebRequest rejects a
                // limit of zero or less with ArgumentException, which the outer catch logs.
                if (autoRedirect)
                {
                    webrequest.AllowAutoRedirect = autoRedirect;
                    int maxRedirects = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                    webrequest.MaximumAutomaticRedirections =  maxRedirects;
                }
                bool keepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                webrequest.KeepAlive = keepAlive;

                using (var webresponse = (HttpWebResponse)webrequest.GetResponse())
                using (Stream stream = webresponse.GetResponseStream())
                {
                // The Decoder keeps the bytes of a UTF-8 character that is split across two 8 KB
                // reads and completes it on the next call. The char buffer is sized by
                // GetMaxCharCount so that one full read always fits.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(data.Length)];
                
                String strContent = null;
                int count = 0;
                
                do
                {
                    // Read returns 0 only at the end of the stream, which ends the loop; shorter
                    // reads are decoded using their real count.
                    count = stream.Read(data, 0, data.Length);
                    if (count != 0)
                    {
                        int charCount = decoder.GetChars(data, 0, count, chars, 0);
                        strContent = new String(chars, 0, charCount);
                        sb.Append(strContent);
                    }
                } while (count > 0);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Applies the same process-wide connection settings as the start of ReadWebPage.
        /// RaiseHttpRequest calls it before every request, so each request re-applies these values
        /// over any set elsewhere.
        /// </summary>
        public static void Set_ServicePointManagerParams()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            int maxServicePointIdleTime = 100;
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
        }
        /// <summary>
        /// Sends one request and returns the HttpWebResponse as object; the caller casts it and
        /// owns the open response, which must be disposed. A blank or whitespace URL returns null,
        /// and every exception, including WebException for error status codes, reaches the caller.
        /// </summary>
        public static object RaiseHttpRequest(string requestUrl, string requestMethod, string acceptHeader, int requestTimeOut, string userAgentHeader, WebHeaderCollection headers, CookieContainer cookieContainer, string contenttype = "")
        {
            HttpWebResponse webresponse;

            try
            {
                if (requestUrl.Trim().Equals(string.Empty))
                {
                    return null;
                }

                Set_ServicePointManagerParams();
                
                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + ReplaceQueryStringParam(requestUrl));
                var webrequest = (HttpWebRequest)HttpWebRequest.Create(requestUrl);
                try
                {
                    string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);

                    if (type.ToString() == "DefaultCredentials")
                    {
                        webrequest.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if(type.ToString() == "DefaultNetworkCredentials")
                    {
                        webrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if(type.ToString() == "CustomNetworkCredentials")
                    {
                        string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domainval = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webrequest.Credentials = new NetworkCredential(username, password, domainval);
                    }
                }
                catch(Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // This configured agent is replaced by userAgentHeader further down.
                webrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                bool autoRedirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                webrequest.AllowAutoRedirect = autoRedirect;
                if (autoRedirect)
                {
                    webrequest.AllowAutoRedirect = autoRedirect;
                    int maxRedirects = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxRedirects);
                    webrequest.MaximumAutomaticRedirections = maxRedirects;
                }
                bool keepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                webrequest.KeepAlive = keepAlive;

                webrequest.Method = requestMethod;
                // Assigning Headers replaces the request's header collection, so Accept,
                // ContentType and UserAgent are set after it to keep them.
                webrequest.Headers = headers;
                if (!string.IsNullOrEmpty(contenttype))
                {
                    webrequest.ContentType = contenttype;
                }
                webrequest.Accept = acceptHeader;
                // requestTimeOut is in seconds: 30 becomes 30000 ms.
                webrequest.Timeout = requestTimeOut * 1000;
                webrequest.UserAgent = userAgentHeader;
                if (!string.IsNullOrEmpty(contenttype))
                {
                    // Accept-Encoding is added only when a content type was passed.
                    webrequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
                }
                if (cookieContainer != null)
                {
                    webrequest.CookieContainer = cookieContainer;
                }
                webresponse = (HttpWebResponse)webrequest.GetResponse();                
            }
            catch (Exception)
            {
                throw;
            }
            return webresponse;
        }
    }
}
