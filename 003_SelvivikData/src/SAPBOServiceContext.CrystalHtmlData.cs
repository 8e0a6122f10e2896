/*
 * Fetches Crystal report output from a BusinessObjects server, and separately opens an Enterprise
 * session and binds a report client document to it. Both public methods first set process-wide
 * ServicePointManager options: TLS versions, connection limit, idle time from the
 * MaxServicePointIdleTime setting and the certificate check. They then make sure the BIModel has a
 * usable connection through SiteMinder or browser cookies, a Selenium check or a fresh session id.
 * On the REST SDK path, GetHtmlCrystalReportData turns a compact parameter string into Crystal
 * query arguments, builds an infostore export URL for the requested format, and downloads the body
 * with the logon token and the model's cookies. The BIModel is the shared state: session id and
 * cookie fields written by the session helpers are read back when the request is sent.
 */
using System;
using System.Net;
using System.DirectoryServices;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System.Threading;
using Selvivik.Common.Logging;
using CrystalDecisions.Enterprise;
using CrystalDecisions.ReportAppServer.ClientDoc;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Logs on to the Enterprise platform with the model's session token, gets the InfoStore
        /// and RASReportFactory services, and creates a ReportClientDocument bound to the InfoStore
        /// service's interface. Nothing is returned, and every exception is logged and swallowed,
        /// so callers cannot tell success from failure.
        /// </summary>
        public void CreateNewReport(BIModel model, string query)
        {
            try
            {
                // These ServicePointManager settings are process-wide, so they also apply to every
                // HTTP connection the process opens afterwards. With Expect100Continue off,
                // request bodies are sent without waiting for a 100 reply.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the standard checks reported
                // no SslPolicyErrors, so the default validation outcome stands.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    }
                        );
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int MaxServicePointIdleTimeSeconds = 100;
                // The setting is in seconds, so 100 becomes 100 * 1000 = 100000 ms. On text that
                // does not parse, TryParse writes 0 into the variable and replaces the initial
                // 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeSeconds);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeSeconds * 1000;

                Logger4Net.Write(LogLevel.Debug, "Object Check");
                SessionMgr cSessionMgr = new SessionMgr();

                Logger4Net.Write(LogLevel.Debug, "Connection Check");
                try
                {
                    CrystalDecisions.ReportAppServer.ClientDoc.ISCDReportClientDocument cCRrdClientDoc;
                    // Both Selenium connection types are checked before the session test below.
                    // timeOut is passed by reference, and its result is not read afterwards.
                    if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM_AUTHENTICATION_SSO)
                    {
                        double timeOut = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeOut);
                    }
                    // A dead session is dropped entirely: the id and all cookie and web-session
                    // fields are cleared before CreateSessionId runs, so the new id is never
                    // paired with stale cookies.
                    if (!IsSessionAlive(model))
                    {
                        model.SessionId = String.Empty;
                        model.Cookie = null;
                        model.Additional_cookie = null;
                        model.wSession = null;
                        model.SessionId = CreateSessionId(model);
                    }
                    Logger4Net.Write(LogLevel.Debug, "Session Check");
                    // The token in model.SessionId, whether reused or freshly created, is the only
                    // credential passed to LogonWithToken.
                    EnterpriseSession cEs = cSessionMgr.LogonWithToken(model.SessionId);
                    Logger4Net.Write(LogLevel.Debug, "Got Session");
                    EnterpriseService cEsInfoStore = cEs.GetService("InfoStore");
                    InfoStore cIStore = new InfoStore(cEsInfoStore);

                    EnterpriseService cEsReportAppFactory = cEs.GetService("RASReportFactory");
                    // The factory service's Interface is cast to ReportAppFactory. Any other type
                    // throws InvalidCastException, which the inner catch logs.
                    ReportAppFactory cReportAppFactory = (ReportAppFactory)cEsReportAppFactory.Interface;

                    cCRrdClientDoc = new ReportClientDocument();
                    // The document's EnterpriseSession is set to the InfoStore service's Interface
                    // object, not to the EnterpriseSession cEs itself.
                    cCRrdClientDoc.EnterpriseSession = cEsInfoStore.Interface;
                }
                catch (Exception ex) { Logger4Net.WriteException(ex); }
            }
            catch (Exception ex)
            {
                // Failures in the ServicePointManager setup or the configuration lookup end up
                // here and are only logged.
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Returns the exported report bytes for document docid, or null when the model is not set
        /// to the REST SDK. Parameters is an '&amp;'-separated list of 'id#_#Name=Type#-#values'
        /// items, timeout is in seconds, and format (PDF, DATA, EXCEL2003, EXCEL2007 or HTML) is
        /// matched case-insensitively after trimming.
        /// </summary>
        public byte[] GetHtmlCrystalReportData(BIModel model, string docid, string Parameters, int row_count, int timeout, bool Is_New, string format)
        {
            byte[] arr = null;
            string sessionId = string.Empty;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                }
                    );
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int MaxServicePointIdleTimeSeconds = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeSeconds);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeSeconds * 1000;
            // Cookie preparation depends on the connection type and runs before the try block, so
            // an error here reaches the caller without the DSWS logging below.
            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                Cookie_Container.CreateSiteMinderCookie(model, true);
            }

            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
            }

            else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SELENIUM_AUTHENTICATION_SSO)
            {
                double timeOut = 0;
                Cookie_Container.CheckSeleniumConnection(model, true, ref timeOut);
            }
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Object Check");
                // Only the REST SDK path downloads anything. For any other SDK type, arr stays
                // null and null is returned.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                {
                    // CreateSAPSession leaves the logon token in model.SessionId. It is copied
                    // here because it is sent later as the X-SAP-LogonToken header.
                    CreateSAPSession(model);
                    sessionId = model.SessionId;
                    string url = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url = url + "biprws/infostore/" + docid + "/rpt/export";

                    if (format.ToUpper().Trim() == "PDF")
                    {
                        url += "?mime_type=application/pdf";
                    }
                    else if (format.ToUpper().Trim() == "DATA")
                    {
                        url += "?mime_type=text/csv";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2003")
                    {
                        url += "?mime_type=application/vnd.ms-excel";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2007")
                    {
                        url += "?mime_type=application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    }
                    else if (format.ToUpper().Trim() == "HTML")
                    {
                        // HTML sends no mime_type, only the start of an empty query, which the
                        // argument '&' added below follows.
                        url += "?&";
                    }
                    var par = string.Empty;
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        Logger4Net.Write(LogLevel.Debug, "Applying Parameters");
                        string[] arrayofParameters = { "&" };
                        string[] stringSeparators = { "=" };
                        // Items are split on '&' before any decoding, so an '&' inside a name or
                        // value has to arrive URL-encoded to survive.
                        string[] prs = Parameters.Split(arrayofParameters, StringSplitOptions.RemoveEmptyEntries);
                        string[] sep1 = { "#_#" };
                        string[] sep3 = { "]" };
                        string[] sep2 = { "[", "," };
                        foreach (var pr in prs)
                        {
                            string name = string.Empty;
                            string value = string.Empty;
                            // Splitting on '=' with empty entries removed means an item with no
                            // value yields one part, and an '=' inside the value cuts the value
                            // short.
                            var parts = pr.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                            Parameter_Collection_Values parameter = new Parameter_Collection_Values();
                            if (parts.Length >= 1)
                            {
                                parameter.Parameter_Name = System.Web.HttpUtility.UrlDecode(parts[0]).Trim();
                            }
                            if (parts.Length >= 2)
                            {
                                parameter.Parameter_Value = System.Web.HttpUtility.UrlDecode(parts[1]);
                            }
                            // The text after '#_#' becomes the argument name written to the URL.
                            // For example, 'p1#_#Country' gives 'Country'; with no '#_#' in the
                            // name, value stays empty.
                            var d = parameter.Parameter_Name.Split(sep1, StringSplitOptions.RemoveEmptyEntries);
                            if (d.Length > 1)
                            {
                                value = d[1].Trim();
                            }
                            value = value.Replace("+", " ");
                            string val = parameter.Parameter_Value.Trim();
                            string[] sep = { "#-#" };
                            string type = string.Empty;
                            // The value part is 'Type#-#values': data[0] names a
                            // SAPCrystalAttributeType, parsed ignoring case, and data[1] holds the
                            // values that are formatted below.
                            string[] data = val.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                            if (data.Length > 1)
                            {
                                type = data[0].ToString();
                                string[] init = data[1].Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                            }
                            SAPCrystalAttributeType source_Type = SAPCrystalAttributeType.String;
                            source_Type = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), type, true);
                            // sTK is written both before and after each value. Strings get a
                            // single quote, Date, DateTime and Time get their datetime' or time'
                            // token, and Double, STRINGBOOL and Boolean get nothing.
                            string sTK = string.Empty;
                            if (source_Type.ToString() == SAPCrystalAttributeType.String.ToString())
                            {
                                sTK = "\'";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.STRINGBOOL.ToString())
                            {
                                sTK = "";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.Double.ToString())
                            {
                                sTK = "";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.Date.ToString())
                            {
                                sTK = "datetime\'";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.Time.ToString())
                            {
                                sTK = "time\'";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.DateTime.ToString())
                            {
                                sTK = "datetime\'";
                            }
                            else if (source_Type.ToString() == SAPCrystalAttributeType.Boolean.ToString())
                            {
                                sTK = "";
                            }

                            string aV = string.Empty;
                            // Booleans skip all value formatting and are always sent as null.
                            if (source_Type.ToString() != SAPCrystalAttributeType.Boolean.ToString())
                            {
                                // Splitting on ']' detects bracketed groups. For Double
                                // '[1,5][7,9]' the pieces are '[1,5', '[7,9' and ''. The first two
                                // become '[1,5]' and '[7,9]', the empty one is skipped, and
                                // trimming the trailing comma gives '[1,5],[7,9]'.
                                string[] a = data[1].Split(sep3, StringSplitOptions.None);
                                if (a.Length > 1)
                                {
                                    for (int i = 0; i < a.Length; i++)
                                    {
                                        string b = a[i].Trim();
                                        string p = string.Empty;
                                        string[] s = b.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                                        for (int j = 0; j < s.Length; j++)
                                        {
                                            // RemoveEmptyEntries already drops truly empty pieces,
                                            // so this branch only sees whitespace-only ones, which
                                            // keep their position as a bare comma.
                                            if (!string.IsNullOrEmpty(s[j].Trim()))
                                            {
                                                p += sTK + s[j].Trim() + sTK + ",";
                                            }
                                            else
                                            {
                                                p += ",";
                                            }
                                        }
                                        if (p.Trim().EndsWith(","))
                                        {
                                            p = p.Trim().Substring(0, p.Trim().Length - 1);
                                        }
                                        if (!string.IsNullOrEmpty(p.Trim()))
                                        {
                                            aV += "[" + p + "],";
                                        }
                                    }
                                }
                                else
                                {
                                    // A plain list without brackets is formatted as one run. For
                                    // example, String 'US,CA' becomes 'US','CA', once the last
                                    // comma is trimmed.
                                    string p = string.Empty;
                                    string[] s = data[1].Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                                    for (int i = 0; i < s.Length; i++)
                                    {
                                        if (!string.IsNullOrEmpty(s[i].Trim()))
                                        {
                                            p += sTK + s[i].Trim() + sTK + ",";
                                        }
                                        else
                                        {
                                            p += ",";
                                        }
                                    }
                                    if (p.Trim().EndsWith(","))
                                    {
                                        p = p.Trim().Substring(0, p.Trim().Length - 1);
                                    }
                                    aV = p;
                                }
                                if (aV.Trim().EndsWith(","))
                                {
                                    aV = aV.Trim().Substring(0, aV.Trim().Length - 1);
                                }
                            }
                            else { aV = "null"; }
                            // Each argument is appended as name=formatted&, for example
                            // Country='US','CA'&. The final '&' is trimmed once the loop ends.
                            par += value + "=" + aV + "&";
                        }
                        if (par.Trim().EndsWith("&"))
                        {
                            par = par.Trim().Substring(0, par.Trim().Length - 1);
                        }
                    }
                    // When the URL does not begin with '&', an '&' separator goes before the
                    // arguments. For example, '...export?mime_type=application/pdf' plus
                    // Country='US' gives '...export?mime_type=application/pdf&Country='US''.
                    if (!url.Trim().StartsWith("&"))
                    {
                        url = url + "&" + par;
                    }
                    else
                    {
                        url = url + par;
                    }
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);

                    HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                    try
                    {
                        // NetworkCredentialsType must name a NetWorkConnectionType member. If it
                        // does not parse, the failure is logged and the request continues with no
                        // explicit credentials.
                        string credentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        Selvivik.Common.NetWorkConnectionType networkCredentialsType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), credentialsType);
                        // ---- this will now use the  credentials
                        if (networkCredentialsType.ToString() == "DefaultCredentials")
                        {
                            webRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }
                        if (networkCredentialsType.ToString() == "DefaultNetworkCredentials")
                        {
                            webRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                        if (networkCredentialsType.ToString() == "CustomNetworkCredentials")
                        {
                            string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            webRequest.Credentials = new System.Net.NetworkCredential(username, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    // The verb, headers, timeout, redirect and keep-alive options are all set
                    // before GetResponse, because HttpWebRequest accepts them only before the
                    // request is sent.
                    webRequest.Method = "GET";
                    // accept header -
                    webRequest.Accept = "*/*";
                    // --- timeout is added because the for big reports, it was timing out at 100 sec.
                    webRequest.Timeout = timeout * 1000;
                    // ------ add a useragent header - 24-Jun-2016
                    webRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2272.101 Safari/537.36";
                    // ---- webservice auto redirect - 17-Jul-2016
                    bool webRequest_autoredirect = false;
                    // Redirects follow the WebRequestAutoRedirect setting, which counts as false
                    // when it does not parse. The redirect limit is read and applied only when
                    // redirects are on.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequest_autoredirect);
                    webRequest.AllowAutoRedirect = webRequest_autoredirect;
                    if (webRequest_autoredirect)
                    {
                        webRequest.AllowAutoRedirect = webRequest_autoredirect;
                        int max_redirect_count = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out max_redirect_count);
                        webRequest.MaximumAutomaticRedirections = max_redirect_count;
                    }
                    // ---- keep alive
                    bool webrequest_keepalive = false;
                    // Keep-alive is off unless IncludeKeepAlive parses as true.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out webrequest_keepalive);
                    webRequest.KeepAlive = webrequest_keepalive;

                    // The logon token header and the model's Additional_cookie container together
                    // authenticate the export call.
                    webRequest.Headers.Set("X-SAP-LogonToken", sessionId);
                    webRequest.CookieContainer = model.Additional_cookie;
                    using (var response = (HttpWebResponse)webRequest.GetResponse())
                    {
                        using (var newreport_stream = response.GetResponseStream())
                        {
                            // ReadFully buffers the whole response stream into one byte array
                            // before the stream and response are disposed.
                            arr = Cookie_Container.ReadFully(newreport_stream);
                        }
                    }
                }
            }
            catch (BusinessObjects.DSWS.DSWSException ex)
            {
                // DSWS errors are logged piece by piece, each in its own try, so a missing cause
                // or a null InnerException does not stop the rest. The exception is then rethrown.
                Logger4Net.WriteException(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.InnerException.ToString());
                }
                catch { }
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                try
                {
                    // The finally block logs the body as UTF-8 text at Info level whether or not
                    // the call succeeded. When arr is null, the decode throws and the error is
                    // ignored.
                    var resout = System.Text.Encoding.UTF8.GetString(arr);
                    Logger4Net.Write(LogLevel.Info, resout);
                }
                catch { }
            }
            // This line is reached only on success, because both catch blocks rethrow.
            Logger4Net.Write(LogLevel.Debug, "Got Ouput Ended");
            return arr;
        }
    }
}
