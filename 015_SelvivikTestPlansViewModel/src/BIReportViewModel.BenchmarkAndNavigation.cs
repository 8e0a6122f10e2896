/*
 * Runs a benchmark over the selected report models and moves the test plan wizard between its
 * steps. BenchmarkSelectedModels toggles the Run and Stop flags and creates a new cancellation
 * source. It then awaits the list-taking overload, pauses when a run test was requested, and saves
 * the models, marking in-progress ones as aborted if the run is cancelled. OnNavigate and
 * OnNavigateNew turn a Back, Close or Next command string into a dashboard switch or a Next-click
 * handler; OnNavigate first rebuilds and serializes the report settings. MoveToNextScreen saves
 * the current page, selects the following step by Id, and builds that step's view and data only on
 * its first visit.
 */
using Selvivik.TestPlans.Views;
using Selvivik.Common;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;

using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Is async void, so each exception has to be handled here because none can reach a caller.
        /// The Run and Stop flags set below are restored in finally, so even the empty-selection
        /// return re-enables Run.
        /// </summary>
        private async void BenchmarkSelectedModels()
        {
            // The selection is captured once at the start, so changing IsSelected during the run
            // does not change which models are benchmarked, saved or aborted.
            var selectedModels = this.ReportModelCollection.Where(r => r.IsSelected).ToList();
            try
            {
                this.IsStopEnable = true;
                this.IsRunEnable = false;
                // Each run gets a new, uncancelled CancellationTokenSource in place of the
                // previous one.
                Task_Canceller = new CancellationTokenSource();
                if (selectedModels.Count == 0)
                {
                    // When IsServer is set, an empty selection returns with no alert and no log
                    // entry.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
                    }

                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                DisplayLogPanel = true;
                this.bm_timer.Start();
                // Awaits the overload that takes the list. An OperationCanceledException from it
                // skips the pause and the save and lands in the handler below.
                await this.BenchmarkSelectedModels(selectedModels.ToList(), false);
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                Logger4Net.Write(LogLevel.Info, "Completed benchmark for all Reports");
      
                // The configured pause is applied twice, once per pass, and only when at least one
                // selected model has Is_Runtest_Requested set. A setting of 5 therefore waits for
                // 10 seconds in total; a missing or non-numeric setting leaves waitTime at 0 and
                // skips the pause.
                for (int i = 0; i < 2; i++)
                {
                    List<ReportModel> selModels = selectedModels.ToList();
                    if (selModels.Where(x => x.Is_Runtest_Requested == true).Count() >= 1)
                    {
                        int waitTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out waitTime);
                        // The wait is awaited, so the window keeps repainting meanwhile.
                        await Task.Delay(waitTime * 1000);
                    }
                }
                this.bm_timer.Stop();
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                Logger4Net.Write(LogLevel.Info, "Saving benchmarked Reports");
                // On the server the save runs on the current thread. Elsewhere it is pushed to the
                // thread pool and awaited, so the calling thread is not blocked while saving.
                if (GlobalSharedData.Instance.IsServer)
                    this.SaveReportsCollection(selectedModels.ToList());
                else
                    await Task.Run(() => SaveReportsCollection(selectedModels.ToList()));
                Logger4Net.Write(LogLevel.Info, "Saved benchmarked Reports");
            }
            catch (OperationCanceledException ex)
            {
                // Only models still INPROGRESS at cancellation are marked ABORTED. Finished ones
                // keep their state, and nothing is saved on this path.
                selectedModels.Where(m => m.State == ExecutableState.INPROGRESS).ToList().ForEach(m => m.UpdateState(ExecutableState.ABORTED));
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            finally
            {
                // Runs on success, on cancellation, on other failures and on the empty-selection
                // return, so the buttons and the busy indicator go back to idle on every exit
                // path.
                this.IsStopEnable = false;
                this.IsRunEnable = true;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                });
                Is_BusyModel.SetBusyIndicator(false);
                // Stopped again here because an exception thrown before the Stop in the try block
                // would otherwise leave the timer running.
                this.bm_timer.Stop();
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                });

            }
        }

        /// <summary>
        /// Only the string commands Back, Close and Next are acted on. Any other value just shows
        /// and then clears the busy indicator.
        /// </summary>
        private async void OnNavigateNew(object item)
        {
            try
            {
                // Reads SelectedProgressItem.Text, so a null current step throws here and is
                // reported through the alert in the catch.
                this.Is_BusyModel.SetBusyIndicator(true, string.Format("Navigating from {0}", this.SelectedProgressItem.Text));
                if (item is string)
                {
                    switch (item.ToString())
                    {
                        case "Back":
                            // The dashboard change is dispatched, and SelectedIndex 1 is selected.
                            // When the plan has a nonzero QueueID, that queue entry is also
                            // selected.
                            ApplicationDispatcher.Instance.Dispatch(delegate
                            {
                                TestPlanDashboard.Instance.SelectedIndex = 1;
                                if (this.TestPlan.QueueID != 0L)
                                {
                                    TestPlanDashboard.Instance.SelectedItemID = this.TestPlan.QueueID;
                                }
                            });
                            break;

                        // Close does nothing beyond letting finally clear the busy indicator.
                        case "Close":
                            break;

                        case "Next":
                            await this.ProcessNextClickNew();
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Unlike OnNavigate, the alert is shown without checking IsServer and without
                // going through the dispatcher.
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350.0, TextWrapping = TextWrapping.Wrap, Text = exception.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                Logger4Net.WriteException(exception);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Uses two try blocks. The inner one logs failures from the settings and navigation steps.
        /// The outer one catches what escapes, such as a failure in the busy indicator calls, and
        /// alerts the user.
        /// </summary>
        private async void OnNavigate(object item)
        {
            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    string defaultFormat = string.Empty;
                    // For a new plan the settings are replaced with a fresh ReportSettings, and
                    // only DefaultFormat is carried over from the previous object. An empty saved
                    // format leaves the new object's own default in place.
                    if (this.TestPlan.IsNew)
                    {
                        defaultFormat = this.Settings.DefaultFormat;
                        this.Settings = new ReportSettings();
                    }
                    // New plans of the BUSINESS_OBJECTS type are limited to one parallel report;
                    // existing plans keep their stored value.
                    if ((this.TestPlan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS) || (this.TestPlan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS))
                    {
                        if (this.TestPlan.IsNew)
                        {
                            this.Settings.ParallelReports = 1;
                        }
                    }
                    if (!string.IsNullOrEmpty(defaultFormat))
                    {
                        this.Settings.DefaultFormat = defaultFormat;
                    }
                    // The settings are serialized into the plan before the command is examined, so
                    // Close, and any unrecognised command, also update TestPlan.Settings.
                    this.TestPlan.Settings = this.Settings.ToString();
                    if (item is string)
                    {
                        switch (item.ToString())
                        {
                            // Unlike OnNavigateNew, Back here does not select the plan's queue
                            // entry.
                            case "Back":
                                ApplicationDispatcher.Instance.Dispatch(delegate
                                {
                                    TestPlanDashboard.Instance.SelectedIndex = 1;
                                });
                                break;

                            case "Close":
                                break;

                            case "Next":
                                await this.ProcessNextClick();
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }
                finally
                {
                    // The indicator stays on while IsStillLoadingData is set, so a load started by
                    // the Next handler can keep it visible after this method returns.
                    if (!this.Is_BusyModel.IsStillLoadingData)
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // Both the alert and the log write run inside the dispatched delegate. On the
                    // server this exception is therefore neither shown nor logged.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350.0, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.WriteException(ex);
                    });
                }
                // Here the indicator is cleared whether or not IsStillLoadingData is set.
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Advances the wizard by one step from page Id 1, 2, 3 or 4. Any other Id leaves the
        /// selection unchanged.
        /// </summary>
        private async Task MoveToNextScreen()
        {
            int currentPageId = this.SelectedProgressItem.Id;
            switch (currentPageId)
            {
                case 1:
                    this.Is_BusyModel.ChangeMessage("Saving first screen details.. Please wait...");
                    // The current page is saved before the selection moves, so a failing save
                    // leaves the wizard on page 1.
                    await this.SaveFirstScreenData();
                    // The next step is looked up by Id + 1; for example, page 1 selects the step
                    // with Id 2. If no such step exists, FirstOrDefault returns null and the
                    // Control check below throws a NullReferenceException.
                    this.SelectedProgressItem = this.TestPlanSteps.Where(t => t.Id == (currentPageId + 1)).FirstOrDefault();
                    // The view and its data are built only when the step has no Control yet, so
                    // returning to a visited step reuses its view and skips the reload.
                    if (this.SelectedProgressItem.Control == null)
                    {
                        this.SelectedProgressItem.Control = new SelectReportsView();
                        this.Is_BusyModel.ChangeMessage("Loading second screen details.. Please wait...");
                        await this.LoadSecondScreenData();
                    }
                    break;

                case 2:
                    this.Is_BusyModel.ChangeMessage("Saving second screen details.. Please wait...");
                    await this.SaveSecondScreen();
                    this.SelectedProgressItem = this.TestPlanSteps.Where(t => t.Id == (currentPageId + 1)).FirstOrDefault();
                    if (this.SelectedProgressItem.Control == null)
                    {
                        // The results step gets its view but no separate load call.
                        this.SelectedProgressItem.Control = new ResultsView();
                    }
                    break;

                // Pages 3 and 4 have nothing to save. They only advance and, on the first visit,
                // load the next step's data.
                case 3:
                    this.SelectedProgressItem = this.TestPlanSteps.Where(t => t.Id == (currentPageId + 1)).FirstOrDefault();
                    if (this.SelectedProgressItem.Control == null)
                    {
                        this.SelectedProgressItem.Control = new RunHistoryView();
                        this.Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
                        await this.LoadRunHistoryData();
                    }
                    break;

                case 4:
                    this.SelectedProgressItem = this.TestPlanSteps.Where(t => t.Id == (currentPageId + 1)).FirstOrDefault();
                    if (this.SelectedProgressItem.Control == null)
                    {
                        this.SelectedProgressItem.Control = new StatisticsView();
                        this.Is_BusyModel.ChangeMessage("Loading statistics details.. Please wait...");
                        await this.LoadStatisticsData();
                    }
                    break;
            }
        }
    }

}
