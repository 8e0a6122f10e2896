/*
 * Runs a report on the BI report server through its SOAP report service and returns the rendered
 * document as bytes. GetReportDocumentData sets process-wide connection settings and makes sure
 * the model holds a live session, whose passport goes into the bus header. It then runs the report
 * in a mapped output format, retrying as HTML when the first run throws. It polls with wait until
 * the reply is complete and answers prompts by rerunning with values built from the ref Parameters
 * string. Finally it turns the output page into PDF, spreadsheet, HTML or CSV bytes according to
 * format, logging errors instead of throwing them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using cognosdotnet_10_2;
using System.Data;
using System.Net.Http;
using Selvivik.Data.Helper;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// timeout is in seconds. The incoming docUID is overwritten before use. Parameters is ref
        /// because prompt answers may be appended to it, and the caller sees the updated string.
        /// The method returns null when a wait cannot continue; after an exception it returns
        /// whatever bytes were assigned before the failure.
        /// </summary>
        public byte[] GetReportDocumentData(BIModel model, string docid, string docUID, string format, ref string Parameters, int row_count, int timeout, bool Is_New)
        {
            // Stays null unless a conversion branch below assigns it; the outer catch blocks
            // return it as it stands.
            byte[] PDFData = null;
            try
            {
                // A non-positive row_count is replaced by the MaxRowsCount setting; this value
                // later limits rows in the DATA path.
                if (row_count <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }
                // Doubled single quotes are collapsed before the lookup, so a path written as
                // [@name=''A''] is searched as [@name='A']. The same unescaping is applied to
                // spath below.
                docUID = Instance.GetInfoObjectCUID(model, docid.Replace("''", "'"));
                // Paths to a stored report version go to a separate routine. Parameters and Is_New
                // are not passed there, so no prompt filling happens for them.
                if (docid.Contains("/reportVersion"))
                {
                    return GetReportDocumentDataVersions(model, docid, docUID, format, row_count, timeout);
                }
                // These ServicePointManager settings are process-wide and affect every later HTTP
                // call in the application, not only this report. The certificate callback accepts
                // a server certificate only when no SSL policy errors were reported.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var MaxServicePointIdleTime = 100;
                // The setting is read in seconds and the property takes milliseconds, so a setting
                // of 100 becomes 100000.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                // Browser-driven connection types have their Selenium connection checked first;
                // elapsed is passed by reference but not read afterwards.
                if (model.BI_Conn_Type == BIConnectionType.OpenID_Selenium || model.BI_Conn_Type == BIConnectionType.BaseApp_Selenium)
                {
                    double elapsed = 0d;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref elapsed, false, false, false);
                }
                // Both proxies point at the model URL. Their Timeout is in milliseconds, so
                // timeout seconds are multiplied by 1000, e.g. 60 becomes 60000.
                var service = new reportService1();
                service.Url = model.Url;
                service.Timeout = timeout * 1000;
                var contentService = new contentManagerService1();
                contentService.Url = model.Url;
                contentService.Timeout = timeout * 1000;
                searchPathSingleObject paths = new searchPathSingleObject();
                paths.Value = "~";
                biBusHeader header = new biBusHeader();
                // The session passport travels as the cam_passport cookie inside the bus header.
                var header_cookie_array = new cookieVar[1];
                header_cookie_array[0] = new cookieVar();
                header_cookie_array[0].name = "cam_passport";
                // An expired session has its id, cookies and web session cleared before
                // CreateSessionId supplies the new id that goes into the passport cookie.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                header_cookie_array[0].value = model.SessionId;
                hdrSession header_session = new hdrSession();
                header_session.cookieVars = header_cookie_array;
                header.hdrSession = header_session;
                // A header cached for this model id takes precedence over the one just built, so
                // the fresh passport is sent only when no cached header exists. In both cases the
                // two services share one header object.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    service.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    contentService.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    service.biBusHeaderValue = header;
                    contentService.biBusHeaderValue = header;
                }
                // Cookies stored for Additional_url are copied into setCookieVars on the shared
                // header. The array is sized from the same GetCookies query that fills it.
                if (model.Additional_cookie != null)
                {
                    var data = new setCookieVar[model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)).Count];
                    int i = 0;
                    foreach (var c in model.Additional_cookie.GetCookies(new System.Uri(model.Additional_url)))
                    {
                        data[i] = new setCookieVar();
                        data[i].domain = ((System.Net.Cookie)c).Domain;
                        data[i].name = ((System.Net.Cookie)c).Name;
                        data[i].path = ((System.Net.Cookie)c).Path;
                        data[i].value = ((System.Net.Cookie)c).Value;
                        i++;
                    }
                    service.biBusHeaderValue.hdrSession.setCookieVars = data;
                    contentService.biBusHeaderValue.hdrSession.setCookieVars = data;
                }
                // Maps the requested format to a server output format. PDF stays PDF. DATA uses
                // the CognosDataFormat setting, or XML when that is empty. Both Excel variants use
                // spreadsheetML, and HTML stays HTML. Matching trims and ignores case, so '
                // excel2007 ' matches. Any other format keeps PDF here.
                string dataFormat = "PDF";
                option[] runOptions = new option[6];
                if (format.Trim().ToUpper() == "PDF")
                {
                    dataFormat = "PDF";
                }
                else if (format.Trim().ToUpper() == "DATA")
                {
                    dataFormat = "XML";
                    dataFormat = ConfigSharedData.Instance.ConfigSettings["CognosDataFormat"].ToString();
                    if (string.IsNullOrEmpty(dataFormat))
                    {
                        dataFormat = "XML";
                    }

                }
                else if (format.Trim().ToUpper() == "EXCEL2007")
                {
                    dataFormat = "spreadsheetML";
                }
                else if (format.Trim().ToUpper() == "EXCEL2003")
                {
                    dataFormat = "spreadsheetML";
                }
                else if (format.Trim().ToUpper() == "HTML")
                {
                    dataFormat = "HTML";
                }
                // Six run options go into fixed slots. Slot 1 holds the output format and is the
                // only slot replaced by the HTML retry, so the order matters. Bursting is off,
                // output is multipart-encapsulated, and both the wait and the object timeout get
                // timeout unscaled.
                runOptionBoolean optOption = new runOptionBoolean();
                optOption.name = runOptionEnum.burst;
                optOption.value = false;
                runOptions[0] = optOption;
                runOptionStringArray optFormat = new runOptionStringArray();
                optFormat.name = runOptionEnum.outputFormat;
                optFormat.value = new string[] { dataFormat };
                runOptions[1] = optFormat;
                var encap = new runOptionOutputEncapsulation();
                encap.name = runOptionEnum.outputEncapsulation;
                encap.value = outputEncapsulationEnum.multipart;
                runOptions[2] = encap;
                var pages = new runOptionInt();
                pages.name = runOptionEnum.asyncWaitTimeOut;
                pages.value = timeout;
                runOptions[3] = pages;
                var objTimeout = new runOptionInt();
                objTimeout.name = runOptionEnum.objectTimeout;
                objTimeout.value = timeout;
                runOptions[4] = objTimeout;
                var recursive = new runOptionBoolean();
                recursive.name = runOptionEnum.recursiveBurst;
                recursive.value = false;
                runOptions[5] = recursive;
                searchPathSingleObject spath = new searchPathSingleObject();
                spath.Value = docid.Replace("''", "'");
                asynchReply reply;

                // The first run passes no parameter values. If it throws, the report is run once
                // more as HTML, and format is also set to HTML so the output branch below treats
                // the result as HTML. A failure on that retry reaches the outer catch.
                try
                {
                    reply = service.run(spath, new parameterValue[] { }, runOptions);
                }
                catch (SoapException se)
                {
                    // The SOAP fault is logged in two renderings. Each logging call is wrapped so
                    // that a failure while formatting the fault does not stop the retry.
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    var wexchelper = new SoapExceptionHelper(se);
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(se));
                    }
                    catch { }
                    try
                    {
                        Logger4Net.Write(LogLevel.Error, wexchelper.ToString());
                    }
                    catch { }
                    // Only slot 1 of runOptions is swapped; the other five options are reused as
                    // they are.
                    dataFormat = "HTML";
                    format = "HTML";
                    optFormat = new runOptionStringArray();
                    optFormat.name = runOptionEnum.outputFormat;
                    optFormat.value = new string[] { dataFormat };
                    runOptions[1] = optFormat;
                    reply = service.run(spath, new parameterValue[] {
                }, runOptions);
                }
                catch (Exception ex)
                {
                    // Non-SOAP failures take the same HTML retry, logging the exception itself.
                    Logger4Net.Write(LogLevel.Warn, "Unable to get PDF file,trying as HTML");
                    Logger4Net.WriteException(ex);
                    dataFormat = "HTML";
                    format = "HTML";
                    optFormat = new runOptionStringArray();
                    optFormat.name = runOptionEnum.outputFormat;
                    optFormat.value = new string[] { dataFormat };
                    runOptions[1] = optFormat;
                    reply = service.run(spath, new parameterValue[] {
                }, runOptions);
                }
                // Polls until the reply reports complete. Each step needs a wait secondary
                // request; without one the method returns null at once. The loop ends only on
                // complete or on a missing wait request.
                if (!reply.status.ToString().Equals("complete"))
                {
                    while (!reply.status.ToString().Equals("complete"))
                    {
                        if (!hasSecondaryRequest(reply, "wait"))
                        {
                            return null;
                        }
                        reply = service.wait(reply.primaryRequest, new parameterValue[0], new option[0]);
                    }
                }

                // When output is ready it is fetched with getOutput; otherwise the reply details
                // are inspected for prompts.
                if (outputIsReady(reply))
                {
                    reply = service.getOutput(reply.primaryRequest, new parameterValue[0], new option[0]);

                }
                else
                {
                    // The report counts as prompting if any status detail says prompting or any
                    // parameter-values detail lists at least one parameter. Other detail types are
                    // ignored.
                    var hasPrompts = false;
                    for (int i = 0; i < reply.details.Length; i++)
                    {
                        if (reply.details[i] is asynchDetailReportStatus)
                        {
                            if ((reply.details[i] as asynchDetailReportStatus).status != asynchDetailReportStatusEnum.prompting)
                                continue;
                            hasPrompts = true;
                        }
                        else if (reply.details[i] is asynchDetailParameterValues)
                        {
                            if ((reply.details[i] as asynchDetailParameterValues).parameters.Count() > 0)
                                hasPrompts = true;
                        }
                    }
                    if (hasPrompts)
                    {
                        // Parameters is an &-separated list of name=value pairs. A prompt counts
                        // as answered when any URL-decoded, upper-cased parameter name contains
                        // its label. Example: Parameters 'Year=2020' with labels Year and Region.
                        // Region has no match, so when Is_New is true its display-box string plus
                        // '&' is appended.
                        string[] parseparam = { "&" };
                        string[] exparam = { "=" };
                        string[] RuntimeGeneratedParameters = Parameters.Split(parseparam, StringSplitOptions.RemoveEmptyEntries);
                        string ReportPrompts = GetReportPrompts(model, docid, format, docUID, timeout);
                        if (!String.IsNullOrEmpty(ReportPrompts))
                        {
                            CognosPromptModelCollection rpmc = XmlHelper.Deserialize<CognosPromptModelCollection>(ReportPrompts);
                            foreach (CognosPromptModel rpm in rpmc)
                            {
                                bool containsprompt = false;
                                foreach (var rgp in RuntimeGeneratedParameters)
                                {
                                    string[] nameval = rgp.Split(exparam, StringSplitOptions.RemoveEmptyEntries);
                                    // Only the piece before the first '=' is compared. Empty
                                    // pieces are dropped, so an entry such as '=5' yields '5' as
                                    // its name.
                                    if (nameval.Length >= 1)
                                    {
                                        if (HttpUtility.UrlDecode(nameval[0]).ToUpper().Contains(HttpUtility.UrlDecode(rpm.Prompt_Label).ToUpper()))
                                        {
                                            containsprompt = true;
                                        }
                                    }
                                }
                                if (!containsprompt)
                                {
                                    if (Is_New)
                                    {
                                        string s = rpm.GetPromptDisplayBoxString();
                                        if (!String.IsNullOrEmpty(s))
                                        {
                                            Parameters = Parameters + s + "&";
                                        }
                                    }
                                }
                            }
                            // Removes the trailing '&' left by the appends, so 'Year=2020&R=x&'
                            // ends as 'Year=2020&R=x'. The string is trimmed before the cut, so
                            // surrounding spaces are dropped too.
                            if (!String.IsNullOrEmpty(Parameters))
                                if (Parameters.EndsWith("&"))
                                {
                                    Parameters = Parameters.Trim().Substring(0, Parameters.Trim().Length - 1);
                                }
                        }
                        // The rerun happens only when prompt metadata was returned and Parameters
                        // is not blank. ExtractPrompts turns the string into parameter values.
                        // Unlike the first loop, wait and getOutput here also receive those values
                        // and the run options. If output never becomes ready, reply stays as the
                        // last wait reply and goes on unchanged.
                        if (!String.IsNullOrEmpty(ReportPrompts))
                            if (!String.IsNullOrEmpty(Parameters.Trim()))
                            {
                                var pr
                                    =
                                     ExtractPrompts(Parameters, ReportPrompts);

                                reply = service.run(spath, pr, runOptions);
                                if (!reply.status.ToString().Equals("complete"))
                                {
                                    while (!reply.status.ToString().Equals("complete"))
                                    {
                                        if (!hasSecondaryRequest(reply, "wait"))
                                        {
                                            return null;
                                        }
                                        reply = service.wait(reply.primaryRequest, pr, runOptions);
                                    }
                                }
                                if (outputIsReady(reply))
                                {
                                    reply = service.getOutput(reply.primaryRequest, pr, runOptions);
                                }
                            }
                    }
                }
                // getOutputPage takes the document text from the final reply, whichever path
                // produced it. The text is logged at debug level, and logging failures are
                // ignored.
                string output = getOutputPage(reply);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, output);
                }
                catch { }
                // HTML output that begins with 'mime' (after trimming, in any case) is a MIME
                // archive. It is saved as an MHT file and converted to PDF bytes, so an HTML
                // request can still return PDF data. Plain HTML is returned as UTF-8 bytes.
                if (format.Trim().ToUpper() == "HTML")
                {
                    string OutputHTML = output;
                    string RetryReport = output;
                    if (OutputHTML.Trim().ToLower().StartsWith("mime"))
                    {
                        SaveMHTFile(model, output);
                        PDFData = MHT_to_PDF(model);
                    }
                    else
                    {
                        PDFData = Encoding.UTF8.GetBytes(RetryReport);
                    }
                }
                else if (format.Trim().ToUpper() == "PDF" || format.Trim().ToUpper() == "EXCEL2003" || format.Trim().ToUpper() == "EXCEL2007")
                {
                    // PDF and both Excel formats arrive base64-encoded and are decoded to binary.
                    // Invalid base64 throws to the outer catch, and null is returned.
                    PDFData = Convert.FromBase64String(output);
                }
                else
                {
                    // Any other format is treated as tabular data. Base64 output is first decoded
                    // to UTF-8 text. If the MicroStrategyExcludeslash0indataformat setting is
                    // true, null characters are removed and tabs become commas, e.g. 'a\tb'
                    // becomes 'a,b'. Decoding errors are swallowed and the text stays as received.
                    try
                    {
                        if (model.IsBase64Encoded(output))
                        {
                            PDFData = Convert.FromBase64String(output);
                            output = System.Text.Encoding.UTF8.GetString(PDFData);
                            bool excludeNullChars = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroStrategyExcludeslash0indataformat"].ToString(), out excludeNullChars);
                            if (excludeNullChars)
                            {
                                output = output.Replace("\0", "");
                                output = output.Replace("\t", ",");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // ParseCognosDATA is tried first with the row limit. If it yields blank
                        // text or throws, the output is loaded as XML and getsubnode writes the
                        // nodes through a StreamWriter into memory. Flushing the writer before
                        // ToArray is what moves its buffered text into the stream. An XML error in
                        // the catch path reaches the outer catch, which returns PDFData as last
                        // set, possibly the base64-decoded bytes.
                        string convertedToData = ParseCognosDATA(output, row_count);
                        convertedToData = convertedToData.Trim();
                        if (!string.IsNullOrEmpty(convertedToData))
                        {
                            PDFData = Encoding.UTF8.GetBytes(convertedToData);
                        }
                        else
                        {
                        XmlDocument doc = new XmlDocument();
                        XmlNode docNode = null;
                        MemoryStream ms = new MemoryStream();
                        TextWriter tw = new StreamWriter(ms);
                        doc.LoadXml(output);
                        docNode = doc.DocumentElement;
                        getsubnode(docNode, tw);
                        tw.Flush();
                        ms.Flush();
                        PDFData = ms.ToArray();
                        }
                    }
                    catch
                    {
                        XmlDocument doc = new XmlDocument();
                        XmlNode docNode = null;
                        MemoryStream ms = new MemoryStream();
                        TextWriter tw = new StreamWriter(ms);
                        doc.LoadXml(output);
                        docNode = doc.DocumentElement;
                        getsubnode(docNode, tw);
                        tw.Flush();
                        ms.Flush();
                        PDFData = ms.ToArray();
                    }

                    // Only DATA output is rebuilt as CSV. The bytes are written to a uniquely
                    // named .csv in the application's TEMP folder, which is created if missing.
                    // They are then read back and parsed by ByteDataHelper into a DataTable, with
                    // row_count passed as the limit.
                    if (format.ToUpper().Trim() == "DATA")
                    {
                        if (PDFData != null && PDFData.Length > 0)
                        {
                            string path = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "TEMP");
                            var name = Path.Combine(path, Guid.NewGuid() + ".csv");
                            if (!File.Exists(name))
                            {
                                if (!Directory.Exists(path))
                                {
                                    Directory.CreateDirectory(path);
                                }
                                try
                                {
                                    using (FileStream fs = new FileStream(name, FileMode.Create, FileAccess.Write))
                                    {
                                        fs.Write(PDFData, 0, PDFData.Length);
                                        fs.Close();
                                    }
                                    PDFData = File.ReadAllBytes(name);
                                    DataTable table = ByteDataHelper.ReadToDataTable(PDFData, row_count, true, false, ".csv");
                                    StringBuilder sb = new StringBuilder(String.Empty);
                                    // Every header is wrapped in double quotes, with inner quotes
                                    // doubled: Say "Hi" becomes "Say ""Hi""". When
                                    // Replacecommaincsv parses as true, commas in headers become
                                    // underscores, so a,b turns into "a_b". A value that does not
                                    // parse leaves the flag false.
                                    var headerValues = table.Columns.Cast<DataColumn>().Select(column =>
                              $"\"{column.ColumnName.ToString().Replace("\"", "\"\"")}\"");
                                    bool ReplaceCommIncsv = true;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out ReplaceCommIncsv);
                                    if (ReplaceCommIncsv)
                                    {
                                        headerValues = headerValues.Select(r => r.Replace(',', '_'));
                                    }
                                    // A table with no columns yields an empty CSV. Rows are quoted
                                    // the same way, and the counter stops after row_count rows,
                                    // e.g. 3 rows are written when row_count is 3, even if the
                                    // table holds more.
                                    if (headerValues.Count() > 0)
                                    {
                                        sb.AppendLine(string.Join(",", headerValues));

                                        int i = 0;
                                        foreach (DataRow dr in table.Rows)
                                        {
                                            var fields = dr.ItemArray.Select(field =>
                                  $"\"{field.ToString().Replace("\"", "\"\"")}\"");
                                            sb.AppendLine(string.Join(",", fields));
                                            i = i + 1;
                                            if (i >= row_count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    // On success the rebuilt CSV replaces the earlier bytes. On an
                                    // exception the error is logged, and PDFData keeps the bytes
                                    // read back from the file.
                                    PDFData = Encoding.UTF8.GetBytes(sb.ToString());
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                finally
                                {
                                    // The temporary file is deleted whatever happened above, and a
                                    // failed delete is ignored.
                                    try
                                    {
                                        File.Delete(name);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
            catch (SoapException se)
            {
                // Errors not handled above are logged and not rethrown, so callers receive PDFData
                // as last assigned, which is null if nothing was set.
                var wExHelper = new SoapExceptionHelper(se);
                try
                {
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(se));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, wExHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return PDFData;
        }
    }
}
