/*
 * Runs a report on a SOAP report service and returns the rendered page as UTF-8 bytes, or null
 * when polling can't go on. The method looks up the document's CUID and sends version paths to
 * GetReportDocumentDataVersions. Otherwise it sets process-wide ServicePointManager options, makes
 * sure the model has a live session, and puts one session header on both a report proxy and a
 * content manager proxy. It then runs the report and polls it to completion, rerunning it as HTML
 * if the first run throws. When the run stops for prompts, it merges prompt defaults into the
 * caller's Parameters and reruns with them; Parameters and time_difference go back to the caller
 * by ref.
 */
using Selvivik.Common;
using System.Linq;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;
using CrystalDecisions.Enterprise;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Data;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using cognosdotnet_10_2;
namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// The docUID argument is replaced by the CUID looked up for docid, and timeout is in
        /// seconds.
        /// </summary>
        public byte[] GetHTMLReportDocumentData(BIModel model, string docid, string docUID, ref string Parameters, int timeout, ref double time_difference, bool Is_New, string format)
        {
            // Both stamps start at entry, so time_difference stays near zero unless the prompt
            // branch resets n1 and n2.
            DateTime n1 = DateTime.Now;
            DateTime n2 = DateTime.Now;
            byte[] data = null;
            {
                // Doubled single quotes in docid are collapsed before lookup, so "a''b" is
                // searched as "a'b"; the same unescaping is applied to the run path later.
                docUID = Instance.GetInfoObjectCUID(model, docid.Replace("''", "'"));
            }
            {
                // Version paths return early, before any connection settings or session checks
                // below.
                if (docid.Contains("/reportVersion"))
                {
                    data = GetReportDocumentDataVersions(model, docid, docUID, format, 0, timeout);
                    return data;
                }
                // These ServicePointManager settings are static, so they change every later HTTP
                // connection in the process, not just this call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxIdleTime = 100;
                // The config value is in seconds. int.TryParse sets maxIdleTime to 0 when it
                // fails, replacing the default of 100, so "30" gives 30000 ms and an unparsable
                // value gives 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;
                // Both Selenium connection types check their browser connection first; the
                // returned wait_time is not used here.
                if (model.BI_Conn_Type == BIConnectionType.SeleniumChrome_BIConType || model.BI_Conn_Type == BIConnectionType.SeleniumIE_BIConType)
                {
                    double wait_time = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref wait_time, false, false, false);
                }
                reportService1 cvs = new reportService1();
                cvs.Url = model.Url;
                // Proxy timeouts are in milliseconds, so a timeout of 120 seconds becomes 120000.
                cvs.Timeout = timeout * 1000;
                asynchReply reportAsyncReply;
                contentManagerService1 cms1 = new contentManagerService1();
                cms1.Url = model.Url;
                cms1.Timeout = timeout * 1000;
                searchPathSingleObject sp = new searchPathSingleObject();
                sp.Value = "~";
                biBusHeader h = new biBusHeader();
                cookieVar[] c1 = new cookieVar[1];
                c1[0] = new cookieVar();
                // The session id travels to the service as the cam_passport cookie variable in the
                // header.
                c1[0].name = "cam_passport";

                // Cookie and session state are cleared before a new id is created, so the new
                // session doesn't reuse stale cookies.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                c1[0].value = model.SessionId;
                hdrSession sessionPart = new hdrSession();
                sessionPart.cookieVars = c1;
                h.hdrSession = sessionPart;
                // A header cached for this model's Id takes precedence, and in that case the
                // freshly built header h with the current session id is not applied. Both proxies
                // then share one header object.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    cvs.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    cms1.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    cvs.biBusHeaderValue = h;
                    cms1.biBusHeaderValue = h;
                }
                setCookieVar[] setCookieVars;
                if (model.Additional_cookie != null)
                {
                    // The cookies for Additional_url are copied into the header set above.
                    setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int i = 0;
                    foreach (Cookie c1b in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[i] = new setCookieVar();
                        setCookieVars[i].domain = c1b.Domain;
                        setCookieVars[i].name = c1b.Name;
                        setCookieVars[i].path = c1b.Path;
                        setCookieVars[i].value = c1b.Value;
                        i++;
                    }
                    // This writes into the shared header object, so when it came from the cache
                    // the cookie list persists for later calls with the same model Id.
                    cvs.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                    cms1.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }
                // Unrecognised formats keep the PDF default. DATA takes its format from the
                // CognosDataFormat setting and falls back to XML when that is empty. EXCEL2007 and
                // EXCEL2003 both map to spreadsheetML.
                string type = "PDF";
                {
                    if (format.Trim().ToUpper() == "PDF") type = "PDF";
                    else if (format.Trim().ToUpper() == "DATA")
                    {
                        type = "XML";
                        type = ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString();
                        if (string.IsNullOrEmpty(type))
                            type = "XML";
                    }
                    else if (format.Trim().ToUpper() == "EXCEL2007") type = "spreadsheetML";
                    else if (format.Trim().ToUpper() == "EXCEL2003") type = "spreadsheetML";
                    else if (format.Trim().ToUpper() == "HTML") type = "HTML";
                    // Six run options: don't prompt for unanswered values, the output format in
                    // slot 1 (replaced on the HTML fallback), separate attachments, both wait
                    // timeouts in raw seconds, and no bursting.
                    option[] op = new option[6];
                    runOptionBoolean r4 = new runOptionBoolean();
                    r4.name = runOptionEnum.promptForUnanswered;
                    r4.value = false;
                    op[0] = r4;
                    runOptionStringArray r1 = new runOptionStringArray();
                    r1.name = runOptionEnum.outputFormat;
                    r1.value = new string[] { type };
                    op[1] = r1;
                    runOptionOutputEncapsulation r5 = new runOptionOutputEncapsulation();
                    r5.name = runOptionEnum.outputEncapsulation;
                    r5.value = outputEncapsulationEnum.separateAttachments;
                    op[2] = r5;
                    runOptionInt r2 = new runOptionInt();
                    r2.name = runOptionEnum.waitTimeout;
                    r2.value = timeout;
                    op[3] = r2;
                    runOptionInt r3 = new runOptionInt();
                    r3.name = runOptionEnum.waitOnAsynchReplyTimeout;
                    r3.value = timeout;
                    op[4] = r3;
                    runOptionBoolean r3a = new runOptionBoolean();
                    r3a.name = runOptionEnum.burst;
                    r3a.value = false;
                    op[5] = r3a;
                    searchPathSingleObject sp2;
                    sp2 = new searchPathSingleObject();
                    sp2.Value = docid.Replace("''", "'");
                    try
                    {
                        // The first run sends no parameter values; prompts are supplied only on
                        // the rerun further down.
                        reportAsyncReply = cvs.run(sp2, new parameterValue[] { }, op);
                    }
                    catch (SoapException ex)
                    {
                        Logger4Net.Write(LogLevel.Info, "Unable to get PDF file,trying as HTML");
                        // Each log write is wrapped in an empty catch, so a failure while
                        // formatting the SOAP fault cannot stop the HTML retry. The retry itself
                        // is not guarded, so its exception propagates to the caller.
                        Common.Helper.SoapExceptionHelper sh = new Common.Helper.SoapExceptionHelper(ex);
                        try
                        {
                            Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                        }
                        catch { }
                        try
                        {
                            Logger4Net.Write(LogLevel.Error, sh.ToString());
                        }
                        catch { }
                        type = "HTML";
                        r1 = new runOptionStringArray();
                        r1.name = runOptionEnum.outputFormat;
                        r1.value = new string[] { type };
                        op[1] = r1;
                        reportAsyncReply = cvs.run(sp2, new parameterValue[] { }, op);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.Write(LogLevel.Info, "Unable to get PDF file,trying as HTML");
                        Logger4Net.WriteException(ex);
                        type = "HTML";
                        r1 = new runOptionStringArray();
                        r1.name = runOptionEnum.outputFormat;
                        r1.value = new string[] { type };
                        op[1] = r1;
                        reportAsyncReply = cvs.run(sp2, new parameterValue[] { }, op);
                    }
                    // The loop polls until the reply is complete. If the service offers no "wait"
                    // secondary request, the method returns null rather than continuing.
                    if (!reportAsyncReply.status.Equals(asynchReplyStatusEnum.complete))
                    {
                        while (!reportAsyncReply.status.Equals(asynchReplyStatusEnum.complete))
                        {
                            if (!hasSecondaryRequest(reportAsyncReply, "wait"))
                            {
                                return null;
                            }
                            reportAsyncReply = cvs.wait(reportAsyncReply.primaryRequest, new parameterValue[] { }, new option[] { });
                        }
                    }
                    // Output is fetched only when outputIsReady says it is available; otherwise
                    // the details decide whether the report is stuck on prompts.
                    if (outputIsReady(reportAsyncReply))
                    {
                        reportAsyncReply = cvs.getOutput(reportAsyncReply.primaryRequest, new parameterValue[] { }, new option[] { });
                    }
                    else
                    {
                        bool hasValues = false;
                        // hasValues becomes true at the first detail that either reports
                        // promptsRequired or carries at least one parameter.
                        for (int j = 0; j < reportAsyncReply.details.Length; j++)
                        {
                            if (reportAsyncReply.details[j] is asynchDetailReportStatus)
                            {
                                if ((reportAsyncReply.details[j] as asynchDetailReportStatus).status ==
                                        asynchDetailReportStatusEnum.promptsRequired)
                                {
                                    hasValues = true;
                                    break;
                                }
                            }
                            else if (reportAsyncReply.details[j] is asynchDetailParameterValues)
                            {
                                if ((reportAsyncReply.details[j] as asynchDetailParameterValues).parameters.Count() > 0)
                                {
                                    hasValues = true;
                                    break;
                                }
                            }
                        }
                        if (hasValues)
                        {
                            n1 = DateTime.Now;

                            string[] splitsss = new string[] { "&" };
                            string[] splitss = new string[] { "=" };
                            // Parameters is a query-style string split on & into name=value pairs,
                            // skipping empty pieces.
                            string[] parameters = Parameters.Split(splitsss, StringSplitOptions.RemoveEmptyEntries);
                            var output = GetReportPrompts(model, docid, type, docUID, timeout);
                            if (!string.IsNullOrEmpty(output))
                            {
                                CognosPromptModelCollection collection = XmlHelper.Deserialize<CognosPromptModelCollection>(output);
                                foreach (CognosPromptModel mod in collection)
                                {
                                    bool exists = false;
                                    foreach (string p in parameters)
                                    {
                                        var pp = p.Split(splitss, StringSplitOptions.RemoveEmptyEntries);
                                        // A prompt counts as already supplied when the URL-decoded
                                        // parameter name contains its decoded label, ignoring
                                        // case. With "p_Region=West" and label "Region",
                                        // "P_REGION" contains "REGION", so it matches.
                                        if ((pp.Length >= 1 && HttpUtility.UrlDecode(pp[0]).ToUpper().Contains(HttpUtility.UrlDecode(mod.Prompt_Label).ToUpper())))
                                        {
                                            exists = true;
                                        }
                                    }
                                    // Missing prompts get their display-box defaults appended only
                                    // for new requests (Is_New), each followed by "&".
                                    if (!exists && Is_New)
                                    {
                                        var param = mod.GetPromptDisplayBoxString();
                                        if (!string.IsNullOrEmpty(param))
                                        {
                                            Parameters = Parameters + param + "&";
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(Parameters))
                                {
                                    // The trailing separator is dropped, so "a=1&b=2&" becomes
                                    // "a=1&b=2".
                                    if (Parameters.EndsWith("&"))
                                    {
                                        Parameters = Parameters.Trim().Substring(0, Parameters.Trim().Length - 1);
                                    }
                                }
                            }
                            // The rerun needs both prompt XML and a non-empty Parameters string.
                            // Otherwise reportAsyncReply stays the prompting reply, and that is
                            // what gets rendered below.
                            if (!string.IsNullOrEmpty(output) && !string.IsNullOrEmpty(Parameters.Trim()))
                            {
                                var a = ExtractPrompts(Parameters, output);
                                n2 = DateTime.Now;
                                // ExtractPrompts turns Parameters and the prompt XML into
                                // parameterValue entries. Unlike the first pass, the same values
                                // and options are resent on every wait and on getOutput.
                                reportAsyncReply = cvs.run(sp2, a, op);
                                if (!reportAsyncReply.status.Equals(asynchReplyStatusEnum.complete))
                                {
                                    while (!reportAsyncReply.status.Equals(asynchReplyStatusEnum.complete))
                                    {
                                        if (!hasSecondaryRequest(reportAsyncReply, "wait"))
                                        {
                                            return null;
                                        }
                                        reportAsyncReply = cvs.wait(reportAsyncReply.primaryRequest, a, op);
                                    }
                                }
                                if (outputIsReady(reportAsyncReply))
                                {
                                    reportAsyncReply = cvs.getOutput(reportAsyncReply.primaryRequest, a, op);
                                }
                            }
                        }
                        else
                        {
                            // With no prompts reported, the parameters conversation is polled
                            // until conversationComplete, with no null return or other exit.
                            // reportAsyncReply is not changed here.
                            asynchReply paramAsyncReply = cvs.getParameters(sp2, new parameterValue[] { }, new option[] { });
                            if (!paramAsyncReply.status.Equals(asynchReplyStatusEnum.conversationComplete))
                            {
                                while (!paramAsyncReply.status.Equals(asynchReplyStatusEnum.conversationComplete))
                                {
                                    paramAsyncReply = cvs.wait(paramAsyncReply.primaryRequest, new parameterValue[] { }, new option[] { });
                                }
                            }
                        }
                    }
                    // With prompts, this measures the time from the prompt lookup to just before
                    // the rerun.
                    time_difference = (n2 - n1).TotalSeconds;
                    // The whole output page is logged at Debug level before it is converted.
                    string respnse = getOutputPage(reportAsyncReply);
                    Logger4Net.Write(LogLevel.Debug, respnse);
                    if (type.Trim().ToUpper() == "HTML")
                    {
                        var ff = respnse;
                        // HTML output that starts with "mime" (trimmed, any case) has each line
                        // feed replaced by CR LF.
                        if (ff.Trim().ToLower().StartsWith("mime"))
                        {
                            respnse = respnse.Replace("\n", "\r\n");
                        }
                    }
                    // The text is always encoded as UTF-8, whichever output format was requested.
                    data = Encoding.UTF8.GetBytes(respnse);
                    return data;
                }
            }
        }
    }
    }
