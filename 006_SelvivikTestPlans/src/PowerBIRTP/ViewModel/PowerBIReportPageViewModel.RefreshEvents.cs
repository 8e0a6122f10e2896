/*
 * Handles two UI events of the Power BI report page view model: refreshing the bookmark of a
 * report, page or visual already on the plan, and adding items picked in a Power BI search dialog.
 * Both set the busy indicator, raise the busy-cursor event for TestPlan, confirm the connection
 * through CheckConnections and hand models to AddReportsToPage with true. RefreshEvent first
 * captures a bookmark on a background thread through a PBIReport built from the dragged model, and
 * afterwards disposes its browser, detaches report_Capture_OnBrowserChanged and closes the _window
 * field. Both clear the busy state in finally, early returns included.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Controls.Browser.Views;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using System.Windows.Interactivity;
using ApplicationDispatcher = Selvivik.Common.Behaviors.ApplicationDispatcher;
using Selvivik.Common.Helper;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Async void event handler, so the raiser cannot await it; exceptions inside the try are
        /// logged and go no further. model must be a BIModel, and the cast runs before the try.
        /// </summary>
        private async void RefreshEvent(object model, CommonEventArgs eventArgs)
        {
            // Starts as an empty PBIReport so the finally block always has an instance to detach
            // the handler from, even when building the real report throws.
            var Report = new PBIReport();

            BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
            var biModel = (BIModel)model;
            try
            {
                if (biModel.ModelType == BIModelType.Report)
                {
                    Report = new PBIReport(biModel)
                    {
                        TestPlan = TestPlan,
                        BIModel = this.BIModel,
                        DraggedBIModel = biModel,
                        Data_ResultSet = Settings.Data_ResultSet,
                        UsersRoleList = Settings.UserandRoles,
                    };
                }
                else
                {
                    // For a page or visual the report is built from the parent model, and one
                    // expanded PBIPage for the dragged model is added as its only child, taking
                    // the report's GroupId and ReportId.
                    Report = new PBIReport(biModel.Parent)
                    {
                        TestPlan = TestPlan,
                        BIModel = this.BIModel,
                        DraggedBIModel = biModel.Parent,
                        Data_ResultSet = Settings.Data_ResultSet,
                        UsersRoleList = Settings.UserandRoles,
                    };
                    PBIPage page = new PBIPage(biModel)
                    {
                        BIModel = BIModel,
                        TestPlan = TestPlan,
                        Parent = Report,
                        GroupId = Report.GroupId,
                        ReportId = Report.ReportId,
                        IsExpanded = true,
                    };
                    Report.Children.Add(page);
                }
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool Checked = await CheckConnections(biModel);
                if (!Checked)
                {
                    // On a failed connection the alert is shown and the method returns; finally
                    // still clears the busy state, disposes any browser and closes _window.
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = "Failed to Connect.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    return;
                }

                BusyModel.SetBusyIndicator(true, "Capturing Bookmark...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // CaptureBookmark runs on a thread-pool thread so the UI thread stays free; its
                // outcome is read afterwards from Message, Bookmark_status, BookmarkData and
                // bookmarkMessage.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Report.CaptureBookmark();
                });


                // Message wins: when it is set the status is not checked, and bookmarkMessage is
                // shown only when there is no Message and the status is not Completed.
                if (!string.IsNullOrEmpty(Report.Message))
                {
                    RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = Report.Message, Owner = Application.Current.MainWindow });
                }
                else if (Report.Bookmark_status.Equals(ArchitectedInterfaces.RunStatus.Completed))
                {
                    Report.IsSaved = false;
                    BusyModel.SetBusyIndicator(true, "Re-benchmark report started...");
                    // From here the view model's BusyModel is the report's own, so the
                    // SetBusyIndicator(false) in finally acts on the report's busy model.
                    BusyModel = Report.BusyModel;

                    // For a page or visual the captured data goes to the dragged model and to its
                    // parent, the model the report was built from.
                    if (biModel.ModelType != BIModelType.Report)
                    {
                        biModel.Bookmark_Data = Report.BookmarkData;
                        biModel.Parent.Bookmark_Data = Report.BookmarkData;
                    }
                    else
                    {
                        biModel.Bookmark_Data = Report.BookmarkData;
                    }

                    // The dragged model, now carrying the new Bookmark_Data, is what gets added
                    // and saved, not the PBIReport.
                    await AddReportsToPage(biModel,true);
                    Logger4Net.Write(LogLevel.Debug, "Saved benchmarked Reports");
                }
                else if (!string.IsNullOrEmpty(Report.bookmarkMessage))
                {
                    RadWindow.Alert(new DialogParameters() { Header = "Alert", Content = Report.bookmarkMessage, Owner = Application.Current.MainWindow });
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                #region close Browser and detach  eventhandler and close Benchmark window           
                if (Report?.BrowserControl != null)
                {
                    if (Report.BrowserControl != null)
                    {
                        var browserView = Report.BrowserControl;
                        browserView.Dispose();
                    }
                }
                // Runs on every exit path, including when only the empty placeholder report
                // exists.
                Report.OnBrowserChanged -= report_Capture_OnBrowserChanged;//Detach event handler
                _window.Close();
                #endregion

            }
        }
        /// <summary>
        /// Async void event handler: confirms the connection for the whole BIModel, lets the user
        /// pick items in a modal search dialog and adds each pick. obj must be a PBITestCaseBase.
        /// Any exception is caught here and ends the handler; finally clears the busy state.
        /// </summary>
        private async void GetReportsEvent(object obj, CommonEventArgs eventArgs)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                bool Checked = await CheckConnections(BIModel);
                if (!Checked)
                {
                    // Unlike RefreshEvent no alert is shown; returning still clears the busy state
                    // in finally.
                    return;
                }
                BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // A local window, separate from the _window that RefreshEvent closes.
                RadWindow _window = new RadWindow { Header = "Power BI Search", Height = 500, Width = 750, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner,ResizeMode=ResizeMode.NoResize, VerticalAlignment = VerticalAlignment.Top };
                var model = (PBITestCaseBase)obj;
                // Matches a tree item on type and all four ids: group, report, page and visual.
                // Example: a page test case whose VisualId differs from the stored Visual_Id finds
                // nothing here and falls to the POWER_BI_PAGE case, which ignores the visual id.
                var selectedReport = BIModel.Children.FindItem(P => P.Children).Where(P => (P.ModelType).Equals(model.ModelType) && P.Group_Id.Equals(model.GroupId) && P.Report_Id.Equals(model.ReportId) && P.Page_Id.Equals(model.PageId) && P.Visual_Id.Equals(model.VisualId)).FirstOrDefault();
                if (selectedReport == null)
                {
                    switch (model.ModelType)
                    {
                        case BIModelType.Report:
                            selectedReport = BIModel.Children.FindItem(P => P.Children).Where(P => (P.ModelType).Equals(model.ModelType) && P.Group_Id.Equals(model.GroupId) && P.Report_Id.Equals(model.ReportId)).FirstOrDefault();
                            break;
                        case BIModelType.POWER_BI_PAGE:
                            selectedReport = BIModel.Children.FindItem(P => P.Children).Where(P => (P.ModelType).Equals(model.ModelType) && P.Group_Id.Equals(model.GroupId) && P.Report_Id.Equals(model.ReportId) && P.Page_Id.Equals(model.PageId)).FirstOrDefault();
                            break;
                        case BIModelType.Visual:
                            // A visual falls back to matching type and group id only.
                            selectedReport = BIModel.Children.FindItem(P => P.Children).Where(P => (P.ModelType).Equals(model.ModelType) && P.Group_Id.Equals(model.GroupId)).FirstOrDefault();
                            break;
                        default:
                            break;
                    }
                }
                // ShowDialog blocks until the dialog closes, after which Selected_List holds the
                // picks.
                PowerBi_Search searchWindow = new PowerBi_Search(TPType.PowerBIReport, BIModel,"",null);
                _window.Content = searchWindow;
                _window.ShowDialog();
                BusyModel.SetBusyIndicator(true, "Loading...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                if (searchWindow.Selected_List.Count() > 0)
                {
                    foreach (BIModel thread in searchWindow.Selected_List)
                    {
                        // Each item is added and saved before the next, so two saves never
                        // insert the same new rows.
                        await AddReportsToPage(thread, true);
                    }
                }
                else
                {
                    // With nothing picked, the alert for message code 0xBIV027 is raised through
                    // ApplicationDispatcher.
                    ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        return;
                    }));
                }
            }
            catch (Exception )
            {
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }

        }
    }
}
