/*
 * Runs two commands of the Power BI report page view model: a forced refresh-and-save, and a
 * benchmark of the test cases selected in the first workspace's tree. Both set the shared busy
 * indicator and raise a busy-cursor event for the current test plan, then await long work off the
 * UI thread. A benchmark on the server first reloads saved test cases, then collects the
 * selection, checks the BI connection, prepares and benchmarks each case, and waits after stress
 * cases. It then clears the Selenium driver pools and saves the results. A finally block resets
 * busy state, stops the benchmark timer and dispatches view refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {

        private async void OnExecuteForceRefreshSaveNow(object obj)
        {
            // Records whether this call set the busy indicator, so the finally block clears it
            // only in that case and leaves another running operation's indicator in place.
            bool ownsBusyIndicator = false;
            try
            {
                if (this.PBI_selected != null)
                {
                    // When another operation is already busy, no second run starts; a message is
                    // shown through the dispatcher instead.
                    if (!this.BusyModel.IsBusy)
                    {
                        this.BusyModel.SetBusyIndicator(true, "Loading ...");
                        ownsBusyIndicator = true;

                        var testplanid = this.TestPlan;
                        CommonEventArgs eventArgs_testcase_starts = new CommonEventArgs();
                        eventArgs_testcase_starts.Data = this.TestPlan;
                        eventArgs_testcase_starts.IsBusy = true;
                        EventsHandler.RaiseOnBusyCursorChanged(testplanid, eventArgs_testcase_starts);

                        // The await keeps the finally block from clearing the indicator until
                        // RunForceRefreshAndSaveNow finishes on the thread pool.
                        await System.Threading.Tasks.Task.Run(() => this.RunForceRefreshAndSaveNow());
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ShowOperationInProgressMessage());
                    }
                }
            }
            catch (Exception ex)
            {
                // In an async void handler this catch is the last place an exception can be
                // handled before it reaches the synchronization context.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (ownsBusyIndicator)
                {
                    BusyModel.SetBusyIndicator(false);
                }
            }
        }

        private async void OnExecuteBenchmark(object obj)
        {
            List<PBITestCaseBase> selectedModels;
            try
            {
                // On the server, saved test cases are reloaded first so the selection below is
                // taken from the refreshed tree.
                if (GlobalSharedData.Instance.IsServer)
                {
                    await this.LoadSavedTestCases();
                }
                // The selection is built before the main try block; an exception here is logged
                // and the run stops.
                selectedModels = this.WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(IsSelectedForBenchmark).ToList();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // This return comes before the second try, so its finally block does not run and
                // busy state and the timer stay untouched.
                return;
            }
            try
            {
                bool connected = false;
                this.PublishLog(LogLevel.Info, "preparing to benchmark...");
                // A new token source is created for each run; a cancellation arrives as the
                // OperationCanceledException handled below.
                this.Task_Canceller = new CancellationTokenSource();
                // With nothing selected, a client shows and logs the 0xBIV032 message while the
                // server returns silently; either way the finally block below still dispatches the
                // view refresh.
                if (selectedModels.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
                    }
                    return;
                }
                // If BIModel is null, connected stays false and the run ends at the
                // failed-connection alert. PrepareForBenchmark runs on every selected case once
                // the check returns, whatever its result.
                if (this.BIModel != null)
                {
                    connected = await this.CheckConnections(this.BIModel);
                    selectedModels.ToList().ForEach(this.PrepareForBenchmark);
                }
                if (!connected)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = "Failed to Connect." },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }

                this.BusyModel.SetBusyIndicator(true, "Loading ...");
                var testplan = this.TestPlan;
                CommonEventArgs eventArgs_loading = new CommonEventArgs();
                eventArgs_loading.Data = this.TestPlan;
                eventArgs_loading.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(testplan, eventArgs_loading);
                this.bm_timer.Start();

                await this.BenchmarkSelectedModels(selectedModels.ToList(), false, false);

                this.BusyModel.SetBusyIndicator(true, "Saving ...");
                var testplanSaving = this.TestPlan;
                CommonEventArgs eventArgs_saving = new CommonEventArgs();
                eventArgs_saving.Data = this.TestPlan;
                eventArgs_saving.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(testplanSaving, eventArgs_saving);
                Logger4Net.Write(LogLevel.Debug, "Completed benchmark for all Reports");

                // The wait runs twice when any selected case is a stress test, so the pause is
                // double the configured seconds; for example, a setting of 30 gives 60 seconds. An
                // unparsable setting leaves waitTime at 0 and there is no delay.
                for (int run = 0; run < 2; run++)
                {
                    if (selectedModels.ToList().Where(IsStressTestCase).Count() > 0)
                    {
                        int waitTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out waitTime);
                        await System.Threading.Tasks.Task.Delay(waitTime * 1000);
                    }
                }
                this.bm_timer.Stop();

                this.BusyModel.SetBusyIndicator(true, "Saving ...");
                var testplanSaved = this.TestPlan;
                CommonEventArgs eventArgs_saved = new CommonEventArgs();
                eventArgs_saved.Data = this.TestPlan;
                eventArgs_saved.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(testplanSaved, eventArgs_saved);

                // Each pool key is built from the test plan id and the owning report's test case
                // id and name. A report uses itself, a page its parent and a visual its
                // grandparent; for example, plan 7 and report case 12 named Sales give
                // "7_12_Sales". Other model types leave poolKey empty.
                foreach (PBITestCaseBase model in selectedModels)
                {
                    string poolKey = string.Empty;
                    switch (model.ModelType)
                    {
                        case BIModelType.Report:
                            poolKey = string.Format("{0}_{1}_{2}", this.TestPlan.Id, model.TestCaseId, model.Name);
                            break;
                        case BIModelType.ReportPage:
                            poolKey = string.Format("{0}_{1}_{2}", this.TestPlan.Id, model.Parent.TestCaseId, model.Parent.Name);
                            break;
                        case BIModelType.ReportVisual:
                            poolKey = string.Format("{0}_{1}_{2}", this.TestPlan.Id, model.Parent.Parent.TestCaseId, model.Parent.Parent.Name);
                            break;
                    }
                    SeleniumDriverPoolManager.Instance.ClearPool(poolKey);
                }

                Logger4Net.Write(LogLevel.Debug, "Saving benchmarked Reports");
                // On the server, SaveReportsCollection runs on the current thread; a client runs
                // SaveBenchmarkedReports on the thread pool and awaits it.
                if (GlobalSharedData.Instance.IsServer)
                {
                    this.SaveReportsCollection();
                }
                else
                {
                    await System.Threading.Tasks.Task.Run(() => this.SaveBenchmarkedReports());
                }
                Logger4Net.Write(LogLevel.Debug, "Saved benchmarked Reports");
            }
            catch (OperationCanceledException ex)
            {
                // After a cancellation, every selected case is marked aborted before the abort is
                // logged.
                selectedModels.ToList().ForEach(this.MarkAsAborted);
                Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This block also runs after the early returns and after failures, so each of
                // those paths refreshes the view and resets the busy state. The timer is stopped
                // here too in case an exception skipped the earlier Stop.
                ApplicationDispatcher.Instance.Dispatch(() => this.RefreshAfterBenchmark());
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
                this.bm_timer.Stop();
                ApplicationDispatcher.Instance.Dispatch(() => this.UpdateViewAfterBenchmark());
            }
        }

        /// <summary>
        /// Reports connected without any check when the model's software type is not Power BI. For
        /// Power BI it first tests whether the token is alive and only then awaits a full
        /// connection check. The type is read from this.BIModel, while the service calls receive
        /// the argument.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckConnections(BIModel biModels)
        {
            bool isConnected = true;
            if (this.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
            {
                isConnected = PowerBIServiceContext.Instance.IsTokenAlive(biModels);
                if (!isConnected)
                {
                    isConnected = await PowerBIServiceContext.Instance.CheckConnection(biModels);
                }
            }
            return isConnected;
        }
    }
}
