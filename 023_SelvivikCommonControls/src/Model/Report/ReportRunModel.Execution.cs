/*
 * Fetches one report's output from the BI server that Model.BIModel points at and stores it on
 * TargetData, then marks the run as found. ReportRun first builds a report URL for the server's
 * software type and works out a row cap. It then downloads the report in one of several ways.
 * OBIEE and MicroStrategy use cookie-based HTTP downloads. BI Publisher, Business Objects and
 * Cognos go through their service singletons. Tableau uses a tabcmd export file, a rendered-page
 * fetch, or a browser-driven run that also fills sheet data, parameters, marks, filters and
 * timings. Every Tableau run ends in ProcessReportData, and all paths end by copying TargetData to
 * targetdataString and setting RunStatus. QuoteCommandArgument wraps each value put into the
 * tabcmd command lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common;
using System.Text;
using Selvivik.Common.Configuration;
using System.Linq;
using DataColumn = System.Data.DataColumn;
using Browser = Selvivik.Common.Browser;
using DataSetType = Selvivik.Entities.DataSetType;
using Selvivik.CommonControls.Converter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Logging;

using System.Data;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        
        /// <summary>
        /// Works synchronously and leaves its results on this model's properties. Model,
        /// Model.BIModel and its BI_Type are dereferenced without checks. SelectedFormat is
        /// upper-cased in the OBIEE, MicroStrategy and Tableau branches and at the end, so it has
        /// to be set before the call.
        /// </summary>
        public void ReportRun()
        {
            // Stays empty for BI Publisher, Cognos and any software type not listed below. Those
            // download paths do not read it.
            string url = string.Empty;
            if (Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Publisher-type OBIEE reports get their address from GetPublishedReportUrl; every
                // other OBIEE model type uses the model's GetUrl.
                if(Model.ModelType!= BIModelType.Publisher)
                    url = Model.GetUrl(Model.BIModel);
                else
                    url = GetPublishedReportUrl(Model.BIModel);
            }
            else if (Model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                url = Model.GetSAPUrl(Model.BIModel); 
            }
            else if (Model.BIModel.BI_Type.softwareType == Entities.BISoftware.TABLEAU)
            {
                // For Tableau this is the base address that the rendered-page branch below extends
                // with filter and parameter query pairs.
                url = Model.GetTableauUrl(Model.BIModel);
            }
            else if (Model.BIModel.BI_Type.softwareType == Entities.BISoftware.MICROSTRATEGY)
            {
                // A report typed in the plan's grid has no object id: it is found by its path.
                if (string.IsNullOrEmpty(Model.sap_Report_CUID))
                    Model.sap_Report_CUID = MicroStrategyServiceContext.Instance.GetObjectId(Model.BIModel, Model.ReportPath);
                // Runs after the object id lookup, so a CUID found by path is already on Model
                // when the URL is built.
                url = Model.GetMicroStrategyUrl(Model.BIModel);
            }
            // A positive CompareRowsCount wins; otherwise the MaxRowsCount config value is used.
            // For example, 0 in Settings and "5000" in config give 5000. An unparsable config
            // value leaves 0, because TryParse writes 0 on failure. The result is only read by the
            // Tableau worksheet path further down.
            int maxRows = Settings.CompareRowsCount;
            if (maxRows <= 0)
            {
                Int32.TryParse(ConfigSharedData.Instance
                    .ConfigSettings["MaxRowsCount"].ToString(), out maxRows);
            }
            // For OBIEE, a DATA format (compared case-insensitively) is fetched as CSV. Any other
            // format is fetched as raw file bytes with the settings timeout. Both calls use the
            // BIModel's Cookie.
            if(Model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    TargetData = Model.DownloadCsvData(url, Model.BIModel.Cookie, Model.BIModel, Model.ModelType);
                }
                else
                {
                    TargetData =Cookie_Container.Download11GFileBytes
                           (url, Model.BIModel.Cookie, Settings.TimeOut, Model.BIModel, Model.ModelType);
                }
            }
           else if (Model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                if (Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // Same two download paths as OBIEE, but MicroStrategy sends Additional_cookie
                    // instead of Cookie.
                    TargetData = Model.DownloadCsvData(url, Model.BIModel.Additional_cookie, Model.BIModel, Model.ModelType);
                }
                else
                {
                    TargetData =Cookie_Container.Download11GFileBytes
                           (url, Model.BIModel.Additional_cookie, Settings.TimeOut, Model.BIModel, Model.ModelType);
                }
            }
            else if (Model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
             
                // BI Publisher receives the report path, format and parameters directly. It takes
                // the row cap from Model.Settings.CompareRowsCount, not from the maxRows fallback
                // worked out above.
                TargetData = BIPublisherServiceContext.Instance.GetReportDocumentData(
                    Model.BIModel, Model.ReportPath, Model.SelectedFormat.ToString(), Model.Parameters, Model.Settings.CompareRowsCount,Model.Settings.TimeOut);
            }
            else if (Model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                // An empty ReportPath skips the download and leaves TargetData as it was before
                // the call.
                if (!string.IsNullOrEmpty(Model.ReportPath))
                {
                    // A report typed in the plan's grid has no CUID: its path starts with its document id.
                    string reportId = string.IsNullOrEmpty(Model.sap_Report_CUID) ? Model.ReportPath.Split('_', '-')[0].Trim()
                        : SAPBOServiceContext.Instance.GetReportID(Model.BIModel, Model.sap_Report_CUID);
                    // Takes the text before the first "--". Trace: ReportPath "1234_5--Sales" with
                    // no CUID gives reportId "1234" from the split on '_' and '-'. environmentalID
                    // is "1234_5", strlist is ["1234", "5"], and the final reportId is "1234_5".
                    string environmentalID = Model.ReportPath.Split(new string[] { "--" },StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] splitters = { "_" };
                    String[] strlist = environmentalID.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
                    // Only the second underscore piece is appended. A third or later piece of
                    // environmentalID is ignored.
                    if (strlist.Count() > 1)
                        reportId = reportId + "_"+ strlist[1] ;

                    // A model type other than SAPBW, WebI, Report (a document of the connection
                    // tree or one typed in the plan's grid) or CrystalReport leaves TargetData as it was.
                    if ( Model.ModelType== BIModelType.SAPBW || Model.ModelType==BIModelType.WebI || Model.ModelType == BIModelType.Report)
                        TargetData = SAPBOServiceContext.Instance.GetReportDocumentData(
                                      Model.BIModel, reportId, Model.SelectedFormat.ToString(),
                                      Model.Parameters, Model.Settings.CompareRowsCount,Model.ModelType, Model.Is_New, Settings.TimeOut);
                    else if (Model.ModelType == BIModelType.CrystalReport)
                        TargetData = SAPBOServiceContext.Instance.GetCrystalReportData(
                                      Model.BIModel, reportId, Model.SelectedFormat.ToString(),
                                      Model.Parameters, Model.Settings.CompareRowsCount, Model.Is_New, Settings.TimeOut);
                }
            }

            else if (Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                if (!string.IsNullOrEmpty(Model.ReportPath))
                {
                    // The filters go by ref, so the Cognos service can rewrite them. The rewritten
                    // value is copied back to Model.Parameters on the next step.
                    var filters = Model.Parameters;
                    TargetData = CognosServiceContext.Instance.GetReportDocumentData(
                        Model.BIModel, Model.ReportPath, Model.sap_Report_CUID, Model.SelectedFormat.ToString(),
                        ref filters, Model.Settings.CompareRowsCount, Model.Settings.TimeOut, Model.Is_New);
                    Model.Parameters = filters;
                }
            }
            else if (Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // An empty ReportPath skips both the tabcmd export and the rendered-page fetch.
                // The DATA block and ProcessReportData below still run.
                if (!string.IsNullOrEmpty(Model.ReportPath))
                {
                    var useTabcmd = false;
                    
                    // A missing-looking or unparsable UseTabCMD value leaves useTabcmd false,
                    // which selects the rendered-page branch.
                    bool.TryParse(ConfigSharedData.Instance
                    .ConfigSettings["UseTabCMD"].ToString(), out useTabcmd);
                  
                    if (useTabcmd)
                    {
                        
                        // Keeps path segments 2 and 4 joined by "/". Trace: "/a/b/c/d" splits into
                        // ["", "a", "b", "c", "d"] and yields "b/d". The refresh flag below then
                        // turns this into "b/d?:refresh=yes".
                        var url_split = Model.ReportPath.Split(new string[] { "/" }, StringSplitOptions.None);
                        var namespace_display = Model.BIModel.Bi_namespace_display;
                        // A namespace of "default" in any case, with surrounding spaces, becomes
                        // empty and is passed to tabcmd as an empty quoted -t value.
                        if (namespace_display.ToUpper().Trim() == "DEFAULT")
                            namespace_display = string.Empty;

                        var workbookViewPath = string.Empty;
                        for (int i = 0; i < url_split.Length; i++)
                        {
                            if (i == 2)
                                workbookViewPath = url_split[i];
                            if (i == 4)
                                workbookViewPath += "/" + url_split[i] + "";
                        }
                        if (!string.IsNullOrEmpty(workbookViewPath))
                            workbookViewPath += "?:refresh=yes";
                        var reportFilters = Model.Parameters;
                        // Parameters are URL-decoded and appended after "&". This happens even
                        // when no workbook/view path was found, in which case the argument starts
                        // with "&".
                        if (!string.IsNullOrEmpty(reportFilters))
                            workbookViewPath += "&" + HttpUtility.UrlDecode(reportFilters);
                        var exportReport = string.Empty;
                        // Exports go to a Report folder under the application directory, which is
                        // created on first use. The exported files are not removed in this method.
                        var fileFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                        if (!Directory.Exists(fileFolder))
                            Directory.CreateDirectory(fileFolder);

                        // Only PDF and DATA are accepted. Any other format is rewritten to PDF on
                        // Model.SelectedFormat itself, so the DATA check further down and the
                        // final status check see PDF.
                        var reportFormat = ".pdf";
                        if (Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                            reportFormat = ".pdf";
                        else if (Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                            reportFormat = ".csv";
                        else
                        {
                            Model.SelectedFormat = "PDF";
                            reportFormat = ".pdf";
                        }
                        // A new GUID names each export, so separate runs write to separate files
                        // in the shared folder.
                        var fileName = Guid.NewGuid().ToString() + reportFormat;
                        exportReport = Path.Combine(fileFolder, fileName);




                        // The login server comes from Additional_url only when both
                        // IsSeleniumConnection and UseCustomCredentials are true; otherwise it
                        // comes from Url.
                        var serverUri = new Uri(Model.BIModel.Url);
                        if (Model.BIModel.IsSeleniumConnection == true && Model.BIModel.UseCustomCredentials==true)
                            serverUri = new Uri(Model.BIModel.Additional_url);
                        else
                            serverUri = new Uri(Model.BIModel.Url);

                       var server = serverUri.Scheme + Uri.SchemeDelimiter + serverUri.Host+":"+ serverUri.Port;

                        // Every value is wrapped by QuoteCommandArgument. The log line written
                        // next shows the same command with the password replaced by a placeholder.
                        var commandToLogin = "tabcmd login -s " + QuoteCommandArgument(server) + " -u " + QuoteCommandArgument(Model.BIModel.UserName) + " -p " + QuoteCommandArgument(Model.BIModel.Password);
                        Logger4Net.Write (LogLevel.Info,"tabcmd login -s " + server + " -u " +Model.BIModel.UserName+ " -p <password> " );
                        var runCommand = string.Empty;



                        // All three branches build the same export and differ only in --pdf or
                        // --csv. The last branch sets PDF again, matching the format fallback
                        // above.
                        if (Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                             runCommand = "tabcmd export -t " + QuoteCommandArgument(namespace_display) + " " + QuoteCommandArgument(workbookViewPath) + " --pdf  -f " + 
                                QuoteCommandArgument(exportReport) + " --password " + QuoteCommandArgument(Model.BIModel.Password) + " --timeout "+ Settings.TimeOut;
                             Logger4Net.Write (LogLevel.Info,"tabcmd export -t \"" + namespace_display + "\" \"" + workbookViewPath + "\" --pdf  -f \"" + 
                                exportReport + "\" --password \"" + "<password>" + "\" --timeout "+ Settings.TimeOut);
                        }
                        else if (Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                             runCommand = "tabcmd export -t " + QuoteCommandArgument(namespace_display) + " " + QuoteCommandArgument(workbookViewPath) + " --csv  -f " + 
                                QuoteCommandArgument(exportReport) + " --password " + QuoteCommandArgument(Model.BIModel.Password) + " --timeout "+ Settings.TimeOut;
                             Logger4Net.Write (LogLevel.Info,"tabcmd export -t \"" + namespace_display + "\" \"" + workbookViewPath + "\" --csv  -f \"" + 
                                exportReport + "\" --password \"" + "<password>" + "\" --timeout "+ Settings.TimeOut);
                        }
                        else
                        {
                            Model.SelectedFormat = "PDF";
                             runCommand = "tabcmd export -t " + QuoteCommandArgument(namespace_display) + " " + QuoteCommandArgument(workbookViewPath) + " --pdf  -f " + 
                                QuoteCommandArgument(exportReport) + " --password " + QuoteCommandArgument(Model.BIModel.Password) + " --timeout "+ Settings.TimeOut;
                             Logger4Net.Write (LogLevel.Info,"tabcmd export -t \"" + namespace_display + "\" \"" + workbookViewPath + "\" --pdf  -f \"" + 
                                exportReport + "\" --password \"" + "<password>" + "\" --timeout "+ Settings.TimeOut);
                        }


                       // Login and export run in one cmd /C call joined by "&". The export
                       // therefore starts after login finishes, whatever the login's result. Both
                       // commands append their output to Log.log in the executing directory.
                       var logfilePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                       Logger4Net.Write (LogLevel.Info, "TabCMD Log :");
                        TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + commandToLogin + " >> \"" + logfilePath +  "\" & " + runCommand +" >> \"" +  logfilePath + "\" &  exit ",
                            TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                       Logger4Net.Write (LogLevel.Info, "TabCMD Log :");

                        // If tabcmd wrote no file, ReadAllBytes throws a file-not-found exception.
                        // Nothing in this branch catches it, so it leaves ReportRun.
                        TargetData= System.IO.File.ReadAllBytes(exportReport);
                    }
                    else if ((Model.SelectedFormat.ToUpper().Trim() == "PDF" && Model.ModelType == BIModelType.TableauPDF)
                        ||(Model.ModelType == BIModelType.TableauWebDataConnector)
                        || (Model.SelectedFormat.ToUpper().Trim() != "DATA" && Model.ModelType == BIModelType.Report))
                    {
                        // This branch handles a TableauPDF model in PDF format, any web data
                        // connector model, or a Report model in any format other than DATA. Only
                        // filters marked Selected are used. Each filter with a non-empty GetValues
                        // result is appended as "&Name=value", with no escaping done here.
                        if (Model.FiltersData != null && Model.FiltersData.Length > 0)
                        {
                            var filters = Encoding.UTF8.GetString(Model.FiltersData);
                            var tableauFilters= JsonConvert.DeserializeObject<List<TableauFilter>>(filters, new FilterValueConverter()).Where(f => f.Selected).ToList();
                            if (tableauFilters.Count > 0)
                            {
                                StringBuilder newUrl = new StringBuilder(url);
                                foreach (var f in tableauFilters)
                                {
                                    var value = f.GetValues();
                                    if (!string.IsNullOrEmpty(value))
                                        newUrl.Append(string.Format("&{0}={1}", f.Name, value));
                                }
                                url = newUrl.ToString();
                            }
                        }
                        // Parameters are appended after the filters. For example, a selected
                        // parameter Region with value "North East" adds "&Region=North%20East".
                        if (Model.ParametersCollection != null)
                        {
                            StringBuilder newUrl = new StringBuilder(url);
                            // Only selected parameters with a non-empty current value are
                            // appended. The values are URL encoded.
                            foreach (var parameter in Model.ParametersCollection.Where(p => p.Selected).ToList())
                            {
                                if (parameter.CurrentValue != null && !string.IsNullOrEmpty(parameter.CurrentValue.value.ToString()))
                                {
                                    newUrl.Append(string.Format("&{0}={1}", parameter.Name, Uri.EscapeDataString(parameter.CurrentValue.value.ToString())));
                                }
                            }
                            url = newUrl.ToString();
                        }
                        var urlProperties = string.Empty;


                        // Fetches the rendered report from the extended URL with Additional_cookie
                        // and the settings timeout, and stores the returned bytes as TargetData.
                        TargetData = TableauServiceContext.Instance.GetHTMLReportDocumentData(Model.BIModel, url,Settings.TimeOut, Model.BIModel.Additional_cookie, ref urlProperties, false);
                    }
                }
                // This check follows the tabcmd and rendered-page branches rather than replacing
                // them. So a DATA run that already exported a CSV through tabcmd still runs the
                // browser path below for Report and TableauPDF models.
                if (Model.SelectedFormat.ToUpper().Trim() == "DATA")
                {
                    // Gives the browser services below a way to post progress messages back
                    // through PostMessage.
                    PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                    var browserTimeout = 0;
                    // An unparsable SeleniumBrowserTimeOut leaves 0. The browser properties, with
                    // their fresh GUID id, are passed only to the CefSharp WPF call.
                    Int32.TryParse(ConfigSharedData.Instance
                                   .ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                    BrowserProperties browserProperties =
                        new BrowserProperties(Guid.NewGuid().ToString(), Model.BIModel.SelectedBrowser, browserTimeout,
                        Model.BIModel.Mapping);
                    if (Model.ModelType == BIModelType.Report)
                    {
                        try
                        {
                            // The content URL is rewritten on the object returned by Clone, and
                            // that object drives the browser calls.
                            var model = (BIModel)Model.BIModel.Clone();
                            // Trace: ReportPath "x/sheets/w/v/s" gives content URL "x/sheets/w/v".
                            // Adding 8, the length of "/sheets/", points just past that marker, so
                            // the remainder is "w/v". With three pieces, as in "x/sheets/w/v/u/s",
                            // the last piece is dropped to leave "x/sheets/w/v". If the marker is
                            // absent, IndexOf returns -1 and the remainder starts at index 7.
                            model.tableau_content_url = Model.ReportPath.Substring(0, Model.ReportPath.LastIndexOf('/'));
                            var viewerCount = model.tableau_content_url.IndexOf("/sheets/") + 8;
                            var worksheetSubstring = model.tableau_content_url.Substring(viewerCount, model.tableau_content_url.Length - viewerCount);
                            var splited_worksheetSubstring = worksheetSubstring.Split('/');
                            if (splited_worksheetSubstring.Length == 3)
                                model.tableau_content_url = model.tableau_content_url.Substring(0, model.tableau_content_url.LastIndexOf('/'));
                            // Trace: Parameters "a=1", last path segment "Sales Q1", maxRows 500
                            // and RefreshReportData true give
                            // "a=1&sheet=Sales+Q1&maxrows=500&:refresh=yes". HttpUtility.UrlEncode
                            // turns the space into "+".
                            var viewerUrl = string.Format("{0}&sheet={1}&maxrows={2}&:refresh={3}", Model.Parameters, HttpUtility.UrlEncode(Model.ReportPath.Split('/').Last()), maxRows, Model.RefreshReportData ? "yes" : "no");
                            TableauDataService tableauService = new TableauDataService();
                            var name = Model.ReportPath.Split('/').Last();
                            // The dashboard URL is built from the cloned model with its trimmed
                            // content URL. The worksheet name passes through Modify_names before
                            // the browser steps are generated.
                            var dashboardUrl = tableauService.ConstructDashboardUrl(model);
                            TableauInitializationParameters initializationParameters = new TableauInitializationParameters(dashboardUrl);
                            initializationParameters.WorksheetName = SeleniumDriverPool.Modify_names(name);
                            initializationParameters.MaxRows = maxRows;
                            initializationParameters.DataSetType = Model.Data_ResultSet.ToString();
                            initializationParameters.RefreshData = Model.RefreshReportData;
                            initializationParameters.DownloadDefaultFilters = Settings.CompareFilters;
                            // The step list is built from Model.BIModel, not from the clone,
                            // together with the worksheet name and the initialization parameters.
                            var worksheet_selenium_commands = GetSeleniumStepsForRun(Model.BIModel, name, initializationParameters);
                            object response = null;
                            // The browser choice picks the runner. Headless, CefSharp and Edge
                            // each have their own call, and any other value uses
                            // GetSheetDataFromViz. Headless and Edge get a run key such as "3_7_S"
                            // followed by a GUID, for plan 3, test case 7 and model name S.
                            if (model.SelectedBrowser == Browser.Headless)
                            {
                                response = tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(model, worksheet_selenium_commands, string.Format("{0}_{1}_{2}", this.Test_Plan.Id, this.Model.TestCaseId, this.Model.Name + Guid.NewGuid()), PostCallBack);
                            }
                            else if (model.SelectedBrowser == Browser.CefSharp)
                            {
                                response = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(model, browserProperties, worksheet_selenium_commands, viewerUrl, false, PostCallBack);
                            }
                            else if (model.SelectedBrowser == Browser.Edge)
                            {
                                response = tableauService.ExecuteUsing_EdgeBrowser(model, worksheet_selenium_commands, viewerUrl, string.Format("{0}_{1}_{2}", this.Test_Plan.Id, this.Model.TestCaseId, this.Model.Name + Guid.NewGuid()), false, BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostCallBack);
                            }
                            else
                            {
                                response = tableauService.GetSheetDataFromViz(model, viewerUrl, worksheet_selenium_commands, true, PostCallBack);
                            }

                            // An "Error" entry only sets Message, and reading the response
                            // continues. A null or non-dictionary response throws on the next
                            // access and ends in the catch at the end of this block.
                            var responseMessage = response as Dictionary<string, object>;
                            if (responseMessage.ContainsKey("Error"))
                            {
                                Message = responseMessage["Error"].ToString();
                            }
                            var deserializedResult = new Dictionary<string, object>();
                            // Edge returns responseData that is first tried as JSON text and then
                            // as a key/value collection. If both fail, the result stays an empty
                            // dictionary. Other browsers return the key/value collection directly.
                            if (model.SelectedBrowser == Browser.Edge)
                            {
                                try
                                {
                                    deserializedResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseMessage["responseData"].ToString());
                                }
                                catch
                                {            
                                    try
                                    {
                                        ICollection<KeyValuePair<string, object>> responseData1 = responseMessage["responseData"] as ICollection<KeyValuePair<string, object>>;
                                        deserializedResult = responseData1.ToDictionary(e => e.Key, e => e.Value);

                                    }
                                    catch
                                    {
                                    }
                                }

                            }
                            else
                            {
                                ICollection<KeyValuePair<string, object>> responseData = responseMessage["responseData"] as ICollection<KeyValuePair<string, object>>;
                                deserializedResult = responseData.ToDictionary(e => e.Key, e => e.Value);
                            }                            
                            // This model reads its own sheet data and metadata from the result.
                            // The TableauPDF branch below makes the same two calls on each sheet
                            // model instead.
                            ReadSheetDataFromResponse(deserializedResult);
                            ReadSheet_MetaDataResponse(deserializedResult);
                            try
                            {
                                // The full browser log is written at debug level. Any failure
                                // while reading or writing it is ignored.
                                if (deserializedResult.ContainsKey("CompleteLog"))
                                {
                                    dynamic log = deserializedResult["CompleteLog"];
                                    if (log != null)
                                    {
                                        Logger4Net.Write(LogLevel.Debug, log);
                                    }
                                }
                            }
                            catch
                            { }
                            // The login duration is read from the outer response, not from
                            // responseData, and must unbox to TimeSpan.
                            if (responseMessage.ContainsKey("LoginDuration"))
                            {
                                dynamic logintime = responseMessage["LoginDuration"];
                                tableauloginDuration = (TimeSpan)logintime;
                            }
                            // For Edge, the parameter JSON is parsed and re-serialized through
                            // JToken before being deserialized into TableauParameter items. Other
                            // browsers hand the value straight to the deserializer.
                            if (deserializedResult.ContainsKey("Workbook_Parameters"))
                            {
                                dynamic parametersCollection = deserializedResult["Workbook_Parameters"];
                                if (parametersCollection != null)
                                {
                                    if (Model.BIModel.SelectedBrowser == Browser.Edge)
                                    {
                                        JToken jTokenCollection = JToken.Parse(parametersCollection);
                                        parametersCollection = jTokenCollection.ToString();
                                    }
                                    var parameterCollections = JsonConvert.DeserializeObject<List<TableauParameter>>(parametersCollection);
                                    this.TargetParametersCollection = parameterCollections; 
                                }
                            }
                            // Marks are stored as UTF-8 bytes of their JSON text, re-formatted
                            // through JToken first when Edge produced them.
                            if (deserializedResult.ContainsKey("Marks"))
                            {
                                dynamic tableauSearchMatchers = deserializedResult["Marks"];
                                if (tableauSearchMatchers != null)
                                {
                                    if (Model.BIModel.SelectedBrowser == Browser.Edge)
                                    {
                                        JToken jTokenCollection = JToken.Parse(tableauSearchMatchers);
                                        tableauSearchMatchers = jTokenCollection.ToString();
                                    }

                                 
                                    TargetMarksData = Encoding.UTF8.GetBytes(tableauSearchMatchers);
                                }
                            }
                            // Default filters are read only when filter comparison is enabled. An
                            // empty Edge value is stored as zero bytes without parsing.
                            if (Model.Settings.CompareFilters && deserializedResult.ContainsKey("Default_Filters"))
                            {
                                dynamic filters = deserializedResult["Default_Filters"];
                                if (filters != null)
                                {
                                    if (Model.BIModel.SelectedBrowser == Browser.Edge)
                                    {
                                        if (!string.IsNullOrEmpty(filters))
                                        {
                                            JToken jTokenCollection = JToken.Parse(filters);
                                            filters = jTokenCollection.ToString();
                                        }
                                    }
                                    
                                    TargetDefaultFiltersData = Encoding.UTF8.GetBytes(filters);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in this worksheet path is logged and swallowed.
                            // ProcessReportData and the status step still run, and TargetData
                            // keeps whatever the earlier branches set.
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else if (Model.ModelType == BIModelType.TableauPDF)
                    {
                        // TargetData is cleared first, so it ends up non-null only if the browser
                        // result carries the file bytes. Unlike the worksheet path, this block has
                        // no catch, so runner or parsing exceptions leave ReportRun.
                        this.TargetData = null;
                        var model = (BIModel)Model.BIModel.Clone();
                        model.tableau_content_url = Model.tableau_content_url;
                        DataTable seleniumRunCommands = GetSeleniumStepsForRun(model);
                        var tableauService = new TableauDataService();
                        object response = null;
                        if (model.SelectedBrowser == Browser.Headless)
                        {
                            response = tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(model, seleniumRunCommands, string.Format("{0}_{1}_{2}", this.Test_Plan.Id, this.Model.TestCaseId, this.Model.Name + Guid.NewGuid()), PostCallBack);
                        }
                        else if (model.SelectedBrowser == Browser.CefSharp)
                        {
                            response = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(model, browserProperties, seleniumRunCommands, string.Empty, false, PostCallBack);
                        }
                        else if (model.SelectedBrowser == Browser.Edge)
                        {
                            response = tableauService.ExecuteUsing_EdgeBrowser(model, seleniumRunCommands, string.Empty, string.Format("{0}_{1}_{2}", this.Test_Plan.Id, this.Model.TestCaseId, this.Model.Name + Guid.NewGuid()), false, BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostCallBack);
                        }
                        else
                        {
                            // Browsers other than Headless, CefSharp and Edge run the steps
                            // through ExecuteSeleniumSteps.
                            response = tableauService.ExecuteSeleniumSteps(model, seleniumRunCommands, true, PostCallBack);
                        }
                        var result = response as Dictionary<string, object>;
                        if (result.ContainsKey("Error"))
                        {
                            Message = result["Error"].ToString();
                        }
                        var responseData = result["responseData"];
                        var deserializedResult = new Dictionary<string, object>();
                        // Same two-step reading of responseData as in the worksheet path. For Edge
                        // it tries JSON text, then a key/value collection, and otherwise keeps an
                        // empty dictionary.
                        if (model.SelectedBrowser == Browser.Edge)
                        {
                            try
                            {
                                 deserializedResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(result["responseData"].ToString());
                            }
                            catch
                            {
                                try
                                {
                                    ICollection<KeyValuePair<string, object>> responseData1 = result["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    deserializedResult = responseData1.ToDictionary(e => e.Key, e => e.Value);
                                }
                                catch
                                {
                                }

                            }

                        }
                        else
                        {

                            ICollection<KeyValuePair<string, object>> responseCollection = result["responseData"] as ICollection<KeyValuePair<string, object>>;
                            deserializedResult = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                        }                            
                        try
                        {
                            if (deserializedResult.ContainsKey("CompleteLog"))
                            {
                                dynamic log = deserializedResult["CompleteLog"];
                                if (log != null)
                                {
                                    Logger4Net.Write(LogLevel.Debug, log);
                                }
                            }
                        }
                        catch
                        { }
                        // Here the parameter value goes to the deserializer as it is, with no
                        // JToken pass even for Edge.
                        if (deserializedResult.ContainsKey("Workbook_Parameters"))
                        {
                            dynamic parametersCollection = deserializedResult["Workbook_Parameters"];
                            if (parametersCollection != null)
                            {
                                var parameterCollections = JsonConvert.DeserializeObject<List<TableauParameter>>(parametersCollection);
                                this.TargetParametersCollection = parameterCollections; 
                            }
                        }


                        // The file bytes sit in the outer result under the URL-decoded model name.
                        // For example, a name "My%20View" is looked up as "My View".
                        if (result.ContainsKey(HttpUtility.UrlDecode(Model.Name)))
                        {
                            dynamic viewerData = result[HttpUtility.UrlDecode(Model.Name)];
                            if (viewerData != null)
                            {
                                try
                                {
                                    this.TargetData = (byte[])viewerData;
                                }
                                catch (Exception )
                                {
                                    ///if file is not downloaded bytes will be empty
                                    ///converting this 'empty' to a byte[] is giving error 
                                }
                            }
                        }

                        // Default filters are deduplicated by Name, and the first one wins. For
                        // example, A, B and a second A yield A and B.
                        var defaultFiltersList = new List<TableauFilter>();
                        var targetFiltersList = new List<TableauFilter>();
                        if (Settings.CompareFilters && deserializedResult.ContainsKey("Default_Filters"))
                        {
                            dynamic dashboardObjects = deserializedResult["Default_Filters"];
                            if (dashboardObjects != null)
                            {
                                if (Model.BIModel.SelectedBrowser == Browser.Edge)
                                {
                                    JToken jTokenCollection = JToken.Parse(dashboardObjects);
                                    dashboardObjects = jTokenCollection.ToString();
                                }
                                List<TableauFilter> list = JsonConvert.DeserializeObject<List<TableauFilter>>(dashboardObjects, new FilterValueConverter());
                                foreach (var filter in list)
                                {
                                    if (defaultFiltersList.Where(f => f.Name == filter.Name).Count() == 0)
                                        defaultFiltersList.Add(filter);
                                }
                            }
                        }
                        // Each sheet model reads the same result dictionary. Their target filters
                        // are merged into one list by Name across all sheets, with the first
                        // sheet's entry kept.
                        foreach (var m in SheetsModelRunCollection)
                        {
                            m.ReadSheetDataFromResponse(deserializedResult);
                            m.ReadSheet_MetaDataResponse(deserializedResult);
                            if (m.TargetFiltersData != null && m.TargetFiltersData.Length > 0)
                            {
                                var targetFilters = Encoding.UTF8.GetString(m.TargetFiltersData);

                                var tableauTargetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(targetFilters, new FilterValueConverter()).ToList();

                                foreach (var filter in tableauTargetFilters)
                                {
                                    if (targetFiltersList.Where(f => f.Name == filter.Name).Count() == 0)
                                        targetFiltersList.Add(filter);
                                }
                            }
                        }
                        // An empty list serializes to "[]", which is replaced by an empty string.
                        // The stored data is then zero bytes rather than the text "[]".
                        if (defaultFiltersList != null)
                        {
                            var collectedDefaultFilters = JsonConvert.SerializeObject(defaultFiltersList);
                            if (collectedDefaultFilters.Trim() == "[]")
                                collectedDefaultFilters = string.Empty;
                            TargetDefaultFiltersData = Encoding.UTF8.GetBytes(collectedDefaultFilters);
                        }
                        if (targetFiltersList != null)
                        {
                            var collectedFilters = JsonConvert.SerializeObject(targetFiltersList);
                            if (collectedFilters.Trim() == "[]")
                                collectedFilters = string.Empty;
                            TargetFiltersData = Encoding.UTF8.GetBytes(collectedFilters);
                        }
                        if (result.ContainsKey("LoginDuration"))
                        {
                            dynamic logintime = result["LoginDuration"];
                            tableauloginDuration = (TimeSpan)logintime;
                        }
                        // Snapshot time is added only when both stop and start are present. Trace:
                        // a 5 s login with a snapshot from 10:00:00 to 10:00:03 totals 8 s.
                        // Without a LoginDuration entry, the snapshot time is added to the value
                        // tableauloginDuration already held.
                        var snapShotTime = new TimeSpan();
                        dynamic start = null;
                        dynamic end = null;
                        if (result.ContainsKey("SnapshotStartTimer"))
                        {
                            dynamic startTimer = result["SnapshotStartTimer"];
                            start = (DateTime)startTimer;
                        }
                        if (result.ContainsKey("SnapshotStopTimer"))
                        {
                            dynamic stopTimer = result["SnapshotStopTimer"];
                            end = (DateTime)stopTimer;
                        }
                        if (start != null && end !=null)
                        {
                            snapShotTime = (DateTime)end - (DateTime)start;
                        }
                        tableauloginDuration += snapShotTime;
                    }
                }
                // Runs for every Tableau run once the branches above finish, including runs with
                // an empty ReportPath.
                ProcessReportData();
            }
           
            if (TargetData != null)
            {
                // The bytes are decoded with Encoding.Default whatever their format, so PDF output
                // is also turned into a string here.
                targetdataString = Encoding.Default.GetString(TargetData);
            }
            else
            {
                targetdataString = string.Empty;
            }
            // A non-null TargetData always counts as found. A DATA run also counts as found with
            // no file bytes. Any other case leaves RunStatus as it was.
            if (this.TargetData != null)
                RunStatus = EStatus.Found;
            else if (Model.SelectedFormat.ToUpper().Equals("DATA"))
            {
                RunStatus = EStatus.Found;
            }
        }

        /// <summary>
        /// A null value becomes an empty quoted argument. Embedded double quotes are removed rather
        /// than escaped, so ab"c becomes "abc", and the value cannot end the quoting early.
        /// </summary>
        private static string QuoteCommandArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
      
    }
}
