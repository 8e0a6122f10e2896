/*
 * Fetches one BusinessObjects report as a byte array and picks one of two paths from the model's
 * SDK type. On the .NET SDK path a ReportEngine call refreshes the document and reports whether
 * prompts must be filled. A second call then sends the refresh together with prompt answers, taken
 * from the Parameters string or from default or previous values, and the returned view is turned
 * into bytes for the requested format. On the REST path the same Parameters string, or the prompt
 * defaults from GetReportPrompts, is built into an XML parameters body and PUT to the document's
 * parameters endpoint with the session token and cookies, and the document or report is then
 * fetched with GET. For DATA, the downloaded CSV goes through a temp file and a DataTable and is
 * rewritten as quoted CSV of at most row_count rows.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Action = BusinessObjects.DSWS.ReportEngine.Action;

namespace Selvivik.Data
{
    /// <summary>This class uses the SAP Web services API to access content in SAP reports.
    /// 
    /// The returned content can be of types HTML, PDF, EXCEL2007, EXCEL2003 and DATA as required by the caller.
    /// 
    /// It fills the prompts associated with the requested report. The prompt can be either a discrete, a multi value or a range prompt. Suitable values are filled in the prompt by looking up in the arguments before retrieving the report.
    /// </summary>

    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// This function creates a session with the SAP BO Server and retrieves the requested report.
        /// a) With the .NET SDK the report engine service is called to refresh the document. If the document has prompts then discrete, multi value or range prompt values are filled in them, either from the arguments or from their default or previous values, and the view is retrieved in the requested format.
        /// b) Otherwise the REST API is used: the prompt answers are sent to the document parameters and the document is then downloaded in the requested format.
        /// The report is returned back to the caller as an array of bytes.
        /// </summary>
        /// <param name="model">Bimodel object with the connection parameters needed to establish a connection with the SAP BO Server.</param>
        /// <param name="docid">id of the report that needs to be retrieved.</param>
        /// <param name="Parameters">the arguments.</param>
        /// <param name="row_count">number of the rows that needs to be retrieved.</param>
        /// <param name="B_model_type">BI Model Type.</param>
        /// <param name="Is_New">Is Default.</param>
        /// <param name="timeout">timeout of the requests.</param>
        /// <param name="format">requested format: PDF, EXCEL2007, EXCEL2003, HTML, XML, WEBI or DATA.</param>
        /// <returns>
        /// Output - Returns the Report in the array of bytes.
        /// </returns>
        public byte[] GetHtmlReportDocumentData(BIModel model, string docid, string Parameters, int row_count, BIModelType B_model_type, bool Is_New, int timeout, string format)
        {
            // Stays null unless a branch below assigns it, so callers get null for formats that no
            // branch handles, for a null view, or when the .NET session could not be created.
            byte[] returnData = null;
            DocumentInformation resultDocument = null;

            // These ServicePointManager settings are static and affect every later HttpWebRequest
            // in the process, not only the requests in this call; turning Expect100Continue off
            // makes the PUT bodies below go out without waiting for a 100 Continue reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

          
            // The setting is read in seconds; a value of 30 gives 30000 ms. Int32.TryParse writes
            // 0 to its out argument when parsing fails, so a non-numeric setting yields an idle
            // time of 0 rather than the initial 100.
            int maxidletime = 100;
            Int32.TryParse((ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"]).ToString(), out maxidletime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = maxidletime * 1000; // convert into milli seconds

            // Decides whether each REST parameter element also carries a technicalName element; a
            // missing or non-boolean value parses to false.
            bool Is_Tech_name = false;
            Boolean.TryParse((ConfigSharedData.Instance.ConfigSettings["SAPUseTechName"]).ToString(), out Is_Tech_name);

            // Only a non-null SDK type equal to DOTNET takes the web services path; a null
            // sap_bi_sdk_type or any other type falls through to the REST path.
            if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
            {
                // CreateSAPSession is expected to populate model.wSession; if it stays null, the
                // whole block below is skipped and null is returned.
                CreateSAPSession(model);

                if (model.wSession != null)
                {
                    try
                    {
                        // Applies the caller's timeout to the web services connection; any
                        // exception raised while setting it is ignored, so retrieval goes on with
                        // the connection's existing timeout.
                        if (model.wSession != null)
                        {
                            model.wSession.Connection.TimeOut = timeout;
                        }
                    }
                    catch (Exception ex)
                    { 
                    }
                
                
                // Only the first URL the session lists for the ReportEngine service is used to get
                // the engine instance.
                string[] reportURLs = model.wSession.GetAssociatedServicesURL("ReportEngine");
                ReportEngine rptEngine = BusinessObjects.DSWS.ReportEngine.ReportEngine.GetInstance(model.wSession, reportURLs[0]);
                ViewSupport viewSupport = new ViewSupport();
                // PDF is only the starting value; each format branch below overwrites
                // OutputFormat.
                viewSupport.OutputFormat = OutputFormatType.PDF;            

                // RetrieveView is set only for PDF, the Excel formats, HTML and DATA. XML and WEBI
                // change just the output format, and the switch after the second call has no case
                // for them, so on this path they end with returnData null.
                RetrieveData retData = new RetrieveData();
                // The format is upper-cased and trimmed before every comparison, so values such as
                // "pdf " or "Html" match too.
                if (format.ToUpper().Trim() == "PDF")
                {
                    viewSupport.OutputFormat = OutputFormatType.PDF;
                    viewSupport.ViewMode = ViewModeType.FULLPAGE;
                    viewSupport.ViewType = ViewType.SNAPSHOT;
                    var retrValues = new RetrieveBinaryView();
                    retrValues.ViewSupport = viewSupport;
                    retData.RetrieveView = retrValues;
                }
                else if (format.ToUpper().Trim() == "EXCEL2003" || format.ToUpper().Trim() == "EXCEL2007")
                {
                    // Both Excel names request EXCEL2007 output here, so an EXCEL2003 request on
                    // the .NET path receives 2007-format content; the REST path below treats the
                    // two names differently.
                    viewSupport.OutputFormat = OutputFormatType.EXCEL2007;
                    viewSupport.ViewMode = ViewModeType.FULLPAGE;
                    viewSupport.ViewType = ViewType.SNAPSHOT;
                    var retrValues = new RetrieveBinaryView();
                    retrValues.ViewSupport = viewSupport;
                    retData.RetrieveView = retrValues;
                }
                else if (format.ToUpper().Trim() == "XML")
                {
                    viewSupport.OutputFormat = OutputFormatType.XML;
                }
                else if (format.ToUpper().Trim() == "HTML")
                {
                    // HTML is fetched as character content for a single report page, not as a
                    // full-document binary snapshot.
                    viewSupport.OutputFormat = OutputFormatType.HTML;
                    viewSupport.ViewMode = ViewModeType.REPORT_PAGE;
                    viewSupport.ViewType = ViewType.FULL;
                    var retrValues = new RetrieveCharacterView();
                    retrValues.ViewSupport = viewSupport;
                    retData.RetrieveView = retrValues;
                }
                else if (format.ToUpper().Trim() == "WEBI")
                {
                    viewSupport.OutputFormat = OutputFormatType.HTML;
                }
                else if (format.ToUpper().Trim() == "DATA")
                {
                    // DATA asks for the document's data in XML form as character content; that XML
                    // is later stripped of the data provider tag's attributes and passed to
                    // ParseSAPDATA.
                    viewSupport.ViewMode = ViewModeType.DATA;
                    viewSupport.ViewType = ViewType.FULL;
                    viewSupport.OutputFormat = OutputFormatType.XML;
                    var retrValues = new RetrieveCharacterView();
                    retrValues.ViewSupport = viewSupport;
                    retData.RetrieveView = retrValues;
                }


                RetrieveMustFillInfo retrMustFill = new RetrieveMustFillInfo();

                RetrievePromptsInfo retrPromptsInfo = new RetrievePromptsInfo();
                retrMustFill.RetrievePromptsInfo = retrPromptsInfo;

                // The first call carries a single Refresh action and asks for prompt info, data
                // source parameter values and query context, so the response shows whether prompts
                // must be answered before the real retrieval.
                Action[] actions = new Action[1];
                Navigate navig = new NavigateToLastPage();
                actions[0] = new Refresh();

                var mustfillRetr = new RetrieveMustFillInfo();
                mustfillRetr.RetrievePromptsInfo = new RetrievePromptsInfo();
                mustfillRetr.RetrieveDataSourceParameterValues = new RetrieveDataSourceParameterValues();
                mustfillRetr.RetrieveQueryContext = new RetrieveQueryContext();
                // This first result is used only for MustFillPrompts and PromptInfo; the view that
                // is returned comes from the second call below.
                resultDocument = rptEngine.GetDocumentInformation(docid, mustfillRetr, actions, navig, retData);

                // When prompts are required, the action list grows to two entries, Refresh and
                // then the FillPrompts filled at index 1 after the loops. Otherwise the single
                // Refresh built above is reused for the second call.
                if (resultDocument.MustFillPrompts == true)
                {
                    actions = new Action[2];
                    actions[0] = new Refresh();

                    PromptInfo[] promptInfo = resultDocument.PromptInfo;

                    FillPrompts fillPrompts = new FillPrompts();
                    List<FillPrompt> promptList = new List<FillPrompt>();
                    FillPrompt fillprompt = new FillPrompt();

                    // Default values are used only when Parameters is empty and Is_New is true.
                    // With empty Parameters and Is_New false the else branch finds no arguments,
                    // so no prompt gets an answer.
                    if (String.IsNullOrEmpty(Parameters) && Is_New != false)
                    {
                        // For each prompt, default values win over previous values; a prompt with
                        // neither still gets an entry, with null Values.
                        for (int y = 0; y < promptInfo.Length; y++)
                        {
                            fillprompt = new FillPrompt();
                            // In this branch prompts are keyed by ID, while the argument branch
                            // below matches arguments to the prompt Name and only uses the ID when
                            // building the FillPrompt.
                            string prompt_label = promptInfo[y].ID;
                            string prompt_text = promptInfo[y].PromptType;

                            fillprompt = new FillPrompt();
                            fillprompt.ID = prompt_label;
                            PromptValue[] objvalues = null;
                            if (promptInfo[y].DefaultValues != null)
                            {
                                // Values are copied element by element into a new array that is
                                // then handed to the FillPrompt.
                                objvalues = new PromptValue[promptInfo[y].DefaultValues.Length];
                                for (int e = 0; e < promptInfo[y].DefaultValues.Length; e++)
                                {
                                    objvalues[e] = promptInfo[y].DefaultValues[e];
                                }
                            }
                            else if (promptInfo[y].PreviousValues != null)
                            {
                                objvalues = new PromptValue[promptInfo[y].PreviousValues.Length];
                                for (int e = 0; e < promptInfo[y].PreviousValues.Length; e++)
                                {
                                    objvalues[e] = promptInfo[y].PreviousValues[e];
                                }
                            }
                            fillprompt.Values = objvalues;
                            promptList.Add(fillprompt);
                        }
                    }
                    else
                    {
                        // Parameters is an '&'-separated list of name=value pairs. Each name is
                        // ISS, ISM or ISR (discrete, multi or range) followed by the URL-encoded
                        // prompt name, with '+' for spaces; for example
                        // "ISSRegion=North#_#South&ISRAmount=10..20".
                        string[] Args = Parameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] Par_ = new[] { "=" };
                        // For each prompt, the first argument whose name (without its three-letter
                        // prefix) equals the prompt Name, ignoring case and surrounding spaces
                        // after URL decoding, supplies the answer.
                        for (int y = 0; y < promptInfo.Length; y++)
                        {
                            string prompt_label = promptInfo[y].Name;
                            string Arguments_SplitArray = string.Empty;

                            foreach (String Arguments in Args)
                            {
                                string[] Par_values = Arguments.Split(Par_, StringSplitOptions.RemoveEmptyEntries);
                                string Xfile = string.Empty;
                                if (Par_values.Length >= 1)
                                {
                                    // Only names that start with one of the three prefixes give a
                                    // non-empty Xfile; any other argument keeps Xfile empty and
                                    // cannot match a prompt whose decoded name is non-empty.
                                    if (Par_values[0].ToUpper().StartsWith("ISS") || Par_values[0].ToUpper().StartsWith("ISM") || Par_values[0].ToUpper().StartsWith("ISR"))
                                    {
                                        string temp = Par_values[0].Replace("+", " ").Trim();
                                        // Drops the three-character prefix: "ISSMy+Region" becomes
                                        // "ISSMy Region" and then "My Region", which is compared
                                        // with the prompt Name.
                                        Xfile = temp.Trim().Substring(3, (temp.Trim().Length - 3));
                                    }
                                }
                                if ((HttpUtility.UrlDecode(Xfile).ToUpper().Trim() == HttpUtility.UrlDecode(prompt_label).ToUpper().Trim()))
                                {
                                    Arguments_SplitArray = Arguments;
                                    break;
                                }
                            }
                            // A prompt with no matching argument gets no FillPrompt entry at all,
                            // so the server is sent only the prompts the caller named.
                            if (!string.IsNullOrEmpty(Arguments_SplitArray))
                            {
                                // Splitting on '=' with RemoveEmptyEntries means "ISSX=" yields
                                // only a name, and "ISSX=a=b" yields the value "a", with
                                // everything after a second '=' dropped.
                                string[] Par_values = Arguments_SplitArray.Split(Par_, StringSplitOptions.RemoveEmptyEntries);
                                Parameter_Collection_Values par = new Parameter_Collection_Values();
                                if (Par_values.Length >= 1)
                                {
                                    par.Parameter_Name = HttpUtility.UrlDecode(Par_values[0]).Trim();
                                }
                                if (Par_values.Length >= 2)
                                {
                                    par.Parameter_Value = HttpUtility.UrlDecode(Par_values[1]);
                                }
                                // Parameter_Type is looked up in the object's own type collection
                                // by prompt kind; FirstOrDefault leaves it null when no item has
                                // the matching name.
                                if (par.Parameter_Name.ToUpper().StartsWith("ISS"))
                                {
                                    par.Parameter_Type = par.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.DISCRETE.ToString()).FirstOrDefault();
                                }
                                else if (par.Parameter_Name.ToUpper().StartsWith("ISM"))
                                {
                                    par.Parameter_Type = par.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsM.ToString()).FirstOrDefault();
                                }
                                else if (par.Parameter_Name.ToUpper().StartsWith("ISR"))
                                {
                                    par.Parameter_Type = par.Parameter_Type_Collection.Where(r => r.Item == SAPPromptType.IsR.ToString()).FirstOrDefault();
                                }
                                string prompt_text = promptInfo[y].PromptType;
                                fillprompt = new FillPrompt();
                                fillprompt.ID = promptInfo[y].ID;
                                // '+' is turned into a space before decoding so the prefix test
                                // below sees the name as the caller wrote it.
                                string Para_Name_url = par.Parameter_Name.Replace("+", " ");
                                string Para_Val_url = par.Parameter_Value.Trim();
                                // "#_#" separates the values of discrete and multi prompts, and
                                // ".." separates the start and end of a range.
                                string[] spilit = new[] { "#_#" };
                                string[] spilit_Range = new[] { ".." };
                                PromptValue[] pvs = null;
                                string[] filevalues = null;

                                // Discrete and multi prompts are built the same way, as one
                                // trimmed DiscretePromptValue per "#_#" piece: "North#_# South"
                                // gives the two values North and South.
                                if (HttpUtility.UrlDecode(Para_Name_url).ToUpper().Trim().StartsWith("ISS"))
                                {
                                    filevalues = Para_Val_url.Split(spilit, StringSplitOptions.RemoveEmptyEntries);
                                    pvs = new PromptValue[filevalues.Length];

                                    for (int a = 0; a < filevalues.Length; a++)
                                    {
                                        DiscretePromptValue dpv = new DiscretePromptValue();
                                        if (filevalues.Length >= a)
                                        {
                                            dpv.Value = filevalues[a].Trim();
                                            pvs[a] = dpv;
                                        }
                                    }
                                }
                                else if (HttpUtility.UrlDecode(Para_Name_url).ToUpper().Trim().StartsWith("ISM"))
                                {
                                    filevalues = Para_Val_url.Split(spilit, StringSplitOptions.RemoveEmptyEntries);
                                    pvs = new PromptValue[filevalues.Length];

                                    for (int a = 0; a < filevalues.Length; a++)
                                    {
                                        DiscretePromptValue dpv = new DiscretePromptValue();
                                        if (filevalues.Length >= a)
                                        {
                                            dpv.Value = filevalues[a].Trim();
                                            pvs[a] = dpv;
                                        }
                                    }
                                }
                                else if (HttpUtility.UrlDecode(Para_Name_url).ToUpper().Trim().StartsWith("ISR"))
                                {
                                    // A range prompt always gets exactly one RangePromptValue:
                                    // "10..20" gives start 10 and end 20, "10.." gives only a
                                    // start, and any parts after the second are ignored.
                                    filevalues = Para_Val_url.Split(spilit_Range, StringSplitOptions.RemoveEmptyEntries);
                                    pvs = new PromptValue[1];
                                    RangePromptValue pv = new RangePromptValue();

                                    if (filevalues.Length >= 1)
                                    {
                                        pv.StartValue = filevalues[0].Trim();
                                    }
                                    if (filevalues.Length >= 2)
                                    {
                                        pv.EndValue = filevalues[1].Trim();
                                    }
                                    pvs[0] = pv;
                                }

                                // pvs is still null here only when the matched name has none of
                                // the three prefixes, and such a prompt is sent with null Values.
                                fillprompt.Values = pvs;
                                promptList.Add(fillprompt);
                            }
                        }
                    }

                    // The list may be empty when no argument matched a prompt, and the FillPrompts
                    // action is sent that way.
                    fillPrompts.FillPromptList = promptList.ToArray();
                    actions[1] = fillPrompts;
                }

                // The second call passes no must-fill request, only the actions, the last-page
                // navigation and the view spec, so the returned document carries the rendered
                // view.
                resultDocument = rptEngine.GetDocumentInformation(docid, null, actions, navig, retData);

                if (resultDocument != null)
                {
                    // Only these five format names produce bytes; any other format leaves
                    // returnData null on this path.
                    switch (format.ToUpper().Trim())
                    {
                        case "PDF":
                        case "EXCEL2007":
                        case "EXCEL2003":
                            // The direct cast relies on the server returning a binary view for the
                            // RetrieveBinaryView request made for PDF and Excel above.
                            var resultView = (BinaryView)resultDocument.View;
                            if (resultView != null)
                            {
                                returnData = resultView.Content;
                            }
                            break;
                        case "HTML":
                            var stringView = (CharacterView)resultDocument.View;
                            if (stringView != null)
                            {
                                var result = stringView.Content;
                                // The HTML text is returned as UTF-8 bytes.
                                returnData = Encoding.UTF8.GetBytes(result.ToString());
                            }
                            break;
                        case "DATA":
                            var datainformation = (CharacterView)resultDocument.View;
                            if (datainformation != null)
                            {
                                var data_info = datainformation.Content.ToString();
                                // The pattern matches an opening DATA_PROVIDERS tag that has
                                // attributes and is not self-closing; Replace swaps every copy of
                                // the first match's text for a bare tag, so '<DATA_PROVIDERS
                                // a="1">' becomes '<DATA_PROVIDERS>' before ParseSAPDATA applies
                                // row_count.
                                MatchCollection m_c = Regex.Matches(data_info, "<DATA_PROVIDERS[^>]*[^/]\\>");
                                if (m_c.Count > 0)
                                {
                                    data_info = data_info.Replace((m_c[0].Value).ToString(), "<DATA_PROVIDERS>");
                                }
                                string data_result = ParseSAPDATA(data_info, row_count);
                                returnData = Encoding.UTF8.GetBytes(data_result.ToString());
                            }
                            break;
                    }
                }
                }
            }
            else
            {
                // REST path; CreateSAPSession is expected to supply model.SessionId and
                // model.Additional_cookie, which every request below sends as the logon token
                // header and cookie container.
                CreateSAPSession(model);
                string url_ = string.Empty;
                // The base address is the text before the first "biprws" in SAP_Rest_Url; a REST
                // URL ending in "/biprws/" gives the server root, and each endpoint below then
                // appends "/biprws/raylight/v1/documents/".
                string[] url_sptplit = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries);
                url_ = url_sptplit.FirstOrDefault();

                string sap_prompt_url = string.Empty;
                string docid_temp = docid;

                // For a universe model the whole docid is the document id. Otherwise docid has the
                // form document_report, and only the part before the first '_' addresses the
                // document, so "1234_5" gives "1234".
                if (B_model_type == BIModelType.SAP_BOXI_UNIVERSE)
                {
                    docid_temp = docid;
                }
                else
                {
                    string[] docid_sptplit_1 = docid.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (docid_sptplit_1.Count() > 0)
                    {
                        docid_temp = docid_sptplit_1[0];
                    }
                }

                // The parameters endpoint with refresh=true is where the prompt answers are PUT.
                sap_prompt_url = url_.Trim('/') + "/biprws/raylight/v1/documents/" + docid_temp + "/parameters?refresh=true";

                // GetReportPrompts returns the prompt list as XML. If it is empty or fails to
                // deserialize (the exception is logged), objcoll stays an empty collection, so no
                // prompts match by label below.
                string SAP_prompt_result = GetReportPrompts(model, docid_temp, B_model_type, timeout);

                SAPPromptModelCollection objcoll = new SAPPromptModelCollection();
                if (!string.IsNullOrEmpty(SAP_prompt_result))
                {
                    try
                    {
                        objcoll = XmlHelper.Deserialize<SAPPromptModelCollection>(SAP_prompt_result);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

                string xml = string.Empty;
                // Default mode answers every prompt returned by GetReportPrompts with its REST
                // default values, under the same Parameters/Is_New condition as the .NET path.
                if (String.IsNullOrEmpty(Parameters) && Is_New != false)
                {
                    string[] spilit = new[] { "#_#" };
                    foreach (var r in objcoll)
                    {
                        if (Is_Tech_name)
                        {
                            xml = xml + "<parameter>" + "<id>" + r.Id + "</id>" + "<technicalName>" + HttpUtility.UrlDecode(r.Prompt_Label) + "</technicalName>" + "<answer>" + "<values>";
                        }
                        else
                        {
                            xml = xml + "<parameter>" + "<id>" + r.Id + "</id>" + "<answer>" + "<values>";
                        }
                        string ch = string.Empty;
                        // Default values arrive URL-encoded and joined with "#_#"; a prompt
                        // without defaults adds an empty values element.
                        var param_vals = HttpUtility.UrlDecode(r.Prompt_DefaultValues_REST).Split(spilit, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string v in param_vals)
                        {
                            ch = ch + "<value>" + (v).Trim() + "</value>";
                        }
                        xml = xml + ch + "</values>" + "</answer>" + " </parameter>";
                    }

                    // With no prompts the string stays empty and no PUT is made; the document is
                    // then fetched without sending answers.
                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = "<parameters>" + xml + "</parameters>";
                        Logger4Net.Write(LogLevel.Debug, "Requested Url Post Data : " + xml);
                        // Encoding.Default is the platform's default code page, and ContentLength
                        // is taken from these bytes, so the two must stay in step if the encoding
                        // changes.
                        byte[] postBytes = Encoding.Default.GetBytes(xml);
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + sap_prompt_url);

                        // Credentials come from NetworkCredentialsType in config. An unknown name
                        // makes Enum.Parse throw, which is logged, and the request then goes out
                        // without explicit credentials.
                        HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(sap_prompt_url);
                        try
                        {
                            string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType objNetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);

                            if (objNetworkCredentialsType.ToString() == "DefaultCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (objNetworkCredentialsType.ToString() == "DefaultNetworkCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (objNetworkCredentialsType.ToString() == "CustomNetworkCredentials")
                            {
                                string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        // The caller's timeout is in seconds and is turned into milliseconds, so
                        // 60 becomes 60000.
                        request.Method = "PUT";
                        request.ContentType = "application/xml";
                        request.Accept = "*/*";
                        request.Timeout = (timeout * 1000);
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString(); ;

                        // Redirects are followed only when WebRequestAutoRedirect parses as true,
                        // and the limit then comes from WebRequestMaxNoOfRedirects.
                        bool AllowAutoRedirect = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                        request.AllowAutoRedirect = AllowAutoRedirect;
                        if (AllowAutoRedirect)
                        {
                            request.AllowAutoRedirect = AllowAutoRedirect;
                            int WebRequestMaxNoOfRedirects = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects);
                            request.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects;
                        }

                        bool IncludeKeepAlive = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                        request.KeepAlive = IncludeKeepAlive;

                        request.ContentLength = postBytes.Length;
                        // The logon token header and the session's cookies tie this PUT to the
                        // session opened by CreateSAPSession.
                        request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        request.CookieContainer = model.Additional_cookie;
                        // The body is written to the request stream and then sent; if the server
                        // answers with an error status, GetResponse throws a WebException that is
                        // not caught here and reaches the caller.
                        Stream os = request.GetRequestStream();

                        os.Write(postBytes, 0, postBytes.Length);

                        HttpWebResponse response_1 = (HttpWebResponse)request.GetResponse();

                        StreamReader objReader = new StreamReader(response_1.GetResponseStream(), System.Text.Encoding.UTF8);

                        string sLine = objReader.ReadToEnd();
                    }
                }
                else
                {
                    // Argument mode builds one parameter element per argument, in argument order,
                    // whether or not the argument matches a known prompt.
                    string[] Args = Parameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] Par_ = new[] { "=" };
                    string[] spilit = new[] { "#_#" };
                    string[] Args_SplitArray = Args;
                    // i counts every argument, including ones that yield no name, and serves as
                    // the id for arguments that match no prompt.
                    int i = 0;
                    foreach (string Arguments in Args_SplitArray)
                    {
                        string[] Par_values = Arguments.Split(Par_, StringSplitOptions.RemoveEmptyEntries);
                        if (Par_values.Count() > 0)
                        {
                            // Picks the first prompt, in collection order, whose decoded label is
                            // contained in the decoded argument name, ignoring case. This lets
                            // "ISSRegion" match the label "Region" despite its prefix, but a short
                            // label contained in a longer name can also match first.
                            var r = objcoll.Where(p => HttpUtility.UrlDecode(Par_values[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(p.Prompt_Label_URL).ToUpper().Trim())).FirstOrDefault();
                            if (r != null)
                            {
                                if (Is_Tech_name)
                                {
                                    // Here technicalName is the full argument name, prefix
                                    // included. It is URL-decoded, HTML-decoded and then
                                    // XML-escaped, so "A&amp;B" or "A%26B" become "A&amp;B" in the
                                    // body.
                                    xml = xml + "<parameter>" + "<id>" + r.Id + "</id>" + "<technicalName>" + SecurityElement.Escape(WebUtility.HtmlDecode(HttpUtility.UrlDecode(Par_values[0]))) + "</technicalName>" + "<answer>" + "<values>";
                                }
                                else
                                {
                                    xml = xml + "<parameter>" + "<id>" + r.Id + "</id>" + "<answer>" + "<values>";
                                }
                                string ch = string.Empty;
                                if (Par_values.Count() > 1)
                                {
                                    string values = string.Empty;
                                    // A value may end with a "(#0#)" or "(#1#)" marker; only the
                                    // text before the first marker is kept, so "A#_#B(#1#)x"
                                    // becomes "A#_#B" before it is URL-decoded and split on "#_#".
                                    string[] Par_mvalues = new[] { "(#0#)", "(#1#)" };
                                    string[] getarguments = Par_values[1].Trim().Split(Par_mvalues, StringSplitOptions.RemoveEmptyEntries);

                                    if (getarguments.Count() > 0)
                                    {
                                        values = getarguments[0];
                                    }

                                    var param_vals = HttpUtility.UrlDecode(values).Split(spilit, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string v in param_vals)
                                    {
                                        // Each value is trimmed, HTML-decoded and then XML-escaped
                                        // so that characters like '<' or '&' do not break the XML
                                        // body.
                                        ch = ch + "<value>" + SecurityElement.Escape(WebUtility.HtmlDecode((v).Trim())) + "</value>";
                                    }
                                }
                                xml = xml + ch + "</values>" + "</answer>" + " </parameter>";
                            }
                            else
                            {
                                // An argument that matches no prompt is still sent, with its
                                // position among the arguments as the id: the third argument gets
                                // id 2.
                                if (Is_Tech_name)
                                {
                                    xml = xml + "<parameter>" + "<id>" + i + "</id>" + "<technicalName>" + SecurityElement.Escape(WebUtility.HtmlDecode(HttpUtility.UrlDecode(Par_values[0]))) + "</technicalName>" + "<answer>" + "<values>";
                                }
                                else
                                {
                                    xml = xml + "<parameter>" + "<id>" + i + "</id>" + "<answer>" + "<values>";
                                }
                                string ch = string.Empty;
                                if (Par_values.Count() > 1)
                                {
                                    string values = string.Empty;
                                    string[] Par_mvalues = new[] { "(#0#)", "(#1#)" };
                                    string[] getarguments = Par_values[1].Trim().Split(Par_mvalues, StringSplitOptions.RemoveEmptyEntries);

                                    if (getarguments.Count() > 0)
                                    {
                                        values = getarguments[0];
                                    }

                                    var param_vals = HttpUtility.UrlDecode(values).Split(spilit, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string v in param_vals)
                                    {
                                        ch = ch + "<value>" + SecurityElement.Escape(WebUtility.HtmlDecode((v).Trim())) + "</value>";
                                    }
                                }
                                xml = xml + ch + "</values>" + "</answer>" + " </parameter>";
                            }

                        }
                        // i is incremented for every argument, so ids given to unmatched arguments
                        // follow their position in Parameters.
                        i++;
                    }

                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = "<parameters>" + xml + "</parameters>";
                        Logger4Net.Write(LogLevel.Debug, "Requested Url Post Data : " + xml);
                        byte[] postBytes = Encoding.Default.GetBytes(xml);
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + sap_prompt_url);

                        HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(sap_prompt_url);
                        try
                        {
                            string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType objNetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);

                            if (objNetworkCredentialsType.ToString() == "DefaultCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (objNetworkCredentialsType.ToString() == "DefaultNetworkCredentials")
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (objNetworkCredentialsType.ToString() == "CustomNetworkCredentials")
                            {
                                string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        request.Method = "PUT";
                        request.ContentType = "application/xml";
                        request.Accept = "*/*";
                        request.Timeout = (timeout * 1000);
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                        bool AllowAutoRedirect = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                        request.AllowAutoRedirect = AllowAutoRedirect;
                        if (AllowAutoRedirect)
                        {
                            request.AllowAutoRedirect = AllowAutoRedirect;
                            int WebRequestMaxNoOfRedirects = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects);
                            request.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects;
                        }

                        bool IncludeKeepAlive = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                        request.KeepAlive = IncludeKeepAlive;

                        request.ContentLength = postBytes.Length;
                        request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        request.CookieContainer = model.Additional_cookie;
                        Stream os = request.GetRequestStream();

                        os.Write(postBytes, 0, postBytes.Length);

                        HttpWebResponse response_1 = (HttpWebResponse)request.GetResponse();

                        StreamReader objReader = new StreamReader(response_1.GetResponseStream(), System.Text.Encoding.UTF8);

                        string sLine = objReader.ReadToEnd();
                    }

                }

                // The parameters URL is only a starting value: both branches below replace it,
                // except when a non-universe docid splits into nothing, such as an empty id or one
                // made only of underscores.
                string url_getflow = sap_prompt_url;
              
                if (B_model_type == BIModelType.SAP_BOXI_UNIVERSE)
                {
                    // Universe documents are fetched whole, with refresh=true.
                    url_getflow = url_.Trim('/') + "/biprws/raylight/v1/documents/" + docid + "?refresh=true";
                }
                else
                {
                    // For other models "1234_5" is fetched as document 1234, report 5; parts after
                    // the second underscore are ignored, and a docid without '_' fetches the whole
                    // document.
                    string[] docid_sptplit = docid.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (docid_sptplit.Count() > 0)
                    {
                        url_getflow = url_.Trim('/') + "/biprws/raylight/v1/documents/" + docid_sptplit[0];
                    }
                    if (docid_sptplit.Count() > 1)
                    {
                        url_getflow = url_getflow + "/reports/" + docid_sptplit[1];
                    }
                    // DATA asks for CSV with comma delimiters and double-quote text qualifiers,
                    // which the CSV rewrite below expects.
                    if (format.ToUpper().Trim() == "DATA")
                    {
                        url_getflow = url_getflow + "?columnDelimiter=,&textQualifier=\"";
                    }
                }

                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url_getflow);

                HttpWebRequest objrequest = (HttpWebRequest)System.Net.WebRequest.Create(url_getflow);
                try
                {
                    string NetworkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    NetWorkConnectionType objNetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsType);

                    if (objNetworkCredentialsType.ToString() == "DefaultCredentials")
                    {
                        objrequest.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (objNetworkCredentialsType.ToString() == "DefaultNetworkCredentials")
                    {
                        objrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (objNetworkCredentialsType.ToString() == "CustomNetworkCredentials")
                    {
                        string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        objrequest.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain);
                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                objrequest.Method = "GET";
                // The Accept header follows the format: EXCEL2003 asks for the older Excel type
                // here, and HTML or unknown formats send no explicit Accept header.
                if (format.ToUpper().Trim() == "PDF")
                {
                    objrequest.Accept = "application/pdf";
                }
                else if (format.ToUpper().Trim() == "EXCEL2007")
                {
                    objrequest.Accept = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                }
                else if (format.ToUpper().Trim() == "EXCEL2003")
                {
                    objrequest.Accept = "application/vnd.ms-excel";
                }
                else if (format.ToUpper().Trim() == "HTML")
                {
                }
                else if (format.ToUpper().Trim() == "XML")
                {
                    objrequest.Accept = "text/xml";
                }
                else if (format.ToUpper().Trim() == "DATA")
                {
                    objrequest.Accept = "text/csv";
                }
                // Timeout, user agent, redirect and keep-alive handling match the PUT requests
                // above and read the same config keys.
                objrequest.Timeout = (timeout * 1000);
                objrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString(); ;

                bool AllowAutoRedirect_1 = false;
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect_1);
                objrequest.AllowAutoRedirect = AllowAutoRedirect_1;
                if (AllowAutoRedirect_1)
                {
                    objrequest.AllowAutoRedirect = AllowAutoRedirect_1;
                    int WebRequestMaxNoOfRedirects_1 = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out WebRequestMaxNoOfRedirects_1);
                    objrequest.MaximumAutomaticRedirections = WebRequestMaxNoOfRedirects_1;
                }

                bool IncludeKeepAlive_1 = false;
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive_1);
                objrequest.KeepAlive = IncludeKeepAlive_1;

                objrequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                objrequest.CookieContainer = model.Additional_cookie;
                // As with the PUT, an error status makes GetResponse throw a WebException that
                // reaches the caller without being caught here.
                HttpWebResponse objresponse = (HttpWebResponse)objrequest.GetResponse();

                Stream responseStream = null;
                using (responseStream = objresponse.GetResponseStream())
                {
                    // The whole response body is read into memory, and for every format except
                    // DATA these are the bytes returned.
                    returnData = Cookie_Container.ReadFully(responseStream);
                }

                // Only non-empty DATA responses are rewritten; all other formats are returned
                // exactly as downloaded.
                if (format.ToUpper().Trim() == "DATA" && returnData!=null && returnData.Length > 0)
                {
                    int check_rows_ = 0;
                    Int32.TryParse((ConfigSharedData.Instance.ConfigSettings["CheckDataRows"]).ToString(), out check_rows_);

                    // Each call writes to a new GUID-named .csv under the application's TEMP
                    // folder, which is created on first use.
                    string fpath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                    string tempfilepath = Path.Combine(fpath, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(tempfilepath))
                    {
                        if (!Directory.Exists(fpath))
                        {
                            System.IO.Directory.CreateDirectory(fpath);
                        }
                        try
                        {
                            using (var fs = new FileStream(tempfilepath, FileMode.Create, FileAccess.Write))
                            {
                                // Let us write the buffer read to the FileStream
                                fs.Write(returnData, 0, returnData.Length);
                                fs.Close();
                            }
                            // The bytes read back are the ones just written. If anything below
                            // throws, returnData keeps these raw CSV bytes, so the caller gets the
                            // server's CSV instead of the rewritten one.
                            returnData = File.ReadAllBytes(tempfilepath);

                            // Parses the CSV bytes into a DataTable, passing row_count.
                            DataTable dt = ByteDataHelper.ReadToDataTable(returnData, row_count, true, false, ".csv");
                            StringBuilder strlist_ = new StringBuilder("");
                            // Each header is quoted and embedded quotes are doubled, so a column
                            // named He said "x" is written as "He said ""x""".
                            var columnsList = dt.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                            bool Replacecommainheader = true;
                            // Commas in header names become underscores only when
                            // Replacecommaincsv parses as true; a non-boolean value makes TryParse
                            // set false, so "Sales, Net" is then kept as is.
                            Boolean.TryParse((ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"]).ToString(), out Replacecommainheader);
                            if (Replacecommainheader)
                            {
                                columnsList = columnsList.Select(r => r.Replace(',', '_'));
                            }

                            // A table with no columns gives an empty string, so returnData becomes
                            // a zero-length array.
                            if (columnsList.Count() > 0)
                            {
                                strlist_.AppendLine(string.Join(",", columnsList));
                                // The limit check follows the append, so row_count 100 writes at
                                // most 100 rows, while row_count 0 or below still writes the first
                                // row.
                                int i = 0;
                                foreach (DataRow row in dt.Rows)
                                {
                                    // Fields are quoted and quote-doubled the same way as the
                                    // headers; commas inside fields are left as they are, since
                                    // the quoting keeps them within the field.
                                    var fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                    strlist_.AppendLine(string.Join(",", fields));
                                    i++;
                                    if (i >= row_count)
                                    {
                                        break;
                                    }
                                }
                            }
                            // The rewritten CSV is returned as UTF-8, with each line ended by
                            // AppendLine's newline.
                            returnData = Encoding.UTF8.GetBytes(strlist_.ToString());
                        }
                        catch (BusinessObjects.DSWS.DSWSException ex)
                        {
                            // Each detail is logged in its own try block, so a failing one, such
                            // as a null InnerException, does not stop the others from being
                            // logged.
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
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is logged and the raw CSV bytes read back from the
                            // temp file are returned.
                            Logger4Net.WriteException(ex);
                        }                       
                    }                   
                }
            }

            // Logs the whole result as UTF-8 text at debug level; for a null result GetString
            // throws, and the empty catch lets the method still return null.
            try
            {
                var test_ = Encoding.UTF8.GetString(returnData);
                Logger4Net.Write(LogLevel.Debug, test_);
            }
            catch
            { }
            return returnData;
        }
}
}
