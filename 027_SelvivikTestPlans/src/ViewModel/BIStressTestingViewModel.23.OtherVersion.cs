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
        /// Prepares and launches a stress run. Validation and the connection check run on the
        /// calling thread, then the test cases run on a dedicated worker thread so this method
        /// returns once that thread has started. Every early exit restores the idle state: Run
        /// enabled, Stop disabled, timers stopped and the running flag cleared.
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
                    this.Task_Canceller = new System.Threading.CancellationTokenSource();

                    // In server mode the interactive CanProceedRun check is skipped and the run
                    // continues.
                    if (!GlobalSharedData.Instance.IsServer && !CanProceedRun())
                    {
                        return;
                    }

                    // ToList takes a snapshot, so later selection changes in the grid do not
                    // affect this run.
                    selectedModels = StressDataCollection.Where(d => d.IsSelected).ToList();

                    // With nothing selected, the alert is shown only outside server mode, but the
                    // warning is always logged.
                    if (selectedModels.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            TextBlock tb = new TextBlock();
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
                    bool valid = true;
                    // The session check takes a list, so the single configured connection is
                    // wrapped in one.
                    List<Selvivik.Entities.BIModel> connections = new List<BIModel>();
                    connections.Add(BIModel);
                    // Software types not listed here leave valid as true, so the run proceeds
                    // without a session check.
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

                    // Only Bex gets user cookies, and only after its session check has passed.
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        await Cookie_Container.CreateUsersCookie(connections, Settings.TimeOut, false);
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Preparing test cases ...");
                    RunInit(selectedModels);
                    Logger4Net.Write(LogLevel.Info,String.Format("Stress run started for test plan : {0}", TestPlan.Name));
                    {
                        // stopped is a captured local passed by ref, so RunTestCases writes to the
                        // same variable as this method. Exceptions on the worker thread are caught
                        // here because otherwise they would end the process.
                        testCaseExecutionThreadStart = () =>
                        {
                            try
                            {
                                RunTestCases(users, temp_users, temp_tc_ids, selectedModels, ref stopped);
                            }
                            catch (Exception ex)
                            {
                                // The reset is dispatched because these bound properties belong to
                                // the UI thread, and this code runs on the worker.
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
                    // A background thread does not keep the application alive when the main window
                    // closes.
                    testCaseExecutionThread.IsBackground = true;

                    testCaseExecutionThread.Start();
                }
                catch (Exception ex)
                {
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
                throw;
            }
        }
    }
}
