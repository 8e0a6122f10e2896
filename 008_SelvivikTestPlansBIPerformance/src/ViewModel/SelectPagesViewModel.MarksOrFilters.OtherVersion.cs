/*
 * Captures marks and/or filters for one test page by opening it in a browser and reading the
 * result of the capture. The browser type comes from configuration and from the test case's
 * selected browser. For Edge or CefSharp, the method first subscribes to the test case's
 * browser-change event and checks the connection. A worker thread then builds the content URL, the
 * data string and the initialization parameters, and runs the capture through TableauDataService
 * on one of three execution paths. The capture counts as successful when the output holds a
 * CaptureDialogResult that parses to true. The busy state is cleared and the event handler is
 * removed in the finally block.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Web;

using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;

using Selvivik.Entities;

using Selvivik.Common.Logging;

using OBJ = System.Collections.Generic.Dictionary<string, object>;
using Selvivik.Data;
using BO = Selvivik.Common.Database.BusinessObjectDatabaseConnection;
using Selvivik.Common.Database;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Lib;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls.Charting;
using System.Windows.Interop;
using System.Windows.Input.StylusPlugIns;
#endregion

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Returns (success, capture output). The result stays (false, empty dictionary) when the
        /// connection check fails or when an exception occurs outside the worker task.
        /// </summary>
        public async Task<Tuple<bool, OBJ>> CaptureMarksOrFilters(PerformanceModel testCase, bool captureMarks, bool captureFilters)
        {
            Tuple<bool, OBJ> captureResult = Tuple.Create(false, new Dictionary<string, object>());
            try
            {
                string browserType = ConfigSharedData.Instance.ConfigSettings["MarksFiltersSeleniumBrowserType"].ToString();
                // The setting must name a Browser enum member; otherwise Enum.Parse throws, and
                // the outer catch logs the error and shows an alert.
                var browser_type = (Browser)Enum.Parse(typeof(Browser), browserType);
                // It is enough for either the configured browser or the test case's selected
                // browser to be Edge or CefSharp. For example, a non-Edge setting combined with
                // SelectedBrowser Edge still takes this branch.
                if (browser_type.Equals(Browser.EdgeBrowser) || testCase.BIModel.SelectedBrowser.Equals(Browser.EdgeBrowser)
                                || browser_type.Equals(Browser.EdgeBrowser) || testCase.BIModel.SelectedBrowser.Equals(Browser.EdgeBrowser)
                                || browser_type.Equals(Browser.CefSharp) || testCase.BIModel.SelectedBrowser.Equals(Browser.CefSharp)
                                )
                {
                    testCase.OnBrowserChanged += testCase_OnBrowserChanged;
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    bool connected = true;
                    if (testCase.BIModel != null)
                    {
                        // Only the test case's own BIModel is checked; a null BIModel is treated
                        // as connected.
                        connected = await CheckConnections(new List<BIModel> { testCase.BIModel });
                    }
                    if (!connected)
                    {
                        return captureResult;
                    }
                }
                Is_BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");
                var dashboardResults = await Task.Run(() =>
                {
                    bool success = false;
                    Dictionary<string, object> captureOutput = new Dictionary<string, object>();
                    try
                    {
                        // Works on a clone, so the URL changes below do not alter the test case's
                        // BIModel.
                        BIModel biModel = (BIModel)testCase.BIModel.Clone();
                        biModel.tableau_content_url = testCase.PagePath;
                        if (testCase.Model_type != BIModelType.PowerBI)
                        {
                            // For non-PowerBI pages, the last path segment is removed.
                            // "a/sheets/x/y/z" becomes "a/sheets/x/y", whose tail after "/sheets/"
                            // is "x/y".
                            biModel.tableau_content_url = testCase.PagePath.Substring(0, testCase.PagePath.LastIndexOf('/'));
                        }
                        // When "/sheets/" is absent, IndexOf returns -1 and start_Index becomes 7,
                        // so the tail starts at the eighth character.
                        int start_Index = biModel.tableau_content_url.IndexOf("/sheets/") + "/sheets/".Length;
                        var sheetURL = biModel.tableau_content_url.Substring(start_Index, biModel.tableau_content_url.Length - start_Index);
                        // A tail with three segments loses its last one. For example,
                        // "a/sheets/x/y/z" has tail "x/y/z" and is cut to "a/sheets/x/y".
                        if (sheetURL.Split('/').Length == 3)
                        {
                            biModel.tableau_content_url = biModel.tableau_content_url.Substring(0, biModel.tableau_content_url.LastIndexOf('/'));
                        }


                        #region CaptureDataSourceParameters
                        var sheetName = string.Empty;
                        if (testCase.Model_type != BIModelType.PowerBI)
                        {
                            sheetName = testCase.PagePath.Split('/').Last();
                        }

                        // With Parameters "a=1" and captureFilters true, data is
                        // "a=1&capture=yes:n:y". A sheet name "Sheet 1" then adds
                        // "&sheetName=Sheet+1", because UrlEncode turns spaces into plus signs.
                        string data = $@"{testCase.Parameters}&capture=yes:n:{(captureFilters ? "y" : "n")}";
                        if (!string.IsNullOrEmpty(sheetName))
                        {
                            data += $@"&sheetName={HttpUtility.UrlEncode(sheetName)}";
                        }

                        TableauDataService tableauService = new TableauDataService();
                        // Unlike sheetName above, this name is taken for PowerBI pages as well; it
                        // is the one passed to the step preparation.
                        string sheetname = testCase.PagePath.Split('/').Last();
                        string url = tableauService.ConstructDashboardUrl(biModel);
                        TableauInitializationParameters parameters = new TableauInitializationParameters(url);
                        // A default selection is applied only when no worksheet is selected: the
                        // first worksheet under AssumeGlobalFilters, otherwise all of them. An
                        // existing selection is kept.
                        if (testCase.Properties.WorksheetsList.Count() > 0)
                        {
                            if (testCase.Properties.WorksheetsList.Where(w => w.Selected).Count() == 0)
                            {
                                if (Settings.AssumeGlobalFilters)
                                {
                                    testCase.Properties.WorksheetsList[0].Selected = true;
                                }
                                else
                                {
                                    testCase.Properties.WorksheetsList.ToList().ForEach(w => w.Selected = true);
                                }
                            }
                        }
                        parameters.WorksheetName = SeleniumDriverPool.Modify_names(testCase.Properties.WorksheetsList);
                        parameters.AllowCapture = true;
                        parameters.CaptureMarks = captureMarks;
                        parameters.CaptureFilters = captureFilters;
                        parameters.DataSetType = testCase.Data_ResultSet.ToString();
                        parameters.AllColumns = false;
                        parameters.RefreshData = false;
                        parameters.DownloadDefaultFilters = false;

                        Is_BusyModel.SetBusyIndicator(true, "Capturing ...");

                        int seleniumBrowserTimeOut = 0;
                        // A non-numeric timeout setting leaves the timeout at 0.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);
                        var properties = new BrowserProperties(biModel.Id + "_" + biModel.ActualUserName + "_Capture", browser_type,
                            seleniumBrowserTimeOut, biModel.Mapping);
                        Logger4Net.Write(LogLevel.Debug, $@"Capturing using {properties.BrowserType} browser.");

                        object results = null;
                        // Edge is tested first, so it takes precedence over CefSharp. The capture
                        // runs inside the test case's BrowserControl, with PostMessage as the
                        // callback and the capture button hidden.
                        if (browser_type == Browser.EdgeBrowser || testCase.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            parameters.ShowCaptureButton = false;
                            testCase.PostCallBack = testCase.PostMessage;
                            var steps = tableauService.PrepareStepsForCapture(sheetname, testCase.PageName, parameters, new List<TableauMark>(), new List<TableauFilter>(), true, true, true);
                            results = tableauService.ExecuteUsing_EdgeBrowser(biModel, steps, data, Guid.NewGuid().ToString(), true, testCase.BrowserControl, testCase.PostCallBack);
                        }
                        else if (browser_type == Browser.EdgeBrowser || testCase.BIModel.SelectedBrowser == Browser.EdgeBrowser
                            || browser_type == Browser.CefSharp || testCase.BIModel.SelectedBrowser == Browser.CefSharp)
                        {
                            parameters.ShowCaptureButton = false;
                            testCase.PostCallBack = testCase.PostMessage;
                            var steps = tableauService.PrepareStepsForCapture(sheetname, testCase.PageName, parameters, new List<TableauMark>(), new List<TableauFilter>(), true, true, true);
                            var wpfproperties = new BrowserProperties(Guid.NewGuid().ToString(), browser_type,
                            seleniumBrowserTimeOut, biModel.Mapping);
                            results = tableauService.ExecuteUsing_Cefsharp_WPFBrowser(biModel, wpfproperties, steps, data, true, testCase.PostCallBack);
                        }
                        else
                        {
                            // Any other browser runs the scripts in a single instance with the
                            // capture button shown.
                            parameters.ShowCaptureButton = true;
                            var _steps = tableauService.PrepareStepsForCapture(sheetname, testCase.PageName, parameters, new List<TableauMark>(), new List<TableauFilter>(), true, true, true);
                            results = tableauService.ExecuteSeleniumScripts_SingleInstance(biModel, properties, data, _steps);
                        }

                        // A null or non-dictionary result leaves captureOutput null. The lookup
                        // below then throws into the catch, so the task returns false with a null
                        // dictionary.
                        captureOutput = results as Dictionary<string, object>;
                        captureOutput.ContainsKey("Error");

                        if (captureOutput.ContainsKey("CaptureDialogResult"))
                        {
                            // Read through dynamic so a string value can go to bool.TryParse. Only
                            // "true" in any letter case sets success; a missing key or any other
                            // text leaves it false.
                            dynamic x = captureOutput["CaptureDialogResult"];
                            bool.TryParse(x, out success);
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);

                    }
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                    return Tuple.Create(success, captureOutput);
                });
                captureResult = dashboardResults;
            }
            catch (Exception ex)
            {
                // Failures outside the worker task, such as enum parsing or the connection check,
                // are logged and shown in an alert on the UI thread.
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                // Also runs after the early return on a failed connection, so the "Checking
                // Connection" indicator does not stay visible.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                
                // Removing a handler that was never added has no effect, so this is also correct
                // for the paths that never subscribed.
                testCase.OnBrowserChanged -= testCase_OnBrowserChanged;
            }
            return captureResult;

        }
    }
}
