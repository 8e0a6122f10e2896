/*
 * Runs one validation of a report against a BI server and exposes each step's outcome as bindable
 * status properties. Run first marks every step as Running, or as Pass or None where a step does
 * not apply to the software type. It then runs the report through ReportRun and saves or updates
 * the test case run. Next it either compares each Tableau sheet, or fetches the result XML and
 * logical query and compares the report data. ResultXML_Run and LogQuery_Run record failures in
 * their own status and in Message instead of throwing. Run's finally block computes the end time,
 * the duration and a combined final status across the report and its sheets, then applies the
 * Tableau filter checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Data;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// Model for a report run intended for UI Binding
    /// </summary>  
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Drives a full report run. RunStatus and final_runStatus start as Running and are
        /// recomputed in the finally block, which runs whether or not a step throws. Anything
        /// thrown reaches the outer catch only after that block finishes, so an exception always
        /// leaves final_runStatus as Error.
        /// </summary>
        public void Run(ReportSettings settings)
        {            

            RunStatus = EStatus.Running;
            Settings = settings;
            final_runStatus = EStatus.Running;
            RunStatus = EStatus.Running;
            // Each Tableau sheet run is reset to Running so that the sheet loop further down
            // compares it again. That loop only compares sheets whose final_runStatus is still
            // Running.
            if (Model.ModelType == BIModelType.Tableau)
            {
                SheetsModelRunCollection.ToList().ForEach(r =>
                {
                    r.final_runStatus = EStatus.Running;
                    r.RunStatus = EStatus.Running;
                });

                if(this.Model.SelectedFormat == "DATA")
                {
                    // The progress text starts at zero sheets done out of the total, e.g. "(0 /
                    // 3)" for three sheets.
                    this.ProgressMessage = string.Format("(0 / {0})", SheetsModelRunCollection.Count);
                }
            }
            Message = String.Empty;

            // The report XML step is pending for non-Tableau software, but None (not run) for OLAP
            // models. Tableau has no result XML, so the step starts as Pass.
            if (Model.BIModel.BI_Type.softwareType != BISoftware.TABLEAU)
            {
                ReportXML_RunStatus = (Model.ModelType == BIModelType.OLAP) ? EStatus.None : EStatus.Running;
            }
            else
            {
                ReportXML_RunStatus = EStatus.Pass;
            }
            //OBIEE, COGNOS
            if ((Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE) ||
                (Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS))
            {
                LogQuery_RunStatus = (Model.ModelType == BIModelType.OLAP) ? EStatus.None : EStatus.Running;
            }

            else
            {
                LogQuery_RunStatus = EStatus.Pass;
            }
            // EndTime is only a placeholder here; the finally block overwrites it once the run
            // ends.
            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
            try
            {               
                Logger4Net.Write(LogLevel.Debug, "Run started for Report: " + Model.Name);
                try
                {
                    if (Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        Model.ExtractAndProcessSelectors();
                    }
                    ReportRun();
                    // A TcRunId of 0 means the run is saved as a new test case run; any other
                    // value updates the existing run history entry.
                    if (TcRunId == 0)
                    {
                        SaveTestCaseRun(this, Test_Plan.BIModel, Test_Plan);
                    }
                    else
                    {
                        Selvivik.CommonControls.ViewModel.RunHistoryViewModel.ReportUpdateTestCaseRun(this, Test_Plan.BIModel, Test_Plan);
                    }
                    // For Tableau in DATA format, only sheets still marked Running are compared.
                    // Sheets whose final status was already changed during ReportRun are left as
                    // they are.
                    if ((Model.ModelType == BIModelType.Tableau) && Model.SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                    {                        
                        foreach (ReportRunModel sheet in this.SheetsModelRunCollection)
                        {                          
                            if (sheet.final_runStatus == EStatus.Running)
                            {
                                sheet.Compare();
                            }
                        }
                    }
                    else
                    {
                        if (Model.BIModel.BI_Type.softwareType != BISoftware.TABLEAU)
                        {
                            // OLAP models skip both the result XML and the logical query steps and
                            // only write two debug messages. Their step statuses stay as set
                            // above.
                            if (Model.ModelType != BIModelType.OLAP)
                            {
                                // When the settings turn the result XML step off, its status
                                // becomes None, so it is shown as not run rather than as passed.
                                if (Settings.Is_Report_xml)
                                {
                                    ResultXML_Run();
                                }
                                else
                                {
                                    ReportXML_RunStatus = EStatus.None;
                                }

                                if ((Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE) ||
                                    (Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS))
                                {
                                    if (Settings.Is_Logical_Query)
                                    {
                                        LogQuery_Run();
                                    }
                                    else
                                    {
                                        LogQuery_RunStatus = EStatus.None;
                                    }
                                }
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV356").ToString());
                                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV357").ToString());
                            }
                        }

                        // These comparisons run on every path except Tableau in DATA format,
                        // including OLAP models and Tableau in other formats.
                        CompareReportData();
                        Compare();
                    }
                }
                catch (Exception ex)
                {
                    // The rethrown exception goes to the outer catch after the finally block has
                    // run.
                    throw ex;
                }
                finally
                {
                    
                    // For interactive reports, the configured saving delay in milliseconds is
                    // taken off EndTime so it does not count toward the duration. The setting must
                    // parse as an int; otherwise the exception reaches the outer catch and the run
                    // ends as Error.
                    int RptSavingDelay = 0;
                    if(this.Model.ReportPath.Contains("interactiveReport"))
                    {
                        RptSavingDelay = int.Parse(ConfigSharedData.Instance.ConfigSettings["ReportSavingDelayTime"].ToString());
                    }    
                    EndTime = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(RptSavingDelay));
                    calculateVariation(Settings);

                    if (Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Tableau duration is the absolute gap between elapsed time and login
                        // time, in seconds, rounded to two places. For example, 12.5 s elapsed and
                        // 4.2 s login gives 8.3. If login is longer, say 3 s elapsed and 5 s
                        // login, the result is 2. The backing field is set directly, so the change
                        // notice is raised by hand.
                        TimeSpan tableauDuration = EndTime.Value - StartTime.Value;

                        TimeSpan ReportLoginduration = tableauloginDuration;
                        if (tableauDuration > ReportLoginduration)
                        {
                            _runDuration = tableauDuration.Subtract(ReportLoginduration).TotalSeconds;
                        }
                        else
                        {
                            _runDuration = ReportLoginduration.Subtract(tableauDuration).TotalSeconds;
                        }
                        _runDuration = Math.Round(_runDuration, 2);
                        OnPropertyChanged(() => RunDuration);
                    }

                    // Set the final test case run status
                    final_runStatus = RunStatus;
                    // Combines the report's own status with every sheet's RunStatus. All Pass
                    // gives Pass. Otherwise any Error gives Error, else any Fail gives Fail, else
                    // any Warning gives Warning. For example, [Pass, Fail, Warning] gives Fail.
                    // Any other mix, such as None with Pass, falls back to Pass. RunStatus itself
                    // is changed only on the non-all-Pass branch.
                    if (SheetsModelRunCollection.Count > 0) 
                    { 
                        EStatus tempFinalRunStatus = EStatus.Pass;
                        if (SheetsModelRunCollection.Count > 0)
                        {
                            List<EStatus> runStatus = new List<EStatus>();
                            runStatus.Add(final_runStatus);
                            runStatus.AddRange(SheetsModelRunCollection.Select(s => s.RunStatus).ToList());

                            int passCnt = runStatus.Where(s => s == EStatus.Pass).Count();
                            int errorCnt = runStatus.Where(s => s == EStatus.Error).Count();
                            int failCnt = runStatus.Where(s => s == EStatus.Fail).Count();
                            int warningCnt = runStatus.Where(s => s == EStatus.Warning).Count();

                            if (runStatus.Count == passCnt)
                            {
                                final_runStatus = EStatus.Pass;
                            }
                            else
                            {
                                if (errorCnt == 0 && failCnt > 0)
                                    tempFinalRunStatus = EStatus.Fail;
                                else if (errorCnt > 0)
                                    tempFinalRunStatus = EStatus.Error;
                                else if (errorCnt == 0 && failCnt == 0 && warningCnt > 0)
                                    tempFinalRunStatus = EStatus.Warning;
                                final_runStatus = tempFinalRunStatus;
                                RunStatus = tempFinalRunStatus;
                            }
                        }
                    }

                    // For Tableau in DATA format, either filter comparison returning Failed forces
                    // the final status to Fail. This overrides any earlier result, including
                    // Error. Both calls share the same Filters collection by reference.
                    ObservableCollection<TableauFilter> Filters = new ObservableCollection<TableauFilter>();
                    //? Data Level Filter Validation
                    if (Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU && Model.SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Settings.CompareFilters)
                        {                            
                            if (Compare_Filters(ref Filters, true) == Selvivik.ArchitectedInterfaces.RunStatus.Failed)
                            {
                                final_runStatus = EStatus.Fail;
                            }
                        }
                        if (Settings.CompareAppliedfilters)
                        {
                            if (Compare_Filters(ref Filters,false) == Selvivik.ArchitectedInterfaces.RunStatus.Failed)
                            {
                                final_runStatus = EStatus.Fail;
                            }
                        }
                    }
                    // Raised once after every change to final_runStatus in this block, so bound
                    // views see only the settled value.
                    OnPropertyChanged(()=>final_runStatus);

                    // Non-Tableau duration is the plain elapsed seconds, set through the property
                    // so its change notice fires.
                    if (Model.BIModel.BI_Type.softwareType != BISoftware.TABLEAU)
                    {
                        TimeSpan DurationValue = EndTime.Value - StartTime.Value;
                        RunDuration = DurationValue.TotalSeconds;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is appended rather than replaced, so text added by ResultXML_Run or
                // LogQuery_Run before the failure is kept.
                final_runStatus = EStatus.Error;
                Message += ex.Message;
            }

        }

        /// <summary>
        /// Fetches the report's result XML for OBIEE, BUSINESS_OBJECTS and COGNOS. It reindents the
        /// XML, stores it as UTF-8 bytes in ReportXML_TargetData and sets ReportXML_RunStatus.
        /// Failures set Error, add text to Message and log the exception; nothing is thrown to the
        /// caller.
        /// </summary>
        public void ResultXML_Run()
        {
            try
            {
                if (Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    string xml = String.Empty;
                    // Web service version 5 uses the 10G catalog call. Every other version uses
                    // the 11G call, which returns the 12C catalog type.
                    if (Model.BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        Data.Service_10G.CatalogObject reportObject = null;
                        reportObject = BIServiceContext.Instance.GetCatalogObject_10G(Model.BIModel, Model.ReportPath);

                        if (reportObject != null)
                        {
                            xml = reportObject.catalogObject;
                            xml = ReAlignxml(xml);
                            ReportXML_TargetData = System.Text.Encoding.UTF8.GetBytes(xml);
                        }
                        else
                        {
                            ReportXML_RunStatus = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            ReportXML_TargetData = null;
                            // Returning here keeps the Error status and skips the DOCTYPE check
                            // further down.
                            return;
                        }
                    }
                    else
                    {
                        Data.Service_12C.CatalogObject reportObject = null;
                        reportObject = BIServiceContext.Instance.GetCatalogObject_11G(Model.BIModel, Model.ReportPath);

                        if (reportObject != null)
                        {
                            xml = reportObject.catalogObject;
                            xml = ReAlignxml(xml);
                            ReportXML_TargetData = System.Text.Encoding.UTF8.GetBytes(xml);
                        }
                        else
                        {
                            ReportXML_RunStatus = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            ReportXML_TargetData = null;
                            return;
                        }
                    }
                }
                else if (Model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    string xml = String.Empty;
                    string reportid = SAPBOServiceContext.Instance.GetReportID(Model.BIModel, Model.sap_Report_CUID);

                    // The report id gets an extra token taken from the report path. The text
                    // before the first "--" is split on "_", and its second piece, if there is
                    // one, is added with a "_". For example, "Sales_2--x" gives the pieces "Sales"
                    // and "2", so "_2" is added to the id. Any further pieces are ignored.
                    string[] str = Model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strs = { "_" };

                    string[] mm = str[0].Split(strs, StringSplitOptions.RemoveEmptyEntries);

                    if (mm.Count() > 1)
                    {
                        reportid = reportid + "_" + mm[1];
                    }

                    xml = SAPBOServiceContext.Instance.GetCatalogObjectXML(Model.BIModel, Model.sap_Report_CUID, reportid.ToString(), Model.ModelType, Settings.TimeOut);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = ReAlignxml(xml);
                        ReportXML_TargetData = Encoding.UTF8.GetBytes(xml);
                    }
                    else
                    {
                        ReportXML_RunStatus = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        ReportXML_TargetData = null;
                        return;
                    }

                }
                else if (Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    string xml = string.Empty;
                    // Only the part of the path before the first "--" is sent to Cognos.
                    string path = Model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    xml = CognosServiceContext.Instance.GetReportXML(Model.BIModel, path, Model.SelectedFormat.ToString(), Settings.TimeOut);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = ReAlignxml(xml);
                        ReportXML_TargetData = Encoding.UTF8.GetBytes(xml);
                    }
                    else
                    {
                        ReportXML_RunStatus = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        ReportXML_TargetData = null;
                        return;
                    }
                }
                
                // Tableau, Power BI and BI Publisher have no result XML. None of the fetch
                // branches above match them, so they pass without ReportXML_TargetData being
                // touched.
                if (Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI 
                    || Model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    //* when the parent software type is "Tableau" which doesn't have result xml for report*/
                    ReportXML_RunStatus = EStatus.Pass;
                }
                else
                {
                    // When no XML was stored, for example for a software type not handled above,
                    // the status keeps whatever value Run gave it.
                    if (ReportXML_TargetData != null)
                    {                       
                        try
                        {
                            using (StreamReader sr = new StreamReader(new MemoryStream(ReportXML_TargetData), Encoding.UTF8))
                            {
                                string xmlstring = sr.ReadToEnd();
                                ReportXML_RunStatus = EStatus.Pass;
                                // Content that starts with a DOCTYPE declaration after trimming
                                // counts as a failed fetch, even though it was read without error.
                                if (xmlstring.Trim().StartsWith("<!DOCTYPE"))
                                {
                                    ReportXML_RunStatus = EStatus.Error;
                                    Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                                }
                                else
                                {
                                    ReportXML_RunStatus = EStatus.Pass;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            ReportXML_RunStatus = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                        }
                    }                   
                    
                }
            }
            catch (Exception ex)
            {
                ReportXML_RunStatus = EStatus.Error;
                Message = Message + Environment.NewLine + "Report XML Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Fetches the logical query for OBIEE or COGNOS and stores it as UTF-8 bytes. A non-empty
        /// query gives Pass; an empty one gives Error. Any other software type leaves the query
        /// empty and so ends as Error.
        /// </summary>
        public void LogQuery_Run()
        {
            try
            {
                string query = string.Empty;
                if (Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    query = BIServiceContext.Instance.GetLogicalQuery(Model.BIModel, Model.ReportPath);
                }
                else if (Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    string path = Model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string parameters = Model.Parameters;
                    // The Cognos call may rewrite the parameters through ref. The new value is
                    // written back to the model so later steps use it.
                    query = CognosServiceContext.Instance.GetReportQuery(Model.BIModel, path, Model.sap_Report_CUID, Model.SelectedFormat, ref parameters, Settings.TimeOut, Model.Is_New);
                    Model.Parameters = parameters;
                }

                // A null query passes this test, but encoding null throws ArgumentNullException.
                // That lands in the catch below and sets Error.
                if (query != string.Empty)
                {
                    LogQuery_RunStatus = EStatus.Pass;
                    LogQuery_TargetData = System.Text.Encoding.UTF8.GetBytes(query);
                }                
                else
                {
                    LogQuery_RunStatus = EStatus.Error;
                    Message = Message + Environment.NewLine + "Logical Query Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                }
            }
            catch (Exception ex)
            {
                LogQuery_RunStatus = EStatus.Error;
                Message = Message + Environment.NewLine + "Logical Query Run :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Re-serialises the XML with tab indents and CRLF line breaks so stored results have a
        /// uniform layout. Reading in Fragment mode accepts input with several root elements. On
        /// any parse or write error, the original string is returned unchanged.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {
            string strResult = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\r\n";
                settings.NewLineHandling = NewLineHandling.Replace;
                settings.ConformanceLevel = ConformanceLevel.Auto;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    var readerSettings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                    XmlReader reader = XmlReader.Create(new StringReader(xmlstring), readerSettings);
                    writer.WriteNode(reader, true);
                }
                return sb.ToString();
            }
            catch
            {
                return strResult;
            }
        }

        /// <summary>
        /// Builds an xmlpserver URL for a published report from the model's host, report path,
        /// credentials, output format and parameters.
        /// </summary>
        private string GetPublishedReportUrl(BIModel bIModel)
        {
            Uri uri = new Uri(bIModel.Url);
            // The host comes from Additional_url only for a Selenium connection that uses custom
            // credentials; otherwise it comes from Url. Only the scheme, host and port are kept.
            if (bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials)
            {
                uri = new Uri(bIModel.Additional_url);
            }
            else
            {
                uri = new Uri(bIModel.Url);
            }
            string url = string.Empty;
            string path = string.Empty;
            if(bIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                // For BI_PUBLISHER the whole path is used, without its leading slash.
                path = Model.ReportPath.Trim().TrimStart('/');
            }
            else
            {
                // For other software, the first path segment is dropped. For example,
                // "/shared/Sales/Report.xdo" becomes "/Sales/Report.xdo". A path with no "/" after
                // trimming makes IndexOf return -1, and Substring then throws.
                string oldpath = Model.ReportPath.Trim().TrimStart('/');
                string newpath = oldpath.Substring(Model.ReportPath.Trim().TrimStart('/').IndexOf('/'));
                path = newpath.TrimEnd('/');
            }
            // The path part of the URL has its leading slash trimmed. The _xdo value is escaped
            // from path as it is, so in the non-BI-Publisher case it keeps the leading slash, e.g.
            // "%2FSales%2FReport.xdo".
            url = uri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + path.TrimStart('/') + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(path);
            // User name and password are trimmed and escaped before being added as query values.
            url = url + "&id=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(bIModel.Password.Trim());
            // The format is compared case-insensitively by upper-casing it. PDF maps to pdf, DATA
            // to csv, EXCEL2003 to xls and EXCEL2007 to xlsx; any other value gives html.
            if (Model.SelectedFormat.ToUpper() == "PDF")
            {
                url += "&_xf=pdf";
            }
            else if (Model.SelectedFormat.ToUpper() == "DATA")
            {
                url += "&_xf=csv";
            }
            else if (Model.SelectedFormat.ToUpper() == "EXCEL2003")
            {
                url += "&_xf=xls";
            }
            else if (Model.SelectedFormat.ToUpper() == "EXCEL2007")
            {
                url += "&_xf=xlsx";
            }
            else
            {
                url += "&_xf=html";
            }

            if (!string.IsNullOrEmpty(Model.Parameters))
            {
                // Model.Parameters is appended as it is, without escaping, so it must already be
                // valid query text.
                url = url + "&" + Model.Parameters;
            }

            return url;
        }

        /// <summary>
        /// Lazily creates a GUID the first time it is read while empty, and keeps it from then on.
        /// The property is left out of XML and JSON serialisation, so a deserialised instance gets
        /// a fresh id on first read unless it is set.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = Guid.NewGuid().ToString();
                }

                return _uniqueId;
            }
            set
            {
                _uniqueId = value;
            }
        }
    }
}
