/*
 * Fetches a report's output from a BI server for the pre-upgrade side of a comparison and records
 * the bytes, timing, error text and outcome on PreRunModel. RunPreUpgrade branches on the
 * connection's software type and the selected format. It calls the matching service context for
 * OBIEE, MicroStrategy, BI Publisher, Business Objects or Cognos. For Tableau it uses tabcmd
 * through cmd.exe, an HTML fetch or a browser-driven export, and workbook exports also fill each
 * child's PreRunModel and derive the parent status from the children. A shared tail then
 * classifies the result, sniffing non-DATA bytes for HTML or PDF content and applying the
 * empty-data rules, while QuoteForTabCmd prepares each value placed on the tabcmd command line.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using File = System.IO.File;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Fills PreRunModel for the current Model and sets both this.Status and
        /// PreRunModel.Status. Model, Model.ConnectionOneModel with its BI_Type, Settings and
        /// PreRunModel must be set, and SelectedFormat must be non-null because every format check
        /// calls ToUpper on it. Exceptions from the Tableau browser exports and from the CSV
        /// rebuild are logged and swallowed. Exceptions from the other service calls leave the
        /// method.
        /// </summary>
        public void RunPreUpgrade()
        {
            // Row cap used by the Tableau sheet export and the CSV rebuild below. A zero or
            // negative setting falls back to the MaxRowsCount config entry, and if that text does
            // not parse, TryParse leaves the cap at 0. The BI Publisher, Business Objects and
            // Cognos calls pass Settings.CompareRowsCount as it is, not this fallback value.
            var CompareRowsCount = Settings.CompareRowsCount;
            if (CompareRowsCount <= 0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out CompareRowsCount);
            string url_connection = string.Empty;

            var osType = Model.ModelType;
            // Report address built from the first connection. OBIEE, MicroStrategy and the Tableau
            // HTML path use it, and the Tableau path may extend it with filter and parameter
            // pairs.
            url_connection = GetUrl_connection(Model.ConnectionOneModel);

            // Start and end are stamped together, so the run shows as Running with a zero span
            // until a branch records a later EndTime. Data is not cleared here, so a branch that
            // fetches nothing leaves whatever PreRunModel.Data already held.
            PreRunModel.Format = Model.SelectedFormat;
            PreRunModel.StartTime = DateTime.Now;
            PreRunModel.EndTime = DateTime.Now;
            PreRunModel.Status = EStatus.Running;

            // OBIEE and MicroStrategy follow the same flow and differ only in the cookie they pass
            // on: OBIEE sends Cookie, MicroStrategy sends Additional_cookie.
            if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // ToUpper makes the format check case-insensitive, so "Data" and "data" both take
                // the DATA download.
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // PreRunModel itself is handed to DownloadData, so anything it stores lands in
                    // the object that the status tail of this method inspects.
                    DownloadData(url_connection, PreRunModel, this.Model.ConnectionOneModel.Cookie, this.Model.ConnectionOneModel, this.Model.ModelType);
                }
                else
                {
                    // StartTime is stamped again right before the download, so the recorded span
                    // covers only the file fetch.
                    PreRunModel.StartTime = DateTime.Now;
                    PreRunModel.EndTime = DateTime.Now;
                    PreRunModel.Data = Cookie_Container.Download11GFileBytes(url_connection, this.Model.ConnectionOneModel.Cookie, Settings.TimeOut, this.Model.ConnectionOneModel, this.Model.ModelType);
                    PreRunModel.EndTime = DateTime.Now;
                    // A null result is marked as an error carrying the message for code 0xBIV229.
                    // For non-DATA runs the tail repeats the same check, then sets this.Status to
                    // Error and returns.
                    if (PreRunModel.Data == null)
                    {
                        PreRunModel.Status = EStatus.Error;
                        PreRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }
            }
            else if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // Same DATA flow as OBIEE, with Additional_cookie as the session cookie.
                    DownloadData(url_connection, PreRunModel, this.Model.ConnectionOneModel.Additional_cookie, this.Model.ConnectionOneModel, this.Model.ModelType);
                }
                else
                {
                    PreRunModel.StartTime = DateTime.Now;
                    PreRunModel.EndTime = DateTime.Now;
                    // File export for MicroStrategy, also authenticated with Additional_cookie and
                    // limited by Settings.TimeOut.
                    PreRunModel.Data = Cookie_Container.Download11GFileBytes(url_connection, this.Model.ConnectionOneModel.Additional_cookie, Settings.TimeOut, this.Model.ConnectionOneModel, this.Model.ModelType);
                    PreRunModel.EndTime = DateTime.Now;
                    if (PreRunModel.Data == null)
                    {
                        PreRunModel.Status = EStatus.Error;
                        PreRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }
            }
            else if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                // BI Publisher takes the report path and parameters directly. StartTime keeps the
                // value set before the branch, so EndTime measures the whole call.
                PreRunModel.Data = Selvivik.Data.BIPublisherServiceContext.Instance.GetReportDocumentData(
                    this.Model.ConnectionOneModel,
                    this.Model.ReportPath,
                    this.Model.SelectedFormat.ToString(),
                    this.Model.Parameters,
                    Settings.CompareRowsCount,
                    Settings.TimeOut);

                PreRunModel.EndTime = DateTime.Now;
            }
            else if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                // The outer test admits both Business Objects and Cognos, and this inner test
                // separates them again.
                if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // With an empty ReportPath no fetch runs and only EndTime is updated.
                    if (!string.IsNullOrEmpty(this.Model.ReportPath))
                    {
                        // The report id comes from the stored CUID, and ReportPath only supplies
                        // an optional suffix.
                        var reportID = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(this.Model.ConnectionOneModel,this.Model.sap_Report_CUID);
                        // ReportPath is cut at its first "--" and the remainder is split on "_",
                        // and the second token, if there is one, is appended to the id. For
                        // "Sales_2--x" the remainder "Sales_2" gives the tokens "Sales" and "2",
                        // so the id gains "_2", while "Sales--x" leaves the id unchanged. Empty
                        // tokens are dropped, so "Sales__2" also gives "_2".
                        var path = this.Model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string[] separator = { "_" };
                        string[] strlist = path.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        if (strlist.Count() > 1)
                        {
                            reportID += "_" + strlist[1];
                        }
                        // Report and WebI models use the document service and CrystalReport uses
                        // the Crystal service. Any other model type leaves Data as it was.
                        if (this.Model.ModelType == BIModelType.Report || this.Model.ModelType == BIModelType.WebI)
                        {
                            PreRunModel.Data = Selvivik.Data.SAPBOServiceContext.Instance.GetReportDocumentData(
                               this.Model.ConnectionOneModel,
                               reportID,
                               this.Model.SelectedFormat.ToString(),
                               this.Model.Parameters,
                               Settings.CompareRowsCount,
                               this.Model.ModelType,
                               Model.Is_New,
                               Settings.TimeOut);
                        }
                        else if (this.Model.ModelType == BIModelType.CrystalReport)
                        {
                            PreRunModel.Data = Selvivik.Data.SAPBOServiceContext.Instance.GetCrystalReportData(
                              this.Model.ConnectionOneModel,
                              reportID,
                              this.Model.SelectedFormat.ToString(),
                              this.Model.Parameters,
                              Settings.CompareRowsCount,
                              this.Model.Is_New,
                              Settings.TimeOut);
                        }

                    }
                    PreRunModel.EndTime = DateTime.Now;
                }
                else if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    // Stays 0 unless the report is interactive, so EndTime is shifted only for
                    // interactive reports.
                    int ReportSavingDelayTime = 0;

                    if (!string.IsNullOrEmpty(this.Model.ReportPath))
                    {
                        // Parameters are passed by reference, so the service may rewrite them. The
                        // rewritten text is stored back into Model.Parameters and stays on the
                        // model after this run.
                        string arg = this.Model.Parameters;

                        PreRunModel.Data = Selvivik.Data.CognosServiceContext.Instance.GetReportDocumentData(
                            this.Model.ConnectionOneModel,
                            this.Model.ReportPath,
                            this.Model.sap_Report_CUID,
                            this.Model.SelectedFormat.ToString(),
                            ref arg,
                            Settings.CompareRowsCount,
                            Settings.TimeOut,
                            this.Model.Is_New);
                        this.Model.Parameters = arg;
                        // The test for "interactiveReport" is case-sensitive. The delay is read
                        // with Int32.Parse, so a non-numeric ReportSavingDelayTime setting throws
                        // out of the method instead of defaulting to 0.
                        if (this.Model.ReportPath.Contains("interactiveReport"))
                            ReportSavingDelayTime = Int32.Parse(ConfigSharedData.Instance.ConfigSettings["ReportSavingDelayTime"].ToString());
                    }
                    // EndTime is moved back by the delay in milliseconds. With an end of
                    // 12:00:10.000 and a delay of 3000, the recorded end is 12:00:07.000.
                    PreRunModel.EndTime = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(ReportSavingDelayTime));
                }
            }
            else if (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // For an empty ReportPath no export runs here, and only the later EndTime stamp
                // and the DATA handling apply.
                if (!string.IsNullOrEmpty(this.Model.ReportPath))
                {
                    bool UsetabCMD = false;
                    // UseTabCMD chooses between the command-line export and the HTTP or browser
                    // paths. A value that does not parse reads as false.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out UsetabCMD);
                    if (UsetabCMD)
                    {
                        string[] splitter = { "/" };
                        // Splitting keeps empty entries so the index positions stay stable:
                        // segment 2 becomes the workbook part and segment 4 is appended after a
                        // slash. "/x/WB/sheets/View" splits into "", "x", "WB", "sheets" and
                        // "View", which gives "WB/View". Paths with fewer than three segments
                        // leave ds empty.
                        string[] resrveValues = this.Model.ReportPath.Split(splitter, StringSplitOptions.None);
                        string ns = this.Model.ConnectionOneModel.Bi_namespace_display;
                        // A namespace shown as DEFAULT, in any case and with surrounding spaces
                        // ignored, becomes an empty value for tabcmd's -t option.
                        if (ns.ToUpper().Trim() == "DEFAULT")
                        {
                            ns = string.Empty;
                        }
                        string ds = string.Empty;
                        for (int f = 0; f < resrveValues.Length; f++)
                        {
                            if (f == 2)
                            {
                                ds = resrveValues[f];
                            }
                            if (f == 4)
                            {
                                ds += "/" + resrveValues[f];
                            }
                        }
                        // The refresh flag is added only when a view path was built. Decoded
                        // parameters are then joined with "&" as further query pairs.
                        if (!string.IsNullOrEmpty(ds))
                        {
                            ds += "?:refresh=yes";
                        }
                        string param = this.Model.Parameters;
                        if (!string.IsNullOrEmpty(param))
                        {
                            ds += "&" + HttpUtility.UrlDecode(param);
                        }
                        string TempFile = string.Empty;
                        // Exports go to an Upgrade folder under the application directory, which
                        // is created on first use.
                        string TempLoc = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
                        if (!Directory.Exists(TempLoc))
                        {
                            Directory.CreateDirectory(TempLoc);
                        }
                        // PDF is the default extension and DATA maps to .csv. Any other format is
                        // rewritten to PDF on the model itself, so later format checks in this
                        // method and later runs see PDF.
                        string extension = ".pdf";
                        if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            extension = ".pdf";
                        }
                        else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            extension = ".csv";
                        }
                        else
                        {
                            this.Model.SelectedFormat = "PDF";
                            extension = ".pdf";
                        }
                        // A GUID file name keeps repeated or concurrent runs from writing to the
                        // same export file.
                        var FileName = Guid.NewGuid().ToString() + extension;
                        TempFile = Path.Combine(TempLoc, FileName);
                        // Additional_url replaces Url only for Selenium connections that use
                        // custom credentials.
                        Uri connectoinstring = new Uri(this.Model.ConnectionOneModel.Url);
                        if (this.Model.ConnectionOneModel.IsSeleniumConnection && this.Model.ConnectionOneModel.UseCustomCredentials)
                        {
                            connectoinstring = new Uri(this.Model.ConnectionOneModel.Additional_url);
                        }
                        else
                        {
                            connectoinstring = new Uri(this.Model.ConnectionOneModel.Url);
                        }
                        var url = $"{connectoinstring.Scheme}{Uri.SchemeDelimiter}{connectoinstring.Host}:{connectoinstring.Port}";
                        // Every value is quoted and caret-escaped because both tabcmd calls run
                        // inside a single cmd /C line.
                        string urlArg = QuoteForTabCmd(url);
                        string userArg = QuoteForTabCmd(this.Model.ConnectionOneModel.UserName);
                        string passwordArg = QuoteForTabCmd(this.Model.ConnectionOneModel.Password);
                        string nsArg = QuoteForTabCmd(ns);
                        string dsArg = QuoteForTabCmd(ds);
                        string fileArg = QuoteForTabCmd(TempFile);
                        // The real command holds the password, and the logged copy replaces it
                        // with a placeholder.
                        var strCmdText_secure = "tabcmd login -s " + urlArg + " -u " + userArg + " -p " + passwordArg;
                        Logger4Net.Write(LogLevel.Debug, "tabcmd login -s " + urlArg + " -u " + userArg + " -p " + "<password> ");
                        string strCmdText1_secure = string.Empty;
                        // The export repeats the password through --password and passes
                        // Settings.TimeOut to --timeout. PDF uses --pdf and DATA uses --csv, and
                        // any other format is forced to PDF, as with the extension above.
                        if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            strCmdText1_secure = "tabcmd export -t " + nsArg + " " + dsArg + " --pdf  -f " + fileArg + " --password " + passwordArg + " --timeout " + Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t " + nsArg + " " + dsArg + " --pdf  -f " + fileArg + " --password \"<password>\" --timeout " + Settings.TimeOut);
                        }
                        else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            strCmdText1_secure = "tabcmd export -t " + nsArg + " " + dsArg + " --csv  -f " + fileArg + " --password " + passwordArg + " --timeout " + Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t " + nsArg + " " + dsArg + " --csv  -f " + fileArg + " --password \"<password>\" --timeout " + Settings.TimeOut);
                        }
                        else
                        {
                            this.Model.SelectedFormat = "PDF";
                            strCmdText1_secure = "tabcmd export -t " + nsArg + " " + dsArg + " --pdf  -f " + fileArg + " --password " + passwordArg + " --timeout " + Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t " + nsArg + " " + dsArg + " --pdf  -f " + fileArg + " --password \"<password>\" --timeout " + Settings.TimeOut);
                        }
                        // Both commands append their console output to Log.log in the executing
                        // directory. The "&" runs login and then export one after the other, so
                        // the export does not depend on the login's exit code.
                        string TableauLoc = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(LogLevel.Debug, ("TabCMD Log :"));
                        // The command runs through cmd with the repository's TabCmdPath. The
                        // Log.log path is wrapped in plain quotes and does not go through
                        // QuoteForTabCmd.
                        Selvivik.Data.TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + strCmdText_secure + " >> \"" + TableauLoc + "\" & " + strCmdText1_secure + " >> \"" + TableauLoc + "\" &  exit ", Selvivik.Data.TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(LogLevel.Debug, ("TabCMD Log :"));
                        // The file is read only if tabcmd produced it. Otherwise Data is left null
                        // and the run is reported as an error below.
                        PreRunModel.Data = File.Exists(TempFile) ? File.ReadAllBytes(TempFile) : null;
                    }
                    else if (this.Model.SelectedFormat.ToUpper().Trim() != "DATA" && this.Model.ModelType == BIModelType.Tableau || this.Model.SelectedFormat.ToUpper().Trim() != "DATA" && this.Model.ModelType == BIModelType.Report || this.Model.ModelType == BIModelType.TableauCloud)
                    {

                        // This branch is taken when tabcmd is off and the model is a non-DATA
                        // Tableau or Report model, or is any TableauCloud model. The TableauCloud
                        // case has no format condition because && binds tighter than ||. Stored
                        // filters are added to the URL only when FiltersData has bytes and
                        // Settings.GetFilters is on.
                        if (this.Model.FiltersData != null && this.Model.FiltersData.Length > 0 && Settings.GetFilters)
                        {
                            // FiltersData holds UTF-8 JSON for a TableauFilter list, which is read
                            // with FilterValueConverter. Only filters marked Selected count.
                            var filterdata = System.Text.Encoding.UTF8.GetString(this.Model.FiltersData);
                            var filters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterdata, new FilterValueConverter());
                            var selectedFilters = filters.Where(f => f.Selected).ToList();
                            if (selectedFilters.Count > 0)
                            {
                                var urlBuilder = new StringBuilder(url_connection);
                                foreach (var filter in selectedFilters)
                                {
                                    var name = filter.Name;
                                    // Each selected filter with a non-empty value adds
                                    // "&name=value" using the text from GetValues, and neither
                                    // part is escaped here. A filter named Region with the value
                                    // East adds "&Region=East".
                                    var val = filter.GetValues();
                                    if (!string.IsNullOrEmpty(val))
                                        urlBuilder.Append(string.Format("&{0}={1}", name, val));
                                }
                                url_connection = urlBuilder.ToString();
                            }
                        }
                        if (this.Model.ParametersCollection != null)
                        {
                            var parambuilder = new StringBuilder(url_connection);
                            // Each selected parameter with a non-empty current value adds
                            // "&name=value", and only the value is escaped. A value "a b" becomes
                            // "a%20b".
                            foreach (TableauParameter param in this.Model.ParametersCollection.Where(p => p.Selected).ToList())
                            {
                                if (param.CurrentValue != null && !string.IsNullOrEmpty(param.CurrentValue.value.ToString()))
                                    parambuilder.Append(string.Format("&{0}={1}", param.Name, Uri.EscapeDataString(param.CurrentValue.value.ToString())));
                            }
                            url_connection = parambuilder.ToString();
                        }
                        string jsonString = string.Empty;
                        // The extended URL is fetched as an HTML report using Additional_cookie
                        // and Settings.TimeOut.
                        PreRunModel.Data = Selvivik.Data.TableauServiceContext.Instance.GetHTMLReportDocumentData(
                            this.Model.ConnectionOneModel,
                            url_connection,
                            Settings.TimeOut,
                            this.Model.ConnectionOneModel.Additional_cookie,
                            ref jsonString,
                            false);

                    }
                }

                // EndTime marks the end of the fetch above, and the DATA export below runs after
                // this stamp.
                PreRunModel.EndTime = DateTime.Now;

                // DATA runs use a browser-driven export. The connection is cloned so that setting
                // tableau_content_url below does not change the shared connection model.
                if (this.Model.SelectedFormat.ToUpper().Trim() == "DATA")
                {
                    //call selenium process to export csv
                    var mod = (BIModel)this.Model.ConnectionOneModel.Clone();
                    if (this.Model.ModelType == BIModelType.Report)
                    {
                        try
                        {
                            // For a single sheet, the content URL is ReportPath minus its last
                            // segment, and wb is the part after "/sheets/". When wb has three
                            // segments, one more segment is dropped. For "/sheets/WB/Dash/S/X" the
                            // content URL is "/sheets/WB/Dash/S", wb is "WB/Dash/S", and the
                            // content URL then becomes "/sheets/WB/Dash".
                            mod.tableau_content_url = this.Model.ReportPath.Substring(0, this.Model.ReportPath.LastIndexOf('/'));
                            int index = mod.tableau_content_url.IndexOf("/sheets/") + 8;
                            var wb = mod.tableau_content_url.Substring(index, mod.tableau_content_url.Length - index);
                            if (wb.Split('/').Length == 3)
                            {//single sheet
                                mod.tableau_content_url = mod.tableau_content_url.Substring(0, mod.tableau_content_url.LastIndexOf('/'));
                            }
                            // Builds the query for the sheet export from the stored parameters,
                            // the URL-encoded sheet name, the row cap and the refresh flag. With
                            // Parameters "a=1", last segment "My Sheet", a cap of 500 and refresh
                            // on, the query is "a=1&sheet=My+Sheet&maxrows=500&:refresh=yes".
                            var escaping = string.Format("{0}&sheet={1}&maxrows={2}&:refresh={3}", this.Model.Parameters, System.Web.HttpUtility.UrlEncode(Model.ReportPath.Split('/').Last()), CompareRowsCount, this.Model.RefreshReportData ? "yes" : "no");
                            string url = escaping;
                            TableauDataService tableauService = new TableauDataService();
                            string parameters = Model.ReportPath.Split('/').Last();
                            string urlPath = tableauService.ConstructDashboardUrl(mod);
                            // The steps start from the dashboard URL built from the clone. The
                            // worksheet name, row cap, result set, refresh flag and filter
                            // download then shape the step table that GetSeleniumStepsForRun
                            // returns.
                            var steps = new TableauInitializationParameters(urlPath);
                            steps.WorksheetName = SeleniumDriverPool.Modify_names(parameters);
                            steps.MaxRows = CompareRowsCount;
                            steps.DataSetType = this.Model.Data_ResultSet.ToString();
                            steps.RefreshData = this.Model.RefreshReportData;
                            steps.DownloadDefaultFilters = Settings.CompareFilters;
                            DataTable table = GetSeleniumStepsForRun(steps);

                            object returnedData = null;
                            // The browser type picks the runner, and any other browser falls
                            // through to GetSheetDataFromViz. Headless and Edge get a run id
                            // "{plan}_{case}_{name}{guid}" with no separator before the GUID.
                            // CefSharp reads SeleniumBrowserTimeOut, which becomes 0 if it does
                            // not parse.
                            if (mod.SelectedBrowser == Browser.Headless)
                                returnedData = tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(mod, table, string.Format("{0}_{1}_{2}{3}", Test_Plan.Id, Model.TestCaseId, Model.Name, Guid.NewGuid().ToString()));
                            else if (mod.SelectedBrowser == Browser.CefSharp)
                            {
                                var tm = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out tm);
                                // The CefSharp and Edge runners post progress through
                                // PreRunModel.PostMessage, and the pool delegate is set on
                                // PreRunModel before the run starts.
                                this.PreRunModel.BrowserPoolDelegate = this.BrowserPoolDelegate;
                                this.PreRunModel.PostCallBack = new Common.DelegateFactory.PostMessageDelegate(this.PreRunModel.PostMessage);
                                var properties = new BrowserProperties(Guid.NewGuid().ToString(), mod.SelectedBrowser, tm, Model.ConnectionOneModel.Mapping);
                                returnedData = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(mod, properties, table, url, false, this.PreRunModel.PostCallBack);
                            }
                            else if (mod.SelectedBrowser == Browser.Edge)
                            {
                                this.PreRunModel.PostCallBack = new Common.DelegateFactory.PostMessageDelegate(this.PreRunModel.PostMessage);
                                // Edge wraps BrowserPoolDelegate.Invoke in a new
                                // PostMessageDelegate, so BrowserPoolDelegate must be set here or
                                // creating the delegate throws into the logging catch.
                                this.PreRunModel.BrowserPoolDelegate = new Common.DelegateFactory.PostMessageDelegate(BrowserPoolDelegate.Invoke);
                                returnedData = tableauService.ExecuteUsing_EdgeBrowser(mod, table, url, string.Format("{0}_{1}_{2}{3}", Test_Plan.Id, Model.TestCaseId, Model.Name, Guid.NewGuid().ToString()), false, this.PreRunModel.BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, this.PreRunModel.PostCallBack);
                            }
                            else
                                returnedData = tableauService.GetSheetDataFromViz(mod, url, table, true);
                            // Runners return a dictionary of results. A value of another type
                            // makes the cast null, and ContainsKey then throws into the catch at
                            // the end of this branch, which only logs it.
                            Dictionary<string, object> verifycontacts = returnedData as Dictionary<string, object>;
                            // "Error" replaces Message outright. "VerifyError" is appended to both
                            // Message and PreRunModel.Error after a fixed heading, with line
                            // breaks around it.
                            if (verifycontacts.ContainsKey("Error"))
                            {
                                this.Message = verifycontacts["Error"].ToString();
                            }
                            if (verifycontacts.ContainsKey("VerifyError"))
                            {
                                this.Message = this.Message + Environment.NewLine;
                                this.Message = this.Message + "Unable to load Visualization";
                                this.PreRunModel.Error = this.PreRunModel.Error + "Unable to load Visualization";
                                this.Message = this.Message + Environment.NewLine;
                                this.PreRunModel.Error = this.PreRunModel.Error + Environment.NewLine;
                                this.Message = this.Message + verifycontacts["VerifyError"].ToString();
                                this.PreRunModel.Error = this.PreRunModel.Error + verifycontacts["VerifyError"].ToString();
                                this.Message = this.Message + Environment.NewLine;
                                this.PreRunModel.Error = this.PreRunModel.Error + Environment.NewLine;
                            }
                            // Edge returns responseData as JSON text, so it is parsed first, with
                            // a cast to a key-value collection as the fallback. If both fail, the
                            // dictionary stays empty and the lookups below find nothing. Other
                            // runners return the collection directly.
                            var responseData = new Dictionary<string, dynamic>();
                            if (verifycontacts.ContainsKey("responseData"))
                            {
                                if (mod.SelectedBrowser == Browser.Edge)
                                {
                                    try
                                    {
                                        responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(verifycontacts["responseData"].ToString());
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            var vm = verifycontacts["responseData"] as ICollection<KeyValuePair<string, object>>;
                                            responseData = vm.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    var vm = verifycontacts["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    responseData = vm.ToDictionary(e => e.Key, e => e.Value);
                                }
                            }
                            try
                            {
                                // The runner's combined log is copied to the application log, and
                                // any failure while doing so is ignored.
                                if (responseData.ContainsKey("CompleteLog"))
                                {
                                    var logs = responseData["CompleteLog"];
                                    if (logs != null)
                                    {
                                        Logger4Net.Write(Common.Logging.LogLevel.Info, logs);
                                    }
                                }
                            }
                            catch
                            {

                            }
                            // Sheet data is keyed "{decoded Name}_{result set in lower
                            // case}_Data". A Name of "Sales%20View" with result set text "R" looks
                            // up "Sales View_r_Data".
                            var dataKey = this.Model.Data_ResultSet.ToString().ToLower();
                            if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), dataKey)))
                            {
                                var data = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), dataKey)];
                                try
                                {
                                    // The value is serialized back to JSON. An empty array becomes
                                    // zero bytes, which the tail treats as empty data.
                                    string dataStr = JsonConvert.SerializeObject(data);
                                    if (dataStr.Trim() == "[]")
                                    {
                                        dataStr = string.Empty;
                                    }
                                    PreRunModel.Data = System.Text.Encoding.UTF8.GetBytes(dataStr);
                                }
                                catch (Exception ex)
                                {
                                    // Only the inner exception is written, so a failure without
                                    // one logs just the fixed text.
                                    Logger4Net.Write(LogLevel.Warn, ("Error occured while reading data for pre-connection from response." + ex.InnerException));
                                }
                            }
                            if (responseData.ContainsKey("Workbook_Parameters"))
                            {
                                var @params = responseData["Workbook_Parameters"];
                                if (@params != null)
                                {
                                    // Workbook_Parameters arrives as JSON text and replaces
                                    // PreRunModel.ParametersCollection.
                                    List<TableauParameter> p = JsonConvert.DeserializeObject<List<TableauParameter>>(@params);
                                    PreRunModel.ParametersCollection = p;
                                }
                            }

                            if (responseData.ContainsKey("Marks"))
                            {
                                var MarksData = responseData["Marks"];
                                if (MarksData != null)
                                {
                                    // Marks and filters are stored as the UTF-8 bytes of the
                                    // returned text, and filters only when Settings.GetFilters is
                                    // on.
                                    PreRunModel.MarksData = Encoding.UTF8.GetBytes(MarksData);
                                }
                            }
                            if (Settings.GetFilters)
                            {
                                if (responseData.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(Name))))
                                {
                                    var filters = responseData[string.Format("{0}_Filters", HttpUtility.UrlDecode(Name))];
                                    if (filters != null)
                                    {
                                        PreRunModel.FiltersData = System.Text.Encoding.UTF8.GetBytes(filters);
                                    }
                                }
                            }

                            if (verifycontacts.ContainsKey("LoginDuration"))
                            {

                                var login = verifycontacts["LoginDuration"];
                                // Login time is taken out of the elapsed span. A start of
                                // 10:00:00, an end of 10:00:30 and a login of 5 s give 25 s. If
                                // the elapsed time does not exceed the login time, the difference
                                // is reversed, so 4 s elapsed against a 5 s login gives 1 s. The
                                // result is rounded to two decimals.
                                var login_duration = (TimeSpan)login;
                                var start = PreRunModel.StartTime;
                                var end = PreRunModel.EndTime;
                                if (end.Subtract(start) > login_duration)
                                {
                                    PreRunModel.Duration = (end.Subtract(login_duration).Subtract(start)).TotalSeconds;
                                }
                                else
                                {
                                    PreRunModel.Duration = (login_duration.Subtract(end.Subtract(start))).TotalSeconds;
                                }
                                PreRunModel.Duration = Math.Round(PreRunModel.Duration, 2);
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger4Net.WriteException(exp);
                        }
                    }
                    else if (this.Model.ModelType == BIModelType.Tableau)
                    {
                        try
                        {
                            // Workbook runs export all sheets at once. Data is cleared first so a
                            // failed run leaves it null.
                            PreRunModel.Data = null;
                            //re form the URL
                            mod.tableau_content_url = this.Model.tableau_content_url;
                            TableauDataService tableauService = new TableauDataService();
                            // This overload builds the steps from the cloned connection, which now
                            // carries the model's content URL.
                            var steps = GetSeleniumStepsForRun(mod);
                            object returnedData = null;
                            if (mod.SelectedBrowser == Browser.Headless)
                                returnedData = tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(mod, steps, string.Format("{0}_{1}_{2}{3}", Test_Plan.Id, Model.TestCaseId, Model.Name, Guid.NewGuid().ToString()));
                            else if (mod.SelectedBrowser == Browser.CefSharp)
                            {
                                var tm = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out tm);
                                this.PreRunModel.BrowserPoolDelegate = this.BrowserPoolDelegate;
                                this.PreRunModel.PostCallBack = new Common.DelegateFactory.PostMessageDelegate(this.PreRunModel.PostMessage);
                                var properties = new BrowserProperties(Guid.NewGuid().ToString(), mod.SelectedBrowser, tm, Model.ConnectionOneModel.Mapping);
                                returnedData = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(mod, properties, steps, string.Empty, false, this.PreRunModel.PostCallBack);
                            }
                            else if (mod.SelectedBrowser == Browser.Edge)
                            {
                                // Here Edge is handed this.BrowserPoolDelegate itself, and both
                                // CefSharp and Edge get an empty URL.
                                this.PreRunModel.BrowserPoolDelegate = this.BrowserPoolDelegate;
                                this.PreRunModel.PostCallBack = new Common.DelegateFactory.PostMessageDelegate(this.PreRunModel.PostMessage);
                                returnedData = tableauService.ExecuteUsing_EdgeBrowser(mod, steps, string.Empty, string.Format("{0}_{1}_{2}{3}", Test_Plan.Id, Model.TestCaseId, Model.Name, Guid.NewGuid().ToString()), false, this.PreRunModel.BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, this.PreRunModel.PostCallBack);
                            }
                            else
                                returnedData = tableauService.ExecuteSeleniumSteps(mod, steps, true);

                            Dictionary<string, object> verifycontacts = returnedData as Dictionary<string, object>;
                            if (verifycontacts.ContainsKey("Error"))
                            {
                                this.Message = verifycontacts["Error"].ToString();
                            }
                            if (verifycontacts.ContainsKey("VerifyError"))
                            {
                                this.Message = this.Message + Environment.NewLine;
                                this.Message = this.Message + "Unable to load Visualization";
                                this.PreRunModel.Error = this.PreRunModel.Error + "Unable to load Visualization";
                                this.Message = this.Message + Environment.NewLine;
                                this.PreRunModel.Error = this.PreRunModel.Error + Environment.NewLine;
                                this.Message = this.Message + verifycontacts["VerifyError"].ToString();
                                this.PreRunModel.Error = this.PreRunModel.Error + verifycontacts["VerifyError"].ToString();
                                this.Message = this.Message + Environment.NewLine;
                                this.PreRunModel.Error = this.PreRunModel.Error + Environment.NewLine;
                            }
                            var responseData = new Dictionary<string, dynamic>();
                            if (verifycontacts.ContainsKey("responseData"))
                            {
                                if (mod.SelectedBrowser == Browser.Edge)
                                {
                                    try
                                    {
                                        responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(verifycontacts["responseData"].ToString());
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            var vm = verifycontacts["responseData"] as ICollection<KeyValuePair<string, object>>;
                                            responseData = vm.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    var vm = verifycontacts["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    responseData = vm.ToDictionary(e => e.Key, e => e.Value);
                                }
                            }
                            try
                            {
                                if (responseData.ContainsKey("CompleteLog"))
                                {
                                    var logs = responseData["CompleteLog"];
                                    if (logs != null)
                                    {
                                        Logger4Net.Write(Common.Logging.LogLevel.Info, logs);
                                    }
                                }
                            }
                            catch
                            {

                            }
                            if (responseData.ContainsKey("Workbook_Parameters"))
                            {
                                var @params = responseData["Workbook_Parameters"];
                                if (@params != null)
                                {
                                    List<TableauParameter> p = JsonConvert.DeserializeObject<List<TableauParameter>>(@params);
                                    PreRunModel.ParametersCollection = p;
                                }
                            }
                            // The workbook's own entry sits at the top level of the result under
                            // its decoded name and is assigned to Data as it is. A failing dynamic
                            // assignment is ignored.
                            if (verifycontacts.ContainsKey(HttpUtility.UrlDecode(Name)))
                            {
                                dynamic data = verifycontacts[HttpUtility.UrlDecode(this.Model.Name)];
                                if (data != null)
                                {
                                    try
                                    {
                                        PreRunModel.Data = data;
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                            // Each child sheet looks up its own data, error and filter entries by
                            // its decoded name and result set.
                            List<TableauFilter> rerunfilters = new List<TableauFilter>();
                            foreach (var child in this.Children)
                            {
                                var dataKey = child.Model.Data_ResultSet.ToString().ToLower();
                                if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(child.Name), dataKey)))
                                {
                                    var data = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(child.Name), dataKey)];
                                    try
                                    {
                                        string dataStr = JsonConvert.SerializeObject(data);
                                        if (dataStr.Trim() == "[]")
                                        {
                                            dataStr = string.Empty;
                                        }
                                        child.PreRunModel.Data = System.Text.Encoding.UTF8.GetBytes(dataStr);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.Write(LogLevel.Warn, ("Error occured while reading data for pre-connection from response." + ex.InnerException));
                                    }
                                }
                                if (responseData.ContainsKey(string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(child.Name), dataKey)))
                                {
                                    // A non-empty "_Error" entry sets the child's Message and
                                    // marks the child as Error.
                                    var data = responseData[string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(child.Name), dataKey)];
                                    if (!string.IsNullOrEmpty(data.ToString()))
                                    {
                                        child.Message = data.ToString();
                                        child.Status = EStatus.Error;
                                    }
                                }
                                if (Settings.GetFilters)
                                {
                                    if (responseData.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(child.Name))))
                                    {
                                        var filters = responseData[string.Format("{0}_Filters", HttpUtility.UrlDecode(child.Name))];
                                        if (filters != null)
                                        {
                                            // Filters from all children are merged by name. The
                                            // first filter seen for a name wins, and later filters
                                            // with that name are skipped.
                                            List<TableauFilter> fs = JsonConvert.DeserializeObject<List<TableauFilter>>(filters, new FilterValueConverter());
                                            foreach (var filter in fs)
                                            {
                                                if (rerunfilters.Count(f => f.Name == filter.Name) == 0)
                                                    rerunfilters.Add(filter);
                                            }
                                        }
                                    }
                                }
                            }
                            if (rerunfilters != null)
                            {
                                // The merged list is stored on the workbook. An empty list
                                // serializes to "[]" and is stored as zero bytes.
                                var filterjson = JsonConvert.SerializeObject(rerunfilters);
                                if (filterjson.Trim() == "[]")
                                {
                                    filterjson = string.Empty;
                                }
                                PreRunModel.FiltersData = System.Text.Encoding.UTF8.GetBytes(filterjson);
                            }
                            foreach (var child in this.Children)
                            {
                                // Each child's result is named after the child and processed, and
                                // DATA runs then build the child's run settings.
                                child.PreRunModel.Name = child.Name;
                                this.ProcessReportData(child.PreRunModel);

                                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                                {
                                    child.CreateRunSettings();
                                }
                            }
                            // Applies the same login-time adjustment as the single-sheet path.
                            if (verifycontacts.ContainsKey("LoginDuration"))
                            {

                                var login = verifycontacts["LoginDuration"];
                                var login_duration = (TimeSpan)login;
                                var start = PreRunModel.StartTime;
                                var end = PreRunModel.EndTime;
                                if (end.Subtract(start) > login_duration)
                                {
                                    PreRunModel.Duration = (end.Subtract(login_duration).Subtract(start)).TotalSeconds;
                                }
                                else
                                {
                                    PreRunModel.Duration = (login_duration.Subtract(end.Subtract(start))).TotalSeconds;
                                }
                                PreRunModel.Duration = Math.Round(PreRunModel.Duration, 2);
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger4Net.WriteException(exp);
                        }
                    }

                    // Non-workbook DATA exports that have bytes are normalized to CSV. They are
                    // written to a TEMP file, read back, parsed with the row cap and rebuilt with
                    // every field quoted.
                    if (this.Model.ModelType != BIModelType.Tableau && PreRunModel.Data != null && PreRunModel.Data.Length > 0)
                    {
                        string TempLoc = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                        // A fresh GUID name means the file does not normally exist yet, so the
                        // rebuild runs.
                        var TempFile = Path.Combine(TempLoc, Guid.NewGuid().ToString() + ".csv");
                        if (!File.Exists(TempFile))
                        {
                            if (!Directory.Exists(TempLoc))
                            {
                                Directory.CreateDirectory(TempLoc);
                            }
                            try
                            {
                                using (FileStream fs = new FileStream(TempFile, FileMode.Create, FileAccess.Write))
                                {
                                    // FileMode.Create overwrites any file with that name, and Data
                                    // is then read back from disk before parsing.
                                    fs.Write(PreRunModel.Data, 0, PreRunModel.Data.Length);
                                    fs.Close();
                                }
                                PreRunModel.Data = File.ReadAllBytes(TempFile);
                                // ReadToDataTable receives the row cap, and the rebuild loop below
                                // applies the cap again.
                                System.Data.DataTable dtable = ByteDataHelper.ReadToDataTable(PreRunModel.Data, CompareRowsCount, true, false, ".csv");
                                StringBuilder sb = new StringBuilder("");
                                // Column names are wrapped in quotes with inner quotes doubled, so
                                // He said "hi" becomes "He said ""hi""".
                                IEnumerable<string> columnNames = dtable.Columns.Cast<DataColumn>().
                                                                  Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                                bool replaceIt = true;
                                // The initial true is overwritten by TryParse, which yields false
                                // when Replacecommaincsv is missing or does not parse. When the
                                // setting is true, commas in headers become underscores, so "a,b"
                                // becomes "a_b".
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replaceIt);

                                if (replaceIt)
                                {
                                    columnNames = columnNames.Select(r => r.Replace(',', '_'));
                                }

                                // With no columns the builder stays empty, Data becomes zero
                                // bytes, and the tail treats the run as empty data.
                                if (columnNames.Count() > 0)
                                {
                                    sb.AppendLine(string.Join(",", columnNames));
                                    // Rows are quoted like the headers. The break is checked after
                                    // each appended row, so a cap of 2 on 5 rows keeps the header
                                    // and two rows, and a cap of 0 still keeps one row.
                                    int lines = 0;
                                    foreach (DataRow row in dtable.Rows)
                                    {
                                        IEnumerable<string> fields = row.ItemArray.Select(field =>
                                         "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                        sb.AppendLine(string.Join(",", fields));
                                        lines++;
                                        if (lines >= CompareRowsCount)
                                        {
                                            break;
                                        }
                                    }
                                }
                                PreRunModel.Data = Encoding.UTF8.GetBytes(sb.ToString());
                            }
                            catch (Exception exp)
                            {
                                // On failure the error is logged and Data keeps the last value
                                // assigned, which is the file read-back if the write succeeded.
                                Logger4Net.WriteException(exp);
                            }

                        }
                    }
                }
                // EndTime is stamped again after all the Tableau work, including the CSV rebuild.
                PreRunModel.EndTime = DateTime.Now;
            }

            // DATA runs set their status here first, and the shared checks further down may
            // overwrite it.
            if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
            {
                // Workbook DATA runs take their status from the children. All Pass gives Pass, any
                // Error gives Error, otherwise any Fail gives Fail, and otherwise any Warning
                // gives Warning. A mix of Pass with other statuses stays Pass, and no children
                // also means Pass. Children with Pass, Fail and Warning give Fail.
                if (this.Model.ModelType == BIModelType.Tableau && this.Model.SelectedFormat.Equals("Data", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    PreRunModel.Status = EStatus.Pass;
                    EStatus returnStatus = EStatus.Pass;
                    if (Children.Count > 0)
                    {
                        var _pass = Children.Where(s => s.PreRunModel.Status == EStatus.Pass).Count();
                        var _error = Children.Where(s => s.PreRunModel.Status == EStatus.Error).Count();
                        var _fail = Children.Where(s => s.PreRunModel.Status == EStatus.Fail).Count();
                        var _warning = Children.Where(s => s.PreRunModel.Status == EStatus.Warning).Count();
                        if (Children.Count == _pass)
                        {
                            PreRunModel.Status = EStatus.Pass;
                        }
                        else
                        {
                            if (_error == 0 && _fail > 0)
                            {
                                returnStatus = EStatus.Fail;
                            }
                            else if (_error > 0)
                            {
                                returnStatus = EStatus.Error;
                            }
                            else if (_error == 0 && _fail == 0 && _warning > 0)
                            {
                                returnStatus = EStatus.Warning;
                            }
                            PreRunModel.Status = returnStatus;
                        }
                        // Each child's error text is appended to both PreRunModel.Error and
                        // Message, with no separator added.
                        foreach (var child in Children)
                        {
                            PreRunModel.Error += child.PreRunModel.Error;
                            Message += child.PreRunModel.Error;
                        }
                    }
                }
                else
                {
                    // CreateRunSettings goes through ApplicationDispatcher. The status then
                    // depends only on whether Data is null, so empty bytes still count as Pass
                    // here, before the checks below.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        CreateRunSettings();
                    });
                    if (PreRunModel.Data != null)
                        PreRunModel.Status = EStatus.Pass;
                    else
                    {
                        // A null result replaces any error text already on PreRunModel.Error with
                        // the 0xBIV229 message.
                        PreRunModel.Status = EStatus.Error;
                        PreRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }
            }
            else
            {
                if (PreRunModel.Data == null)
                {
                    PreRunModel.Status = EStatus.Error;
                    PreRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                }
            }
            // Found is the starting value for this view model's status. The checks below lower it
            // to NotFound, Fail or Error where the content calls for it.
            Status = EStatus.Found;
            // Bytes are inspected when they are present and either non-empty or from a non-DATA
            // format, so empty non-DATA output is still sniffed.
            if (PreRunModel.Data != null && (PreRunModel.Data.Length > 0 || !this.Model.SelectedFormat.ToUpper().Equals("DATA")))
            {

                if (!this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // The bytes are read as UTF-8 text only to tell what kind of content they
                    // hold. Excel outputs skip this check and pass.
                    using (StreamReader readerD100 = new StreamReader(new MemoryStream(PreRunModel.Data), System.Text.Encoding.UTF8))
                    {
                        string inputD100 = readerD100.ReadToEnd();
                        if (!this.Model.SelectedFormat.ToUpper().Equals("EXCEL2003") && !this.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            // HTML is recognized by a leading "<!DOCTYPE" or "<taskResponse" for
                            // any system, or by CheckHtml for MicroStrategy only, since && binds
                            // tighter than ||. HTML means the report was not retrieved, so both
                            // statuses become NotFound and the fixed message is appended. When
                            // EnableHtmlWrite is on, the whole body is also logged at Error level.
                            if (inputD100.Trim().StartsWith("<!DOCTYPE") || inputD100.Trim().StartsWith("<taskResponse") || (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY) && Entities.CheckHtml.ContainsHTML(inputD100.ToString().Trim()))
                            {
                                bool enablereportonhtml = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enablereportonhtml);
                                if (enablereportonhtml)
                                { Logger4Net.Write(LogLevel.Error, inputD100.ToString()); }
                                Status = EStatus.NotFound;
                                PreRunModel.Status = EStatus.NotFound;
                                Message += "Html file retrieved while loading";
                                PreRunModel.Error += ("Html file retrieved while loading");
                                PreRunModel.Error += Environment.NewLine;
                                Message += Environment.NewLine;
                            }
                            else if (inputD100.Trim().StartsWith("%PDF"))
                            {
                                // Text extracted from the PDF is checked for error content, and if
                                // extraction gives nothing, the raw text is checked instead. An
                                // error marks both statuses Fail and appends the 0xBIV374 message.
                                string pdfTxt = PDFText.GetTextFromPDF(PreRunModel.Data);
                                if (string.IsNullOrEmpty(pdfTxt))
                                    pdfTxt = inputD100;
                                if (Entities.CheckHtml.CheckPDFErrors(pdfTxt))
                                {
                                    PreRunModel.Status = EStatus.Fail;
                                    Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                                    this.Status = EStatus.Fail;
                                }
                                else
                                {
                                    PreRunModel.Status = EStatus.Pass;
                                }
                            }
                            else if (this.Model.SelectedFormat.ToUpper() == "PDF")
                            {
                                bool enablereportonhtml = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enablereportonhtml);
                                if (enablereportonhtml)
                                { Logger4Net.Write(LogLevel.Error, inputD100.ToString()); }
                                Status = EStatus.NotFound;
                                PreRunModel.Status = EStatus.NotFound;
                                Message += ("Html file retrieved while loading");
                                PreRunModel.Error += ("Html file retrieved while loading");
                                PreRunModel.Error += Environment.NewLine;
                                Message += Environment.NewLine;
                            }

                        }
                        else
                            PreRunModel.Status = EStatus.Pass;
                    }

                }
                else if (PreRunModel.Data != null)
                {
                    // Non-empty DATA bytes mark Pass and end the method. This replaces any status
                    // set above, including the workbook's child aggregate.
                    PreRunModel.Status = EStatus.Pass;
                    return;
                }
            }
            else if (!this.Model.SelectedFormat.ToUpper().Equals("DATA"))
            {
                // Reached only for a non-DATA run whose Data is null.
                Status = EStatus.Error;
                PreRunModel.Status = EStatus.Error;
                return;
            }
            else
            {
                // For non-workbook DATA runs with no bytes: if the error text already holds the
                // 0xBIV229 fetch failure, the result is an Error. Otherwise the report returned no
                // rows, and EmptyDataAsWarning decides between Warning and Error, defaulting to
                // Error. A null Error is read as empty text.
                if (this.Model.ModelType != BIModelType.Tableau)
                {
                    if (!(PreRunModel.Error ?? string.Empty).Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                    {
                        bool emptyAsWarning = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptyAsWarning);
                        // Both outcomes append the same message naming the model, and only the
                        // status level differs.
                        if (emptyAsWarning)
                        {
                            this.Status = EStatus.Warning;
                            PreRunModel.Status = EStatus.Warning;
                            Message += string.Format("Empty Data returned for PreRunConnection: {0} ", this.Model.Name);
                        }
                        else
                        {
                            this.Status = EStatus.Error;
                            PreRunModel.Status = EStatus.Error;
                            Message += string.Format("Empty Data returned for PreRunConnection: {0} ", this.Model.Name);
                        }
                    }
                    else
                    {
                        this.Status = EStatus.Error;
                        PreRunModel.Status = EStatus.Error;
                    }
                }


            }
        }

        /// <summary>
        /// Turns a value into one argument for a command line run by cmd.exe. It first applies
        /// Windows argument quoting, then puts a caret before every cmd.exe special character. The
        /// input a"b becomes "a\"b" and then ^"a\^"b^", and null becomes ^"^".
        /// </summary>
        private static string QuoteForTabCmd(string value)
        {
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            // Backslashes are counted instead of copied, because their meaning depends on the
            // character that follows them.
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, each pending backslash is doubled and one more escapes the
                // quote, while before any other character they are copied unchanged. Two
                // backslashes followed by a quote become five backslashes and the quote.
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            // Trailing backslashes are doubled so they do not escape the closing quote, so C:\dir\
            // becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');

            // The quotes themselves are also caret-escaped, so cmd.exe never treats any part as a
            // quoted region and every special character inside needs its own caret.
            var escaped = new StringBuilder();
            foreach (char c in quoted.ToString())
            {
                if ("()%!^\"<>&|".IndexOf(c) >= 0)
                    escaped.Append('^');
                escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
