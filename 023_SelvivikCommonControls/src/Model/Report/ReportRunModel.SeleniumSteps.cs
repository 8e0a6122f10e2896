/*
 * Builds the ordered list of browser-automation commands for one report run as a DataTable whose
 * rows hold a command name, a script and a value. The method reads shared state from Model,
 * Settings, Properties.WorksheetsList and SheetsModelRunCollection. It first fixes the row limit
 * and default worksheet selection, then builds the dashboard URL and the launch steps. Separate
 * step tables are filled for parameters, filters, marks, data download and filter capture. These
 * are merged in a fixed sequence and finished with completion, posting and image-capture steps.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// A view model for running a report.
    /// </summary>
    /// <seealso cref="Selvivik.Entities.SelvivikViewModelBase" />
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Gets the selenium steps for run.
        /// </summary>
        /// <param name="model">The dataTable model.</param>
        /// <returns>a datatable containing all the selenium steps</returns>
        internal DataTable GetSeleniumStepsForRun(BIModel model)
        {
            // A positive compare limit from the model's settings wins. Otherwise the configured
            // MaxRowsCount is used, and if that text does not parse, TryParse leaves rowsCount at
            // 0.
            int rowsCount = Model.Settings.CompareRowsCount;
            if (rowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsCount);
            }
            // The worksheet list must be loaded before the selection defaults below can inspect
            // it.
            LoadWorksheetList();
            if (Properties.WorksheetsList.Count() > 0)
            {
                bool anyWorksheetSelected = Properties.WorksheetsList.Where(w => w.Selected).Count() > 0;
                // Defaults apply only when nothing is selected. With GlobalFilters on, only the
                // first worksheet is selected; otherwise every worksheet is selected.
                if (!anyWorksheetSelected)
                {
                    Properties.WorksheetsList.ToList().ForEach(w => w.Selected = false);
                    if (Settings.GlobalFilters)
                    {
                        Properties.WorksheetsList[0].Selected = true;
                    }
                    else
                    {
                        Properties.WorksheetsList.ToList().ForEach(w => w.Selected = true);
                    }
                }
            }
            // Eight is the length of "/sheets/", so _index points just past it. For
            // ".../sheets/A/B/C" the remainder is "A/B/C".
            int _index = (model.tableau_content_url.IndexOf("/sheets/")) + 8;
            string _content_url = model.tableau_content_url.Substring(_index, model.tableau_content_url.Length - _index);

            // A three-segment remainder such as "A/B/C" loses its last segment, leaving
            // ".../sheets/A/B".
            if (_content_url.Split('/').Length == 3)
            {// This is a WEBPAGE not a Worksheet
                model.tableau_content_url = model.tableau_content_url.Substring(0, model.tableau_content_url.LastIndexOf('/'));
            }
            // The query string carries the model parameters, the last URL segment as sheetName,
            // the row limit and yes/no for refresh. If Model.Parameters is empty the string starts
            // with '&', which TrimStart removes before it is appended to the dashboard URL.
            string pars = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}",
                 Model.Parameters,
                 Model.tableau_content_url.Split('/').Last(),
                 rowsCount,
                 Model.RefreshReportData ? "yes" : "no");
            TableauDataService service = new TableauDataService();
            TableauJSApiManager apiManager = new TableauJSApiManager();
            string url = service.ConstructDashboardUrl(model) + pars.TrimStart('&');


            TableauInitializationParameters parameters = new TableauInitializationParameters(url);
            parameters.WorksheetName = SeleniumDriverPool.Modify_names(Properties.WorksheetsList);
            parameters.DataSetType = Model.Data_ResultSet.ToString();
            parameters.RefreshData = this.Model.RefreshReportData;
            parameters.DownloadDefaultFilters = Settings.CompareFilters;
            Logger4Net.Write(LogLevel.Debug, $"{this.Model.Name} : {url} {Environment.NewLine} {JsonConvert.SerializeObject(parameters)}");
            // The launch steps go to the API manager together with the URL. Its resulting rows are
            // copied into the main table, so they run before everything added later.
            List<DataRow> vizLaunch_Steps = service.GetVizLaunch_Steps(parameters);
            var selenium_datatable = service.SeleniumCommandsSchemaStructure;

            apiManager.AddApiParameters(new ApiParameters(url), vizLaunch_Steps.ToArray(),true);
            foreach (DataRow row in apiManager.dataTable.Select())
            {
                selenium_datatable.Rows.Add(row.ItemArray);
            }
            if (parameters.DownloadDefaultFilters)
            {
                // When default filters are downloaded, execution waits until the page reports
                // FiltersCaptured as true.
                selenium_datatable.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersCaptured;", "true" });
            }
            var auth_step = service.SeleniumCommandsSchemaStructure;
            // DataTable.Clone copies only the column structure, so each step table starts with the
            // same schema and no rows.
            var open_filters = auth_step.Clone();
            var get_parameters_steps = auth_step.Clone();
            var filters_steps = auth_step.Clone();
            var marks_steps = auth_step.Clone();
            var parameters_steps = auth_step.Clone();
            var start_data_steps = auth_step.Clone();
            if (this.Model.ParametersCollection != null && this.Model.ParametersCollection.Count > 0)
            {
                // Only selected, non-system parameters are applied, in Order_Number order. Each
                // one becomes a change call with its JSON escaped for the single-quoted script
                // argument, followed by a wait on ParametersChanged.
                List<TableauParameter> paramsC = this.Model.ParametersCollection.Where(p => p.Selected && !p.IsSystemParam).ToList();
                if (paramsC.Count > 0)
                {
                    foreach (TableauParameter item in paramsC.OrderBy(p => p.Order_Number))
                    {
                        parameters_steps.Rows.Add(new object[] { "runScript", "window.ChangeParameterValues('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(item)) + "');", $"Applying Parameter : {item.Name}" });
                        parameters_steps.Rows.Add(new object[] { "runScriptAndWait", "return window.ParametersChanged;", string.Empty });
                    }
                }
            }
            if (Settings.GetParameters)
            {
                // Reading workbook parameters is a call followed by a wait until
                // parametersCaptured is truthy.
                get_parameters_steps.Rows.Add(new object[] { "runScript", "window.Get_WorkbookParameters();", string.Empty });
                get_parameters_steps.Rows.Add(new object[] { "runScriptAndWait", "return window.parametersCaptured;", string.Empty });
            }
            TableauDataOptions options = new TableauDataOptions()
            {
                maxRows = this.Settings.CompareRowsCount,
            };
            options.includeAllColumns = false;
            // One download call is emitted per distinct result data type. For example, two sheets
            // of one type and one sheet of another give two rows, each naming only the sheets of
            // its own type. The call passes 0, the lowercased type name and the options JSON.
            List<ResultDataType> dataTypes = this.SheetsModelRunCollection.Select(s => s.Model.Data_ResultSet).Distinct().ToList();
            foreach (ResultDataType mode in dataTypes)
            {
                string worksheetNames_Joined = string.Empty;
                var sheetsToFetchData = SheetsModelRunCollection.Where(s => s.Model.Data_ResultSet == mode).Select(s => s.Model.Name).ToList();
                worksheetNames_Joined = SeleniumDriverPool.Modify_names(sheetsToFetchData);
                if (options != null)
                {
                    start_data_steps.Rows.Add(new object[] { "runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetNames_Joined) + "','" + 0 + "','" + mode.ToString().ToLower() + "','" + JsonConvert.SerializeObject(options) + "');", "Downloading data for Worksheet." });
                }
                else
                {
                    start_data_steps.Rows.Add(new object[] { "runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetNames_Joined) + "','" + 0 + "','" + mode.ToString().ToLower() + "','');", "Downloading data for Worksheet." });
                }
            }
            // Filters are applied across all selected worksheets at once, so their names are
            // joined with commas.
            string joined_worksheetNames = string.Join(",", this.Model.Properties.WorksheetsList.Where(w => w.Selected).Select(r => r.Name).ToList());
            if (this.Model.FiltersData != null && this.Model.FiltersData.Length > 0)
            {
                string filters_string = Encoding.UTF8.GetString(this.Model.FiltersData);
                // FiltersData holds UTF-8 JSON that is read through FilterValueConverter.
                ObservableCollection<TableauFilter> filters_ = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters_string, new FilterValueConverter());
                var _filters = filters_.Where(f => f.Selected).ToList();
                foreach (var filter in _filters)
                {
                    // Each kept filter is trimmed to its selected values, so only those values are
                    // serialized into the script.
                    filter.FilterValues = new ObservableCollection<IFilterValue>(filter.FilterValues.Where(f => f.Selected).ToList());
                }
                if (_filters.Count > 0)
                {
                    var operation = "REPLACE";
                    foreach (TableauFilter item in _filters.OrderBy(p => p.Order_Number))
                    {
                        // The status message is cleared before serialization so it is not sent
                        // with the filter.
                        item.StatusMessage = string.Empty;
                        // Every filter uses REPLACE. Each filter then gets a wait on
                        // FiltersApplied and a read of ErrorMessage, stored under the worksheet
                        // names plus "_FilterErrorLog".
                        filters_steps.Rows.Add(new object[] { "runScript", "window.Viz_ApplyFilters_ALL('" + System.Web.HttpUtility.JavaScriptStringEncode(joined_worksheetNames) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(Newtonsoft.Json.JsonConvert.SerializeObject(item)) + "','" + operation + "');", $"Applying Filter : {item.Name}" });
                        filters_steps.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersApplied;", string.Empty });
                        filters_steps.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", joined_worksheetNames + "_FilterErrorLog" });
                    }
                }
            }
            for (int i = 0; i < SheetsModelRunCollection.Count; i++)
            {
                var worksheet = SheetsModelRunCollection[i];
                // Marks are added only for run sheets whose names match a selected worksheet.
                if (Properties.WorksheetsList.Where(w => w.Selected && w.Name.Equals(worksheet.Model.Name)).Count() > 0)
                {
                    if (this.Model.MarksData != null && this.Model.MarksData.Length > 0)
                    {
                        string _markfilters_string = Encoding.UTF8.GetString(this.Model.MarksData);
                        // The marks are deserialized again for each matching sheet, so every sheet
                        // gets the same selected marks.
                        List<TableauMark> marksFilters = JsonConvert.DeserializeObject<List<TableauMark>>(_markfilters_string, new MarkValueConverter());
                        marksFilters = marksFilters.Where(m => m.Selected).ToList();
                        if (marksFilters.Count > 0)
                        {
                            // Layout updates are paused around this sheet's mark selections and
                            // resumed after them.
                            marks_steps.Rows.Add(new object[] { "runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty });

                            var operation = "REPLACE";
                            foreach (TableauMark mark in marksFilters.OrderBy(p => p.Order_Number))
                            {
                                marks_steps.Rows.Add(new object[] { "runScript", "window.Viz_ApplyMarks('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheet.Model.Name) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(worksheet.Model.Dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(mark)) + "','" + operation + "');", $"Selecting mark : {mark.Name}" });
                                marks_steps.Rows.Add(new object[] { "runScriptAndWait", "return window.MarksApplied;", string.Empty });
                                // The first mark replaces any existing selection and later marks
                                // add to it. For marks m1 and m2 the operations are REPLACE, then
                                // ADD. The operation resets to REPLACE for the next sheet.
                                operation = "ADD";
                            }
                            marks_steps.Rows.Add(new object[] { "runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty });
                        }
                    }
                }
            }
            if (Properties != null)
            {
                var _Worksheets = this.Properties.WorksheetsList.Where(s => s.Selected).ToList();
                if (_Worksheets.Count > 0)
                {
                    // Filter capture covers every selected worksheet and waits until
                    // FiltersCaptured is true.
                    var joined = string.Join(",", this.Properties.WorksheetsList.Where(s => s.Selected).Select(s => s.Name));
                    open_filters.Rows.Add(new object[] { "runScript", "window.Viz_GetFilters('" + System.Web.HttpUtility.JavaScriptStringEncode(joined) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "');", string.Empty });
                    open_filters.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersCaptured;", "true" });
                }
            }
            // The sequence of merges and adds from here fixes the step order. Launch steps come
            // first, then parameter reads, the auth steps, parameter changes, filters and marks,
            // then data download and filter capture.
            selenium_datatable.Merge(get_parameters_steps, true);
            selenium_datatable.Merge(auth_step, true);
            bool isIndexingRequired = false;
            // Pause and resume wrap the parameter, filter and mark steps only when at least one of
            // those tables has rows.
            if (parameters_steps != null && parameters_steps.Rows.Count > 0 || filters_steps != null && filters_steps.Rows.Count > 0 || marks_steps != null && marks_steps.Rows.Count > 0)
            {
                isIndexingRequired = true;
            }
            if (isIndexingRequired)
            {
                selenium_datatable.Rows.Add(new object[] { "runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty });
            }
            selenium_datatable.Merge(parameters_steps, true);
            selenium_datatable.Merge(filters_steps, true);
            selenium_datatable.Merge(marks_steps, true);
            if (isIndexingRequired)
            {
                selenium_datatable.Rows.Add(new object[] { "runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty });
            }
            selenium_datatable.Merge(start_data_steps, true);
            selenium_datatable.Merge(open_filters, true);
            // Execution waits for dataLoaded to be true, then fetches the complete log and posts
            // responseData under the key "responseData".
            selenium_datatable.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
            selenium_datatable.Rows.Add(new object[] { "runScript", "return window.GetCompleteLog();", string.Empty });
            selenium_datatable.Rows.Add(new object[] { "runscriptandpost", "return window.responseData;", "responseData" });
            // The timer measures only the snapshot: margins are hidden, an image named after the
            // model is captured, and margins are restored.
            selenium_datatable.Rows.Add(new object[] { "StartTimer", "", "SnapshotStartTimer" });
            selenium_datatable.Rows.Add(new object[] { "runScript", "window.HideMargins();", string.Empty });
            selenium_datatable.Rows.Add(new object[] { "getimage", string.Empty, this.Model.Name });
            selenium_datatable.Rows.Add(new object[] { "runScript", "window.ShowMargins();", string.Empty });
            selenium_datatable.Rows.Add(new object[] { "StopTimer", "", "SnapshotStopTimer" });
            // The helper step tables are disposed once merged. The caller receives
            // selenium_datatable and owns it.
            marks_steps.Dispose();
            auth_step.Dispose();
            open_filters.Dispose();
            get_parameters_steps.Dispose();
            parameters_steps.Dispose();
            filters_steps.Dispose();
            start_data_steps.Dispose();
            return selenium_datatable;
        }
    }
}
