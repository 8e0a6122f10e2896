/*
 * Lets the user pick a source or target report through a search dialog, and loads sheet data from
 * a Tableau view. SelectBI takes "SOURCE" or "TARGET" and checks the session of BIModel_One or
 * BIModel_Two. It then opens a Tableau or Power BI search window for that connection and hands the
 * first selected item to OnBIModelDragged, tagged as a source or target report.
 * loadataresult_click builds a table of browser command rows for the stored source or target path
 * and runs it on a thread-pool thread, either in a headless browser or through
 * GetSheetDataFromViz. It then writes any error message and filter bytes back to DataCompare_Model
 * through the dispatcher. Both methods turn on the busy indicator and busy cursor and clear both
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using System.Threading;
using Selvivik.Lib;
using System.Runtime.Remoting.Channels;
using System.Data.SqlClient;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using static Selvivik.Data.TableauDataService;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel
    {
        /// <summary>
        /// obj is compared by its upper-cased string, so "source", "Source" and "SOURCE" all select
        /// BIModel_One. The method is async void, so callers cannot await it, and the try/finally
        /// is what clears the busy state on every path.
        /// </summary>
        private async void SelectBI(object obj)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                bool checkConnection;
                // Any value other than SOURCE checks BIModel_Two here, while the dialog below
                // opens only for SOURCE or TARGET. Any other value therefore ends after the
                // connection check with nothing shown.
                if (obj.ToString().ToUpper() == "SOURCE")
                {
                    checkConnection = await CheckConnectionSession(BIModel_One.BI_Type.softwareType, new List<BIModel>() { BIModel_One }.ToList());
                }
                else
                {
                    checkConnection = await CheckConnectionSession(BIModel_Two.BI_Type.softwareType, new List<BIModel>() { BIModel_Two }.ToList());
                }

                // A failed check skips the dialog entirely; the finally block still clears the
                // busy indicator.
                if (checkConnection)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                    // One window is configured here and reused by whichever search view is placed
                    // in it. Owner together with CenterOwner places it centred over the main
                    // window, and NoResize fixes it at 750 by 500.
                    RadWindow radWindow = new RadWindow();
                    radWindow.Header = "Tableau Search";
                    radWindow.Height = 500;
                    radWindow.Width = 750;
                    radWindow.Owner = Application.Current.MainWindow;
                    radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    radWindow.ResizeMode = ResizeMode.NoResize;
                    radWindow.VerticalAlignment = VerticalAlignment.Top;
                    if (obj.ToString().ToUpper() == "SOURCE")
                    {
                        if (BIModel_One.BI_Type.softwareType.Equals(BISoftware.TABLEAU))
                        {
                            // The Tableau search view receives the data-compare plan type, the
                            // source connection and the model's default format.
                            TableauSearch tbl = new TableauSearch(TPType.DataCompare, BIModel_One, DataCompare_Model.DefaultFormat);
                            radWindow.Content = tbl;
                            // ShowDialog blocks until the window closes, so Selected_List read
                            // below already holds what the user chose.
                            radWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                            // Only the first selected item is used, even when several were chosen;
                            // an empty selection shows the shared alert message instead.
                            if (tbl.Selected_List.Count() > 0)
                            {
                                BIModel model = tbl.Selected_List.FirstOrDefault();
                                // Passing SourceReport routes the selection to the source side;
                                // the two trailing arguments are left null.
                                OnBIModelDragged(model, DataCompareModelType.SourceReport, null, null);
                            }
                            else
                            {
                                // The alert is queued through the application dispatcher so it is
                                // created on the UI thread.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                        else if (BIModel_One.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                        {
                            // Before the Power BI search opens, Bookmark_Data is cleared on every
                            // item that FindItem returns when walking the connection's Children,
                            // so the items offered in the search start with no bookmark data.
                            var PBIReports = BIModel_One.Children;
                            var Reports = PBIReports.FindItem(p => p.Children).ToList();
                            Reports.ForEach(p=>p.Bookmark_Data = string.Empty);
                            radWindow.Header = "PowerBI Search";
                            // Unlike the Tableau search, the Power BI search also receives
                            // Target_UserandRoles.
                            PowerBi_Search pbi = new PowerBi_Search(TPType.DataCompare, BIModel_One, DataCompare_Model.DefaultFormat,Target_UserandRoles);
                            radWindow.Content = pbi;
                            radWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                            if (pbi.Selected_List.Count() > 0)
                            {
                                BIModel model = pbi.Selected_List.FirstOrDefault();
                                OnBIModelDragged(model, DataCompareModelType.SourceReport, null, null);
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                });
                            }
                        }
                    }
                    else if (obj.ToString().ToUpper() == "TARGET")
                    {
                        // The target branch mirrors the source branch, using BIModel_Two and
                        // handing the choice on with the TargetReport type.
                        if (BIModel_Two.BI_Type.softwareType.Equals(BISoftware.TABLEAU))
                        {
                            TableauSearch tbl = new TableauSearch(TPType.DataCompare, BIModel_Two, DataCompare_Model.DefaultFormat);
                            radWindow.Content = tbl;
                            radWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                            if (tbl.Selected_List.Count() > 0)
                            {
                                BIModel model = tbl.Selected_List.FirstOrDefault();
                                OnBIModelDragged(model, DataCompareModelType.TargetReport, null, null);
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                });

                            }
                        }
                        else if (BIModel_Two.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                        {
                            var PBIReports = BIModel_Two.Children;
                            var Reports = PBIReports.FindItem(p => p.Children).ToList();
                            Reports.ForEach(p => p.Bookmark_Data = string.Empty);
                            radWindow.Header = "PowerBI Search";
                            // Target_UserandRoles is passed here as well, the same as in the
                            // source branch.
                            PowerBi_Search pbi = new PowerBi_Search(TPType.DataCompare, BIModel_Two, DataCompare_Model.DefaultFormat, Target_UserandRoles);
                            radWindow.Content = pbi;
                            radWindow.ShowDialog();
                            Is_BusyModel.SetBusyIndicator(true, "Loading...");
                            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                            if (pbi.Selected_List.Count() > 0)
                            {
                                BIModel model = pbi.Selected_List.FirstOrDefault();
                                OnBIModelDragged(model, DataCompareModelType.TargetReport, null, null);
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                });

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
  
            }
            finally
            {
               // Runs after success, after a failed connection check and after a swallowed
               // exception, so the indicator and the plan's busy cursor are switched off whenever
               // SelectBI finishes.
               Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Loads sheet data for the "Source" or "Target" category from the stored path and
        /// parameters. The caller returns as soon as the work item is queued, and the results
        /// arrive later through the dispatcher.
        /// </summary>
        private void loadataresult_click(string category)
        {
            // Nothing happens when no DataCompare_Model is set; otherwise any earlier error
            // message is cleared before the new load starts.
            if (DataCompare_Model != null)
            {
                if (DataCompare_Model != null)
                {
                    if (DataCompare_Model.Error_Message != null) { DataCompare_Model.Error_Message = null; }
                }
                int row_count = Convert.ToInt32(Is_BusyModel.ResultRows);
                if(Is_BusyModel.ResultRows == 0)
                {
                    Is_BusyModel.ResultRows = 300;
                }
                // The load runs on a thread-pool thread so the UI thread is not held by the
                // service calls. The lambda captures category and row_count, and the results are
                // written back to the model through ApplicationDispatcher.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        // Source uses the first connection. The content URL set below is written
                        // to the object returned by Clone, not to the stored connection reference.
                        var reportData = DataCompare_Model.BICONN_ID_ONE.Clone() as BIModel;
                        var path = DataCompare_Model.Source_Path;
                        // The query string appends the URL-encoded last path segment as sheetName
                        // and row_count as maxrows. For a path ending in "/Sales Summary" with
                        // row_count 300, it appends "&sheetName=Sales+Summary&maxrows=300".
                        string param= DataCompare_Model.Source_Parameters + "&sheetName=" + System.Web.HttpUtility.UrlEncode(path.Split('/').Last()) + "&maxrows=" + row_count;
                        // Only the exact string "Target" switches to the second connection and to
                        // the target path and parameters; any other category keeps the source
                        // values.
                        if (category.ToString() == "Target")
                        {
                            reportData = DataCompare_Model.BICONN_ID_TWO.Clone() as BIModel;
                            path = DataCompare_Model.Target_Path;
                            param = DataCompare_Model.Target_Parameters + "&sheetName=" + System.Web.HttpUtility.UrlEncode(path.Split('/').Last()) + "&maxrows=" + row_count;
                        }
                        // The content URL is the path without its last segment. executionindex
                        // points just past "/sheets/", which is 8 characters long. For example,
                        // path "s/views/sheets/a/b/c/Sheet1" gives content URL
                        // "s/views/sheets/a/b/c" and remaining_url "a/b/c". That splits into 3
                        // parts, so one more segment is cut to leave "s/views/sheets/a/b"; with
                        // "a/b" only two parts remain and nothing is cut.
                        reportData.tableau_content_url = path.Substring(0, path.LastIndexOf('/'));
                        int executionindex = reportData.tableau_content_url.IndexOf("/sheets/") + 8;
                        string remaining_url = reportData.tableau_content_url.Substring(executionindex, (reportData.tableau_content_url.Length - executionindex));
                        if (remaining_url.Split('/').Length == 3)
                        {
                            reportData.tableau_content_url = reportData.tableau_content_url.Substring(0, reportData.tableau_content_url.LastIndexOf('/'));
                        }
                        TableauDataService TableauDataService = new TableauDataService();
                        // Filter steps for the sheet come back as DataRows and are appended after
                        // the "open" row. The command table therefore opens the dashboard first
                        // and then applies the filters in the order they were returned.
                        List<DataRow> filters =   TableauDataService.GetVizFilters_StepsTemplate(true,path.Split('/').Last(),"0","Filters");
                        DataTable seleniumSchema = TableauDataService.SeleniumCommandsSchemaStructure;
                        var reportUrl = TableauDataService.ConstructDashboardUrl(reportData);
                        // The open step is one row of three values: the command, the dashboard URL
                        // and an empty third value.
                        seleniumSchema.Rows.Add("open", reportUrl, string.Empty);
                        foreach (DataRow dr in filters)
                        {
                            // ItemArray copies the filter row's values into a new row of the
                            // schema table, so the two tables must have matching columns.
                            seleniumSchema.Rows.Add(dr.ItemArray);
                        }
                        Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                        Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                        object data = null;
                        // Headless connections run the command table in the embedded browser under
                        // a key built from the plan id, the test case id and the report name.
                        // Other browsers use GetSheetDataFromViz with the query string built
                        // above.
                        if (reportData.SelectedBrowser == Common.Browser.Headless)
                        {
                            string Report = category.ToUpper() == "TARGET_REPORT" ? DataCompare_Model.Target_Name : DataCompare_Model.Source_Name;
                            data = TableauDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(reportData, seleniumSchema, $"{Test_Plan.Id}_{DataCompare_Model.TestCaseId}_{Report}");
                        }
                        else
                        {
                            data = TableauDataService.GetSheetDataFromViz(reportData, param, seleniumSchema,true);
                        }

                        // Results are applied on the UI thread. The service result is read as a
                        // dictionary: an "Error" entry becomes the model's Message, and a non-null
                        // "Filters" entry is stored as UTF-8 bytes.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            var result = data as Dictionary<string, object>;
                            if (result.ContainsKey("Error"))
                            {
                                DataCompare_Model.Message = result["Error"].ToString();
                            }
                            if (result.ContainsKey("Filters"))
                            {
                                // Filters is dynamic, so the GetBytes overload is bound at run
                                // time from the type of the stored value.
                                dynamic Filters = result["Filters"];
                                if (Filters != null)
                                {
                                    byte[] filterBytes = Encoding.UTF8.GetBytes(Filters);
                                    // Both "Source" and "Target" are matched exactly here; any
                                    // other category leaves both filter fields unchanged.
                                    if (category.ToString() == "Source")
                                    {
                                        DataCompare_Model.SourceFiltersData = filterBytes;
                                    }
                                    else if (category.ToString() == "Target")
                                    {
                                        DataCompare_Model.TargetFiltersData = filterBytes;
                                    }
                                }
                            }
                        });
                    }
                    catch (Exception ex) { }
                    finally
                    {
                        // Clears the busy state when the work item ends, whether or not the load
                        // succeeded.
                        Is_BusyModel.SetBusyIndicator(false);
                        Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    }
                });
            }
        }
    }
}
