/*
 * Fetches the prompts a SAP BusinessObjects report needs and returns them as serialized XML, and
 * can also mark a REST document as unused. Each public method first sets process-wide
 * ServicePointManager options: TLS versions, the certificate callback, the connection limit and
 * the idle time. Calling any of them therefore changes HTTP behaviour for the whole process.
 * GetReportPrompts either asks the DSWS ReportEngine for document information after a Refresh, or
 * calls the raylight REST parameters endpoint and hands the body to ParseSAPParameters.
 * GetCrystalReportPrompts reads the infostore rpt instance feed as XML and derives each prompt's
 * type from its attr values, while UnloadRestDocument renews the session if needed and sends a
 * PUT. All three catch every exception, log it and return without rethrowing.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Returns a serialized SAPPromptModelCollection. The result is null when nothing was
        /// fetched: a missing DSWS session, no must-fill prompts, or an empty docid on the REST
        /// path. It is string.Empty when an exception was caught. timeout goes to the DSWS
        /// connection unchanged, but on the REST path it is multiplied by 1000 as seconds.
        /// </summary>
        public string GetReportPrompts(BIModel model, string docid, BIModelType B_model_type, int timeout)
        {
            string xml_data = null;
            DocumentInformation docinfo = null;
            try
            {
                // These are static ServicePointManager settings, so they apply to every later
                // request in the process, not only to this call; each method in this class sets
                // them again so whichever runs first still configures them.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when validation reported no
                // policy errors, so a name mismatch or an untrusted chain makes the request fail
                // with an exception.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Time in minutes for which the DSWS connection is alive
                int ServicePointIdleTimeInMinutes = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out ServicePointIdleTimeInMinutes);
                //Converting the Time in MilliSeconds
                ServicePointManager.MaxServicePointIdleTime = ServicePointIdleTimeInMinutes * 1000;
                // A null sap_bi_sdk_type falls through to the REST branch; only an explicit DSWS
                // software type uses the web-service SDK.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.DSWS)
                {
                    // After CreateSAPSession, a null model.wSession skips the whole DSWS lookup,
                    // so the method returns null rather than an empty string.
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        try
                        {
                            // Only a Consumer session has a Connection whose timeout can be set
                            // here; any failure while setting it is swallowed so the lookup still
                            // goes ahead.
                            if (model.wSession != null && model.wSession is Consumer)
                            {
                                ((Consumer)model.wSession).Connection.TimeOut = timeout;
                            }
                        }
                        catch
                        { }
                        // Only the first ReportEngine URL the session reports is used; an empty
                        // array throws here and the outer catch turns that into an empty-string
                        // result.
                        string[] urls = model.wSession.GetAssociatedServicesURL("ReportEngine");
                        ReportEngine reportEngine = ReportEngine.GetInstance(model.wSession, urls[0]);
                        ViewSupport viewSupport = new ViewSupport();
                        viewSupport.OutputFormat = OutputFormatType.Default;
                        RetrieveData retrieveData = new RetrieveData();
                        viewSupport.OutputFormat = OutputFormatType.XML;
                        viewSupport.ViewMode = ViewModeType.Interactive;
                        viewSupport.ViewType = ViewType.HTML;
                        // The binary view carries viewSupport, whose latest OutputFormat
                        // assignment (XML) is the one in effect when the request is sent.
                        RetrieveBinaryView rview = new RetrieveBinaryView();
                        rview.ViewSupport = viewSupport;
                        retrieveData.RetrieveView = rview;
                        RetrieveMustFillInfo rmfInfo = new RetrieveMustFillInfo();
                        RetrievePromptsInfo rpInfo = new RetrievePromptsInfo();
                        rmfInfo.RetrievePromptsInfo = rpInfo;
                        // A one-element action list whose only entry is the Refresh below, with
                        // NavigateToLastPage passed as the after-refresh navigation.
                        BusinessObjects.DSWS.ReportEngine.Action[] gactions = new BusinessObjects.DSWS.ReportEngine.Action[1];
                        Navigate rAfterAction = new NavigateToLastPage();
                        gactions[0] = new Refresh(); // Refresh needed to get Facet prompts
                        // ps carries an empty RetrievePromptsInfo so that prompt details are
                        // requested along with the document information.
                        RetrieveMustFillInfo ps = new RetrieveMustFillInfo();
                        ps.RetrievePromptsInfo = new RetrievePromptsInfo();
                        // This single call applies gactions to the document and returns the
                        // DocumentInformation whose MustFillPrompts flag and PromptInfo array
                        // drive the loop below.
                        docinfo = reportEngine.GetDocumentInformation(docid, ps, gactions, rAfterAction, retrieveData);
                        // When the document needs no prompts, xml_data stays null.
                        if (docinfo.MustFillPrompts)
                        {
                            SAPPromptModelCollection sollection = new SAPPromptModelCollection();
                            PromptInfo[] promptinfos = docinfo.PromptInfo;
                            // One SAPPromptModel per PromptInfo, in the order the server returns
                            // them; Is_Required is the inverse of Optional.
                            foreach (PromptInfo info in promptinfos)
                            {
                                SAPPromptModel model1 = new SAPPromptModel();
                                model1.Id = info.ID;
                                model1.Is_Required = !info.Optional;
                                model1.Prompt_Label = info.Name;
                                // UrlEncode turns a label such as 'Start Date & Time' into
                                // 'Start+Date+%26+Time', so readers of the XML must URL-decode it.
                                model1.Prompt_Label = System.Web.HttpUtility.UrlEncode(model1.Prompt_Label);//Special Characters gets converted
                                // Default and previous values are copied as the SDK returns them,
                                // without any encoding.
                                model1.Prompt_DefaultValues = info.DefaultValues;
                                model1.Prompt_PreviousValues = info.PreviousValues;
                                sollection.Add(model1);
                            }
                            xml_data = XmlHelper.Serialize(sollection);
                        }
                    }
                }
                else
                {
                    CreateSAPSession(model);
                    string URL = string.Empty;
                    // Splitting on 'biprws' and keeping the first non-empty piece gives the server
                    // root: '<base>/biprws/' yields '<base>/'. The concatenation below relies on
                    // that root keeping its trailing slash.
                    URL = model.SAP_Rest_Url.Split(new String[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                    // An empty docid skips the request entirely, and the method returns null.
                    if (!String.IsNullOrEmpty(docid))
                    {
                        string url = URL + "biprws/raylight/v1/documents/" + docid + "/parameters";
                        // The full request URL, including the document id, goes to the debug log.
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);
                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                        try
                        {
                            var WebRequestctype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            // Enum.Parse throws for a value that is not a NetWorkConnectionType
                            // name; the catch below logs it and the request goes on with no
                            // credentials set by this block. The three checks compare the enum's
                            // name, so at most one of them matches.
                            var NetWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), WebRequestctype);
                            if (NetWorkConnectionType.ToString() == "DefaultCredentials")
                            {
                                webRequest.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (NetWorkConnectionType.ToString() == "DefaultNetworkCredentials")
                            {
                                webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (NetWorkConnectionType.ToString() == "CustomNetworkCredentials")
                            {
                                var CustomUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var CustomPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var CustomDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                // Custom credentials combine a user name, password and domain,
                                // each read from config on every call.
                                webRequest.Credentials = new NetworkCredential(CustomUserName, CustomPassword, CustomDomain);
                            }
                        }
                        catch (Exception e1)
                        {
                            Logger4Net.WriteException(e1);
                        }
                        webRequest.Method = "GET";
                        webRequest.Accept = "*/*";
                        //Considering the Time in MilliSeconds Converting Seconds to Milli Seconds
                        webRequest.Timeout = timeout * 1000;
                        // User agent, redirect and keep-alive behaviour are all read from config
                        // on each request, not cached.
                        webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool AutoRedirect = false;
                        // If WebRequestAutoRedirect does not parse as a boolean, TryParse yields
                        // false and redirects stay off.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                        webRequest.AllowAutoRedirect = AutoRedirect;
                        if (AutoRedirect)
                        {
                            webRequest.AllowAutoRedirect = AutoRedirect;
                            int MaximumAutomaticRedirections = 0;
                            // MaximumAutomaticRedirections must be at least 1; HttpWebRequest
                            // rejects 0 or less with an ArgumentException, which would end in the
                            // outer catch.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                            webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                        }
                        bool keepalive = false;
                        // Keep-alive is false whenever the setting does not parse as a boolean.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                        webRequest.KeepAlive = keepalive;

                        // The session's logon token travels in the X-SAP-LogonToken header, and
                        // any extra session cookies travel through the model's CookieContainer.
                        webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        webRequest.CookieContainer = model.Additional_cookie;
                        // GetResponse throws a WebException for error statuses, which the generic
                        // catch turns into an empty-string result.
                        HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                        StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                        String response = streamReader.ReadToEnd();
                        // The raw body is parsed by ParseSAPParameters and serialized with the
                        // same XmlHelper used on the DSWS path, so both paths produce the same XML
                        // shape.
                        var data = ParseSAPParameters(response);
                        xml_data = XmlHelper.Serialize(data);
                    }
                }
            }
            catch (DSWSException dswsEx)
            {
                // A failure returns an empty string, while 'nothing to fetch' returns null.
                xml_data = string.Empty;
                Logger4Net.WriteException(dswsEx);
                // Each detail is logged inside its own try, so a missing piece such as a null
                // InnerException does not stop the remaining lines from being written.
                try { Logger4Net.Write(LogLevel.Error, dswsEx.CauseMessage); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.StackTrace); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.Message); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                xml_data = string.Empty;
            }

            return xml_data;
        }

        /// <summary>
        /// Sends a PUT that sets a raylight document's state to unused, after making sure the model
        /// holds a live session. Nothing is returned and every error is only logged; the response
        /// body is read and discarded.
        /// </summary>
        public void UnloadRestDocument(BIModel model, string docid, BIModelType B_model_type)
        {
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Time in minutes for which the DSWS connection is alive
                int ServicePointIdleTimeInMinutes = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out ServicePointIdleTimeInMinutes);
                //Converting the Time in MilliSeconds
                ServicePointManager.MaxServicePointIdleTime = ServicePointIdleTimeInMinutes * 1000;

                // For Selenium-driven and direct connections, the browser-side connection is
                // checked first, before the REST session liveness test below.
                if (model.BI_Conn_Type == BIConnectionType.Browser_Based_SSO_Other_Automation || model.BI_Conn_Type == BIConnectionType.Direct)
                {
                    double session_Timeout = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref session_Timeout);
                }

                // A dead session is fully reset before CreateSessionId runs, so the request below
                // sends the new id rather than old cookies or an old DSWS session.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                int timeout = 0;
                // Here the timeout comes from the CommonTimeOut setting rather than a parameter,
                // and is multiplied by 1000 as seconds.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);

                string URL = string.Empty;
                URL = model.SAP_Rest_Url.Split(new String[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                // Crystal report ids are used whole; other types keep only the part before the
                // first underscore, e.g. '4521_Sales' becomes '4521'. An empty id splits into no
                // parts, leaving docparamid equal to docid.
                string docparamid = docid;
                string[] splitstr_id = null;
                if (B_model_type == BIModelType.SAP_Crystal_Reports)
                {
                    docparamid = docid;
                }
                else
                {
                    splitstr_id = docid.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitstr_id.Count() > 0)
                    {
                        docparamid = splitstr_id[0];
                    }
                }
                // The JSON body asks the server to set the document's state to 'unused'.
                string DataSourceData = " {  \"document\" : { \"state\" : \"unused\" } }  ";

                Logger4Net.Write(LogLevel.Debug, "Requested Url Post Data : " + DataSourceData);

                // ContentLength below is taken from this byte array, so it must be computed from
                // the same bytes that are written to the request stream.
                byte[] data = Encoding.Default.GetBytes(DataSourceData);

                // The root is trimmed of slashes and '/biprws/' is added back, so both '<base>/'
                // and '<base>' yield '<base>/biprws/raylight/v1/documents/{id}?refresh=true'.
                string url = URL.Trim(new char[] { '/' }) + "/biprws/raylight/v1/documents/" + docparamid + "?refresh=true";

                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                try
                {
                    var WebRequestctype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    var NetWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), WebRequestctype);
                    if (NetWorkConnectionType.ToString() == "DefaultCredentials")
                    {
                        webRequest.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (NetWorkConnectionType.ToString() == "DefaultNetworkCredentials")
                    {
                        webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (NetWorkConnectionType.ToString() == "CustomNetworkCredentials")
                    {
                        var CustomUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        var CustomPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        var CustomDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webRequest.Credentials = new NetworkCredential(CustomUserName, CustomPassword, CustomDomain);
                    }
                }
                catch (Exception e1)
                {
                    Logger4Net.WriteException(e1);
                }
                // JSON is both sent in the body and requested in the reply.
                webRequest.Method = "PUT";
                webRequest.Accept = "application/json";
                webRequest.ContentType = "application/json";
                //Considering the Time in MilliSeconds Converting Seconds to Milli Seconds
                webRequest.Timeout = timeout * 1000;
                webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                bool AutoRedirect = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                webRequest.AllowAutoRedirect = AutoRedirect;
                if (AutoRedirect)
                {
                    webRequest.AllowAutoRedirect = AutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }
                bool keepalive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                webRequest.KeepAlive = keepalive;
                // ContentLength has to be set before GetRequestStream, because the headers are
                // committed once the request stream is opened.
                webRequest.ContentLength = data.Length;
                webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                webRequest.CookieContainer = model.Additional_cookie;
                Stream dataStream = webRequest.GetRequestStream();
                // Writing the body before GetResponse is what sends the PUT payload.
                dataStream.Write(data, 0, data.Length);
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                // The body is read only to complete the exchange; its contents are ignored.
                streamReader.ReadToEnd();
            }
            catch (DSWSException dswsEx)
            {
                Logger4Net.WriteException(dswsEx);
                try { Logger4Net.Write(LogLevel.Error, dswsEx.CauseMessage); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.StackTrace); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.Message); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns a Crystal report's prompts as a serialized SAPPromptModelCollection, read from
        /// the infostore rpt/instance feed. Only non-DSWS models make a request; for DSWS models,
        /// and after any caught exception, the result is null.
        /// </summary>
        public string GetCrystalReportPrompts(BIModel model, string docid, int timeout)
        {
            string xml_data = null;
            string sessionId = string.Empty;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Time in minutes for which the DSWS connection is alive
                int ServicePointIdleTimeInMinutes = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out ServicePointIdleTimeInMinutes);
                //Converting the Time in MilliSeconds
                ServicePointManager.MaxServicePointIdleTime = ServicePointIdleTimeInMinutes * 1000;

                Logger4Net.Write(LogLevel.Debug, "Object Check");

                // Cookies are prepared by connection type before the session is created:
                // SiteMinder cookies for Infobridge, browser cookies for browser SSO, and a
                // Selenium connection check for the automation and direct types.
                if (model.BI_Conn_Type == BIConnectionType.Infobridge)
                {
                    Cookie_Container.CreateSiteMinderCookie(model, true);
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser_Based_SSO)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser_Based_SSO_Other_Automation || model.BI_Conn_Type == BIConnectionType.Direct)
                {
                    double session_Timeout = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref session_Timeout);
                }

                // The inverse of the DSWS test in GetReportPrompts, so a null sdk type also takes
                // the REST path here.
                if (model.sap_bi_sdk_type == null || model.sap_bi_sdk_type.softwareType != SAPSdkType.DSWS)
                {
                    CreateSAPSession(model);
                    sessionId = model.SessionId;
                    string URL = string.Empty;
                    URL = model.SAP_Rest_Url.Split(new String[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // '<base>/biprws/' becomes '<base>/biprws/infostore/{docid}/rpt/instance'.
                    URL = URL + "biprws/infostore/" + docid + "/rpt/instance";
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + URL);
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(URL);
                    try
                    {
                        var WebRequestctype = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        var NetWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), WebRequestctype);
                        if (NetWorkConnectionType.ToString() == "DefaultCredentials")
                        {
                            webRequest.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (NetWorkConnectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (NetWorkConnectionType.ToString() == "CustomNetworkCredentials")
                        {
                            var CustomUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            var CustomPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            var CustomDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            webRequest.Credentials = new NetworkCredential(CustomUserName, CustomPassword, CustomDomain);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }
                    webRequest.Method = "GET";
                    webRequest.Accept = "*/*";
                    //Considering the Time in MilliSeconds Converting Seconds to Milli Seconds
                    webRequest.Timeout = timeout * 1000;
                    webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool AutoRedirect = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
                    webRequest.AllowAutoRedirect = AutoRedirect;
                    if (AutoRedirect)
                    {
                        webRequest.AllowAutoRedirect = AutoRedirect;
                        int MaximumAutomaticRedirections = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                        webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                    }
                    bool keepalive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                    webRequest.KeepAlive = keepalive;

                    // The token captured right after CreateSAPSession is what goes into the
                    // header.
                    webRequest.Headers.Set("X-SAP-LogonToken", sessionId);
                    webRequest.CookieContainer = model.Additional_cookie;
                    HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                    StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                    String response = streamReader.ReadToEnd();
                    if (String.IsNullOrEmpty(response))
                    {
                        response = string.Empty;
                    }
                    SAPPromptModelCollection prompt_collection = new SAPPromptModelCollection();
                    // With XmlResolver null the reader fetches no external resources. DTDs are
                    // parsed, and entity expansion is capped at 1024 characters per document.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    // Bare ampersands are escaped before any XmlReader sees the text, and the
                    // escaped response is what gets logged at Verbose level.
                    response = EscapeBareAmpersands(response);
                    Logger4Net.Write(LogLevel.Verbose, "XML while getting crystal Report prompts : " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Verbose, response);
                    XmlReader reader = XmlReader.Create(new StringReader(response), settings);
                    // Three levels of readers walk the feed. The outer one finds 'feed', whose
                    // outer XML is realigned and re-read to find each 'entry'. Each entry is then
                    // read twice: once for title and id, and once for attr elements.
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        // Read each node
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "feed")
                        {
                            // ReadOuterXml returns the whole feed element as text and moves the
                            // reader past it.
                            string xml = reader.ReadOuterXml();
                            Logger4Net.Write(LogLevel.Verbose, "XML while getting crystal Report prompts -- feed : " + Environment.NewLine);
                            Logger4Net.Write(LogLevel.Verbose, xml);
                            XmlReader reader1 = XmlReader.Create(new StringReader(ReAlignxml(xml)), settings);
                            while (!reader1.EOF)
                            {
                                reader1.MoveToContent();
                                SAPPromptModel current_model = new SAPPromptModel();

                                // Read each node
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name == "entry")
                                {
                                    // Each entry gets a fresh SAPPromptModel, added to
                                    // prompt_collection once both passes over the entry are done.
                                    current_model = new SAPPromptModel();
                                    string xml1 = reader1.ReadOuterXml();
                                    Logger4Net.Write(LogLevel.Verbose, "XML while getting crystal Report prompts -- feed entry : " + Environment.NewLine);
                                    Logger4Net.Write(LogLevel.Verbose, xml1);
                                    XmlReader reader2 = XmlReader.Create(new StringReader(ReAlignxml(xml1)), settings);
                                    while (!reader2.EOF)
                                    {
                                        reader2.MoveToContent();

                                        // Read each node
                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name == "title")
                                        {
                                            // Encoded ampersands ('&amp;' and '&#38') become '&'
                                            // before URL-encoding, so 'P&amp;L' ends up as 'P%26L'
                                            // rather than 'P%26amp%3bL'.
                                            string val = reader2.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            current_model.Prompt_Label = val;
                                            current_model.Prompt_Label = System.Web.HttpUtility.UrlEncode(current_model.Prompt_Label);//Special Characters gets converted
                                        }
                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name == "id")
                                        {
                                            // The entry id gets the same ampersand decoding but,
                                            // unlike the label, is not URL-encoded.
                                            string val = reader2.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            current_model.Id = val;
                                        }
                                        // Read advances one node; ReadInnerXml has already moved
                                        // the reader past any matched element.
                                        reader2.Read();
                                    }
                                    string answer_input = string.Empty;
                                    int regulaInternalKey = 0;
                                    // A second reader over the same realigned entry XML collects
                                    // attr elements, since the first pass has already consumed
                                    // reader2.
                                    XmlReader reader3 = XmlReader.Create(new StringReader(ReAlignxml(xml1)), settings);
                                    while (!reader3.EOF)
                                    {
                                        reader3.MoveToContent();
                                        if (reader3.NodeType == XmlNodeType.Element && reader3.Name == "attr")
                                        {
                                            string type_val = System.Convert.ToString(reader3.GetAttribute("type")).Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            Logger4Net.Write(LogLevel.Debug, "Element Type value " + type_val);
                                            // The type is reset to unKnown for every attr and then
                                            // set from a case-insensitive match of type_val
                                            // against each Item_Description. With several attr
                                            // elements, the last one decides the type.
                                            current_model.CrystalPromptValue_Type = SAPCrystalAttributeType.unKnown;
                                            //list of attributes from 
                                            //enum CrPromptingAttributeType //https://help.sap.com/doc/273c0dd0ec0b4a29b2d94dfe33636449/4.2.05/en-US/sdk.net/html/T_BusinessObjects_Enums_CrPromptingAttributeType.htm
                                            try
                                            {
                                                SAPCrystalPromptValueTypeCollection collection1 = new SAPCrystalPromptValueTypeCollection();
                                                var item_description = collection1.AsEnumerable().Where(r => r.Item_Description.ToUpper().Trim() == type_val.ToUpper().ToString()).FirstOrDefault();
                                                if (item_description != null)
                                                {
                                                    // Enum.Parse ignores case here; if the matched Item
                                                    // names no enum member it throws, and the empty
                                                    // catch leaves the type at unKnown.
                                                    current_model.CrystalPromptValue_Type = (SAPCrystalAttributeType)System.Enum.Parse(typeof(SAPCrystalAttributeType), item_description.Item, true);
                                                }

                                            }
                                            catch { }
                                            string val = reader3.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            // Every attr value is appended with a trailing comma,
                                            // so values 'A' and 'B' give 'A,B,'.
                                            answer_input = answer_input + val + ",";
                                            regulaInternalKey = regulaInternalKey + 1;
                                        }
                                        reader3.Read();
                                    }
                                    // Only one trailing comma is removed, and the trimmed text is
                                    // what is kept.
                                    if (answer_input.Trim().EndsWith(","))
                                    {
                                        answer_input = answer_input.Trim().Substring(0, answer_input.Trim().Length - 1);
                                    }
                                    // The number of comma-separated parts and the presence of both
                                    // '[' and ']' choose the prompt type. '[1..5]' is one part
                                    // with brackets, so IsM; '[1..5],[7..9]' has two parts, so
                                    // MultiRangeValue. 'A' or 'A,B' without brackets is IsS, and
                                    // no attr values at all gives one empty part, also IsS.
                                    string[] SplitStr = answer_input.Split(new String[] { "," }, StringSplitOptions.None);
                                    if (SplitStr.Length <= 1)
                                    {
                                        if (answer_input.Contains("[") && answer_input.Contains("]"))
                                        {
                                            current_model.CrystalPrompt_Type = SAPPromptType.IsM;
                                        }
                                        else
                                        {
                                            current_model.CrystalPrompt_Type = SAPPromptType.IsS;
                                        }
                                    }
                                    else
                                    {
                                        if (answer_input.Contains("[") && answer_input.Contains("]"))
                                        {
                                            current_model.CrystalPrompt_Type = SAPPromptType.MultiRangeValue;
                                        }
                                        else
                                        {
                                            current_model.CrystalPrompt_Type = SAPPromptType.IsS;
                                        }
                                    }
                                    // The joined comma-separated string, not the split parts, is
                                    // stored as the current values.
                                    current_model.CrystalPrompt_CurrentValues = answer_input;
                                    prompt_collection.Add(current_model);
                                }
                                reader1.Read();
                            }
                        }

                        // Read next node
                        reader.Read();
                    }
                    // Serialized even when no feed or entry was found, giving an empty collection
                    // rather than null.
                    xml_data = XmlHelper.Serialize(prompt_collection);
                }

            }
            catch (DSWSException dswsEx)
            {
                // Unlike GetReportPrompts, a caught failure leaves xml_data null rather than an
                // empty string.
                Logger4Net.Write(LogLevel.Error, "Got Exception");
                Logger4Net.WriteException(dswsEx);
                try { Logger4Net.Write(LogLevel.Error, dswsEx.CauseMessage); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.StackTrace); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.Message); } catch { }
                try { Logger4Net.Write(LogLevel.Error, dswsEx.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Got Exception");
                Logger4Net.WriteException(ex);
            }
            finally
            {

            }
            // Reached both after success and after a caught exception.
            Logger4Net.Write(LogLevel.Debug, "Got Ouput Ended");
            return xml_data;
        }


    }
}
