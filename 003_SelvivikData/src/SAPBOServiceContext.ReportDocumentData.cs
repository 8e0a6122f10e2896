/*
 * Fetches one report document from a BusinessObjects server and returns its content as a byte
 * array, taking one of two routes depending on the model's SDK type. On the SAPDSWS route it opens
 * a session and asks the ReportEngine service for the document with a Refresh action. It answers
 * any required prompts from default values, previous values or the Parameters string, then reads
 * the rendered binary or character view. On every other route it calls REST resources under
 * biprws: a PUT of an XML parameters body to the document's parameters resource, then a GET of the
 * document or report with an Accept header chosen by format. DATA output from that GET is reshaped
 * into quoted CSV limited to row_count rows. Process-wide ServicePointManager settings are
 * rewritten on each call, and every exception is logged and swallowed, so the caller gets null or
 * whatever bytes were assigned before the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.ReportEngine;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.VisualBasic;
using Selvivik.Data.Helper;
using System.IO;
using System.Text.RegularExpressions;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Returns the document bytes, or null when nothing was produced. format is compared after
        /// ToUpper and Trim against PDF, EXCEL2003, EXCEL2007, XML, HTML, WEBI and DATA. Parameters
        /// is an ampersand-separated list of name=value tokens. row_count caps the rows in DATA
        /// output. timeout is multiplied by 1000 for the REST requests but handed unchanged to the
        /// SAPDSWS connection. Is_New only matters together with an empty Parameters, where it
        /// selects default prompt answers.
        /// </summary>
        public byte[] GetReportDocumentData(BIModel model, String docid, string format, string Parameters, int row_count, BIModelType B_model_type, bool Is_New, int timeout)
        {
            // Each successful branch assigns this result; it is also what the finally block logs
            // and what is returned after any caught exception.
            byte[] stream = null;
            try
            {
                // A caller can pass zero or a negative count to ask for the configured limit.
                // int.TryParse writes 0 when the setting is not a number, and a row_count of 0
                // still lets the CSV loop below emit one data row before its limit check stops it.
                if (row_count <= 0)
                {
                    // The out parameter replaces the caller's value only in this branch; a
                    // positive row_count passed in is kept as it is.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }

                // These ServicePointManager properties are static, so each call changes behaviour
                // for every later HttpWebRequest in the application domain. With Expect100Continue
                // off, the PUT bodies below are sent without first waiting for a 100 Continue
                // reply. DefaultConnectionLimit allows up to 48 concurrent connections per host.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                // Assigning this callback replaces any callback set elsewhere in the process. It
                // accepts a server certificate only when no SSL policy errors were reported.
                ServicePointManager.ServerCertificateValidationCallback = delegate(Object sender1,
                                                                                          X509Certificate
                                                                                              certificate,
                                                                                          X509Chain chain,
                                                                                          SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                // SystemDefault leaves the choice of TLS version to the operating system.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // TryParse overwrites the initial 100 in every case. A setting of 30 gives 30000
                // ms of idle time, and an unparsable setting gives 0.
                int MaxServicePointIdleTime = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = (MaxServicePointIdleTime * 1000);

                // Read once per call and used only on the REST route, where true adds a
                // technicalName element to every parameter in the PUT body.
                bool useTech = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SAPUseTechName"].ToString(), out useTech);

                // A null sap_bi_sdk_type also lands in the REST branch, so only an explicit
                // SAPDSWS type takes the web-services route.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.SAPDSWS)
                {
                    // The result of session creation is observed only through model.wSession; if
                    // it stays null, this branch does nothing and the method returns null.
                    CreateSAPSession(model);

                    if (model.wSession != null)
                    {
                        // Setting the connection timeout sits in its own try so that a failure
                        // here does not stop the fetch; the request then runs with whatever
                        // timeout the connection already had.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = timeout;
                            }
                        }
                        catch { }

                        // The first URL returned for the ReportEngine service is used. An empty
                        // array throws IndexOutOfRangeException, which the outer catch logs.
                        var svc_url = model.wSession.GetAssociatedServicesURL("ReportEngine");

                        ReportEngine reportEngine = ReportEngine.GetInstance(model.wSession, svc_url[0]);

                        // PDF is the starting output format. The XML and WEBI branches below only
                        // change OutputFormat and never assign retrieveData.RetrieveView, and no
                        // branch after the second request reads a view for XML or WEBI, so on this
                        // route those formats return null.
                        ViewSupport viewSupport = new ViewSupport();
                        viewSupport.OutputFormat = OutputFormatType.PDF;

                        RetrieveData retrieveData = new RetrieveData();

                        // Each comparison repeats ToUpper and Trim, so " pdf " and "PDF" take the
                        // same branch. A format that matches nothing leaves the PDF output type
                        // set but no RetrieveView attached.
                        if (format.ToUpper().Trim() == "PDF")
                        {

                            viewSupport.OutputFormat = OutputFormatType.PDF;
                            viewSupport.ViewMode = ViewModeType.Interactive;
                            viewSupport.ViewType = ViewType.Binary;

                            // PDF and both Excel formats request a binary view; EXCEL2003 and
                            // EXCEL2007 map to the same EXCEL output type here and differ only on
                            // the REST route.
                            RetrieveBinaryView binView = new RetrieveBinaryView();
                            binView.ViewSupport = viewSupport;

                            retrieveData.RetrieveView = binView;
                        }
                        else if (format.ToUpper().Trim() == "EXCEL2003" || format.ToUpper().Trim() == "EXCEL2007")
                        {
                            viewSupport.OutputFormat = OutputFormatType.EXCEL;
                            viewSupport.ViewMode = ViewModeType.Interactive;
                            viewSupport.ViewType = ViewType.Binary;

                            RetrieveBinaryView binView = new RetrieveBinaryView();
                            binView.ViewSupport = viewSupport;

                            retrieveData.RetrieveView = binView;
                        }
                        else if (format.ToUpper().Trim() == "XML")
                        {
                            viewSupport.OutputFormat = OutputFormatType.XML;
                        }
                        else if (format.ToUpper().Trim() == "HTML")
                        {
                            // HTML uses a refreshable character view, so its content comes back as
                            // a string and is turned into UTF-8 bytes later.
                            viewSupport.OutputFormat = OutputFormatType.HTML;
                            viewSupport.ViewMode = ViewModeType.Refreshable;
                            viewSupport.ViewType = ViewType.Character;

                            RetrieveCharacterView charView = new RetrieveCharacterView();
                            charView.ViewSupport = viewSupport;
                            retrieveData.RetrieveView = charView;
                        }
                        else if (format.ToUpper().Trim() == "WEBI")
                        {
                            viewSupport.OutputFormat = OutputFormatType.HTML;
                        }
                        else if (format.ToUpper().Trim() == "DATA")
                        {
                            // DATA asks for the data view as XML text. That text is passed to
                            // ParseSAPDATA after the second request.
                            viewSupport.ViewMode = ViewModeType.Data;
                            viewSupport.ViewType = ViewType.Character;
                            viewSupport.OutputFormat = OutputFormatType.XML;
                            RetrieveCharacterView charView = new RetrieveCharacterView();
                            charView.ViewSupport = viewSupport;
                            retrieveData.RetrieveView = charView;
                        }

                        // The first request carries only a Refresh action. The same navAction and
                        // retrieveData objects are reused in the second request, so the view
                        // settings chosen above apply to both calls.
                        BusinessObjects.DSWS.ReportEngine.Action[] actions = new BusinessObjects.DSWS.ReportEngine.Action[1];
                        Navigate navAction = new NavigateToLastPage();
                        actions[0] = new Refresh();

                        BusinessObjects.DSWS.ReportEngine.DocumentInformation reportDoc = null;

                        // RetrieveMustFillInfo asks the server to return prompt information, data
                        // source parameter values and the query context with the document. This is
                        // what fills MustFillPrompts and PromptInfo, which are read next.
                        var getDocumentInfo = new RetrieveMustFillInfo();
                        getDocumentInfo.RetrievePromptsInfo = new RetrievePromptsInfo();

                        /** Add for taking multiple parameters **/
                        getDocumentInfo.RetrieveDataSourceParameterValues = new RetrieveDataSourceParameterValues();
                        getDocumentInfo.RetrieveQueryContext = new RetrieveQueryContext();
                        /** Add for taking multiple parameters **/

                        reportDoc = reportEngine.GetDocumentInformation(docid, getDocumentInfo, actions, navAction, retrieveData);

                        // When prompts must be answered, the action list is rebuilt with two
                        // slots: Refresh first and the FillPrompts action second. actions[1] is
                        // assigned only after the answers are assembled.
                        if (reportDoc.MustFillPrompts)
                        {
                            actions = new BusinessObjects.DSWS.ReportEngine.Action[2];
                            actions[0] = new Refresh();

                            BusinessObjects.DSWS.ReportEngine.PromptInfo[] promptInfo = reportDoc.PromptInfo;

                            var fillPrompts = new BusinessObjects.DSWS.ReportEngine.FillPrompts();

                            var fillPromptList = new List<BusinessObjects.DSWS.ReportEngine.FillPrompt>();

                            // This instance is only a placeholder; both branches create a new
                            // FillPrompt for every prompt they answer.
                            var fillPrompt_v = new BusinessObjects.DSWS.ReportEngine.FillPrompt();
                            // Default answers are used only when Parameters is null or empty and
                            // Is_New is true. An empty Parameters with Is_New false goes to the
                            // parsing branch, where it yields no tokens and so an empty answer
                            // list. A null Parameters there throws NullReferenceException, which
                            // the outer catch logs.
                            if (String.IsNullOrEmpty(Parameters) && Is_New != false)
                            {
                                for (int pi = 0; pi < promptInfo.Length; pi++)
                                {
                                    fillPrompt_v = new BusinessObjects.DSWS.ReportEngine.FillPrompt();
                                    string temp_id = promptInfo[pi].ID;
                                    var temp_PromptType = promptInfo[pi].PromptType;

                                    fillPrompt_v = new BusinessObjects.DSWS.ReportEngine.FillPrompt();
                                    fillPrompt_v.ID = temp_id;
                                    PromptValue[] pvalues = null;
                                    // DefaultValues take precedence over PreviousValues. When a
                                    // prompt has neither, its FillPrompt is still added, with
                                    // Values left null.
                                    if (promptInfo[pi].DefaultValues != null)
                                    {
                                        pvalues = new PromptValue[promptInfo[pi].DefaultValues.Length];
                                        for (int pir = 0; pir < promptInfo[pi].DefaultValues.Length; pir++)
                                        {
                                            pvalues[pir] = promptInfo[pi].DefaultValues[pir];
                                        }
                                    }
                                    else if (promptInfo[pi].PreviousValues != null)
                                    {
                                        pvalues = new PromptValue[promptInfo[pi].PreviousValues.Length];
                                        for (int pir = 0; pir < promptInfo[pi].PreviousValues.Length; pir++)
                                        {
                                            pvalues[pir] = promptInfo[pi].PreviousValues[pir];
                                        }
                                    }

                                    fillPrompt_v.Values = pvalues;
                                    fillPromptList.Add(fillPrompt_v);
                                }
                            }
                            else
                            {
                                // Each token has the form prefix+name=value, where the prefix is
                                // ISS, ISM or ISR. For example, ISSRegion=North#_#South answers
                                // the prompt named Region with two discrete values, and
                                // ISRAmount=10..20 answers Amount with a range.
                                string[] separator_par = new[] { "&" };
                                string[] separator_par1 = new[] { "=" };

                                string[] obj_parameters = Parameters.Split(separator_par, StringSplitOptions.RemoveEmptyEntries);
                                // Prompts are matched one by one against the tokens. The first
                                // token whose name matches wins, and a prompt with no matching
                                // token gets no FillPrompt at all.
                                for (int pi = 0; pi < promptInfo.Length; pi++)
                                {
                                    var prompt_Name = promptInfo[pi].Name;
                                    var request_Prompt = string.Empty;
                                    foreach (var val in obj_parameters)
                                    {
                                        var Par_values = val.Split(separator_par1, StringSplitOptions.RemoveEmptyEntries);
                                        string urlname = string.Empty;

                                        if (Par_values.Length >= 1)
                                        {
                                            // Only names with one of the three prefixes give a
                                            // non-empty urlname. Any other token keeps an empty
                                            // name and cannot match a prompt whose decoded name
                                            // has visible characters.
                                            if (Par_values[0].ToUpper().StartsWith("ISS") || Par_values[0].ToUpper().StartsWith("ISM") || Par_values[0].ToUpper().StartsWith("ISR"))
                                            {
                                                // The plus signs become spaces before the first
                                                // three characters are dropped. For example,
                                                // ISSSales+Region becomes ISSSales Region and then
                                                // Sales Region, which is then compared with the
                                                // prompt name.
                                                urlname = Par_values[0].Replace("+", " ").Trim();
                                                urlname = urlname.Trim().Substring(3, urlname.Trim().Length - 3);
                                            }
                                        }

                                        // Both sides are URL-decoded, upper-cased and trimmed, so
                                        // the match ignores case, surrounding spaces and
                                        // percent-encoding.
                                        if (HttpUtility.UrlDecode(urlname).ToUpper().Trim() == HttpUtility.UrlDecode(prompt_Name).ToUpper().Trim())
                                        {
                                            request_Prompt = val;
                                            break;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(request_Prompt))
                                    {
                                        // The matched token is split again. Only the second piece
                                        // becomes the value, so a value that itself contains an
                                        // equals sign is cut at the first one.
                                        var Par_values = request_Prompt.Split(separator_par1, StringSplitOptions.RemoveEmptyEntries);

                                        var temp_par = new Selvivik.Entities.Parameter_Collection_Values();

                                        if (Par_values.Length >= 1)
                                        {
                                            temp_par.Parameter_Name = HttpUtility.UrlDecode(Par_values[0]).Trim();
                                        }
                                        if (Par_values.Length >= 2)
                                        {
                                            temp_par.Parameter_Value = HttpUtility.UrlDecode(Par_values[1]);
                                        }

                                        // The type entry is looked up by the enum member's name.
                                        // FirstOrDefault leaves Parameter_Type null if the
                                        // collection has no such item.
                                        if (temp_par.Parameter_Name.ToUpper().StartsWith("ISS"))
                                        {
                                            temp_par.Parameter_Type = temp_par.Parameter_Type_Collection.Where(r => r.Item == Entities.SAPPromptType.IsS.ToString()).FirstOrDefault();
                                        }
                                        else if (temp_par.Parameter_Name.ToUpper().StartsWith("ISM"))
                                        {
                                            temp_par.Parameter_Type = temp_par.Parameter_Type_Collection.Where(r => r.Item == Entities.SAPPromptType.IsM.ToString()).FirstOrDefault();
                                        }
                                        else if (temp_par.Parameter_Name.ToUpper().StartsWith("ISR"))
                                        {
                                            temp_par.Parameter_Type = temp_par.Parameter_Type_Collection.Where(r => r.Item == Entities.SAPPromptType.IsR.ToString()).FirstOrDefault();
                                        }

                                        var temp_PromptType = promptInfo[pi].PromptType;

                                        var fillPrompt_v1 = new BusinessObjects.DSWS.ReportEngine.FillPrompt();

                                        fillPrompt_v1.ID = promptInfo[pi].ID;
                                        string p_name = temp_par.Parameter_Name.Replace("+", " ");
                                        string p_value = temp_par.Parameter_Value.Trim();
                                        // "#_#" separates several discrete values, and ".."
                                        // separates the start and end of a range.
                                        string[] separator = new[] { "#_#" };
                                        string[] separator1 = new[] { ".." };

                                        PromptValue[] obj_Values = null;

                                        string[] Temp_p_va = null;
                                        // ISS and ISM tokens are handled the same way: each
                                        // non-empty "#_#" piece becomes one trimmed
                                        // DiscretePromptValue. North#_#South therefore gives two
                                        // values, North and South.
                                        if (HttpUtility.UrlDecode(p_name).ToUpper().Trim().StartsWith("ISS"))
                                        {
                                            Temp_p_va = p_value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                            obj_Values = new PromptValue[Temp_p_va.Length];
                                            for (int i_p = 0; i_p < Temp_p_va.Length; i_p++)
                                            {
                                                var dis_value = new BusinessObjects.DSWS.ReportEngine.DiscretePromptValue();
                                                if (Temp_p_va.Length >= i_p)
                                                {
                                                    dis_value.Value = Temp_p_va[i_p].Trim();
                                                    obj_Values[i_p] = dis_value;
                                                }
                                            }
                                        }
                                        else if (HttpUtility.UrlDecode(p_name).ToUpper().Trim().StartsWith("ISM"))
                                        {
                                            Temp_p_va = p_value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                            obj_Values = new PromptValue[Temp_p_va.Length];
                                            for (int i_p = 0; i_p < Temp_p_va.Length; i_p++)
                                            {
                                                var dis_value = new BusinessObjects.DSWS.ReportEngine.DiscretePromptValue();
                                                if (Temp_p_va.Length >= i_p)
                                                {
                                                    dis_value.Value = Temp_p_va[i_p].Trim();
                                                    obj_Values[i_p] = dis_value;
                                                }
                                            }

                                        }
                                        else if (HttpUtility.UrlDecode(p_name).ToUpper().Trim().StartsWith("ISR"))
                                        {
                                            // An ISR token always produces exactly one
                                            // RangePromptValue. 10..20 sets StartValue 10 and
                                            // EndValue 20, and a value with no ".." sets only
                                            // StartValue.
                                            Temp_p_va = p_value.Split(separator1, StringSplitOptions.RemoveEmptyEntries);
                                            obj_Values = new PromptValue[1];
                                            var range_vat = new BusinessObjects.DSWS.ReportEngine.RangePromptValue();
                                            if (Temp_p_va.Length >= 1)
                                            {
                                                range_vat.StartValue = Temp_p_va[0].Trim();
                                            }
                                            if (Temp_p_va.Length >= 2)
                                            {
                                                range_vat.EndValue = Temp_p_va[1].Trim();
                                            }

                                            obj_Values[0] = range_vat;
                                        }


                                        fillPrompt_v1.Values = obj_Values;
                                        fillPromptList.Add(fillPrompt_v1);

                                    }
                                }
                            }

                            // The answers are attached as the second action, so the next request
                            // performs Refresh followed by FillPrompts. Without prompts, actions
                            // still holds only the Refresh from above.
                            fillPrompts.FillPromptList = fillPromptList.ToArray();
                            actions[1] = fillPrompts;
                        }

                        // No must-fill information is requested this time; this call applies the
                        // actions and returns the rendered view that is read below.
                        reportDoc = reportEngine.GetDocumentInformation(docid, null, actions, navAction, retrieveData);

                        if (reportDoc != null)
                        {
                            // The view is cast directly. If the server returns a view of another
                            // type, the InvalidCastException reaches the outer catch and the
                            // result stays null.
                            if (format.ToUpper().Trim() == "PDF" || format.ToUpper().Trim() == "EXCEL2007" || format.ToUpper().Trim() == "EXCEL2003")
                            {
                                var binView = (BinaryView)reportDoc.View;

                                if (binView != null)
                                {
                                    stream = binView.Content;
                                }
                            }
                            else if (format.ToUpper().Trim() == "HTML")
                            {

                                var charView = (CharacterView)reportDoc.View;

                                if (charView != null)
                                {

                                    String content = charView.Content;

                                    // HTML content is returned as UTF-8 bytes without a byte order
                                    // mark.
                                    stream = Encoding.UTF8.GetBytes(content.ToString());
                                }
                            }
                            else if (format.ToUpper().Trim() == "DATA")
                            {
                                var charView = (CharacterView)reportDoc.View;

                                if (charView != null)
                                {

                                    String content = charView.Content;


                                    // The pattern finds an opening DATA_PROVIDERS tag that carries
                                    // attributes and is not self-closing. string.Replace then
                                    // swaps every occurrence of the first match's text for a bare
                                    // tag, so <DATA_PROVIDERS a="1"> becomes <DATA_PROVIDERS>
                                    // before parsing.
                                    var matc = System.Text.RegularExpressions.Regex.Matches(content, "<DATA_PROVIDERS[^>]*[^/]\\>");
                                    if (matc.Count > 0)
                                    {
                                        content = content.Replace(matc[0].Value.ToString(), "<DATA_PROVIDERS>");
                                    }

                                    // row_count is passed along so that ParseSAPDATA receives the
                                    // same row limit used on the REST route.
                                    var tab_content = ParseSAPDATA(content, row_count);

                                    stream = Encoding.UTF8.GetBytes(tab_content.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // REST route. It still calls CreateSAPSession; SessionId and Additional_cookie
                    // on the model are sent with every request below.
                    CreateSAPSession(model);

                    string model_url = string.Empty;
                    var Input_Url = model.SAP_Rest_Url;
                    // The base address is whatever precedes the first occurrence of "biprws" in
                    // SAP_Rest_Url, and "/biprws/raylight/v1/documents/" is appended to it later.
                    var url_split = Input_Url.Split(new[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries);
                    model_url = url_split.FirstOrDefault();

                    var requested_url = string.Empty;

                    // For non-Crystal models, docid may combine a document id and a report id
                    // joined by an underscore; 123_4 gives document 123 here. A Crystal docid is
                    // used whole.
                    string doc_model_id = docid;
                    if (B_model_type == BIModelType.BID_CRYSTAL)
                    {
                        doc_model_id = docid;
                    }
                    else
                    {
                        var separator = new[] { "_" };
                        var doc_model_ids = docid.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (doc_model_ids.Count() > 0)
                        {
                            doc_model_id = doc_model_ids[0];
                        }
                    }

                    // This URL is the target of the PUT that answers prompts; the GET that fetches
                    // content uses a different URL built further down.
                    requested_url = model_url.Trim('/') + "/biprws/raylight/v1/documents/" + doc_model_id + "/parameters";

                    // The prompt list comes back as XML text and is deserialized into models. An
                    // empty string or a deserialization failure leaves temp_list empty, and the
                    // exception is only logged.
                    string temp_prompt_list_exist_or_not = GetReportPrompts(model, doc_model_id, B_model_type, timeout);

                    SAPPromptModelCollection temp_list = new SAPPromptModelCollection();
                    if (!String.IsNullOrEmpty(temp_prompt_list_exist_or_not))
                    {
                        try
                        {
                            temp_list = XmlHelper.Deserialize<SAPPromptModelCollection>(temp_prompt_list_exist_or_not);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }

                    // The parameters XML is assembled by string concatenation. One parameter
                    // element is appended per prompt or token, and the whole is wrapped in a
                    // parameters root only when something was appended.
                    string postdata = string.Empty;
                    if (String.IsNullOrEmpty(Parameters) && Is_New != false)
                    {
                        string[] separator_par = new[] { "#_#" };

                        // Each known prompt is answered with its REST default values. These are
                        // URL-decoded, split on "#_#" and written as one value element per piece.
                        foreach (SAPPromptModel s_model in temp_list)
                        {
                            if (useTech)
                                postdata += "<parameter><id>" + s_model.Id + "</id><technicalName>" + HttpUtility.UrlDecode(s_model.Prompt_Label) + "</technicalName><answer><values>";
                            else
                                postdata += "<parameter><id>" + s_model.Id + "</id><answer><values>";
                            string temp_values = string.Empty;
                            var splits_Pa_values = HttpUtility.UrlDecode(s_model.Prompt_DefaultValues_REST).Split(separator_par, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string s_split in splits_Pa_values)
                            {
                                temp_values += "<value>" + s_split.Trim() + "</value>";
                            }
                            postdata += temp_values + "</values></answer> </parameter>";
                        }

                        // The PUT is sent only when at least one prompt produced a parameter
                        // element; otherwise the GET runs with no prompt answers.
                        if (!String.IsNullOrEmpty(postdata))
                        {
                            postdata = "<parameters>" + postdata + "</parameters>";

                            Logger4Net.Write(LogLevel.Info, "Requested Url Post Data : " + postdata);

                            // ContentLength below is set from this byte array, so it reflects the
                            // encoded byte count rather than the string length.
                            byte[] documentContent = System.Text.Encoding.Default.GetBytes(postdata);

                            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + requested_url);
                            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(requested_url);

                            try
                            {
                                // The credential mode is parsed from configuration. An unknown
                                // name makes Enum.Parse throw, which is logged here, and the
                                // request then goes out with no credentials assigned.
                                string webCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                                NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), webCredentialType);

                                if (connectionType.ToString() == "DefaultCredentials")
                                {
                                    httpRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }

                                if (connectionType.ToString() == "DefaultNetworkCredentials")
                                {
                                    httpRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                }

                                if (connectionType.ToString() == "CustomNetworkCredentials")
                                {
                                    string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    httpRequest.Credentials = new NetworkCredential(userName, password, domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            // timeout is in seconds; 120 becomes a 120000 ms request timeout.
                            httpRequest.Method = "PUT";
                            httpRequest.ContentType = "application/xml";
                            httpRequest.Accept = "*/*";
                            httpRequest.Timeout = timeout * 1000;
                            httpRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                            bool allowauto = false;
                            // Auto-redirect comes from configuration, and a missing or unparsable
                            // value leaves it off. When it is on, MaximumAutomaticRedirections
                            // rejects values below 1 with ArgumentException, so a redirect count
                            // that parses to 0 ends the whole call through the outer catch.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowauto);
                            httpRequest.AllowAutoRedirect = allowauto;
                            if (allowauto)
                            {
                                httpRequest.AllowAutoRedirect = allowauto;
                                int max_redirects = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out max_redirects);
                                httpRequest.MaximumAutomaticRedirections = max_redirects;
                            }

                            bool includeKeepAlive = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);

                            httpRequest.KeepAlive = includeKeepAlive;
                            httpRequest.ContentLength = documentContent.Length;

                            // The session token header and the model's cookie container carry the
                            // logged-on session with this request.
                            httpRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                            httpRequest.CookieContainer = model.Additional_cookie;

                            // The body is written before GetResponse is called. A 4xx or 5xx reply
                            // makes GetResponse throw WebException, which the outer catch logs, so
                            // the document GET is never attempted.
                            Stream requestStream = httpRequest.GetRequestStream();
                            requestStream.Write(documentContent, 0, documentContent.Length);

                            HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();

                            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                            var content = reader.ReadToEnd();

                            string response_str = content + string.Empty;
                        }
                    }
                    else
                    {
                        // Explicit parameters are parsed as ampersand-separated name=value tokens.
                        // Each value can be cut at the markers (#0#) or (#1#) and then split on
                        // "#_#" into several values.
                        string[] separator_token = new[] { "&" };
                        string[] separator_par1 = new[] { "=" };
                        string[] separator_value = new[] { "#_#" };
                        string[] obj_parameters = Parameters.Split(separator_token, StringSplitOptions.RemoveEmptyEntries);

                        // c counts every token, including tokens that produce no parameter. It
                        // becomes the id of any token that matches no known prompt, so an
                        // unmatched third token is sent with id 2.
                        int c = 0;
                        foreach (var val in obj_parameters)
                        {
                            var Par_values = val.Split(separator_par1, StringSplitOptions.RemoveEmptyEntries);
                            if (Par_values.Count() > 0)
                            {
                                // Matching uses containment rather than equality. The first prompt
                                // in temp_list whose decoded label appears anywhere in the decoded
                                // token name wins, so the order of temp_list decides between
                                // overlapping labels.
                                var temp_SModel = temp_list.Where(r => HttpUtility.UrlDecode(Par_values[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(r.Prompt_Label_URL).ToUpper().Trim())).FirstOrDefault();

                                if (temp_SModel != null)
                                {
                                    // The id and technicalName are HTML-encoded for the XML body.
                                    // The name is HTML-decoded first, so an input that already
                                    // contains &amp; is encoded once and is not turned into
                                    // &amp;amp;.
                                    if (useTech)
                                        postdata += "<parameter><id>" + WebUtility.HtmlEncode(temp_SModel.Id) + "</id><technicalName>" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(HttpUtility.UrlDecode(Par_values[0]))) + "</technicalName><answer><values>";
                                    else
                                        postdata += "<parameter><id>" + WebUtility.HtmlEncode(temp_SModel.Id) + "</id><answer><values>";

                                    string temp_values = string.Empty;

                                    if (Par_values.Count() > 1)
                                    {
                                        string temp_param = string.Empty;
                                        var separator_al = new[] { "(#0#)", "(#1#)" };
                                        // Only the first non-empty piece around the markers is
                                        // kept. North#_#South(#0#) gives North#_#South, which is
                                        // then decoded and split into two value elements.
                                        var parpars = Par_values[1].Trim().Split(separator_al, StringSplitOptions.RemoveEmptyEntries);
                                        if (parpars.Count() > 0)
                                        {
                                            temp_param = parpars[0];
                                        }

                                        var splits_Pa_values = HttpUtility.UrlDecode(temp_param).Split(separator_value, StringSplitOptions.RemoveEmptyEntries);

                                        foreach (string s_split in splits_Pa_values)
                                        {
                                            temp_values += "<value>" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(s_split.Trim())) + "</value>";
                                        }
                                    }
                                    postdata += temp_values + "</values></answer> </parameter>";
                                }
                                else
                                {
                                    // An unmatched token is still sent, with its position as the
                                    // id, so the server receives answers for names the prompt list
                                    // did not contain.
                                    if (useTech)
                                        postdata += "<parameter><id>" + c + "</id><technicalName>" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(HttpUtility.UrlDecode(Par_values[0]))) + "</technicalName><answer><values>";
                                    else
                                        postdata += "<parameter><id>" + c + "</id><answer><values>";

                                    string temp_values = string.Empty;

                                    if (Par_values.Count() > 1)
                                    {
                                        string temp_param = string.Empty;
                                        var separator_al = new[] { "(#0#)", "(#1#)" };
                                        var parpars = Par_values[1].Trim().Split(separator_al, StringSplitOptions.RemoveEmptyEntries);
                                        if (parpars.Count() > 0)
                                        {
                                            temp_param = parpars[0];
                                        }

                                        var splits_Pa_values = HttpUtility.UrlDecode(temp_param).Split(separator_value, StringSplitOptions.RemoveEmptyEntries);

                                        foreach (string s_split in splits_Pa_values)
                                        {
                                            temp_values += "<value>" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(s_split.Trim())) + "</value>";
                                        }
                                    }
                                    postdata += temp_values + "</values></answer> </parameter>";
                                }
                            }
                            c++;
                        }

                        // This PUT is built in the same way as the default-answer request above,
                        // with the same credentials, headers, timeout and redirect settings.
                        if (!String.IsNullOrEmpty(postdata))
                        {
                            postdata = "<parameters>" + postdata + "</parameters>";

                            Logger4Net.Write(LogLevel.Info, "Requested Url Post Data : " + postdata);

                            byte[] documentContent = System.Text.Encoding.Default.GetBytes(postdata);

                            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + requested_url);
                            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(requested_url);

                            try
                            {
                                string webCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                                NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), webCredentialType);

                                if (connectionType.ToString() == "DefaultCredentials")
                                {
                                    httpRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }

                                if (connectionType.ToString() == "DefaultNetworkCredentials")
                                {
                                    httpRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                }

                                if (connectionType.ToString() == "CustomNetworkCredentials")
                                {
                                    string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    httpRequest.Credentials = new NetworkCredential(userName, password, domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            httpRequest.Method = "PUT";
                            httpRequest.ContentType = "application/xml";
                            httpRequest.Accept = "*/*";
                            httpRequest.Timeout = timeout * 1000;
                            httpRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                            bool allowauto = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowauto);
                            httpRequest.AllowAutoRedirect = allowauto;
                            if (allowauto)
                            {
                                httpRequest.AllowAutoRedirect = allowauto;
                                int max_redirects = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out max_redirects);
                                httpRequest.MaximumAutomaticRedirections = max_redirects;
                            }

                            bool includeKeepAlive = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);

                            httpRequest.KeepAlive = includeKeepAlive;
                            httpRequest.ContentLength = documentContent.Length;

                            httpRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                            httpRequest.CookieContainer = model.Additional_cookie;

                            Stream requestStream = httpRequest.GetRequestStream();
                            requestStream.Write(documentContent, 0, documentContent.Length);

                            HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();

                            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                            var content = reader.ReadToEnd();

                            string response_str = content + string.Empty;
                        }
                    }
                    
                    // The GET address points at the whole document for Crystal models. For others
                    // it points at the document and, when an underscore part exists, at one
                    // report: 123_4 gives documents/123/reports/4. A docid with no non-empty parts
                    // leaves the parameters URL in place.
                    if (B_model_type == BIModelType.BID_CRYSTAL)
                    {
                        requested_url = model_url.Trim('/') + "/biprws/raylight/v1/documents/" + docid;
                    }
                    else
                    {
                        var separator = new[] { "_" };
                        var doc_model_ids = docid.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                        if (doc_model_ids.Count() > 0)
                        {
                            requested_url = model_url.Trim('/') + "/biprws/raylight/v1/documents/" + doc_model_ids[0];
                        }

                        if (doc_model_ids.Count() > 1)
                        {
                            requested_url += "/reports/" + doc_model_ids[1];
                        }
                    }

                    if (format.ToUpper().Trim() == "DATA")
                    {
                        // DATA requests CSV with a comma as the column delimiter and a double
                        // quote as the text qualifier, which matches what the CSV reshaping below
                        // expects.
                        requested_url = requested_url + "?columnDelimiter=,&textQualifier=\"";
                    }

                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + requested_url);

                    HttpWebRequest httpRequest2 = (HttpWebRequest)WebRequest.Create(requested_url);

                    try
                    {
                        string webCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                        NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), webCredentialType);

                        if (connectionType.ToString() == "DefaultCredentials")
                        {
                            httpRequest2.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }

                        if (connectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            httpRequest2.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }

                        if (connectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            httpRequest2.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // The content GET uses the same credential, timeout, redirect and keep-alive
                    // rules as the PUT requests.
                    httpRequest2.Method = "GET";

                    // The Accept header selects the rendering format. HTML, WEBI and unknown
                    // formats leave Accept unset, so the server picks the representation.
                    if (format.ToUpper().Trim() == "PDF")
                    {
                        httpRequest2.Accept = "application/pdf";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2007")
                    {
                        httpRequest2.Accept = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2003")
                    {
                        httpRequest2.Accept = "application/vnd.ms-excel";
                    }
                    else if (format.ToUpper().Trim() == "HTML")
                    {
                    }
                    else if (format.ToUpper().Trim() == "XML")
                    {
                        httpRequest2.Accept = "text/xml";
                    }
                    else if (format.ToUpper().Trim() == "DATA")
                    {
                        httpRequest2.Accept = "text/csv";
                    }

                    httpRequest2.Timeout = timeout * 1000;

                    httpRequest2.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                    bool allowauto1 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowauto1);
                    httpRequest2.AllowAutoRedirect = allowauto1;
                    if (allowauto1)
                    {
                        httpRequest2.AllowAutoRedirect = allowauto1;
                        int max_redirects = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out max_redirects);
                        httpRequest2.MaximumAutomaticRedirections = max_redirects;
                    }

                    bool includeKeepAlive1 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive1);

                    httpRequest2.KeepAlive = includeKeepAlive1;

                    httpRequest2.Headers.Set("X-SAP-LogonToken", model.SessionId);
                    httpRequest2.CookieContainer = model.Additional_cookie;

                    // A non-success status throws WebException into the outer catch, leaving
                    // stream null. On success, ReadFully collects the whole response body into the
                    // result.
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpRequest2.GetResponse();

                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    {
                        stream = Entities.Cookie_Container.ReadFully(responseStream);
                    }

                    // Only DATA output is post-processed; every other format returns the
                    // downloaded bytes unchanged.
                    if (format.ToUpper().Trim() == "DATA")
                    {
                        if (stream != null && stream.Length > 0)
                        {                    
                            int ckDatasets = 0;            
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckDataRows"].ToString(), out ckDatasets);
                            // Each call writes to a new GUID-named file under the TEMP folder of
                            // the application directory, and the folder is created if it is
                            // missing.
                            string tempFolder = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                            string tempfile = Path.Combine(tempFolder, Guid.NewGuid().ToString() + ".csv");
                            if (!File.Exists(tempfile))
                            {
                                if (!Directory.Exists(tempFolder))
                                {
                                    Directory.CreateDirectory(tempFolder);
                                }

                                try
                                {
                                    // The bytes are written to disk and read back, so the
                                    // DataTable is built from the file's content; on success,
                                    // stream holds that content until the CSV replaces it.
                                    using (var fs = new FileStream(tempfile, FileMode.Create, FileAccess.Write))
                                    {
                                        fs.Write(stream, 0, stream.Length);
                                        fs.Close();
                                    }

                                    stream = File.ReadAllBytes(tempfile);

                                    // row_count is passed on as the row limit for reading the CSV
                                    // into a DataTable.
                                    var dt = ByteDataHelper.ReadToDataTable(stream, row_count, true, false, ".csv");

                                    var csv = new StringBuilder("");

                                    // Each header is wrapped in double quotes with inner quotes
                                    // doubled, so a column named Say "hi" becomes "Say ""hi""".
                                    var headers = dt.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                                    // A missing or unparsable setting makes TryParse write false,
                                    // so commas in headers are kept in that case; when the setting
                                    // is true, a header "a,b" becomes "a_b".
                                    bool replacecomma = true;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replacecomma);
                                    if (replacecomma)
                                    {
                                        headers = headers.Select(r => r.Replace(',', '_'));
                                    }

                                    // A table with no columns produces an empty CSV, and the
                                    // method then returns an empty byte array rather than null.
                                    if (headers.Count() > 0)
                                    {
                                        csv.AppendLine(string.Join(",", headers));

                                        // limit counts emitted rows. With row_count 100, at most
                                        // 100 data rows follow the header line.
                                        int limit = 0;
                                        foreach (DataRow row in dt.Rows)
                                        {
                                            // Every field is quoted and its inner quotes are
                                            // doubled; a DBNull field turns into an empty quoted
                                            // field.
                                            var fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                            csv.AppendLine(string.Join(",", fields));
                                            limit++;
                                            if (limit >= row_count) break;
                                        }
                                    }

                                    // The CSV text replaces the downloaded bytes and is encoded as
                                    // UTF-8 without a byte order mark.
                                    stream = Encoding.UTF8.GetBytes(csv.ToString());

                                }
                                catch (BusinessObjects.DSWS.DSWSException dwsex)
                                {
                                    // Each detail is logged in its own try so that one failing
                                    // write, such as a null InnerException, does not stop the
                                    // others.
                                    Selvivik.Common.Logging.Logger4Net.WriteException(dwsex);

                                    try
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.CauseMessage);
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.StackTrace);
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.Message);
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.InnerException.ToString());
                                    }
                                    catch
                                    {
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // After a failure here, stream keeps either the downloaded
                                    // bytes or the bytes read back from the temp file, so the
                                    // caller receives raw CSV instead of the reshaped one.
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (BusinessObjects.DSWS.DSWSException dwsex)
            {
                // Web-service faults are logged with their cause, stack trace, message and inner
                // exception, each guarded separately. The method then returns whatever stream held
                // when the fault occurred.
                Selvivik.Common.Logging.Logger4Net.WriteException(dwsex);

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.CauseMessage);
                }
                catch
                {
                }

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.StackTrace);
                }
                catch
                {
                }

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.Message);
                }
                catch
                {
                }

                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, dwsex.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including network errors and invalid casts, is logged and
                // swallowed, so failures reach the caller only as a null or partial result.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                try
                {
                    // The result is logged as UTF-8 text at Debug level for every format,
                    // including binary PDF and Excel. A null stream makes GetString throw
                    // ArgumentNullException, which the empty catch absorbs.
                    var str = System.Text.Encoding.UTF8.GetString(stream);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, str);
                }
                catch
                {
                }
            }

            // The caller receives null when no branch assigned a result or an exception came
            // before the assignment.
            return stream;
        }
    }
}
