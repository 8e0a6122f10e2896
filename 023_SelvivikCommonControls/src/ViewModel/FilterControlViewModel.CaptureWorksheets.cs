/*
 * Captures the filters of a Tableau view for the selected worksheets. ExecuteCapture works on a
 * clone of the functional test case's BI connection and points its content URL at the parent
 * task's BI object. It combines that URL with capture parameters, the selected filters and the
 * selected marks into capture steps. The steps run either in an embedded CefSharp browser or
 * through GetSheetDataFromViz. The per-sheet "_Filters" JSON in the response is then merged into
 * filtersList on the application dispatcher, and any exception escaping the outer try is only
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;


namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        #region Capture Worksheets
        private void ExecuteCapture()
        {
            try
            {

                BIModel newModel = (BIModel)functionalTC.BIConnection.Clone();

                _ = (TableauObject)functionalTC.BiObject;
                // The URL is rewritten on the clone, not on functionalTC.BIConnection itself.
                newModel.tableau_content_url = self.CurrentJob.ParentTask.BiObject.Path;

                // Adding 8, the length of "/sheets/", moves the index just past that segment. If
                // the segment is absent, IndexOf gives -1 and the index becomes 7.
                var index = newModel.tableau_content_url.IndexOf("/sheets/") + 8;

                var viewname = newModel.tableau_content_url.Substring(index, newModel.tableau_content_url.Length - index);

                // With ".../sheets/Book/Sheet1/extra", viewname is "Book/Sheet1/extra", which
                // splits into 3 parts. The URL is then cut at its last '/' to
                // ".../sheets/Book/Sheet1"; other part counts leave the URL as it was.
                if (viewname.Split('/').Length == 3)
                {
                    newModel.tableau_content_url = newModel.tableau_content_url.Substring(0, newModel.tableau_content_url.LastIndexOf('/'));
                }



                String resolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();


                // Only the first selected worksheet name goes into the URL. With none selected,
                // FirstOrDefault yields null and the concatenation inserts nothing after
                // "sheetName=".
                string dashBoardInitializeParams = "&:size=" + resolution + "&toolbar=no&sheetName=" + self.WorksheetsCollection.Where(w => w.Selected).Select(s => s.Name).FirstOrDefault() + "&capture=yes:n:y";

                string winName = Entities.SeleniumDriverPool.Modify_names(self.WorksheetsCollection);


                TableauDataService dataReader = new TableauDataService();
                TableauJSApiManager jsApiManager = new TableauJSApiManager();

               
                // The leading '&' is trimmed so the parameter string is appended straight onto the
                // URL returned by ConstructDashboardUrl.
                string modelUrl = dataReader.ConstructDashboardUrl(newModel) + dashBoardInitializeParams.TrimStart('&');
                TableauInitializationParameters parameters = new TableauInitializationParameters(modelUrl);
                parameters.WorksheetName = winName;
                parameters.MaxRows = 0;
                parameters.AllowCapture = true;
                parameters.AllColumns = false;
                parameters.RefreshData = false;
                parameters.CaptureFilters = true;
                // The capture button is hidden only for headless Chrome, which has no visible
                // window to click it in.
                if (newModel.SelectedBrowser == Selvivik.Common.Browser.HeadlessChrome)
                {
                    parameters.ShowCaptureButton = false;
                }
                else
                {
                    parameters.ShowCaptureButton = true;
                }

                // The direct cast throws if GetSettableJobs returns any other collection type, and
                // that exception ends in the outer catch.
                List<JobBase> JobsList = (List<JobBase>)self.CurrentJob.ParentTask.GetSettableJobs();

                List<TableauFilter> selectedFilters = new List<TableauFilter>();
                List<TableauMark> selectedMarks = new List<TableauMark>();

                selectedFilters = self.FiltersCollection.Where(f => f.Selected).ToList();
                // Only the first Marks job is read. Its Data bytes are decoded as UTF-8 JSON into
                // TableauMark objects, and only the selected ones are kept. A parse failure is
                // swallowed, so the capture goes ahead with no marks.
                if (JobsList.Where(s => s.Type == DataOption.Marks).Count() > 0)
                {
                    var marksJob = JobsList.Where(s => s.Type == DataOption.Marks).First();
                    try
                    {
                        var jsonString = System.Text.Encoding.UTF8.GetString(marksJob.Data);
                        var marksCollection = JsonConvert.DeserializeObject<List<TableauMark>>(jsonString.ToString(), new MarkValueConverter());
                        if (marksCollection != null)
                        {
                            selectedMarks = marksCollection.Where(f => f.Selected).ToList();
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                TableauDataService tableauService = new TableauDataService();

                // The sheet name is empty when no worksheet is selected, matching the URL above.
                string sheetName = self.WorksheetsCollection.Where(w => w.Selected).Select(s => s.Name).FirstOrDefault() ?? string.Empty;
                // The trimmed sheet name is passed as both of the first two arguments. The
                // parameters, marks and filters prepared above all shape the returned step table.
                System.Data.DataTable dt = tableauService.PrepareStepsForCapture(sheetName, sheetName, parameters, selectedMarks, selectedFilters, true, false, true);
                self.BusyModel.SetBusyIndicator(true, "Capturing ...");

                var seleniumTimeout = 0;
                // If the configured timeout does not parse, TryParse leaves seleniumTimeout at 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumTimeout);
                BrowserProperties browserProperties = new BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser, seleniumTimeout, functionalTC.BIConnection.Mapping);
                object ResponseData = null;
                // The embedded CefSharp browser is used only on a non-server instance with
                // CefSharp selected. Every other case goes through GetSheetDataFromViz with the
                // unmodified parameter string.
                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
                {
                   
                    ResponseData = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(newModel, browserProperties, dt);
                }
                else
                {
                    ResponseData = tableauService.GetSheetDataFromViz(newModel, dashBoardInitializeParams, dt, true);
                }

                var responseData = ResponseData as Dictionary<string, object>;
                Dictionary<string, object> responseDictionary = new Dictionary<string, object>();
              
                // An "Error" entry is copied to the current job's RunLog and then thrown. The
                // outer catch logs it, so filtersList keeps its previous value.
                if (responseData.ContainsKey("Error"))
                {
                    if (self.CurrentJob != null)
                    {
                        self.CurrentJob.RunLog = responseData["Error"].ToString();
                    }
                    throw new Exception(responseData["Error"].ToString());
                }
                // A CaptureDialogResult other than "true", compared case-insensitively, is logged
                // and ends the method before any filters are read.
                if (responseData.ContainsKey("CaptureDialogResult"))
                {
                    var captureResult = responseData["CaptureDialogResult"].ToString();
                    if (!captureResult.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logger4Net.Write(LogLevel.Error, captureResult);
                        return;
                    }
                }

                // All response parsing and the assignment to filtersList happen inside this
                // dispatched delegate.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    // For headless Chrome, the response payload is first parsed as JSON text and
                    // otherwise read as a key/value collection. If both attempts fail,
                    // responseDictionary stays empty and no filters are found.
                    if (newModel.SelectedBrowser == Selvivik.Common.Browser.HeadlessChrome)
                    {
                        try
                        {
                            responseDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["responseData"].ToString());
                        }
                        catch
                        {
                            try
                            {
                                var rd = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                responseDictionary = rd.ToDictionary(e => e.Key, e => e.Value);
                            }
                            catch
                            {

                            }
                        }
                    }

                    else
                    {
                        // The other browsers are expected to return the payload as a key/value
                        // collection, with no JSON parsing step.
                        var rd = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                        responseDictionary = rd.ToDictionary(e => e.Key, e => e.Value);
                    }



                    dynamic completeLog;


                    try
                    {
                        // A "CompleteLog" entry, if present and non-null, is written to the log at
                        // Error level. Any failure while doing so is ignored.
                        if (responseDictionary.ContainsKey("CompleteLog"))
                        {
                            completeLog = responseDictionary["CompleteLog"];

                            if (completeLog != null)
                            {
                                Logger4Net.Write(LogLevel.Error, completeLog);
                            }


                        }
                    }

                    catch
                    {

                    }
                    List<TableauFilter> allFilters = new List<TableauFilter>();


                    // When there are no worksheets, or none is selected, every response key
                    // containing "_Filters" is read, whatever sheet it belongs to.
                    if (self.WorksheetsCollection.Count == 0 || self.WorksheetsCollection.Where(s => s.Selected).Count() == 0)
                    {
                        List<TableauFilter> filters = new List<TableauFilter>();

                        foreach (var item in responseDictionary)
                        {

                            if (item.Key.Contains("_Filters"))
                            {
                                dynamic val = item.Value;
                                if (newModel.SelectedBrowser == Selvivik.Common.Browser.HeadlessChrome)
                                {
                                    // Headless Chrome gives the filter list as JSON text. It is
                                    // parsed and re-serialized before being deserialized into
                                    // TableauFilter objects.
                                    JToken token = JToken.Parse(val);
                                    val = token.ToString();

                                }
                                List<TableauFilter> sheetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(val, new FilterValueConverter());
                                foreach (TableauFilter filter in sheetFilters)
                                {
                                    // Filters are deduplicated by Name, and the first one
                                    // enumerated wins. If two sheets both report "Region", only
                                    // the first sheet's "Region" filter is kept.
                                    if (allFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                    {
                                        allFilters.Add(filter);
                                    }
                                }


                            }


                        }
                    }

                    else
                    {
                        foreach (var item in self.WorksheetsCollection.Where(s => s.Selected))
                        {
                            // Keys are built from the URL-decoded worksheet name plus "_Filters".
                            // A worksheet named "My%20Sheet" is looked up as "My Sheet_Filters".
                            if (responseDictionary.ContainsKey(string.Format("{0}_Filters", System.Web.HttpUtility.UrlDecode(item.Name))))
                            {
                                dynamic val = responseDictionary[string.Format("{0}_Filters", System.Web.HttpUtility.UrlDecode(item.Name))];
                                if (val != null)
                                {
                                    // A sheet whose filters fail to parse is logged and skipped,
                                    // so the remaining selected sheets still add their filters.
                                    try
                                    {

                                        if (newModel.SelectedBrowser == Selvivik.Common.Browser.HeadlessChrome)
                                        {
                                            JToken token = JToken.Parse(val);
                                            val = token.ToString();

                                        }
                                        List<TableauFilter> sheetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(val, new FilterValueConverter());
                                        foreach (TableauFilter filter in sheetFilters)
                                        {
                                            if (allFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                            {
                                                allFilters.Add(filter);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }

                            }
                        }
                    }
                    // filtersList is replaced as a whole, including by an empty list when no
                    // filters were found.
                    filtersList = allFilters;
                }));
            }
            catch (Exception ext)
            {
                Logger4Net.WriteException(ext);

            }
        }
        #endregion
    }
}
