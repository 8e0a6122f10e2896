/*
 * Runs a report by its search path through the report service proxy, polls until the run
 * completes, and then checks the reply for signs that the report is prompting. When it is, the
 * code fetches the report's parameters, pairs each one with values from GetPromptData, and
 * serializes the collection to an XML string. Before the run, it changes process-wide
 * ServicePointManager settings and renews the model's session if it is no longer alive. It then
 * attaches a per-model header to both proxies, taken from the biBusHeaderValue cache or built with
 * a cam_passport cookie, plus any additional cookies. If the first run fails, it is retried once
 * with HTML output.
 */
using cognosdotnet_10_2;
using Selvivik.Common.Helper;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using Selvivik.Entities;
using Selvivik.Common;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Callers must tell three results apart. An XML string of prompt models means the report
        /// has prompts. Null means it has none, or the run stalled without a wait request.
        /// string.Empty means an exception reached the outer catch blocks. timeout is in seconds.
        /// </summary>
        public string GetReportVersions(BIModel model, string docid, string format, string docUID, int timeout)
        {
            // Starting at null makes a report without prompts fall through to return null rather
            // than an empty string.
            string ret = null;
            try
            {
                // These ServicePointManager settings are static and affect every HTTP connection
                // in the process, not only these proxies. The callback accepts a server
                // certificate only when there are no SSL policy errors.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback
                           (
                              (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None
                           );
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int MaxServicePointIdleTime = 100;
                // The setting is read as seconds and scaled to milliseconds below, so a value of
                // 100 becomes an idle time of 100000 ms.
                Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                CookieContainer cookieContainer = new CookieContainer();
                // Only the Launch Pad and BIPSDK proxy types call CheckSeleniumConnection before
                // the proxies are built; the WEB_SDK branch does nothing. The time it fills is not
                // read afterwards.
                if (model.BI_Conn_Type == BIConnectionType.WEB_SDK || model.BI_Conn_Type == BIConnectionType.WEB_SDK_Proxy)
                {
                }
                else if (model.BI_Conn_Type == BIConnectionType.BI_Launch_Pad || model.BI_Conn_Type == BIConnectionType.BIPSDK_Proxy)
                {
                    double time = 0;
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref time);
                }

                reportService1 cognos1 = new reportService1();
                cognos1.Url = model.Url;
                // Proxy timeouts are in milliseconds, so a timeout of 30 becomes 30000.
                cognos1.Timeout = timeout * 1000;

                contentManagerService1 cognosCmServ1 = new contentManagerService1();
                cognosCmServ1.Url = model.Url;
                cognosCmServ1.Timeout = timeout * 1000;

                searchPathSingleObject top = new searchPathSingleObject();
                top.Value = "~";

                biBusHeader header = new biBusHeader();
                cookieVar[] vars = new cookieVar[1];
                vars[0] = new cookieVar();
                vars[0].name = "cam_passport";
                // For a dead session, the model's cached session fields are cleared, then a fresh
                // id is created and stored on the model, where the header picks it up below.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                // The header built here is given to both proxies when none is cached for this
                // model id.
                vars[0].value = model.SessionId;
                hdrSession sess = new hdrSession();
                sess.cookieVars = vars;
                header.hdrSession = sess;

                // A cached header for this model id takes priority, so in that case the fresh
                // SessionId is not what the proxies send. In either branch, both proxies hold the
                // same header object.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    cognos1.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    cognosCmServ1.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    cognos1.biBusHeaderValue = header;
                    cognosCmServ1.biBusHeaderValue = header;
                }
                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled from a second call
                    // for the same Additional_url.
                    setCookieVar[] vars_add = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int k = 0;
                    foreach (Cookie cook in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        vars_add[k] = new setCookieVar();
                        vars_add[k].domain = cook.Domain;
                        vars_add[k].name = cook.Name;
                        vars_add[k].path = cook.Path;
                        vars_add[k].value = cook.Value;
                        k++;
                    }
                    // Because both proxies share one header object, these two assignments set the
                    // same field. When the header came from the cache, the cached entry itself now
                    // carries these cookies.
                    cognos1.biBusHeaderValue.hdrSession.setCookieVars = vars_add;
                    cognosCmServ1.biBusHeaderValue.hdrSession.setCookieVars = vars_add;
                }

                

                searchPathSingleObject obj = new searchPathSingleObject();
                // Doubled single quotes in the incoming id are collapsed to one before it is used
                // as the search path.
                obj.Value = docid.Replace("''","'");
                option[] options = new option[6];
                // Matching trims and uppercases the input, so " excel2007 " maps to spreadsheetML,
                // and any unmatched value keeps this PDF default. A null format throws here and
                // ends in the outer catch with an empty result.
                string get_format = "PDF";
                if (format.Trim().ToUpper() == "PDF")
                {
                    get_format = "PDF";
                }
                else if (format.Trim().ToUpper() == "DATA")
                {
                    get_format = "XML";
                    // DATA takes the CognosDataFormat setting and falls back to XML only when that
                    // setting is empty.
                    get_format = ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString();
                    if (string.IsNullOrEmpty(get_format))
                    {
                        get_format = "XML"; // for non specified value
                    }
                }
                else if (format.Trim().ToUpper() == "EXCEL2007")
                {
                    get_format = "spreadsheetML";
                }
                else if (format.Trim().ToUpper() == "EXCEL2003")
                {
                    get_format = "XLWA";
                }
                else if (format.Trim().ToUpper() == "HTML")
                {
                    get_format = "HTML";
                }

                // Six run options are built. Index 1 holds the output format and is the only entry
                // replaced on retry.
                runOptionBoolean opt = new runOptionBoolean();
                opt.name = runOptionEnum.asynchDetail;
                opt.value = false;
                options[0] = opt;
                

                runOptionStringArray arry_format = new runOptionStringArray();
                arry_format.name = runOptionEnum.outputFormat;
                arry_format.value = new string[] { get_format };
                options[1] = arry_format;

                runOptionOutputEncapsulation output = new runOptionOutputEncapsulation();
                output.name = runOptionEnum.outputEncapsulation;
                output.value = outputEncapsulationEnum.refAttachments;
                options[2] = output;

                runOptionInt optCon = new runOptionInt();
                optCon.name = runOptionEnum.waitOption;
                // waitOption and serviceTimeout take timeout as given, without the millisecond
                // scaling used for the proxy timeouts.
                optCon.value = timeout;
                options[3] = optCon;

                runOptionInt optServiceTime = new runOptionInt();
                optServiceTime.name = runOptionEnum.serviceTimeout;
                optServiceTime.value = timeout;
                options[4] = optServiceTime;

                runOptionBoolean opt1 = new runOptionBoolean();
                opt1.name = runOptionEnum.promptThreshold;
                opt1.value = false;
                options[5] = opt1;

                asynchReply reply = null;
                try
                {
                    reply = cognos1.run(obj, new parameterValue[0], options);
                }
                catch (System.Web.Services.Protocols.SoapException sEx)
                {
                    // On a SOAP fault the run is retried once with HTML output. Each debug log
                    // call sits in an empty catch so that a logging failure cannot stop the retry.
                    // If the retry throws, the exception goes to the outer handlers.
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    SoapExceptionHelper sExHelper = new SoapExceptionHelper(sEx);
                    try
                    {
                        Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(sEx));
                    }
                    catch { }
                    try
                    {
                        Logger4Net.Write(LogLevel.Debug, sExHelper.ToString());
                    }
                    catch { }
                    get_format = "HTML";
                    format = "HTML";
                    arry_format = new runOptionStringArray();
                    arry_format.name = runOptionEnum.outputFormat;
                    arry_format.value = new string[] { get_format };
                    options[1] = arry_format;
                    reply = cognos1.run(obj, new parameterValue[0], options);
                }
                catch (Exception ex)
                {
                    // Any other exception triggers the same single HTML retry, also switching
                    // format to HTML.
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    Logger4Net.WriteException(ex);
                    get_format = "HTML";
                    format = "HTML";
                    arry_format = new runOptionStringArray();
                    arry_format.name = runOptionEnum.outputFormat;
                    arry_format.value = new string[] { get_format };
                    options[1] = arry_format;
                    reply = cognos1.run(obj, new parameterValue[0], options);
                }
                // Each polling pass needs a "wait" secondary request. Without one, the method
                // returns null at once, not the empty string used for failures.
                if (!reply.status.Equals(asynchReplyStatusEnum.complete))
                {
                    while (!reply.status.Equals(asynchReplyStatusEnum.complete))
                    {
                        if (!hasSecondaryRequest(reply, "wait"))
                        {
                            return null;
                        }
                        else
                        {
                            reply = cognos1.wait(reply.primaryRequest, new parameterValue[0], new option[0]);
                        }
                    }
                }


                baseParameter[] PromptPages = new baseParameter[0];
                runOptionBoolean optPrecches = new runOptionBoolean();
                optPrecches.name = runOptionEnum.promptsOnly;
                optPrecches.value = true;
                option[] promptOptions = new option[1];
                promptOptions[0] = optPrecches;
                bool isBodyPage = false;
                // The report counts as prompting when a report-status detail says prompting, or
                // when a parameter-values detail holds at least one parameter. The first such
                // detail ends the scan.
                for (int i = 0; i < reply.details.Length; i++)
                {
                    if (reply.details[i] is asynchDetailReportStatus)
                    {
                        if (((asynchDetailReportStatus)reply.details[i]).status != asynchDetailReportStatusEnum.prompting)
                            continue;
                        else
                        {
                            isBodyPage = true;
                            break;
                        }
                            
                    }
                    else
                    {
                        if (reply.details[i] is asynchDetailParameterValues && ((asynchDetailParameterValues)reply.details[i]).parameters.Count() > 0)
                        {
                            isBodyPage = true;
                            break;
                        }
                    }
                }

                
                if (isBodyPage)
                {
                    // getParameters queries the same search path and is polled until
                    // conversationComplete. That status or an exception is the loop's only exit.
                    asynchReply pages_reply = cognos1.getParameters(obj, new parameterValue[0], new option[0]);
                    if (!pages_reply.status.Equals(asynchReplyStatusEnum.conversationComplete))
                    {
                        while (!pages_reply.status.Equals(asynchReplyStatusEnum.conversationComplete))
                        {
                            pages_reply = cognos1.wait(pages_reply.primaryRequest, new parameterValue[0], new option[0]);
                        }
                    }
                    // If several details carry parameters, the last one found wins.
                    for (int i = 0; i < pages_reply.details.Length; i++)
                    {
                        if (pages_reply.details[i] is asynchDetailParameters)
                        {
                            PromptPages = ((asynchDetailParameters)pages_reply.details[i]).parameters;
                        }
                    }
                }

                // PromptPages stays empty unless the prompting check above passed, so a report
                // without prompts leaves ret null.
                if (PromptPages.Count() > 0)
                {
                    CognosPromptModelCollection ApplyReportPrompts = new CognosPromptModelCollection();
                    foreach (baseParameter bPrompt in PromptPages)
                    {
                        // Each entry is cast to parameter. An entry of another type throws
                        // InvalidCastException, and the method returns empty through the outer
                        // catch.
                        parameter Prompt = (parameter)bPrompt;
                        CognosPromptModel CogApply = new CognosPromptModel();
                        CogApply.Prompt_Label = Prompt.name;
                        // The label is URL-encoded here, and this encoded form is what
                        // GetPromptData receives.
                        CogApply.Prompt_Label = System.Web.HttpUtility.UrlEncode(CogApply.Prompt_Label);
                        CogApply.Prompt_DefaultValues = Prompt.defaultValue;
                        CogApply.Prompt_Capabilities = Prompt.capabilities;
                        CogApply.Prompt_Type = Prompt.promptType;
                        CogApply.Prompt_Type_FieldSpecified = Prompt.promptTypeSpecified;
                        CogApply.Type = Prompt.type;
                        CogApply.Type_Specified = Prompt.typeSpecified;

                        string id = "";
                        // GetPromptData is called once per prompt with docUID and the encoded
                        // label. Its out id becomes the prompt model's Id.
                        parmValueItem[] values = GetPromptData(model, docUID, CogApply.Prompt_Label, timeout, out id);
                        CogApply.Id = id;

                        CogApply.Prompt_Data = values;
                        CogApply.Prompt_Caption = Prompt.caption;
                        CogApply.Prompt_Query = Prompt.modelFilterItem;
                        CogApply.Prompt_useValueExpression = Prompt.useValueExpression;
                        ApplyReportPrompts.Add(CogApply);
                    }
                    ret = Selvivik.Common.Helper.XmlHelper.Serialize(ApplyReportPrompts);
                }
                
                }
                catch (System.Web.Services.Protocols.SoapException sEx)
                {
                    // A SOAP fault anywhere in the method, including a failed retry, yields an
                    // empty string. The fault details are logged at debug level, with each log
                    // call guarded.
                    ret = string.Empty;
                SoapExceptionHelper sExHelper = new SoapExceptionHelper(sEx);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(sEx));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, sExHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and also yields an empty string.
                Logger4Net.WriteException(ex);
                ret = string.Empty;
            }
            return ret;
        }

    }
}
