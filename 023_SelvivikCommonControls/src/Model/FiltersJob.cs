/*
 * Reads the filters of a dashboard's worksheet(s) by running script steps in a browser and stores
 * them as UTF-8 JSON: Benchmark puts the capture in Data and Run puts it in RunData, both through
 * GetData. Set reads Data back and builds one table of steps. The steps pause layout updates,
 * apply each selected filter in Order_Number order and wait for a completion flag after each, then
 * resume updates and fetch any error message. GetData and Set both hand their table to Execute,
 * which picks the embedded browser or Selenium from the test case's connection. Testcase is shared
 * state: Execute reads the connection from it, so GetData or Set must have stored a case there
 * first.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Job that captures the filters of the current worksheet(s) of a dashboard as JSON, keeps the
    /// baseline in Data and the latest capture in RunData, and applies the selected baseline
    /// filters to the dashboard when it is set.
    /// </summary>
    public class FiltersJob : Functional.JobBase
    {
        private string _currentWorksheet;

        /// <summary>
        /// Id is the given Guid in string form, and the job type is fixed to Filters.
        /// </summary>
        public FiltersJob(Guid jobId)
        {
            Id = jobId.ToString();
            Type = DataOption.Filters;
        }

        /// <summary>
        /// Not serialized with the job; GetData and Set fill it from their argument when that
        /// argument is not null.
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        /// <summary>
        /// The worksheet(s) whose filters are read and set; several names are joined by commas.
        /// </summary>
        public string CurrentWorksheet
        {
            get
            {
                // A null value is turned into an empty string, so readers never get null; this
                // rewrite raises no change notification.
                if (string.IsNullOrEmpty(_currentWorksheet))
                {
                    _currentWorksheet = string.Empty;
                }
                return _currentWorksheet;
            }
            set
            {
                _currentWorksheet = value;
                OnPropertyChanged(() => CurrentWorksheet);
            }
        }

        /// <summary>
        /// How the second and later filters are applied; empty means each one replaces.
        /// </summary>
        public string UpdateType { get; set; }

        public override DataStoreType ContentType { get { return DataStoreType.TestCase; } }

        /// <summary>
        /// Captures the filters into Data as the baseline.
        /// </summary>
        public override async Task Benchmark(ITestCaseModel testCase)
        {
            RunLog = string.Empty;
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            List<TableauFilter> filters = await GetData(testCase);
            // A failed read stores an empty array rather than null, which Set later treats as
            // having no baseline. A successful read of no filters stores "[]" and still counts as
            // Success.
            Data = filters == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
            Status = filters == null ? RunStatus.Failed : RunStatus.Success;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Captures the filters into RunData.
        /// </summary>
        public override async Task Run(ITestCaseModel testCase)
        {
            RunLog = string.Empty;
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            List<TableauFilter> filters = await GetData(testCase);
            // Same rule as Benchmark, but the capture goes to RunData, so the baseline in Data is
            // left as it is.
            RunData = filters == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
            Status = filters == null ? RunStatus.Failed : RunStatus.Success;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Applies the selected baseline filters to the dashboard, in Order_Number order.
        /// </summary>
        public override async Task Set(ITestCaseModel testCase)
        {
            try
            {
                RunLog = string.Empty;
                if (testCase != null)
                {
                    Testcase = testCase;
                }
                StartTime = DateTime.Now;
                Status = RunStatus.Running;
                // With no baseline, Set stops with Status None and runs no steps.
                if (Data == null || Data.Length == 0)
                {
                    Status = RunStatus.None;
                    return;
                }
                List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(Encoding.UTF8.GetString(Data), new FilterValueConverter());
                // A baseline with no selected filter gives Warning, not failure.
                if (filters == null || !filters.Any(f => f.Selected))
                {
                    Status = RunStatus.Warning;
                    return;
                }
                if (string.IsNullOrEmpty(CurrentWorksheet))
                {
                    RunLog = "Worksheet Cannot be null.";
                    Status = RunStatus.Error;
                    return;
                }
                TableauDataService tdbService = new TableauDataService();
                DataTable dt = tdbService.SeleniumCommandsSchemaStructure;
                // Layout updates are paused once around all filter steps and resumed after the
                // loop.
                dt.Rows.Add("runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                // The first filter always replaces. Later filters use UpdateType when it is set.
                // For example, with UpdateType "add" and three filters, the modes are replace,
                // add, add; with UpdateType empty, all three replace.
                string updateType = "replace";
                foreach (TableauFilter filter in filters.Where(f => f.Selected).OrderBy(f => f.Order_Number))
                {
                    // Resetting the flag before each apply means the wait at the next steps sees
                    // this filter's completion, not the previous filter's true.
                    dt.Rows.Add("runScript", "window.FiltersApplied = false;", string.Empty);
                    // JavaScriptStringEncode escapes quotes and backslashes so the worksheet names
                    // and the filter JSON fit inside single-quoted script literals. The third
                    // column is the step's label.
                    dt.Rows.Add("runScript", "window.Viz_ApplyFilters('" + HttpUtility.JavaScriptStringEncode(CurrentWorksheet) + "','0','"
                        + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(filter)) + "','" + HttpUtility.JavaScriptStringEncode(updateType) + "');", "Applying Filter : " + filter.Name);
                    dt.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
                    if (!string.IsNullOrEmpty(UpdateType))
                    {
                        updateType = UpdateType;
                    }
                }
                dt.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
                // The third column "Error" is the key under which this script's return value is
                // looked up in the result below.
                dt.Rows.Add("runScript", "return window.ErrorMessage;", "Error");
                // A result that is not a dictionary becomes null and falls through to Success.
                var result = await Task.Run(() => Execute(tdbService, dt)) as Dictionary<string, object>;
                if (result != null && result.ContainsKey("Error") && !string.IsNullOrEmpty(Convert.ToString(result["Error"])))
                {
                    RunLog = result["Error"].ToString();
                    Status = RunStatus.Failed;
                }
                else
                {
                    Status = RunStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the steps ends as Error; the finally
                // block still sets EndTime on every path, early returns included.
                Logger4Net.WriteException(ex);
                RunLog = "Error Occured while setting filters.";
                Status = RunStatus.Error;
            }
            finally
            {
                EndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Reads the filters of CurrentWorksheet from the open dashboard. Returns null when the
        /// dashboard reports an error or the read fails; the reason is in RunLog.
        /// </summary>
        public async Task<List<TableauFilter>> GetData(ITestCaseModel testCase)
        {
            if (testCase != null)
            {
                Testcase = testCase;
            }
            try
            {
                // Stays false unless the read below completes without an error.
                IsVerified = false;
                TableauDataService tdbService = new TableauDataService();
                DataTable dt = tdbService.SeleniumCommandsSchemaStructure;
                // Copies the template's step rows into the schema table so they run in the
                // template's order.
                foreach (DataRow row in tdbService.GetVizFilters_StepsTemplate(false, CurrentWorksheet, "0"))
                {
                    dt.Rows.Add(row.ItemArray);
                }
                var result = await Task.Run(() => Execute(tdbService, dt)) as Dictionary<string, object>;
                // A null result, a non-empty ErrorLog and an exception all return null with the
                // reason in RunLog; that null is what marks Benchmark and Run as Failed.
                if (result == null)
                {
                    RunLog = "No filters were returned.";
                    return null;
                }
                if (result.ContainsKey("ErrorLog") && !string.IsNullOrEmpty(Convert.ToString(result["ErrorLog"])))
                {
                    RunLog = result["ErrorLog"].ToString();
                    return null;
                }
                // A missing or empty "Filters" entry gives an empty list, which counts as success.
                string json = result.ContainsKey("Filters") ? Convert.ToString(result["Filters"]) : string.Empty;
                List<TableauFilter> filters = string.IsNullOrEmpty(json) ? new List<TableauFilter>()
                    : JsonConvert.DeserializeObject<List<TableauFilter>>(json, new FilterValueConverter());
                IsVerified = true;
                return filters;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RunLog = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Runs the steps in the browser the test case's connection selects.
        /// </summary>
        private object Execute(TableauDataService tdbService, DataTable steps)
        {
            FunctionalTestCaseModel testCaseModel = Testcase as FunctionalTestCaseModel;
            int timeout = 0;
            // When the setting is not an integer, TryParse leaves timeout at 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
            BrowserProperties browserProperties = new BrowserProperties(testCaseModel.UniqueKey, testCaseModel.BIConnection.SelectedBrowser, timeout, testCaseModel.BIConnection.Mapping);
            // The CefSharp browser is used only on a client; a server run goes through Selenium
            // even when CefSharp is selected.
            if (!GlobalSharedData.Instance.IsServer && testCaseModel.BIConnection.SelectedBrowser == Browser.CefSharp)
            {
                return tdbService.ExecuteUsing_Cefsharp_WPFBrowser(testCaseModel.BIConnection, browserProperties, steps);
            }
            return tdbService.ExecuteSeleniumSteps(testCaseModel.BIConnection, browserProperties, steps);
        }
    }
}
