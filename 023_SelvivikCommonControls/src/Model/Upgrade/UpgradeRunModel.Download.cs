/*
 * Downloads one run's data over HTTP and records the outcome on the given RunModel.
 * BIModelType.Report does a form-login POST, pulls an "_id" token out of the reply, then makes a
 * second POST for the data. Every other type makes a single GET. For these, when the export API
 * setting is not V1 and the reply is a document rather than data, the code looks in the reply for
 * a link carrying "evt=5005" and follows it with the session id. Each reply has its NUL characters
 * removed, is split into lines and is cut near a row limit; a reply whose first line looks like a
 * document marks the run as Error, otherwise its lines become Data as UTF-8 bytes. Process-wide
 * ServicePointManager settings are changed first, and Duration is computed in the finally block
 * whatever happens.
 */
using System;
using System.ComponentModel.Composition;
using System.Dynamic;
using System.IO;
using System.Text;
using System.Threading;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using System.Net;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Linq;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Fills StartTime, EndTime, Status, Error, Data and Duration on runModel and throws
        /// nothing outward, because the outer try catches every exception. bimodel supplies the
        /// login fields, session id and base URLs, and is passed with cookie to
        /// DuplicateCookieChecker to get each request's cookie container. bimodel_type defaults to
        /// BI_TASK; only BIModelType.Report takes the two-POST path.
        /// </summary>
        private void DownloadData(string url, RunModel runModel, CookieContainer cookie, BIModel bimodel, BIModelType bimodel_type = BIModelType.BI_TASK)
        {
            try
            {
                // The row limit is Settings.CompareRowsCount when positive, else the MaxRowsCount
                // setting, which becomes 0 if it does not parse. Lines are kept while counter <=
                // maxRowsCount, so a limit of 2 keeps up to three lines (counter 0, 1 and 2).
                int maxRowsCount = Settings.CompareRowsCount;
                if (maxRowsCount <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                }
                // Becomes true when the first line of a reply looks like a page or task response
                // instead of data. From then on the parse loops append nothing more and the run
                // ends as Error.
                Boolean htmlDoc = false;
                // Both times start at now so Duration in finally always has two values to
                // subtract; each exit path overwrites EndTime.
                runModel.StartTime = DateTime.Now;
                runModel.EndTime = DateTime.Now;
                // These ServicePointManager statics are process-wide and apply to every later
                // HttpWebRequest, not just the ones built here. With Expect100Continue off, POST
                // bodies are sent without waiting for a 100-Continue reply.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The server certificate is accepted only when SslPolicyErrors is None; this
                // replaces any callback set elsewhere in the process.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                });
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;

                // The setting is in seconds and is multiplied to milliseconds, e.g. 100 gives
                // 100000. TryParse writes 0 when parsing fails, so the initial 100 does not
                // survive an unparsable value.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                // Report path: a login POST, a token read from its reply, then a data POST to the
                // extended url.
                if (bimodel_type == BIModelType.Report)
                {

                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                    try
                    {
                        // NetworkCredentialsType is parsed into NetWorkConnectionType and its name
                        // is matched against three values. An unknown name makes Enum.Parse throw;
                        // the catch below logs it and the request goes on with no Credentials set.
                        string netWorkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkCredentialsType);
                        if (type.ToString() == "DefaultCredentials")
                        {
                            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (type.ToString() == "DefaultNetworkCredentials")
                        {
                            httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (type.ToString() == "CustomNetworkCredentials")
                        {
                            string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            httpWebRequest.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }
                    httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                    // Declares the body as a form, matching the id/passwd body built below.
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    Boolean auRedirect = false;
                    // An unparsable WebRequestAutoRedirect value leaves auRedirect false, which
                    // turns redirects off.
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out auRedirect);
                    httpWebRequest.AllowAutoRedirect = auRedirect;
                    if (auRedirect)
                    {
                        httpWebRequest.AllowAutoRedirect = auRedirect;
                        int maxNoOfRedirects = 0;
                        // HttpWebRequest rejects a MaximumAutomaticRedirections of 0 or less with
                        // ArgumentException. An unparsable setting yields 0, and the outer catch
                        // then records the run as Error.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                        httpWebRequest.MaximumAutomaticRedirections = maxNoOfRedirects;
                    }
                    Boolean inculdeKeepAlive = false;
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out inculdeKeepAlive);

                    httpWebRequest.KeepAlive = inculdeKeepAlive;
                    httpWebRequest.Method = "POST";

                    // Unlike the GET path, this calls DuplicateCookieChecker even when cookie is
                    // null.
                    httpWebRequest.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    // Settings.TimeOut is in seconds, e.g. 30 gives a 30000 ms timeout.
                    httpWebRequest.Timeout = Settings.TimeOut * 1000;

                    // Both values are URL-encoded so an '&' or '=' inside a user name or password
                    // cannot split the form fields.
                    string loginData = "id=" + WebUtility.UrlEncode(bimodel.UserName) + "&passwd=" + WebUtility.UrlEncode(bimodel.Password);
                    byte[] requestBytes = Encoding.UTF8.GetBytes(loginData);
                    // ContentLength must be the UTF-8 byte count, not the string length, and must
                    // be set before GetRequestStream is called.
                    httpWebRequest.ContentLength = requestBytes.Length;
                    // A failed write is only logged here. GetResponse below then fails, and the
                    // outer catch records Error.
                    try
                    {
                        using (Stream requestWriter = httpWebRequest.GetRequestStream())
                        {
                            requestWriter.Write(requestBytes, 0, requestBytes.Length);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }

                    int requestResponseWaitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out requestResponseWaitTime);
                    // Waits RequestResponseWaitTime seconds before reading the reply; 0 or an
                    // unparsable value means no wait.
                    Thread.Sleep(requestResponseWaitTime * 1000);
                    StringBuilder sb = new StringBuilder("");

                    // GetResponse throws WebException on a timeout or an error status. Nothing
                    // catches it here, so it reaches the outer catch.
                    using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                        {
                            sb.Append(reader.ReadToEnd());
                            Logger4Net.Write(LogLevel.Debug, "Retreived Additional Act As POST-response for cookie : " + sb.ToString());
                        }
                    }

                    // Takes the text after the first "_id" and cuts it at the first quote, '&' or
                    // '='. Example: "x_id=abc&y" splits into "x" and "=abc&y", the second part
                    // gives "abc" and "y", and id becomes "abc".
                    string rawData = sb.ToString();
                    string[] splitter = { "_id" };
                    var rows = rawData.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);
                    string id = string.Empty;
                    if (rows.Length > 1)
                    {
                        var records = rows[1];
                        var test = records.Split(new[] { "\"", "&", "=" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (test.Length > 0)
                        {
                            id = test[0];
                        }
                    }
                    // The token is appended with '&', so it extends a query string url already
                    // carries; when no token is found url is left unchanged.
                    if (!string.IsNullOrEmpty(id))
                    {
                        url = url + "&fromLoadingPage=true&_id=" + id;
                    }

                    // A second, separate pause from RequestResponseWaitTimePublishedReport, taken
                    // before the data request is created.
                    int publishedReportWaitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTimePublishedReport"], out publishedReportWaitTime);
                    Thread.Sleep(publishedReportWaitTime * 1000);


                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    // The data request is set up like the login request and reuses the auRedirect
                    // and inculdeKeepAlive values parsed above.
                    HttpWebRequest httpWebRequest1 = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string netWorkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkCredentialsType);
                        if (type.ToString() == "DefaultCredentials")
                        {
                            httpWebRequest1.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (type.ToString() == "DefaultNetworkCredentials")
                        {
                            httpWebRequest1.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (type.ToString() == "CustomNetworkCredentials")
                        {
                            string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            httpWebRequest1.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }

                    httpWebRequest1.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    httpWebRequest1.ContentType = "application/x-www-form-urlencoded";
                    httpWebRequest1.AllowAutoRedirect = auRedirect;
                    if (auRedirect)
                    {
                        httpWebRequest1.AllowAutoRedirect = auRedirect;
                        int maxNoOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                        httpWebRequest1.MaximumAutomaticRedirections = maxNoOfRedirects;
                    }


                    httpWebRequest1.KeepAlive = inculdeKeepAlive;

                    httpWebRequest1.Method = "POST";
                    httpWebRequest1.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    httpWebRequest1.Timeout = Settings.TimeOut * 1000;
                    // The token travels in the url; the body carries only these fixed flags.
                    string postData1 = "&fromLoadingPage=true&finalRequest=true";
                    Logger4Net.Write(LogLevel.Debug, "Requested Url Post Data : " + postData1);
                    byte[] requestBytes1 = Encoding.UTF8.GetBytes(postData1);
                    httpWebRequest1.ContentLength = requestBytes1.Length;
                    try
                    {
                        using (Stream requestWriter1 = httpWebRequest1.GetRequestStream())
                        {
                            requestWriter1.Write(requestBytes1, 0, requestBytes1.Length);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }

                    // Reuses the RequestResponseWaitTime pause from the login request.
                    Thread.Sleep(requestResponseWaitTime * 1000);

                    StringBuilder responseData = new StringBuilder("");

                    StringBuilder transfer = new StringBuilder("");
                    using (WebResponse response1 = httpWebRequest1.GetResponse())
                    {
                        using (StreamReader reader1 = new StreamReader(response1.GetResponseStream(), Encoding.Default))
                        {
                            transfer.Append(reader1.ReadToEnd());
                        }
                        // NUL characters are removed before splitting on Environment.NewLine, and
                        // empty entries are dropped.
                        string datass = transfer.ToString().Replace("\0", "");
                        String[] results = datass.Split(new string[] { Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
                        int counter = 0;
                        foreach (string resultdata in results)
                        {
                            // The loop visits every line but appends only while under the row
                            // limit and before a document is detected; later lines are passed
                            // over, not read into responseData.
                            if (counter <= maxRowsCount && !htmlDoc)
                            {
                                if (counter == 0)
                                {
                                    // Only the first line is tested: a DOCTYPE or taskResponse
                                    // start, or for msreports any HTML that CheckHtml.ContainsHTML
                                    // finds, marks the reply as a document and the line is
                                    // skipped.
                                    if (resultdata.Trim().StartsWith("<!DOCTYPE") || resultdata.Trim().StartsWith("<taskResponse") || ((this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.msreports) && CheckHtml.ContainsHTML(resultdata.ToString().Trim())))
                                    {
                                        htmlDoc = true;
                                        continue;
                                    }
                                }
                                // Whitespace-only lines pass this check, so they are kept and
                                // counted as rows.
                                if (!string.IsNullOrEmpty(resultdata))
                                {
                                    responseData.AppendLine(resultdata);
                                    counter++;
                                }
                            }
                        }

                    }
                    // The reply was read with Encoding.Default and is re-encoded here as UTF-8.
                    // Each kept line ends with Environment.NewLine from AppendLine.
                    byte[] bytes = Encoding.UTF8.GetBytes(responseData.ToString());
                    try
                    {
                        // When CSVLog is true the kept text is logged at Debug. A failure here
                        // only logs a warning and leaves the run's status as it is.
                        bool CSVLogEnable = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out CSVLogEnable);
                        if (CSVLogEnable)
                        {
                            Logger4Net.Write(LogLevel.Debug, responseData.ToString());
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.Write(LogLevel.Warn, "Unable to write csv data to log file");
                        Logger4Net.WriteException(e1);
                    }

                    runModel.EndTime = DateTime.Now;
                    // Pass is set first and overwritten below when a document was detected.
                    runModel.Status = EStatus.Pass;
                    if (htmlDoc)
                    {
                        Boolean failResponseData = false;
                        // EnableHtmlWrite controls whether the kept text of a rejected reply is
                        // logged at Error level.
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out failResponseData);
                        if (failResponseData)
                        {
                            Logger4Net.Write(LogLevel.Error, responseData.ToString());
                        }
                        runModel.Status = EStatus.Error;
                        // The message comes from ErrorMessageCodeCollection by code; the outer
                        // catch uses the same code and appends the exception message.
                        runModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                        runModel.Data = null;
                    }
                    else
                    {
                        // Data is set only on success; every Error path sets it to null.
                        runModel.Data = bytes; 
                    }
                }
                else
                {
                    // Non-report path: a GET with no body or ContentType, since Method is never
                    // set.
                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                    try
                    {
                        string netWorkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkCredentialsType);
                        if (type.ToString() == "DefaultCredentials")
                        {
                            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (type.ToString() == "DefaultNetworkCredentials")
                        {
                            httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (type.ToString() == "CustomNetworkCredentials")
                        {
                            string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            httpWebRequest.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }
                    httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    //BI-7725            
                    httpWebRequest.Timeout = Settings.TimeOut * 1000;
                    Boolean auRedirect = false;
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out auRedirect);
                    httpWebRequest.AllowAutoRedirect = auRedirect;
                    if (auRedirect)
                    {
                        httpWebRequest.AllowAutoRedirect = auRedirect;
                        int maxNoOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                        httpWebRequest.MaximumAutomaticRedirections = maxNoOfRedirects;
                    }
                    Boolean inculdeKeepAlive = false;
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out inculdeKeepAlive);
                    httpWebRequest.KeepAlive = inculdeKeepAlive;
                    // Sets the same protocol set that was assigned at the start.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    //End BI-7725
                    if (cookie != null)
                    {
                        httpWebRequest.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                    }

                    int requestResponseWaitTime = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out requestResponseWaitTime);
                    // Same RequestResponseWaitTime pause as the report path.
                    Thread.Sleep(requestResponseWaitTime * 1000);
                    using (WebResponse response = httpWebRequest.GetResponse())
                    {
                        StringBuilder responseData = new StringBuilder("");
                        StringBuilder transfer = new StringBuilder("");
                        // Reset so that this reply alone decides whether it is a document.
                        htmlDoc = false;
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                        {
                            transfer.Append(reader.ReadToEnd());
                        }
                        string datass = transfer.ToString().Replace("\0", "");
                        String[] results = datass.Split(new string[] { Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
                        int counter = 0;
                        foreach (string resultdata in results)
                        {
                            if (counter <= maxRowsCount && !htmlDoc)
                            {
                                if (counter == 0)
                                {
                                    // Same first-line test as the report path; what follows
                                    // depends on the software type.
                                    if (resultdata.Trim().StartsWith("<!DOCTYPE") || resultdata.Trim().StartsWith("<taskResponse") || ((this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.msreports) && CheckHtml.ContainsHTML(resultdata.ToString().Trim())))
                                    {
                                        // For other software a document reply stops the parse. For
                                        // BISoftware.MICROSTRATEGY the line is kept and the row
                                        // limit switches to the MaxRowsCount setting; if that
                                        // parses to 0, only this first line is kept.
                                        if (this.Model.ConnectionOneModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY)
                                        {
                                            htmlDoc = true;
                                            continue;
                                        }
                                        else
                                        {
                                            int maxRC = 0;
                                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRC);
                                            // The new limit stays in force for the follow-up
                                            // request parsed below.
                                            maxRowsCount = maxRC;
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(resultdata))
                                {
                                    responseData.AppendLine(resultdata);
                                    counter++;
                                }
                            }
                        }
                        // For BISoftware.MICROSTRATEGY the kept text is tested as a whole after
                        // the loop; a document start sets htmlDoc, which starts the link search
                        // below.
                        if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            if (responseData.ToString().Trim().StartsWith("<!DOCTYPE") || responseData.ToString().Trim().StartsWith("<taskResponse"))
                            {
                                htmlDoc = true;
                            }
                        }

                        // These bytes become Data unless the follow-up request below replaces
                        // them.
                        byte[] bytes = Encoding.UTF8.GetBytes(responseData.ToString());

                        string microApi = ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                        // An unknown MicroStrategyApiForExport name makes Enum.Parse throw into
                        // the outer catch. With V1 no follow-up is tried, so a document reply goes
                        // straight to Error.
                        MicroApi apiValue = (MicroApi)Enum.Parse(typeof(MicroApi), microApi);
                        if (apiValue.ToString() != MicroApi.V1.ToString())
                        {
                            if (htmlDoc)
                            {
                                bool isLoginPage = false;
                                if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    // Matches href or src, then ':' or '=', an optional quote, and
                                    // the shortest text up to a closing quote or '>'. For example,
                                    // href="mstrWeb?evt=5005&a=1" is matched up to and including
                                    // its closing quote.
                                    MatchCollection matches = Regex.Matches(responseData.ToString(), "(?:href|src)(:|=)[\"|']?(.*?)[\"|'|>]+");

                                    foreach (Match m in matches)
                                    {
                                        string matchValue = m.Value;
                                        if (matchValue.Trim().ToLower().StartsWith("href"))
                                        {
                                            // Strips the four letters of "href" or the three of
                                            // "src" so only the separator, quotes and link remain.
                                            matchValue = matchValue.Trim().Substring(4, (matchValue.Trim().Length - 4));
                                        }
                                        else if (matchValue.Trim().ToLower().StartsWith("src"))
                                        {
                                            matchValue = matchValue.Trim().Substring(3, (matchValue.Trim().Length - 3));
                                        }
                                        // Trims the separator and quotes in turn;
                                        // ="mstrWeb?evt=5005&a=1" becomes mstrWeb?evt=5005&a=1.
                                        matchValue = matchValue.Trim(':').Trim('=').Trim('"').Trim('\'');
                                        // The first link containing an "evt=5005" marker is used,
                                        // and the break stops the search there.
                                        if (matchValue.Contains("mstrWeb?evt=5005") || m.Value.Contains("Main.aspx?evt=5005"))
                                        {
                                            // The base is the text before "mstrWeb" or
                                            // "Main.aspx". It comes from Additional_url only when
                                            // the connection is both a Selenium connection and
                                            // uses custom credentials; otherwise it comes from
                                            // Url.
                                            if (!(bimodel.IsSeleniumConnection && bimodel.UseCustomCredentials))
                                            {
                                                url = bimodel.Url.Split(new[] { "mstrWeb", "Main.aspx" }, System.StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                            }
                                            else
                                            {
                                                url = bimodel.Additional_url.Split(new[] { "mstrWeb", "Main.aspx" }, System.StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                            }
                                            // The suffix follows bimodel.Url, case-insensitively,
                                            // even when the base came from Additional_url.
                                            if (bimodel.Url.ToLower().Contains("mstrweb"))
                                            {
                                                url += "mstrWeb";
                                                url = url + "?" + matchValue;
                                            }
                                            else
                                            {
                                                url += "Main.aspx";
                                                url = url + "?" + matchValue;
                                            }
                                            isLoginPage = true;
                                            break;
                                        }
                                    }
                                    // If no link matched, htmlDoc stays true and the run ends as
                                    // Error below.
                                    if (isLoginPage)
                                    {
                                        // The log line masks the session id with *** while the
                                        // real url carries bimodel.SessionId.
                                        string urlForLog = url + "&usrSmgr=***";
                                        url = url + "&usrSmgr=" + bimodel.SessionId;
                                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + urlForLog);
                                        HttpWebRequest httpWebRequestForSSO = (HttpWebRequest)WebRequest.Create(url);
                                        try
                                        {
                                            string netWorkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                            NetWorkConnectionType type = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkCredentialsType);
                                            if (type.ToString() == "DefaultCredentials")
                                            {
                                                httpWebRequestForSSO.Credentials = CredentialCache.DefaultCredentials;
                                            }
                                            if (type.ToString() == "DefaultNetworkCredentials")
                                            {
                                                httpWebRequestForSSO.Credentials = CredentialCache.DefaultNetworkCredentials;
                                            }
                                            if (type.ToString() == "CustomNetworkCredentials")
                                            {
                                                string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                httpWebRequestForSSO.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                                            }
                                        }
                                        catch (Exception e1)
                                        {
                                            Logger4Net.WriteException(e1);
                                        }
                                        // Asks for an HTML-type reply; with no Method set this
                                        // request is a GET.
                                        httpWebRequestForSSO.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                                        httpWebRequestForSSO.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                        httpWebRequestForSSO.Timeout = Settings.TimeOut * 1000;
                                        //BI-7725     
                                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                        if (cookie != null)
                                        {
                                            httpWebRequestForSSO.CookieContainer = DuplicateCookieChecker(cookie, bimodel);
                                        }
                                        httpWebRequestForSSO.AllowAutoRedirect = auRedirect;
                                        if (auRedirect)
                                        {
                                            httpWebRequestForSSO.AllowAutoRedirect = auRedirect;
                                            int maxNoOfRedirects = 0;
                                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                                            httpWebRequestForSSO.MaximumAutomaticRedirections = maxNoOfRedirects;
                                        }
                                        httpWebRequestForSSO.KeepAlive = inculdeKeepAlive;
                                        //End  BI-7725      
                                        int mrequestResponseWaitTime = 0;
                                        // The follow-up has its own pause,
                                        // MicroRequestResponseWaitTime, in seconds.
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroRequestResponseWaitTime"], out mrequestResponseWaitTime);
                                        Thread.Sleep(mrequestResponseWaitTime * 1000);
                                        using (WebResponse response1 = httpWebRequestForSSO.GetResponse())
                                        {
                                            // responseData, transfer and htmlDoc are reset, so the
                                            // status, Data and CSV log below reflect only the
                                            // follow-up reply.
                                            responseData = new StringBuilder("");
                                            transfer = new StringBuilder("");
                                            htmlDoc = false;

                                            using (StreamReader reader1 = new StreamReader(response1.GetResponseStream(), Encoding.Default))
                                            {
                                                transfer.Append(reader1.ReadToEnd());
                                            }
                                            string datass1 = transfer.ToString().Replace("\0", "");
                                            String[] results1 = datass1.Split(new string[] { Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
                                            int counters = 0;
                                            foreach (string resultdata in results1)
                                            {
                                                // Uses maxRowsCount as it stands after the first
                                                // parse, including any switch made for
                                                // BISoftware.MICROSTRATEGY.
                                                if (counters <= maxRowsCount && !htmlDoc)
                                                {
                                                    if (counters == 0)
                                                    {
                                                        // No software exception here: a DOCTYPE or
                                                        // taskResponse first line marks the follow-up reply
                                                        // as a document and the run ends as Error.
                                                        if (resultdata.Trim().StartsWith("<!DOCTYPE") || resultdata.Trim().StartsWith("<taskResponse"))
                                                        {
                                                            htmlDoc = true;
                                                            continue;
                                                        }
                                                    }
                                                    if (!string.IsNullOrEmpty(resultdata))
                                                    {
                                                        responseData.AppendLine(resultdata);
                                                        counters++;
                                                    }
                                                }
                                            }
                                            // Replaces the bytes of the first reply with those of
                                            // the follow-up.
                                            bytes = Encoding.UTF8.GetBytes(responseData.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        // Logs whichever responseData is current: the first reply's, or the
                        // follow-up's if one was made.
                        try
                        {
                            bool CSVLogEnable = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out CSVLogEnable);
                            if (CSVLogEnable)
                            {
                                Logger4Net.Write(LogLevel.Debug, responseData.ToString());
                            }
                        }
                        catch (Exception e1)
                        {
                            Logger4Net.Write(LogLevel.Warn, "Unable to write csv data to log file");
                            Logger4Net.WriteException(e1);
                        }

                        runModel.EndTime = DateTime.Now;
                        runModel.Status = EStatus.Pass;
                        // Same outcome rules as the report path: a document reply gives Error with
                        // null Data, otherwise Pass with the bytes.
                        if (htmlDoc)
                        {
                            Boolean failResponseData = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out failResponseData);
                            if (failResponseData)
                            {
                                Logger4Net.Write(LogLevel.Error, responseData.ToString());
                            }
                            runModel.Status = EStatus.Error;
                            runModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                            runModel.Data = null;
                        }
                        else
                        {
                            runModel.Data = bytes;
                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches any failure from config parsing, request setup, network I/O or reading,
                // and records Error with the coded message plus e.Message.
                Logger4Net.WriteException(e);
                runModel.Status = EStatus.Error;
                runModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString() + e.Message;
                runModel.Data = null;
                // EndTime is set here because the success-path assignments were skipped.
                runModel.EndTime = DateTime.Now;
            }
            finally
            {
                // Runs on every path; Duration is in seconds as a double, e.g. 1.5 for a run
                // lasting 1500 ms.
                runModel.Duration = (runModel.EndTime - runModel.StartTime).TotalSeconds;
            }
        }
    }
}
