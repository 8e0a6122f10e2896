/*
 * Loads the filter definitions of a Tableau view and publishes them as FiltersCollection. It
 * builds a dashboard URL from a copy of BIConnection and ReportUrl, turns the filter-fetching
 * steps into a DataTable of JavaScript commands, and runs them in the browser engine named by the
 * SeleniumBrowserType setting. The engine returns a dictionary whose "responseData" entry holds
 * one "<worksheet>_Filters" JSON value per worksheet. These are parsed into TableauFilter objects,
 * de-duplicated by name and sorted by Order_Number. The busy indicator is switched on before the
 * fetch and off at the end.
 */
using Selvivik.CommonControls.Converter;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Telerik.Windows.Controls;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        private async Task LoadTableauFilters()
        {
            // The default is replaced straight away, and Enum.Parse throws if the configured text
            // does not name a Browser member.
            Browser browser = Browser.HeadlessChrome;
            string browserTypeStr = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            browser = (Browser)Enum.Parse(typeof(Browser), browserTypeStr);

            // TryParse leaves 0 when the setting is not an integer; the timeout is only passed on
            // the CefSharp path.
            int browserTimeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);

            TableauDataService tabClientSideRead = new TableauDataService();

            var maxTabRows = string.Format("maxrows={0}", 0);

            // Get the Workbook and the Report Urls
            var newBIConnection = (BIModel)BIConnection.Clone(true);
            // ReportUrl is cut at its last '/', so it must contain one. For example,
            // "views/Sales/Overview" gives the content URL "views/Sales" and selectedBias "Sales".
            newBIConnection.tableau_content_url = ReportUrl.Substring(0, ReportUrl.LastIndexOf('/'));
            var selectedBias = newBIConnection.tableau_content_url.Split('/').Last();
            // Work Out the Testing Parameters
            var selectedParams = String.Format("{0}&sheet={1}&maxrows=0&:refresh=false"
                                        , maxTabRows, HttpUtility.UrlEncode(selectedBias));

            // Create the URL to fetch the Rows
            TableauDataService tabService = new TableauDataService();
            TableauJSApiManager jsAPI = new TableauJSApiManager();
            // The query is appended directly to the dashboard URL. For the sheet "Sales" it adds
            // "maxrows=0&sheet=Sales&maxrows=0&:refresh=false".
            var url = tabService.ConstructDashboardUrl(newBIConnection) + selectedParams.TrimStart('&');

            TableauInitializationParameters tableauParams = new TableauInitializationParameters(url);
            // The worksheet name passes through Modify_names, the same helper used for the
            // worksheet list below.
            tableauParams.WorksheetName = Selvivik.Entities.SeleniumDriverPool.Modify_names(selectedBias);
            tableauParams.MaxRows = 0;
            // The Edge engine runs with the capture button hidden.
            if (browser == Browser.EdgeBrowser)
            {
                tableauParams.ShowCaptureButton = false;
            }
            // Message and the busy indicator are set through ApplicationDispatcher rather than
            // directly from this async method.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                Message = "Fetching Filters";
                BusyModel.SetBusyIndicator(true, "Fetching Filters....");
            });

            string wrkshts = Selvivik.Entities.SeleniumDriverPool.Modify_names(WorksheetsCollection);
            // Convert Steps to JS Commands
            var responseDataTable = tabService.GetVizFilters_StepsTemplate(true, wrkshts, selectedBias, tableauParams);

            // AddApiParameters fills jsAPI.dataTable with the command rows that the step template
            // produced.
            jsAPI.AddApiParameters(new ApiParameters(url, "", 1000, false, Selvivik.Data.ResponseData.foreachRowAdHoc), responseDataTable.ToArray(), true);

            DataTable tab = tabService.SeleniumCommandsSchemaStructure;
            // Rows are copied by ItemArray, so the columns of jsAPI.dataTable must match
            // SeleniumCommandsSchemaStructure in order and type.
            foreach (var row in jsAPI.dataTable.Select())
            {
                tab.Rows.Add(row.ItemArray);
            }

            Dictionary<string, dynamic> returnValue = null;

            // The Chrome path uses headless CefSharp. Edge and CefSharp receive PostMessage as a
            // callback, and any other value falls back to the Selenium steps. Every result is cast
            // with "as", so a result that is not a dictionary becomes null.
            if (browser == Browser.Chrome)
            {
                returnValue = tabService.ExecuteUsing_Cefsharp_HeadlessBrowser(newBIConnection, tab, Guid.NewGuid().ToString()) as Dictionary<string, dynamic>;
            }
            else if (browser == Browser.EdgeBrowser)
            {
                PostCallBack = PostMessage;

                returnValue = tabService.ExecuteUsing_EdgeBrowser(newBIConnection, tab, String.Empty, Guid.NewGuid().ToString(), false, BrowserControl, PostCallBack) as Dictionary<string, dynamic>;
            }
            else if (browser == Browser.CefSharp)
            {
                var browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), browser, browserTimeout, newBIConnection.Mapping);
                PostCallBack = PostMessage;
                returnValue = tabService.ExecuteUsing_Cefsharp_WPFBrowser(newBIConnection, browserProperties, tab, String.Empty, false, PostCallBack) as Dictionary<string, dynamic>;
            }
            else
            {
                returnValue = tabService.ExecuteSeleniumSteps(newBIConnection, tab, true) as Dictionary<string, dynamic>;
            }

            // An "Error" entry only sets Message, and parsing still continues.
            if (returnValue.ContainsKey("Error"))
            {
                Message = returnValue["Error"].ToString();
            }

            Dictionary<string, object> responseData = new Dictionary<string, object>();
            // This check reads the browser from newBIConnection.SelectedBrowser, not from the
            // configured value above. Edge may return the data as JSON text or as a key/value
            // collection. If both attempts fail, responseData stays empty and no filters are
            // found.
            if (newBIConnection.SelectedBrowser == Browser.EdgeBrowser)
            {
                try
                {
                    responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(returnValue["responseData"].ToString());
                }
                catch
                {
                    try
                    {
                        responseData = (returnValue["responseData"] as ICollection<KeyValuePair<string, dynamic>>).ToDictionary(e => e.Key, e => e.Value);
                    }
                    catch
                    { }
                }
            }
            else
            {
                responseData = (returnValue["responseData"] as ICollection<KeyValuePair<string, dynamic>>).ToDictionary(e => e.Key, e => e.Value);
            }

            try
            {
                // The engine's complete log is written at Debug level, and any failure while
                // logging it is ignored.
                if (responseData.ContainsKey("CompleteLog"))
                {
                    dynamic completeLog = responseData["CompleteLog"];
                    if (completeLog != null)
                    {
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, completeLog);
                    }
                }
            }
            catch
            { }

            List<TableauFilter> distinctFilters = new List<TableauFilter>();
            // With no worksheets, or none selected, every response key containing "_Filters" is
            // used. Otherwise only keys formed from a selected worksheet's URL-decoded name plus
            // "_Filters" are read.
            if (WorksheetsCollection.Count == 0 || WorksheetsCollection.Where(s => s.Selected).Count() == 0)
            {
                List<TableauFilter> filters = new List<TableauFilter>();
                foreach (KeyValuePair<string, dynamic> response in responseData)
                {
                    if (response.Key.Contains("_Filters"))
                    {
                        var responseValue = response.Value;
                        // Edge values are JSON text, which is parsed with JToken.Parse and turned
                        // back into a string before deserialising. This check reads BIConnection
                        // rather than newBIConnection.
                        if (BIConnection.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            responseValue = JToken.Parse(responseValue);
                            responseValue = responseValue.ToString();
                        }
                            // There is no try block in this branch, so a value that fails to
                            // deserialise leaves the method with an exception.
                            filters = JsonConvert.DeserializeObject<List<TableauFilter>>(responseValue, new FilterValueConverter());
                        foreach (var filter in filters)
                        {
                            // The first filter with a given name wins. If sheets A and B both
                            // return "Region", only the one enumerated first is kept.
                            if (distinctFilters.Where(s => s.Name == filter.Name).Count() == 0)
                            {
                                distinctFilters.Add(filter);
                            }
                        }
                    }
                }
            }
            else
            {
                List<TableauFilter> filters = new List<TableauFilter>();
                foreach (var collection in WorksheetsCollection.Where(s => s.Selected))
                {
                    if (responseData.ContainsKey($"{HttpUtility.UrlDecode(collection.Name)}_Filters"))
                    {
                        dynamic responseValue = responseData[$"{HttpUtility.UrlDecode(collection.Name)}_Filters"];
                        if (responseValue != null)
                        {
                            // Here a parse failure is logged and only that worksheet is skipped;
                            // the remaining worksheets are still processed.
                            try
                            {
                                if (BIConnection.SelectedBrowser == Browser.EdgeBrowser)
                                {
                                    responseValue = JToken.Parse(responseValue);
                                    responseValue = responseValue.ToString();
                                }
                                    filters = JsonConvert.DeserializeObject<List<TableauFilter>>(responseValue, new FilterValueConverter());

                                foreach (var filter in filters)
                                {
                                    if (distinctFilters.Where(s => s.Name == filter.Name).Count() == 0)
                                    {
                                        distinctFilters.Add(filter);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }

                        }

                    }
                }
            }
            // Only filters that take multiple values are left enabled.
            distinctFilters.ToList().ForEach(e => { e.IsEnabled = e.MultiValue ? true : false; });
            // OrderBy is stable, so filters with the same Order_Number keep the order in which
            // they were found.
            FiltersCollection =  new ObservableCollection<TableauFilter>(distinctFilters.OrderBy(p=>p.Order_Number));
            // This call is made directly, not through ApplicationDispatcher as when the indicator
            // was switched on.
            BusyModel.SetBusyIndicator(false);
        }
    }
}
