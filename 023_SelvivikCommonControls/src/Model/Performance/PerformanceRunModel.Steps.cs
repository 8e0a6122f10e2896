/*
 * Builds the ordered table of browser steps for a Tableau page run. Each row gives a command, a
 * target script and an expected value or label. The steps wait for the embed page to be ready,
 * then initialise the viz with the dashboard URL, worksheet name, row cap and result-set type.
 * Next they wait for the viz to load and become interactive, and apply each selected parameter.
 * Last, they request the worksheet data, collect the log and post the response.
 */
using Newtonsoft.Json;
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using System.Data;
using System.Linq;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel
    {
        /// <summary>
        /// The browser steps for this page's run on the given connection: start the view with its
        /// embed parameters, apply the selected parameters, download the page's worksheet data and
        /// post it back under "responseData1".
        /// </summary>
        private DataTable GetSeleniumStepsForRun(BIModel model)
        {
            // The page's own row limit is used first. A value of zero or less falls back to
            // MaxRowsCount from the shared config, and if that fails to parse, TryParse leaves
            // rowsCount at 0.
            int rowsCount = this.Model.Settings.ReportRowsCount;
            if (rowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsCount);
            }
            // Encoded separators %2F and %5C in the page name are turned back into / and \ before
            // the name goes through Modify_names.
            string worksheetName = SeleniumDriverPool.Modify_names(this.Model.PageName.Replace("%2F", "/").Replace("%5C", "\\"));
            TableauInitializationParameters initParams = new TableauInitializationParameters(new TableauDataService().ConstructDashboardUrl(model));
            initParams.WorksheetName = worksheetName;
            initParams.MaxRows = rowsCount;
            initParams.DataSetType = this.Model.Data_ResultSet.ToString();
            initParams.RefreshData = true;

            // Clone copies the script table's columns but none of its rows, so the steps below
            // start from an empty table in the connection's layout.
            DataTable table = model.Selenium_Scripts.Clone();
            table.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
            table.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
            // The init parameters are serialized to JSON and JavaScript-string-encoded, so quotes
            // inside them cannot end the single-quoted argument early.
            table.Rows.Add("runScript", "window.Initialize_Vizualization('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(initParams)) + "');", string.Empty);
            table.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
            table.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            table.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (this.Model.Settings.GetParameters && this.Model.ParametersCollection != null)
            {
                // Only selected, non-system parameters are applied, in Order_Number order. For
                // each one, ParametersChanged is cleared first so the following wait tracks this
                // change and not an earlier one. This block is skipped when GetParameters is off
                // or the collection is null.
                foreach (TableauParameter parameter in this.Model.ParametersCollection.Where(p => p.Selected && !p.IsSystemParam).OrderBy(p => p.Order_Number))
                {
                    table.Rows.Add("runScript", "window.ParametersChanged=false;", string.Empty);
                    table.Rows.Add("runScript", "window.ChangeParameterValues('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(parameter)) + "');", "Applying Parameter : " + parameter.Name);
                    table.Rows.Add("runScriptAndWait", "return window.ParametersChanged;", string.Empty);
                }
            }
            TableauDataOptions dataOptions = new TableauDataOptions() { maxRows = rowsCount };
            dataOptions.includeAllColumns = false;
            // The data is requested with the same row cap as the init step, the result-set name in
            // lower case, and includeAllColumns off.
            table.Rows.Add("runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetName) + "','','" + this.Model.Data_ResultSet.ToString().ToLower() + "','" + JsonConvert.SerializeObject(dataOptions) + "');", "Downloading data for Worksheet.");
            table.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            table.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            table.Rows.Add("runScriptAndPost", "return window.responseData;", "responseData1");
            return table;
        }
    }
}
