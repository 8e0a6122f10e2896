/*
 * Turns the saved source or target report settings in DataCompare_Model, together with shared
 * config flags, into an ordered table of browser script steps. Each step is a row of command,
 * script and a message or expected value. The order is fixed: viz launch, optional default
 * parameter and filter capture, parameters and filters inside a layout pause, selected marks, then
 * the data download and its result reads. A separate helper rebuilds a cookie container so that
 * cookie names on the SkipDuplicateCookie list are kept only once.
 */
#nullable disable

using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.DataCompare;
using System.Data;
using System.Data.SqlClient;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.Common;
using Selvivik.Data;
using System.Data.OleDb;
using System.Windows.Threading;
using Selvivik.ArchitectedInterfaces;
using Telerik.Windows.Data;
using System.Timers;
using Newtonsoft.Json;
using System.Web;
using Telerik.Windows.Controls.Charting;
using BusinessObjects.DSWS.Session;
using ICSharpCode.AvalonEdit;
using System.Net;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using Microsoft.CSharp.RuntimeBinder;


namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Any reportType other than "SOURCE_REPORT" selects the target fields, so the source and
        /// target runs share one code path. The steps are only collected here; the runner is
        /// expected to execute rows in table order, because later rows depend on window flags set
        /// by earlier ones.
        /// </summary>
        private DataTable GetSeleniumStepsForRun(BIModel model, string reportType, string action, string sheetParams)
        {
            // Clone copies only the columns of Selenium_Scripts, not its rows, so every
            // three-value Rows.Add below must match that layout.
            DataTable dt = model.Selenium_Scripts.Clone();
            // Only the last path segment is used as the worksheet name, e.g. "Sales/Overview"
            // gives "Overview".
            string workSheetName = reportType == "SOURCE_REPORT" ? DataCompare_Model.Source_Path.Split('/').Last() : DataCompare_Model.Target_Path.Split('/').Last();
            List<TableauParameter> reportParameters = reportType == "SOURCE_REPORT" ? this.DataCompare_Model.SourceParametersCollection : this.DataCompare_Model.TargetParametersCollection;
            byte[] filterStates = reportType == "SOURCE_REPORT" ? this.DataCompare_Model.SourceFiltersData : this.DataCompare_Model.TargetFiltersData;
            byte[] marksStates = reportType == "SOURCE_REPORT" ? this.DataCompare_Model.SourceMarksData : this.DataCompare_Model.TargetMarksData;
            string workbookCUID = reportType == "SOURCE_REPORT" ? DataCompare_Model.Source_SAP_REPORT_CUID : DataCompare_Model.Target_SAP_REPORT_CUID;
            string reportParametersValue = reportType == "SOURCE_REPORT" ? DataCompare_Model.Source_Parameters : DataCompare_Model.Target_Parameters;
            bool refreshData = reportType == "SOURCE_REPORT" ? DataCompare_Model.RefreshSourceReportData : DataCompare_Model.RefreshTargetReportData;

            int sapWorkbookCUID;
            // A DisplayRowsCount of zero or less falls back to the MaxRowsCount setting; if that
            // does not parse, TryParse leaves maxRows at 0.
            int maxRows = Settings.DisplayRowsCount;
            if (maxRows <= 0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);

            bool replacecharacters = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replacecharacters);

            // Turns percent-encoded "/" and "\" back into the real characters; this runs after the
            // path split, so they stay inside the name.
            if (replacecharacters)
            {
                workSheetName = workSheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }
            workSheetName = SeleniumDriverPool.Modify_names(workSheetName);
            TableauDataService dataService = new TableauDataService();
            TableauJSApiManager js_Manager = new TableauJSApiManager();
            // Leading '&' characters are stripped from sheetParams before appending, e.g. "&a=1"
            // is appended as "a=1".
            string WorkbookURL = $"{dataService.ConstructDashboardUrl(model)}{sheetParams.TrimStart('&')}";
            TableauInitializationParameters initializationParameters = new TableauInitializationParameters(WorkbookURL);
            initializationParameters.WorksheetName = SeleniumDriverPool.Modify_names(workSheetName);
            initializationParameters.MaxRows = maxRows;
            initializationParameters.DataSetType = DataCompare_Model.Data_ResultSet.ToString();
            initializationParameters.RefreshData = refreshData;

            var data = TableauTemplateService.GetVizLaunch_Steps(initializationParameters);
            js_Manager.AddApiParameters(new ApiParameters { DashboardPath = WorkbookURL }, data.ToArray(), true);
            // Launch steps are copied row by row through ItemArray, which relies on js_Manager's
            // table having the same column order as dt.
            foreach (var row in js_Manager.dataTable.Select())
                dt.Rows.Add(row.ItemArray);

            // A CUID that is not an integer is sent to the scripts as "0", e.g. "AB12" becomes "0"
            // while "42" is kept.
            bool isNumericCUID = int.TryParse(workbookCUID, out sapWorkbookCUID);
            workbookCUID = isNumericCUID ? workbookCUID : "0";

            // Default parameter and filter capture is added only when no action is given, and each
            // part is also switched by its own config flag.
            if (string.IsNullOrEmpty(action))
            {
                bool includeParameters = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["DCTPGetDefaultParameters"].ToString(), out includeParameters);

                bool includeFilters = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["DCTPGetDefaultFilters"].ToString(), out includeFilters);

                if (includeParameters)
                {
                    // Each capture script is followed by a runScriptAndWait that polls a window
                    // flag until it equals the third column, "true".
                    dt.Rows.Add("runScript", " window.Get_WorkbookParameters()", string.Empty);
                    dt.Rows.Add("runScriptAndWait", $"return window.parametersCaptured;", "true");
                }

                if (includeFilters)
                {
                    dt.Rows.Add("runScript", $" window.Viz_GetFilters('{System.Web.HttpUtility.JavaScriptStringEncode(workSheetName)}','{workbookCUID}');", "Downloading Filters for Worksheet.");
                    dt.Rows.Add("runScriptAndWait", $"return window.FiltersCaptured;", "true");
                }
            }

            // Layout updates stay paused across all parameter and filter changes and are resumed
            // once after the last filter.
            dt.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);


            if (reportParameters != null && reportParameters.Count > 0)
            {
                // Only parameters that are selected and not system parameters are applied, in
                // Order_Number order.
                List<TableauParameter> tableauParameters = reportParameters.Where(p => p.Selected && !p.IsSystemParam).ToList();
                if (tableauParameters.Count > 0)
                {
                    foreach (TableauParameter p in tableauParameters.OrderBy(p => p.Order_Number))
                    {
                        // The flag is reset before each parameter so the wait row reacts to this
                        // change and not to an earlier one.
                        dt.Rows.Add("runScript", $"window.ParametersChanged=false;", string.Empty);
                        dt.Rows.Add("runScript", $"window.ChangeParameterValues('{System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(p))}');", "Applying Parameter : " + p.Name);
                        dt.Rows.Add("runScriptAndWait", $"return window.ParametersChanged;", string.Empty);
                    }
                }
            }

            

            // Saved filter state is UTF-8 JSON; an empty or null array adds no filter steps.
            if (filterStates != null && filterStates.Length > 0)
            {
                string filtersJSONString = System.Text.Encoding.UTF8.GetString(filterStates);

                var processData = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filtersJSONString, new Selvivik.CommonControls.Converter.FilterValueConverter());

                // Both the filters and, inside each one, the filter values are narrowed to the
                // selected items, so the serialized filter carries only chosen values.
                List<TableauFilter> filters = processData.Where(f => f.Selected).ToList();

                foreach (TableauFilter f in filters)
                    f.FilterValues = new ObservableCollection<IFilterValue>(f.FilterValues.Where(f => f.Selected).ToList());

                if (filters.Count > 0)
                {
                    string _operation = "REPLACE";
                    foreach (TableauFilter f in filters.OrderBy(p => p.Order_Number))
                    {
                        // The message is cleared before the filter is serialized, so the script
                        // receives it empty.
                        f.StatusMessage = string.Empty;
                        dt.Rows.Add("runScript", $"window.FiltersApplied = false;", string.Empty);
                        // JavaScriptStringEncode escapes quotes and backslashes, so names or JSON
                        // holding a single quote do not break the quoted script arguments.
                        dt.Rows.Add("runScript", $"window.Viz_ApplyFilters('{System.Web.HttpUtility.JavaScriptStringEncode(workSheetName)}','{workbookCUID}','{System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(f))}','{_operation}');", "Applying Filter : " + f.Name);
                        dt.Rows.Add("runScriptAndWait", $"return window.FiltersApplied;", "true");
                    }
                }
            }
            dt.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);

            // Marks get their own pause and resume, added only when at least one selected mark
            // exists.
            if (marksStates != null && marksStates.Length > 0)
            {

                string marksJSONString = System.Text.Encoding.UTF8.GetString(marksStates);

                List<TableauMark> marks = JsonConvert.DeserializeObject<List<TableauMark>>(marksJSONString, new Selvivik.CommonControls.Converter.MarkValueConverter());

                marks = marks.Where(m => m.Selected).ToList();
                if (marks.Count > 0)
                {
                    dt.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                    string operation = "REPLACE";
                    foreach (var p in marks.OrderBy(p => p.Order_Number))
                    {
                        dt.Rows.Add("runScript", $"window.MarksApplied = false;", string.Empty);
                        dt.Rows.Add("runScript", $"window.Viz_ApplyMarks('{System.Web.HttpUtility.JavaScriptStringEncode(workSheetName)}','{workbookCUID}','{System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(p))}','{operation}');", "Selecting mark : " + p.Name);
                        dt.Rows.Add("runScriptAndWait", $"return window.MarksApplied;", "true");
                        // The first mark replaces the selection and the rest add to it, e.g. three
                        // marks run as REPLACE, ADD, ADD.
                        operation = "ADD";
                    }
                    dt.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
                }
            }

            // The result type defaults to Data_ResultSet in lower case; "fulldata" in the
            // parameter string is tested first and wins over "summarydata", and both tests are
            // case-sensitive.
            string resultDataType = this.DataCompare_Model.Data_ResultSet.ToString().ToLower();
            if (reportParametersValue.Contains("fulldata"))
            {
                resultDataType = ResultDataType.ProcessedData.ToString().ToLower();
            }
            else if (reportParametersValue.Contains("summarydata"))
            {
                resultDataType = ResultDataType.SummaryData.ToString().ToLower();
            }

            // The download asks for at most maxRows rows and leaves includeAllColumns off.
            TableauDataOptions tableauDataOptions = new TableauDataOptions() { maxRows = maxRows };
            tableauDataOptions.includeAllColumns = false;
            dt.Rows.Add("runScript", $"window.Viz_GetWorkSheetData('{System.Web.HttpUtility.JavaScriptStringEncode(workSheetName)}','{workbookCUID}','{resultDataType}','{JsonConvert.SerializeObject(tableauDataOptions)}');", "Downloading data for Worksheet.");

            // The log and response reads come only after dataLoaded is true, so they read the
            // finished download.
            dt.Rows.Add("runScriptAndWait", $"return window.dataLoaded;", "true");
            dt.Rows.Add("runScript", $"return window.GetCompleteLog();", string.Empty);
            // Unlike the log row, this row's third column holds "responseData" instead of a
            // message.
            dt.Rows.Add("runScript", $"return window.responseData;", "responseData");

            return dt;
        }

        #region MailSettings
        /// <summary>
        /// Returns a new empty container when Addcookie is null, and the original container itself
        /// when the check is disabled or no cookie was copied.
        /// </summary>
        private System.Net.CookieContainer DuplicateCookieChecker(System.Net.CookieContainer Addcookie, BIModel userdata)
        {
            bool includeWebServiceCookieDuplicateCheck = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out includeWebServiceCookieDuplicateCheck);
            // The skip list is kept as one upper-cased string, so later name tests are substring
            // matches, e.g. a cookie named "ID" counts as listed when the setting is "SESSIONID".
            string cookieList = System.Convert.ToString((ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"]).ToString().ToUpper().Trim());
            System.Net.CookieContainer Dcookie = new System.Net.CookieContainer();
            if (Addcookie != null)
            {
                if (includeWebServiceCookieDuplicateCheck)
                {

                    Logger4Net.Write(LogLevel.Warn, "Duplicate Cookies may exist while using webserver");
                    Logger4Net.Write(LogLevel.Warn, "Attempting to relogin by removing duplicate Cookies in webserver");
                    bool isCookiesFound = false;
                    // Reads the container's non-public m_domainTable field by reflection; each
                    // entry is expected to expose a Values property holding CookieCollection
                    // objects.
                    Hashtable domains = (Hashtable)Addcookie.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField, null, Addcookie, new object[] { });
                    List<Uri> Urllist = new List<Uri>();
                    List<string> cookiesList = new List<string>();
                    foreach (object pathList in domains.Keys)
                    {
                        object pathValues = domains[pathList];
                        ICollection cValues = (ICollection)pathValues.GetType().GetProperty("Values").GetGetMethod().Invoke(pathValues, null);
                        foreach (CookieCollection list in cValues)
                        {
                            foreach (Cookie cookie in list)
                            {
                                // Names not on the skip list are copied every time they occur,
                                // across all domains and paths.
                                if (!cookieList.ToUpper().Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    Dcookie.Add(cookie);
                                    cookiesList.Add(cookie.Name.ToUpper());
                                    isCookiesFound = true;
                                }
                                else
                                {
                                    // A listed name is copied only on its first occurrence, and
                                    // later cookies with the same upper-cased name are dropped.
                                    if (!cookiesList.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        Dcookie.Add(cookie);
                                        cookiesList.Add(cookie.Name.ToUpper());
                                        isCookiesFound = true;
                                    }
                                }

                            }
                        }
                    }
                    // With nothing copied, the original container is returned instead of the empty
                    // one.
                    if (!isCookiesFound)
                    {
                        Dcookie = Addcookie;
                    }
                }
                else
                {
                    Dcookie = Addcookie;
                }
            }
            return Dcookie;
    }
        #endregion MailSettings
    }
}
