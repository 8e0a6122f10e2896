/*
 * Fetches report text over HTTP for a performance run, keeps at most a configured number of
 * non-empty lines, and returns them as UTF-8 bytes, or null after setting RunStatus to Error and
 * appending a coded message to Message. The AmazonQuickSightReport model type makes two POSTs. The
 * first sends the model's id and passwd and scrapes a token after "_id" to extend the URL; the
 * second asks for the final data. Every other type makes one GET, and when
 * BISoftware.BUSINESS_OBJECTS returns markup and MicroStrategyApiForExport is not
 * API_VisualInsight, the code follows an evt=5005 link carrying the model's session id and filters
 * that response instead. Both paths change process-wide ServicePointManager settings and read many
 * ConfigSettings entries on every call.
 */
using Selvivik.Entities;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// On success, returns the filtered body and sets RunStatus to EStatus.Found. It returns
        /// null when the first kept line is rejected as markup or when any exception escapes, and
        /// in both cases sets EStatus.Error and appends the message looked up for code 0xBIV229.
        /// EndTime is written only in the outer catch. The bimodel argument supplies form
        /// credentials, session id and fallback URLs, and cookie is passed through
        /// Cookie_Container.DuplicateCookieChecker before each request that uses it.
        /// </summary>
        private byte[] DownloadCsvData(string url, CookieContainer cookie, BIModel bimodel, BIModelType bimodel_type = BIModelType.TableauView)
        {
            try
            {
                // Row cap from the run settings; zero or a negative value means the MaxRowsCount
                // config entry is used instead. The cap is inclusive in the loops below: a cap of
                // 3 keeps up to 4 lines, because a line is appended while the count of kept lines
                // is 0, 1, 2 or 3.
                var MaxRowsCount = Model.Settings.ReportRowsCount;
                if (MaxRowsCount <= 0)
                {
                    // int.TryParse writes 0 on failure, so a non-numeric entry leaves a cap of 0,
                    // which still lets exactly one line through.
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsCount);
                }
                // Set when the first line looks like a page or task response rather than data;
                // once true, the row loops append nothing more and the method ends by returning
                // null.
                var error = false;
                // The ServicePointManager members set here are static, so each call changes them
                // for every HttpWebRequest the process makes afterwards, not only for the requests
                // in this method.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when SslPolicyErrors is None, so
                // a chain or name error makes the request throw and the call ends in the outer
                // catch.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // The 100 never survives: TryParse overwrites it, with 0 when the entry does not
                // parse, and idle connections are then dropped at once. A value of "30" gives
                // 30000 ms.
                int serial = 100;
                int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out serial);
                System.Net.ServicePointManager.MaxServicePointIdleTime = serial * 1000;
                // Model-type switch: AmazonQuickSightReport takes the two-POST exchange, every
                // other type takes the single GET with an optional follow-up.
                if (bimodel_type == BIModelType.AmazonQuickSightReport)
                {
                    Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Info, "Requesting Url : " + url);
                    // First request of the pair; its response is only searched for the view token
                    // and is never returned.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string networkCredentialsType = Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        Common.NetWorkConnectionType connectionType = (Common.NetWorkConnectionType)Enum.Parse(typeof(Common.NetWorkConnectionType), networkCredentialsType);
                        if (connectionType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (connectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (connectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string CustomNetworkCredentialsUserName = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string CustomNetworkCredentialsPassword = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string CustomNetworkCredentialsDomain = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                        }

                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.WriteException(ex);
                    }

                    // User agent comes from WebRequestUserAgent; the content type matches the
                    // form-encoded body written below.
                    request.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    request.ContentType = "application/x-www-form-urlencoded";
                    // Redirect following is off unless WebRequestAutoRedirect parses as true. When
                    // on, MaximumAutomaticRedirections takes WebRequestMaxNoOfRedirects;
                    // HttpWebRequest rejects zero or less with an ArgumentException, so an
                    // unparsable count ends the call in the outer catch.
                    var webrequestautoredirect = false;
                    bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webrequestautoredirect);
                    request.AllowAutoRedirect = webrequestautoredirect;
                    if (webrequestautoredirect)
                    {
                        request.AllowAutoRedirect = webrequestautoredirect;
                        int webrequestmaxnoofredirects = 0;
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webrequestmaxnoofredirects);
                        request.MaximumAutomaticRedirections = webrequestmaxnoofredirects;
                    }
                    // KeepAlive stays false unless IncludeKeepAlive parses as true, in which case
                    // the connection may be reused by the second request.
                    var includeKeepAlive = false;
                    bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                    request.KeepAlive = includeKeepAlive;
                    request.Method = "POST";
                    // The container is rebuilt from cookie and bimodel for each request, so both
                    // POSTs go through DuplicateCookieChecker.
                    request.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    // TimeOut is in seconds; 30 becomes 30000 ms for HttpWebRequest.
                    request.Timeout = Model.Settings.TimeOut * 1000;
                    // Both values are URL-encoded so separators inside them stay data: a password
                    // "a&b=c" is sent as "a%26b%3Dc" and cannot start a new form field.
                    string postData = "id=" + WebUtility.UrlEncode(bimodel.UserName) + "&" + "passwd=" + WebUtility.UrlEncode(bimodel.Password);

                    byte[] send = System.Text.Encoding.UTF8.GetBytes(postData);
                    // ContentLength must equal the bytes written, so it comes from the UTF-8 byte
                    // array, not the string length; "é" counts as 2 bytes.
                    request.ContentLength = send.Length;
                    // A failed write is only logged and execution still reaches GetResponse; any
                    // exception from GetResponse goes to the outer catch.
                    try
                    {
                        using (Stream sendStream = request.GetRequestStream())
                        {
                            sendStream.Write(send, 0, send.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.WriteException(ex);
                    }
                    // Pause in seconds before reading the reply; an unparsable
                    // RequestResponseWaitTime gives 0 and no pause. Thread.Sleep blocks the
                    // calling thread for the whole wait.
                    int requestResponseWaitTime = 0;
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out requestResponseWaitTime);
                    System.Threading.Thread.Sleep(requestResponseWaitTime * 1000);
                    StringBuilder stringBuilder1 = new StringBuilder("");
                    // The first reply is read in full and logged at debug level; a non-success
                    // status makes GetResponse throw, which skips every later step.
                    using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.Default))
                        {
                            stringBuilder1.Append(reader.ReadToEnd());
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, "Retreived Additional Act As POST-response for cookie : " + stringBuilder1.ToString());
                        }
                    }
                    string html = stringBuilder1.ToString();
                    // Token scrape: the text after the first "_id" is cut at the first quote,
                    // ampersand or equals sign. For a body containing href="v?_id=ab12&x=1", the
                    // second piece starts =ab12&x=1", its first non-empty part is ab12, and that
                    // becomes viewid.
                    string[] stringSeparators = new string[] { "_id" };
                    string[] splittedHtml = html.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                    string viewid = string.Empty;
                    // RemoveEmptyEntries drops a leading empty piece, so a body that begins with
                    // "_id" yields only one piece and no token.
                    if (splittedHtml.Length > 1)
                    {
                        string[] innerString = splittedHtml[1].Split(new string[] { "\"", "&", "=" }, StringSplitOptions.RemoveEmptyEntries);
                        if (innerString.Length > 0)
                        {
                            viewid = innerString[0];
                        }
                    }
                    // With no token the URL is used unchanged. The token is appended with '&',
                    // which presumes url already has a query part.
                    if (!string.IsNullOrEmpty(viewid))
                    {
                        url = url + "&fromLoadingPage=true&_id=" + viewid;
                    }

                    // Extra pause, in seconds from RequestResponseWaitTimePublishedReport, before
                    // the second request is built.
                    int requestResponseWaitTimePublishedReport = 0;
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTimePublishedReport"], out requestResponseWaitTimePublishedReport);
                    System.Threading.Thread.Sleep(requestResponseWaitTimePublishedReport * 1000);

                    Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Info, "Requesting Url : " + url);
                    // Second request replaces the first; it reuses the redirect and keep-alive
                    // choices read above, while credentials, user agent and cookies are set again.
                    request = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string networkCredentialsType = Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        Common.NetWorkConnectionType connectionType = (Common.NetWorkConnectionType)Enum.Parse(typeof(Common.NetWorkConnectionType), networkCredentialsType);
                        if (connectionType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (connectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (connectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string CustomNetworkCredentialsUserName = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string CustomNetworkCredentialsPassword = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string CustomNetworkCredentialsDomain = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                        }

                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.WriteException(ex);
                    }

                    request.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.AllowAutoRedirect = webrequestautoredirect;
                    if (webrequestautoredirect)
                    {
                        request.AllowAutoRedirect = webrequestautoredirect;
                        int webrequestmaxnoofredirects = 0;
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webrequestmaxnoofredirects);
                        request.MaximumAutomaticRedirections = webrequestmaxnoofredirects;
                    }
                    request.KeepAlive = includeKeepAlive;
                    request.Method = "POST";
                    request.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    request.Timeout = Model.Settings.TimeOut * 1000;
                    // The body carries only the two flags, starting with '&'; id and passwd are
                    // not resent, so the first exchange reaches this request only through the URL
                    // token and the cookie container.
                    string postData2 = "&" + "fromLoadingPage=true" + "&" + "finalRequest=true";
                    Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, "Requested Url Post Data : " + postData2);
                    byte[] send2 = System.Text.Encoding.UTF8.GetBytes(postData2);
                    request.ContentLength = send2.Length;
                    try
                    {
                        using (Stream sendStream = request.GetRequestStream())
                        {
                            sendStream.Write(send2, 0, send2.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.WriteException(ex);
                    }

                    // Reuses RequestResponseWaitTime, not the published-report wait.
                    System.Threading.Thread.Sleep(requestResponseWaitTime * 1000);

                    // stringBuilder collects the kept lines used for the result and the logs;
                    // httpResponseBuilder holds the raw body.
                    StringBuilder stringBuilder = new StringBuilder("");
                    StringBuilder httpResponseBuilder = new StringBuilder("");
                    byte[] result1 = null;
                    using (WebResponse webResponse = request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.Default))
                        {
                            httpResponseBuilder.Append(reader.ReadToEnd());
                        }
                        // NUL characters are removed first. Splitting on Environment.NewLine
                        // ("\r\n" on Windows) with RemoveEmptyEntries drops blank lines; a body
                        // using bare "\n" line ends stays one line and counts as a single row.
                        string httpResponse = httpResponseBuilder.ToString().Replace("\0", "");
                        stringSeparators = new string[] { System.Environment.NewLine };
                        string[] lines = httpResponse.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                        // irow counts kept lines and gates the cap. With a cap of 2 and lines h,
                        // a, b, c, the lines h, a and b are kept and c is skipped. Only the first
                        // line is tested for markup; if it fails, error becomes true, continue
                        // skips the append, and the remaining lines fall through the gate without
                        // being kept.
                        int irow = 0;
                        foreach (string line in lines)
                        {
                            if (irow <= MaxRowsCount && error == false)
                            {
                                if (irow == 0)
                                {
                                    // A first line is rejected when it begins with "<!DOCTYPE" or
                                    // "<taskResponse", or, for BISoftware.TABLEAU only, when
                                    // CheckHtml.ContainsHTML reports markup in it.
                                    if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse") || (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && Entities.CheckHtml.ContainsHTML(line.ToString().Trim())))
                                    {
                                        error = true;
                                        continue;
                                    }
                                }
                                if (!string.IsNullOrEmpty(line))
                                {
                                    stringBuilder.AppendLine(line);
                                    irow++;
                                }
                            }
                        }
                        // Encoded even when error is set; the bytes are then dropped by the null
                        // return below.
                        result1 = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());
                    }

                    try
                    {
                        // When the CSVLog entry parses as true, the kept text is written to the
                        // debug log; a failure here is logged and does not stop the download.
                        var writeCsvData = false;
                        bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out writeCsvData);
                        if (writeCsvData)
                        {
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, stringBuilder.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Error, "Unable to write csv data to log file");
                        Common.Logging.Logger4Net.WriteException(ex);
                    }
                    // Found is set first and overwritten by Error in the error case, so a caller
                    // sees exactly one of the two after a normal return.
                    RunStatus = EStatus.Found;
                    if (error)
                    {
                        // EnableHtmlWrite controls whether the kept text is copied to the warning
                        // log before the failure is reported.
                        var enableHtmlWrite = false;
                        bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enableHtmlWrite);
                        if (enableHtmlWrite)
                        {
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Warn, stringBuilder.ToString());
                        }

                        RunStatus = EStatus.Error;
                        // The coded message is appended to any earlier text in Message rather than
                        // replacing it.
                        Message += Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                        return null;
                    }
                    return result1;
                }
                else
                {
                    // Non-QuickSight path: one request with HttpWebRequest's default GET method
                    // and no body or ContentType.
                    Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string networkCredentialsType = Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        Common.NetWorkConnectionType connectionType = (Common.NetWorkConnectionType)Enum.Parse(typeof(Common.NetWorkConnectionType), networkCredentialsType);
                        if (connectionType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (connectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (connectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string CustomNetworkCredentialsUserName = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string CustomNetworkCredentialsPassword = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string CustomNetworkCredentialsDomain = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                        }

                    }
                    catch (Exception ex)
                    {
                        Common.Logging.Logger4Net.WriteException(ex);
                    }

                    request.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                    var webrequestautoredirect = false;
                    bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webrequestautoredirect);
                    request.AllowAutoRedirect = webrequestautoredirect;
                    if (webrequestautoredirect)
                    {
                        request.AllowAutoRedirect = webrequestautoredirect;
                        int webrequestmaxnoofredirects = 0;
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webrequestmaxnoofredirects);
                        request.MaximumAutomaticRedirections = webrequestmaxnoofredirects;
                    }
                    var includeKeepAlive = false;
                    bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                    request.KeepAlive = includeKeepAlive;
                    request.Timeout = Model.Settings.TimeOut * 1000;

                    // Cookies are attached only when a container was passed; otherwise no
                    // CookieContainer is set and no cookies are sent.
                    if (cookie != null)
                    {
                        request.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                    }

                    // Same static protocol flags as set at the start, applied again just before
                    // sending.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    // Pause from RequestResponseWaitTime, 0 seconds when it does not parse.
                    int serial1 = 0;
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out serial1);
                    System.Threading.Thread.Sleep(serial1 * 1000);
                    // GetResponse throws WebException on an error status or a timeout, ending the
                    // call in the outer catch.
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        StringBuilder stringBuilder = new StringBuilder("");
                        StringBuilder httpResponseBuilder = new StringBuilder("");
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.Default))
                        {
                            httpResponseBuilder.Append(reader.ReadToEnd());
                        }
                        string httpResponse = httpResponseBuilder.ToString().Replace("\0", "");
                        string[] stringSeparators = new string[] { System.Environment.NewLine };
                        string[] lines = httpResponse.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                        int irow = 0;
                        foreach (string line in lines)
                        {
                            // Same inclusive cap and first-line test as the POST path, except that
                            // BISoftware.BUSINESS_OBJECTS treats a markup first line as content,
                            // because the page is searched for a follow-up link below.
                            if (irow <= MaxRowsCount && error == false)
                            {
                                if (irow == 0)
                                {
                                    if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse") || (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && Entities.CheckHtml.ContainsHTML(line.ToString().Trim())))
                                    {
                                        // For any other software the markup line ends collection,
                                        // as in the POST path.
                                        if (BIModel.BI_Type.softwareType != BISoftware.BUSINESS_OBJECTS)
                                        {
                                            error = true;
                                            continue;
                                        }
                                        else
                                        {
                                            // For BUSINESS_OBJECTS the cap is reloaded from the
                                            // MaxRowsCount config entry, replacing the settings
                                            // value so more of the page is kept for the link
                                            // search; an unparsable entry makes the cap 0 and
                                            // keeps only this first line.
                                            var MaxRowsCount1 = 0;

                                            int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsCount1);
                                            MaxRowsCount = MaxRowsCount1;
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(line))
                                {
                                    stringBuilder.AppendLine(line);
                                    irow++;
                                }
                            }
                        }

                        // After collection, BUSINESS_OBJECTS text that still starts with
                        // "<!DOCTYPE" or "<taskResponse" is marked as an error here, which is what
                        // triggers the link search below.
                        if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            if (stringBuilder.ToString().Trim().StartsWith("<!DOCTYPE") || stringBuilder.ToString().Trim().StartsWith("<taskResponse"))
                            {
                                error = true;
                            }
                        }

                        // Provisional result; the follow-up below replaces it when a link is found
                        // and its response is read.
                        var result = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());
                        // Enum.Parse throws when MicroStrategyApiForExport names no
                        // Common.MicroApi member, sending even a good download to the outer catch
                        // and a null return. The follow-up is attempted only when the setting is
                        // anything other than API_VisualInsight.
                        var microApiType = Common.ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                        Common.MicroApi microStrategyApi = (Common.MicroApi)Enum.Parse(typeof(Common.MicroApi), microApiType);
                        if (microStrategyApi.ToString() != Common.MicroApi.API_VisualInsight.ToString())
                        {
                            if (error)
                            {
                                var isIntialSessionEstablished = false;
                                // Only BUSINESS_OBJECTS errors get the follow-up; errors for other
                                // software fall straight through to the null return.
                                if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    {
                                        // The pattern matches href or src, then ':' or '=', an
                                        // optional quote, and lazily captures up to the first run
                                        // of quote, apostrophe, '|' or '>'; inside the verbatim
                                        // string "" is one quote and '|' is literal in a character
                                        // class. For href="mstrWeb?evt=5005&k=v" the whole
                                        // attribute, with its closing quote, is the match.
                                        System.Text.RegularExpressions.MatchCollection links = System.Text.RegularExpressions.Regex.Matches(stringBuilder.ToString(), @"(?:href|src)(:|=)[""|']?(.*?)[""|'|>]+");
                                        foreach (System.Text.RegularExpressions.Match link in links)
                                        {
                                            var anchor = link.Value;
                                            // The attribute name is cut off, then leading and
                                            // trailing ':', '=', quote and apostrophe are trimmed
                                            // in that order; the example match becomes
                                            // mstrWeb?evt=5005&k=v.
                                            if (anchor.Trim().ToLower().StartsWith("href"))
                                            {
                                                anchor = anchor.Trim().Substring(4, anchor.Trim().Length - 4);
                                            }
                                            else if (anchor.Trim().ToLower().StartsWith("src"))
                                            {
                                                anchor = anchor.Trim().Substring(3, anchor.Trim().Length - 3);
                                            }
                                            anchor = anchor.Trim().Trim(':').Trim('=').Trim('"').Trim('\'');
                                            // The first link whose stripped value has
                                            // mstrWeb?evt=5005, or whose raw match has
                                            // Main.aspx?evt=5005, wins; break stops the scan
                                            // there.
                                            if (anchor.Contains("mstrWeb?evt=5005") || link.Value.Contains("Main.aspx?evt=5005"))
                                            {
                                                // The base is the part of bimodel.Url before the
                                                // first "mstrWeb" or "Main.aspx", or of
                                                // Additional_url when IsSeleniumConnection and
                                                // UseCustomCredentials are both true. For
                                                // "srv/app/Main.aspx?evt=1" the base is "srv/app/".
                                                if (!bimodel.IsSeleniumConnection || !bimodel.UseCustomCredentials)
                                                {
                                                    url = bimodel.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                                }
                                                else
                                                {
                                                    url = bimodel.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                                }

                                                // The page name appended depends on bimodel.Url,
                                                // checked case-insensitively, even when the base
                                                // came from Additional_url; the stripped link then
                                                // follows a '?'.
                                                if (bimodel.Url.ToLower().Contains("mstrweb"))
                                                {
                                                    url = url + "mstrWeb";
                                                    url = url + "?" + anchor;
                                                }
                                                else
                                                {
                                                    url = url + "Main.aspx";
                                                    url = url + "?" + anchor;
                                                }
                                                isIntialSessionEstablished = true;
                                                break;
                                            }
                                        }
                                        if (isIntialSessionEstablished)
                                        {
                                            // The log line shows asterisks in place of the session
                                            // id; the real bimodel.SessionId goes only into the
                                            // request URL.
                                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Info, "Requesting Url : " + url + "&usrSmgr=***");
                                            url = url + "&usrSmgr=" + bimodel.SessionId;
                                            // The follow-up request gets the same credential
                                            // selection as the others; a parse failure is logged
                                            // and it goes on without credentials.
                                            var request1 = (HttpWebRequest)WebRequest.Create(url);
                                            try
                                            {
                                                string networkCredentialsType = Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                                Common.NetWorkConnectionType connectionType = (Common.NetWorkConnectionType)Enum.Parse(typeof(Common.NetWorkConnectionType), networkCredentialsType);
                                                if (connectionType.ToString() == "DefaultCredentials")
                                                {
                                                    request1.Credentials = CredentialCache.DefaultCredentials;
                                                }
                                                if (connectionType.ToString() == "DefaultNetworkCredentials")
                                                {
                                                    request1.Credentials = CredentialCache.DefaultNetworkCredentials;
                                                }
                                                if (connectionType.ToString() == "CustomNetworkCredentials")
                                                {
                                                    string CustomNetworkCredentialsUserName = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                    string CustomNetworkCredentialsPassword = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                    string CustomNetworkCredentialsDomain = Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                    request1.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                Common.Logging.Logger4Net.WriteException(ex);
                                            }
                                            // The fixed user agent assigned two lines later
                                            // replaces the configured one for this request.
                                            request1.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                            request1.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                                            request1.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2272.101 Safari/537.36";
                                            request1.Timeout = Model.Settings.TimeOut * 1000;

                                            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                                            if (cookie != null)
                                            {
                                                request1.CookieContainer = Cookie_Container.DuplicateCookieChecker(cookie, bimodel);
                                            }

                                            // Redirect and keep-alive values are those read for
                                            // the GET above; the redirect count is parsed again.
                                            request1.AllowAutoRedirect = webrequestautoredirect;
                                            if (webrequestautoredirect)
                                            {
                                                request1.AllowAutoRedirect = webrequestautoredirect;
                                                int webrequestmaxnoofredirects = 0;
                                                int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webrequestmaxnoofredirects);
                                                request1.MaximumAutomaticRedirections = webrequestmaxnoofredirects;
                                            }
                                            request1.KeepAlive = includeKeepAlive;

                                            // Own pause, in seconds from
                                            // MicroRequestResponseWaitTime, before the follow-up
                                            // is sent.
                                            int microRequestResponseWaitTime = 0;
                                            int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MicroRequestResponseWaitTime"], out microRequestResponseWaitTime);
                                            System.Threading.Thread.Sleep(microRequestResponseWaitTime * 1000);
                                            using (HttpWebResponse response1 = (HttpWebResponse)request1.GetResponse())
                                            {
                                                // The builder and error flag are reset so the
                                                // follow-up response is judged on its own. Its first
                                                // line is rejected only for "<!DOCTYPE" or
                                                // "<taskResponse", with no ContainsHTML check and no
                                                // BUSINESS_OBJECTS exemption. The cap is whatever
                                                // MaxRowsCount holds now, which on this path is the
                                                // value reloaded from config.
                                                stringBuilder = new StringBuilder("");
                                                StringBuilder httpResponseBuilder1 = new StringBuilder("");
                                                error = false;
                                                using (StreamReader reader = new StreamReader(response1.GetResponseStream(), System.Text.Encoding.Default))
                                                {
                                                    httpResponseBuilder1.Append(reader.ReadToEnd());
                                                }
                                                string httpResponse1 = httpResponseBuilder1.ToString().Replace("\0", "");
                                                stringSeparators = new string[] { System.Environment.NewLine };
                                                string[] lines1 = httpResponse1.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                                int irow2 = 0;
                                                foreach (string line in lines1)
                                                {
                                                    if (irow2 <= MaxRowsCount && error == false)
                                                    {
                                                        if (irow2 == 0)
                                                        {
                                                            if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse"))
                                                            {
                                                                error = true;
                                                                continue;
                                                            }
                                                        }
                                                        if (!string.IsNullOrEmpty(line))
                                                        {
                                                            stringBuilder.AppendLine(line);
                                                            irow2++;
                                                        }
                                                    }
                                                }
                                                // Replaces the provisional result; if the follow-up
                                                // request throws, the outer catch returns null
                                                // instead.
                                                result = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        // Logs whichever text is current: the follow-up response when one was
                        // read, otherwise the first response.
                        try
                        {
                            var writeCsvData = false;
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out writeCsvData);
                            if (writeCsvData)
                            {
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, stringBuilder.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Error, "Unable to write csv data to log file");
                            Common.Logging.Logger4Net.WriteException(ex);
                        }
                        // Same outcome handling as the POST path: Found, or Error with the coded
                        // message and a null return.
                        RunStatus = EStatus.Found;
                        if (error)
                        {
                            var enableHtmlWrite = false;
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enableHtmlWrite);
                            if (enableHtmlWrite)
                            {
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Warn, stringBuilder.ToString());
                            }
                            RunStatus = EStatus.Error;
                            Message += Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                            return null;
                        }
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled inside ends up here, including a WebException from
                // GetResponse for a failed status or timeout. It is logged, RunStatus becomes
                // Error, and Message gains the coded text followed by the exception message.
                // EndTime is stamped only on this path.
                Common.Logging.Logger4Net.WriteException(ex);
                RunStatus = EStatus.Error;
                Message += Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                Message += ex.Message;
                EndTime = DateTime.Now;
            }
            // Reached only after the outer catch, since both branches return from inside the try.
            return null;
        }
        /// <summary>
        /// The getter turns a null backing value into string.Empty and stores it, so readers never
        /// get null. The setter stores whatever it is given, including null, and raises change
        /// notification for RunUser.
        /// </summary>
        public string RunUser
        {
            get
            {
                if (string.IsNullOrEmpty(_runUser))
                {
                    _runUser = string.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }

        #region UI Properties

        /// <summary>
        /// Initial UI state for a new instance: selected is true and the result text is "View".
        /// </summary>
        private bool _isSelected = true;
        private string _result = "View";
        #endregion UI Properties

    }
}
