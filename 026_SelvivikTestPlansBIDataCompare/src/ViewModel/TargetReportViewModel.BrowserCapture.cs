/*
 * Captures a Tableau worksheet in a browser for either the source or the target side of a report
 * comparison, and returns whether the capture dialog succeeded along with the raw result
 * dictionary. The method reads paths, parameters and stored mark and filter JSON from
 * captureModel, builds a connection model and Tableau initialization parameters, and then prepares
 * the login and capture steps. It runs those steps in one of three ways: Edge, CefSharp or
 * Headless, or a Selenium single instance. Errors from the run are copied into
 * captureModel.Message, and the parent view model's busy indicator is switched on before the
 * browser starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls.Models;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.Selenium;
using Newtonsoft.Json;
using System.Security.Claims;
using ICSharpCode.AvalonEdit;
using Selvivik.CommonControls.Converter;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.ViewModel;
using System.Web;
using System.Runtime.InteropServices;


namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Item1 is true only when the result dictionary holds a CaptureDialogResult that parses as
        /// true. Item2 is the dictionary returned by the browser run. If the run fails early, Item2
        /// is an empty dictionary, or null when the output was not a dictionary.
        /// </summary>
        public Tuple<bool, Dictionary<string, object>> CaptureBrowserBased(string category, BusinessObjectsModel bi_model_conn, bool getData, bool usePooling, string all_worksheetnames = "", bool captureMarks = true, bool captureFilters = true)
        {

            bool captureResult = false;
            Dictionary<string, object> captureResults = new Dictionary<string, object>();

            try
            {
                // Starts from the source values, so any category other than "Target" is captured
                // with the source path, parameters, marks and filters.
                string source_path = captureModel.Source_Path;
                BIModelType bitype = captureModel.Source_ModelType;
                string source_parameters = captureModel.Source_Parameters;
                byte[] source_marksdata = captureModel.SourceMarksData;
                byte[] source_filtersData = captureModel.SourceFiltersData;


                // The connection is matched by ActualUserName in UserCollection_Two. If no entry
                // matches, conn_model is null and the Clone call below throws into the catch,
                // which yields false.
                BIModel conn_model = parentTPVM.UserCollection_Two.Where(u => u.ActualUserName == bi_model_conn.ActualUserName).FirstOrDefault();

                if (category.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                {
                    conn_model = parentTPVM.UserCollection_Two.Where(u => u.ActualUserName == bi_model_conn.ActualUserName)
                      .FirstOrDefault();


                    source_path = captureModel.Source_Path;
                    bitype = captureModel.Source_ModelType;
                    source_parameters = captureModel.Source_Parameters;
                    source_marksdata = captureModel.SourceMarksData;
                    source_filtersData = captureModel.SourceFiltersData;
                }

                else if (category.Equals("Target", StringComparison.InvariantCultureIgnoreCase))
                {
                    conn_model = parentTPVM.UserCollection_Two.Where(u => u.ActualUserName == bi_model_conn.ActualUserName)
                      .FirstOrDefault();


                    source_path = captureModel.Target_Path;
                    bitype = captureModel.Target_ModelType;
                    source_parameters = captureModel.Target_Parameters;
                    source_marksdata = captureModel.TargetMarksData;
                    source_filtersData = captureModel.TargetFiltersData;
                }

                // A DATA default format cannot be used with a Tableau source. The user sees an
                // alert, and the method returns false with an empty dictionary before any browser
                // work starts.
                if (captureModel.DefaultFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase) && bitype == BIModelType.Tableau)
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Cannot capture marks for Tableau View".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    return Tuple.Create(captureResult, captureResults);

                }

                // Every later change to the URL, cookies and browser goes to the object returned
                // by Clone rather than to the collection entry.
                BIModel connection_model = (BIModel)conn_model.Clone();
                if ((connection_model.Additional_cookie == null || connection_model.Additional_cookie.Count == 0))
                {
                    // Falls back to the cookies of the first child connection when the clone has
                    // none. First throws when there are no children, and the catch below handles
                    // that.
                    connection_model.Additional_cookie = conn_model.Children.First().Additional_cookie;
                }


                connection_model.tableau_content_url = source_path;
                if (bitype != BIModelType.Tableau)
                {
                    // For non-Tableau models the last path segment is removed, so "a/b/c" becomes
                    // "a/b". A path without '/' makes Substring throw, and the catch handles it.
                    connection_model.tableau_content_url = source_path.Substring(0, source_path.LastIndexOf('/'));

                }



                // Takes everything after "/sheets/" (8 characters). For example,
                // "x/sheets/Wb/View/Extra" gives sheetname "Wb/View/Extra", which splits into 3
                // parts. The check below then trims the URL back to "x/sheets/Wb/View".
                var indexOf = connection_model.tableau_content_url.IndexOf("/sheets/") + 8;
                string sheetname = connection_model.tableau_content_url.Substring(indexOf, connection_model.tableau_content_url.Length - indexOf);

                if (sheetname.Split(new char[] { '/' }).Length == 3)
                {
                    connection_model.tableau_content_url = connection_model.tableau_content_url.Substring(0, connection_model.tableau_content_url.LastIndexOf('/'));
                }

                // Appends the URL-encoded sheet name, the display row limit and a capture flag to
                // the stored parameters. With captureMarks true and GetFilters false, the flag
                // reads "capture=yes:y:n".
                string connection = source_parameters + string.Format("&sheetName={0}&maxrows={1}&capture=yes:{2}:{3}", HttpUtility.UrlEncode(worksheetName), parentTPVM.Settings.DisplayRowsCount, captureMarks ? "y" : "n", parentTPVM.Settings.GetFilters ? "y" : "n");

                connection_model.SelectedBrowser = browser_type;
                int maxrows = parentTPVM.Settings.ReportRowsCount;
                // A report row count of zero or less falls back to the MaxRowsCount config value.
                // If that value does not parse, maxrows stays 0.
                if (maxrows <= 0)
                {
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxrows);
                }

                var tableauDataService = new TableauDataService();

                var url = tableauDataService.ConstructDashboardUrl(connection_model);
                var initParams = new TableauInitializationParameters(url);


                initParams.WorksheetName = SeleniumDriverPool.Modify_names(worksheetName);
                initParams.AllowCapture = true;
                initParams.CaptureMarks = captureMarks;
                initParams.CaptureFilters = true;
                initParams.MaxRows = maxrows;

                initParams.DataSetType = parentTPVM.DataCompare_Model.Data_ResultSet.ToString();
                initParams.AllColumns = false;
                initParams.RefreshData = false;

                connection_model.SelectedBrowser = browser_type;
                // A non-empty list of all worksheet names replaces the single, name-modified
                // worksheet name set above.
                if (!string.IsNullOrEmpty(all_worksheetnames))
                {
                    initParams.WorksheetName = all_worksheetnames;
                }
                ObservableCollection<TableauFilter> Filters = new ObservableCollection<TableauFilter>();
                string jsonFilters = string.Empty;
                // Filters are stored as UTF-8 JSON bytes. When there are none, the empty
                // collection is kept and no filters are applied.
                if (source_filtersData != null && source_filtersData.Length > 0)
                {
                    jsonFilters = Encoding.UTF8.GetString(source_filtersData);

                    Filters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(jsonFilters, new FilterValueConverter());
                }

                List<TableauFilter> selectedFilters = new List<TableauFilter>();
                if (Filters != null)
                {
                    // Only filters marked Selected are passed on, and the loop below narrows each
                    // one to its own selected values. This changes only the deserialized objects,
                    // not the stored bytes.
                    selectedFilters = Filters.Where(f => f.Selected).ToList();
                }
                foreach (TableauFilter filter in selectedFilters)
                {
                    filter.FilterValues = new ObservableCollection<IFilterValue>(filter.FilterValues.Where(f => f.Selected).ToList());
                }

                ObservableCollection<TableauMark> Marks = new ObservableCollection<TableauMark>();
                string jsonMarks = string.Empty;
                // Marks follow the same pattern as filters: the UTF-8 JSON is deserialized with a
                // dedicated converter, and only Selected marks are kept.
                if (source_marksdata != null && source_marksdata.Length > 0)
                {
                    jsonMarks = Encoding.UTF8.GetString(source_marksdata);

                    Marks = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(jsonMarks, new MarkValueConverter());
                }

                List<TableauMark> selectedMarks = new List<TableauMark>();
                if (Marks != null)
                {
                    selectedMarks = Marks.Where(m => m.Selected).ToList();
                }

                parentTPVM.Is_BusyModel.SetBusyIndicator(true, "Capturing ...");
                EventsHandler.RaiseOnBusyCursorChanged(parentTPVM.Test_Plan, new CommonEventArgs { Data = parentTPVM.Test_Plan, IsBusy = true });


                var timeout = 0;
                // If SeleniumBrowserTimeOut does not parse, timeout stays 0 and is passed as is to
                // both browser property sets.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                // The browser identity combines connection id, user name and a suffix. For
                // example, Id 5 and user "u1" give "5_u1_Capture".
                BrowserProperties bp = new BrowserProperties(connection_model.Id + "_" + connection_model.ActualUserName + "_Capture", browser_type, timeout, connection_model.Mapping);
                object captureOutput = null;



                // Edge is chosen if either the passed browser type or the second connection's
                // selection is Edge. Because it is checked first, Edge takes precedence over
                // CefSharp or Headless.
                if ((browser_type == Browser.EdgeBrowser) || (captureModel.BICONN_ID_TWO.SelectedBrowser == Browser.EdgeBrowser))
                {
                    captureModel.OnTargetBrowserChanged += parentTPVM.captureModel_OnTargetBrowserChanged;
                    initParams.ShowCaptureButton = false;
                    initParams.DownloadDefaultFilters = false;
                    // The capture steps are built first. Data download steps are then appended to
                    // the same list only when getData is true, so the download always follows
                    // login and capture.
                    var loginSteps = tableauDataService.PrepareStepsForCapture(worksheetName, "0", initParams, selectedMarks, selectedFilters, parentTPVM.Settings.GetFilters, true, !getData);


                    if (getData)
                    {
                        parentTPVM.IncludeDataDownloadSteps(category, captureModel, connection_model, tableauDataService, loginSteps);
                    }

                    // Only the Edge path clears the pool delegate before sending posts to
                    // Target_PostMessage.
                    captureModel.BrowserPoolDelegate = null;
                    captureModel.Target_PostCallBack = new DelegateFactory.PostMessageDelegate(captureModel.Target_PostMessage);

                    if (captureModel.Target_BrowserControl != null)
                    {
                        // EnableCapture touches the embedded browser control, so it is dispatched
                        // through the application dispatcher rather than called directly.
                        ApplicationDispatcher.Instance.Dispatch(async () =>
                        {
                            captureModel.Target_BrowserControl.EnableCapture();
                        });

                    }
                    captureOutput = tableauDataService.ExecuteUsing_EdgeBrowser(connection_model, loginSteps, connection, Guid.NewGuid().ToString(), true, captureModel.Target_BrowserControl, captureModel.Target_PostCallBack
                        );

                }
                else if ((browser_type == Browser.CefSharp) || (captureModel.BICONN_ID_TWO.SelectedBrowser == Browser.CefSharp) || (browser_type == Browser.Headless) || (captureModel.BICONN_ID_TWO.SelectedBrowser == Browser.Headless))
                {
                    // CefSharp and Headless share this path. It builds the same steps as Edge but
                    // runs them through a separate surface browser.
                    captureModel.OnTargetBrowserChanged += parentTPVM.captureModel_OnTargetBrowserChanged;
                    initParams.ShowCaptureButton = false;
                    //DownloadDefaultFilters
                    initParams.DownloadDefaultFilters = false;
                    var loginSteps = tableauDataService.PrepareStepsForCapture(worksheetName, "0", initParams, selectedMarks, selectedFilters, parentTPVM.Settings.GetFilters, true, !getData);

                    if (getData)
                    {
                        parentTPVM.IncludeDataDownloadSteps(category, captureModel, connection_model, tableauDataService, loginSteps);
                    }

                    captureModel.Target_PostCallBack = new DelegateFactory.PostMessageDelegate(captureModel.Target_PostMessage);

                    if (captureModel.Target_BrowserControl != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(async () =>
                        {
                            captureModel.Target_BrowserControl.EnableCapture();
                        });

                    }
                    
                    // The surface browser gets a fresh GUID as its name key and takes its browser
                    // type and name from the first connection.
                    BrowserProperties surfaceBrowser = new BrowserProperties(System.Guid.NewGuid().ToString(), captureModel.BICONN_ID_ONE.SelectedBrowser, timeout, captureModel.BICONN_ID_ONE.Name);

                    captureOutput = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(connection_model, surfaceBrowser, loginSteps, connection, true, captureModel.Target_PostCallBack);
                }
                else
                {



                    // Any other browser runs through Selenium with Tableau's own capture button
                    // shown. usePooling decides whether a pooled driver is used.
                    initParams.ShowCaptureButton = true;


                    var loginSteps = tableauDataService.PrepareStepsForCapture(worksheetName, "0", initParams, selectedMarks, selectedFilters, parentTPVM.Settings.GetFilters, true, !getData);
                    if (getData)
                    {
                        parentTPVM.IncludeDataDownloadSteps(category, captureModel, connection_model, tableauDataService, loginSteps);
                    }

                    captureOutput = tableauDataService.ExecuteSeleniumScripts_SingleInstance(connection_model, bp, connection, loginSteps, usePooling);
                }

                // If the run returns something other than a dictionary, captureResults becomes
                // null. ContainsKey then throws, and the method returns false with a null
                // dictionary.
                captureResults = captureOutput as Dictionary<string, object>;

                if (captureResults.ContainsKey("Error"))
                {

                    // An Error entry is shown through captureModel.Message but does not end
                    // processing, so a CaptureDialogResult can still be read.
                    captureModel.Message = captureResults["Error"].ToString();
                }



                if (captureResults.ContainsKey("CaptureDialogResult"))
                {

                    // The dialog result is read dynamically and parsed as a boolean. Text such as
                    // "True" sets captureResult, and anything unparseable leaves it false.
                    dynamic captureDialogResult = captureResults["CaptureDialogResult"];

                    bool.TryParse(captureDialogResult, out captureResult);
                }

            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed. The method then returns whatever
                // captureResult and captureResults held when the failure happened.
                Logger4Net.WriteException(ex);
            }
            return Tuple.Create(captureResult, captureResults);
        }
    }
}
