/*
 * Lets the user open or capture a Power BI report for one side of a comparison, then hands the
 * result to OnBIModelDragged. OpenTarget_Report_Click checks the connection session for the chosen
 * model and clears its stored bookmark data. It then shows a modal capture window and forwards the
 * first report selected there. Capture_Report_ClickAsync wraps a dragged item in a report, page
 * and visual chain, checks the connection, and captures a bookmark on a worker thread. It then
 * either shows an alert or forwards the bookmark data. Both methods show the busy indicator and
 * raise the busy-cursor event while they work, log any exception without rethrowing it, and clear
 * both in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Application = System.Windows.Application;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Only the string "Source" selects BIModel_One and the source slot; any other value,
        /// including null or a non-string, selects BIModel_Two and the target slot. Because the
        /// method is async void, no caller can await it or catch its exceptions, so the try block
        /// must enclose all the work.
        /// </summary>
        private async void OpenTarget_Report_Click(Object obj)
        {
            try
            {
                // The type test comes first, so ToString is never called on a null parameter.
                if (obj is string && obj.ToString().Equals("Source"))
                {
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                    // If the session check returns false, the branch ends and finally only clears
                    // the busy state.
                    bool isConnected = await CheckConnectionSession(BIModel_One.BI_Type.softwareType, new List<BIModel> { BIModel_One });
                    if (isConnected)
                    {
                        // Empties Bookmark_Data on each item that FindItem yields over the
                        // Children selector, before the capture window gets the model.
                        BIModel_One.Children.FindItem(p => p.Children).ToList().ForEach(p => p.Bookmark_Data = string.Empty);

                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                        // The source window gets null for users and roles, while the target window
                        // at the same step gets Target_UserandRoles.
                        PowerBI_Capture_Benchmark _window = new PowerBI_Capture_Benchmark(BIModel_One, Test_Plan, DataCompare_Model.DefaultFormat, null);
                        _window.Owner = Application.Current.MainWindow;
                        // ShowDialog blocks until the window closes, so the busy indicator is set
                        // again afterwards for the hand-off.
                        _window.ShowDialog();

                        Is_BusyModel.SetBusyIndicator(true, "Loading...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                        
                        // When ReportsSave is false, nothing is forwarded.
                        if (_window.ReportsSave)
                        {
                            var reportList = _window.GetSelectedReports();
                            // Only the first selected report is used; any other selections are
                            // ignored.
                            if (reportList.Count() > 0)
                            {
                                var firstReport = reportList.FirstOrDefault();
                                // The source hand-off passes no bookmark data, whereas the target
                                // hand-off passes the first report's Bookmark_Data.
                                this.OnBIModelDragged(firstReport, DataCompareModelType.SourceReport);
                            }
                        }
                    }
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                    bool isConnected = await CheckConnectionSession(BIModel_Two.BI_Type.softwareType,new List<BIModel> { BIModel_Two });

                    if (isConnected)
                    {
                        BIModel_Two.Children.FindItem(p => p.Children).ToList().ForEach(p => p.Bookmark_Data = string.Empty);

                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                        PowerBI_Capture_Benchmark _window = new PowerBI_Capture_Benchmark(BIModel_Two, Test_Plan, DataCompare_Model.DefaultFormat, Target_UserandRoles);
                        _window.Owner = Application.Current.MainWindow;
                        _window.ShowDialog();

                        Is_BusyModel.SetBusyIndicator(true, "Loading...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                        if (_window.ReportsSave)
                        {
                            var reportList = _window.GetSelectedReports();
                            if (reportList.Count() > 0)
                            {
                                var firstReport = reportList.FirstOrDefault();
                                this.OnBIModelDragged(firstReport, DataCompareModelType.TargetReport, firstReport.Bookmark_Data);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                // Runs on every path: an early return after a failed connection, a normal finish,
                // or a logged exception.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Captures a bookmark for a dragged BI item and, on success, sends it to the target slot
        /// along with the captured bookmark data.
        /// </summary>
        private async System.Threading.Tasks.Task Capture_Report_ClickAsync(BIModel bimodel)
        {
            try
            {
                var biModel = bimodel;
                // For a page, the report root is two levels up; any other type is used as the root
                // itself. For example, a page P whose Parent is X and X's Parent is R gives R.
                if (bimodel.ModelType.Equals(BIModelType.Page))
                {
                    biModel = bimodel.Parent.Parent;
                }

                // Each level of the chain shares the same test plan, dragged item, result type,
                // dataset id and users and roles.
                var report = new PBIReport(biModel)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Source,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles
                };
                // The page is built from the dragged item's parent and the visual from the item
                // itself, so that the chain is report, page, visual.
                PBIPage page = new PBIPage(bimodel.Parent)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Source,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles
                };
                var visual = new PBIVisual(bimodel)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Source,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles
                };
                page.Children.Add(visual);
                report.Children.Add(page);
                // report.BIModel is replaced only when the dragged item's Id matches one of the
                // two top-level models; otherwise it keeps whatever the PBIReport constructor set,
                // and the connection check below uses that value.
                if (bimodel.Id.Equals(BIModel_One.Id))
                {
                    report.BIModel = BIModel_One;
                }
                else if (bimodel.Id.Equals(BIModel_Two.Id))
                {
                    report.BIModel = BIModel_Two;
                }

                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool isConnected = await CheckConnectionSession(report.BIModel.BI_Type.softwareType, new List<BIModel> { report.BIModel });
                if (isConnected)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Capturing Bookmark...");

                    // For the Edge browser, the handler is attached before capture and is detached
                    // only on the path with no Message.
                    if (bimodel.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        report.OnBrowserChanged += report_Capture_OnBrowserChanged;
                    }

                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                    report.Message = string.Empty;
                    // Task.Run keeps the capture off the UI thread; the await resumes on the UI
                    // thread before the dialogs are shown.
                    await System.Threading.Tasks.Task.Run(() => report.CaptureBookMark_New(false, true));

                    // A non-empty Message takes precedence, and the bookmark status is not checked
                    // in that case.
                    if (!string.IsNullOrEmpty(report.Message))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = report.Message,
                            Owner = Application.Current.MainWindow
                        });
                    }
                    else
                    {
                        if (bimodel.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            _window.Close();
                            report.OnBrowserChanged -= report_Capture_OnBrowserChanged;
                        }
                        // Only a Success status forwards the captured BookmarkData.
                        if (report.Bookmark_status.Equals(RunStatus.Success))
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Running ...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                            this.OnBIModelDragged(bimodel, DataCompareModelType.TargetReport, report.BookmarkData);
                        }
                        else if (!string.IsNullOrEmpty(report.bookmarkMessage.Trim()))
                        {
                            // Reached when the status is not Success and bookmarkMessage has
                            // non-blank text; an unsuccessful capture with a blank message shows
                            // nothing.
                            RadWindow.Alert(new DialogParameters
                            {
                                Header = "Alert",
                                Content = report.bookmarkMessage,
                                Owner = Application.Current.MainWindow
                            });
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                // Clears the busy indicator and busy cursor whether the capture succeeded, showed
                // an alert, or threw an exception.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }
    }
}
