/*
 * Starts and supports a stress run over the selected dashboards. RunThread checks the selection
 * and the BI session, creates user cookies for OBIEE and calls RunInit. It then hands the run to a
 * background thread that calls RunStressTest. Every failure path stops the timers and stopwatch
 * and restores the Run/Stop buttons, the busy indicator, the download button and the running flag.
 * RefreshData and SaveRefreshData aggregate the shared resultsCollection under lock(this), refresh
 * the chart and save user data; SaveRefreshData also stores the run. The dataSaving flag makes a
 * refresh wait while a save is in progress.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.Serialization.Json;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model;

using BusinessObjects.DSWS.Session;
using System.Threading.Tasks;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// Returns once the worker thread has started, so awaiting this task does not wait for the
        /// stress run itself.
        /// </summary>
        private async System.Threading.Tasks.Task RunThread()
        {
            try
            {
                Thread testCaseExecutionThread;

                ThreadStart testCaseExecutionThreadStart = null;

                List<Selvivik.Entities.BIModel> users = null;
                List<Selvivik.Entities.BIModel> temp_users = null;
                List<string> temp_tc_ids = null;
                List<Selvivik.CommonControls.Model.Stress.StressModel> selectedModels;
                bool stopped = false;
                try
                {

                    IsRunEnable = false;
                    IsStopEnable = true;
                    // Each run gets a new CancellationTokenSource, which replaces the one from the
                    // previous run.
                    this.Task_Canceller = new System.Threading.CancellationTokenSource();

                    // The server skips the CanProceedRun check. When a client fails it, only the
                    // two buttons are reset, because no timer or busy state has been touched yet.
                    if (!GlobalSharedData.Instance.IsServer && !CanProceedRun())
                    {
                        IsStopEnable = false;
                        IsRunEnable = true;
                        return;
                    }

                    // The selection is captured once here; the same list goes to RunInit and to
                    // the worker thread.
                    selectedModels = StressDataCollection.Where(d => d.IsSelected).ToList();

                    // With nothing selected, a client shows an alert and the server only logs the
                    // message; both then reset the whole run state.
                    if (selectedModels.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            TextBlock tb = new TextBlock();
                            // A width of 350 with wrapping keeps a long message inside the alert
                            // box.
                            tb.MaxWidth = 350;
                            tb.TextWrapping = TextWrapping.Wrap;
                            tb.Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString();
                            DialogParameters dp = new DialogParameters();
                            dp.Content = tb;
                            dp.Header = "Alert";
                            dp.Owner = Application.Current.MainWindow;
                            RadWindow.Alert(dp);
                        }
                        Logger4Net.Write(LogLevel.Warn,GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                        timer.Stop();
                        refreshtimer.Stop();
                        _stopWatch.Stop();
                        IsStopEnable = false;
                        IsRunEnable = true;
                        dataSaving = false;
                        Is_BusyModel.SetBusyIndicator(false);
                        DownloadVisibility = Visibility.Visible;
                        TestPlansData.Instance.IsStressRunning = false;
                        return;
                    }

                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // valid starts as true, so a software type not matched below skips the session
                    // check and the run goes ahead.
                    bool valid = true;
                    // The session checks take a list, so the plan's single BI connection is
                    // wrapped in a one-item list.
                    List<Selvivik.Entities.BIModel> connections = new List<BIModel>();
                    connections.Add(BIModel);
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        valid = await BIServiceContext.Instance.CheckBISession(connections);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        valid = await SAPBOServiceContext.Instance.CheckBISession(connections);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        valid = await CognosServiceContext.Instance.CheckBISession(connections);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Tableau is the only check called with the extra true argument.
                        valid = await TableauServiceContext.Instance.CheckBISession(connections, true);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        valid = await BIPublisherServiceContext.Instance.CheckBISession(connections);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        valid = await MicroStrategyServiceContext.Instance.CheckBISession(connections);
                    }

                    // A failed session check resets the run state here, and the next block then
                    // ends the method.
                    if (!valid)
                    {
                       
                        timer.Stop();
                        refreshtimer.Stop();
                        _stopWatch.Stop();
                        IsStopEnable = false;
                        IsRunEnable = true;
                        dataSaving = false;
                        Is_BusyModel.SetBusyIndicator(false);
                        DownloadVisibility = Visibility.Visible;
                        TestPlansData.Instance.IsStressRunning = false;
                    }

                    if (!valid)
                    {
                        return;
                    }

                    // Only OBIEE gets per-user cookies before the run, built with the configured
                    // timeout.
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        await Cookie_Container.CreateUsersCookie(connections, Settings.TimeOut, false);
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Preparing test cases ...");
                    // RunInit prepares the run from the same selected models before the worker
                    // thread exists.
                    RunInit(selectedModels);
                    Logger4Net.Write(LogLevel.Info,String.Format("Stress run started for test plan : {0}", TestPlan.Name));
                    {
                        // The runs of the selected dashboards go on on the worker thread. Exceptions
                        // on the worker thread are caught here because otherwise they would end the
                        // process.
                        testCaseExecutionThreadStart = () =>
                        {
                            try
                            {
                                // RunStressTest runs synchronously on the worker thread, so this
                                // try covers the whole run.
                                RunStressTest(selectedModels);
                            }
                            catch (Exception ex)
                            {
                                // The reset after a failed run is passed to
                                // ApplicationDispatcher.Dispatch instead of being done directly on
                                // the worker thread.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    timer.Stop();
                                    refreshtimer.Stop();
                                    _stopWatch.Stop();
                                    IsStopEnable = false;
                                    IsRunEnable = true;
                                    dataSaving = false;
                                    Is_BusyModel.SetBusyIndicator(false);
                                    DownloadVisibility = Visibility.Visible;
                                    TestPlansData.Instance.IsStressRunning = false;
                                });

                            }
                        };
                    }

                    testCaseExecutionThread = new Thread(testCaseExecutionThreadStart);
                    // A background thread does not keep the process alive when the application
                    // closes.
                    testCaseExecutionThread.IsBackground = true;

                    // Start returns at once, and the run continues after RunThread has finished.
                    testCaseExecutionThread.Start();
                }
                catch (Exception ex)
                {
                    // Failures before the thread starts end up here, such as in the session check,
                    // cookie creation or RunInit. The same reset as on the worker thread is
                    // dispatched.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        timer.Stop();
                        refreshtimer.Stop();
                        _stopWatch.Stop();
                        IsStopEnable = false;
                        IsRunEnable = true;
                        dataSaving = false;
                        Is_BusyModel.SetBusyIndicator(false);
                        DownloadVisibility = Visibility.Visible;
                        TestPlansData.Instance.IsStressRunning = false;
                    });

                }
            }
            catch (Exception)
            {
                // The outer catch rethrows the exception unchanged.
                throw;
            }
        }

        /// <summary>
        /// Being async void, this method catches and logs its own exceptions. When a save is in
        /// progress, it blocks the calling thread for 10000 ms, which is 10 seconds, before reading
        /// results.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                if (dataSaving == true)
                {
                    System.Threading.Thread.Sleep(10000);
                }
                // Chart notifications are suspended before the chart data is refreshed.
                LineChartCollection.SuspendNotifications();

                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                StressRunResultCollection dataFromMemory = null;
              
              // lock(this) is the same lock SaveRefreshData takes, so the two never aggregate
              // resultsCollection at the same time.
              lock (this)
              {
              dataFromMemory = AggregateResults(this.resultsCollection);
              }
              
                if (dataFromMemory != null)
                {
                    // User data is saved only when RefreshAggregateData returns a last chart
                    // model.
                    LineChartModel lastStressModel = RefreshAggregateData(dataFromMemory);
                    //save users data
                    if (lastStressModel != null)
                        DBHelper.SaveTPRunUsers(lastStressModel, StressModel.StressRun_Details, BIModel);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs SaveRefreshData on a thread-pool thread and blocks that thread with Wait. A failure
        /// is logged, and dataSaving is cleared so later refreshes stop waiting.
        /// </summary>
        private async void SaveRefreshDataInBackground()
        {
            try
            {

                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                await System.Threading.Tasks.Task.Run(() => SaveRefreshData().Wait());
            }
            catch (Exception e)
            {
                dataSaving = false;
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }

        }

        /// <summary>
        /// Once the run is no longer marked as running, this stops the timer and returns, so the
        /// periodic save ends itself.
        /// </summary>
        private async System.Threading.Tasks.Task SaveRefreshData()
        {
            if (TestPlansData.Instance.IsStressRunning == false)
            {
                StopTimer();
                return;
            }
            // While dataSaving is true, RefreshData delays its read by 10 seconds.
            dataSaving = true;

            StressRunResultCollection dataFromMemory = null;
            lock (this)
            {
                dataFromMemory = AggregateResults(this.resultsCollection);
            }
            if (dataFromMemory != null)
            {
                LineChartModel lastStressModel = RefreshAggregateData(dataFromMemory);
                // Both the user data and the run results are saved only when a last chart model
                // came back.
                if (lastStressModel != null)
                {
                    //save users data
                    DBHelper.SaveTPRunUsers(lastStressModel, StressModel.StressRun_Details, BIModel);

                    //save results in database
                    SaveRunToDatabase(dataFromMemory);
                }
                // The flag is cleared only inside this branch; when AggregateResults returns null,
                // dataSaving stays true.
                dataSaving = false;
            }
        }

        /// <summary>
        /// On the server this does nothing. On a client it deletes the plan's existing group
        /// mapping and then saves the selected groups, so the stored mapping follows the current
        /// selection. Errors are logged, not rethrown.
        /// </summary>
        public async System.Threading.Tasks.Task SaveTestPlanGroups()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;

            try
            {

                DBManager.DeleteTPGroupMapping(TestPlan);
                var selectedGroups = GroupsCollection.Where(g => g.IsSelected).ToList();
                DBManager.SaveTPGroupMapping(TestPlan, selectedGroups);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// An async void bridge for the selection event; the awaited handler catches its own
        /// exceptions.
        /// </summary>
        private async void OnSelectedItemChanged(Object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }

        private async System.Threading.Tasks.Task OnRunHistorySelectionChanged(Object param)
        {

            try
            {
                // Only StressTestRunHistory items are handled; null and any other type are
                // ignored.
                if (param != null && param is StressTestRunHistory)
                {
                    Logger4Net.Write(LogLevel.Info, "Loading run history chart details for selected run.");

                    StressTestRunHistory model = (StressTestRunHistory)param;

                    // The history chart loads only for a stored run with Id above zero, and not
                    // while earlier data is still loading.
                    if (model != null && model.Id > 0 && !Is_BusyModel.IsStillLoadingData)
                        await OnSelectedRunHistory(model);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
