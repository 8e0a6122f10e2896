/*
 * Applies the user's selected filters to the selected worksheets of a Tableau visualization for
 * the current functional test case, then records the outcome as the job's status and message.
 * Apply first validates the worksheet selection and, for a client run using the embedded CefSharp
 * browser, confirms the BI session. It then does the rest in a background task: it copies the
 * selected filters, logs in when needed, loads the dashboard, builds a table of browser script
 * steps and runs it through CefSharp, Edge or Selenium. The step results decide whether CurrentJob
 * passes or fails, and SaveAction runs afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using GetTaskModel = Selvivik.CommonControls.Model.Functional.GetTaskModel;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        private async void Apply() {
            try
            {
                Message = string.Empty;
                BusyModel.SetBusyIndicator(true, "Applying...");
                // With no worksheet selected the method returns early; the finally block still
                // clears the busy indicator, and SaveAction is not called.
                if (WorksheetsCollection.Where(w => w.Selected).Count() == 0)
                {
                    Message = "Please select a Worksheet. Click on Get button to fetch the list of worksheets.";
                    Logger4Net.Write(LogLevel.Warn, Message);
                    return;
                }

                var functionalTC = (Testcase as FunctionalTestCaseModel);
                // Only a client (non-server) run on CefSharp checks the session up front; a failed
                // check logs a warning and ends Apply without changing the job status.
                if (GlobalSharedData.Instance.IsServer == false && functionalTC.BIConnection.SelectedBrowser == Browser.CefSharp)
                {
                    var connected = await BIOperationsManager.Instance.CheckConnectionSession(functionalTC.BIConnection.BI_Type.softwareType, 
                        new List<BIModel> { functionalTC.BIConnection }, 0);
                    if (!connected) {
                        Logger4Net.Write(LogLevel.Warn, "Unable to establish connection");
                        return;
                    }
                    if(GetBrowserInstance != null)
                        GetBrowserInstance();
                }

                // The task is awaited, so any exception thrown inside it reaches the catch below
                // and becomes Message.
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    // Selected worksheet names are joined with commas, e.g. worksheets "Sales" and
                    // "Profit" give "Sales,Profit".
                    this.CurrentWorksheet = string.Join(",", WorksheetsCollection.Where(w => w.Selected).Select(s => s.Name).ToList());
                    this.UpdateType = SelectedUpdate.Key;
                    TableauDataService tableauService = new TableauDataService();

                    if (FiltersCollection != null)
                    {
                        // The JSON round trip yields new TableauFilter objects, so trimming their
                        // values below leaves FiltersCollection unchanged; FilterValueConverter is
                        // passed so the IFilterValue entries can be deserialized.
                        string filters = JsonConvert.SerializeObject(FiltersCollection.Where(f => f.Selected).ToList());
                        JsonConverter[] converters = new JsonConverter[] { new FilterValueConverter() };
                        List<TableauFilter> selectedFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filters.ToString(), converters);
                        foreach (TableauFilter sfilter in selectedFilters)
                        {
                            // Within each selected filter, only its selected values are kept.
                            sfilter.FilterValues = new ObservableCollection<IFilterValue>(sfilter.FilterValues.Where(f => f.Selected).ToList());
                        }

                        if (selectedFilters.Count > 0)
                        {
                            this.BusyModel.SetBusyIndicator(true, "SSO Login ...");
                            int browserTimeOut = 0;
                            // If the timeout setting does not parse, browserTimeOut stays 0.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                            string browserTypeSetting = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                            // Enum.Parse throws on a setting that names no Browser member, and
                            // that exception ends in the outer catch.
                            Browser browserType = (Browser)Enum.Parse(typeof(Browser), browserTypeSetting);

                            GetTaskProperties Properties = new GetTaskProperties();
                            TableauDataService _tableauService = new TableauDataService();
                            TableauJSApiManager tableauJSApiManager = new TableauJSApiManager();

                            this.BusyModel.SetBusyIndicator(true, $"SSO Login...");
                            var browserProp = new BrowserProperties(functionalTC.UniqueKey, browserType, 
                                browserTimeOut, functionalTC.BIConnection.Mapping);
                            // Width and height come from a freshly constructed GetTaskProperties.
                            browserProp.Width = Properties.BrowserWidth;
                            browserProp.Height = Properties.BrowserHeight;

                            bool launchBrowser = false;
                            // The embedded browser session was already checked before the task
                            // started (outside a server run), so only the other runs need a login here.
                            if (GlobalSharedData.Instance.IsServer == false && functionalTC.BIConnection.SelectedBrowser == Browser.CefSharp)
                            {
                                launchBrowser = true;
                            }
                            else
                            {
                                launchBrowser = await System.Threading.Tasks.Task.Run(() => Login());
                            }

                            var _loginJob = new TableauLoginJob();
                            if (!launchBrowser)
                            {
                                launchBrowser = await System.Threading.Tasks.Task.Run(() => Login());
                            }

                            if (launchBrowser)
                            {
                                this.BusyModel.SetBusyIndicator(true, "Loading Visualization...");

                                var tableauObj = functionalTC.BiObject as TableauObject;
                                var con = functionalTC.BIConnection.Clone() as BIModel;
                                con.tableau_content_url = tableauObj.Path;
                                // Replaces the last path segment with the parent task's object
                                // name, e.g. "site/views/WB/Old" becomes "site/views/WB/" followed
                                // by that name; a path without '/' makes LastIndexOf return -1 and
                                // Substring throw.
                                con.tableau_content_url = con.tableau_content_url.Substring(0, con.tableau_content_url.LastIndexOf('/')) + 
                                    "/" + this.CurrentJob.ParentTask.BiObject.GetActualName();

                                string url = _tableauService.ConstructDashboardUrl(con);
                                var operationsToPerformBeforeComparison = TableauTemplateService.GetLaunch_StepsTemplate();
                                // The launch steps template is added for the dashboard URL, and
                                // the resulting rows are copied into a fresh schema table.
                                tableauJSApiManager.AddApiParameters(new ApiParameters(url, "", 1000, false), operationsToPerformBeforeComparison.ToArray(), true);
                                var operationsResultTable = _tableauService.SeleniumCommandsSchemaStructure;

                                foreach (DataRow rows in tableauJSApiManager.dataTable.Select())
                                    operationsResultTable.Rows.Add(rows.ItemArray);

                                if (GlobalSharedData.Instance.IsServer == false && functionalTC.BIConnection.SelectedBrowser == Browser.CefSharp)
                                {
                                    DataRow domReadyRow = operationsResultTable.NewRow();
                                    domReadyRow[0] = "runScript";
                                    domReadyRow[1] = "return window.IsDOMReady;";
                                    domReadyRow[2] = "IsDOMReady";
                                    // Inserting at index 0 makes the DOM-ready check the first
                                    // step CefSharp runs, before the launch steps.
                                    operationsResultTable.Rows.InsertAt(domReadyRow, 0);
                                    _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, operationsResultTable);
                                }
                                else
                                {
                                    _tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, operationsResultTable, null);
                                }

                                this.BusyModel.SetBusyIndicator(true, $"Applying Selected Filters ");
                                // This second table holds the filter steps; it is run after the
                                // launch steps have loaded the dashboard.
                                var table = tableauService.SeleniumCommandsSchemaStructure;
                                table.Rows.Add("runScript", "window.ErrorMessage='';", string.Empty);
                                table.Rows.Add("runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                                foreach (var sheet in WorksheetsCollection.Where(w => w.Selected).ToList())
                                {
                                    // The first filter on each sheet always uses "replace"; later
                                    // filters use UpdateType when it is not empty. With sheets A
                                    // and B, two filters and UpdateType "add", each sheet gets
                                    // replace then add.
                                    var updateType = "replace";
                                    foreach (var item in selectedFilters.OrderBy(p => p.Order_Number))
                                    {
                                        //To init viz onLoadComplete property flag
                                        item.StatusMessage = string.Empty;
                                        // Each filter resets window.FiltersApplied, calls
                                        // Viz_ApplyFilters with the encoded sheet name, 0 and the
                                        // filter as JSON, then the runScriptAndWait step waits on
                                        // the flag, so the filters are applied one after another
                                        // in Order_Number order.
                                        table.Rows.Add("runScript", "window.FiltersApplied = false;", string.Empty);
                                        table.Rows.Add("runScript", "window.Viz_ApplyFilters('" + HttpUtility.JavaScriptStringEncode(sheet.Name) + "','" + 0
                                            + "','" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(item)) + "','" + updateType + "');", "Applying Filter : " + item.Name);
                                        table.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
                                        if (string.IsNullOrEmpty(UpdateType) == false)
                                            updateType = UpdateType;
                                    }
                                }

                                table.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
                                // The third column labels the result, so the script's error text
                                // comes back under the key "Error" in the result dictionary.
                                table.Rows.Add("runScript", "return window.ErrorMessage;", "Error");
                                object c = null;
                                // The executor follows the browser choice: CefSharp only on a
                                // client run, then Edge, and Selenium for everything else,
                                // including a server run that selects CefSharp.
                                if (GlobalSharedData.Instance.IsServer == false && functionalTC.BIConnection.SelectedBrowser == Browser.CefSharp)
                                {
                                    c = await System.Threading.Tasks.Task.Run(() => _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, table));
                                }
                                else if(functionalTC.BIConnection.SelectedBrowser == Browser.EdgeBrowser)
                                {
                                    c = await System.Threading.Tasks.Task.Run(() => _tableauService.ExecuteUsing_EdgeBrowser(functionalTC.BIConnection, table, string.Empty, Guid.NewGuid().ToString(), false, BrowserControl, PostCallBack));
                                }
                                else
                                {
                                    c = await System.Threading.Tasks.Task.Run(() => _tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, table));
                                }
                                var cc = c as Dictionary<string, object>;
                                // An empty "Error" value or a missing key both count as a pass;
                                // any non-empty error text is kept in Message and fails the job.
                                if (cc.ContainsKey("Error"))
                                {
                                    Message = cc["Error"].ToString();
                                    if (string.IsNullOrEmpty(Message))
                                    {
                                        CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                                        Message = "Filters Applied Succesfully.";
                                    }
                                    else
                                    {
                                        CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                                    }
                                }
                                else
                                {
                                    CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                                    Message = "Filters Applied Succesfully.";

                                }
                            }
                            else
                            {
                                // Reached only when both login attempts return false.
                                Message = "Failed to Login to tableau environment.";
                                CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                                Logger4Net.Write(LogLevel.Debug,
                                    $"{System.Reflection.MethodBase.GetCurrentMethod().Name}:{"Selenium Login Failed."}.");

                            }
                        }
                    }

                    // SaveAction also runs when no filter is selected or FiltersCollection is
                    // null, in which case no browser steps run and the job status is not changed.
                    SaveAction(null);
                });
            }
            catch (Exception ex)
            {
                // Exceptions from validation, the background task or the browser steps are shown
                // through Message and logged; the job status is not set here.
                Message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            finally {
                // Clears the busy indicator on every path, including the early returns.
                BusyModel.SetBusyIndicator(false);
            }
        }

   
    }
}
