/*
 * Fetches the prompts of a Cognos report and returns them as a serialized
 * CognosPromptModelCollection. GetReportPromptsBrowser makes two HTTP calls to the rds endpoints.
 * The first posts the session id and credentials to the URL from ReportPromptUrl and reads a
 * prompt id from the reply. The second fetches the prompt answers from the URL that
 * ReportPromptUrl2 builds with that id, and each PROMPTVALUES block becomes a model.
 * GetReportPrompts uses the SOAP reportService1 instead: it calls getParameters, polls until the
 * reply is complete, and builds one model per parameter, calling GetPromptData for that
 * parameter's values. Both methods change process-wide ServicePointManager settings and renew the
 * session on the shared BIModel, so later calls on the same model reuse its session id and cookie
 * container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS;
using Selvivik.Common;
using Selvivik.Entities;
using cognosdotnet_10_2;

namespace Selvivik.Data
{
    /// <summary>
    /// This <see cref="CognosServiceContext"/> class is used basically for serice operation
    /// which uses COGNOS SDK to perform webservice operations
    /// </summary>
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns the serialized prompts, or an empty string when docid contains "/reportVersion"
        /// or when any exception is caught. The timeout is in seconds and applies to both HTTP
        /// requests.
        /// </summary>
        public string GetReportPromptsBrowser(BIModel model, string docid, string format, string docUID,int timeout)
        {

            string responsestr = null;
            // These reader settings are shared by every XmlReader below, including the nested
            // readers built from fragments. With XmlResolver set to null, no external resources
            // are fetched while parsing.
            XmlReaderSettings settings1 = new XmlReaderSettings();
            settings1.XmlResolver = null;
            settings1.ProhibitDtd = false;
            settings1.DtdProcessing = DtdProcessing.Parse;
            settings1.MaxCharactersFromEntities = 1024;
            // This check runs before any network or session work, and it returns an empty string
            // rather than null.
            if (docid.Contains("/reportVersion"))
            {
                return string.Empty;
            }
            try
            {


                // ServicePointManager settings are process-wide, so these lines affect every HTTP
                // connection in the app domain, not only this request.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // The certificate callback accepts a server certificate only when it has no policy
                // errors at all.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                // The config value is in seconds and becomes milliseconds below; for example, "30"
                // gives 30000. A non-numeric value makes TryParse write 0, so the default of 100
                // does not survive a bad value.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                // This new container is used only when the model has no cookie container yet; see
                // the check after the user agent is set.
                System.Net.CookieContainer CookieContainer = new System.Net.CookieContainer();
                
                // The connection check runs only for the CognosAze and CognosBrowser connection
                // types. waitSeconds is passed by ref, but its result is not read here.
                if (model.BI_Conn_Type != BIConnectionType.Cognos && model.BI_Conn_Type != BIConnectionType.CognosWindows)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CognosAze || model.BI_Conn_Type == BIConnectionType.CognosBrowser)
                    {                     
                            double waitSeconds = 0;
                            Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref waitSeconds);
                    }
                }

                // When the session is dead, every piece of session state on the model is cleared
                // before a new id is created. This keeps old cookies or the old wSession from
                // travelling with the new session.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                // The first request targets model.Url + "/rds/promptPage/report/" + docUID +
                // "?v=3".
                string url =ReportPromptUrl(model, docUID);
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Requesting Url : " + url);


                // A malformed URL throws here, and the outer catch then turns the result into an
                // empty string.
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);                            //initialize webrequest


                try
                {
                    // DefaultCredentials / DefaultNetworkCredentials retrieves credentials from system
                    string networktype = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    // Enum.Parse throws for an unknown config value. The catch below only logs it,
                    // which leaves Credentials null so that UseDefaultCredentials is switched on
                    // further down.
                    NetWorkConnectionType NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networktype);
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        webRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        webRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    }
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string username = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webRequest.Credentials = new NetworkCredential(username, password, domain);
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }

                // Reusing the model's container keeps cookies that the server sets. Both requests
                // in this method and later calls on the same model therefore send the same
                // cookies.
                webRequest.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                //do this check to avoid cookie reset
                if (model.Cookie == null)
                    model.Cookie = CookieContainer;
                webRequest.CookieContainer = model.Cookie;

                bool IncludeKeepAlive = false;                

                bool AllowAutoRedirect = false;
                // If the config value is not a valid bool, TryParse yields false, so redirects
                // stay off.
                Boolean.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                webRequest.AllowAutoRedirect = AllowAutoRedirect;
                if (AllowAutoRedirect)
                {
                    webRequest.AllowAutoRedirect = AllowAutoRedirect;
                    int MaximumAutomaticRedirections = 0;
                    // If the value is missing or invalid, TryParse yields 0. HttpWebRequest
                    // rejects 0 with an ArgumentException, which lands in the outer catch and
                    // produces an empty result.
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                    webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                }

                IncludeKeepAlive = false;
                // This keep-alive value is also reused for the second request.
                Boolean.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                webRequest.KeepAlive = IncludeKeepAlive;

                // The timeout is given in seconds; for example, 60 becomes 60000 ms.
                webRequest.Timeout = timeout * 1000;
                // Credentials is still null here when the credential block above matched no type
                // or failed.
                if (webRequest.Credentials == null)
                    webRequest.UseDefaultCredentials = true;
                webRequest.Accept = "*/*";
                // The first request is a POST whose form body carries the session id and the
                // user's credentials.
                webRequest.Method = "POST";
                if (webRequest.Proxy != null)
                    webRequest.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                byte[] postBytes;
                
                 // The body starts with '&'. The user name and password are URL-encoded, so "a b"
                 // is sent as "a+b", but the session id is sent as it is.
                 string post_szstr = @"&CAM_ID=" + model.SessionId + "&CAMUsername=" + System.Web.HttpUtility.UrlEncode(model.UserName) + "&CAMPassword=" + System.Web.HttpUtility.UrlEncode(model.Password);
                postBytes = System.Text.Encoding.UTF8.GetBytes(post_szstr);

                // ContentLength is the UTF-8 byte count, not the character count, so a non-ASCII
                // character in the password adds two or more bytes.
                webRequest.ContentLength = postBytes.Length;
                try
                {
                    using (System.IO.Stream postStream = webRequest.GetRequestStream())
                    {
                        postStream.Write(postBytes, 0, postBytes.Length);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while writing the body is only logged, and execution still goes on
                    // to GetResponse.
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
                int lwrequestResponseWaitTime = 0;
                // The wait is in seconds and becomes 0 when the key is absent or invalid. The
                // sleep blocks the calling thread and runs again before the second request.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out lwrequestResponseWaitTime);
                // make request wait for sometime after posting credentials
                System.Threading.Thread.Sleep(lwrequestResponseWaitTime * 1000);
                byte[] data = null;
                string test = string.Empty;

                // The protocol set is applied again just before the response is read; it is the
                // same process-wide value as above.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                // GetResponse throws a WebException for a non-success HTTP status, and the outer
                // catch handles it. ReadFully buffers the whole body before it is decoded.
                using (System.Net.WebResponse webresponse = webRequest.GetResponse())
                {
                    using (System.IO.Stream postreqstream = webresponse.GetResponseStream())
                    {
                        data = Selvivik.Entities.Cookie_Container.ReadFully(postreqstream);
                    }
                }

                // The body is decoded as UTF-8. If nothing was read, test stays empty and the
                // parse below finds nothing.
                if (data != null)
                {
                    using (StreamReader readers = new StreamReader(new MemoryStream(data), System.Text.Encoding.UTF8))
                    {
                        test = readers.ReadToEnd();
                    }
                }

                string PromptId = string.Empty;
                string PromptResponseUrl = string.Empty;
                // Removing the "rds:" prefix lets elements be matched by their bare names. It also
                // removes that text wherever it appears inside values.
                test=test.Replace("rds:", "");
                var xreport_p = System.Xml.XmlReader.Create(new System.IO.StringReader(test), settings1);
                // Names are compared in upper case, so matching ignores case. Once
                // GETPROMPTPAGERESPONSE is found, the inner loop reads to the end of the document
                // and picks up PROMPTID and URL values. A later match overwrites an earlier one.
                while (!xreport_p.EOF)
                {
                    xreport_p.MoveToContent();
                    if (((xreport_p.NodeType == System.Xml.XmlNodeType.Element) && (xreport_p.Name.ToUpper() == "GETPROMPTPAGERESPONSE")))
                    {
                        xreport_p.Read();
                        while (!xreport_p.EOF)
                        {
                            xreport_p.MoveToContent();
                            if ((xreport_p.Name.ToUpper().Trim() == "PROMPTID"))
                            {
                                // Entity-escaped ampersands in the prompt id are turned back into
                                // '&' before the id is used in the next URL.
                                PromptId = xreport_p.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                            }
                            if ((xreport_p.Name.ToUpper().Trim() == "URL"))
                            {
                                PromptResponseUrl = xreport_p.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                            }
                            xreport_p.Read();

                        }
                    }
                    xreport_p.Read();
                }

                // The second URL is model.Url + "/rds/promptAnswers/conversationID/" + PromptId +
                // "?v=3&CAM_ID=" + the session id. If no PROMPTID was found, the id segment is
                // empty.
                string url2 = ReportPromptUrl2(model, PromptId);
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Requesting Url : " + url);


                // The second request gets the same credential, cookie, user agent and proxy setup
                // as the first. Since no Method is set, HttpWebRequest sends it as a GET without a
                // body.
                System.Net.HttpWebRequest webRequest2 = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url2);                            //initialize webrequest


                try
                {
                    // DefaultCredentials / DefaultNetworkCredentials retrieves credentials from system
                    string networktype = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networktype);
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                    {
                        webRequest2.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                    {
                        webRequest2.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    }
                    if (NetworkCredentialsType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                    {
                        string username = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        webRequest2.Credentials = new NetworkCredential(username, password, domain);
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }

                webRequest2.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                //do this check to avoid cookie reset
                if (model.Cookie == null)
                    model.Cookie = CookieContainer;
                // The same container as the first request is used here, so cookies received on the
                // first reply go out with this one.
                webRequest2.CookieContainer = model.Cookie;

                bool AllowAutoRedirect2 = false;
                Boolean.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect2);
                webRequest2.AllowAutoRedirect = AllowAutoRedirect2;
                if (AllowAutoRedirect)
                {
                    webRequest2.AllowAutoRedirect = AllowAutoRedirect;
                    int MaximumAutomaticRedirections2 = 0;
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections2);
                    webRequest2.MaximumAutomaticRedirections = MaximumAutomaticRedirections2;
                }

                // This reuses the keep-alive value read before the first request instead of
                // reading the config again.
                webRequest2.KeepAlive = IncludeKeepAlive;

                webRequest2.Timeout = timeout * 1000;
                if (webRequest2.Credentials == null)
                    webRequest2.UseDefaultCredentials = true;
                webRequest2.Accept = "*/*";
                if (webRequest2.Proxy != null)
                    webRequest2.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // The same configured delay as before the first response is applied here, before
                // the second request is sent.
                System.Threading.Thread.Sleep(lwrequestResponseWaitTime * 1000);
                byte[] data2 = null;
                string promptPageXml = string.Empty;

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                // As with the first request, a non-success status throws, and the whole method
                // then returns an empty string.
                using (System.Net.WebResponse webresponse2 = webRequest2.GetResponse())
                {
                    using (System.IO.Stream postreqstream2 = webresponse2.GetResponseStream())
                    {
                        data2 = Selvivik.Entities.Cookie_Container.ReadFully(postreqstream2);
                    }
                }

                if (data2 != null)
                {
                    using (StreamReader readers = new StreamReader(new MemoryStream(data2), System.Text.Encoding.UTF8))
                    {
                        promptPageXml = readers.ReadToEnd();
                    }
                }

                // The prefix is removed for the same reason as in the first reply, then ReAlignxml
                // runs on the text before it is parsed.
                promptPageXml=promptPageXml.Replace("rds:", "");
                promptPageXml = ReAlignxml(promptPageXml);


                // Each PROMPTVALUES element is copied out with ReadOuterXml into its own reader,
                // which also moves the outer reader past that element. Each nested level does the
                // same for VALUES and SIMPLEPVALUE, so every loop only sees its own fragment.
                CognosPromptModelCollection models = new CognosPromptModelCollection();
                var xreport = System.Xml.XmlReader.Create(new System.IO.StringReader(promptPageXml), settings1);
                xreport.MoveToContent();
                while (!xreport.EOF)                
                {
                    string Promptname = string.Empty;
                    // Promptname is reset on each pass of the outer loop, but the label is taken
                    // from the NAME element inside each block.
                    if (((xreport.NodeType == System.Xml.XmlNodeType.Element) && (xreport.Name.ToUpper() == "PROMPTVALUES")))
                    {
                        CognosPromptModel Prompt = new CognosPromptModel();
                        System.Xml.XmlReader xreport1 = System.Xml.XmlReader.Create(new System.IO.StringReader(xreport.ReadOuterXml()), settings1);

                        xreport1.MoveToContent();
                        while (!xreport1.EOF)
                        {
                            if (((xreport1.NodeType == System.Xml.XmlNodeType.Element) && (xreport1.Name.ToUpper().Trim() == "NAME")))
                            {
                                // The second assignment replaces the first, so the stored label is
                                // URL-encoded; for example, "Sales Region" becomes "Sales+Region".
                                Promptname = xreport1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                Prompt.Prompt_Label = Promptname;
                                Prompt.Prompt_Label = System.Web.HttpUtility.UrlEncode(Promptname);
                            }
                            // The prompt is added to the collection only inside this branch. A
                            // PROMPTVALUES block with no VALUES element adds nothing, and one with
                            // two VALUES elements adds the same prompt twice.
                            if (((xreport1.NodeType == System.Xml.XmlNodeType.Element) && (xreport1.Name.ToUpper().Trim() == "VALUES")))
                            {
                                List<cognosdotnet_10_2.parmValueItem> list = new List<cognosdotnet_10_2.parmValueItem>();
                                var xreport2 = System.Xml.XmlReader.Create(new System.IO.StringReader(xreport1.ReadOuterXml()), settings1);
                                xreport2.MoveToContent();
                                while (!xreport2.EOF)
                                {
                                    if (((xreport2.NodeType == System.Xml.XmlNodeType.Element) && (xreport2.Name.ToUpper().Trim() == "SIMPLEPVALUE")))
                                    {
                                        cognosdotnet_10_2.simpleParmValueItem simpleValue = new cognosdotnet_10_2.simpleParmValueItem();

                                        // Each SIMPLEPVALUE is parsed in its own reader, so
                                        // USEVALUE, DISPLAYVALUE and INCLUSIVE are matched only
                                        // within that one value.
                                        string Value_1 = xreport2.ReadOuterXml();
                                        var xreportparm = System.Xml.XmlReader.Create(new System.IO.StringReader(Value_1), settings1);
                                        xreportparm.MoveToContent();
                                        while (!xreportparm.EOF)
                                        {
                                            if (((xreportparm.NodeType == System.Xml.XmlNodeType.Element) && (xreportparm.Name.ToUpper().Trim() == "USEVALUE")))
                                            {
                                                simpleValue.use = xreportparm.ReadInnerXml();
                                            }
                                            if (((xreportparm.NodeType == System.Xml.XmlNodeType.Element) && (xreportparm.Name.ToUpper().Trim() == "DISPLAYVALUE")))
                                            {
                                                simpleValue.display = xreportparm.ReadInnerXml();

                                            }
                                            if (((xreportparm.NodeType == System.Xml.XmlNodeType.Element) && (xreportparm.Name.ToUpper().Trim() == "INCLUSIVE")))
                                            {
                                                string inclusive = xreportparm.ReadInnerXml();
                                                // bool.Parse accepts only "true" or "false", in any
                                                // case. Any other text throws, and the whole method
                                                // then returns an empty string.
                                                simpleValue.inclusive = bool.Parse(inclusive);
                                            }
                                            xreportparm.Read();
                                        }
                                        list.Add(simpleValue);

                                    }
                                    xreport2.Read();


                                }
                                // Prompt_Data keeps every value in document order.
                                Prompt.Prompt_Data = list.ToArray();
                                // This dictionary is keyed by display text, so duplicates collapse
                                // and values with a null display are left out. For example,
                                // displays East, West and East give two keys.
                                Prompt.Prompt_Data_List = new Dictionary<string, bool>();
                                foreach (cognosdotnet_10_2.simpleParmValueItem obj in list)
                                {
                                    if (obj.display != null)
                                        Prompt.Prompt_Data_List[obj.display] = true;
                                }
                                models.Add(Prompt);
                            }
                            xreport1.Read();
                        }

                    }
                    xreport.Read();

                }
                // The collection is serialized even when it is empty, so a reply with no
                // PROMPTVALUES still yields XML rather than an empty string.
                responsestr = Selvivik.Common.Helper.XmlHelper.Serialize(models);


            }

            catch (System.Web.Services.Protocols.SoapException SException)
            {
                // The result is cleared first. The SOAP fault is then logged in two forms, and
                // each logging attempt is wrapped so that a logging failure cannot escape the
                // method.
                responsestr = string.Empty;
                Selvivik.Common.Helper.SoapExceptionHelper SoapException = new Selvivik.Common.Helper.SoapExceptionHelper(SException);
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(SException));
                }
                catch
                { }

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, SoapException.ToString());
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                // Any other failure is logged, and the caller gets an empty string instead of an
                // exception.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                responsestr = string.Empty;
            }

            return responsestr;

        }

        /// <summary>
        /// Builds the prompt-answers URL with the session id in the query string; for example, Url
        /// "U", id "42" and session "S" give
        /// "U/rds/promptAnswers/conversationID/42?v=3&amp;CAM_ID=S". A null model throws inside the
        /// try, and the method then returns an empty string.
        /// </summary>
        private string ReportPromptUrl2(BIModel model, string prompt_ID)
        {
            string returnurl = string.Empty;
            try
            {
                returnurl = model.Url;
                returnurl = returnurl + "/rds/promptAnswers/conversationID/" + prompt_ID + "?v=3";
                returnurl = returnurl + "&CAM_ID=" + model.SessionId;
            }
            catch
            { }
            return returnurl;
        }
        /// <summary>
        /// Builds the prompt-page URL for a report; for example, Url "U" and docUID "D" give
        /// "U/rds/promptPage/report/D?v=3". A null model gives an empty string.
        /// </summary>
        public string ReportPromptUrl(BIModel model, string docUID)
        {
            string returnurl = string.Empty;
            try
            {
                returnurl = model.Url;
                returnurl = returnurl + "/rds/promptPage/report/" + docUID + "?v=3";
            }
            catch
            { }
            return returnurl;
        }
        /// <summary>
        /// Reads the report's parameters through the SOAP report service and returns them
        /// serialized. It returns an empty string for "/reportVersion" paths and on any caught
        /// exception, and null when the service reports no parameters.
        /// </summary>
        public string GetReportPrompts(BIModel model, string docid, string format, string docUID, int timeout)
        {

            string Return_Value = null;
            try
            {
                // These are the same process-wide connection settings as in the browser path,
                // including the seconds-to-milliseconds conversion of the idle time.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int MaxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                System.Net.CookieContainer CookieContainer = new System.Net.CookieContainer();

                // This is the same type-dependent connection check as in the browser path.
                if (model.BI_Conn_Type != BIConnectionType.Cognos && model.BI_Conn_Type != BIConnectionType.CognosWindows)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CognosAze || model.BI_Conn_Type == BIConnectionType.CognosBrowser)
                    {
                        double waitSeconds = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref waitSeconds);
                    }

                }

                var reportService1 = new cognosdotnet_10_2.reportService1();

                // Both proxies use model.Url, and the timeout in seconds becomes milliseconds per
                // SOAP call.
                reportService1.Url = model.Url;
                reportService1.Timeout = Convert.ToInt32(timeout) * 1000;

                var contentManagerService1 = new cognosdotnet_10_2.contentManagerService1();
                contentManagerService1.Url = model.Url;
                contentManagerService1.Timeout = Convert.ToInt32(timeout) * 1000;

                var searchPath1 = new cognosdotnet_10_2.searchPathSingleObject();
                searchPath1.Value = "~";

                var biBusHeader1 = new cognosdotnet_10_2.biBusHeader();

                // The session id travels to the service as the value of this cam_passport cookie
                // inside the header.
                var cookieVars1 = new cookieVar[]
                {
                            new cognosdotnet_10_2.cookieVar() { name = "cam_passport" }
                };

                // The session is renewed before the header is filled, so the cookie below carries
                // the current id.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                cookieVars1[0].value = model.SessionId;
                biBusHeader1.hdrSession = new cognosdotnet_10_2.hdrSession() { cookieVars = cookieVars1 };

                // A header cached under the model's id takes precedence over the one just built,
                // in which case the renewed session id set above is not used.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    reportService1.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    contentManagerService1.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    reportService1.biBusHeaderValue = biBusHeader1;
                    contentManagerService1.biBusHeaderValue = biBusHeader1;
                }


                // Cookies held for Additional_url are copied into setCookieVar entries on the
                // active header. The array is sized by the first GetCookies call; for example, two
                // cookies give an array of two.
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] cookieValues = new setCookieVar[model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)).Count];
                    int count = 0;
                    foreach (System.Net.Cookie aCookie in model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)))
                    {
                        cookieValues[count] = new setCookieVar();
                        cookieValues[count].domain = aCookie.Domain;
                        cookieValues[count].name = aCookie.Name;
                        cookieValues[count].path = aCookie.Path;
                        cookieValues[count].value = aCookie.Value;
                        count++;
                    }
                    reportService1.biBusHeaderValue.hdrSession.setCookieVars = cookieValues;
                    contentManagerService1.biBusHeaderValue.hdrSession.setCookieVars = cookieValues;
                }

                cognosdotnet_10_2.searchPathSingleObject searchPath = new cognosdotnet_10_2.searchPathSingleObject();
                // Doubled single quotes in the search path are collapsed; for example, "a''b"
                // becomes "a'b".
                searchPath.Value = docid.Replace("''", "'");

                // Unlike the browser path, this check runs after the session and header setup, and
                // it still returns an empty string.
                if (docid.Contains("/reportVersion"))
                {
                    return string.Empty;
                }
                else
                {
                    option[] options2 = new option[6];

                    // The format maps as follows: PDF stays PDF, DATA uses the CognosDataFormat
                    // setting or XML when that is empty, EXCEL2007 becomes spreadsheetML,
                    // EXCEL2003 becomes XLWA, and HTML stays HTML. Any other value falls back to
                    // PDF.
                    string strFormat = "PDF";

                    if (format.Trim().ToUpper() == "PDF")
                    {
                        strFormat = "PDF";
                    }
                    else if (format.Trim().ToUpper() == "DATA")
                    {
                        strFormat = "XML";
                        strFormat = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString();
                        if (string.IsNullOrEmpty(strFormat))
                        {
                            strFormat = "XML";
                        }
                    }
                    else if (format.Trim().ToUpper() == "EXCEL2007")
                    {
                        strFormat = "spreadsheetML";
                    }
                    else if (format.Trim().ToUpper() == "EXCEL2003")
                    {
                        strFormat = "XLWA";
                    }
                    else if (format.Trim().ToUpper() == "HTML")
                    {
                        strFormat = "HTML";
                    }

                    // The run options ask for asynchronous execution in the chosen format with no
                    // encapsulation. Both asynchRepeat and conversationTimeout take the timeout
                    // value.
                    options2[0] = new cognosdotnet_10_2.runOptionBoolean() { name = cognosdotnet_10_2.runOptionEnum.executeSynchronous, value = false };
                    options2[1] = new cognosdotnet_10_2.runOptionStringArray() { name = cognosdotnet_10_2.runOptionEnum.outputFormat, value = new string[] { strFormat } };
                    options2[2] = new cognosdotnet_10_2.runOptionOutputEncapsulation() { name = cognosdotnet_10_2.runOptionEnum.outputEncapsulation, value = cognosdotnet_10_2.outputEncapsulationEnum.none };
                    options2[3] = new cognosdotnet_10_2.runOptionInt() { name = cognosdotnet_10_2.runOptionEnum.asynchRepeat, value = Convert.ToInt32(timeout) };
                    options2[4] = new cognosdotnet_10_2.runOptionInt() { name = cognosdotnet_10_2.runOptionEnum.conversationTimeout, value = Convert.ToInt32(timeout) };
                    options2[5] = new cognosdotnet_10_2.runOptionBoolean() { name = cognosdotnet_10_2.runOptionEnum.codePageAuto, value = false };
                    // This starts as an empty array, so the count check below sees 0 when no reply
                    // detail carries parameters.
                    cognosdotnet_10_2.baseParameter[] Parameters = new cognosdotnet_10_2.baseParameter[] { };
                    cognosdotnet_10_2.runOptionBoolean fastPathProcessing = new cognosdotnet_10_2.runOptionBoolean()
                    {
                        name = cognosdotnet_10_2.runOptionEnum.fastPathProcessing,
                        value = true
                    };

                    cognosdotnet_10_2.option[] options = new cognosdotnet_10_2.option[] { fastPathProcessing };

                    // getParameters is called with no parameter values and no options, and its
                    // reply may not be complete yet.
                    cognosdotnet_10_2.asynchReply Reply = reportService1.getParameters(searchPath, new cognosdotnet_10_2.parameterValue[] { }, new cognosdotnet_10_2.option[] { });

                    // The loop keeps calling wait on the primary request until the status is
                    // complete. Only completion or an exception, such as a proxy timeout, ends it.
                    while (Reply.status != cognosdotnet_10_2.asynchReplyStatusEnum.complete)
                    {
                        Reply = reportService1.wait(Reply.primaryRequest, new cognosdotnet_10_2.parameterValue[] { }, new option[] { });
                    }
                    // If several details carry parameters, the last one wins.
                    for (int i = 0; i < Reply.details.Length; i++)
                    {
                        if (Reply.details[i] is cognosdotnet_10_2.asynchDetailParameters)
                        {
                            Parameters = ((cognosdotnet_10_2.asynchDetailParameters)Reply.details[i]).parameters;
                        }
                    }
                    // When there are no parameters, Return_Value stays null, so the caller gets
                    // null rather than an empty string.
                    if (Parameters.Count() > 0)
                    {
                        CognosPromptModelCollection res = new CognosPromptModelCollection();
                        foreach (cognosdotnet_10_2.baseParameter Parameter1 in Parameters)
                        {
                            // A baseParameter that is not a parameter gives null here. The next
                            // access then throws, and the method returns an empty string.
                            cognosdotnet_10_2.parameter Parameter = Parameter1 as cognosdotnet_10_2.parameter;
                            CognosPromptModel model1 = new CognosPromptModel();
                            model1.Prompt_Label = Parameter.name;
                            // The label is URL-encoded before it is passed to GetPromptData; for
                            // example, "Sales Region" becomes "Sales+Region".
                            model1.Prompt_Label = System.Web.HttpUtility.UrlEncode(model1.Prompt_Label);
                            model1.Prompt_DefaultValues = Parameter.defaultValue;
                            model1.Prompt_Capabilities = Parameter.capabilities;
                            model1.Prompt_Type = Parameter.promptType;
                            model1.Prompt_Type_FieldSpecified = Parameter.promptTypeSpecified;
                            model1.Type = Parameter.type;
                            model1.Type_Specified = Parameter.typeSpecified;

                            string Id = "";
                            // GetPromptData runs once per parameter, so N prompts mean N further
                            // calls. Its out Id becomes the model's Id.
                            var values = GetPromptData(model, docUID, model1.Prompt_Label, timeout, out Id);
                            model1.Id = Id;
                            model1.Prompt_Data = values;
                            model1.Prompt_Caption = Parameter.caption;
                            model1.Prompt_Query = Parameter.modelFilterItem;
                            model1.Prompt_useValueExpression = Parameter.useValueExpression;
                            res.Add(model1);

                        }
                        // Only this path sets a non-empty result, which holds one serialized model
                        // per parameter in the order the service returned them.
                        Return_Value = Selvivik.Common.Helper.XmlHelper.Serialize(res);
                    }

                }
            }
            catch (System.Web.Services.Protocols.SoapException SException)
            {
                // As in the browser path, the SOAP fault empties the result and is logged twice,
                // each time inside its own catch-all.
                Return_Value = string.Empty;
                Selvivik.Common.Helper.SoapExceptionHelper SoapException = new Selvivik.Common.Helper.SoapExceptionHelper(SException);
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(SException));
                }
                catch
                { }

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, SoapException.ToString());
                }
                catch
                { }
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged and yields an empty string, overriding a null that
                // was never set.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                Return_Value = string.Empty;
            }

            return Return_Value;

        }
    }
}
