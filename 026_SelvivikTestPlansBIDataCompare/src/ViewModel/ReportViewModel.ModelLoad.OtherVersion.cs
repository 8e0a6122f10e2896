/*
 * Lets the user pick a report for the source or the target side of a data compare, and reads that
 * report's filter data. LoadModel checks the chosen side's connection, then opens a modal
 * RadWindow with a search control that matches the model's software type. It passes the first
 * selected item to OnBIModelDragged as SourceReport or TargetReport, or shows an alert on the
 * dispatcher when nothing was picked. LoadReportData builds a command table with an "open" step
 * followed by filter steps, and runs it through the headless call or GetSheetDataFromViz,
 * depending on SelectedBrowser. On the dispatcher it stores the returned filters as UTF-8 bytes.
 * Both methods raise Is_BusyModel and the busy-cursor event on entry and clear them in finally, so
 * an exception ends the work with no message but still resets the busy state.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// loads the model.
        /// </summary>
        private async void LoadModel(object obj)
        {
            // Every path, including an early return from a failed connection check, reaches the
            // finally block, which turns the busy indicator and cursor off again.
            try
            {
                // Busy state is raised before the await, so the UI shows activity while the
                // connection session is checked.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = true
                });
                // obj is compared after ToUpper, so "source" and "Source" both pick BIModel_One;
                // any other value checks BIModel_Two. A null obj throws on ToString and ends in
                // the catch block.
                bool isBiModelConnected = false;
                if (obj.ToString().ToUpper() == "SOURCE")
                    isBiModelConnected = await CheckConnectionSession(BIModel_One.BI_Type.softwareType, new List<BIModel>() { BIModel_One }.ToList());
                else
                    isBiModelConnected = await CheckConnectionSession(BIModel_Two.BI_Type.softwareType, new List<BIModel>() { BIModel_Two }.ToList());
                // When the connection check returns false, no window opens and the method falls
                // through to finally.
                if (isBiModelConnected)
                {
                    // The indicator text changes from the connection check to loading, and the
                    // cursor event is raised again with IsBusy true.
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                    {
                        Data = this.Test_Plan,
                        IsBusy = true
                    });

                    // One window is set up for all branches: fixed 750 by 500 size, no resizing,
                    // centred on the main window. The Power BI branches overwrite only its Header
                    // before showing it.
                    RadWindow searcyBoxWindow = new RadWindow();
                    searcyBoxWindow.Header = "Tableau Search";
                    searcyBoxWindow.Height = 500;
                    searcyBoxWindow.Width = 750;
                    searcyBoxWindow.Owner = Application.Current.MainWindow;
                    searcyBoxWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    searcyBoxWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                    searcyBoxWindow.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    // The side is re-checked here with the same ToUpper comparison used for the
                    // connection check, so the search runs on the model that was just checked.
                    if (obj.ToString().ToUpper() == "SOURCE")
                    {
                        // Only the TABLEAU and POWER_BI software types open a search; for any
                        // other type no window is shown and only the finally block runs.
                        if (BIModel_One.BI_Type.softwareType.Equals(BISoftware.TABLEAU))
                        {
                            TableauSearch tableauSearch = new TableauSearch(Entities.TPType.DataCompare, BIModel_One, this.DataCompare_Model.DefaultFormat);
                            searcyBoxWindow.Content = tableauSearch;
                            // ShowDialog blocks until the user closes the window, so Selected_List
                            // is read only after the search is finished.
                            searcyBoxWindow.ShowDialog();
                            // Busy state is raised again after the modal dialog closes, because
                            // loading the selected item follows.
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                            {
                                Data = this.Test_Plan,
                                IsBusy = true
                            });
                            // Only the first selected item is used, even when the list holds
                            // several. It is handed to OnBIModelDragged with SourceReport as the
                            // drop target and no further arguments.
                            if (tableauSearch.Selected_List.Count() > 0)
                            {
                                var data = tableauSearch.Selected_List.FirstOrDefault();
                                OnBIModelDragged(data, DataCompareModelType.SourceReport, null, null);
                            }
                            else
                            {
                                // The alert is shown through ApplicationDispatcher so the
                                // RadWindow is created on the UI thread. Its text comes from the
                                // shared message collection by code.
                                var disptcher = ApplicationDispatcher.Instance;
                                disptcher.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = System.Windows.TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                        else if (BIModel_One.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                        {
                            // Before the Power BI search opens, every item that FindItem returns
                            // from the Children tree gets Bookmark_Data set to an empty string.
                            var bimodels = BIModel_One.Children.FindItem(p => p.Children).ToList();
                            bimodels.ForEach(p => p.Bookmark_Data = string.Empty);
                            searcyBoxWindow.Header = "PowerBI Search";
                            // The Power BI search gets the same model and default format as the
                            // Tableau search, plus Source_UserandRoles.
                            PowerBi_Search powerbiSearch = new PowerBi_Search(Entities.TPType.DataCompare, BIModel_One, DataCompare_Model.DefaultFormat,Source_UserandRoles);
                            searcyBoxWindow.Content = powerbiSearch;
                            searcyBoxWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                            {
                                Data = this.Test_Plan,
                                IsBusy = true
                            });
                            if (powerbiSearch.Selected_List.Count() > 0)
                            {
                                var data = powerbiSearch.Selected_List.FirstOrDefault();
                                OnBIModelDragged(data, DataCompareModelType.SourceReport, null, null);
                            }
                            else
                            {
                                var disptcher = ApplicationDispatcher.Instance;
                                disptcher.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = System.Windows.TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                    }
                    else if (obj.ToString().ToUpper() == "TARGET")
                    {
                        // This branch is reached only when obj uppercases to TARGET. It mirrors
                        // the source branch, but uses BIModel_Two and hands the selection over as
                        // TargetReport.
                        if (BIModel_Two.BI_Type.softwareType.Equals(BISoftware.TABLEAU))
                        {
                            TableauSearch tableauSearch = new TableauSearch(TPType.DataCompare, BIModel_Two, this.DataCompare_Model.DefaultFormat);
                            searcyBoxWindow.Content = tableauSearch;
                            searcyBoxWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                            {
                                Data = this.Test_Plan,
                                IsBusy = true
                            });
                            if (tableauSearch.Selected_List.Count() > 0)
                            {
                                var data = tableauSearch.Selected_List.FirstOrDefault();
                                OnBIModelDragged(data, DataCompareModelType.TargetReport, null, null);
                            }
                            else
                            {
                                var disptcher = ApplicationDispatcher.Instance;
                                disptcher.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = System.Windows.TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                        else if (BIModel_Two.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                        {
                            // Bookmark_Data is emptied on the target model's items before its
                            // Power BI search opens, as on the source side.
                            var bimodels = BIModel_Two.Children.FindItem(p => p.Children).ToList();
                            bimodels.ForEach(p => p.Bookmark_Data = string.Empty);
                            searcyBoxWindow.Header = "PowerBI Search";
                            PowerBi_Search powerbiSearch = new PowerBi_Search(Entities.TPType.DataCompare, BIModel_Two, DataCompare_Model.DefaultFormat);
                            searcyBoxWindow.Content = powerbiSearch;
                            searcyBoxWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                            {
                                Data = this.Test_Plan,
                                IsBusy = true
                            });
                            // As on the source side, only the first selected item is used, and an
                            // empty selection leads to the alert below.
                            if (powerbiSearch.Selected_List.Count() > 0)
                            {
                                var data = powerbiSearch.Selected_List.FirstOrDefault();
                                OnBIModelDragged(data, DataCompareModelType.TargetReport, null, null);
                            }
                            else
                            {
                                var disptcher = ApplicationDispatcher.Instance;
                                disptcher.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = System.Windows.TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
            finally
            {
                // Runs after success, after a failed connection check and after an exception
                // alike, so the busy indicator and cursor never stay on.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = false
                });
            }
        }

        /// <summary>
        /// category is compared with exact case: "Target" switches to the target settings, and
        /// "Source" or "Target" decide where the filters are stored. Any other value runs against
        /// the source settings but stores no filter bytes.
        /// </summary>
        private void LoadReportData(string category)
        {
            try
            {
                // The connection is cloned, so the change to tableau_content_url below is made on
                // the copy rather than on DataCompare_Model.BICONN_ID_ONE.
                BIModel bIModel_Data = (BIModel)this.DataCompare_Model.BICONN_ID_ONE.Clone();
                var path = this.DataCompare_Model.Source_Path;
                var parameters = this.DataCompare_Model.Source_Parameters;
                var row_count = 20;
                // Appends the last path segment and a row limit. For example, a path ending
                // "/Sheet 1" with row_count 20 adds "&sheetName=Sheet+1&maxrows=20", because
                // UrlEncode turns the space into '+'.
                parameters = parameters + "&sheetName=" + HttpUtility.UrlEncode(path.Split('/').Last()) + "&maxrows=" + row_count;
                if (category.ToString() == "Target")
                {
                    // For the target, the connection, the parameters and the path are all
                    // replaced, so the sheet name and row limit come from Target_Path instead.
                    bIModel_Data = (BIModel)this.DataCompare_Model.BICONN_ID_TWO.Clone();
                    parameters = this.DataCompare_Model.Target_Parameters + "&sheetName=" + HttpUtility.UrlEncode(this.DataCompare_Model.Target_Path.Split('/').Last()) + "&maxrows=" + row_count;
                    path = this.DataCompare_Model.Target_Path;
                }
                // The content URL is the path without its last segment. A path with no '/' makes
                // Substring throw here, which ends in the catch block.
                bIModel_Data.tableau_content_url = path.Substring(0, path.LastIndexOf('/'));
                // 8 is the length of "/sheets/", so val is what follows it. For
                // "site/sheets/A/B/C/Sheet1" the content URL is "site/sheets/A/B/C" and val is
                // "A/B/C".
                var viewsPosition = bIModel_Data.tableau_content_url.IndexOf("/sheets/") + 8;
                var val = bIModel_Data.tableau_content_url.Substring(viewsPosition, bIModel_Data.tableau_content_url.Length - viewsPosition);
                // With exactly three segments after "/sheets/", one more segment is dropped. In
                // the example above the content URL becomes "site/sheets/A/B".
                if (val.Split('/').Length == 3)
                {
                    bIModel_Data.tableau_content_url = bIModel_Data.tableau_content_url.Substring(0, bIModel_Data.tableau_content_url.LastIndexOf('/'));
                }
                TableauDataService _tableau_service = new TableauDataService();
                // The filter steps are built from the sheet name, which is the last path segment,
                // and return the rows added after the "open" step.
                var filterSteps = _tableau_service.GetVizFilters_StepsTemplate(true, path.Split('/').Last(), "0", "Filters");
                var seleniumCommands = _tableau_service.SeleniumCommandsSchemaStructure;
                var url = _tableau_service.ConstructDashboardUrl(bIModel_Data);
                // The "open" row is added first, so the dashboard URL built from the trimmed
                // content URL loads before any filter step runs.
                seleniumCommands.Rows.Add("open", url, string.Empty);
                foreach (DataRow dr in filterSteps)
                {
                    // ItemArray copies the values by position, so the template rows must have the
                    // same column order as the command schema.
                    seleniumCommands.Rows.Add(dr.ItemArray);
                }

                Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = true
                });
                var reportData = new object();
                // The headless call gets the command table and a label made of the test plan id,
                // the test case id and a report name. The other call also gets the URL parameters
                // with the sheet name and row limit.
                if (bIModel_Data.SelectedBrowser == Browser.Headless)
                {
                    var data_category = category.ToUpper() == "TARGET_REPORT" ? this.DataCompare_Model.Target_Name : this.DataCompare_Model.Source_Name;
                    reportData = _tableau_service.ExecuteUsing_Cefsharp_HeadlessBrowser(bIModel_Data, seleniumCommands, $"{this.Test_Plan.Id}_{this.DataCompare_Model.TestCaseId}_{data_category}");
                }
                else
                {
                    reportData = _tableau_service.GetSheetDataFromViz(bIModel_Data, parameters, seleniumCommands, true);
                }
                // The view model is captured in a local before the dispatched action runs, and
                // that action writes the error message through it.
                var BiDataCompare = this;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // The result is read on the dispatcher as a dictionary. An "Error" entry is
                    // copied into Message, and "Filters" is still processed afterwards.
                    var filterDictionary = reportData as Dictionary<string, object>;
                    if (filterDictionary.ContainsKey("Error"))
                    {
                        BiDataCompare.DataCompare_Model.Message = filterDictionary["Error"].ToString();
                    }
                    if (filterDictionary.ContainsKey("Filters"))
                    {
                        // The filter value is dynamic, so the GetBytes overload is chosen at run
                        // time. A non-null string becomes UTF-8 bytes.
                        dynamic filldata = filterDictionary["Filters"];
                        if (filldata != null)
                        {
                            var encode = System.Text.Encoding.UTF8.GetBytes(filldata);
                            // The bytes go to SourceFiltersData or TargetFiltersData by the exact
                            // category string; other values leave both unchanged.
                            if (category.ToString() == "Source")
                                this.DataCompare_Model.SourceFiltersData = encode;
                            else if (category.ToString() == "Target")
                                this.DataCompare_Model.TargetFiltersData = encode;
                        }
                    }
                });
            }
            catch (Exception)
            {

            }
            finally
            {
                // Clears the indicator and the cursor whether the data was fetched or an exception
                // was thrown.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = false
                });
            }
        }
    }
}
