/*
 * Turns prompt selections from the portal into report-service parameters and uses them to ask the
 * report service for the queries a report runs. ExtractPromptsFORURL and ExtractPrompts read the
 * same inputs: an ampersand-joined name=value parameter string and an XML list of prompts. The
 * first builds a URL fragment of p_ prompt choices and the second builds a parameterValue array.
 * GetQuery runs the report with prompting off to learn whether it needs prompts, may append
 * default prompt values to the caller's Parameters, then validates the report with
 * ExtractPrompts's array and returns the query info. GetReportQuery pulls each nativeCommandText
 * out of that result into a Queries document. GetReportXML wraps GetMetadataString, and it and
 * GetReportQuery log failures instead of throwing them.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Xml;
using cognosdotnet_10_2;
using System.IO;
using System.Web;
using System.IO.Compression;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common.Security;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Get the modified parameters string with the values chosen from the portal
        /// </summary>
        /// <param name="Parameters">parameters string with default values</param>
        /// <param name="prompts">prompts string from portal</param>
        /// <returns></returns>
        public string ExtractPromptsFORURL(string Parameters, string prompts)
        {
            // ServicePointManager settings are static, so these lines change every HTTP connection
            // in the process, not only this call. The same block is repeated in ExtractPrompts,
            // GetReportQuery and GetQuery.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            // The callback accepts a server certificate only when validation reported no SSL
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
            (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            int MaxServicePointIdleTimeValue = 100;
            // The setting is in seconds. If it is not an integer, TryParse overwrites the 100
            // default with 0, so the idle time becomes 0 ms. A setting of 30 gives 30000 ms.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeValue);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeValue * 1000;

            string str = string.Empty;
            // Each deserialized prompt has a Prompt_Label and, in Prompt_Data, the values it
            // offers, each with a use and a display text.
            CognosPromptModelCollection model = XmlHelper.Deserialize<CognosPromptModelCollection>(prompts);
            string[] separators = new string[] { "&" };
            // Parameters looks like "Region=East#_#West&Year=2020". Pairs are split on '&', and a
            // value can hold several selections joined by "#_#".
            string[] the_parameters = Parameters.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // The prefix is added whenever the prompt list is not empty, even if no parameter ends
            // up matching a prompt.
            if (model.Count > 0)
                str += "run.prompt=false&";
            foreach (CognosPromptModel col in model)
            {
                separators = new string[] { "#_#" };
                string[] eql = new string[] { "=" };
                string label = "";
                // Names are compared after URL-decoding, trimming and upper-casing, so "region"
                // matches a prompt labelled "Region". A pair with no value is skipped, and if
                // several pairs match, the last one wins.
                foreach (string our_parameter in the_parameters)
                {
                    string[] eql_splitvalues = our_parameter.Split(eql, StringSplitOptions.RemoveEmptyEntries);
                    if (eql_splitvalues.Count() > 0 && !string.IsNullOrEmpty(HttpUtility.UrlDecode(eql_splitvalues[0])) && HttpUtility.UrlDecode(eql_splitvalues[0]).ToString().Trim().ToUpper() == HttpUtility.UrlDecode(col.Prompt_Label).Trim().ToUpper() && eql_splitvalues.Count() > 1)
                    {
                        label = HttpUtility.UrlDecode(eql_splitvalues[1]);
                    }
                }
                string[] varr = label.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                // With no matching pair, label stays empty and this prompt is left out of the
                // fragment.
                if (label.Count() > 0)
                {

                    // The prompt label goes in as it is, while each option value below is
                    // XML-escaped and then URL-encoded, so quotes and angle brackets in values
                    // survive both the attribute and the query string.
                    str += "p_" + col.Prompt_Label + "=<selectChoices>";
                    foreach (string each in varr)
                    {
                        foreach (simpleParmValueItem i in col.Prompt_Data)
                        {
                            // This is a substring test. Every offered value whose trimmed display
                            // text occurs in the selection adds an option, so the selection "East
                            // Coast" adds both "East" and "East Coast" if both are offered.
                            if (each.Contains(i.display.ToString().Trim()))
                            {
                                str += "<selectOption useValue=\"" + HttpUtility.UrlEncode(System.Security.SecurityElement.Escape(i.use.ToString())) + "\" displayValue=\"" + HttpUtility.UrlEncode(System.Security.SecurityElement.Escape(i.display.ToString())) + "\"/>";
                            }
                        }
                    }
                    str += "</selectChoices>&";
                }
            }
            // Example: a Region prompt offering use "E" with display "East", and the parameter
            // "Region=East", give "run.prompt=false&p_Region=<selectChoices><selectOption
            // useValue=\"E\" displayValue=\"East\"/></selectChoices>&", which keeps the trailing
            // '&'.
            return str;
        }

        /// <summary>
        /// Get the modified parameterValue array with the values chosen from the portal
        /// </summary>
        /// <param name="Parameters">parameters string with default values</param>
        /// <param name="prompts">prompts string from portal</param>
        private static parameterValue[] ExtractPrompts(string Parameters, string prompts)
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
            (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            int MaxServicePointIdleTimeValue = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeValue);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeValue * 1000;

            CognosPromptModelCollection model = XmlHelper.Deserialize<CognosPromptModelCollection>(prompts);
            string[] separators = new string[] { "&" };
            string[] the_parameters = Parameters.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // There is one slot per prompt. Filled entries are packed from index 0 by pv_index,
            // and slots that stay null are dropped by the compaction at the end.
            parameterValue[] the_parameters_tosend = new parameterValue[model.Count];
            int pv_index = 0;

            foreach (CognosPromptModel col in model)
            {
                separators = new string[] { "#_#" };
                string[] eql = new string[] { "=" };
                string label = "";
                foreach (string our_parameter in the_parameters)
                {
                    string[] eql_splitvalues = our_parameter.Split(eql, StringSplitOptions.RemoveEmptyEntries);
                    // The name match is the same as in ExtractPromptsFORURL: decoded, trimmed and
                    // case-insensitive, with the last matching pair winning.
                    if (eql_splitvalues.Count() > 0 && !string.IsNullOrEmpty(HttpUtility.UrlDecode(eql_splitvalues[0])) && HttpUtility.UrlDecode(eql_splitvalues[0]).ToString().Trim().ToUpper() == HttpUtility.UrlDecode(col.Prompt_Label).Trim().ToUpper() && eql_splitvalues.Count() > 1)
                    {
                        label = HttpUtility.UrlDecode(eql_splitvalues[1]);
                    }
                }
                string[] varr = label.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                int vcount = 0;
                // There is one item per "#_#"-separated selection, so "East#_#West" gives two
                // items.
                parmValueItem[] PV = new parmValueItem[varr.Count()];
                if (label.Count() > 0)
                {
                    foreach (string each in varr)
                    {
                        string use = string.Empty;
                        string display = string.Empty;
                        string teach = each.Trim();
                        // A selection can carry a "(#0#)" or "(#1#)" marker. Only the first
                        // non-empty piece is kept, so "East(#1#)" and "(#0#)East" both become
                        // "East", and a selection made only of markers becomes empty.
                        string[] each_splitvalues = teach.Split(new string[] { "(#0#)", "(#1#)" }, StringSplitOptions.RemoveEmptyEntries);
                        if (each_splitvalues.Count() > 0)
                        {
                            teach = each_splitvalues.FirstOrDefault();
                        }
                        else
                        {
                            teach = string.Empty;
                        }
                        // When the prompt offers values, use and display come from the last
                        // offered value whose display text occurs in the selection, and both stay
                        // empty if none does. When it offers none, as with a free-text prompt, the
                        // selection itself is both use and display.
                        if (col.Prompt_Data.Count() > 0)
                        {
                            foreach (simpleParmValueItem i in col.Prompt_Data)
                            {
                                if (teach.Contains(i.display.ToString().Trim()))
                                {
                                    use = i.use.ToString();
                                    display = i.display.ToString();
                                }
                            }
                        }
                        else
                        {
                            use = teach;
                            display = teach;
                        }
                        simpleParmValueItem X = new simpleParmValueItem();
                        X.use = use;
                        X.display = display;
                        // Every item is marked inclusive.
                        X.inclusive = true;
                        PV[vcount] = X;
                        vcount++;
                    }
                    the_parameters_tosend[pv_index] = new parameterValue();
                    // The name is the URL-decoded label, unlike the raw label written by
                    // ExtractPromptsFORURL.
                    the_parameters_tosend[pv_index].name = HttpUtility.UrlDecode(col.Prompt_Label);
                    the_parameters_tosend[pv_index].value = PV;
                    pv_index++;
                }
            }
            // The second pass still sends parameters whose names match no prompt in the list,
            // using each selection as both use and display value.
            foreach (string each_param in the_parameters)
            {
                CognosPromptModel the_param_exists;
                separators = new string[] { "=" };
                string[] each_param_splitvalues = each_param.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                if (each_param_splitvalues.Count() > 0)
                {
                    // The lookup uses the same decoded, trimmed, case-insensitive name comparison
                    // as the first pass.
                    the_param_exists = model.Where(r => HttpUtility.UrlDecode(r.Prompt_Label).Trim().ToUpper() == HttpUtility.UrlDecode(each_param_splitvalues[0]).ToString().Trim().ToUpper()).FirstOrDefault();
                    if (the_param_exists == null)
                    {
                        // The array grows by one slot for each unmatched name. The slot stays null
                        // when the pair has no value, and the compaction below removes it.
                        Array.Resize(ref the_parameters_tosend, the_parameters_tosend.Length + 1);
                        string label = "";
                        if (each_param_splitvalues.Count() > 1)
                        {
                            label = HttpUtility.UrlDecode(each_param_splitvalues[1]);
                            separators = new string[] { "#_#" };
                            string[] varr = label.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                            int vcount = 0;
                            parmValueItem[] PV = new parmValueItem[varr.Count()];
                            if (label.Count() > 0)
                            {
                                foreach (string each in varr)
                                {
                                    string use = string.Empty;
                                    string display = string.Empty;
                                    string teach = each.Trim();
                                    string[] each_splitvalues = teach.Split(new string[] { "(#0#)", "(#1#)" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (each_splitvalues.Count() > 0)
                                    {
                                        teach = each_splitvalues.FirstOrDefault();
                                    }
                                    else
                                    {
                                        teach = string.Empty;
                                    }
                                    use = teach;
                                    display = teach;



                                    simpleParmValueItem X = new simpleParmValueItem();
                                    X.use = use;
                                    X.display = display;
                                    X.inclusive = true;
                                    PV[vcount] = X;
                                    vcount++;
                                }
                                the_parameters_tosend[pv_index] = new parameterValue();
                                the_parameters_tosend[pv_index].name = HttpUtility.UrlDecode(each_param_splitvalues[0]);
                                the_parameters_tosend[pv_index].value = PV;
                                pv_index++;
                            }
                        }
                    }
                }
            }
            // Compaction counts non-null entries with a name and copies them in order. Example:
            // three prompts where only the second matches, plus one extra pair "X=1", fill [P2, X,
            // null, null], which becomes [P2, X].
            int count = 0;
            foreach (parameterValue each in the_parameters_tosend.ToList())
            {
                if (each != null && !String.IsNullOrEmpty(each.name))
                {
                    count++;
                }
            }

            parameterValue[] the_parameters_tosend_new = new parameterValue[count];
            int count_new = 0;

            foreach (parameterValue each in the_parameters_tosend.ToList())
            {
                if (each != null && !String.IsNullOrEmpty(each.name))
                {
                    the_parameters_tosend_new[count_new] = each;
                    count_new++;
                }
            }
            return the_parameters_tosend_new;
        }


        /// <summary>
        /// Returns the XML metadata of the report from the defaultmetadata of the report
        /// </summary>
        /// <param name="model">BIModel object</param>
        /// <param name="docid">defaultmetadata of the report</param>
        /// <param name="format">different report formats</param>
        /// <param name="timeout">timeout value in sec</param>
        /// <returns>report XML metadata</returns>
        public string GetReportXML(BIModel model, string docid, string format, int timeout)
        {
            // On any failure the empty string is returned, so callers cannot tell a failure from
            // empty metadata.
            string str = string.Empty;
            try
            {
                str = GetMetadataString(model, docid, format, timeout);
            }
            catch (SoapException ex)
            {
                Selvivik.Common.Helper.SoapExceptionHelper soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);
                // SOAP faults are logged twice, in two formats, and each write has its own try so
                // that a failure while logging does not escape this method.
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return str;
        }

        /// <summary>
        /// Get Report Query from the defaultmetadata of the report
        /// </summary>
        /// <param name="model">BIModel object</param>
        /// <param name="docid">defaultmetadata of the report</param>
        /// <param name="docUID">docUID of report,folder and catalog</param>
        /// <param name="format">different report format</param>
        /// <param name="Parameters">report parameters</param>
        /// <param name="timeout">timeout value in sec</param>
        /// <param name="Is_New">New Report</param>
        /// <returns>Report Query</returns>
        public string GetReportQuery(BIModel model, string docid, string docUID, string format, ref string Parameters, int timeout, bool Is_New)
        {
            string str = string.Empty;
            // With a null resolver no external resources are fetched. DTDs are parsed, but entity
            // expansion is capped at 1024 characters.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int MaxServicePointIdleTimeValue = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeValue);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeValue * 1000;
                // GetQuery may append default prompt values to Parameters, and through ref that
                // change reaches this method's caller.
                string full_xml = GetQuery(model, docid, docUID, format, ref Parameters, timeout, Is_New);
                // A null or empty query result gives an empty string, not an empty Queries
                // element.
                if (!string.IsNullOrEmpty(full_xml))
                {
                    str = "<Queries>";
                    // Every ampersand becomes "&#38;" so that bare '&' in query text does not
                    // break parsing. An existing "&amp;" comes out of the reader as the text
                    // "&amp;", which the Replace calls below turn back into '&'.
                    full_xml = full_xml.Replace("&", "&#38;");
                    XmlReader xreader = XmlReader.Create(new StringReader(full_xml), settings);
                    // MoveToContent skips to the next content node. ReadInnerXml consumes a
                    // matched element, and Read moves on in every case.
                    while (!xreader.EOF)
                    {
                        xreader.MoveToContent();
                        string name = string.Empty;
                        string query_name = string.Empty;
                        string query = string.Empty;
                        if (xreader.NodeType == XmlNodeType.Element && xreader.Name.Trim().ToUpper() == "PROPERTY")
                        {
                            if (xreader.HasAttributes)
                            {
                                name = Convert.ToString(xreader.GetAttribute("name")).Replace("&#38;", "&");
                                query_name = Convert.ToString(xreader.GetAttribute("queryName")).Replace("&#38", "&").Replace("&amp;", "&");
                            }
                            // Only elements named Property, with a name attribute of
                            // nativeCommandText (any case), contribute. Their inner XML is the
                            // query text and their queryName attribute names it.
                            if (name.Trim().ToUpper() == "NATIVECOMMANDTEXT")
                            {
                                query = xreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                if (!string.IsNullOrEmpty(query_name) && !string.IsNullOrEmpty(query))
                                {
                                    // Name and query text are concatenated without escaping, so
                                    // the result has the shape <Queries><Query>
                                    // <Name>…</Name><QueryText>…</QueryText></Query>…</Queries>.
                                    str += "<Query> <Name>" + query_name + "</Name><QueryText>" + query + "</QueryText></Query>";
                                }
                            }
                        }
                        xreader.Read();
                    }
                    str += "</Queries>";
                    // The assembled document passes through ReAlignxml before it is logged and
                    // returned.
                    str = ReAlignxml(str);
                    Logger4Net.Write(LogLevel.Info, "Report Query for: " + docid + System.Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, str);
                }
            }
            catch (SoapException ex)
            {
                Selvivik.Common.Helper.SoapExceptionHelper soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return str;
        }

        /// <summary>
        /// Returns the query to be run for a given report using the prompt values
        /// </summary>
        public string GetQuery(BIModel model, string docid, string docUID, string format, ref string Parameters, int timeout, bool Is_New)
        {
            string str = string.Empty;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int MaxServicePointIdleTimeValue = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTimeValue);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTimeValue * 1000;
                CookieContainer cookies = new CookieContainer();
                // For every connection type except the two Selenium browser types,
                // CheckSeleniumConnection is called with true, and the wait time it reports is
                // discarded.
                if (model.BI_Conn_Type != BIConnectionType.SeleniumBrowser && model.BI_Conn_Type != BIConnectionType.SeleniumBrowserCognos)
                {
                    double seleniumwaittime = 0.0;
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref seleniumwaittime);
                }

                reportService1 svc = new reportService1();
                svc.Url = model.Url;
                // timeout is in seconds. For example, 120 becomes 120000 ms for both services.
                svc.Timeout = timeout * 1000; // to millisecond
                contentManagerService1 csvc = new contentManagerService1();
                csvc.Url = model.Url;
                csvc.Timeout = timeout * 1000; // to millisecond
                searchPathSingleObject rootNode = new searchPathSingleObject();
                rootNode.Value = "~";
                biBusHeader hdr = new biBusHeader();
                // The session id travels to the services as a cookie named cam_passport in the bus
                // header.
                cookieVar[] cookieVar1 = new cookieVar[1];
                cookieVar1[0] = new cookieVar();
                cookieVar1[0].name = "cam_passport";
                // If the session is no longer alive, the model's cached session, cookies and web
                // session are cleared and a new session id is created. The model is changed in
                // place, so later calls reuse the new session.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                cookieVar1[0].value = model.SessionId;
                hdrSession hsess = new hdrSession();
                hsess.cookieVars = cookieVar1;
                hdr.hdrSession = hsess;
                // A header cached for this model id takes precedence over the one built above, so
                // in that case the freshly set cam_passport value is not used. Both services share
                // one header object.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    svc.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    csvc.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    svc.biBusHeaderValue = hdr;
                    csvc.biBusHeaderValue = hdr;
                }
                // Cookies held for Additional_url are copied into setCookieVars. This changes the
                // shared header, and a cached header keeps them for later calls.
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] additionalcookies = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int h = 0;
                    foreach (System.Net.Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        additionalcookies[h] = new setCookieVar();
                        additionalcookies[h].domain = cookie.Domain;
                        additionalcookies[h].name = cookie.Name;
                        additionalcookies[h].path = cookie.Path;
                        additionalcookies[h].value = cookie.Value;
                        h++;
                    }
                    svc.biBusHeaderValue.hdrSession.setCookieVars = additionalcookies;
                    csvc.biBusHeaderValue.hdrSession.setCookieVars = additionalcookies;
                }
                searchPathSingleObject spath = new searchPathSingleObject();
                // Doubled quotes are collapsed and everything from "/reportVersion" on is dropped,
                // so "X/reportVersion[1]" addresses report X.
                spath.Value = docid.Replace("''", "'").Split(new string[] { "/reportVersion" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                option[] options = new option[6];
                string fm = "PDF";
                // The format maps as follows: PDF stays PDF, DATA uses the CognosDataFormat
                // setting (or XML when that is empty), EXCEL2007 gives spreadsheetML, EXCEL2003
                // gives XLWA and HTML stays HTML. Any other value keeps the PDF default.
                if (format.Trim().ToUpper() == "PDF") { fm = "PDF"; } else if (format.Trim().ToUpper() == "DATA") { fm = "XML"; fm = ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString(); if (String.IsNullOrEmpty(fm)) { fm = "XML"; } }
                else if (format.Trim().ToUpper() == "EXCEL2007") { fm = "spreadsheetML"; } else if (format.Trim().ToUpper() == "EXCEL2003") { fm = "XLWA"; } else if (format.Trim().ToUpper() == "HTML") { fm = "HTML"; }
                runOptionBoolean saveOutput = new runOptionBoolean(); //save output
                saveOutput.name = runOptionEnum.saveOutput;
                // The output is not saved on the server.
                saveOutput.value = false;
                options[0] = saveOutput;
                runOptionStringArray outputFormat = new runOptionStringArray(); //output format
                outputFormat.name = runOptionEnum.outputFormat;
                outputFormat.value = new string[] { fm };
                options[1] = outputFormat;
                runOptionOutputEncapsulation encapsulation = new runOptionOutputEncapsulation();
                encapsulation.name = runOptionEnum.outputEncapsulation;
                encapsulation.value = outputEncapsulationEnum.HTMLFragment;
                options[2] = encapsulation;
                runOptionInt primaryWait = new runOptionInt();
                primaryWait.name = runOptionEnum.primaryWaitThreshold;
                // Both wait thresholds take the timeout in seconds, the same number the services'
                // millisecond timeout was derived from.
                primaryWait.value = timeout;
                options[3] = primaryWait;
                runOptionInt secondaryWait = new runOptionInt();
                secondaryWait.name = runOptionEnum.secondaryWaitThreshold;
                secondaryWait.value = timeout;
                options[4] = secondaryWait;
                runOptionBoolean prompt = new runOptionBoolean();
                prompt.name = runOptionEnum.prompt;
                // With prompting off, the run does not stop to present prompt pages, and the
                // details are checked for promptRequired instead.
                prompt.value = false;
                options[5] = prompt;
                asynchReply reportResponse;
                try
                {
                    // The first run sends no parameters. It only serves to learn whether the
                    // report needs prompts.
                    reportResponse = svc.run(spath, new parameterValue[] { }, options);
                }
                catch (SoapException e)
                {
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    Selvivik.Common.Helper.SoapExceptionHelper soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(e);
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(e));
                    }
                    catch { }

                    try
                    {
                        Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                    }
                    catch { }

                    // After any failure of the first run, the run is retried once as HTML, and
                    // format changes too, so GetReportPrompts below receives "HTML". A second
                    // failure goes to the outer catch.
                    fm = "HTML";
                    format = "HTML";
                    runOptionStringArray htmlFormat = new runOptionStringArray();
                    htmlFormat.name = runOptionEnum.outputFormat;
                    htmlFormat.value = new string[] { fm };
                    options[1] = htmlFormat;
                    reportResponse = svc.run(spath, new parameterValue[] { }, options);
                }
                catch (Exception e)
                {
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    Logger4Net.WriteException(e);
                    fm = "HTML";
                    format = "HTML";
                    runOptionStringArray htmlFormat = new runOptionStringArray();
                    htmlFormat.name = runOptionEnum.outputFormat;
                    htmlFormat.value = new string[] { fm };
                    options[1] = htmlFormat;
                    reportResponse = svc.run(spath, new parameterValue[] { }, options);
                }

                // The reply is polled with wait for as long as it offers a "wait" secondary
                // request. If it offers none before completing, the method returns null, and
                // GetReportQuery treats null like an empty result.
                if (!reportResponse.status.Equals(asynchReplyStatusEnum.complete))
                {
                    while (!reportResponse.status.Equals(asynchReplyStatusEnum.complete))
                    {
                        if (hasSecondaryRequest(reportResponse, "wait"))
                        {
                            reportResponse = svc.wait(reportResponse.primaryRequest, new parameterValue[] { }, new option[] { });
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                bool is_prompt = false;
                // A prompt is needed when any detail is a report status of promptRequired, or a
                // parameter-values detail listing at least one parameter. The scan stops at the
                // first such detail.
                for (int i = 0; i < reportResponse.details.Length; i++)
                {
                    if (reportResponse.details[i] is asynchDetailReportStatus)
                    {
                        if ((reportResponse.details[i] as asynchDetailReportStatus).status != asynchDetailReportStatusEnum.promptRequired)
                        {
                            continue;
                        }
                        else
                        {
                            is_prompt = true;
                            break;
                        }
                    }
                    else if (reportResponse.details[i] is asynchDetailParameterValues)
                    {
                        if ((reportResponse.details[i] as asynchDetailParameterValues).parameters.Count() > 0)
                        {
                            is_prompt = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }

                if (is_prompt)
                {
                    string[] separators = new string[] { "&" };
                    string[] eql = new string[] { "=" };
                    string[] the_parameters = Parameters.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    // The prompt definitions are fetched as XML. They are needed both for the
                    // defaults added below and for ExtractPrompts.
                    string prompts = GetReportPrompts(model, docid, format, docUID, timeout);
                    if (!String.IsNullOrEmpty(prompts))
                    {
                        CognosPromptModelCollection pcols = XmlHelper.Deserialize<CognosPromptModelCollection>(prompts);
                        foreach (CognosPromptModel col in pcols)
                        {
                            bool is_promptalready_loaded = false;
                            foreach (string each_parameter in the_parameters)
                            {
                                string[] eql_values = each_parameter.Split(eql, StringSplitOptions.RemoveEmptyEntries);
                                // This check uses a substring match, unlike the exact match in
                                // ExtractPrompts. A parameter named "RegionCode" counts as having
                                // loaded the prompt "Region".
                                if (eql_values.Length >= 1 && HttpUtility.UrlDecode(eql_values[0]).ToUpper().Contains(HttpUtility.UrlDecode(col.Prompt_Label).ToUpper()))
                                {
                                    is_promptalready_loaded = true;
                                }
                            }
                            if (!is_promptalready_loaded)
                            {
                                // Only for a new report is each prompt that was not loaded given
                                // its default from GetPromptDisplayBoxString. The default is
                                // appended with a trailing '&' and reaches the caller through ref
                                // Parameters.
                                if (Is_New == true)
                                {
                                    string ps = col.GetPromptDisplayBoxString();
                                    if (!String.IsNullOrEmpty(ps))
                                    {
                                        Parameters += ps + "&";
                                    }
                                }
                            }
                        }
                    }
                    // Validation with parameters happens only when there are prompt definitions
                    // and a non-blank parameter string. Otherwise str stays empty.
                    if (!string.IsNullOrEmpty(prompts) && !string.IsNullOrEmpty(Parameters.Trim()))
                    {
                        Logger4Net.Write(LogLevel.Debug, Parameters);
                        parameterValue[] the_parameters_tosend = ExtractPrompts(Parameters, prompts);
                        try
                        {
                            // validate, unlike run, returns the query information used below.
                            reportResponse = svc.validate(spath, the_parameters_tosend, new option[] { });
                        }
                        catch (System.Exception)
                        {
                            Logger4Net.Write(LogLevel.Debug, Parameters);
                            foreach (var param in prompts.Split('^'))
                            {
                                Logger4Net.Write(LogLevel.Debug, param);
                            }
                            throw;
                        }
                        // If several validation details are present, the last one's query info is
                        // kept.
                        for (int i = 0; i < reportResponse.details.Length; i++)
                        {
                            if (reportResponse.details[i] is asynchDetailReportValidation)
                            {
                                str = (reportResponse.details[i] as asynchDetailReportValidation).queryInfo.Value;
                            }
                        }
                    }
                }
                else
                {
                    // A report that needs no prompts is validated without parameters.
                    reportResponse = svc.validate(spath, new parameterValue[] { }, new option[] { });
                    for (int i = 0; i < reportResponse.details.Length; i++)
                    {
                        if (reportResponse.details[i] is asynchDetailReportValidation)
                        {
                            str = (reportResponse.details[i] as asynchDetailReportValidation).queryInfo.Value;
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                // As elsewhere, SOAP faults are logged in two formats, each write guarded so that
                // a logging failure cannot escape, and str keeps whatever it held.
                Selvivik.Common.Helper.SoapExceptionHelper soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return str;
        }
    }
}
