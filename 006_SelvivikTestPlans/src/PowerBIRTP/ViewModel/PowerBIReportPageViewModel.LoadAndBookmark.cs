/*
 * Two async handlers of the Power BI report page view model: one prepares a Power BI test case for
 * loading, the other captures a report bookmark and re-benchmarks it. Both raise the busy
 * indicator and a busy-cursor event, check the test case's connection with CheckConnections, run
 * work on background tasks, and in finally restore the saved BusyModel and raise the not-busy
 * event. BusyModel is shared view model state: during work each handler may point it at the test
 * case's own BusyModel, so the original must be captured before any swap.
 */
using System;
using System.Runtime.CompilerServices;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Controls.Browser.Views;
using Telerik.Windows.Data;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {

        /// <summary>
        /// Async void handler, so its failures surface only through the catch below; the cast of
        /// the argument happens before the try block.
        /// </summary>
        private async void OnLoad(object model)
        {
            BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

            var _model = (PBITestCaseBase)model;
            // Kept so the finally block can put the view model's own busy model back after it is
            // replaced further down.
            var busyModel = BusyModel;
            try
            {
                if (_model.BIModel != null)
                {
                    BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    bool isSuccess = true;
                    if (_model.BIModel != null)
                        isSuccess = await CheckConnections(_model.BIModel);
                    // A failed connection check ends the handler here without an alert; the
                    // finally block still clears the busy indicator and cursor.
                    if (!isSuccess)
                        return;

                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                    _model.Settings = this.Settings;

                    // From here progress is shown on the test case's own busy model rather than
                    // the page's.
                    BusyModel = _model.BusyModel;

                    ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                    {
                    }));

                    await Task.Run(() => {

                    });

                    // Every level keys the pool by its owning report, so a page uses its parent
                    // and a widget its grandparent. Example: plan Id 7 with report test case 12
                    // named "Sales" gives "7_12_Sales" for the report, its pages and its widgets;
                    // any other model type leaves the name empty.
                    string poolName = string.Empty;
                    if (_model.ModelType == BIModelType.Report) poolName = $"{this.TestPlan.Id}_{_model.TestCaseId}_{_model.Name}";
                    else if (_model.ModelType == BIModelType.ReportPage) poolName = $"{this.TestPlan.Id}_{_model.Parent.TestCaseId}_{_model.Parent.Name}";
                    else if (_model.ModelType == BIModelType.PowerBIReportPageWidget) poolName = $"{this.TestPlan.Id}_{_model.Parent.Parent.TestCaseId}_{_model.Parent.Parent.Name}";

                    // The service is built from the view model's BIModel, not from the test case's
                    // BIModel checked above.
                    var powerBiService = new PowerBiDataService(BIModel);
                    powerBiService.ClearPool(poolName);

                    ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                    {
                    }));

                    // Marks the test case as having unsaved changes after its pool is cleared.
                    _model.IsSaved = false;
                }
                else
                {
                    // With no BIModel the user is alerted and a warning logged, but execution
                    // still continues to ReloadBenchmarkFinalStatus below.
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Please select BIUser..",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, "User can not be empty.. PLease select user..");
                }

                // Reached from both branches, though not after a failed connection check, which
                // returns early.
                ReloadBenchmarkFinalStatus(_model);

                await Task.Run(() =>
                {
                });

                // Logs a message looked up by code from the shared error message collection.
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
            }
            catch (Exception ex)
            {
                // The exception is logged through the application dispatcher.
                ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                {
                    Logger4Net.WriteException(ex);
                }));
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                {
                }));
                // Restored before SetBusyIndicator so the indicator being cleared is the page's,
                // not the test case's.
                BusyModel = busyModel;
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Captures a bookmark for a report, then re-benchmarks it and saves the reports; the
        /// argument is expected to be a PBIReport.
        /// </summary>
        private async void OnCaptureBookmark(object model)
        {
            // Initialised so the finally block has an object to read even if the cast below
            // throws.
            PBITestCaseBase _model = new PBIReport();
            var busyModel = BusyModel;
            BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

            try
            {
                // Later accesses use "as PBIReport"; if the model is another PBITestCaseBase type
                // those yield null and the member access throws into the catch block.
                _model = (PBITestCaseBase)model;
                if (_model.BIModel != null)
                {
                    BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    bool isSuccess = true;
                    if (_model.BIModel != null)
                        isSuccess = await CheckConnections(_model.BIModel);
                    if (!isSuccess)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Failed to Connect." },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }

                    BusyModel.SetBusyIndicator(true, "Capturing Bookmark...");
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                    bool capturebm = true;
                    // An existing bookmark triggers a confirmation before it is overwritten.
                    if (!string.IsNullOrEmpty((_model as PBIReport).BookmarkData))
                    {
                        DialogParameters dp = new DialogParameters();
                        dp.Owner = Application.Current.MainWindow;
                        dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                        dp.Content = "Bookmark for this report is already captured, Would you like to bookmark again?";
                        // capturebm starts true; the Closed callback sets it true only for an
                        // explicit true dialog result, and false for false or null.
                        dp.Closed = (s, args) =>
                        {
                            if (args.DialogResult != null && (bool)args.DialogResult == true)
                            {
                                capturebm = true;
                            }
                            else
                            {
                                capturebm = false;
                            }
                        };
                        RadWindow.Confirm(dp);
                    }
                    // Declining ends the handler; the finally block still runs its cleanup.
                    if (!capturebm)
                        return;

                    (_model as PBIReport).final_status = ArchitectedInterfaces.RunStatus.Running;
                    // Capture runs on a background thread; its outcome is read back from Message
                    // and Bookmark_status.
                    await Task.Run(() => (_model as PBIReport).CaptureBookMark_New(false, false));

                    // A non-empty Message is treated as a failure and stops before benchmarking.
                    if (!string.IsNullOrEmpty((_model as PBIReport).Message))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = (_model as PBIReport).Message,
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }

                    // Any status other than Passed stops here; the alert is shown only when a
                    // bookmark message exists.
                    if (!(_model as PBIReport).Bookmark_status.Equals(ArchitectedInterfaces.RunStatus.Passed))
                    {
                        if (!string.IsNullOrEmpty((_model as PBIReport).bookmarkMessage))
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Header = "Alert",
                                Content = (_model as PBIReport).bookmarkMessage,
                                Owner = Application.Current.MainWindow
                            });
                        }
                        return;
                    }

                    _model.IsSaved = false;
                    // The text is set on the page's busy model just before progress moves to the
                    // report's own busy model.
                    BusyModel.SetBusyIndicator(true, "Re-benchmark report started...");
                    BusyModel = _model.BusyModel;

                    await Task.Run(() => (_model as PBIReport).Benchmark_New(null));

                    _model.Children.ToList().ForEach(child =>
                    {
                    });
                    // Left null until the finally block restores the saved busy model.
                    BusyModel = null;

                    // On a server the collection is saved directly through SaveReportsCollection;
                    // otherwise the background task branch is taken.
                    if (GlobalSharedData.Instance.IsServer)
                    {
                        this.SaveReportsCollection();
                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                        });
                    }
                    Logger4Net.Write(LogLevel.Info, "Saved benchmarked Reports");
                }
            }
            catch (Exception ex)
            {
                // Logged directly here, unlike the load handler, which dispatches its logging.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Must come before SetBusyIndicator because BusyModel may have been set to null
                // above.
                BusyModel = busyModel;
                BusyModel.SetBusyIndicator(false);
                ((PBIReport)model).OnBrowserChanged -= this.reportTestCase_OnBrowserChanged;
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                // The report's browser control is disposed whenever one exists, on success and on
                // every early return.
                if (_model.BrowserControl != null)
                {
                    var browserView = _model.BrowserControl;
                    browserView.Dispose();
                }
                (_model as PBIReport).OnBrowserChanged -= this.report_Capture_OnBrowserChanged;
                // The window is closed on every path, including declined, failed and exceptional
                // ones.
                _window.Close();
            }
        }
    }
}
