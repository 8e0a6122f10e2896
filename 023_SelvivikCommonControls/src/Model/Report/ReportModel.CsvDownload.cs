/*
 * Downloads a report's exported text over HTTP and returns it as UTF-8 bytes cut to a row limit,
 * or null when the reply looks like an HTML or task-response page or any step throws. For
 * BIModelType.WebAPI it POSTs the user name and password, takes an _id token from that reply into
 * the url, then POSTs a final request. Other types send one request with optional cookies. For
 * MicroStrategy pages, unless the export API setting is ReportService, it follows an evt=5005 link
 * with the session id. Results go to Access, BenchmarkResult, Message and BenchmarkEndTime.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Selvivik.Common.Logging;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Diagnostics;
using Microsoft.PowerBI.Api;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase,ITableauEntity,IDisposable
    {
        /// <summary>
        /// Returns the filtered response bytes on success and null on any failure. Instead of
        /// throwing, it sets Access to EStatus.Error and appends to Message, so callers must check
        /// for null and read those properties. Settings come from
        /// ConfigSharedData.Instance.ConfigSettings for each call, so changed values apply on the
        /// next download.
        /// </summary>
        internal byte[] DownloadCsvData(string url, System.Net.CookieContainer cookie, BIModel bimodel, BIModelType bimodel_type = BIModelType.Local)
        {

            // Set once the first examined line of a response looks like markup. After that every
            // later line is skipped, and the method ends in the error branch unless the
            // MicroStrategy follow-up request clears it.
            bool isReportAccess = false;
            // Both timestamps start equal. Only a run that reaches the end of a
            // response-processing block moves BenchmarkEndTime forward; the catch blocks leave it
            // at the start time.
            BenchmarkStartTime = DateTime.Now;
            BenchmarkEndTime = DateTime.Now;
            // ServicePointManager settings are static and apply to every later request in the
            // process, not only to this download. With Expect100Continue off, POST bodies go out
            // at once without waiting for a 100-Continue reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            // Allows up to 48 concurrent connections per host for connections created after this
            // point.
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            // Accepts a server certificate only when the platform reports no SSL policy errors for
            // it.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            // Enables TLS 1.0, 1.1 and 1.2. The non-WebAPI path sets the same value again just
            // before its requests.
            System.Net.ServicePointManager.SecurityProtocol =
                 System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            int maxservicepointidletime = 100;
            // The setting is read in seconds. int.TryParse writes 0 to the out variable when
            // parsing fails, so an unparseable value replaces the initial 100 with 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxservicepointidletime);
            // Converts seconds to the milliseconds that MaxServicePointIdleTime expects; for
            // example, 100 becomes 100000.
            System.Net.ServicePointManager.MaxServicePointIdleTime = maxservicepointidletime * 1000;

           

            // Row limit for the filtered output. The line loops keep a line while the count is at
            // most this value, so a limit of 3 keeps up to 4 non-empty lines.
            int CompareRowsCount = Settings.CompareRowsCount;
            if (CompareRowsCount <= 0)
            {
                // Used only when the per-report setting is zero or negative. If MaxRowsCount does
                // not parse, the limit becomes 0 and just one line is kept.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out CompareRowsCount);
            }
            // Snapshot of the limit taken before the MicroStrategy branch can overwrite
            // CompareRowsCount. The follow-up request filters with this original value.
            int configuredRowsCount = CompareRowsCount;
            // WebAPI models authenticate with a form POST and then send a second POST for the
            // data. All other model types use the single-request path in the else branch.
            if (bimodel_type == BIModelType.WebAPI)
            {
                try
                {
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                    System.Net.HttpWebRequest webrequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                    // A bad NetworkCredentialsType value makes Enum.Parse throw. The error is
                    // logged here and the request goes on without explicit credentials.
                    try
                    {
                        var networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        // The enum values are compared through their string forms. At most one of
                        // the three blocks below matches, and any other value leaves Credentials
                        // unset.
                        NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                        if (networkCredentials.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            webrequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                        }
                        if (networkCredentials.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            webrequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                        if (networkCredentials.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            webrequest.Credentials = new System.Net.NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }
                    // The same user agent, content type, redirect and keep-alive options are
                    // applied again, one by one, to the second WebAPI request below.
                    webrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    webrequest.ContentType = "application/x-www-form-urlencoded";
                    bool allowwebrequestautoredirect = false;
                    // bool.TryParse leaves false on failure, so redirects stay off unless the
                    // setting parses as true.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowwebrequestautoredirect);
                    webrequest.AllowAutoRedirect = allowwebrequestautoredirect;
                    if (allowwebrequestautoredirect)
                    {
                        webrequest.AllowAutoRedirect = allowwebrequestautoredirect;
                        int allowedmaxnoofredirects = 0;
                        // The redirect cap is read only when redirects are on. A missing or
                        // unparseable value gives 0.
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out allowedmaxnoofredirects);
                        webrequest.MaximumAutomaticRedirections = allowedmaxnoofredirects;
                    }
                    bool includekeepalive = false;
                    // Keep-alive is off unless IncludeKeepAlive parses as true. The value is
                    // reused for the second request.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
                    webrequest.KeepAlive = includekeepalive;
                    webrequest.Method = "POST";
                    // The container is built from the passed cookies and bimodel through
                    // DuplicateCookieChecker. It is called again for each request that gets
                    // cookies.
                    webrequest.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    // Settings.TimeOut is in seconds; for example, 30 gives a 30000 ms timeout for
                    // the request.
                    webrequest.Timeout = (Settings.TimeOut) * 1000;

                    // Form body with the user name and password URL-encoded. For example, a user
                    // name "a b" is sent as "a+b".
                    string postdata = "id=" + System.Net.WebUtility.UrlEncode(bimodel.UserName) + "&passwd=" + System.Net.WebUtility.UrlEncode(bimodel.Password);
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(postdata);

                    // ContentLength must equal the UTF-8 byte count written below, not the
                    // character count, or the request body will not match the declared length.
                    webrequest.ContentLength = data.Length;

                    // A failure while writing the body is only logged. GetResponse still runs and
                    // usually throws, which the outer catch turns into a null result.
                    try
                    {
                        using (var stream = webrequest.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }

                    int sleep = 0;
                    // RequestResponseWaitTime is in seconds and blocks the calling thread; "2"
                    // waits 2000 ms, and an unparseable value means no wait.
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out sleep);
                    System.Threading.Thread.Sleep(sleep * 1000);
                    StringBuilder htmlresponse = new StringBuilder("");

                    // GetResponse throws for error status codes and timeouts, which sends control
                    // to the outer catch and a null result.
                    using (System.Net.HttpWebResponse hwr = (System.Net.HttpWebResponse)webrequest.GetResponse())
                    {
                        // Encoding.Default decodes with the system's default code page; the text
                        // is later encoded again as UTF-8.
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(hwr.GetResponseStream(), Encoding.Default))
                        {
                            htmlresponse.Append(sr.ReadToEnd());
                            Logger4Net.Write(LogLevel.Verbose, "Retreived Additional Act As POST-response for cookie : " + htmlresponse.ToString());
                        }
                    }
                    string stringhtmlresponse = htmlresponse.ToString();
                    // Pulls the token that follows the first "_id" in the reply. For a reply
                    // containing "x=1&_id=abc123&y=2", splitting on "_id" gives "=abc123&y=2", and
                    // splitting that on quote, '&' and '=' gives "abc123" as the first token.
                    string[] separatingStrings = { "_id" };
                    var cookies_id = stringhtmlresponse.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                    var _id = string.Empty;
                    // Fewer than two fragments means no "_id" text was found, so _id stays empty
                    // and the url is left unchanged.
                    if (cookies_id.Length > 1)
                    {
                        var cookieitems = cookies_id[1].Split(new char[] { '"', '&', '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (cookieitems.Length > 0)
                        {
                            _id = cookieitems[0];
                        }
                    }
                    if (!string.IsNullOrEmpty(_id))
                    {
                        // Appended with '&', so the url is expected to already carry a query
                        // string.
                        url += "&fromLoadingPage=true&_id=" + _id;
                    }


                    //For Report model quests the session id fetching to wait
                    int waitpublishedreport = 0;
                    // A second configurable pause, in seconds, before the final request is
                    // created; an unparseable value means no wait.
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTimePublishedReport"], out waitpublishedreport);
                    System.Threading.Thread.Sleep(waitpublishedreport * 1000);

                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                    // A new request to the url, which now includes the _id token when one was
                    // found. It gets the same credential selection as the first request.
                    System.Net.HttpWebRequest webrequestwithcookie = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                    try
                    {
                        var networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                        if (networkCredentials.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            webrequestwithcookie.Credentials = System.Net.CredentialCache.DefaultCredentials;

                        }
                        if (networkCredentials.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            webrequestwithcookie.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                        if (networkCredentials.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            webrequestwithcookie.Credentials = new System.Net.NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }


                    webrequestwithcookie.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    webrequestwithcookie.ContentType = "application/x-www-form-urlencoded";

                    // Reuses the redirect and keep-alive flags parsed for the first request
                    // instead of reading them again.
                    webrequestwithcookie.AllowAutoRedirect = allowwebrequestautoredirect;
                    if (allowwebrequestautoredirect)
                    {
                        webrequestwithcookie.AllowAutoRedirect = allowwebrequestautoredirect;
                        int allowedmaxnoofredirects = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out allowedmaxnoofredirects);
                        webrequestwithcookie.MaximumAutomaticRedirections = allowedmaxnoofredirects;
                    }

                    webrequestwithcookie.KeepAlive = includekeepalive;
                    webrequestwithcookie.Method = "POST";
                    webrequestwithcookie.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    webrequestwithcookie.Timeout = (Settings.TimeOut) * 1000;

                    // Fixed form body that marks this POST as the final request; it is logged at
                    // Verbose level below.
                    string getfinaldata = "&fromLoadingPage=true&finalRequest=true";
                    Logger4Net.Write(LogLevel.Verbose, "Requested Url Post Data : " + getfinaldata);
                    byte[] dataafterpost = System.Text.Encoding.UTF8.GetBytes(getfinaldata);

                    webrequestwithcookie.ContentLength = dataafterpost.Length;

                    try
                    {
                        using (var stream = webrequestwithcookie.GetRequestStream())
                        {
                            stream.Write(dataafterpost, 0, dataafterpost.Length);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }

                    // Same RequestResponseWaitTime pause as before the first response.
                    System.Threading.Thread.Sleep(sleep * 1000);

                    byte[] rawData = null;
                    StringBuilder responsedatawrite = new StringBuilder("");
                    StringBuilder responsedata = new StringBuilder("");

                    // From here the WebAPI and other paths filter the reply in the same way, but
                    // this path does not carry the MicroStrategy handling.
                    using (System.Net.WebResponse hwr = webrequestwithcookie.GetResponse())
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(hwr.GetResponseStream(), Encoding.Default))
                        {
                            responsedata.Append(sr.ReadToEnd());
                        }

                        // NUL characters are removed before splitting, so they do not end up in
                        // the returned bytes.
                        string textResponse = responsedata.ToString().Replace("\0", "");
                        // Splits only on Environment.NewLine ("\r\n" on Windows). Text using a
                        // bare "\n" stays one line and counts as a single row.
                        string[] lines = textResponse.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        int rowcountdt = 0;
                        foreach (var line in lines)
                        {
                            // Lines past the row limit, and every line after markup is detected,
                            // are skipped, but the loop still walks to the end of the array.
                            if (rowcountdt <= CompareRowsCount && isReportAccess == false)
                            {
                                // Only the first line is checked for markup, while nothing has
                                // been kept yet. Later lines are never checked.
                                if (rowcountdt == 0)
                                {
                                    // A first line starting with "<!DOCTYPE" or "<taskResponse"
                                    // marks the reply as a page rather than data. For Tableau, any
                                    // line that CheckHtml.ContainsHTML accepts counts too. The
                                    // continue drops that line.
                                    if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse") || (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && CheckHtml.ContainsHTML(line.ToString().Trim())))
                                    {
                                        isReportAccess = true;
                                        continue;
                                    }

                                }

                                // Only non-empty lines add to the count, so the limit counts kept
                                // lines, not raw ones.
                                if (!string.IsNullOrEmpty(line))
                                {
                                    responsedatawrite.AppendLine(line);
                                    rowcountdt++;
                                }
                            }
                        }
                        // Encoded even when the reply is flagged, but in that case the method
                        // returns null below instead of these bytes.
                        rawData = System.Text.Encoding.UTF8.GetBytes(responsedatawrite.ToString());

                    }
                    // CSV logging is kept in its own try, so a logging failure does not change the
                    // download result.
                    try
                    {
                        bool enablecsvlog = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out enablecsvlog);
                        if (enablecsvlog)
                        {
                            Logger4Net.Write(LogLevel.Verbose, responsedatawrite.ToString());
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.Write(LogLevel.Error, "Unable to write csv data to log file");
                        Logger4Net.WriteException(exception);
                    }
                    // Marks the end time for both the pass and the flagged outcome of this path.
                    BenchmarkEndTime = DateTime.Now;
                    // Set to Pass first, then replaced by Error in the block below when the reply
                    // was a page.
                    Access = EStatus.Pass;
                    // A flagged reply means the data export was not returned. The collected text
                    // can be written to the Debug log, the error messages are looked up by code,
                    // and null is returned.
                    if (isReportAccess)
                    {
                        bool enablehtmlwrite = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enablehtmlwrite);
                        if (enablehtmlwrite)
                        {
                            Logger4Net.Write(LogLevel.Debug, responsedatawrite.ToString());
                        }
                        BenchmarkResult = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        Access = EStatus.Error;
                        // Appended with +=, so repeated failures on the same model add to the
                        // existing Message text.
                        Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString();
                        Logger4Net.Write(LogLevel.Verbose,Message);
                        return null;
                    }
                    return rawData;
                }
                catch (Exception exception)
                {
                    // Any exception in the WebAPI path, including HTTP errors, timeouts and a body
                    // that failed to write, ends here with the same error state as a flagged page.
                    Logger4Net.Write(LogLevel.Error, "Exception while downloading csv data");
                    Logger4Net.WriteException(exception);
                    BenchmarkResult = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    Access = EStatus.Error;
                    Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString();
                    return null;
                }

            }
            else
            {
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                // A single request, sent as GET because Method is never set here. Only the
                // MicroStrategy link below can lead to a second request.
                System.Net.HttpWebRequest webrequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                // Same credential selection as the WebAPI path; a parse failure is logged and the
                // request goes on without explicit credentials.
                try
                {
                    var networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                    if (networkCredentials.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        webrequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                    }
                    if (networkCredentials.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        webrequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    }
                    if (networkCredentials.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webrequest.Credentials = new System.Net.NetworkCredential(userName, password, domain);
                    }
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }


                webrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                // Unlike the WebAPI path, no ContentType or body is set, and the timeout is
                // applied before the redirect options.
                webrequest.Timeout = (Settings.TimeOut) * 1000;
                bool allowwebrequestautoredirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowwebrequestautoredirect);
                webrequest.AllowAutoRedirect = allowwebrequestautoredirect;
                if (allowwebrequestautoredirect)
                {
                    webrequest.AllowAutoRedirect = allowwebrequestautoredirect;
                    int allowedmaxnoofredirects = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out allowedmaxnoofredirects);
                    webrequest.MaximumAutomaticRedirections = allowedmaxnoofredirects;
                }
                bool includekeepalive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
                webrequest.KeepAlive = includekeepalive;
                System.Net.ServicePointManager.SecurityProtocol =
                 System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                // Cookies are optional here: with a null container the request is sent without a
                // CookieContainer.
                if (cookie != null)
                {
                    webrequest.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                }

                int sleep = 0;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out sleep);
                // RequestResponseWaitTime seconds, applied before the only GetResponse call in
                // this path.
                System.Threading.Thread.Sleep(sleep * 1000);
                try
                {
                    // The outer try covers both this response and the MicroStrategy follow-up, so
                    // a failure in either returns null with an error state.
                    using (var responseastext = webrequest.GetResponse())
                    {
                        StringBuilder responsedatawrite = new StringBuilder("");
                        StringBuilder responsedata = new StringBuilder("");
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(responseastext.GetResponseStream(), Encoding.Default))
                        {
                            responsedata.Append(sr.ReadToEnd());
                        }
                        string textResponse = responsedata.ToString().Replace("\0", "");
                        string[] lines = textResponse.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);


                        // Same filtering as the WebAPI path, except that a MicroStrategy page on
                        // the first line is kept and not flagged here.
                        int rowcountdt = 0;
                        foreach (var line in lines)
                        {
                            if (rowcountdt <= CompareRowsCount && isReportAccess == false)
                            {
                                if (rowcountdt == 0)
                                {
                                    // For MicroStrategy the Tableau ContainsHTML test does not
                                    // apply, so only the two prefixes can match.
                                    if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse") || (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && CheckHtml.ContainsHTML(line.ToString().Trim())))
                                    {
                                        // Non-MicroStrategy pages are flagged and the first line
                                        // is dropped, as in the WebAPI path.
                                        if (BIModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY)
                                        {
                                            isReportAccess = true;
                                            continue;
                                        }
                                        else
                                        {
                                            // For a MicroStrategy page the limit is raised to
                                            // MaxRowsCount so that more of the HTML is kept for
                                            // the link search below. An unparseable value sets the
                                            // limit to 0, which keeps only this first line.
                                            int htmlwritesize = 0;
                                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out htmlwritesize);
                                            CompareRowsCount = htmlwritesize;
                                        }
                                    }

                                }

                                if (!string.IsNullOrEmpty(line))
                                {
                                    responsedatawrite.AppendLine(line);
                                    rowcountdt++;
                                }
                            }
                        }
                        // The flag is set after the loop from the whole collected text, so a
                        // MicroStrategy page is both kept and marked.
                        if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        { 
                            if (responsedatawrite.ToString().Trim().StartsWith("<!DOCTYPE") || responsedatawrite.ToString().Trim().StartsWith("<taskResponse"))
                            {
                                isReportAccess = true;
                            }
                        }

                        // Default result, returned unless the follow-up request below replaces it
                        // or the reply was flagged.
                        var rawData = System.Text.Encoding.UTF8.GetBytes(responsedatawrite.ToString());
                        var microstrategyapiselect = ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                        // An unknown MicroStrategyApiForExport value makes Enum.Parse throw, which
                        // goes to the outer catch and returns null.
                        MicroApi microApi = (MicroApi)Enum.Parse(typeof(MicroApi), microstrategyapiselect);
                        // With the ReportService setting, the link search is skipped and a flagged
                        // reply goes straight to the error branch.
                        if (microApi.ToString() != MicroApi.ReportService.ToString())
                        {
                            if (isReportAccess)
                            {
                                // Set only when an evt=5005 link is found. Without one the flag
                                // stays set and the method returns null.
                                bool toInclude = false;

                                if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    // Matches each href or src followed by ':' or '=', an optional
                                    // quote, and the shortest text up to a run of quote, '|' or
                                    // '>' characters.
                                    System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(responsedatawrite.ToString(), @"(?:href|src)(:|=)[""|']?(.*?)[""|'|>]+");
                                    foreach (System.Text.RegularExpressions.Match match in matches)
                                    {
                                        // The whole match, including the attribute name and its
                                        // trailing delimiters, which the steps below strip.
                                        string link = match.ToString();
                                        // Removes the attribute name. For example,
                                        // href="mstrWeb?evt=5005&x=1" becomes
                                        // ="mstrWeb?evt=5005&x=1" after Substring(4).
                                        if (link.Trim().ToLower().StartsWith("href"))
                                        {
                                            link = link.Trim().Substring(4, link.Trim().Length - 4);
                                        }
                                        else if (link.Trim().ToLower().StartsWith("src"))
                                        {
                                            link = link.Trim().Substring(3, link.Trim().Length - 3);
                                        }
                                        // Trims ':', then '=', then double quotes, then single
                                        // quotes from both ends. For example,
                                        // ="mstrWeb?evt=5005&x=1" becomes mstrWeb?evt=5005&x=1.
                                        link = link.Trim(new char[] { ':' }).Trim(new char[] { '=' }).Trim(new char[] { '"' }).Trim(new char[] { '\'' });
                                        // The first link that matches is used and the loop breaks.
                                        // The Main.aspx form is tested on the raw match, the
                                        // mstrWeb form on the cleaned link.
                                        if (link.Contains("mstrWeb?evt=5005") || match.Value.Contains("Main.aspx?evt=5005"))
                                        {

                                            // Additional_url is the base only when the connection
                                            // is Selenium and custom credentials are on; in every
                                            // other case bimodel.Url is used.
                                            if (!bimodel.IsSeleniumConnection || !bimodel.UseCustomCredentials)
                                            {
                                                // Keeps the text before the first "mstrWeb" or
                                                // "Main.aspx", so a url ending in
                                                // .../servlet/mstrWeb?x=1 gives the base
                                                // .../servlet/.
                                                url = bimodel.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                            }
                                            else
                                            {
                                                url = bimodel.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                            }

                                            // Which page name is appended depends on bimodel.Url
                                            // (case-insensitive), not on which form the matched
                                            // link used.
                                            if (bimodel.Url.ToLower().Contains("mstrweb"))
                                            {
                                                int pageindex = link.IndexOf("mstrWeb?");
                                                // A link that already contains the page name is cut
                                                // from that point; a bare query string gets
                                                // "mstrWeb?" in front. For example, base
                                                // .../servlet/ plus mstrWeb?evt=5005&x=1 gives
                                                // .../servlet/mstrWeb?evt=5005&x=1.
                                                url += pageindex >= 0 ? link.Substring(pageindex) : "mstrWeb?" + link;
                                            }
                                            else
                                            {
                                                int pageindex = link.IndexOf("Main.aspx?");
                                                url += pageindex >= 0 ? link.Substring(pageindex) : "Main.aspx?" + link;
                                            }
                                            toInclude = true;
                                            break;
                                        }
                                    }
                                }
                                if (toInclude)                                   
                                {
                                    // The session id goes into the query string; the log line
                                    // below masks it as ***.
                                    url += "&usrSmgr=" + bimodel.SessionId;
                                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url.Replace("&usrSmgr=" + bimodel.SessionId, "&usrSmgr=***"));
                                    // The follow-up request uses the same credential selection,
                                    // timeout, cookie, redirect and keep-alive rules as the first
                                    // one.
                                    System.Net.HttpWebRequest webrequestwithcookie = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                                    try
                                    {
                                        var networkofCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                        NetWorkConnectionType networkofCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkofCredentialsType);
                                        if (networkofCredentials.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                        {
                                            webrequestwithcookie.Credentials = System.Net.CredentialCache.DefaultCredentials;

                                        }
                                        if (networkofCredentials.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                        {
                                            webrequestwithcookie.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                        }
                                        if (networkofCredentials.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                        {
                                            var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                            var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                            var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                            webrequestwithcookie.Credentials = new System.Net.NetworkCredential(userName, password, domain);
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        Logger4Net.WriteException(exception);
                                    }

                                    webrequestwithcookie.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                    // A browser-style Accept header. The next line replaces the
                                    // configured user agent with a fixed browser string for this
                                    // request only.
                                    webrequestwithcookie.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                                    webrequestwithcookie.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2272.101 Safari/537.36";
                                    webrequestwithcookie.Timeout = (Settings.TimeOut) * 1000;
                                    System.Net.ServicePointManager.SecurityProtocol =
                                            System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                                    if (cookie != null)
                                    {
                                        webrequestwithcookie.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                                    }
                                    webrequestwithcookie.AllowAutoRedirect = allowwebrequestautoredirect;
                                    if (allowwebrequestautoredirect)
                                    {
                                        webrequestwithcookie.AllowAutoRedirect = allowwebrequestautoredirect;
                                        int allowedmaxnoofredirects = 0;
                                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out allowedmaxnoofredirects);
                                        webrequestwithcookie.MaximumAutomaticRedirections = allowedmaxnoofredirects;
                                    }
                                    webrequestwithcookie.KeepAlive = includekeepalive;

                                    int microrequestresponsewaittime = 0;
                                    // A separate pause for the MicroStrategy follow-up,
                                    // MicroRequestResponseWaitTime seconds; an unparseable value
                                    // means no wait.
                                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroRequestResponseWaitTime"], out microrequestresponsewaittime);
                                    System.Threading.Thread.Sleep((microrequestresponsewaittime) * 1000);
                                    using (var responseastextwithcookie = webrequestwithcookie.GetResponse())
                                    {
                                        // Both buffers are reset so that only the follow-up reply
                                        // is returned or logged.
                                        responsedatawrite = new StringBuilder("");
                                        responsedata = new StringBuilder("");
                                        // Cleared so that a data reply from the follow-up counts
                                        // as success. A page reply sets it again.
                                        isReportAccess = false;
                                        using (System.IO.StreamReader sr = new System.IO.StreamReader(responseastextwithcookie.GetResponseStream(), Encoding.Default))
                                        {
                                            responsedata.Append(sr.ReadToEnd());
                                        }
                                        textResponse = responsedata.ToString().Replace("\0", "");
                                        lines = textResponse.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                                        int rowcount = 0;
                                        foreach (var line in lines)
                                        {
                                            // Filters with configuredRowsCount, the limit from
                                            // before the MaxRowsCount override, and checks only
                                            // the two prefixes, not the Tableau HTML test.
                                            if (rowcount <= configuredRowsCount && isReportAccess == false)
                                            {
                                                if (rowcount == 0)
                                                {
                                                    if (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse"))
                                                    {
                                                        isReportAccess = true;
                                                        continue;
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(line))
                                                {
                                                    responsedatawrite.AppendLine(line);
                                                    rowcount++;
                                                }
                                            }

                                        }

                                        // Replaces the first reply's bytes with the follow-up's
                                        // filtered text.
                                        rawData = System.Text.Encoding.UTF8.GetBytes(responsedatawrite.ToString());
                                    }
                                }
                            }
                        }
                        // Runs for both paths of the non-WebAPI branch and logs whichever text was
                        // kept last.
                        try
                        {
                            bool enablecsvlog = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out enablecsvlog);
                            if (enablecsvlog)
                            {
                                Logger4Net.Write(LogLevel.Verbose, responsedatawrite.ToString());
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.Write(LogLevel.Error, "Unable to write csv data to log file");
                            Logger4Net.WriteException(exception);
                        }
                        BenchmarkEndTime = DateTime.Now;
                        Access = EStatus.Pass;
                        // Still set when the first reply was a page and no evt=5005 link was
                        // followed, or when the follow-up also returned a page.
                        if (isReportAccess)
                        {
                            bool enablehtmlwrite = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enablehtmlwrite);
                            if (enablehtmlwrite)
                            {
                                Logger4Net.Write(LogLevel.Debug, responsedatawrite.ToString());
                            }
                            BenchmarkResult = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                            Access = EStatus.Error;

                            Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString();
                            Logger4Net.Write(LogLevel.Verbose, Message);
                            return null;
                        }
                        return rawData;
                    }
                }
                catch (Exception exception)
                {
                    // Any exception in this path, including HTTP errors, timeouts and unparseable
                    // enum settings, returns null with the same error state as a flagged page.
                    Logger4Net.Write(LogLevel.Error, "Exception while downloading csv data");
                    Logger4Net.WriteException(exception);
                    BenchmarkResult = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    Access = EStatus.Error;
                    Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString();
                    return null;
                }
            }
        }
    }
}
