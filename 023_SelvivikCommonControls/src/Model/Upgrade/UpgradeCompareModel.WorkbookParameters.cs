/*
 * Fetches a Tableau view's workbook parameters and filters by running browser steps, then stores
 * them on this model. It reads a row limit, edits a clone of ConnectionOneModel, and picks an
 * execution call by format and selected browser. The response is turned into a dictionary, and any
 * top-level Error is recorded. ParametersCollection is filled only when requested and still empty.
 * Filters are read from keys named after the decoded sheet names plus "_Filters", kept once per
 * name, and saved as UTF-8 JSON in FiltersData. Any exception is logged and swallowed.
 */
using Selvivik.CommonControls.Converter;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Extract the Workbook Parameters &amp; Filters along with Filters for the Data sheets
        /// </summary>
        public void ExtractWorkBookParameters()
        {
            try
            {
                // A positive setting wins; otherwise the "MaxRowsCount" config value is used, and
                // a failed parse leaves maxRowsCount at 0.
                int maxRowsCount = Settings.CompareRowsCount;

                if (maxRowsCount <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                }

                dynamic responseData = null;
                var dataService = new TableauDataService();

                // The URL changes below are made on the object returned by Clone, not on
                // ConnectionOneModel itself.
                Selvivik.Entities.BIModel biModelClone = (Selvivik.Entities.BIModel)ConnectionOneModel.Clone();

                // The DATA format keeps the model's own tableau_content_url and passes no sheet
                // query, so these calls get string.Empty or no parameter string.
                if (ModelType == BIModelType.Tableau && SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    biModelClone.tableau_content_url = tableau_content_url;

                    DataTable dtSelenium = GetSeleniumStepsForRun(biModelClone);
                    if (biModelClone.SelectedBrowser == Browser.Headless)
                    {
                        // The GUID is joined to the format text before formatting, so plan 5, case
                        // 7 and name "Sales" give "5_7_Sales" followed directly by the GUID.
                        responseData = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(biModelClone, dtSelenium, string.Format("{0}_{1}_{2}" + Guid.NewGuid(), TestPlan.Id, TestCaseId, Name));
                    }
                    else if (biModelClone.SelectedBrowser == Browser.CefSharp)
                    {
                        int SeleniumPageTimeOut = 0;
                        // TryParse leaves SeleniumPageTimeOut at 0 when the config value is not a
                        // number.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out SeleniumPageTimeOut);

                        // The callback is stored in PostCallBack and also passed to the browser
                        // call.
                        PostCallBack = new Common.DelegateFactory.PostMessageDelegate(PostMessage);

                        BrowserProperties browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), biModelClone.SelectedBrowser, SeleniumPageTimeOut, ConnectionOneModel.Mapping);
                        responseData = dataService.ExecuteUsing_Cefsharp_WPFBrowser(biModelClone, browserProperties, dtSelenium, string.Empty, false, PostCallBack);

                    }
                    else if (biModelClone.SelectedBrowser == Browser.Edge)
                    {
                        PostCallBack = new Common.DelegateFactory.PostMessageDelegate(PostMessage);
                        responseData = dataService.ExecuteUsing_EdgeBrowser(biModelClone, dtSelenium, string.Empty,
                                                    string.Format("{0}_{1}_{2}" + Guid.NewGuid(), TestPlan.Id, TestCaseId, Name), false, BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostCallBack);
                    }
                    else
                    {
                        // Any other browser value runs the steps through ExecuteSeleniumSteps.
                        responseData = dataService.ExecuteSeleniumSteps(biModelClone, dtSelenium, true);
                    }
                }
                else
                {
                    // This drops the last path segment, then checks the text after "/sheets/". For
                    // "a/sheets/X/Y/Z/S", the URL becomes "a/sheets/X/Y/Z". The sheet part "X/Y/Z"
                    // has three segments, so it is cut again to "a/sheets/X/Y". A ReportPath with
                    // no '/' makes Substring throw, which ends in the outer catch.
                    biModelClone.tableau_content_url = ReportPath.Substring(0, ReportPath.LastIndexOf('/'));
                    int sheetNameLoc = biModelClone.tableau_content_url.IndexOf(@"/sheets/") + 8;
                    string sheetName = biModelClone.tableau_content_url.Substring(sheetNameLoc, biModelClone.tableau_content_url.Length - sheetNameLoc);
                    if (sheetName.Split(new char[] { '/' }).Length == 3)
                    {
                        biModelClone.tableau_content_url = biModelClone.tableau_content_url.Substring(0, biModelClone.tableau_content_url.LastIndexOf('/'));
                    }
                    // For a last segment "My Sheet" and a limit of 1000, the result is Parameters
                    // + "&sheet=My+Sheet&maxrows=1000", because UrlEncode turns spaces into '+'.
                    string mParams = Parameters + "&sheet=" + System.Web.HttpUtility.UrlEncode(ReportPath.Split('/').Last()) + "&maxrows=" + maxRowsCount;

                    DataTable dtSelenium = GetSeleniumStepsForRun(biModelClone);
                    if (biModelClone.SelectedBrowser == Browser.Headless)
                    {
                        responseData = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(biModelClone, dtSelenium, string.Format("{0}_{1}_{2}" + Guid.NewGuid(), TestPlan.Id, TestCaseId, Name));
                    }
                    else if (biModelClone.SelectedBrowser == Browser.CefSharp)
                    {
                        PostCallBack = new Common.DelegateFactory.PostMessageDelegate(PostMessage);

                        int SeleniumPageTimeOut = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out SeleniumPageTimeOut);

                        BrowserProperties browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), biModelClone.SelectedBrowser, SeleniumPageTimeOut, ConnectionOneModel.Mapping);
                        responseData = dataService.ExecuteUsing_Cefsharp_WPFBrowser(biModelClone, browserProperties, dtSelenium, mParams, false, PostCallBack);
                    }
                    else if (biModelClone.SelectedBrowser == Browser.Edge)
                    {
                        PostCallBack = new Common.DelegateFactory.PostMessageDelegate(PostMessage);

                        responseData = dataService.ExecuteUsing_EdgeBrowser(biModelClone, dtSelenium, mParams,
                                                            string.Format("{0}_{1}_{2}" + Guid.NewGuid(), TestPlan.Id, TestCaseId, Name), false, BrowserControl as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl, PostCallBack);
                    }
                    else
                    {
                        responseData = dataService.GetSheetDataFromViz(biModelClone, mParams, dtSelenium, true);
                    }
                }

                // A null response leaves the parameters, filters and Error unchanged.
                if (responseData == null) { return; }
                Dictionary<string, object> responseDictionary = new Dictionary<string, object>();


                // For Edge, the inner value is first parsed as JSON text, then read as a key/value
                // collection. If both fail, responseDictionary stays empty and no parameters or
                // filters are found.
                if (biModelClone.SelectedBrowser == Browser.Edge)
                {
                    try
                    {
                        responseDictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["responseData"].ToString());
                    }
                    catch
                    {
                        try
                        {

                            var items = responseData["responseData"] as ICollection<KeyValuePair<String, Object>>;
                            responseDictionary = items.ToDictionary(e => e.Key, e => e.Value);
                        }
                        catch { }
                    }
                }
                else
                {
                    // If the inner value is not a key/value collection, `as` yields null and
                    // ToDictionary throws, which ends in the outer catch.
                    var items = responseData["responseData"] as ICollection<KeyValuePair<String, Object>>;
                    responseDictionary = items.ToDictionary(e => e.Key, e => e.Value);
                }

                // Error is read from the outer response, not from the inner responseData
                // dictionary.
                Dictionary<string, object> dataObjectData = responseData as Dictionary<string, object>;
                if (dataObjectData.ContainsKey("Error"))
                {
                    Error = dataObjectData["Error"].ToString();
                }

                // Existing parameters are never replaced; they are loaded only when GetParameters
                // is set and the collection is empty.
                if (Settings.GetParameters && ParametersCollection.Count <= 0 && responseDictionary.ContainsKey("Workbook_Parameters"))
                {
                    dynamic workbookParams = responseDictionary["Workbook_Parameters"];

                    if (workbookParams != null)
                    {
                        if (ConnectionOneModel.SelectedBrowser == Browser.Edge)
                        {
                            // The Edge value is parsed and written back out as JSON text before it
                            // is turned into TableauParameter objects.
                            Newtonsoft.Json.Linq.JToken jsonObject = Newtonsoft.Json.Linq.JToken.Parse(workbookParams);
                            workbookParams = jsonObject.ToString();
                        }

                        ParametersCollection = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauParameter>>(workbookParams);
                    }
                }
                // Filters from every sheet collect here, and the first filter seen with a given
                // Name wins.
                List<TableauFilter> WorkbookFilters = new List<TableauFilter>();
                if (ModelType == BIModelType.Tableau && SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Each child's key uses its URL-decoded name, so a child named "Sales%20Map"
                    // is looked up as "Sales Map_Filters".
                    foreach (UpgradeCompareModel model in Children)
                    {

                        // FiltersData is assigned only after the loop, so this null check lets
                        // every child add its filters in one call.
                        if (Settings.GetFilters && FiltersData == null && responseDictionary.ContainsKey(System.Web.HttpUtility.UrlDecode(model.Name) + "_Filters"))
                        {
                            dynamic filtersData = responseDictionary[System.Web.HttpUtility.UrlDecode(model.Name) + "_Filters"];
                            if (filtersData != null)
                            {
                                // FilterValueConverter is used when reading the filter values from
                                // the JSON.
                                List<TableauFilter> filters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauFilter>>(filtersData, new FilterValueConverter());
                                foreach (TableauFilter filter in filters)
                                {
                                    // A filter whose Name is already in WorkbookFilters is
                                    // skipped, so a filter shared by two sheets is stored once.
                                    if (WorkbookFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                    {
                                        WorkbookFilters.Add(filter);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (Settings.GetFilters && FiltersData == null && responseDictionary.ContainsKey(System.Web.HttpUtility.UrlDecode(Name) + "_Filters"))
                {
                    // Outside the DATA format, only this model's own decoded name is used to find
                    // its filters.
                    dynamic filtersData = responseDictionary[System.Web.HttpUtility.UrlDecode(Name) + "_Filters"];
                    if (filtersData != null)
                    {

                        List<TableauFilter> filters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauFilter>>(filtersData, new FilterValueConverter());
                        foreach (TableauFilter filter in filters)
                        {
                            if (WorkbookFilters.Where(f => f.Name == filter.Name).Count() == 0)
                            {
                                WorkbookFilters.Add(filter);
                            }
                        }
                    }
                }

                // When no filters are found, FiltersData stays null, so a later call can still
                // fill it.
                if (WorkbookFilters != null && WorkbookFilters.Count > 0)
                {
                    string jsondata = Newtonsoft.Json.JsonConvert.SerializeObject(WorkbookFilters);
                    if (jsondata.Trim() == "[]")
                        jsondata = string.Empty;
                    // The filters are stored as UTF-8 bytes of their JSON array.
                    FiltersData = System.Text.Encoding.UTF8.GetBytes(jsondata);
                }
            }
            catch (Exception ex)
            {
                // Work done before the failure stays in place, such as an Error or
                // ParametersCollection that was already set.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
