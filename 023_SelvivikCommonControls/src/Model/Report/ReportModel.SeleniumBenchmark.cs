/*
 * Runs one benchmark for a report model: it fetches the report's output from the configured BI
 * platform into BenchmarkData, then sets Access, BenchmarkResult and Message from whether any
 * bytes came back. DoBenchMarkSeleniumBased picks one branch by BIModel.BI_Type.softwareType. The
 * OBIEE and MicroStrategy branches download from the report url with cookies, and the BI
 * Publisher, SAP BusinessObjects and Cognos branches call their service contexts. The Tableau
 * branch either drives tabcmd through cmd.exe, using QuoteCmdArgument for every argument, or, for
 * data, runs browser steps and parses the returned dictionary into sheet data, marks, filters,
 * parameters and durations to exclude. After the branch, DATA runs build run settings, and
 * non-null bytes go to the CSV or PDF/Excel evaluation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;

using Browser = Selvivik.Common.Browser;


namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// Represents a report for benchmark
    /// </summary>
    public partial class ReportModel : Selvivik.Entities.SelvivikViewModelBase, Selvivik.Entities.Interfaces.ITableauEntity, System.IDisposable
    {
        /// <summary>
        /// Get the bytes from BIModel for Benchmark
        /// </summary>
        private async Task DoBenchMarkSeleniumBased()
        {
            this.Message += string.Empty;
            // Access stays Running through all the platform calls below and is only replaced at
            // the end of the method, depending on whether BenchmarkData came back null.
            this.IsDirty = true;
            this.Access = EStatus.Running;
            this.BenchmarkResult = "Creating....";
            this.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

            // The OBIEE and MicroStrategy branches download from this url, the MicroStrategy
            // branch may first append prompt answers to it, and the Tableau branch hands it to
            // GetPDFDataForTableau when tabcmd is off.
            string url = this.GetReportModelUrl();

            // Row limit for Tableau data exports: Settings.CompareRowsCount wins when positive,
            // otherwise the MaxRowsCount config text is parsed. If that text is not an integer,
            // TryParse sets 0, so CompareRowsCount 0 with MaxRowsCount "abc" gives a limit of 0.
            int maxRowsExport = Settings.CompareRowsCount;
            if (maxRowsExport <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsExport);
            }

            #region BOBJ

            // Only one platform branch runs, chosen by the BI software type; a type matched by
            // none leaves BenchmarkData as it was when the method started.
            if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
            {

                // The format check uses ToUpper, so "data", "Data" and "DATA" all take the CSV
                // download, and any other format downloads the rendered file bytes. This branch
                // sends BIModel.Cookie, while the MicroStrategy branch sends Additional_cookie.
                if (this.SelectedFormat.ToUpper().Equals("DATA"))
                {

                    this.BenchmarkData = this.DownloadCsvData(url, this.BIModel.Cookie, this.BIModel, ModelType);
                }

                else
                {

                    this.BenchmarkData = Cookie_Container.Download11GFileBytes(url, this.BIModel.Cookie, Settings.TimeOut, this.BIModel, ModelType);
                }
            }

            #endregion BOBJ

            #region MicroStrategy
            else if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY)
            {
                // When Parameters is blank or whitespace, the parameter XML is requested from the
                // MicroStrategy service and stored back on Parameters; when it is already set, the
                // url is left as it is here.
                if (string.IsNullOrEmpty(this.Parameters.Trim()))
                {
                    string err_message = string.Empty;

                    this.Parameters = Selvivik.Data.MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(this.BIModel, false,
                        this.sap_Report_CUID,
                         ref err_message);

                    // The service's error text is logged at Debug level whatever it holds, even
                    // when empty, and does not stop the download.
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, err_message);

                    if (this.Parameters != null && !string.IsNullOrEmpty(this.Parameters.ToString()))
                    {
                        // The XML is appended raw after promptAnswerMode=1: url ".../Main?x=1"
                        // with XML P becomes ".../Main?x=1&promptAnswerMode=1&promptsAnswerXML=P".
                        url = url + "&promptAnswerMode=1&promptsAnswerXML=" + this.Parameters;
                    }
                }

                // BenchmarkStartTime is set only in this branch, after any parameter lookup, so
                // the prompt request is not part of the timed span that starts here.
                this.BenchmarkStartTime = DateTime.Now;

                string sMicroApi = ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                // Enum.Parse throws if MicroStrategyApiForExport names no MicroApi member, which
                // ends the method before this branch downloads anything.
                Selvivik.Common.MicroApi iMicroApi = (Selvivik.Common.MicroApi)Enum.Parse(typeof(Selvivik.Common.MicroApi), sMicroApi);

                if (this.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    this.BenchmarkData = this.DownloadCsvData(url, this.BIModel.Additional_cookie, this.BIModel, ModelType);
                }
                else
                {
                    this.BenchmarkData = Selvivik.Entities.Cookie_Container.Download11GFileBytes(url, this.BIModel.Additional_cookie, Settings.TimeOut, this.BIModel, ModelType);
                }
            }
            #endregion

            #region BIPublisher
            else if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BI_PUBLISHER)
            {
                // BI Publisher uses neither the url nor cookies; the service gets the report path,
                // format, parameters, CompareRowsCount as the row limit, and the timeout.
                this.BenchmarkData = Data.BIPublisherServiceContext.Instance.GetReportDocumentData(this.BIModel, this.ReportPath, this.SelectedFormat.ToString(), this.Parameters, this.Settings.CompareRowsCount, this.Settings.TimeOut);
            }
            #endregion

            #region Sap Businessobjects Full Client
            else if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
            {
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "In Benchmark");

                // An empty ReportPath skips the whole branch, so unless BenchmarkData already held
                // bytes, the method ends in the error outcome.
                if (!String.IsNullOrEmpty(this.ReportPath))
                {
                    // The report id may take a suffix from the path. The text before "--" is split
                    // on "_", and the second token is appended. For example, Sales_2--x gives
                    // id_2.
                    // A report typed in the plan's grid has no CUID: its path starts with its
                    // document id, which its run takes too.
                    string report_id = string.IsNullOrEmpty(this.sap_Report_CUID) ? this.ReportPath.Split('_', '-')[0].Trim()
                        : Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(this.BIModel, this.sap_Report_CUID);
                    // RemoveEmptyEntries means a path with no "--" is taken whole and a leading
                    // "--" is skipped, so "--A_3" keeps "A_3" and gives the suffix "_3".
                    string Trimepath = this.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] temppath = Trimepath.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only the second underscore token is used: "Sales_2_B" gives "_2", and later
                    // tokens are dropped.
                    if (temppath.Count() > 1)
                        report_id = report_id + "_" + temppath[1];

                    // Report and WEB_INTELLIGENCE models go to the document export and
                    // CrystalReport to the Crystal export; any other model type leaves
                    // BenchmarkData unchanged.
                    if (this.ModelType == Selvivik.Entities.BIModelType.Report || this.ModelType == Selvivik.Entities.BIModelType.WEB_INTELLIGENCE)
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "In Report Benchmark");
                        this.BenchmarkData = Data.SAPBOServiceContext.Instance.GetReportDocumentData(this.BIModel, report_id, this.SelectedFormat.ToString(), this.Parameters, this.Settings.CompareRowsCount, this.ModelType, this.Is_New, this.Settings.TimeOut);
                    }
                    else if (this.ModelType == Selvivik.Entities.BIModelType.CrystalReport)
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "In Crystal Report Benchmark");
                        this.BenchmarkData = Data.SAPBOServiceContext.Instance.GetCrystalReportData(this.BIModel, report_id, this.SelectedFormat.ToString(), this.Parameters, this.Settings.CompareRowsCount, this.Is_New, this.Settings.TimeOut);
                    }
                }
            }
            #endregion

            #region Cognos
            else if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
            {
                if (!String.IsNullOrEmpty(this.ReportPath))
                {
                    // The CUID is looked up from the path only when it is missing, and it is
                    // stored on the model, so later calls with the same model skip the lookup.
                    if (String.IsNullOrEmpty(this.sap_Report_CUID))
                    {
                        this.sap_Report_CUID = Selvivik.Data.CognosServiceContext.Instance.GetInfoObjectCUID(this.BIModel, this.ReportPath);
                    }
                    // Parameters goes through a local because a property can't be passed by ref;
                    // whatever the service writes to parms is copied back onto Parameters.
                    string parms = this.Parameters;

                    this.BenchmarkData = Selvivik.Data.CognosServiceContext.Instance.GetReportDocumentData(this.BIModel, this.ReportPath, this.sap_Report_CUID, this.SelectedFormat.ToString(), ref parms, this.Settings.CompareRowsCount, this.Settings.TimeOut, this.Is_New);
                    this.Parameters = parms;
                }
            }
            #endregion

            #region Tableau
            else if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU)
            {
                if (!String.IsNullOrEmpty(this.ReportPath))
                {
                    bool UseTabCMD = false;
                    // TryParse accepts only "true" or "false" in any case; any other text leaves
                    // UseTabCMD false, and the GetPDFDataForTableau route is taken.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out UseTabCMD);
                    if (UseTabCMD)
                    {
                        // The sheet is built from the third and fifth "/" segments of ReportPath
                        // joined with "/": "p/q/Wb/r/Sh" gives "Wb/Sh". StringSplitOptions.None
                        // keeps empty segments, so a leading "/" counts as a segment, and a path
                        // with fewer than three segments leaves sheet empty.
                        string[] urlTabs = this.ReportPath.Split(new string[] { "/" }, StringSplitOptions.None);
                        string workBook = this.BIModel.Bi_namespace_display;
                        // A namespace display of "default", in any case and with surrounding
                        // spaces, becomes an empty workbook argument.
                        if (workBook.ToUpper().Trim() == "DEFAULT")
                        {
                            workBook = string.Empty;
                        }

                        string sheet = string.Empty;

                        for (int i = 0; i < urlTabs.Length; i++)
                        {
                            if (i == 2)
                            {
                                sheet = urlTabs[i];
                            }

                            if (i == 4)
                            {
                                sheet = sheet + "/" + urlTabs[i];
                            }
                        }

                        // The refresh flag is added only to a non-empty sheet. Parameters below
                        // are still joined with "&", so with no sheet and parameters "a%3D1" the
                        // argument is "&a=1".
                        if (!string.IsNullOrEmpty(sheet))
                        {
                            sheet = sheet + "?:refresh=yes";
                        }

                        string parameters = this.Parameters;

                        if (!string.IsNullOrEmpty(parameters))
                        {
                            // Parameters are URL-decoded before joining: "Wb/Sh?:refresh=yes" with
                            // parameters "Region%3DWest" becomes "Wb/Sh?:refresh=yes&Region=West".
                            sheet = sheet + "&" + System.Web.HttpUtility.UrlDecode(parameters);
                        }

                        string format = ".pdf";

                        // Any format other than PDF or DATA is rewritten to "PDF" on the model
                        // itself, so every later format check in this method, and anything reading
                        // SelectedFormat afterwards, sees PDF.
                        if (this.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            format = ".pdf";
                        }
                        else if (this.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            format = ".csv";
                        }
                        else
                        {
                            this.SelectedFormat = "PDF";
                            format = ".pdf";
                        }

                        string file_path = string.Empty;

                        // Exports go to a Report folder under the application directory, created
                        // when missing, and a new GUID file name for each run keeps repeated
                        // exports from overwriting one another.
                        string appdata = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");

                        if (!Directory.Exists(appdata))
                        {
                            Directory.CreateDirectory(appdata);
                        }

                        string file_name = Guid.NewGuid().ToString() + format;

                        file_path = Path.Combine(appdata, file_name);

                        // tabcmd signs in to Additional_url when the connection is Selenium-based
                        // with custom credentials, otherwise to BIModel.Url. new Uri throws
                        // UriFormatException for text that is not an absolute URI.
                        Uri tabCmdUrl = new Uri(this.BIModel.Url);

                        if (this.BIModel.IsSeleniumConnection && this.BIModel.UseCustomCredentials)
                        {
                            tabCmdUrl = new Uri(this.BIModel.Additional_url);
                        }
                        else
                        {
                            tabCmdUrl = new Uri(this.BIModel.Url);
                        }

                        string tableau_command_pre_arguments = tabCmdUrl.Scheme + Uri.SchemeDelimiter + tabCmdUrl.Host + ":" + tabCmdUrl.Port;

                        // Server, user and password each go through QuoteCmdArgument, so spaces,
                        // quotes and cmd metacharacters in them stay inside one argument.
                        string tableau_login_command = @"tabcmd login -s " + QuoteCmdArgument(tableau_command_pre_arguments) + " -u " + QuoteCmdArgument(this.BIModel.UserName) + " -p " + QuoteCmdArgument(this.BIModel.Password);

                        string tableau_command = string.Empty;
                        // The logged copy of the command is assembled separately, without
                        // QuoteCmdArgument, and shows "<password>" in place of the password.
                        Logger4Net.Write(LogLevel.Debug, "tabcmd login -s " + tableau_command_pre_arguments + " -u " + this.BIModel.UserName + " -p <password> ");

                        if (this.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            // The export writes the sheet to file_path as PDF, with workbook and
                            // sheet as the two positional arguments and Settings.TimeOut passed as
                            // the tabcmd timeout. Each command string has a matching log string
                            // built by hand, so a change to one has to be copied to the other.
                            tableau_command = "tabcmd export -t " + QuoteCmdArgument(workBook) + " " + QuoteCmdArgument(sheet) + " --pdf  -f " + QuoteCmdArgument(file_path) + " --password " + QuoteCmdArgument(this.BIModel.Password) + " --timeout " + this.Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + workBook + "\" \"" + sheet + "\" --pdf  -f \"" + file_path + "\" --password \"" + "<password>" + "\" --timeout " + this.Settings.TimeOut);

                        }
                        else if (this.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            tableau_command = "tabcmd export -t " + QuoteCmdArgument(workBook) + " " + QuoteCmdArgument(sheet) + " --csv  -f " + QuoteCmdArgument(file_path) + " --password " + QuoteCmdArgument(this.BIModel.Password) + " --timeout " + this.Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + workBook + "\" \"" + sheet + "\" --csv  -f \"" + file_path + "\" --password \"" + "<password>" + "\" --timeout " + this.Settings.TimeOut);
                        }
                        else
                        {
                            this.SelectedFormat = "PDF";
                            tableau_command = "tabcmd export -t " + QuoteCmdArgument(workBook) + " " + QuoteCmdArgument(sheet) + " --pdf  -f " + QuoteCmdArgument(file_path) + " --password " + QuoteCmdArgument(this.BIModel.Password) + " --timeout " + this.Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + workBook + "\" \"" + sheet + "\" --pdf  -f \"" + file_path + "\" --password \"" + "<password>" + "\" --timeout " + this.Settings.TimeOut);
                        }

                        // Output from both tabcmd steps is appended to Log.log in the executing
                        // directory instead of being read back here.
                        string sLogfilePath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");
                        // A single cmd /C line runs login and then export, joined by "&", so the
                        // export runs even when the login fails. The caret-escaped arguments
                        // depend on cmd removing those carets before tabcmd sees them.
                        Selvivik.Data.TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + tableau_login_command + " >> \"" + sLogfilePath + "\" & " + tableau_command + " >> \"" + sLogfilePath + "\" &  exit ", Data.TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");

                        // The exported file is read whole into BenchmarkData; if tabcmd produced
                        // no file, File.ReadAllBytes throws and the method stops here.
                        this.BenchmarkData = File.ReadAllBytes(file_path);
                        this.Parameters = parameters;
                    }
                    else
                    {
                        // Without tabcmd, url is passed to GetPDFDataForTableau and replaced by
                        // its return value.
                        url = this.GetPDFDataForTableau(url);
                    }
                }

                // PDF workbook runs also query the session duration for this report. The service
                // gets a clone of BIModel carrying this model's tableau_content_url, and the call
                // runs on the thread pool and is awaited, so the method continues only after it
                // finishes.
                if (this.SelectedFormat.ToUpper().Trim() == "PDF" && this.ModelType == Selvivik.Entities.BIModelType.TableauWorkbook)
                {
                    Selvivik.Entities.BIModel model = (Selvivik.Entities.BIModel)this.BIModel.Clone();

                    model.tableau_content_url = this.tableau_content_url;
                    await Task.Run(() => Data.TableauServiceContext.Instance.GetSessionDurationForSpecificReportAsync(model, this));
                }

                if (this.SelectedFormat.ToUpper().Trim() == "DATA")
                {
                    // DATA runs start from null BenchmarkData, replacing any bytes read above, so
                    // only what the browser run yields counts, and a run that yields nothing ends
                    // in the null outcome below.
                    this.BenchmarkData = null;

                    Selvivik.Entities.BIModel model = (Selvivik.Entities.BIModel)this.BIModel.Clone();
                    Data.TableauDataService dataService = new Data.TableauDataService();

                    // PostMessage is stored as PostCallBack and passed as the callback argument to
                    // every runner call below.
                    this.PostCallBack = PostMessage;

                    // define Browser Timeout
                    int browserTimeout = 0;
                    // A non-numeric SeleniumBrowserTimeOut leaves the browser timeout at 0.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);

                    Guid sequenceId = Guid.NewGuid();
                    // These browser properties, with a fresh GUID as sequence id, are used only by
                    // the CefSharp runner calls.
                    Selvivik.Entities.BrowserProperties browserproperties = new Entities.BrowserProperties(sequenceId.ToString(), model.SelectedBrowser, browserTimeout, this.BIModel.Mapping);

                    if (this.ModelType == Selvivik.Entities.BIModelType.Report)
                    {
                        // The content url is ReportPath without its last segment, and when three
                        // segments still follow "/sheets/" (the + 8 skips its eight characters),
                        // one more is dropped. "s/sheets/Wb/D/X/Sheet1" becomes "s/sheets/Wb/D",
                        // and "s/sheets/Wb/D/Sheet1" also gives "s/sheets/Wb/D".
                        model.tableau_content_url = this.ReportPath.Substring(0, this.ReportPath.LastIndexOf('/'));

                        int currentWorkSheetIndex = model.tableau_content_url.IndexOf("/sheets/") + 8;

                        string currentWokbookUrl = model.tableau_content_url.Substring(currentWorkSheetIndex, model.tableau_content_url.Length - currentWorkSheetIndex);

                        if (currentWokbookUrl.Split('/').Length == 3)
                        {
                            model.tableau_content_url = model.tableau_content_url.Substring(0, model.tableau_content_url.LastIndexOf('/'));
                        }

                        // This is the query suffix for the runners. Parameters "p=1", last segment
                        // "Sales Sheet", 500 rows and RefreshReportData true give
                        // "p=1&sheet=Sales+Sheet&maxrows=500&:refresh=yes"; an empty Parameters
                        // leaves the suffix starting with "&".
                        string postfix_math = string.Format("{0}&sheet={1}&maxrows={2}&:refresh={3}",
                            this.Parameters,
                            System.Web.HttpUtility.UrlEncode(this.ReportPath.Split('/').Last()),
                            maxRowsExport,
                            this.RefreshReportData ? "yes" : "no"
                           );

                        string TableauWidgetName = this.ReportPath.Split('/').Last();

                        string WorkbookDashboardURL = dataService.ConstructDashboardUrl(model);

                        // The initialization parameters carry the dashboard url, sheet name, row
                        // limit, result-set type, refresh flag and whether default filters are
                        // wanted, and GetSeleniumStepsForRun builds the step table from them and
                        // the sheet name.
                        var initializationService = new Selvivik.Entities.TableauInitializationParameters(WorkbookDashboardURL);
                        initializationService.WorksheetName = Selvivik.Entities.SeleniumDriverPool.Modify_names(TableauWidgetName);
                        initializationService.MaxRows = maxRowsExport;
                        initializationService.DataSetType = this.Data_ResultSet.ToString();
                        initializationService.RefreshData = this.RefreshReportData;
                        initializationService.DownloadDefaultFilters = Settings.GetFilters;

                        System.Data.DataTable selenium_steps = this.GetSeleniumStepsForRun(model, TableauWidgetName, initializationService);

                        dynamic response = null;

                        // The stopwatch times only the browser run, not step building or response
                        // parsing, and the duration is logged in seconds.
                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Start();
                        // Headless and Edge get a run id, CefSharp gets the browser properties and
                        // query suffix, Edge also gets the suffix and the control from
                        // getBrowserCtrl, and any other browser falls to GetSheetDataFromViz.
                        if (model.SelectedBrowser == Browser.Headless)
                        {
                            // The run id joins plan id, test case id and Name, with a new GUID
                            // appended straight onto Name because the + binds inside the third
                            // argument: plan 7, case 12 and Name "Sales" give "7_12_Sales"
                            // followed by the GUID.
                            response = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(
                                model,
                                selenium_steps,
                                string.Format("{0}_{1}_{2}"
                                , this.TestPlan.Id
                                , this.TestCaseId
                                , this.Name
                                + Guid.NewGuid().ToString()
                                )
                            , PostCallBack);


                        }

                        else if (model.SelectedBrowser == Browser.CefSharp)
                        {

                            response = dataService.ExecuteUsing_Cefsharp_WPFBrowser(model, browserproperties, selenium_steps, postfix_math, false, PostCallBack);
                        }

                        else if (model.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl browserControl = getBrowserCtrl();
                            response = dataService.ExecuteUsing_EdgeBrowser(model, selenium_steps, postfix_math, string.Format("{0}_{1}_{2}",
                                this.TestPlan.Id
                                , this.TestCaseId
                                , this.Name
                                + Guid.NewGuid().ToString()
                                ), false, browserControl, PostCallBack);
                        }
                        else
                        {
                            response = dataService.GetSheetDataFromViz(model, postfix_math, selenium_steps, true, PostCallBack);
                        }


                        stopWatch.Stop();
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Benchmark Duration : " + stopWatch.Elapsed.TotalSeconds);

                        // A null response skips all parsing, leaving BenchmarkData null. Otherwise
                        // Error and LoginDuration are read from the response itself, and every
                        // other entry from its responseData value.
                        if (response != null)
                        {
                            Dictionary<string, object> res = response as Dictionary<string, object>;

                            // Runner errors are appended to Message without a separator, and the
                            // parsing below still runs.
                            if (res.ContainsKey("Error"))
                            {
                                this.Message += res["Error"].ToString();
                            }

                            Dictionary<string, object> resDic = new Dictionary<string, object>();

                            if (res.ContainsKey("responseData"))
                            {
                                // Edge returns responseData as JSON text, which is parsed into a
                                // dictionary. When that fails, the value is tried as a key-value
                                // collection, and if that fails too, resDic stays empty and every
                                // lookup below finds nothing.
                                if (model.SelectedBrowser == Browser.EdgeBrowser)
                                {
                                    try
                                    {
                                        resDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(res["responseData"].ToString());
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            ICollection<KeyValuePair<string, dynamic>> keyValues = res["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                                            resDic = keyValues.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                                else
                                {
                                    // Other browsers return responseData as a key-value
                                    // collection, which is copied into a dictionary; a duplicate
                                    // key makes ToDictionary throw here, outside any try.
                                    ICollection<KeyValuePair<string, dynamic>> keyValues = res["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                                    resDic = keyValues.ToDictionary(e => e.Key, e => e.Value);
                                }
                            }


                            try
                            {
                                // The runner's full log is written at Error level whenever
                                // present, and any failure while writing it is swallowed so
                                // parsing continues.
                                if (resDic.ContainsKey("CompleteLog"))
                                {
                                    dynamic completeLog = resDic["CompleteLog"];

                                    if (completeLog != null)
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, completeLog);
                                    }
                                }
                            }
                            catch
                            {

                            }

                            // Sheet data is read from the whole parsed dictionary before the
                            // parameter, mark, filter and result entries are handled.
                            this.ReadSheetDataFromResponse(resDic);

                            // Workbook parameters are taken only when GetParameters is on and none
                            // are loaded yet, so an existing ParametersCollection is kept. Under
                            // Edge the value is JSON text that is parsed and written out again
                            // before it is deserialized into TableauParameter objects.
                            if (Settings.GetParameters && this.ParametersCollection.Count <= 0)
                            {
                                if (resDic.ContainsKey("Workbook_Parameters"))
                                {
                                    dynamic filters = resDic["Workbook_Parameters"];

                                    if (filters != null && !string.IsNullOrEmpty(filters.ToString()))
                                    {
                                        if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                        {
                                            dynamic filterValue = Newtonsoft.Json.Linq.JToken.Parse(filters);
                                            filters = filterValue.ToString();

                                        }

                                        List<Selvivik.Entities.TableauParameter> filtersconvert = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Selvivik.Entities.TableauParameter>>(filters);
                                        this.ParametersCollection = filtersconvert;

                                    }

                                }
                            }

                            if (resDic.ContainsKey("Marks"))
                            {
                                dynamic marks = resDic["Marks"];
                                if (marks != null)
                                {
                                    if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                    {
                                        dynamic jtoken = Newtonsoft.Json.Linq.JToken.Parse(marks);
                                        marks = jtoken.ToString();

                                    }

                                    // Marks are stored as UTF-8 JSON bytes in MarksData and
                                    // decoded again below when task results are applied.
                                    this.MarksData = System.Text.Encoding.UTF8.GetBytes(marks);
                                }


                            }

                            if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                            {
                                if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                                {
                                    // Default filters replace DefaultFiltersData on each run, but
                                    // they fill FiltersData only when it is null, so filters
                                    // already set on this model are kept.
                                    if (resDic.ContainsKey("Default_Filters"))
                                    {
                                        dynamic filters = resDic["Default_Filters"];

                                        if (filters != null)
                                        {
                                            if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                            {
                                                dynamic filterValue = Newtonsoft.Json.Linq.JToken.Parse(filters);
                                                filters = filterValue.ToString();

                                            }

                                            this.DefaultFiltersData = System.Text.Encoding.UTF8.GetBytes(filters);

                                            if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                                            {
                                                if (this.FiltersData == null)
                                                {
                                                    this.FiltersData = this.DefaultFiltersData;
                                                }
                                            }
                                        }
                                    }
                                }
                            }



                            // Task Status
                            if (resDic.ContainsKey("Results"))
                            {
                                // Each result names a filter, mark or parameter together with its
                                // outcome. Filters and marks are decoded from FiltersData and
                                // MarksData, given their status and encoded back, so the statuses
                                // end up in those byte arrays, while parameters are updated in
                                // place in ParametersCollection.
                                dynamic results = resDic["Results"];

                                if (results != null)
                                {
                                    ObservableCollection<TableauFilter> filterResults = new ObservableCollection<TableauFilter>();
                                    ObservableCollection<TableauMark> markResults = new ObservableCollection<TableauMark>();

                                    List<Selvivik.Entities.TableauResultObject> resultSet = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Selvivik.Entities.TableauResultObject>>(results);

                                    if (this.FiltersData != null && this.FiltersData.Length > 0)
                                    {
                                        string filtersJson = Encoding.UTF8.GetString(this.FiltersData);
                                        filterResults = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filtersJson, new Converter.FilterValueConverter());
                                    }

                                    if (this.MarksData != null && this.MarksData.Length > 0)
                                    {
                                        string markJson = Encoding.UTF8.GetString(this.MarksData);
                                        markResults = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(markJson, new Converter.MarkValueConverter());
                                    }

                                    if (resultSet != null && resultSet.Count > 0)
                                    {
                                        foreach (var item in resultSet)
                                        {
                                            if (item.Type == "Filter")
                                            {
                                                // A result matches the first item with the same
                                                // Name. A result with no match, or with a Type other
                                                // than Filter, Mark or Parameter, is skipped.
                                                TableauFilter filter = filterResults.Where(f => f.Name == item.Name).FirstOrDefault();
                                                if (filter == null)
                                                    continue;
                                                Selvivik.ArchitectedInterfaces.RunStatus filtersTask;
                                                // Result text is parsed ignoring case, and text that
                                                // names no member leaves the status at the enum's
                                                // default. Filters use the ArchitectedInterfaces
                                                // RunStatus, while marks and parameters use the
                                                // Entities one.
                                                Enum.TryParse(item.Result, true, out filtersTask);
                                                filter.Status = filtersTask;
                                                filter.StatusMessage = item.Message;
                                            }
                                            else if (item.Type == "Mark")
                                            {
                                                TableauMark mark = markResults.Where(f => f.Name == item.Name).FirstOrDefault();
                                                if (mark == null)
                                                    continue;
                                                Selvivik.Entities.RunStatus marksTask;
                                                Enum.TryParse(item.Result, true, out marksTask);
                                                mark.Status = marksTask;
                                                mark.StatusMessage = item.Message;
                                            }
                                            else if (item.Type == "Parameter")
                                            {
                                                TableauParameter para = this.ParametersCollection.Where(f => f.Name == item.Name).FirstOrDefault();
                                                if (para == null)
                                                    continue;
                                                Selvivik.Entities.RunStatus paraTask;
                                                Enum.TryParse(item.Result, true, out paraTask);
                                                para.Status = paraTask;
                                                para.StatusMessage = item.Message;
                                            }
                                        }
                                    }

                                    // With no FiltersData or MarksData, the empty collections are
                                    // serialized, so those arrays become the bytes of "[]" rather
                                    // than staying null.
                                    this.MarksData = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(markResults));
                                    this.FiltersData = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(filterResults));
                                }
                            }

                            if (res.ContainsKey("LoginDuration"))
                            {
                                dynamic loginResult = res["LoginDuration"];
                                // LoginDuration has to hold a TimeSpan for this cast, and it
                                // replaces any earlier tableauDurationToExclude.
                                this.tableauDurationToExclude = (TimeSpan)loginResult;
                            }
                        }
                    }

                    else if (this.ModelType == Selvivik.Entities.BIModelType.TableauWorkbook)
                    {
                        this.PostCallBack = PostMessage;

                        model.tableau_content_url = this.tableau_content_url;

                        // The sheet models are loaded first, and each is reset to Running with no
                        // rows loaded, so progress starts at "(0 / n)" for n sheets.
                        this.PopulateSheets(model);

                        this.ProgressMessage = string.Format("(0 / {0})",
                            this.SheetModelCollection.Count);

                        List<ReportModel> sheets = this.SheetModelCollection.ToList();

                        sheets.ForEach(f =>
                        {
                            f.final_status = EStatus.Running;
                            f.Properties.RowsLoaded = 0;
                        });


                        object response = new object();

                        // The step table is built for the whole workbook, with no sheet name or
                        // initialization parameters, and the runners get an empty query suffix.
                        System.Data.DataTable selenium_steps = this.GetSeleniumStepsForRun(model);

                        if (model.SelectedBrowser == Browser.Headless)
                        {
                            response = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(
                                model,
                                selenium_steps,
                                string.Format("{0}_{1}_{2}"
                                , this.TestPlan.Id
                                , this.TestCaseId
                                , this.Name
                                + Guid.NewGuid().ToString()
                                )
                            , PostCallBack);
                        }

                        else if (model.SelectedBrowser == Browser.CefSharp)
                        {
                            response = dataService.ExecuteUsing_Cefsharp_WPFBrowser(model, browserproperties, selenium_steps, string.Empty, false, PostCallBack);
                        }

                        else if (model.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl browserControl = getBrowserCtrl();
                            response = dataService.ExecuteUsing_EdgeBrowser(model, selenium_steps, string.Empty, string.Format("{0}_{1}_{2}",
                                this.TestPlan.Id
                                , this.TestCaseId
                                , this.Name
                                + Guid.NewGuid().ToString()
                                ), false, browserControl, PostCallBack);
                        }
                        else
                        {
                            // Browsers other than Headless, CefSharp and Edge fall back to
                            // ExecuteSeleniumSteps.
                            response = dataService.ExecuteSeleniumSteps(model, selenium_steps, true, PostCallBack);
                        }

                        Dictionary<string, object> res = response as Dictionary<string, object>;

                        Dictionary<string, object> resDic = new Dictionary<string, object>();

                        // Under Edge, a missing responseData key makes the indexer throw inside
                        // the try, the fallback throws too, and resDic stays empty. Other browsers
                        // check for the key first.
                        if (model.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            try
                            {
                                resDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(res["responseData"].ToString());
                            }
                            catch
                            {
                                try
                                {
                                    ICollection<KeyValuePair<string, dynamic>> keyValues = res["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                                    resDic = keyValues.ToDictionary(e => e.Key, e => e.Value);
                                }
                                catch
                                {

                                }
                            }
                        }
                        else if (res.ContainsKey("responseData"))
                        {
                            ICollection<KeyValuePair<string, dynamic>> keyValues = res["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                            resDic = keyValues.ToDictionary(e => e.Key, e => e.Value);
                        }

                        if (res.ContainsKey("Error"))
                        {
                            this.Message += res["Error"].ToString();
                        }

                        try
                        {
                            if (resDic.ContainsKey("CompleteLog"))
                            {
                                dynamic completeLog = resDic["CompleteLog"];

                                if (completeLog != null)
                                {
                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, completeLog);
                                }
                            }

                        }
                        catch
                        {

                        }





                        // Same rule as the Report path: parameters load only when GetParameters is
                        // on and none are held yet.
                        if (this.Settings.GetParameters && this.ParametersCollection.Count <= 0)
                        {
                            if (resDic.ContainsKey("Workbook_Parameters"))
                            {
                                dynamic filters = resDic["Workbook_Parameters"];

                                if (filters != null && !string.IsNullOrEmpty(filters.ToString()))
                                {
                                    if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                    {
                                        dynamic filterValue = Newtonsoft.Json.Linq.JToken.Parse(filters);
                                        filters = filterValue.ToString();

                                    }

                                    List<Selvivik.Entities.TableauParameter> filtersconvert = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Selvivik.Entities.TableauParameter>>(filters);
                                    this.ParametersCollection = filtersconvert;

                                }

                            }
                        }

                        // The workbook snapshot is stored under the URL-decoded model Name, so a
                        // Name "Sales%20Book" is looked up as "Sales Book". The value is assigned
                        // through dynamic, and a failed conversion is swallowed, leaving
                        // BenchmarkData null.
                        if (res.ContainsKey(System.Web.HttpUtility.UrlDecode(this.Name)))
                        {
                            dynamic snapShot = res[System.Web.HttpUtility.UrlDecode(this.Name)];

                            if (snapShot != null)
                            {
                                // new Benchmark Data for Workbook
                                try
                                {
                                    this.BenchmarkData = snapShot;
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }

                        List<Selvivik.Entities.TableauFilter> filtersList = new List<Selvivik.Entities.TableauFilter>();

                        // Each sheet reads its data from the same parsed response. A sheet that
                        // throws is logged and passed over, and the progress text advances only on
                        // success, for example "(3 / 5)" after the third of five sheets.
                        for (int i = 0; i < this.SheetModelCollection.Count; i++)
                        {
                            var sheet = this.SheetModelCollection[i];

                            string data = sheet.Data_ResultSet.ToString().ToLower();

                            try
                            {
                                sheet.ReadSheetDataFromResponse(resDic);
                                this.ProgressMessage = string.Format("({0} / {1})", i + 1, this.SheetModelCollection.Count);
                            }
                            catch (Exception e)
                            {

                                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                            }

                            // Every pass reads the same Default_Filters entry, and the name check
                            // keeps only the first filter of each name, so duplicates, within a
                            // pass or across passes, are not added twice.
                            if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                            {
                                if (resDic.ContainsKey("Default_Filters"))
                                {
                                    dynamic filters = resDic["Default_Filters"];

                                    if (filters != null)
                                    {
                                        if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                        {
                                            dynamic filterValue = Newtonsoft.Json.Linq.JToken.Parse(filters);
                                            filters = filterValue.ToString();

                                        }

                                        List<Selvivik.Entities.TableauFilter> filtersconvert = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Selvivik.Entities.TableauFilter>>(filters, new Converter.FilterValueConverter());

                                        foreach (Selvivik.Entities.TableauFilter filter in filtersconvert)
                                        {
                                            if (filtersList.Where(f => f.Name == filter.Name).Count() == 0)
                                            {
                                                filtersList.Add(filter);
                                            }
                                        }

                                    }
                                }
                            }

                        }

                        // DefaultFiltersData is replaced only when at least one filter was
                        // collected, and FiltersData takes the defaults only when it is still
                        // null.
                        if (filtersList != null && filtersList.Count > 0)
                        {
                            string def_filters = Newtonsoft.Json.JsonConvert.SerializeObject(filtersList);

                            if (def_filters.Trim() == "[]")
                            {
                                def_filters = string.Empty;
                            }

                            this.DefaultFiltersData = System.Text.Encoding.UTF8.GetBytes(def_filters);

                            if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                            {
                                if (this.FiltersData == null)
                                {
                                    this.FiltersData = this.DefaultFiltersData;
                                }
                            }
                        }

                        // ProcessReportData runs for each sheet, and the sheet's final_status then
                        // takes its Access. DATA runs also build run settings for each sheet.
                        foreach (ReportModel modelitem in this.SheetModelCollection)
                        {
                            this.ProcessReportData(modelitem);

                            modelitem.final_status = modelitem.Access;

                            if (this.SelectedFormat.ToUpper().Equals("DATA"))
                            {
                                //don't remove this IF
                                modelitem.CreateRunSettings();
                            }
                        }

                        // The time to exclude is the login duration plus the snapshot span: a
                        // login of 4 s with snapshot timers 10:00:05 and 10:00:08 gives 7 s. If
                        // either timer is missing the span is zero, and without LoginDuration the
                        // span is added to the value already held.
                        if (res.ContainsKey("LoginDuration"))
                        {
                            dynamic loginResult = res["LoginDuration"];
                            this.tableauDurationToExclude = (TimeSpan)loginResult;
                        }

                        TimeSpan snapShotDuration = new TimeSpan();

                        dynamic metadataUpdationStarts = null;
                        dynamic metadataUpdationEnds = null;

                        if (res.ContainsKey("SnapshotStartTimer"))
                        {
                            dynamic metadataUpdationStart = res["SnapshotStartTimer"];

                            metadataUpdationStarts = (DateTime)metadataUpdationStart;
                        }

                        if (res.ContainsKey("SnapshotStopTimer"))
                        {
                            dynamic metadataUpdationEnd = res["SnapshotStopTimer"];

                            metadataUpdationEnds = (DateTime)metadataUpdationEnd;
                        }

                        if (metadataUpdationStarts != null &&
                            metadataUpdationStarts != null &&
                            metadataUpdationEnds != null &&
                            metadataUpdationEnds != null)
                        {
                            // Subtracting the two DateTime values gives a TimeSpan, which is cast
                            // back from dynamic.
                            dynamic snapshotDifference = metadataUpdationEnds - metadataUpdationStarts;

                            if (snapshotDifference != null)
                            {
                                snapShotDuration = (TimeSpan)snapshotDifference;
                            }
                        }

                        this.tableauDurationToExclude = this.tableauDurationToExclude.Add(snapShotDuration);
                    }
                }
            }
            #endregion

            // Run settings are built for every DATA run, whichever platform produced it, before
            // the outcome is judged.
            if (this.SelectedFormat.ToUpper().Equals("DATA"))
            {
                this.CreateRunSettings();
            }

            // A null BenchmarkData is an error. For DATA runs the EmptyDataAsWarning setting can
            // lower it to a warning, unless Message already contains the text of message 0xBIV229,
            // in which case the error set here stands.
            if (this.BenchmarkData == null)
            {
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, string.Format("Unable to benchmark {0} ", this.Name));

                this.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                this.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                this.Access = EStatus.Error;
                this.Message += Environment.NewLine + string.Format("Unable to benchmark for : {0} ", this.Name);

                if (this.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    bool EmptyDataAsWarning = false;
                    // When EmptyDataAsWarning is true, the outcome becomes Warning and an
                    // empty-data line is added to Message; false or unparseable text keeps Error.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                    if (!this.Message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                    {
                        if (EmptyDataAsWarning)
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format("Empty Data returned for : {0} ", this.Name));

                            this.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            this.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            this.Access = EStatus.Warning;
                            this.Message += Environment.NewLine + string.Format("Empty Data returned for : {0} ", this.Name);
                        }
                        else
                        {
                            this.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            this.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            this.Access = EStatus.Error;
                        }
                    }
                }
            }
            else
            {
                // Any non-null BenchmarkData, even zero bytes, sets Pass before evaluation runs:
                // EvaluateCsvData for DATA and EvaluatePdfAndExcelData for every other format.
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, string.Format("Benchmark data bytes downloaded {0} ", this.BenchmarkData.Length));
                this.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                this.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                this.Access = EStatus.Pass;

                if (this.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    this.EvaluateCsvData();
                }
                else
                {
                    this.EvaluatePdfAndExcelData();
                }
            }
        }

        /// <summary>
        /// Quotes a value as a single program argument and escapes it for the cmd.exe command line
        /// </summary>
        private static string QuoteCmdArgument(string value)
        {
            // The first pass wraps the value in double quotes using the Windows argument-parsing
            // rules for backslashes; a run of backslashes is only counted until the next character
            // shows how it must be written.
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled, and one more is added to escape the
                // quote; before any other character they are written unchanged. For a"b this gives
                // "a\"b".
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: C:\dir\
            // becomes "C:\dir\\". A null value gives an empty quoted argument.
            quoted.Append('\\', backslashes * 2).Append('"');

            // The second pass puts a caret before each of ^ & | < > ( ) " % ! so that cmd passes
            // them on as text: "a\"b" becomes ^"a\^"b^".
            StringBuilder escaped = new StringBuilder();
            foreach (char c in quoted.ToString())
            {
                if ("^&|<>()\"%!".IndexOf(c) >= 0)
                {
                    escaped.Append('^');
                }
                escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
