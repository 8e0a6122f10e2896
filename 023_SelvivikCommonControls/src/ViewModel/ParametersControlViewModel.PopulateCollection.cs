/*
 * Fetches the workbook parameters of the Tableau view at ReportUrl and publishes them as
 * ParametersCollection. PopulatePaameterCollection builds a viz URL from a clone of BIConnection
 * and turns step templates into rows of a command table. It runs that table in the browser kind
 * named by the SeleniumBrowserType setting, then unpacks the "Workbook_Parameters" JSON from the
 * returned "responseData". Along the way it writes the view model's Message, PostCallBack and
 * ParametersCollection, and it clears the busy indicator when it exits.
 */
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common;
using Selvivik.Common.Data;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FuzzySharp;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Data;
using System.Web;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        private async Task PopulatePaameterCollection()
        {
            try
            {
            var updatedBIModel = (BIModel)BIConnection.Clone(true);
            // Drops the last path segment of ReportUrl, so "a/b/Sales" becomes "a/b" and the sheet
            // name below is then "b". ReportUrl must contain a slash, or LastIndexOf returns -1
            // and Substring throws.
            updatedBIModel.tableau_content_url = ReportUrl.Substring(0, ReportUrl.LastIndexOf('/'));

            TableauDataService _tableauService = new TableauDataService();
            
            List<TableauParameter> parametersList = new List<TableauParameter>();
            var containerState = updatedBIModel.tableau_content_url.Split('/');
            var sheetname = containerState.Last();
            // The interpolation yields the literal text "maxrows=0".
            var queryString = $"maxrows={0}";

            // For sheet "My Sheet" this gives "maxrows=0&sheet=My+Sheet&maxrows=0&:refresh=false",
            // since HttpUtility.UrlEncode turns a space into a plus sign.
            var additionalQueryString = $"{queryString}&sheet={HttpUtility.UrlEncode(sheetname)}&maxrows=0&:refresh=false";

            TableauDataService tableauService = new TableauDataService();
            TableauJSApiManager tableauJSApiManager = new TableauJSApiManager();

            // The query string starts with "maxrows", so TrimStart('&') leaves it unchanged and it
            // is appended directly to the dashboard URL.
            var vizurl = tableauService.ConstructDashboardUrl(updatedBIModel) + additionalQueryString.TrimStart('&');
            var tiParameters = new TableauInitializationParameters(vizurl);
            tiParameters.WorksheetName = SeleniumDriverPool.Modify_names(sheetname);
            tiParameters.MaxRows = 0;
            var sveParams = tableauService.GetVizParameters_StepsTemplate(true, tiParameters);
            // Registers the step parameters with the manager, whose dataTable then holds the
            // command rows copied below.
            tableauJSApiManager.AddApiParameters(new ApiParameters(vizurl, "", 1000, false, ResponseData.None), sveParams.ToArray(), true);

            var table = tableauService.SeleniumCommandsSchemaStructure;
            // Copies each command row into the service's schema table, which is the table handed
            // to every execution method in the switch.
            foreach (DataRow item in tableauJSApiManager.dataTable.Select())
            {
                table.Rows.Add(item.ItemArray);
            }

            Browser selectedBrowser = Browser.CefSharp;
            var browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            // Enum.Parse needs the setting to be an exact Browser name and throws otherwise, so
            // the CefSharp default above is always replaced.
            selectedBrowser = (Browser)Enum.Parse(typeof(Browser), browserType);
            var browserTimeOut = 0;
            // If the timeout setting is not an integer, browserTimeOut stays 0; only the CefSharp
            // branch uses it.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);

            dynamic vizData = null;
            // Every branch passes the same command table. Edge and CefSharp also hand over
            // PostMessage as the callback, and the Headless, Edge and CefSharp branches each get a
            // fresh GUID.
            switch (selectedBrowser)
            {
                case Browser.PhantomJs:
                case Browser.IE:            
                case Browser.Chrome:
                case Browser.Firefox:
                case Browser.HeadlessChrome:
                    {
                        vizData = tableauService.ExecuteSeleniumSteps(updatedBIModel, table, true);
                        break;
                    }
                case Browser.Headless:
                    {
                        vizData = tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(updatedBIModel, table, Guid.NewGuid().ToString());
                        break;
                    }
                case Browser.EdgeBrowser:
                    {
                        PostCallBack = PostMessage;
                        vizData = tableauService.ExecuteUsing_EdgeBrowser(updatedBIModel, table, string.Empty, Guid.NewGuid().ToString(), false, BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostCallBack);
                        break;
                    }
                case Browser.CefSharp:
                    {
                        var browserProp = new BrowserProperties(Guid.NewGuid().ToString(), selectedBrowser, browserTimeOut, updatedBIModel.Mapping);
                        PostCallBack = new PostMessageDelegate(PostMessage);
                        vizData = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(updatedBIModel, browserProp, table, String.Empty, false, PostCallBack);
                        break;
                    }
                default:
                    {
                        vizData = tableauService.ExecuteSeleniumSteps(updatedBIModel, table, true);
                        break;
                    }
            }
            Dictionary<string, object> seleniumResults = vizData as Dictionary<string, object>;
            // An "Error" entry is shown through Message, but processing continues with the same
            // result dictionary.
            if (seleniumResults.ContainsKey("Error"))
            {
                this.Message = seleniumResults["Error"].ToString();
            }

            Dictionary<string, object> responseData = new Dictionary<string, object>();
            // This branch follows the model's SelectedBrowser, not the configured browser chosen
            // above.
            if (updatedBIModel.SelectedBrowser == Browser.EdgeBrowser)
            {
                try
                {

                    // Edge may return responseData as JSON text. If that doesn't parse, the value
                    // is read as a key/value collection instead, and if that fails too,
                    // responseData stays empty.
                    responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(seleniumResults["responseData"].ToString());
                }
                catch
                {
                    try
                    {
                        ICollection<KeyValuePair<string, object>> dictionaries = seleniumResults["responseData"] as ICollection<KeyValuePair<string, object>>;
                        var get = dictionaries;
                        responseData = get.ToDictionary(e => e.Key, e => e.Value);
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                // Other browsers are expected to return responseData as a key/value collection
                // already.
                ICollection<KeyValuePair<string, object>> dictionaries = seleniumResults["responseData"] as ICollection<KeyValuePair<string, object>>;
                var get = dictionaries;
                responseData = get.ToDictionary(e => e.Key, e => e.Value);
            }

            List<TableauFilter> filtersList = new List<TableauFilter>();
            // Without a non-null "Workbook_Parameters" entry, ParametersCollection is left as it
            // was.
            if (responseData.ContainsKey("Workbook_Parameters"))
            {

                if (responseData["Workbook_Parameters"] != null)
                {
                    try
                    {
                        dynamic paramData = responseData["Workbook_Parameters"];
                        if (BIConnection.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            // For Edge the value is parsed and turned back into a string before it
                            // is deserialized.
                            JToken parsedData = JToken.Parse(paramData);
                            paramData = parsedData.ToString();
                        }
                        List<TableauParameter> _collection = JsonConvert.DeserializeObject<List<TableauParameter>>(paramData);
                        _collection.ToList().ForEach(f =>
                        {
                            // Each zero Order_Number gets the current maximum plus one. Because
                            // the items are updated in turn, orders 0, 3, 0 become 4, 3, 5.
                            f.Order_Number = (f.Order_Number == 0) ? _collection.Any() ? _collection.Max(x => x.Order_Number) + 1 : 1 : f.Order_Number;
                        });
                        // OrderBy is stable, so parameters with equal order numbers keep their
                        // JSON order.
                        ParametersCollection = new ObservableCollection<TableauParameter>(_collection.OrderBy(p => p.Order_Number));
                    }
                    catch (Exception erp)
                    {
                        // Any parse or deserialization failure is logged, and the previous
                        // ParametersCollection is kept.
                        Logger4Net.WriteException(erp);
                    }
                }
            }

            }
            finally
            {
            // The busy indicator is cleared here at the end, also when an exception is thrown
            // earlier.
            BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
