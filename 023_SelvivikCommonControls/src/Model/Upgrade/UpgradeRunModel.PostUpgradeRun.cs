/*
 * Runs the post-upgrade half of a comparison. RunPostUpgrade fetches the report from Model's
 * second connection, picking the download path by that connection's BI software and the selected
 * format. It stores the bytes, timings, errors, parameters and filters on PostRunModel. For
 * Tableau data runs it also drives a browser or Selenium session, whose response dictionary feeds
 * this model and its Children, then rebuilds non-view data as quoted CSV. Last, it sorts the
 * fetched bytes into a status on Status and PostRunModel.Status, appending text to Message and
 * PostRunModel.Error. QuoteCommandArgument prepares each value placed on the tabcmd command line
 * run through cmd.
 */
using CefSharp;
using CefSharp.Wpf;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Common.Security;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rules;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using DataRow = System.Data.DataRow;
using DataRowView = System.Data.DataRowView;
using DataTable = System.Data.DataTable;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// The result is not returned: every branch writes into PostRunModel, and callers read its
        /// Data, Status, Error, Duration and times after the call. A missing report path is not
        /// rejected up front. The branch just leaves Data as it was, and the checks after the
        /// branch block turn a null result into an error or warning.
        /// </summary>
        public void RunPostUpgrade()
        {

            // The row cap prefers Settings.CompareRowsCount, where zero or less means unset, and
            // falls back to the MaxRowsCount config value. If that value does not parse, TryParse
            // leaves rowsCount at 0. The CSV rebuild further down then still writes one row,
            // because its limit is checked only after each row is appended.
            int rowsCount = Settings.CompareRowsCount;
            if (rowsCount <= 0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsCount);

            string url = string.Empty;

            // The URL is built from the second connection before branching. It is used by the
            // OBIEE, Power BI and Tableau REST view paths; the other paths work from ReportPath.
            url = GetUrl_connection(this.Model.ConnectionTwoModel);
            // Format records the format as requested. The Tableau code below may later rewrite
            // SelectedFormat to PDF without updating this copy.
            PostRunModel.Format = this.Model.SelectedFormat;
            // Both times are stamped now, so a branch that fetches nothing still gets a
            // zero-length span instead of times left over from an earlier run.
            PostRunModel.StartTime = DateTime.Now;
            PostRunModel.EndTime = DateTime.Now;

            // Marks the run as in progress before any download starts; the checks after the branch
            // block set the final value.
            PostRunModel.Status = EStatus.Running;
            // OBIEE: the DATA format goes through DownloadData with the connection's Cookie, and
            // any other format downloads the raw file bytes within Settings.TimeOut.
            if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // DownloadData fills PostRunModel itself. Its outcome is judged only by the
                    // DATA checks after the branch block.
                    DownloadData(url, PostRunModel, this.Model.ConnectionTwoModel.Cookie, this.Model.ConnectionTwoModel, this.Model.ModelType);
                }
                else
                {
                    // The times are stamped again around the download, so EndTime minus StartTime
                    // covers only the file fetch.
                    PostRunModel.StartTime = DateTime.Now;
                    PostRunModel.EndTime = DateTime.Now;
                    PostRunModel.Data = Selvivik.Entities.Cookie_Container.Download11GFileBytes(url, this.Model.ConnectionTwoModel.Cookie, Settings.TimeOut, this.Model.ConnectionTwoModel, this.Model.ModelType);
                    PostRunModel.EndTime = DateTime.Now;
                    // A null result is how the download reports failure. The run becomes Error
                    // with the message stored under code 0xBIV229, the same text the empty-data
                    // check near the end searches for.
                    if (PostRunModel.Data == null)
                    {
                        PostRunModel.Status = EStatus.Error;
                        PostRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }
            }
            else if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.POWER_BI)
            {
                // Power BI follows the OBIEE branch step for step but authenticates with
                // Additional_cookie instead of Cookie.
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    DownloadData(url, PostRunModel, this.Model.ConnectionTwoModel.Additional_cookie, this.Model.ConnectionTwoModel, this.Model.ModelType);
                }
                else
                {
                    PostRunModel.StartTime = DateTime.Now;
                    PostRunModel.EndTime = DateTime.Now;
                    PostRunModel.Data = Selvivik.Entities.Cookie_Container.Download11GFileBytes(url, this.Model.ConnectionTwoModel.Additional_cookie, Settings.TimeOut, this.Model.ConnectionTwoModel, this.Model.ModelType);
                    PostRunModel.EndTime = DateTime.Now;
                    if (PostRunModel.Data == null)
                    {
                        PostRunModel.Status = EStatus.Error;
                        PostRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }
            }

            else if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                // BI Publisher fetches by ReportPath. It passes Settings.CompareRowsCount exactly
                // as set, not the rowsCount fallback computed above.
                PostRunModel.Data = BIPublisherServiceContext.Instance.GetReportDocumentData(this.Model.ConnectionTwoModel, this.Model.ReportPath, this.Model.SelectedFormat.ToString(), this.Model.Parameters, Settings.CompareRowsCount,Settings.TimeOut);
                PostRunModel.EndTime = DateTime.Now;
            }
            else if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                // Business Objects needs a report path. Without one, Data is left unchanged and
                // only EndTime moves.
                if (!string.IsNullOrEmpty(this.Model.ReportPath))
                {
                    // The SAP id is looked up from sap_Report_CUID and may then gain a suffix
                    // taken from the path.
                    string reportSAPId = SAPBOServiceContext.Instance.GetReportID(this.Model.ConnectionTwoModel, this.Model.sap_Report_CUID);
                    // Worked example: for a path "Sales_2--x", the text before the first "--" is
                    // "Sales_2", which splits on "_" into "Sales" and "2", so the id gains "_2".
                    // Only the second piece is used, so "A_B_C" adds "_B". A path made only of
                    // "--" leaves no entries, and indexing [0] throws IndexOutOfRangeException.
                    string reportName = this.Model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var result = reportName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                    if (result.Count() > 1)
                    {
                        reportSAPId = reportSAPId + "_" + result[1];
                    }

                    // Web and Crystal reports use GetReportDocumentData with Is_New, and RAS
                    // Crystal reports use GetCrystalReportData. Any other model type leaves Data
                    // unchanged.
                    if (this.Model.ModelType == BIModelType.BO_Web_Report || this.Model.ModelType == BIModelType.BO_Crystal_Report)
                    {
                        PostRunModel.Data = SAPBOServiceContext.Instance.GetReportDocumentData(this.Model.ConnectionTwoModel, reportSAPId, this.Model.SelectedFormat.ToString(), this.Model.Parameters, Settings.CompareRowsCount, this.Model.ModelType, this.Model.Is_New, Settings.TimeOut);
                    }
                    else if (this.Model.ModelType == BIModelType.BO_Crystal_Report_RAS)
                    {
                        PostRunModel.Data = SAPBOServiceContext.Instance.GetCrystalReportData(this.Model.ConnectionTwoModel, reportSAPId, this.Model.SelectedFormat.ToString(), this.Model.Parameters, Settings.CompareRowsCount, this.Model.Is_New, Settings.TimeOut);
                    }
                }
                PostRunModel.EndTime = DateTime.Now;
            }
            else if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                // For paths containing "interactiveReport", the ReportSavingDelayTime setting,
                // read as milliseconds, is taken off EndTime. A 5000 setting moves EndTime 5
                // seconds earlier and shortens the recorded span by that much. int.Parse throws if
                // the setting is not an integer.
                int timeToSleep = 0;
                if (!string.IsNullOrEmpty(this.Model.ReportPath))
                {
                    var parameter = this.Model.Parameters;
                    // Parameters goes by ref through a local copy, so anything the service writes
                    // back stays in the local and never reaches Model.
                    PostRunModel.Data = CognosServiceContext.Instance.GetReportDocumentData(this.Model.ConnectionTwoModel, this.Model.ReportPath, this.Model.sap_Report_CUID, this.Model.SelectedFormat.ToString(), ref parameter, Settings.CompareRowsCount, Settings.TimeOut, this.Model.Is_New);
                    if (this.Model.ReportPath.Contains("interactiveReport"))
                        timeToSleep = int.Parse(ConfigSharedData.Instance.ConfigSettings["ReportSavingDelayTime"].ToString());
                }
                PostRunModel.EndTime = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(timeToSleep));
            }
            else if (this.Model.ConnectionTwoModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                if (!string.IsNullOrEmpty(this.Model.ReportPath))
                {
                    // UseTabCMD chooses between exporting with the tabcmd command-line tool and
                    // the REST or browser path below. A value that does not parse counts as false.
                    bool usetabcmd = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out usetabcmd);

                    if (usetabcmd)
                    {
                        // ReportPath is split on "/" with empty pieces kept, and segments 2 and 4
                        // are joined with "/". For example, "/site/Wb/views/Region" splits into
                        // "", "site", "Wb", "views" and "Region", giving "Wb/Region". Shorter
                        // paths give a partial or empty value.
                        string[] c = this.Model.ReportPath.Split(new string[] { "/" }, StringSplitOptions.None);
                        string DisplayValuetableau = this.Model.ConnectionTwoModel.Bi_namespace_display;
                        // A display value of DEFAULT, in any case and ignoring spaces, becomes
                        // empty, so -t receives an empty quoted argument.
                        if (DisplayValuetableau.ToUpper().Trim() == "DEFAULT")
                        {
                            DisplayValuetableau = string.Empty;
                        }
                        string y = string.Empty;
                        for (int i = 0; i < c.Length; i++)
                        {
                            if (i == 2)
                            {
                                y = c[i];
                            }
                            if (i == 4)
                            {
                                y = y + "/" + c[i];
                            }
                        }

                        // The refresh query is added only when a path was built. Parameters are
                        // still appended after "&" even when y is empty.
                        if (!string.IsNullOrEmpty(y))
                        {
                            y = y + "?:refresh=yes";
                        }

                        var parameter = this.Model.Parameters;
                        // Parameters are URL-decoded before being joined onto the view path; they
                        // are quoted as one argument later.
                        if (!string.IsNullOrEmpty(parameter))
                            y = y + "&" + HttpUtility.UrlDecode(parameter);
                        string externalPath = string.Empty;
                        // Exports go to an Upgrade folder under the app directory, created on
                        // first use. Each export gets a fresh GUID file name, so two exports never
                        // share a file.
                        string tabCMDExportPath = Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade");
                        if (!Directory.Exists(tabCMDExportPath))
                            Directory.CreateDirectory(tabCMDExportPath);

                        // Only PDF and DATA are exported as they are. Any other format is forced
                        // to PDF, and SelectedFormat itself is rewritten, so every later check on
                        // the format sees PDF.
                        string outputformat = ".pdf";
                        if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                            outputformat = ".pdf";
                        else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                            outputformat = ".csv";
                        else
                        {
                            this.Model.SelectedFormat = "PDF";
                            outputformat = ".pdf";
                        }

                        string filename = Guid.NewGuid().ToString() + outputformat;
                        externalPath = Path.Combine(tabCMDExportPath, filename);

                        // The server comes from Url, or from Additional_url for Selenium
                        // connections with custom credentials. Only the scheme, host and port go
                        // into the login command; path and query are dropped.
                        Uri tableauServerUri = new Uri(this.Model.ConnectionTwoModel.Url);
                        if (this.Model.ConnectionTwoModel.IsSeleniumConnection && this.Model.ConnectionTwoModel.UseCustomCredentials)
                        {
                            tableauServerUri = new Uri(this.Model.ConnectionTwoModel.Additional_url);
                        }
                        else
                            tableauServerUri = new Uri(this.Model.ConnectionTwoModel.Url);
                        // User name and password go through QuoteCommandArgument, so quotes and
                        // cmd special characters in them stay inside a single argument.
                        string tabCMDLoginString = "tabcmd login -s " + tableauServerUri.Scheme + Uri.SchemeDelimiter + tableauServerUri.Host + ":" + tableauServerUri.Port + " -u " + QuoteCommandArgument(this.Model.ConnectionTwoModel.UserName) + " -p " + QuoteCommandArgument(this.Model.ConnectionTwoModel.Password);

                        // The debug log repeats the login command with the password replaced by a
                        // placeholder.
                        Logger4Net.Write(LogLevel.Debug, "tabcmd login -s " + tableauServerUri.Scheme + Uri.SchemeDelimiter + tableauServerUri.Host + ":" + tableauServerUri.Port + " -u " + this.Model.ConnectionTwoModel.UserName + " -p " + "<password> ");

                        string tabcmdExportString = string.Empty;

                        // The three export commands differ only in --pdf or --csv. The last branch
                        // forces PDF again, matching the extension chosen above.
                        if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            tabcmdExportString = "tabcmd export -t " + QuoteCommandArgument(DisplayValuetableau) + " " + QuoteCommandArgument(y) + " --pdf " + " -f " + QuoteCommandArgument(externalPath) + " --password " + QuoteCommandArgument(this.Model.ConnectionTwoModel.Password) + " --timeout " + Settings.TimeOut;

                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + DisplayValuetableau + "\" \"" + y + "\" --pdf " + " -f \"" + externalPath + "\"" + " --password \"" + "<password>" + "\" --timeout " + Settings.TimeOut);
                        }

                        else if (this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            tabcmdExportString = "tabcmd export -t " + QuoteCommandArgument(DisplayValuetableau) + " " + QuoteCommandArgument(y) + " --csv " + " -f " + QuoteCommandArgument(externalPath) + " --password " + QuoteCommandArgument(this.Model.ConnectionTwoModel.Password) + " --timeout " + Settings.TimeOut;

                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + DisplayValuetableau + "\" \"" + y + "\" --csv " + " -f \"" + externalPath + "\"" + " --password \"" + "<password>" + "\" --timeout " + Settings.TimeOut);


                        }
                        else
                        {
                            this.Model.SelectedFormat = "PDF";
                            tabcmdExportString = "tabcmd export -t " + QuoteCommandArgument(DisplayValuetableau) + " " + QuoteCommandArgument(y) + " --pdf " + " -f " + QuoteCommandArgument(externalPath) + " --password " + QuoteCommandArgument(this.Model.ConnectionTwoModel.Password) + " --timeout " + Settings.TimeOut;

                            Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + DisplayValuetableau + "\" \"" + y + "\" --pdf " + " -f \"" + externalPath + "\"" + " --password \"" + "<password>" + "\" --timeout " + Settings.TimeOut);

                        }
                        // tabcmd output from both commands is appended to Log.log in the executing
                        // directory.
                        string logfilepath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");
                        // Login and export share one cmd /C line joined with "&". cmd runs the
                        // export even when the login fails, and both append their output to the
                        // log. TabCmdPath comes from the selected repository.
                        Selvivik.Data.TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + tabCMDLoginString + " >> \"" + logfilepath + "\" & " + tabcmdExportString + " >> \"" + logfilepath + "\" &  exit ", Selvivik.Data.TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");

                        // The exported file becomes the result. If tabcmd wrote no file,
                        // ReadAllBytes throws FileNotFoundException, and nothing in this method
                        // catches it.
                        PostRunModel.Data = System.IO.File.ReadAllBytes(externalPath);

                    }

                    else
                    {
                        // Rendered, non-DATA REST views and dashboards are fetched here as a
                        // document. DATA extraction happens in the Run Sources block further down.
                        if (this.Model.SelectedFormat.ToUpper().Trim() != "DATA" && this.Model.ModelType == BIModelType.Tableau_REST_VIEW || (this.Model.SelectedFormat.ToUpper().Trim() != "DATA" && this.Model.ModelType == BIModelType.Tableau_REST_Dashboard || this.Model.ModelType == BIModelType.Tableau_REST_Story))
                        {

                            // Saved filters apply only when GetFilters is on and FiltersData holds
                            // JSON. Each selected filter with a non-empty value adds "&name=value"
                            // to the URL, with the value taken as GetValues returns it.
                            if (this.Model.FiltersData != null && this.Model.FiltersData.Length > 0 && Settings.GetFilters)
                            {
                                var filterValueSet = Encoding.UTF8.GetString(this.Model.FiltersData);
                                var filters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterValueSet, new FilterValueConverter());
                                var appliedfilters = filters.Where(f => f.Selected).ToList();
                                if (appliedfilters.Count > 0)
                                {
                                    StringBuilder filterargument = new StringBuilder(url);
                                    foreach (TableauFilter filter in appliedfilters)
                                    {
                                        var value = filter.GetValues();
                                        if (!string.IsNullOrEmpty(value))
                                            filterargument.Append(string.Format("&{0}={1}", filter.Name, value));
                                    }
                                    url = filterargument.ToString();
                                }
                            }
                            // Each selected parameter with a non-empty current value adds
                            // "&Name=value", the value passed through Uri.EscapeDataString. For
                            // example, Region "North East" adds "&Region=North%20East".
                            if (this.Model.ParametersCollection != null)
                            {
                                StringBuilder parameterargument = new StringBuilder(url);
                                foreach (TableauParameter parameter in this.Model.ParametersCollection.Where(p => p.Selected).ToList())
                                {
                                    if (parameter.CurrentValue != null && !string.IsNullOrEmpty(parameter.CurrentValue.value.ToString()))
                                        parameterargument.Append(string.Format("&{0}={1}", parameter.Name, Uri.EscapeDataString(parameter.CurrentValue.value.ToString())));
                                }
                                url = parameterargument.ToString();
                            }

                            string reportFormat = string.Empty;
                            // The finished URL is fetched with Additional_cookie within
                            // Settings.TimeOut, and the returned bytes become Data.
                            PostRunModel.Data = TableauServiceContext.Instance.GetHTMLReportDocumentData(this.Model.ConnectionTwoModel, url, Settings.TimeOut, this.Model.ConnectionTwoModel.Additional_cookie, ref reportFormat, false);
                        }
                    }
                }
                // The LoginDuration calculation below uses this EndTime. The second stamp at the
                // end of the branch comes only after extraction and the CSV rebuild.
                PostRunModel.EndTime = DateTime.Now;

                //Run Sources
                if (this.Model.SelectedFormat.ToUpper().Trim() == "DATA")
                {
                    // Browser runs work on a clone of the second connection, so content-URL
                    // changes made here land on the clone rather than the shared connection.
                    BIModel sClone = (BIModel)this.Model.ConnectionTwoModel.Clone();
                    if (this.Model.ModelType == BIModelType.Tableau_REST_VIEW)
                    {
                        // REST view: the browser response fills both this model and each child
                        // worksheet model. Any exception is logged, and whatever was already
                        // stored is kept.
                        try
                        {
                            TableauDataService tableauDataService = new TableauDataService();
                            // Data is cleared first, so a failed extraction leaves null rather
                            // than bytes from the rendered fetch.
                            PostRunModel.Data = null;
                            sClone.tableau_content_url = this.Model.tableau_content_url;
                            var sData = GetSeleniumStepsForRun(sClone);
                            var response = null as object;
                            // The runner depends on SelectedBrowser: headless CefSharp, WPF
                            // CefSharp with the SeleniumBrowserTimeOut setting, the Edge control,
                            // or plain Selenium for anything else. The WPF and Edge runners first
                            // get the pool delegate and the PostMessage callback on PostRunModel.
                            // Headless and Edge runs get a name from plan id, test case id, model
                            // name and a new GUID.
                            if (sClone.SelectedBrowser == Browser.Headless)
                                response = tableauDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(sClone, sData, $"{Test_Plan.Id}_{this.Model.TestCaseId}_{this.Model.Name}" + Guid.NewGuid().ToString(), null);
                            else if (sClone.SelectedBrowser == Browser.CefSharp)
                            {
                                int timeout = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                                PostRunModel.BrowserPoolDelegate = BrowserPoolDelegate;
                                PostRunModel.PostCallBack = PostRunModel.PostMessage;
                                BrowserProperties prop = new BrowserProperties(Guid.NewGuid().ToString(), sClone.SelectedBrowser, timeout, this.Model.ConnectionTwoModel.Mapping);
                                response = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(sClone, prop, sData, string.Empty, false, PostRunModel.PostCallBack);
                            }
                            else if (sClone.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                PostRunModel.BrowserPoolDelegate = BrowserPoolDelegate;
                                PostRunModel.PostCallBack = PostRunModel.PostMessage;
                                response = tableauDataService.ExecuteUsing_EdgeBrowser(sClone, sData, string.Empty, $"{Test_Plan.Id}_{this.Model.TestCaseId}_{this.Model.Name}" + Guid.NewGuid().ToString(), false, PostRunModel.BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostRunModel.PostCallBack);
                            }
                            else
                                response = tableauDataService.ExecuteSeleniumSteps(sClone, sData, true, null);


                            // The response is read as a Dictionary<string, object>. If it is
                            // anything else, initVal is null, ContainsKey throws
                            // NullReferenceException, and the catch at the end logs it.
                            var initVal = response as Dictionary<string, object>;
                            // An Error entry replaces Message. A VerifyError entry appends a fixed
                            // line, then the detail, each followed by a line break, to both
                            // Message and PostRunModel.Error.
                            if (initVal.ContainsKey("Error"))
                                Message = initVal["Error"].ToString();

                            if (initVal.ContainsKey("VerifyError"))
                            {
                                Message += Environment.NewLine;
                                Message += "Unable to load Visualization";
                                PostRunModel.Error += "Unable to load Visualization";

                                Message += Environment.NewLine;
                                PostRunModel.Error += Environment.NewLine;
                                Message += initVal["VerifyError"].ToString();
                                PostRunModel.Error += initVal["VerifyError"].ToString();

                                Message += Environment.NewLine;
                                PostRunModel.Error += Environment.NewLine;
                            }
                            // responseData holds the per-sheet results. For Edge it is first
                            // parsed as JSON text and, if that fails, read as a key/value
                            // collection; other runners read only the collection. Any failure
                            // leaves filterValue empty, so no sheet receives data.
                            var filterValue = new Dictionary<string, dynamic>();
                            if (sClone.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                try
                                {
                                    filterValue = JsonConvert.DeserializeObject<Dictionary<string, object>>(initVal["responseData"].ToString());
                                }
                                catch
                                {
                                    try
                                    {
                                        var responseCollection = initVal["responseData"] as ICollection<KeyValuePair<string, object>>;
                                        filterValue = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                                    }
                                    catch
                                    { }
                                }
                            }
                            else
                            {
                                try
                                {
                                    var responseCollection = initVal["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    filterValue = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                                }
                                catch
                                { }
                            }
                            try
                            {
                                // A CompleteLog entry is written to the info log; errors while
                                // writing it are ignored.
                                if (filterValue.ContainsKey("CompleteLog"))
                                {
                                    var Value = filterValue["CompleteLog"];
                                    if (Value != null)
                                    {
                                        Logger4Net.Write(LogLevel.Info, Value);
                                    }
                                }
                            }
                            catch
                            { }
                            // Workbook_Parameters is a JSON list of TableauParameter and replaces
                            // PostRunModel.ParametersCollection.
                            if (filterValue.ContainsKey("Workbook_Parameters"))
                            {
                                var parameterValue = filterValue["Workbook_Parameters"];
                                if (parameterValue != null)
                                {
                                    var defaultParameter = JsonConvert.DeserializeObject<List<TableauParameter>>(parameterValue);
                                    PostRunModel.ParametersCollection = defaultParameter;
                                }
                            }
                            // The view's own bytes are stored under its URL-decoded name. A value
                            // that is not a byte array fails the cast, is ignored, and leaves Data
                            // null.
                            if (initVal.ContainsKey(HttpUtility.UrlDecode(Name)))
                            {
                                var value = initVal[HttpUtility.UrlDecode(this.Model.Name)];
                                if (value != null)
                                {
                                    try
                                    {
                                        PostRunModel.Data = (byte[])value;
                                    }
                                    catch (Exception e) { }
                                }
                            }

                            // Sheet results use keys of the form decoded child name, lowercased
                            // result set, then "_Data" or "_Error". For example, child
                            // "Sales%20Map" with result set Summary reads "Sales
                            // Map_summary_Data".
                            var data = new List<TableauFilter>();
                            foreach (UpgradeRunModel childModel in this.Children)
                            {
                                var res = childModel.Model.Data_ResultSet.ToString().ToLower();
                                if (filterValue.ContainsKey($"{HttpUtility.UrlDecode(childModel.Name)}_{res}_Data"))
                                {
                                    var singleValue = filterValue[$"{HttpUtility.UrlDecode(childModel.Name)}_{res}_Data"];
                                    try
                                    {
                                        // The value is serialized back to JSON. An empty array
                                        // becomes an empty string, so the child gets zero-length
                                        // Data instead of the text "[]".
                                        string dataStr = JsonConvert.SerializeObject(singleValue);
                                        if (dataStr.Trim() == "[]")
                                            dataStr = string.Empty;
                                        childModel.PostRunModel.Data = Encoding.UTF8.GetBytes(dataStr);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger4Net.Write(LogLevel.Error, "Error occured while reading data for pre-connection from response." + e.InnerException);
                                    }
                                }
                                // A non-empty error entry sets that child's Message and marks it
                                // Error, whether or not its data was found.
                                if (filterValue.ContainsKey($"{HttpUtility.UrlDecode(childModel.Name)}_{res}_Error"))
                                {
                                    var singleError = filterValue[$"{HttpUtility.UrlDecode(childModel.Name)}_{res}_Error"];
                                    if (!string.IsNullOrEmpty(singleError.ToString()))
                                    {
                                        childModel.Message = singleError.ToString();
                                        childModel.Status = EStatus.Error;
                                    }
                                }
                                // Worksheet filters are merged across children by Name. The first
                                // child to list a name wins, and later filters with the same name
                                // are skipped.
                                if (Settings.GetFilters && filterValue.ContainsKey($"{HttpUtility.UrlDecode(childModel.Name)}_Filters"))
                                {
                                    var value = filterValue[$"{HttpUtility.UrlDecode(childModel.Name)}_Filters"];
                                    if (value != null)
                                    {
                                        List<TableauFilter> appliedWorksheetfilters = JsonConvert.DeserializeObject<List<TableauFilter>>(value, new FilterValueConverter());
                                        foreach (var filter in appliedWorksheetfilters)
                                        {
                                            if (!(data.Count(f => f.Name == filter.Name) > 0))
                                            {
                                                data.Add(filter);
                                            }
                                        }
                                    }
                                }

                            }

                            if (data != null)
                            {
                                // The merged list goes to FiltersData. With no filters it is
                                // stored as an empty byte array rather than "[]".
                                var filterStr = JsonConvert.SerializeObject(data);
                                if (filterStr.Trim() == "[]")
                                    filterStr = string.Empty;
                                PostRunModel.FiltersData = Encoding.UTF8.GetBytes(filterStr);
                            }
                            // Each child gets its name copied onto its PostRunModel before
                            // ProcessReportData. This loop runs only after every child's data and
                            // errors have been set above.
                            foreach (UpgradeRunModel childModel in this.Children)
                            {

                                childModel.PostRunModel.Name = childModel.Name;
                                ProcessReportData(childModel.PostRunModel);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                    }
                    else if (this.Model.ModelType == BIModelType.Tableau_REST_Dashboard)
                    {
                        try
                        {
                            // Dashboard: the content URL is ReportPath minus its last segment,
                            // minus one more when three segments follow "/sheets/". For example,
                            // "x/sheets/A/B/C/D" becomes "x/sheets/A/B/C", the part after
                            // "/sheets/" is "A/B/C", and the result is "x/sheets/A/B". Without
                            // "/sheets/", IndexOf gives -1, so the part is read from index 7.
                            sClone.tableau_content_url = this.Model.ReportPath.Substring(0, this.Model.ReportPath.LastIndexOf('/'));
                            var i = sClone.tableau_content_url.IndexOf("/sheets/") + 8;
                            var category_name = sClone.tableau_content_url.Substring(i, sClone.tableau_content_url.Length - i);
                            if (category_name.Split('/').Length == 3)
                            {
                                sClone.tableau_content_url = sClone.tableau_content_url.Substring(0, sClone.tableau_content_url.LastIndexOf('/'));
                            }

                            int row_count = rowsCount;
                            // This is the query handed to the browser runners: model Parameters,
                            // then sheet (the URL-encoded last path segment), maxrows and
                            // :refresh. For example, "a=1", sheet "My Sheet", 500 rows and refresh
                            // on give "a=1&sheet=My+Sheet&maxrows=500&:refresh=yes". Empty
                            // Parameters make it start with "&".
                            var parameter = $"{this.Model.Parameters}&sheet={HttpUtility.UrlEncode(this.Model.ReportPath.Split('/').Last())}&maxrows={row_count}&:refresh={(this.Model.RefreshReportData ? "yes" : "no")}";
                            var tabledataService = new TableauDataService();
                            string pdf_filename = this.Model.ReportPath.Split('/').Last();
                            string url_constructed = tabledataService.ConstructDashboardUrl(sClone);
                            // Dashboard steps are built from TableauInitializationParameters on
                            // the constructed URL, carrying sheet name, row cap, result set,
                            // refresh flag, and CompareFilters as DownloadDefaultFilters.
                            TableauInitializationParameters param = new TableauInitializationParameters(url_constructed);
                            param.WorksheetName = SeleniumDriverPool.Modify_names(pdf_filename);
                            param.MaxRows = rowsCount;
                            param.DataSetType = this.Model.Data_ResultSet.ToString();
                            param.RefreshData = this.Model.RefreshReportData;
                            param.DownloadDefaultFilters = Settings.CompareFilters;
                            var sData = GetSeleniumStepsForRun(param);
                            var response = null as object;

                            // The runner choice matches the view path, except that the query is
                            // passed along and the Selenium fallback is GetSheetDataFromViz.
                            if (sClone.SelectedBrowser == Browser.Headless)
                                response = tabledataService.ExecuteUsing_Cefsharp_HeadlessBrowser(sClone, sData, $"{Test_Plan.Id}_{this.Model.TestCaseId}_{this.Model.Name}" + Guid.NewGuid().ToString(), null);
                            else if (sClone.SelectedBrowser == Browser.CefSharp)
                            {
                                int timeout = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                                PostRunModel.BrowserPoolDelegate = BrowserPoolDelegate;
                                PostRunModel.PostCallBack = PostRunModel.PostMessage;
                                BrowserProperties prop = new BrowserProperties(Guid.NewGuid().ToString(), sClone.SelectedBrowser, timeout, this.Model.ConnectionTwoModel.Mapping);
                                response = tabledataService.ExecuteUsing_Cefsharp_WPFBrowser(sClone, prop, sData, parameter, false, PostRunModel.PostCallBack);
                            }
                            else if(sClone.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                PostRunModel.BrowserPoolDelegate = BrowserPoolDelegate;
                                PostRunModel.PostCallBack = PostRunModel.PostMessage;
                                response = tabledataService.ExecuteUsing_EdgeBrowser(sClone, sData, parameter, $"{Test_Plan.Id}_{this.Model.TestCaseId}_{this.Model.Name}" + Guid.NewGuid().ToString(), false, PostRunModel.BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostRunModel.PostCallBack);
                            }
                            else
                                response = tabledataService.GetSheetDataFromViz(sClone, parameter, sData,true);

                            var initVal = response as Dictionary<string, object>;
                            if (initVal.ContainsKey("Error"))
                                Message = initVal["Error"].ToString();

                            if (initVal.ContainsKey("VerifyError"))
                            {

                                Message += Environment.NewLine;
                                Message += "Unable to load Visualization";
                                PostRunModel.Error += "Unable to load Visualization";

                                Message += Environment.NewLine;
                                PostRunModel.Error += Environment.NewLine;

                                Message += initVal["VerifyError"].ToString();
                                PostRunModel.Error += initVal["VerifyError"].ToString();

                                Message += Environment.NewLine;
                                PostRunModel.Error += Environment.NewLine;
                            }
                            var filterValue = new Dictionary<string, dynamic>();
                            if (sClone.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                try
                                {
                                    filterValue = JsonConvert.DeserializeObject<Dictionary<string, object>>(initVal["responseData"].ToString());
                                }
                                catch
                                {
                                    try
                                    {
                                        var responseCollection = initVal["responseData"] as ICollection<KeyValuePair<string, object>>;
                                        filterValue = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                                    }
                                    catch
                                    { }
                                }
                            }
                            else
                            {
                                // Unlike the view path, a non-Edge responseData that is missing or
                                // not a key/value collection throws here, and the outer catch ends
                                // the dashboard branch.
                                var responseCollection = initVal["responseData"] as ICollection<KeyValuePair<string, object>>;
                                filterValue = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                            }
                            try
                            {
                                if (filterValue.ContainsKey("CompleteLog"))
                                {
                                    var Value = filterValue["CompleteLog"];
                                    if (Value != null)
                                    {
                                        Logger4Net.Write(LogLevel.Info, Value);
                                    }
                                }
                            }
                            catch
                            { }
                            // Only this model's own sheet is read, under decoded Name and
                            // lowercased result set, and an empty JSON array is stored as zero
                            // bytes.
                            var res = this.Model.Data_ResultSet.ToString().ToLower();
                            if (filterValue.ContainsKey($"{HttpUtility.UrlDecode(Name)}_{res}_Data"))
                            {
                                var singleValue = filterValue[$"{HttpUtility.UrlDecode(Name)}_{res}_Data"];
                                try
                                {
                                    string dataStr = JsonConvert.SerializeObject(singleValue);
                                    if (dataStr.Trim() == "[]")
                                        dataStr = string.Empty;
                                    PostRunModel.Data = Encoding.UTF8.GetBytes(dataStr);
                                }
                                catch (Exception e)
                                {
                                    Logger4Net.Write(LogLevel.Error, "Error occured while reading data for pre-connection from response." + e.InnerException);
                                }
                            }

                            if (filterValue.ContainsKey("Workbook_Parameters"))
                            {
                                var parameterValue = filterValue["Workbook_Parameters"];
                                if (parameterValue != null)
                                {
                                    var defaultParameter = JsonConvert.DeserializeObject<List<TableauParameter>>(parameterValue);
                                    PostRunModel.ParametersCollection = defaultParameter;
                                }
                            }
                            // Marks and, when GetFilters is on, this sheet's filters are stored as
                            // the UTF-8 bytes of the returned values.
                            if (filterValue.ContainsKey("Marks"))
                            {
                                var marks = filterValue["Marks"];
                                if (marks != null)
                                {
                                    PostRunModel.MarksData = Encoding.UTF8.GetBytes(marks);
                                }
                            }

                            if (Settings.GetFilters && filterValue.ContainsKey($"{HttpUtility.UrlDecode(Name)}_Filters"))
                            {
                                var value = filterValue[$"{HttpUtility.UrlDecode(Name)}_Filters"];
                                if (value != null)
                                {
                                    PostRunModel.FiltersData = Encoding.UTF8.GetBytes(value);
                                }
                            }
                            // Duration removes the login time reported by the runner from the span
                            // StartTime to EndTime. A 40 s run with a 12 s login gives 28. If
                            // login is longer, the difference is taken the other way, so a 10 s
                            // run with a 12 s login gives 2. The result is rounded to two
                            // decimals.
                            if (initVal.ContainsKey("LoginDuration"))
                            {
                                var begin_duration = initVal["LoginDuration"];
                                // LoginDuration must be a boxed TimeSpan; anything else throws
                                // InvalidCastException, which the catch below logs.
                                TimeSpan login_duration = (TimeSpan)begin_duration;
                                TimeSpan run_duration = PostRunModel.EndTime - PostRunModel.StartTime;
                                if (run_duration > login_duration)
                                {
                                    PostRunModel.Duration = run_duration.Subtract(login_duration).TotalSeconds;
                                }
                                else
                                {
                                    PostRunModel.Duration = login_duration.Subtract(run_duration).TotalSeconds;
                                }
                                PostRunModel.Duration = Math.Round(PostRunModel.Duration,2);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                    }

                    // In DATA runs, non-empty Data from any model type except REST view is rebuilt
                    // as CSV. The bytes are written to a TEMP file, read back, parsed into a table
                    // capped at rowsCount, and written out again with every header and field
                    // quoted. On an error the bytes stay as they were and the exception is logged.
                    if (this.Model.ModelType != BIModelType.Tableau_REST_VIEW && PostRunModel.Data != null && PostRunModel.Data.Length > 0)
                    {

                        string extFolder = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                        string publishFileName = Path.Combine(extFolder, Guid.NewGuid() + ".csv");
                        if (!File.Exists(publishFileName))
                        {
                            if (!Directory.Exists(extFolder))
                                Directory.CreateDirectory(extFolder);
                            try
                            {
                                using (FileStream wfs = new FileStream(publishFileName, FileMode.Create, FileAccess.Write))
                                {
                                    wfs.Write(PostRunModel.Data, 0, PostRunModel.Data.Length);
                                    wfs.Close();
                                }
                                PostRunModel.Data = File.ReadAllBytes(publishFileName);
                                // The bytes are parsed as CSV into a DataTable, with rowsCount
                                // passed as the row limit.
                                var dtable = ByteDataHelper.ReadToDataTable(PostRunModel.Data, rowsCount, true, false,".csv");

                                StringBuilder str = new StringBuilder("");

                                // Each header is wrapped in quotes with inner quotes doubled, so
                                // Size "L" becomes "Size ""L""".
                                var headerValues = dtable.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");

                                // replaceComma starts true, but TryParse sets it false when the
                                // setting does not parse. When on, a header a,b becomes "a_b".
                                // Field values keep their commas inside their quotes.
                                bool replaceComma = true;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replaceComma);

                                if (replaceComma)
                                {
                                    headerValues = headerValues.Select(r => r.Replace(',', '_'));
                                }

                                // The header count equals the column count, so a table with no
                                // columns yields empty Data.
                                if (headerValues.Count() > 0)
                                {
                                    str.AppendLine(string.Join(",", headerValues));
                                    int count = 0;
                                    // Rows are written until rowsCount rows are out. Because the
                                    // limit is checked after each append, a rowsCount of 0 still
                                    // writes one row.
                                    foreach (DataRow dr in dtable.Rows)
                                    {
                                        var fields = dr.ItemArray.Select(field =>
                                          "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                        str.AppendLine(string.Join(",", fields));
                                        count++;
                                        if (count >= rowsCount)
                                            break;
                                    }
                                }

                                // The rebuilt CSV text replaces Data as UTF-8 bytes.
                                PostRunModel.Data = Encoding.UTF8.GetBytes(str.ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                }

                // EndTime now includes browser extraction and the CSV rebuild; Duration was
                // already computed from the earlier stamp.
                PostRunModel.EndTime = DateTime.Now;
            }

            // DATA runs are judged first. A REST view takes its status from its children, and
            // every other DATA run passes exactly when Data is not null.
            if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
            {
                if (this.Model.ModelType == BIModelType.Tableau_REST_VIEW && this.Model.SelectedFormat.Equals("Data",StringComparison.InvariantCultureIgnoreCase))
                {
                    // The status starts as Pass and stays Pass when there are no children.
                    PostRunModel.Status = EStatus.Pass;
                    var status = EStatus.Pass;
                    // All children passing gives Pass. Otherwise any Error beats Fail, and Fail
                    // beats Warning: Pass, Fail, Warning gives Fail, and Pass, Error, Fail gives
                    // Error. Children in other states, such as Running, with no Error, Fail or
                    // Warning among them, leave the parent at Pass.
                    if (Children.Count > 0)
                    {
                        var totalPass = Children.Where(s => s.PostRunModel.Status == EStatus.Pass).Count();
                        var totalError = Children.Where(s => s.PostRunModel.Status == EStatus.Error).Count();
                        var totalFail = Children.Where(s => s.PostRunModel.Status == EStatus.Fail).Count();
                        var totalWarning = Children.Where(s => s.PostRunModel.Status == EStatus.Warning).Count();

                        if (Children.Count == totalPass)
                        {
                            PostRunModel.Status = EStatus.Pass;
                        }
                        else
                        {
                            if (totalError == 0 && totalFail > 0)
                                status = EStatus.Fail;
                            else if (totalError > 0)
                                status = EStatus.Error;
                            else if (totalError == 0 && totalFail == 0 && totalWarning > 0)
                                status = EStatus.Warning;
                            PostRunModel.Status = status;
                        }

                        // Each child's error text is appended, in child order, to both the
                        // parent's PostRunModel.Error and Message.
                        foreach (UpgradeRunModel childModel in Children)
                        {
                            PostRunModel.Error += childModel.PostRunModel.Error;
                            Message += childModel.PostRunModel.Error;
                        }

                    }
                }
                else
                {
                    // CreateRunSettings runs through the UI dispatcher with a null argument before
                    // the Data check.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                   {

                       CreateRunSettings(null);
                   });

                    // Only null counts as failure here. An empty byte array passes, and the
                    // empty-data handling at the end does not reach it.
                    if (PostRunModel.Data != null)
                    {
                        PostRunModel.Status = EStatus.Pass;
                    }
                    else
                    {
                        PostRunModel.Status = EStatus.Error;
                        PostRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
                    }
                }


            }
            else if (PostRunModel.Data == null)
            {
                // A non-DATA run with no bytes is Error, with the message stored under code
                // 0xBIV229.
                PostRunModel.Status = EStatus.Error;
                PostRunModel.Error = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString();
            }
            // Status is set to Found before the bytes are inspected. The checks below lower it to
            // NotFound, Fail or Error when the content is not a usable report.
            this.Status = EStatus.Found;
            if (PostRunModel.Data != null)
            {
                if (!this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // The bytes are decoded as UTF-8 only to inspect their start. The two Excel
                    // formats skip this inspection and pass.
                    using (var sr = new StreamReader(new MemoryStream(PostRunModel.Data), Encoding.UTF8))
                    {
                        string val = sr.ReadToEnd();
                        if (!this.Model.SelectedFormat.ToUpper().Equals("EXCEL2003") && !this.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            // A result starting with a DOCTYPE or a taskResponse element, or HTML
                            // under BI Publisher, means a page came back instead of a report. The
                            // result becomes NotFound, with a note on both Message and Error.
                            // EnableHtmlWrite sends the page to the warning log.
                            if ((val.Trim().StartsWith("<!DOCTYPE") || val.Trim().StartsWith("<taskResponse")) || (this.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER && Entities.CheckHtml.ContainsHTML(val.ToString().Trim())))
                            {
                                bool writeHTMLLog = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out writeHTMLLog);
                                if (writeHTMLLog)
                                    Logger4Net.Write(LogLevel.Warn, val.ToString());
                                Status = EStatus.NotFound;
                                PostRunModel.Status = EStatus.NotFound;

                                Message += "Html file retrieved while loading";
                                PostRunModel.Error += "Html file retrieved while loading";

                                PostRunModel.Error += Environment.NewLine;
                                Message += Environment.NewLine;

                            }
                            else if (val.Trim().StartsWith("%PDF"))
                            {
                                // PDF content is reduced to its text. When extraction yields
                                // nothing, the decoded raw bytes are checked instead, and
                                // CheckPDFErrors decides between Fail, with the message under code
                                // 0xBIV374, and Pass.
                                var result = PDFText.GetTextFromPDF(PostRunModel.Data);

                                if (string.IsNullOrEmpty(result))
                                {
                                    result = val;
                                }
                                if (Entities.CheckHtml.CheckPDFErrors(result))
                                {
                                    PostRunModel.Status = EStatus.Fail;
                                    Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                                    Status = EStatus.Fail;
                                }
                                else
                                {
                                    PostRunModel.Status = EStatus.Pass;
                                }
                            }
                            else if (this.Model.SelectedFormat.ToUpper() == "PDF")
                            {
                                // WriteHTML to a Log File
                                bool writeHTMLLog = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out writeHTMLLog);
                                if (writeHTMLLog)
                                    Logger4Net.Write(LogLevel.Warn, val.ToString());
                                // PDF was requested but the bytes neither start with %PDF nor
                                // match the page checks above, so the result is handled like a
                                // retrieved page. Other formats fall through with the status
                                // unchanged.
                                Status = EStatus.NotFound;
                                PostRunModel.Status = EStatus.NotFound;

                                Message += "Html file retrieved while loading";
                                PostRunModel.Error += "Html file retrieved while loading";

                                PostRunModel.Error += Environment.NewLine;
                                Message += Environment.NewLine;
                            }
                        }
                        else
                        {
                            PostRunModel.Status = EStatus.Pass;
                        }
                    }

                }
                else if (PostRunModel.Data != null)
                {
                    // Any DATA run with non-null bytes, even zero-length, ends here as Pass and
                    // returns. This replaces a status taken from the children above.
                    PostRunModel.Status = EStatus.Pass;
                    return;
                }
            }
            else if(!this.Model.SelectedFormat.ToUpper().Equals("DATA"))
            {
                // A non-DATA run with no bytes also marks this row Error.
                Status = EStatus.Error;
                PostRunModel.Status = EStatus.Error;
                return;
            } else if (this.Model.ModelType != BIModelType.Tableau_REST_VIEW)
            {
                // A DATA run with no bytes outside REST views lands here. If the Error text is not
                // already the 0xBIV229 message, EmptyDataAsWarning chooses Warning or Error and
                // Message records the empty result; otherwise it is plain Error. A REST view with
                // no bytes keeps the status taken from its children.
                if (!PostRunModel.Error.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                {
                    bool isWarning = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                    if (isWarning)
                    {
                        Status = EStatus.Warning;
                        PostRunModel.Status = EStatus.Warning;
                        Message +=$"Empty Data returned for PreRunConnection: {this.Model.Name} ";
                        return;
                    }
                    Status = EStatus.Error;
                    PostRunModel.Status = EStatus.Error;
                    Message += $"Empty Data returned for PreRunConnection: {this.Model.Name} ";
                    return;
                }
                Status = EStatus.Error;
                PostRunModel.Status = EStatus.Error;
            }
        }

        // Quotes a value as a single program argument and caret-escapes it for the cmd.exe command line.
        private static string QuoteCommandArgument(string value)
        {
            // The first pass follows the Windows argument-splitting rule. Backslashes stay literal
            // unless they come before a quote or the closing quote, where they are doubled, and
            // each quote gets one extra backslash. So a"b becomes "a\"b", and dir\ becomes
            // "dir\\".
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            // Null is treated as empty, giving the argument "" (two quotes), which the second pass
            // turns into ^"^".
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);
                quoted.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled, so the closing quote still ends the argument.
            quoted.Append('\\', backslashes * 2).Append('"');

            // The second pass puts cmd's caret escape before each of ( ) % ! ^ " < > & |,
            // including the quotes added above. So "a&b" becomes ^"a^&b^".
            var escaped = new StringBuilder();
            foreach (char ch in quoted.ToString())
            {
                if ("()%!^\"<>&|".IndexOf(ch) >= 0)
                    escaped.Append('^');
                escaped.Append(ch);
            }
            return escaped.ToString();
        }
    }
}
