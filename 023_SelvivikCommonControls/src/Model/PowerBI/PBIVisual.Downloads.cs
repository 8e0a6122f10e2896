/*
 * Fetches the filter data of one Power BI visual, or builds a data model from a table, by handing
 * command tables from a PowerBiDataService to a browser. The parent report (Parent.Parent cast to
 * PBIReport) supplies login checks, names and ids. Its methods combine those into generated script
 * rows and run them in the headless, Edge or Selenium path chosen by BIModel.SelectedBrowser. They
 * read back a dictionary keyed by report, page and visual names and pass the matching entry to a
 * filter extractor. Errors are logged through Logger4Net, and the status text is shown with
 * BusyModel.
 */
using Selvivik.Common.Logging;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery.ModelEditor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        private async Task download_Filters_ScriptAsync()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");

            // Create a random report ID string
            Guid reportIdGuid = Guid.NewGuid();
            // The GUID string names this run's browser pool, so the finally block can clear
            // exactly that pool and no other.
            string reportIdGuidStr = reportIdGuid.ToString();

            try
            {
                PowerBiDataService powerBiDataService = new PowerBiDataService(BIModel);
                // If Parent.Parent is not a PBIReport, the as cast yields null, and the next call
                // throws an exception that the catch below logs.
                PBIReport reportModel = Parent.Parent as PBIReport;

                // Login with Credentials
                if (await reportModel.Connection_Check(powerBiDataService))
                {
                    string errorMessage = string.Empty;
                    // Initial_Check writes errorMessage through the out parameter, and that value
                    // is passed on to the script builder.
                    reportModel.Initial_Check(out errorMessage);
                    DataTable dt = powerBiDataService.Get_Filters_Script(reportModel.BIModel, reportModel.Name, reportModel.ReportId,
                        reportModel.EmbedUrl, false, false,
                        true, errorMessage, reportModel.BookmarkData, Parent.PageId, VisualId);

                    BusyModel.SetBusyIndicator(true, $"Executing Scripts for \"{Name}\" Report...");

                    object fres = null;
                    fres = reportModel.Browser_Executing_code(dt, reportIdGuidStr, false, false, false);
                    Dictionary<string, object> res = new Dictionary<string, object>();

                    if (fres != null)
                    {
                        res = fres as Dictionary<string, object>;
                        // The result must hold a "<report name>_Details" entry, e.g.
                        // "Sales_Details" for a report named Sales; a missing key throws and is
                        // logged by the catch.
                        dynamic details = (IDictionary<string, object>)res[string.Format("{0}_{1}", reportModel.Name, "Details")];
                        // Returning here skips filter extraction, but the finally block still
                        // clears the pool.
                        if (read_Report_Error(details, true))
                        {
                            return;
                        }

                        dynamic actual_data = null;
                        dynamic errorData = null;
                        // Both keys join page and visual ids, e.g. page P1 and visual V7 give
                        // "P1_V7_Filter" and "P1_V7_Filter_Error"; an absent key leaves its
                        // variable null.
                        if (((IDictionary<string, object>)details).ContainsKey($"{Parent.PageId}_{VisualId}_Filter"))
                        {
                            actual_data = ((IDictionary<string, object>)details)[$"{Parent.PageId}_{VisualId}_Filter"];
                        }
                        if (((IDictionary<string, object>)details).ContainsKey($"{Parent.PageId}_{VisualId}_Filter_Error"))
                        {
                            errorData = ((IDictionary<string, object>)details)[$"{Parent.PageId}_{VisualId}_Filter_Error"];
                        }
                        // Extraction runs even if both values are null.
                        Extract_Filters_New(actual_data, errorData, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The cleanup has its own try, so a failure while clearing the pool is logged
                // instead of leaving the finally block.
                try
                {
                    // The pool cleared must match the one used for the run: headless browsers are
                    // pooled by BrowserObjectPoolManager and all other browsers by
                    // SeleniumDriverPoolManager.
                    if (BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(reportIdGuidStr);
                    }
                    else
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(reportIdGuidStr);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

        }


        /// <summary>
        /// Only the extraction step is wrapped in try/catch; exceptions from the browser runs or
        /// result lookups reach the caller.
        /// </summary>
        private async Task download_BaselineAsync()
        {
            PowerBiDataService powerBiDataService = new PowerBiDataService(BIModel);
            PBIReport reportModel = Parent.Parent as PBIReport;
            // Execute the Report Specific Steps First
            if (await reportModel.Execute_Mandatory_Steps(false, true))
            {
                string errorMessage = string.Empty;
                // The schema table is the target for the combined rows; Rows.Add(ItemArray)
                // assigns values by column position, so the page and filter tables must line up
                // with this schema.
                DataTable dt = powerBiDataService.SeleniumCommandsSchemaStructure;
                // The text returned by Apply_Filters_Text is passed as the errorMessage argument
                // of Set_Page_Active.
                errorMessage = Parent.Apply_Filters_Text(); // Apply all the filter
                DataTable filter_dt = powerBiDataService.Set_Page_Active(Parent.Name, BIModel, true, errorMessage, false, false);
                // Add the two data tables and create one object dt
                foreach (DataRow dr in filter_dt.Select())
                {
                    dt.Rows.Add(dr.ItemArray);
                }
                // The visual filter rows are appended after the page activation rows in dt.
                DataTable filter_dt1 = powerBiDataService.Get_Visual_Filters(BIModel, Parent.Name, VisualId);
                foreach (DataRow dr1 in filter_dt1.Select())
                {
                    dt.Rows.Add(dr1.ItemArray);
                }
                BusyModel.SetBusyIndicator(true, $"Executing Scripts for \"{PageId}\" Page...");
                object result = null;

                if (BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                {
                    // The session key is "<TestPlan.Id>_<TestCaseId>_<report name>", and the same
                    // key is used by all three browser paths.
                    result = powerBiDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, dt, $"{TestPlan.Id}_{reportModel.TestCaseId}_{reportModel.Name}", "Other",
                        false, "");
                }
                else if (BIModel.SelectedBrowser == Selvivik.Common.Browser.Edge)
                {
                    // Create PostMessage delegate for edge browser control
                    this.PostCallBack = new Selvivik.Common.DelegateFactory.PostMessageDelegate(this.PostMessage);
                    // PostCallBack is assigned just before this call, so the Edge control receives
                    // a delegate bound to this visual's PostMessage.
                    result = powerBiDataService.ExecuteUsing_EdgeBrowser(BIModel, dt, string.Empty, $"{TestPlan.Id}_{reportModel.TestCaseId}_{reportModel.Name}",
                        false, reportModel.BrowserControl, this.PostCallBack);
                }
                else
                {
                    result = powerBiDataService.ExecuteSeleniumSteps(BIModel, dt, true, $"{TestPlan.Id}_{reportModel.TestCaseId}_{reportModel.Name}",
                        false, "");
                }

                Dictionary<string, object> res = new Dictionary<string, object>();
                if (result != null)
                {
                    // After any "Error" entry sets Message, the lookup below still runs; for page
                    // Overview and visual V7 it reads "Overview_V7_Data", and a missing key throws
                    // outside the try.
                    res = result as Dictionary<string, object>;
                    if (res.ContainsKey("Error"))
                        Message = res["Error"].ToString();
                    // Extract the DataTable which contains Visual Filters 
                    dynamic obj_dt = res[string.Format("{0}_{1}_{2}", Parent.Name, VisualId, "Data")];
                    try
                    {
                        // FiltersData is cleared first so that a failed extraction leaves no
                        // earlier result, only the error text and HasFiltersErrors.
                        FiltersData = null;
                        Extract_Filters(obj_dt, false, true);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        FiltererrorMessage = ex.Message;
                        HasFiltersErrors = true;
                    }
                }
            }
        }


        /// <summary>
        /// A null table does nothing, and any exception is logged rather than rethrown.
        /// </summary>
        private async Task Load_DataModelAsync(DataTable dr_data, string table_name)
        {
            try
            {
                if (dr_data != null)
                {
                    MappingColumnCollection mcl = new MappingColumnCollection();
                    MappingColumn mc = null;
                    foreach (DataColumn dc in dr_data.Columns)
                    {
                        mc = new MappingColumn();
                        // Each column name is wrapped in double quotes, e.g. Amount becomes
                        // "Amount" with the quotes included.
                        mc.Column_Name = "\"" + dc.ColumnName + "\"";
                        // The CLR type name, e.g. System.Decimal, is upper-cased and searched for
                        // as a substring of each MAPPED_TYPE; the first match supplies DATATYPE,
                        // and with no match the type falls back to STRING.
                        Selvivik.Entities.MAPPING_TYPE datatype = mc.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                        if (datatype != null)
                            mc.DataType = datatype.DATATYPE;
                        else
                            mc.DataType = "STRING";
                        mc.Column_Format = "NONE";
                        mcl.Add(mc);
                    }
                    //Create Model Editor
                    ModelEditorForm modelEditor = new ModelEditorForm();

                    // dataModel is set from the raw table and table_name.
                    dataModel = await this.GetDataModelFromModelEditor(dr_data, table_name);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
