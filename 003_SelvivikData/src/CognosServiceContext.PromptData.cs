/*
 * Fetches a report's prompt definitions from the reporting server and returns them serialized as
 * XML. GetReportPromptsOld sets process-wide ServicePointManager options and makes sure the model
 * has a live session. It runs the report through the SOAP report service and polls until the run
 * completes. If the reply shows pending prompts or parameter values, it calls getParameters and
 * builds one CognosPromptModel per parameter. For each parameter it calls GetPromptData, which
 * downloads the prompt page from the URL built by PromptUrl and walks its XML to collect distinct
 * use/display pairs for that prompt name. ReAlignxml is a separate helper that re-indents an XML
 * fragment, and errors across the file are logged and turned into empty or partial results rather
 * than thrown.
 */
using cognosdotnet_10_2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using Selvivik.Entities;
using Selvivik.Common;

using Selvivik.Common.Helper;
using System.Xml;
using Selvivik.Common.Logging;

using System.Web;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns the serialized prompt collection. The result is null when the report yields no
        /// parameters or when a pending reply offers no "wait" request. It is an empty string for
        /// report-version paths or any exception caught at the outer level. timeout is in seconds:
        /// it is multiplied by 1000 for the SOAP client timeouts and passed unchanged as the run's
        /// wait limits. docUID is not used for the SOAP calls; it only feeds GetPromptData's prompt
        /// page URL.
        /// </summary>
        public string GetReportPromptsOld(BIModel model, string docid, string format, string docUID, int timeout)
        {
            string testString = null;
            try
            {
                // These ServicePointManager settings are static and process-wide, so they affect
                // every later HTTP connection in the application. GetPromptData assigns the same
                // values again for each prompt.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when the SSL policy check reports
                // no errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int k = 100;
                // A setting that is not an integer makes TryParse set k to 0, replacing the
                // initial 100, so the idle time becomes 0 ms; a value of 100 gives 100000 ms. A
                // missing key throws on ToString and ends in the outer catch, giving an empty
                // string.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out k);
                System.Net.ServicePointManager.MaxServicePointIdleTime = k * 1000;

                var myContainer = new System.Net.CookieContainer();
                // Cognos and Cognos_RIA connections need no preparation here; only POWERBI and
                // Tableau connections go through Cookie_Container.CheckSeleniumConnection first.
                if (model.BI_Conn_Type == BIConnectionType.Cognos || model.BI_Conn_Type == BIConnectionType.Cognos_RIA)
                {
                }
                else
                {
                    if (model.BI_Conn_Type == BIConnectionType.POWERBI || model.BI_Conn_Type == BIConnectionType.Tableau)
                    {
                        double receiveTimeout = 0;
                        Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref receiveTimeout, false, false, false);
                    }
                }
                // Both SOAP clients use the same model.Url and a timeout converted from seconds to
                // milliseconds, e.g. 60 becomes 60000.
                reportService1 rS = new reportService1();
                rS.Url = model.Url;
                rS.Timeout = timeout * 1000;

                contentManagerService1 cM = new contentManagerService1();
                cM.Url = model.Url;
                cM.Timeout = timeout * 1000;

                searchPathSingleObject nnini = new searchPathSingleObject();
                nnini.Value = "~";
                biBusHeader BiHeader = new biBusHeader();
                cookieVar[] cookieVars = new cookieVar[1];
                cookieVars[0] = new cookieVar();
                // The session id travels as the cam_passport cookie variable in the bus header's
                // session section.
                cookieVars[0].name = "cam_passport";
                // When the session is no longer alive, the session id, both cookie containers and
                // wSession are cleared before CreateSessionId obtains a new id. This keeps the old
                // state from being sent with the new id.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                cookieVars[0].value = model.SessionId;
                hdrSession hdrSess = new hdrSession();
                hdrSess.cookieVars = cookieVars;
                BiHeader.hdrSession = hdrSess;

                // A header cached for this model id in biBusHeaderValue takes priority; the header
                // built above, with the current session id, is used only when no entry exists for
                // model.Id.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    rS.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    cM.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    rS.biBusHeaderValue = BiHeader;
                    cM.biBusHeaderValue = BiHeader;
                }
                // Cookies held for Additional_url are copied into setCookieVars. In both branches
                // above, rS and cM share one header object, so the two assignments write the same
                // array to that instance. This includes a cached header, which keeps the array for
                // later calls.
                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled in enumeration order
                    // from a second call, with m as the slot index.
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)).Count];
                    int m = 0;
                    foreach (System.Net.Cookie value in model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)))
                    {
                        setCookieVars[m] = new setCookieVar();
                        setCookieVars[m].domain = value.Domain;
                        setCookieVars[m].name = value.Name;
                        setCookieVars[m].path = value.Path;
                        setCookieVars[m].value = value.Value;
                        m++;
                    }
                    rS.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                    cM.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }

                var searchPath = new searchPathSingleObject();
                // Doubled single quotes in the search path are collapsed, e.g. "a''b" becomes
                // "a'b".
                searchPath.Value = docid.Replace("''", "'");
                // Any path containing "/reportVersion" returns an empty string before the report
                // is run.
                if (docid.Contains("/reportVersion")) // Added only for report version
                {
                    return string.Empty;
                }
                // Six run options fill slots 0 to 5. Slot 1 holds the output format and is the
                // only slot replaced on the fallback retry.
                option[] reportOptions = new option[6];

                // Format is matched after trimming and upper-casing, so " excel2007 " maps to
                // spreadsheetML. Any value not listed, including an empty one, keeps the PDF
                // default.
                string reportFormat = "PDF";

                if (format.Trim().ToUpper() == "PDF")
                {
                    reportFormat = "PDF";
                }
                else if (format.Trim().ToUpper() == "DATA")
                {
                    reportFormat = "XML";

                    // For DATA, the CognosDataFormat setting overrides XML, and XML is used again
                    // only if that setting is empty.
                    reportFormat = ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString();
                    if (String.IsNullOrEmpty(reportFormat))
                    {
                        reportFormat = "XML";
                    }
                }
                else if (format.Trim().ToUpper() == "EXCEL2007")
                {
                    reportFormat = "spreadsheetML";
                }
                else if (format.Trim().ToUpper() == "EXCEL2003")
                {
                    reportFormat = "XLWA";
                }
                else if (format.Trim().ToUpper() == "HTML")
                {
                    reportFormat = "HTML";
                }

                runOptionBoolean optionShowQueries = new runOptionBoolean();
                optionShowQueries.name = runOptionEnum.showQueries;
                optionShowQueries.value = false;
                reportOptions[0] = optionShowQueries;

                runOptionStringArray optionOutputFormat = new runOptionStringArray();
                optionOutputFormat.name = runOptionEnum.outputFormat;

                optionOutputFormat.value = new string[] { reportFormat };
                reportOptions[1] = optionOutputFormat;

                runOptionOutputEncapsulation optionOutputEncapsulation = new runOptionOutputEncapsulation();
                optionOutputEncapsulation.name = runOptionEnum.outputEncapsulation;
                optionOutputEncapsulation.value = outputEncapsulationEnum.inline;
                reportOptions[2] = optionOutputEncapsulation;

                // asynchWaitTime and synchReplyTimeLimit take the timeout as given in seconds,
                // unlike the client timeouts set in milliseconds.
                runOptionInt optionAsynchWaitTime = new runOptionInt();
                optionAsynchWaitTime.name = runOptionEnum.asynchWaitTime;
                optionAsynchWaitTime.value = timeout;
                reportOptions[3] = optionAsynchWaitTime;

                runOptionInt optionSynchReplyTimeLimit = new runOptionInt();
                optionSynchReplyTimeLimit.name = runOptionEnum.synchReplyTimeLimit;
                optionSynchReplyTimeLimit.value = timeout;
                reportOptions[4] = optionSynchReplyTimeLimit;

                // Despite the variable name, this option sets delayedExecute to false.
                runOptionBoolean sort = new runOptionBoolean();
                sort.name = runOptionEnum.delayedExecute;
                sort.value = false;
                reportOptions[5] = sort;

                asynchReply asynchReply1;
                // If the first run throws, it is retried once with HTML as the output format,
                // whatever format was requested. An exception from that retry is not caught here;
                // it reaches the outer handlers, which return an empty string.
                try
                {
                    asynchReply1 = rS.run(searchPath, new parameterValue[] { }, reportOptions);
                }
                catch (SoapException ex)
                {
                    Logger4Net.Write(LogLevel.Info, "Unable to get PDF file,trying as HTML");
                    // Each log write has its own empty catch, so a failure while formatting or
                    // writing the SOAP fault does not stop the HTML retry.
                    SoapExceptionHelper soapHelper = new SoapExceptionHelper(ex);
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                    }
                    catch { }
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                    }
                    catch { }
                    reportFormat = "HTML";
                    format = "HTML";
                    runOptionStringArray optionOutputFormat1 = new runOptionStringArray();
                    optionOutputFormat1.name = runOptionEnum.outputFormat;
                    optionOutputFormat1.value = new string[] { reportFormat };
                    reportOptions[1] = optionOutputFormat1;
                    asynchReply1 = rS.run(searchPath, new parameterValue[] { }, reportOptions);
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Info, "Unable to get PDF file,trying as HTML");
                    Logger4Net.WriteException(ex);
                    reportFormat = "HTML";
                    format = "HTML";
                    runOptionStringArray optionOutputFormat1 = new runOptionStringArray();
                    optionOutputFormat1.name = runOptionEnum.outputFormat;
                    optionOutputFormat1.value = new string[] { reportFormat };
                    reportOptions[1] = optionOutputFormat1;
                    asynchReply1 = rS.run(searchPath, new parameterValue[] { }, reportOptions);
                }
                // Polls rS.wait until the reply is complete. If an incomplete reply has no "wait"
                // secondary request, the method returns null directly rather than the empty string
                // used for errors.
                if (!asynchReply1.status.Equals(asynchReplyStatusEnum.complete))
                {
                    while (!asynchReply1.status.Equals(asynchReplyStatusEnum.complete))
                    {
                        if (!hasSecondaryRequest(asynchReply1, "wait"))
                        {
                            return null;
                        }
                        asynchReply1 = rS.wait(asynchReply1.primaryRequest, new parameterValue[] { }, new option[] { });
                    }
                }

                // Prompts are fetched only if some detail reports promptsPending, or a
                // parameter-values detail holds at least one parameter. The scan stops at the
                // first such detail.
                bool fetchPrompts = false;
                baseParameter[] baseParms = new baseParameter[] { };
                for (int i = 0; i < asynchReply1.details.Length; i++)
                {
                    if (asynchReply1.details[i] is asynchDetailReportStatus)
                    {
                        asynchDetailReportStatus status = asynchReply1.details[i] as asynchDetailReportStatus;
                        if (status.status == asynchDetailReportStatusEnum.promptsPending)
                        {
                            fetchPrompts = true;
                            break;
                        }
                    }
                    else if (asynchReply1.details[i] is asynchDetailParameterValues)
                    {
                        asynchDetailParameterValues paramValues = asynchReply1.details[i] as asynchDetailParameterValues;
                        if (paramValues.parameters.Count() > 0)
                        {
                            fetchPrompts = true;
                            break;
                        }
                    }
                }
                if (fetchPrompts)
                {
                    //fetch the prompts
                    option[] options = new option[1];
                    runOptionBoolean optParameters = new runOptionBoolean();
                    optParameters.name = runOptionEnum.parameters;
                    optParameters.value = true;
                    options[0] = optParameters;
                    reportPrimaryRequest pr = asynchReply1.primaryRequest;

                    // getParameters is issued on the search path as a separate request. It is
                    // polled with wait until its status is promptsPending or complete, and the
                    // loop has no other exit except an exception.
                    asynchReply asynchReply2 = rS.getParameters(searchPath, new parameterValue[] { }, new option[] { });
                    pr = asynchReply2.primaryRequest;
                    if (!asynchReply2.status.Equals(asynchReplyStatusEnum.promptsPending) && !asynchReply2.status.Equals(asynchReplyStatusEnum.complete))
                    {
                        while (!asynchReply2.status.Equals(asynchReplyStatusEnum.promptsPending) && !asynchReply2.status.Equals(asynchReplyStatusEnum.complete))

                        {
                            asynchReply2 = rS.wait(asynchReply2.primaryRequest, new parameterValue[] { }, new option[] { });
                        }
                    }
                    // If several parameter details are present, the parameters of the last one are
                    // kept.
                    for (int i = 0; i < asynchReply2.details.Length; i++)
                    {
                        if (asynchReply2.details[i] is asynchDetailParameters)
                        {
                            baseParms = (asynchReply2.details[i] as asynchDetailParameters).parameters;
                        }
                    }
                }
                // With no parameters, testString stays null and GetPromptData is never called.
                if (baseParms.Count() > 0)
                {
                    CognosPromptModelCollection prompts = new CognosPromptModelCollection();
                    foreach (baseParameter parm in baseParms)
                    {
                        // Each baseParameter is cast to parameter. Any other subtype throws
                        // InvalidCastException, which the outer catch turns into an empty string.
                        parameter parameter = (parameter) parm;
                        CognosPromptModel promptModel = new CognosPromptModel();
                        promptModel.Prompt_Label = parameter.name;
                        // The label is URL-encoded, so "Start Date" becomes "Start+Date".
                        // GetPromptData URL-decodes both names before comparing, so it still
                        // matches the plain name on the prompt page.
                        promptModel.Prompt_Label = HttpUtility.UrlEncode(promptModel.Prompt_Label);
                        promptModel.Prompt_DefaultValues = parameter.defaultValue;
                        promptModel.Prompt_Capabilities = parameter.capabilities;
                        promptModel.Prompt_Type = parameter.promptType;
                        promptModel.Prompt_Type_FieldSpecified = parameter.promptTypeSpecified;
                        promptModel.Type = parameter.type;
                        promptModel.Type_Specified = parameter.typeSpecified;

                        string Prompt_ID = "";
                        // Makes one HTTP request to the prompt page per parameter. The Prompt_ID
                        // it reports becomes promptModel.Id and is an empty string if no PNAME
                        // element was read.
                        parmValueItem[] prompt_data = GetPromptData(model, docUID, promptModel.Prompt_Label, timeout, out Prompt_ID);
                        promptModel.Id = Prompt_ID;
                        promptModel.Prompt_Data = prompt_data;
                        promptModel.Prompt_Caption = parameter.caption;
                        promptModel.Prompt_Query = parameter.modelFilterItem;
                        promptModel.Prompt_useValueExpression = parameter.useValueExpression;
                        prompts.Add(promptModel);
                    }
                    testString = XmlHelper.Serialize(prompts);
                }
            }
            catch (SoapException ex)
            {
                // SOAP faults are logged in two forms, each write guarded so that a logging
                // failure is swallowed; the caller receives an empty string.
                testString = string.Empty;
                SoapExceptionHelper soapHelper = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                testString = string.Empty;
            }
            return testString;
        }

        /// <summary>
        /// Builds model.Url + "/rds/reportPrompts/report/" + docUID + "?v=3" and appends CAM_ID,
        /// CAMUsername and CAMPassword query values. Only the user name and password are
        /// URL-encoded; docUID and SessionId are inserted as they are. On an exception the method
        /// returns the part built so far, starting from an empty string.
        /// </summary>
        public string PromptUrl(BIModel model, string docUID)
        {
            var result = string.Empty;
            try
            {
                result = model.Url;
                result = result + "/rds/reportPrompts/report/" + docUID + "?v=3";
                result = result + "&CAM_ID=" + model.SessionId + "&CAMUsername=" + HttpUtility.UrlEncode(model.UserName) + "&CAMPassword=" + HttpUtility.UrlEncode(model.Password);
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Returns the distinct use/display items for the prompt named prompt_name, and sets
        /// Prompt_ID from PNAME text read on the page. Any exception is logged, and the method
        /// returns whatever items were collected before the failure.
        /// </summary>
        private parmValueItem[] GetPromptData(BIModel model, string docUID, string prompt_name, int timeout, out string Prompt_ID)
        {
            // The reader uses no external resolver, parses DTDs, and caps text expanded from
            // entities at 1024 characters.
            XmlReaderSettings config = new XmlReaderSettings();
            config.XmlResolver = null;
            config.ProhibitDtd = false;
            config.DtdProcessing = DtdProcessing.Parse;
            config.MaxCharactersFromEntities = 1024;
            List<simpleParmValueItem> simpleParmValues = new List<simpleParmValueItem>();
            string queryString = PromptUrl(model, docUID);
            Prompt_ID = "";
            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int k = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out k);
                System.Net.ServicePointManager.MaxServicePointIdleTime = k * 1000;
                System.Net.CookieContainer myContainer = new System.Net.CookieContainer();
                if (model.BI_Conn_Type == BIConnectionType.Cognos || model.BI_Conn_Type == BIConnectionType.Cognos_RIA)
                {
                }
                else
                {
                    if (model.BI_Conn_Type == BIConnectionType.POWERBI || model.BI_Conn_Type == BIConnectionType.Tableau)
                    {
                        double receiveTimeout = 0;
                        Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref receiveTimeout, false, false, false);
                    }
                }

                // The logged URL is cut at "&CAM_ID=", so the session id and credentials that
                // PromptUrl appends are not written to the debug log.
                int credentialsIndex = queryString.IndexOf("&CAM_ID=");
                string loggedUrl = credentialsIndex >= 0 ? queryString.Substring(0, credentialsIndex) : queryString;
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + loggedUrl);
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(queryString);


                try
                {
                    // NetworkCredentialsType selects default, default network, or configured
                    // custom credentials. A missing or unparsable value is logged, and the request
                    // continues with no credentials set here.
                    string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);

                    if (connectionType.ToString() == "DefaultCredentials")
                        req.Credentials = System.Net.CredentialCache.DefaultCredentials;

                    if (connectionType.ToString() == "DefaultNetworkCredentials")
                        req.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;

                    if (connectionType.ToString() == "CustomNetworkCredentials")
                    {
                        string user_name = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        req.Credentials = new System.Net.NetworkCredential(user_name, password, domain);
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }

                req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                // A new container is attached only when the model has none, so cookies from this
                // response stay on model.Cookie for later calls.
                if (model.Cookie == null)
                {
                    model.Cookie = myContainer;
                }

                req.CookieContainer = model.Cookie;
                bool isTrue = false;

                // If the setting fails to parse, isTrue becomes false and redirects are turned
                // off.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out isTrue);
                req.AllowAutoRedirect = isTrue;

                if (isTrue)
                {
                    req.AllowAutoRedirect = isTrue;
                    int noOfDirects = 0;
                    // HttpWebRequest rejects a MaximumAutomaticRedirections of 0 with an
                    // ArgumentException. So, with redirects enabled, an unparsable
                    // WebRequestMaxNoOfRedirects ends in the general catch and returns an empty
                    // array.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noOfDirects);
                    req.MaximumAutomaticRedirections = noOfDirects;
                }
                // isTrue is reused here and now holds the IncludeKeepAlive setting, which is false
                // if that setting fails to parse.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out isTrue);
                req.KeepAlive = isTrue;

                req.Timeout = timeout * 1000;
                // Default credentials are used only when no credential type above assigned any.
                if (req.Credentials == null)
                    req.UseDefaultCredentials = true;
                req.Accept = "*/*";
                if (req.Proxy != null)
                    req.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // Sleeps for RequestResponseWaitTime seconds before sending the request; an
                // unparsable value gives 0 and no delay.
                int denominator = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out denominator);
                System.Threading.Thread.Sleep(denominator * 1000);
                byte[] data = null;
                string _html = string.Empty;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                // The whole response body is read into memory through Cookie_Container.ReadFully
                // and then decoded as UTF-8 text.
                using (var response = req.GetResponse())
                using (var stream = response.GetResponseStream())
                    data = Cookie_Container.ReadFully(stream);
                if (data != null)
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(new MemoryStream(data), System.Text.Encoding.UTF8))
                    {
                        _html = sr.ReadToEnd();
                    }
                }
                var _prompt_name = string.Empty;

                // Before parsing, every "- <" sequence becomes "<" and every "&" becomes the
                // character reference "&#38;", so a bare ampersand no longer breaks the XML. The
                // Replace calls on values read below turn the escaped forms back into "&".
                _html = _html.Replace("- <", "<");
                _html = _html.Replace("&", "&#38;");
                using (XmlReader reader = XmlReader.Create(new StringReader(_html), config))
                {
                    // Nested loops walk element names case-insensitively: PAGES, then PAGE, then
                    // P_VALUE, P_TREE or P_TXTBOX. Each loop runs until end of document, not until
                    // its parent closes. So once the first prompt element is entered, the
                    // innermost loop reads all remaining nodes, including PNAME and option
                    // elements of later prompts.
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "PAGES")
                        {
                            reader.Read();
                            while (!reader.EOF)
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "PAGE")
                                {
                                    reader.Read();
                                    while (!reader.EOF)
                                    {
                                        reader.MoveToContent();
                                        if (reader.NodeType == XmlNodeType.Element)
                                        {
                                            if (reader.Name.ToUpper() == "P_VALUE" || reader.Name.ToUpper() == "P_TREE" || reader.Name.ToUpper() == "P_TXTBOX")
                                            {
                                                reader.Read();
                                                while (!reader.EOF)
                                                {
                                                    reader.MoveToContent();
                                                    // _prompt_name holds the most recently read PNAME
                                                    // text and decides whose option lists are collected
                                                    // below.
                                                    if (reader.Name.ToUpper().Trim() == "PNAME")
                                                    {
                                                        _prompt_name = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;","&");
                                                    }
                                                    if (reader.Name.ToUpper().Trim() == "PNAME")
                                                    {
                                                        Prompt_ID = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                                    }
                                                    // Both names are URL-decoded, trimmed and
                                                    // upper-cased before comparing, so "Start+Date" from
                                                    // the caller matches "start date" on the page.
                                                    if (HttpUtility.UrlDecode(_prompt_name).Trim().ToUpper() == HttpUtility.UrlDecode(prompt_name).ToUpper().Trim() && reader.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (reader.Name.ToUpper() == "SELOPTIONS" || reader.Name.ToUpper() == "SELCHOICES")
                                                        {
                                                            // The inner markup of SELOPTIONS or SELCHOICES is
                                                            // wrapped in a root element and loaded into a
                                                            // DataSet, and the first table's rows supply the use
                                                            // and disp columns. ToTable(true) removes identical
                                                            // rows, and a use value already collected is
                                                            // skipped. So the first display text wins, e.g. rows
                                                            // (1,"A") and (1,"B") yield one item 1/"A". A
                                                            // missing column throws and ends in the general
                                                            // catch.
                                                            string history_xml = "<root>" + reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&") + "</root>";
                                                            DataSet ds = new DataSet();
                                                            ds.ReadXml(new StringReader(history_xml));
                                                            if (ds.Tables.Count > 0)
                                                            {
                                                                var result = ds.Tables[0].DefaultView.ToTable(true);

                                                                foreach (DataRow row in result.Rows)
                                                                {
                                                                    simpleParmValueItem parm = new simpleParmValueItem();
                                                                    parm.use = row["use"].ToString();
                                                                    parm.display = row["disp"].ToString();
                                                                    // Each collected value is marked inclusive.
                                                                    parm.inclusive = true;

                                                                    if (!simpleParmValues.Select(r => r.use).Contains(parm.use))
                                                                    {
                                                                        simpleParmValues.Add(parm);
                                                                    }
                                                                }

                                                            }
                                                        }
                                                    }
                                                    reader.Read();
                                                }
                                            }
                                        }
                                        reader.Read();
                                    }
                                }
                                reader.Read();
                            }
                        }
                        reader.Read();
                    }
                }
            }
            catch (SoapException ex)
            {
                // In both catches the exception is only logged. The method then falls through and
                // returns the values collected so far, with Prompt_ID keeping its last assignment.
                SoapExceptionHelper soapHelper = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch{ }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return simpleParmValues.ToArray();
        }

        /// <summary>
        /// Re-indents XML with tabs and CRLF line breaks. Reading with Fragment conformance accepts
        /// several top-level nodes. On any exception the input string is returned unchanged, and
        /// partial output is dropped.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {

            string result = xmlstring;
            try
            {
                StringBuilder stringBuilder = new StringBuilder("");
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Indent = true
                    ,
                    IndentChars = "\t"
                    ,
                    NewLineChars = "\r\n"
                    ,
                    NewLineHandling = NewLineHandling.Replace
                    ,
                    ConformanceLevel = ConformanceLevel.Auto
                };

                using (XmlWriter writer = XmlWriter.Create(stringBuilder, settings))
                {
                    XmlReaderSettings xmlSettings = new XmlReaderSettings()
                    {
                        ConformanceLevel = ConformanceLevel.Fragment
                    };
                    // WriteNode with defattr true copies every node from the reader to the writer,
                    // including default attributes.
                    XmlReader reader = XmlReader.Create(new StringReader(xmlstring), xmlSettings);
                    writer.WriteNode(reader, true);
                }
                return stringBuilder.ToString();
            }
            catch (SoapException ex)
            {
                SoapExceptionHelper soapHelper = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
                return result;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                return result;
            }
        }
    }
}
