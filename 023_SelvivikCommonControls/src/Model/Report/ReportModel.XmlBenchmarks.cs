/*
 * Builds export request URLs for report servers and benchmarks report XML and logical queries for
 * one report held in this partial ReportModel. All of these members work from the same instance
 * state: SelectedFormat, Parameters, sap_Report_CUID, ReportPath, Settings and BIModel. The URL
 * builders read BIModel-style connection data and return a string; when a step fails they log the
 * exception and return the URL as far as it was built. The two benchmark methods call the
 * per-platform service contexts and store results as UTF-8 byte arrays with an EStatus and message
 * text. They append any failure text to Message rather than throwing. ResultXML_Benchmark passes
 * fetched XML through ReAlignxml before storing it.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : Selvivik.Entities.SelvivikViewModelBase, Selvivik.Entities.Interfaces.ITableauEntity, IDisposable
    {
        /// <summary>
        /// Builds the same task-style export URL as the TaskApi branch of GetMicroStrategyUrl, but
        /// it does so without reading MicroStrategyApiForExport and without logging the result. If
        /// anything throws, it logs the exception and returns Url as it stood at that point, which
        /// may be empty or partial.
        /// </summary>
        public string GetMicroStrategyUrlRest(Selvivik.Entities.BIModel userData)
        {
            string Url = string.Empty;
            try
            {
                // Reads Url unless both IsSeleniumConnection and UseCustomCredentials are true, in
                // which case it reads Additional_url. The split is case-sensitive and takes the
                // first non-empty piece, which is the text before the first "mstrWeb" or
                // "Main.aspx". For example, "base/mstrWeb/x" gives "base/". If every piece is
                // empty, FirstOrDefault yields null, and the concatenation below treats null as an
                // empty string.
                if (!userData.IsSeleniumConnection || !userData.UseCustomCredentials)
                {
                    Url = userData.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    Url = userData.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                // The page suffix is chosen from userData.Url, lower-cased so any casing of
                // "mstrweb" matches, even when the base came from Additional_url.
                if (userData.Url.ToLower().Contains("mstrweb"))
                {
                    string urlAddition = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyJSP"].ToString();
                    Url = Url + urlAddition;
                }
                else
                {
                    string urlAddition = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyASP"].ToString();

                    Url = Url + urlAddition;
                }
                // TryParse leaves 0 when the setting is not an integer, so a bad value puts
                // "maxRows=0" in the URL, while "5000" gives "maxRows=5000".
                int maxRows = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroMaxRowsCount"].ToString(), out maxRows);

                int maxColumnCount = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroMaxColumnCount"].ToString(), out maxColumnCount);

                Url = Url + "?taskId=exportReport&expandPageBy=true&maxRows=" + maxRows + "&maxCols=" + maxColumnCount + "&taskEnv=xml&taskContentType=xml";
                // SessionId and sap_Report_CUID are concatenated exactly as stored, without any
                // encoding.
                Url = Url + "&sessionState=" + userData.SessionId;
                Url = Url + "&reportID=" + sap_Report_CUID;
                // ToUpper makes the format match case-insensitive, so "pdf" behaves like "PDF". A
                // format outside these four adds no executionMode at all. A null SelectedFormat
                // throws here, and the catch then returns the URL built so far.
                if (SelectedFormat.ToUpper() == "PDF")
                {
                    Url = Url + "&executionMode=2&";
                }
                else if (SelectedFormat.ToUpper() == "DATA")
                {
                    Url = Url + "&executionMode=4";
                }
                else if (SelectedFormat.ToUpper() == "EXCEL2003")
                {
                    Url = Url + "&executionMode=3&excelVersion=2&";
                }
                else if (SelectedFormat.ToUpper() == "EXCEL2007")
                {
                    Url = Url + "&executionMode=3&excelVersion=4&";
                }

                // Only a non-empty Parameters string is sent. HttpUtility.UrlEncode escapes it so
                // characters such as '<', '&' and spaces cannot break the query string.
                if (Parameters != null && !String.IsNullOrEmpty(Parameters.ToString()))
                {
                    Url = Url + "&promptsAnswerXML=" + HttpUtility.UrlEncode(Parameters);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so callers cannot tell a failed build from a
                // successful one except by inspecting the returned string.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return Url;
        }

        /// <summary>
        /// Get Microstrategy Webservice URL
        /// </summary>
        public string GetMicroStrategyUrl(Selvivik.Entities.BIModel userData)
        {
            string Url = string.Empty;

            try
            {
                // The base-URL selection and marker split are the same as in
                // GetMicroStrategyUrlRest.
                if (!userData.IsSeleniumConnection || !userData.UseCustomCredentials)
                {
                    Url = userData.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    Url = userData.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }

                // Enum.Parse is case-sensitive and throws on a name MicroApi does not define. That
                // exception is caught below, which leaves Url as the bare split base; that base is
                // still logged and returned.
                string microStratergyApiForExport = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                Selvivik.Common.MicroApi microStrategyUrlType = (Selvivik.Common.MicroApi) Enum.Parse(typeof(Selvivik.Common.MicroApi), microStratergyApiForExport);
                // Comparing the two names is equivalent to comparing the enum values. Only TaskApi
                // takes this branch, and every other MicroApi value builds the event-style URL in
                // the else branch.
                if (microStrategyUrlType.ToString() == Selvivik.Common.MicroApi.TaskApi.ToString())
                {
                    // This branch matches GetMicroStrategyUrlRest step for step, from the page
                    // suffix through the encoded promptsAnswerXML.
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        string urlAddition = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyJSP"].ToString();
                        Url = Url + urlAddition;
                    }
                    else
                    {
                        string urlAddition = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicrostrategyASP"].ToString();

                        Url = Url + urlAddition;
                    }
                    int maxRows = 0;
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroMaxRowsCount"].ToString(), out maxRows);

                    int maxColumnCount = 0;
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MicroMaxColumnCount"].ToString(), out maxColumnCount);

                    Url = Url + "?taskId=exportReport&expandPageBy=true&maxRows=" + maxRows + "&maxCols=" + maxColumnCount + "&taskEnv=xml&taskContentType=xml";
                    Url = Url + "&sessionState=" + userData.SessionId;
                    Url = Url + "&reportID=" + sap_Report_CUID;
                    if (SelectedFormat.ToUpper() == "PDF")
                    {
                        Url = Url + "&executionMode=2&";
                    }
                    else if (SelectedFormat.ToUpper() == "DATA")
                    {
                        Url = Url + "&executionMode=4";
                    }
                    else if (SelectedFormat.ToUpper() == "EXCEL2003")
                    {
                        Url = Url + "&executionMode=3&excelVersion=2&";
                    }
                    else if (SelectedFormat.ToUpper() == "EXCEL2007")
                    {
                        Url = Url + "&executionMode=3&excelVersion=4&";
                    }

                    if (Parameters != null && !String.IsNullOrEmpty(Parameters.ToString()))
                    {
                        Url = Url + "&promptsAnswerXML=" + HttpUtility.UrlEncode(Parameters);
                    }
                }
                else
                {
                    // In the event-style form, the marker removed by the split is appended back as
                    // the page name, so "base/" becomes "base/mstrWeb". The rest of the query is
                    // then built against that page.
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        Url = Url + "mstrWeb";

                        // Project_Id is HTML-entity encoded, which turns "&" into "&amp;".
                        // Bi_namespace, Port and sap_Report_CUID are inserted as they are.
                        Url = Url + "?server=" + userData.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(userData.Project_Id) + "&port=" + userData.Port.ToString() + "&reportID=" + sap_Report_CUID;
                        // Two format chains run one after the other. This first chain adds the
                        // export event parameters, and the chain after it adds a second event with
                        // its evtOrder list. Each of the four known formats therefore gets two
                        // segments, while an unknown format gets neither. EXCEL2003 and EXCEL2007
                        // produce identical text in both chains.
                        if (SelectedFormat.ToUpper() == "PDF")
                        {
                            Url = Url + "&evt=4001&src=mstrWeb.4001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false&";
                        }
                        else if (SelectedFormat.ToUpper() == "DATA")
                        {
                            Url = Url + "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=csv&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2003")
                        {
                            Url = Url + "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2007")
                        {
                            Url = Url + "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }

                        if (SelectedFormat.ToUpper() == "PDF")
                        {
                            Url = Url + "&evt=3014&src=mstrWeb.3014&evtOrder=4001,3014&3014=1&4001=1";
                        }
                        else if (SelectedFormat.ToUpper() == "DATA")
                        {
                            Url = Url + "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2003")
                        {
                            Url = Url + "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2007")
                        {
                            Url = Url + "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                    }
                    else
                    {
                        // This mirrors the mstrWeb branch with "Main.aspx" as the page name. Every
                        // src value is prefixed "Main.aspx." instead of "mstrWeb.".
                        Url = Url + "Main.aspx";
                        Url = Url + "?server=" + userData.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(userData.Project_Id) + "&port=" + userData.Port.ToString() + "&reportID=" + sap_Report_CUID;
                        if (SelectedFormat.ToUpper() == "PDF")
                        {
                            Url = Url + "&evt=4001&src=Main.aspx.4001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false&";
                        }
                        else if (SelectedFormat.ToUpper() == "DATA")
                        {
                            Url = Url + "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=csv&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2003")
                        {
                            Url = Url + "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2007")
                        {
                            Url = Url + "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }

                        if (SelectedFormat.ToUpper() == "PDF")
                        {
                            Url = Url + "&evt=3014&src=Main.aspx.3014&evtOrder=4001,3014&3014=1&4001=1";
                        }
                        else if (SelectedFormat.ToUpper() == "DATA")
                        {
                            Url = Url + "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2003")
                        {
                            Url = Url + "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (SelectedFormat.ToUpper() == "EXCEL2007")
                        {
                            Url = Url + "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                    }
                    // The session parameter is added after the format segments in both page
                    // branches of the event-style URL.
                    Url = Url + "&usrSmgr=" + userData.SessionId;
                    // DATA exports carry no reportViewMode. For the other formats, an ID of 1
                    // gives mode 1 and any other ID gives mode 2. If reading
                    // Settings.MicroExportPDF_Type throws, for example because either object is
                    // null, the inner catch falls back to mode 1 and the build continues.
                    if (SelectedFormat.ToUpper() != "DATA")
                    {
                        try
                        {
                            if (Settings.MicroExportPDF_Type.ID == 1)
                            {
                                Url = Url + "&reportViewMode=1&";
                            }
                            else
                            {
                                Url = Url + "&reportViewMode=2&";
                            }
                        }
                        catch
                        {
                            Url = Url + "&reportViewMode=1&";
                        }
                    }
                    // Unlike the TaskApi branch, this appends Parameters without URL encoding,
                    // after a fixed block of export options.
                    if (Parameters != null && !String.IsNullOrEmpty(Parameters.ToString()))
                    {
                        Url = Url + "&exportReportTitle=0&exportPageByInfo=0&exportFilterDetails=0&exportExpandPageByFields=1&exportUseSeparateSheets=0&excelEmbedImages=0&exportPlaintextDelimiter=1&exportSection=1&exportMetricValuesAsText=0&exportHeadersAsText=0&exportOverlapGridTitles=3&exportReportOfficeRefresh=0&promptAnswerMode=1&promptsAnswerXML=" + Parameters;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging and the return below still run after an exception, so a partial URL is
                // logged and handed back.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            // Only the log text goes through ReplaceQueryStringParam. The returned Url is the
            // value built above, and the helper's result does not change it.
            string loggedUrl = Selvivik.Common.Helper.HttpWebUtility.ReplaceQueryStringParam(Url);
            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + loggedUrl);
            return Url;
        }

        /// <summary>
        /// Fetches the report's XML for the configured platform, reindents it and stores it as
        /// UTF-8 bytes in ReportXML_benchmarkData. It then sets REPORTXML_BENCHMARK_STATUS,
        /// ReportXML_benchmarkResult and ReportXML_BenchmarkUpdate. Failures are reported by
        /// appending to Message instead of throwing. IsDirty is set first, so the model is marked
        /// dirty on failure paths too.
        /// </summary>
        public void ResultXML_Benchmark()
        {
            try
            {
                this.IsDirty = true;
                // Appending string.Empty leaves existing text unchanged but turns a null Message
                // into "", so the appends below start from a string.
                Message = Message + string.Empty;
                if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
                {
                    string XmlResult = string.Empty;
                    // Version6 uses the 10G service's catalog object type, and every other version
                    // goes through GetCatalogObject_11G with the 12C type.
                    if (BIModel.Obiee_webservice_version == Selvivik.Entities.SupportedOBIEEWebServiceVersion.Version6)
                    {
                        Selvivik.Data.Service_10G.CatalogObject catObj = null;
                        catObj = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(BIModel, ReportPath);
                        if (catObj != null)
                        {
                            XmlResult = catObj.catalogObject;
                            XmlResult = ReAlignxml(XmlResult);
                            ReportXML_benchmarkData = Encoding.UTF8.GetBytes(XmlResult);
                        }
                        else
                        {
                            // A missing catalog object sets Error, clears the data and sets the
                            // result and update texts. The early return skips the decode check and
                            // the final debug log.
                            REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            ReportXML_benchmarkData = null;
                            ReportXML_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            ReportXML_BenchmarkUpdate = "/ " + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            return;
                        }
                    }
                    else
                    {
                        Selvivik.Data.Service_12C.CatalogObject catObj = null;
                        catObj = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(BIModel, ReportPath);
                        if (catObj != null)
                        {
                            XmlResult = catObj.catalogObject;
                            XmlResult = ReAlignxml(XmlResult);
                            ReportXML_benchmarkData = Encoding.UTF8.GetBytes(XmlResult);
                        }
                        else
                        {
                            REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            ReportXML_benchmarkData = null;
                            ReportXML_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            ReportXML_BenchmarkUpdate = "/ " + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            return;
                        }
                    }
                }
                else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                {
                    string XmlResult = string.Empty;
                    // The report ID can gain a suffix taken from the folder name, which is the
                    // part of ReportPath before the first "--". When that folder name splits on
                    // "_" into two or more pieces, the second piece is appended:
                    // "Sales_Q1--Summary" gives folder "Sales_Q1", pieces ["Sales","Q1"], and
                    // reportID + "_Q1". If ReportPath is empty or only dashes, Split returns no
                    // pieces and [0] throws into the outer catch.
                    string reportID = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(BIModel, sap_Report_CUID);
                    string folderName = ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] strArray = new[] { "_" };
                    string[] reportFolderArray = folderName.Split(strArray, StringSplitOptions.RemoveEmptyEntries);
                    if (reportFolderArray.Count() > 1)
                    {
                        reportID = reportID + "_" + reportFolderArray[1];
                    }
                    // Getting Result Xml Info.
                    XmlResult = Selvivik.Data.SAPBOServiceContext.Instance.GetCatalogObjectXML(BIModel, sap_Report_CUID, reportID, ModelType, Settings.TimeOut);
                    // An empty or null XML string from the service takes the same error path as a
                    // missing catalog object.
                    if (!string.IsNullOrEmpty(XmlResult))
                    {
                        XmlResult = ReAlignxml(XmlResult);
                        ReportXML_benchmarkData = Encoding.UTF8.GetBytes(XmlResult);
                    }
                    else
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        ReportXML_benchmarkData = null;
                        ReportXML_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        ReportXML_BenchmarkUpdate = "/ " + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        return;
                    }
                }
                else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                {
                    string XmlResult = string.Empty;
                    // The text before the first "--" in ReportPath is passed as the folder path,
                    // together with the selected format and the timeout from Settings.
                    string folderPath = ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    XmlResult = Selvivik.Data.CognosServiceContext.Instance.GetReportXML(BIModel, folderPath, SelectedFormat.ToString(), Settings.TimeOut);
                    if (!string.IsNullOrEmpty(XmlResult))
                    {
                        XmlResult = ReAlignxml(XmlResult);
                        ReportXML_benchmarkData = Encoding.UTF8.GetBytes(XmlResult);
                    }
                    else
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        ReportXML_benchmarkData = null;
                        ReportXML_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        ReportXML_BenchmarkUpdate = "/ " + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        return;
                    }
                }
                // For platforms other than OBIEE, BUSINESS_OBJECTS and COGNOS, nothing above
                // assigns ReportXML_benchmarkData. The field keeps whatever value it held when
                // this method began, and that value decides which branch runs here.
                if (ReportXML_benchmarkData != null)
                {
                    try
                    {
                        // Decodes the stored bytes back into text with the same UTF-8 encoding
                        // used to produce them, so the check reads exactly what was stored.
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(new System.IO.MemoryStream(ReportXML_benchmarkData), Encoding.UTF8))
                        {
                            string xml = sr.ReadToEnd();
                            REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                            // XmlReaderSettings prohibits DTDs by default, so ReAlignxml throws on
                            // such input and returns it unchanged. A leading "<!DOCTYPE" therefore
                            // survives to be caught here and is marked Error.
                            if (xml.Trim().StartsWith("<!DOCTYPE"))
                            {
                                REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                                ReportXML_benchmarkResult = string.Empty;
                                Message = Message + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                            else
                            {
                                REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                                ReportXML_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }
                        }
                    }
                    catch (Exception xmlEx)
                    {
                        // A decode failure marks Error and appends the exception text after the
                        // message code, with no separator between them.
                        Selvivik.Common.Logging.Logger4Net.WriteException(xmlEx);
                        REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        ReportXML_benchmarkResult = string.Empty;
                        var ErrorMessage = Message;
                        Message = ErrorMessage + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + xmlEx.Message;
                    }
                }
                else
                {
                    // With no XML data, TABLEAU, POWER_BI and QlikView count as Pass with an empty
                    // result. Any other type is marked Error but adds nothing to Message.
                    if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU)
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                        ReportXML_benchmarkResult = string.Empty;
                    }
                    else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.POWER_BI)
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                        ReportXML_benchmarkResult = string.Empty;
                    }
                    else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.QlikView)
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                        ReportXML_benchmarkResult = string.Empty;
                    }
                    else
                    {
                        REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        ReportXML_benchmarkResult = string.Empty;
                    }
                }
                // This is reached only on paths that did not return early. The debug text is
                // appended straight after ReportPath, with no separator.
                ReportXML_BenchmarkUpdate = "/ " + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, ReportPath + "Report XML benchmarked.");
            }
            catch (Exception ex)
            {
                // Any exception, including a service failure or the index error from splitting
                // ReportPath, marks Error. The exception text is appended to Message and the
                // exception is logged.
                REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                ReportXML_benchmarkResult = string.Empty;
                var ErrorMessage = Message;
                Message = ErrorMessage + Environment.NewLine + "Report XML Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Fetches the logical query for OBIEE or COGNOS and stores it as UTF-8 bytes in
        /// LogQuery_benchmarkData with a status and result text. Any other platform skips straight
        /// to the update text and the log without touching LOGQUERY_BENCHMARK_STATUS. IsDirty is
        /// set only when the method reaches its end normally.
        /// </summary>
        public void LogQuery_Benchmark()
        {
            try
            {
                Message = Message + string.Empty;
                string QueryResult = string.Empty;
                if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
                {
                    QueryResult = Selvivik.Data.BIServiceContext.Instance.GetLogicalQuery(BIModel, this.ReportPath);
                    // The check is against string.Empty only. A null QueryResult counts as
                    // present, and Encoding.GetBytes(null) then throws into the catch below.
                    if (QueryResult != string.Empty)
                    {
                        LOGQUERY_BENCHMARK_STATUS = EStatus.Pass;
                        LogQuery_benchmarkResult = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        LogQuery_benchmarkData = Encoding.UTF8.GetBytes(QueryResult);
                    }
                    else
                    {
                        // LogQuery_benchmarkResult ends up holding the message text assigned two
                        // lines down, not the empty string assigned first.
                        LOGQUERY_BENCHMARK_STATUS = EStatus.Error;
                        LogQuery_benchmarkResult = string.Empty;
                        Message = Message + Environment.NewLine + "Logical Query Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        LogQuery_benchmarkResult = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        LogQuery_BenchmarkUpdate = "/ " + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        return;
                    }
                }
                else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                {
                    // The service receives the parameters by ref and may rewrite them. Writing the
                    // result back to Parameters means later URL builds on this model use the
                    // returned value.
                    string string_param = Parameters;
                    string filepath = ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    QueryResult = Selvivik.Data.CognosServiceContext.Instance.GetReportQuery(BIModel, filepath, sap_Report_CUID, SelectedFormat, ref string_param, Settings.TimeOut, Is_New);
                    Parameters = string_param;
                    // A path containing "/reportVersion" is marked Pass even when QueryResult is
                    // empty, which stores a zero-length byte array.
                    if (filepath.Contains("/reportVersion"))
                    {
                        LOGQUERY_BENCHMARK_STATUS = EStatus.Pass;
                        LogQuery_benchmarkResult = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        LogQuery_benchmarkData = Encoding.UTF8.GetBytes(QueryResult);
                    }
                    else if (QueryResult != string.Empty)
                    {
                        LOGQUERY_BENCHMARK_STATUS = EStatus.Pass;
                        LogQuery_benchmarkResult = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        LogQuery_benchmarkData = Encoding.UTF8.GetBytes(QueryResult);
                    }
                    else
                    {
                        LOGQUERY_BENCHMARK_STATUS = EStatus.Error;
                        LogQuery_benchmarkResult = string.Empty;
                        Message = Message + Environment.NewLine + "Logical Query Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        LogQuery_benchmarkResult = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        LogQuery_BenchmarkUpdate = "/ " + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        return;
                    }
                }
                LogQuery_BenchmarkUpdate = "/ " + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, ReportPath + "Logical Query benchmarked.");
                // The success path reaches this line after the update text and log. The early
                // error return above skips it, so IsDirty is not set there.
                IsDirty = true;
            }
            catch (Exception ex)
            {
                // Any exception marks Error, clears the result and appends the exception text to
                // Message.
                LOGQUERY_BENCHMARK_STATUS = EStatus.Error;
                LogQuery_benchmarkResult = string.Empty;
                var ErrorMessage = Message;
                Message = ErrorMessage + Environment.NewLine + "Logical Query Benchmark :" + Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Convert input XML string into formated xml string.
        /// </summary>
        /// <param name="xmlstring">Xml string to convert to correct format.</param>
        /// <returns>String with formated xml.</returns>
        public string ReAlignxml(string xmlstring)
        {
            // The input is kept aside so that any failure returns it unchanged. Empty input yields
            // "", while null input makes StringReader throw, so null is returned.
            string returnString = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");

                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;
                xmlSettings.IndentChars = "\t";
                xmlSettings.NewLineChars = "\r\n";
                // NewLineHandling.Replace rewrites line breaks inside text content to the CRLF set
                // just above, not only the breaks placed between elements.
                xmlSettings.NewLineHandling = NewLineHandling.Replace;
                xmlSettings.ConformanceLevel = ConformanceLevel.Auto;

                using (XmlWriter xw = XmlWriter.Create(sb, xmlSettings))
                {
                    XmlReaderSettings xrSettings = new XmlReaderSettings();
                    // Fragment conformance lets the reader accept several top-level elements or
                    // loose text, not just one rooted document.
                    xrSettings.ConformanceLevel = ConformanceLevel.Fragment;

                    XmlReader xr = XmlReader.Create(new System.IO.StringReader(xmlstring), xrSettings);

                    // WriteNode copies every node from the reader to the indenting writer, so
                    // "<a><b/></a>" becomes "<a>\r\n\t<b />\r\n</a>". Malformed XML throws partway
                    // through, and the catch then discards the partial output.
                    xw.WriteNode(xr, true);
                }

                return sb.ToString();
            }
            catch
            {
                return returnString;
            }
        }

        /// <summary>
        /// Get BI Report Url
        /// </summary>
        public string GetPublishedReportUrl(Selvivik.Entities.BIModel bIModel)
        {
            // The Uri is built from Url before the branch below is chosen. An invalid Url
            // therefore throws UriFormatException even when Additional_url would be used. Nothing
            // in this method catches exceptions, so they reach the caller.
            Uri baseUri = new Uri(bIModel.Url);
            if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
            {
                baseUri = new Uri(bIModel.Url);
            }
            else
            {
                baseUri = new Uri(bIModel.Additional_url);
            }
            string URL = string.Empty;
            string reportFoder = string.Empty;
            // QlikView keeps the whole path minus leading slashes. For other types, the first path
            // segment is dropped: "/Shared/Finance/Report/" trims to "Shared/Finance/Report/",
            // IndexOf finds '/' at 6 and gives "/Finance/Report/", which ends as
            // "/Finance/Report". A path with no inner '/' gives IndexOf -1, and Substring then
            // throws.
            if (bIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.QlikView)
            {
                reportFoder = ReportPath.Trim().TrimStart(new char[] { '/' });
            }
            else
            {
                string word = ReportPath.Trim().TrimStart(new char[] { '/' });
                string temp = (word.Substring(ReportPath.Trim().TrimStart(new char[] { '/' }).IndexOf('/')));
                reportFoder = temp.TrimEnd(new char[] { '/' });
            }
            // GetLeftPart keeps only scheme, host and port. The path uses reportFoder without its
            // leading slash, while _xdo escapes it with the slash, so "/Finance/Report" becomes
            // "%2FFinance%2FReport". Version6 adds _xpf=2 and _xmode=2, and other versions send an
            // empty _xpf and no _xmode.
            if (bIModel.Obiee_webservice_version == Selvivik.Entities.SupportedOBIEEWebServiceVersion.Version6)
            {
                URL = baseUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + reportFoder.TrimStart(new char[] { '/' }) + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(reportFoder) + "";
            }
            else
            {
                URL = baseUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + reportFoder.TrimStart(new char[] { '/' }) + "?_xpf=&_xpt=1&_xdo=" + Uri.EscapeDataString(reportFoder) + "";
            }
            // Credentials are trimmed and escaped so that characters like '&' or spaces cannot
            // split the query. A null UserName or Password throws here.
            URL = URL + "&id=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(bIModel.Password.Trim());
            // Unknown formats fall back to html. EXCEL2003 maps to xls for Version6 and to excel
            // otherwise.
            if (SelectedFormat.ToUpper() == "PDF")
            {
                URL = URL + "&_xf=pdf";
            }
            else if (SelectedFormat.ToUpper() == "DATA")
            {
                URL = URL + "&_xf=csv";
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2003")
            {
                if (bIModel.Obiee_webservice_version == Selvivik.Entities.SupportedOBIEEWebServiceVersion.Version6)
                {
                    URL = URL + "&_xf=xls";
                }
                else
                {
                    URL = URL + "&_xf=excel";
                }
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2007")
            {
                URL = URL + "&_xf=xlsx";
            }
            else
            {
                URL = URL + "&_xf=html";
            }
            // Parameters is appended unescaped after "&", so it must already be in name=value
            // query-string form.
            if (!string.IsNullOrEmpty(Parameters))
            {
                URL = URL + "&" + Parameters;
            }
            return URL;
        }

        /// <summary>
        /// Returns 0 for null and for any value whose string form does not parse, because TryParse
        /// sets its out value to 0 on failure. Parsing uses the current culture, so whether "1,5"
        /// reads as 1.5, as 15 or fails depends on that culture's separators.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double returnValue = 0;
            if (val != null)
            {
                double.TryParse(val.ToString(), out returnValue);
            }
            return returnValue;
        }
    }
}
