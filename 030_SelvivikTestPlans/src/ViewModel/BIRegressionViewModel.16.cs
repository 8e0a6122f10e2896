/*
 * Starts a regression run of the selected dashboards and drives it to the end. It first checks the
 * run may start: busy state, trial run limit, dashboards present, valid settings and a selection.
 * It then checks BI sessions for the chosen software type and, for OBIEE, builds session cookies.
 * Next it creates a run id and runs the dashboard test cases on a background task, in batches of
 * Settings.ParallelReports under a per-batch timeout. Afterwards it may post results to ALM, saves
 * the run and may send email. The shared state is DashboardsRunResultCollection, Task_Canceller,
 * timer and the alm_ fields; on cancellation, pending runs are marked and the run is saved again
 * after the finally block.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Because this is async void, nothing can observe a thrown exception, so every failure is
        /// caught below; each early return inside the try still runs the finally block that
        /// restores the buttons, timer and busy indicator.
        /// </summary>
        public async void RunCommandMethod()
        {
            // Set only by the OperationCanceledException handler, so the second SaveRunData at the
            // end runs only after a cancelled run.
            bool isCancelled = false;
            // Stays 0 when the method returns or fails before CreateRun, and that 0 is what a
            // cancelled-run save would receive.
            int run_test_plan_id = 0;
            try
            {
                // The Run and Stop buttons are swapped for the whole run; finally swaps them back
                // whatever the outcome.
                IsRunEnable = false;
                IsStopEnable = true;
                // A fresh source per run; later it is linked with each batch's internal token, so
                // cancelling it also ends the batch waits.
                Task_Canceller = new CancellationTokenSource();
                // Results of an earlier run are dropped before any check, so a refused start still
                // leaves the result list empty.
                DashboardsRunResultCollection.Clear();
                // On a client, a run is refused while the busy indicator is already showing; the
                // server skips this check.
                if (!GlobalSharedData.Instance.IsServer && Is_BusyModel.IsBusy)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                // Without a licence key a client may run a test plan at most 10 times: a stored
                // count of 9 still runs, 10 or more is refused and logged.
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey)
                {
                    int testPlanRunCount = DBManager.GetTestPlanRunCount(TestPlan, BIModel);
                    if (testPlanRunCount >= 10)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString());
                        Is_BusyModel.SetBusyIndicator(isBusy: false);
                        return;
                    }
                }
                // Null and empty collections are treated alike; the alert appears only on a
                // client, but the log entry is written in both cases.
                if (DashboardCollection == null || DashboardCollection.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString());
                    Is_BusyModel.SetBusyIndicator(isBusy: false);
                    return;
                }
                // validateInputs returns error text, and any text that is not blank after trimming
                // blocks the run and is shown as is.
                string error = Settings.validateInputs();
                if (!string.IsNullOrEmpty(error.Trim()))
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = error,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Is_BusyModel.SetBusyIndicator(isBusy: false);
                    return;
                }
                // Only dashboards marked IsSelected take part; the order of this list is the order
                // in which batches are formed.
                List<DashboardModel> data = DashboardCollection.Where((DashboardModel d) => d.IsSelected).ToList();
                if (data.Count == 0)
                {
                    // Unlike the other alerts, this one goes through the dispatcher and is not
                    // gated on IsServer.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV043"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
                List<BIModel> distinctBIUsers = GetDistinctBIUsers(data);
                Is_BusyModel.SetBusyIndicator(isBusy: true, "Checking Connection ...");
                // Stays true when no branch matches, for example when Settings.BIModel is null or
                // the software type has no branch, so the run then goes ahead unchecked.
                bool flag = true;
                // With DifferentEnvironment only Settings.BIModel is checked, against its own
                // software type. Otherwise the type is read from the first distinct BI user and
                // the whole distinct list goes to that service's CheckBISession.
                if (Settings.DifferentEnvironment)
                {
                    if (Settings.BIModel != null)
                        if (Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            flag = await BIServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                        else if (Settings.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            flag = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                        else if (Settings.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                            flag = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                        else if (Settings.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            flag = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                        else if (Settings.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            flag = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                        else if (Settings.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            flag = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>
                        {
                            Settings.BIModel
                        });
                }
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.OBIEE)
                    flag = await BIServiceContext.Instance.CheckBISession(distinctBIUsers);
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    flag = await SAPBOServiceContext.Instance.CheckBISession(distinctBIUsers);
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.COGNOS)
                    flag = await CognosServiceContext.Instance.CheckBISession(distinctBIUsers);
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.TABLEAU)
                    flag = await TableauServiceContext.Instance.CheckBISession(distinctBIUsers);
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    flag = await BIPublisherServiceContext.Instance.CheckBISession(distinctBIUsers);
                else if (distinctBIUsers.FirstOrDefault().BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    flag = await MicroStrategyServiceContext.Instance.CheckBISession(distinctBIUsers);
                // A failed session check ends the run here with no alert of its own; finally still
                // resets the UI.
                if (!flag)
                {
                    return;
                }
                // Cookies are built only for OBIEE. Outside DifferentEnvironment the type is taken
                // from this view model's BIModel, while the cookies are still built for all
                // distinct users.
                if (Settings.DifferentEnvironment)
                {
                    if (Settings.BIModel != null && Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        await Cookie_Container.CreateUsersCookie(new List<BIModel>
                            {
                                Settings.BIModel
                            }, Settings.TimeOut, false);
                }
                else if (BIModel != null && BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    await Cookie_Container.CreateUsersCookie(distinctBIUsers, Settings.TimeOut, false);
                Logger4Net.Write(LogLevel.Debug, "Run started.");
                // The timer runs from here until the finally block stops it, including on failure
                // or cancellation.
                timer.Start();
                Logger4Net.Write(LogLevel.Debug, "[dashboard] Timer started");
                Logger4Net.Write(LogLevel.Debug, "Creating run id...");
                // CreateRun runs on the thread pool; the returned id is stamped on every run model
                // and later passed to SaveRunData.
                run_test_plan_id = await Task.Run(() => CreateRun());
                Logger4Net.Write(LogLevel.Debug, $"Created RunId: {run_test_plan_id}");
                SaveTestPlanSettings();
                Is_BusyModel.SetBusyIndicator(isBusy: true, "Running ...");
                // Every selected dashboard gets one run model that starts as Waiting and not
                // completed.
                DashboardsRunModelCollection dashboardsRunModelCollection = new DashboardsRunModelCollection();
                foreach (DashboardModel item in data)
                {
                    // A failure while building one model is logged and that dashboard is left out
                    // of the results; the others still run.
                    try
                    {
                        item.Settings = Settings;
                        item.BIModel_Two = item.BIModel;
                        DashboardsRunModel dashboardsRunModel = new DashboardsRunModel
                        {
                            TestplanRunId = run_test_plan_id,
                            TestCaseId = item.Id,
                            RunStatus = EStatus.Waiting,
                            Model = item
                        };
                        // The cookie container comes from the shared Settings.BIModel in a
                        // different environment, and from each dashboard's own BIModel otherwise.
                        if (Settings.DifferentEnvironment)
                            dashboardsRunModel.Container = Settings.BIModel.Cookie;
                        else
                            dashboardsRunModel.Container = item.BIModel.Cookie;
                        // Only_Dashboard wins over Only_Prompts when both are set; with neither
                        // set the run type is Default.
                        if (Settings.Only_Dashboard)
                            dashboardsRunModel.DashboardRunType = DashBoardRunTypes.OnlyDashboard;
                        else if (Settings.Only_Prompts)
                            dashboardsRunModel.DashboardRunType = DashBoardRunTypes.OnlyPrompts;
                        else
                            dashboardsRunModel.DashboardRunType = DashBoardRunTypes.Default;
                        dashboardsRunModel.run_completed = false;
                        dashboardsRunModelCollection.Add(dashboardsRunModel);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                // The collection is assigned whole, after it is built, so the batch loop below
                // works on the finished list.
                DashboardsRunResultCollection = dashboardsRunModelCollection;
                // The batch loop runs off the UI thread; awaiting it brings an
                // OperationCanceledException rethrown inside back to the outer handler.
                await Task.Run((Action)delegate
                {
                    // Collects every started task so that WaitAll at the end can cover tasks whose
                    // wait was cut short.
                    List<Task> list = new List<Task>(DashboardsRunResultCollection.Count);
                    List<DashboardsRunModel> list2 = DashboardsRunResultCollection.ToList();
                    // Walks the selected runs in slices of at most Settings.ParallelReports. i
                    // points at the last item already taken, so it starts at -1.
                    int i = -1;
                    while (i < list2.Count - 1)
                    {
                        // The batch size is ParallelReports, at least 1 and at most the items
                        // left. With 7 items and ParallelReports 3 the batches start at 0, 3 and 6
                        // with sizes 3, 3 and 1, and i ends at 6, which stops the loop. A value of
                        // 0 gives batches of one.
                        int num = Math.Min(Math.Max(Settings.ParallelReports, 1), list2.Count - 1 - i);
                        // The pre-increment moves i from the last taken item to the first untaken
                        // one, and the next line moves it to the last item of this batch.
                        List<DashboardsRunModel> batchList = list2.GetRange(++i, num);
                        i += num - 1;
                        bool havingOpeningCase;
                        try
                        {
                            // When RunNext reports an opening case, the batch is skipped: no tasks
                            // are created or started for it and the loop goes on to the next
                            // slice.
                            RunNext(batchList, out havingOpeningCase);
                            if (havingOpeningCase)
                                continue;
                        }
                        catch (OperationCanceledException orig)
                        {
                            // The current stack trace is appended to Source before rethrowing, so
                            // the outer handler logs where the cancellation passed.
                            orig.Source += Environment.NewLine + new StackTrace();
                            throw;
                        }
                        // tokenSource2 belongs to this batch only; linking it with Task_Canceller
                        // means either a finished task or a user stop ends the waits below.
                        using (CancellationTokenSource tokenSource2 = new CancellationTokenSource())
                        {
                            CancellationToken internalToken = tokenSource2.Token;
                            using (CancellationTokenSource tokenSource = CancellationTokenSource.CreateLinkedTokenSource(internalToken, Task_Canceller.Token))
                            {
                                CancellationToken externalToken = tokenSource.Token;
                                // CheckTime is given the run canceller, the timeout and this
                                // batch's internal source, so the batch timeout is tied to that
                                // source.
                                System.Threading.Canceller.CheckTime(Task_Canceller, Settings.TimeOut, tokenSource2);
                                List<Task> list3 = new List<Task>(batchList.Count);
                                foreach (DashboardsRunModel dr in batchList)
                                {
                                    // Tasks are created unstarted, with the run model passed as
                                    // state, so each delegate reads its own model through d and
                                    // not through the loop variable.
                                    list3.Add(new Task(delegate (object d)
                                    {
                                        try
                                        {
                                            // Every exception is mapped to a status on the model
                                            // inside the task: a timeout or any other error gives
                                            // Fail with a different text, and cancellation gives
                                            // Cancelled. None of them escapes the task.
                                            SchedulerBase.run_one_dashboard_test_case((DashboardsRunModel)d, BIModel, Settings.TimeOut, TestPlan.ALM_Con_Id, TestPlan.ALM_Test_Plan_Path);
                                        }
                                        catch (TimeoutException ex3)
                                        {
                                            Logger4Net.Write(LogLevel.Debug, $"{ex3.Message} (Terminating Timeout)");
                                            DashboardsRunModel dashboardsRunModel3 = (DashboardsRunModel)d;
                                            dashboardsRunModel3.RunStatus = EStatus.Fail;
                                            dashboardsRunModel3.TestExecutionStatus = "Terminated (Timeout)";
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            Logger4Net.Write(LogLevel.Debug, "Run Cancelled");
                                            DashboardsRunModel dashboardsRunModel2 = (DashboardsRunModel)d;
                                            dashboardsRunModel2.RunStatus = EStatus.Cancelled;
                                            dashboardsRunModel2.TestExecutionStatus = "Cancelled";
                                        }
                                        catch (Exception ex2)
                                        {
                                            Logger4Net.Write(LogLevel.Debug, $"Failed : {ex2.Message}");
                                            DashboardsRunModel dashboardsRunModel = (DashboardsRunModel)d;
                                            dashboardsRunModel.RunStatus = EStatus.Fail;
                                            dashboardsRunModel.TestExecutionStatus = "Terminated";
                                        }
                                        finally
                                        {
                                            try
                                            {
                                                // The first task to finish cancels the internal
                                                // token, which cancels the linked token and ends the
                                                // remaining waits in this batch while their tasks go
                                                // on running. A task that finishes after the using
                                                // blocks have disposed the source hits
                                                // ObjectDisposedException, which is ignored.
                                                tokenSource2.Cancel();
                                            }
                                            catch (ObjectDisposedException)
                                            {
                                            }
                                        }
                                    }, dr));
                                }
                                list.AddRange(list3);
                                // All tasks of the batch are started before any wait, so they run
                                // in parallel.
                                list3.ForEach(delegate (Task t)
                                {
                                    t.Start();
                                });
                                // Waits go in order; the cancellation a wait throws when the
                                // linked token fires is swallowed, so the loop moves on to the
                                // next batch.
                                list3.ForEach(delegate (Task t)
                                {
                                    try
                                    {
                                        t.Wait(externalToken);
                                    }
                                    catch
                                    {
                                    }
                                });
                                // RunNext is called again after the batch, and its
                                // havingOpeningCase result is not used here.
                                RunNext(batchList, out havingOpeningCase);
                            }
                        }
                    }
                    // Tasks from every batch are waited on here, so nothing reaches the ALM post
                    // or SaveRunData while a dashboard test is still running.
                    Task.WaitAll(list.ToArray());
                });
                // Results go to ALM only when a connection id is set and the test plan path is not
                // blank.
                if (TestPlan.ALM_Con_Id != 0 && !string.IsNullOrEmpty(TestPlan.ALM_Test_Plan_Path.Trim()))
                {
                    try
                    {
                        DataTable dataTable = Format_Run_Data(DashboardsRunResultCollection);
                        string data_to_post = TreeModelData.Instance.Parse_Email_Data(TestPlan, dataTable);
                        ALmRestConnectivity aLmRestConnectivity = new ALmRestConnectivity(SelectedALMConnection);
                        // Any row whose status is neither Pass nor Success marks the whole post as
                        // Failed; rows Pass and Fail give Failed, rows Pass and Success give
                        // Passed.
                        string filterExpression = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                        string s = "Passed";
                        if (dataTable.Select(filterExpression).Count() > 0)
                        {
                            s = "Failed";
                        }
                        alm_run_Id = aLmRestConnectivity.Post_Alm_Result(data_to_post, TestPlan.ALM_Run_Info, s);
                        alm_status = "Success";
                        alm_message = "Test Run Id: " + alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                    }
                    catch (Exception ex)
                    {
                        alm_status = "Failure";
                        alm_message = ex.Message;
                        Logger4Net.WriteException(ex);
                    }
                }
                // Saving happens only on the normal path; a general exception skips both saving
                // and email.
                await SaveRunData(run_test_plan_id);
                if (Settings.NotifyEmail)
                {
                    Logger4Net.Write(LogLevel.Debug, string.Format("[dashboard] Notify mail", TestPlan.Name, run_test_plan_id));
                    CreateAndSendNotificationData(DashboardsRunResultCollection);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Runs chosen by IsRunToCancel are passed to CancelRun before the cancelled run is
                // saved after the finally block.
                DashboardsRunResultCollection.Where(IsRunToCancel).ToList().ForEach(CancelRun);
                isCancelled = true;
                Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                // Any other failure is only logged; the finally block still restores the UI.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                IsRunEnable = true;
                IsStopEnable = false;
                timer.Stop();
                Logger4Net.Write(LogLevel.Debug, "[dashboard] Timer stopped");
                Is_BusyModel.SetBusyIndicator(isBusy: false);
            }
            // This save comes after the finally block, so the buttons and busy indicator are
            // already reset; run_test_plan_id is 0 if cancellation came before CreateRun.
            if (isCancelled)
            {
                await SaveRunData(run_test_plan_id);
            }
        }
    }
}
