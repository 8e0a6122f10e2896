/*
 * Runs one Power BI report test and fills its pages and visuals with results. When stored user
 * data is present, it first builds a row-level-security identity, loads the report and its pages,
 * and runs the mandatory embed steps through either the mapping path or the plain path. Next it
 * turns every selected page and visual into command rows collected in one shared table. It then
 * executes that table in a headless, Edge or Selenium browser and reads the returned dictionary
 * back into each page by page-name keys. Failures mark pages and visuals Failed, and the browser
 * pool named for this run is always cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CefSharp;
using System.Data;
using Selvivik.Common;
using Selvivik.Controls.Browser;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Lib;
using Selvivik.ArchitectedInterfaces;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using System.Text;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        public async Task Run(string browser_name = "")
        {
            // The parameter is replaced with a fresh GUID string, so every call gets its own pool
            // key; the finally block clears the pool under that same key.
            var guid = Guid.NewGuid();
            browser_name = guid.ToString();
            try
            {

                // Run_Message is cleared first because later steps read it, such as the check
                // after the mandatory steps, and overwrite it with any Error value from the
                // browser result.
                Run_Message = string.Empty;
                var pbidata = new PowerBiDataService(this.BIModel);
                var effectiveIdentities = new List<EffectiveIdentity>();
                // UsersList holds UTF-8 JSON bytes with a user name and a comma-separated role
                // string; an empty array builds no identity, and the report is then loaded with an
                // empty identity list.
                if (UsersList != null && UsersList.Count() > 0)
                {
                    UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(Encoding.UTF8.GetString(UsersList));
                    var roles = new List<string>();
                    // Roles is a string, so Count() counts its characters; a null Roles throws
                    // here, the outer catch only logs it, and the run ends with no status change.
                    if(UsersRoleList.Roles.Count()>0)
                    {
                        var rolenames = UsersRoleList.Roles;                        
                        // For example, "Admin, Viewer" splits into "Admin" and " Viewer", and Trim
                        // gives "Admin" and "Viewer"; adjacent commas yield an empty role entry.
                        foreach (string role in rolenames.Split(','))
                        {
                            roles.Add((role.Trim()));
                        }                        
                    var dataset = DatasetId;
                    // A mapped report, meaning Mapping_ReportId is set and Mapping_ConnectionId is
                    // non-zero, scopes the identity to the mapped dataset instead of DatasetId;
                    // the same test selects the mapping branches below.
                    if (!string.IsNullOrEmpty(this.Mapping_ReportId) && this.Mapping_ConnectionId != 0)
                    {
                        dataset = this.Mapping_Dataset_Id;
                    }
                    var username = UsersRoleList.UserName;
                    var roleList = roles;
                    var datasets = new List<string>();
                    datasets.Add(dataset);
                    // Only one identity is built, for one user with every listed role, and it
                    // covers only that single dataset.
                    var effectiveIdentity = new EffectiveIdentity(username: username, roles: roleList, datasets: datasets);
                    effectiveIdentities.Add(effectiveIdentity);
                    }
                }
                // The mapping variant loads the report through the mapping settings; both variants
                // receive the identity list built above.
                if (!string.IsNullOrEmpty(this.Mapping_ReportId) && this.Mapping_ConnectionId != 0)
                {
                    this.GetPDf_Mapping_Run(effectiveIdentities, true);
                }
                else
                {
                    this.GetPDf(effectiveIdentities, true, null);
                }
                this.GetPages_Run();
                this.BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + this.Name + "\" Report...");
                // The flag simply mirrors Get_Report_Filters and is passed to the mandatory steps
                // as their script option.
                var pdfScript = false;
                if (this.Get_Report_Filters)
                {
                    pdfScript = true;
                }
                if (!string.IsNullOrEmpty(this.Mapping_ReportId) && this.Mapping_ConnectionId != 0)
                {

                    if (this.TestPlan != null && string.IsNullOrEmpty(browser_name))
                    {
                        browser_name = string.Format("{0}_{1}_{2}", this.TestPlan.Id, this.TestCaseId, this.Mapping_Name);
                    }
                    // If the mandatory steps fail, the report, every page and every visual are
                    // marked Failed and the method returns before any scripts are built; the
                    // finally block still clears the browser pool.
                    if (!await this.Execute_Mandatory_Steps_Run_Mapping(true, pdfScript, false, browser_name, "", false, false))
                    {
                        var Status_Temp = RunStatus.Failed;
                        if (this.Run_Message.Contains("Embed Token Generation Failed."))
                        {
                            Status_Temp = RunStatus.Failed;
                        }
                        if (this.Run_Message.Contains("Couldn't load the model schema associated with this report."))
                        {
                            Status_Temp = RunStatus.Failed;
                        }
                        this.Run_status = Status_Temp;
                        this.Children.ToList().ForEach(x => { x.Run_status = Status_Temp; });
                        foreach (PBIPage item in this.Children)
                        {
                            item.Children.ToList().ForEach(x => { x.Run_status = Status_Temp; });
                        }
                        return;
                    }
                }
                else
                {
                    if (this.TestPlan != null && string.IsNullOrEmpty(browser_name))
                    {
                        browser_name = string.Format("{0}_{1}_{2}", this.TestPlan.Id, this.TestCaseId, this.Name);
                    }
                    // Same failure handling as the mapping branch: every level is marked Failed
                    // and no page or visual steps are run.
                    if (!await Execute_Mandatory_Steps(true, pdfScript, false, browser_name, "", false, false, false))
                    {
                        var Status_Temp = RunStatus.Failed;
                        if (this.Run_Message.Contains("Embed Token Generation Failed."))
                        {
                            Status_Temp = RunStatus.Failed;
                        }
                        if (this.Run_Message.Contains("Couldn't load the model schema associated with this report."))
                        {
                            Status_Temp = RunStatus.Failed;
                        }
                        this.Run_status = Status_Temp;
                        this.Children.ToList().ForEach(x => { x.Run_status = Status_Temp; });
                        foreach (PBIPage item in this.Children)
                        {
                            item.Children.ToList().ForEach(x => { x.Run_status = Status_Temp; });
                        }
                        return;

                    }
                }


                // Every later step appends its rows to this table, so row order is execution
                // order: for each page, its activation, then its visual list, then visual data
                // with an export check after each visual, and finally the pre-fetched page visual
                // list.
                globalInputDatatable = pbidata.SeleniumCommandsSchemaStructure;
                DataTable visualData = new DataTable();
                this.BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + this.Name + "\" Report to export Visual(s) Data...");
                foreach (var child in this.Children)
                {
                    try
                    {
                        // Unselected pages produce no script rows; they are still visited when
                        // results are read back.
                        if (!child.IsSelected)
                        {
                            continue;
                        }
                        DataTable pageVisualList = new DataTable();
                        var pagename = child.Name;
                        // A page's mapping name, if set, replaces its display name for script
                        // generation and for the result keys read later.
                        if (!string.IsNullOrEmpty(child.Mapping_Page_Name))
                        {
                            pagename = child.Mapping_Page_Name;
                        }
                        if (child.Comp_Visual_List)
                        {
                            // This list is fetched before the page steps but appended only at the
                            // end of the page's block; a page skipped by the continue statements
                            // below adds none of these rows.
                            pageVisualList = pbidata.GetPage_VisualList(this.BIModel, pagename, string.Empty);
                        }
                        // A selected page with no selected visuals gets only its activation steps
                        // and visual list, and no visual data steps, even when Get_Visual_Data is
                        // set.
                        if (child.Children.Where(v => v.IsSelected).Count() == 0)
                        {
                            var page_Filters_text = child.Apply_Filters_Text();
                            if (child.IsSelected)
                            {
                                // If the Power BI connection check fails, the page is skipped
                                // quietly and its status is left unchanged.
                                if (await PowerBIServiceContext.Instance.CheckConnection(this.BIModel))
                                {
                                    // The final argument uses the key format
                                    // TestPlan.Id_TestCaseId_pagename, which is also used later to
                                    // find the page's bytes in the result; a null TestPlan throws
                                    // here and the catch marks the page Failed.
                                    var set_page = pbidata.Set_Page_Active(pagename, this.BIModel, false, page_Filters_text, child.Get_Page_Filters, this.Get_Page_PDF, this.TestPlan.Id + "_" + this.TestCaseId + "_" + pagename);
                                    foreach (DataRow set_row in set_page.Select())
                                    {
                                        globalInputDatatable.Rows.Add(set_row.ItemArray);
                                    }
                                    if (child.Comp_Visual_List)
                                    {
                                        DataTable VisualList = pbidata.GetPage_VisualList(this.BIModel, pagename, string.Empty);
                                        foreach (DataRow visual_row in VisualList.Select())
                                        {
                                            globalInputDatatable.Rows.Add(visual_row.ItemArray);
                                        }
                                    }

                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // A page with selected visuals gets the same activation and
                            // visual-list steps as above, plus per-visual data steps when
                            // Get_Visual_Data is set.
                            if (await PowerBIServiceContext.Instance.CheckConnection(this.BIModel))
                            {
                                var page_Filters_text = child.Apply_Filters_Text();
                                var set_page = pbidata.Set_Page_Active(pagename, this.BIModel, false, page_Filters_text, child.Get_Page_Filters, this.Get_Page_PDF, this.TestPlan.Id + "_" + this.TestCaseId + "_" + pagename);
                                foreach (DataRow set_row in set_page.Select())
                                {
                                    globalInputDatatable.Rows.Add(set_row.ItemArray);
                                }
                                if (child.Comp_Visual_List)
                                {
                                    DataTable VisualList = pbidata.GetPage_VisualList(this.BIModel, pagename, string.Empty);
                                    foreach (DataRow visual_row in VisualList.Select())
                                    {
                                        globalInputDatatable.Rows.Add(visual_row.ItemArray);
                                    }
                                }
                                if (this.Get_Visual_Data)
                                {
                                    var _visual_count = 0;
                                    var Exclude_visuals = false;
                                    // Both exclusion settings are read and split per page; a
                                    // missing key would throw inside the per-page try and that
                                    // page's steps are dropped, with the page marked Failed.
                                    var Exclude_Visual_Types = ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();
                                    // Exclusion uses substring matching: a visual is excluded when
                                    // any list entry contains its VisualType, so type "box"
                                    // matches the entry "textbox".
                                    var exclude_Visuals_list = Exclude_Visual_Types.Split(',');
                                    var Exclude_Visual_Full_Types = ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();
                                    var Exclude_ali_Visual_list = Exclude_Visual_Full_Types.Split(',');
                                    // This counts the visuals that will actually be scripted,
                                    // using the same two exclusion tests as the loop below. The
                                    // second list applies only when Data_ResultSet is Values. The
                                    // Cast throws if a selected child is not a PBIVisual.
                                    var scriptable_count = child.Children.Where(v => v.IsSelected).Cast<PBIVisual>().Count(v => Array.FindAll(exclude_Visuals_list, s => s.Contains(v.VisualType)).Count() <= 0 && !(this.Data_ResultSet.Equals(PBIResultDataType.Values) && Array.FindAll(Exclude_ali_Visual_list, s => s.Contains(v.VisualType)).Count() > 0));
                                    foreach (PBIVisual visual in child.Children.Where(v => v.IsSelected).ToList())
                                    {
                                        var Type_Visual_List = Array.FindAll(exclude_Visuals_list, s => s.Contains(visual.VisualType));
                                        if (Type_Visual_List.Count() <= 0)
                                        {
                                            // The full-type exclusion list removes visuals only
                                            // when Values data is requested; for other result
                                            // types these visuals are scripted.
                                            if (this.Data_ResultSet.Equals(PBIResultDataType.Values))
                                            {
                                                var Type_Visual_List_values = Array.FindAll(Exclude_ali_Visual_list, s => s.Contains(visual.VisualType));
                                                if (Type_Visual_List_values.Count() > 0)
                                                {
                                                    continue;
                                                }
                                            }
                                            // The counter grows only for visuals that are not
                                            // excluded, so Exclude_visuals becomes true on the last
                                            // scripted visual.
                                            _visual_count = _visual_count + 1;
                                            // For example, with four selected visuals of which one
                                            // is excluded, scriptable_count is 3, and the flag
                                            // becomes true on the third scripted visual and is
                                            // passed to Get_Visual_Data only then.
                                            if (_visual_count == scriptable_count)
                                            {
                                                Exclude_visuals = true;
                                            }
                                            var visual_Filters_text = visual.Apply_Filters_Text();
                                            // The per-test CompareRowsCount wins when it is
                                            // positive; otherwise the MaxRowsCount config value is
                                            // used, and a value that won't parse leaves
                                            // max_rows_count at 0.
                                            var max_rows_count = this.Settings.CompareRowsCount;
                                            if (max_rows_count <= 0)
                                            {
                                                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out max_rows_count);
                                            }
                                            var _data = pbidata.Get_Visual_Data(this.BIModel, pagename, visual.VisualId, Exclude_visuals, this.Data_ResultSet, max_rows_count, visual_Filters_text, visual.Get_Visual_Filters);
                                            foreach (DataRow visual_row in _data.Select())
                                            {
                                                globalInputDatatable.Rows.Add(visual_row.ItemArray);
                                            }
                                            // An export-completion check for the page is appended
                                            // after every visual's data steps, not once per page.
                                            var visual_All_Rows_export = pbidata.Check_Page_Export_Complete(pagename);
                                            foreach (DataRow visual_row in visual_All_Rows_export.Select())
                                            {
                                                globalInputDatatable.Rows.Add(visual_row.ItemArray);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        foreach (DataRow page_visual_row in pageVisualList.Select())
                        {
                            globalInputDatatable.Rows.Add(page_visual_row.ItemArray);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while building a page's steps marks that page and all of
                        // its visuals Failed; the rows already added for the page stay in the
                        // table.
                        child.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
                        child.Run_Message = "No Data Retrieved.";
                        child.Children.ToList().ForEach(x => x.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed);
                        Selvivik.Common.Logging.Logger4Net.WriteException(e);
                    }

                }
                this.BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + this.Name + "\" Report to get Visual(s) Data...");
                object Run_Time_Object = null;
                // Headless runs use the CefSharp executor, Edge runs use the hosted browser
                // control and callback, and any other selection falls back to Selenium; all three
                // receive the same command table and pool key.
                if (this.BIModel.SelectedBrowser == Browser.Headless)
                {
                    Run_Time_Object = pbidata.ExecuteUsing_Cefsharp_HeadlessBrowser(this.BIModel, globalInputDatatable, browser_name, "powerbi", false);
                }
                else if (this.BIModel.SelectedBrowser == Browser.Edge)
                {
                    Run_Time_Object = pbidata.ExecuteUsing_EdgeBrowser(this.BIModel, globalInputDatatable, string.Empty, browser_name, false, this.BrowserControl, this.PostCallBack);
                }
                else
                {
                    Run_Time_Object = pbidata.ExecuteSeleniumSteps(this.BIModel, globalInputDatatable, true, browser_name);
                }
                this.BusyModel.SetBusyIndicator(true, "Executing Script to get Visual(s) Data  for \"" + this.Name + "\" Report Completed...");
                var Run_Time_Object_Values = new Dictionary<string, object>();
                if (Run_Time_Object != null)
                {
                    // The result is expected to be a string-to-object dictionary; any other type
                    // becomes null, the next line throws, and the outer catch logs it without
                    // marking pages.
                    Run_Time_Object_Values = Run_Time_Object as Dictionary<string, object>;
                    if (Run_Time_Object_Values.ContainsKey("Error"))
                    {
                        // An Error entry is recorded on the report, but reading continues, so
                        // pages whose data keys are present still get results.
                        Run_Message = Run_Time_Object_Values["Error"].ToString();
                    }
                    // Every page is visited here, selected or not; results are found by keys built
                    // from the URL-decoded page name, so "Sales%20Overview" reads "Sales
                    // Overview_Data".
                    foreach (PBIPage page in this.Children)
                    {
                        try
                        {
                            var pagename = page.Name;
                            if (!string.IsNullOrEmpty(page.Mapping_Page_Name))
                            {
                                pagename = page.Mapping_Page_Name;
                            }
                            // A page without visuals reads its Data entry with no key check, so a
                            // missing entry throws KeyNotFoundException and the catch marks the
                            // page Failed.
                            if (page.Children.Count == 0)
                            {
                                dynamic pdf_ = Run_Time_Object_Values[string.Format("{0}_{1}", HttpUtility.UrlDecode(pagename), "Data")];
                                page.Read_Data(pdf_, null, true);
                                continue;
                            }
                            // A page with visuals but no Data entry, such as an unselected or
                            // skipped page, is left with its status unchanged.
                            if (!Run_Time_Object_Values.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(pagename), "Data")))
                            {
                                continue;
                            }
                            if (page.Comp_Visual_List)
                            {
                                page.Run_Visual_List_Json = page.Extract_Visuals_List_Valiadtion(Run_Time_Object_Values);
                            }
                            dynamic _data_pdf = Run_Time_Object_Values[string.Format("{0}_{1}", HttpUtility.UrlDecode(pagename), "Data")];
                            // Visual data is optional, and Read_Data receives null when the page
                            // has no Visual_Data entry.
                            dynamic _data_visual = Run_Time_Object_Values.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(pagename), "Visual_Data")) ? Run_Time_Object_Values[string.Format("{0}_{1}", HttpUtility.UrlDecode(pagename), "Visual_Data")] : null;
                            page.Read_Data(_data_pdf, _data_visual, true);
                            // The page's byte payload is stored under
                            // TestPlan.Id_TestCaseId_pagename, and it is attached only when that
                            // key is present.
                            if (Run_Time_Object_Values.ContainsKey(string.Format("{0}_{1}_{2}", this.TestPlan.Id, this.TestCaseId, HttpUtility.UrlDecode(pagename))))
                            {
                                page.RunData = (byte[])Run_Time_Object_Values[this.TestPlan.Id + "_" + this.TestCaseId + "_" + HttpUtility.UrlDecode(pagename)];
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while reading one page marks that page and all of its
                            // visuals Failed and moves on to the next page.
                            page.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
                            page.Run_Message = "No Data Retrieved.";
                            page.Children.ToList().ForEach(x => x.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed);
                            Selvivik.Common.Logging.Logger4Net.WriteException(e);
                        }
                    }
                }
                else
                {
                    // A null result from the executor means nothing came back, so every page and
                    // visual is marked Failed.
                    foreach (PBIPage page in this.Children)
                    {
                        page.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
                        page.Run_Message = "No Data Retrieved.";
                        page.Children.ToList().ForEach(x => x.Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Failed);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions that reach this level are only logged, and statuses already set stay
                // as they are.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                try
                {
                    // Headless runs hold CefSharp browsers in their own pool, while Edge and
                    // Selenium runs both clear the Selenium driver pool under the same key.
                    if (this.BIModel.SelectedBrowser == Browser.Headless)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(browser_name);
                    }
                    else
                    {
                        Selvivik.Entities.SeleniumDriverPoolManager.Instance.ClearPool(browser_name);
                    }
                }
                catch (Exception e)
                {
                    // Cleanup errors are logged and not rethrown, so they never mask the outcome
                    // of the run.
                    Selvivik.Common.Logging.Logger4Net.WriteException(e);
                }
            }
        }



    }
}
