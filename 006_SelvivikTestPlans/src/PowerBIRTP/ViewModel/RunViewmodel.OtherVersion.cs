/*
 * Runs Power BI load and stress runs and records per-object timings. RunAction picks one of two
 * looping delegates. One starts virtual users by counting the shared Settings.Start_user_Count up
 * to user_Count; the other cycles through the configured user details in round-robin or
 * model-major order. Both build a run model from each workspace entry and await its ProcessRun.
 * After a network failure they wait for the connection; other results go to DoWork, which updates
 * RunData on the UI thread. RunAction_new walks workspaces, runs, visuals and users one at a time,
 * spinning on shared statuses. Both run methods then save and notify.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Common.Controls;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Command;
using System.Data;
using System.Windows.Threading;
using Selvivik.Common;
using System.ComponentModel;
using Telerik.Windows.Data;
using Selvivik.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System.Threading;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.PowerBI;
using Selvivik.TestPlans.Views;
using System.Windows;
using Selvivik.Controls.Browser;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel:SchedulerViewModelBase,IViewModel
    {
        /// <summary>
        /// Builds the delegate that RunAction runs as parallel copies when random load is on. Each
        /// copy loops and claims the next user number from the shared Settings.Start_user_Count
        /// until it equals Settings.user_Count. For example, with user_Count 3 and a start of 0,
        /// the increments move the count to 1, 2 and 3, and every copy stops once it reads 3.
        /// </summary>
        private Func<object, Task> GetUserRunAction()
        {
            Func<object, Task> action = async (obj) =>
            {
                // Set after a network failure so the next pass checks connectivity before starting
                // the user again.
                bool isReneat = false;

                while (true)
                {
                    //Start of new user
                    if (Settings.Start_user_Count != Settings.user_Count)
                    {
                        if (isReneat)
                        {
                            // With the connection available, execution falls through and starts
                            // the user again at once.
                            if (Util_Functions.Instance.IsconnectionAvailable() == (int)ErrorCode.Success)
                            {
                                Logger4Net.Write(LogLevel.Verbose, "Internet available. Starting user again");
                            }
                            else
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Network not Found");
                                // Polls every five seconds while the connection reports
                                // NotAvailable. The continue then re-reads the shared user counts
                                // before any user is started.
                                while (Util_Functions.Instance.IsconnectionAvailable() == (int)ErrorCode.NotAvailable)
                                {
                                    Logger4Net.Write(LogLevel.Verbose, "Internet not available. Waiting for 5 seconds...");
                                    await Task.Delay(5000);
                                }
                                isReneat = false;
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Network Found starting user again");
                                continue;
                            }
                        }

                        // Claims the next user number. index holds that number and is passed to
                        // ProcessRun for every model of this user.
                        Settings.Start_user_Count++;
                        usersRunning++;
                        int index = Settings.Start_user_Count;

                        // Settings.Apply runs after the counters change and before any model of
                        // the new user is processed.
                        Settings.Apply();
                        Logger4Net.Write(LogLevel.Verbose, "[LoadTest] Starting virtual user=" + index);

                        foreach (PBITestCaseBaseRunModel wb in PBITestCaseBaseRunModel.WSModelCollection)
                        {
                                    // Each pass constructs a new PBITestCaseBaseRunModel from the
                                    // shared entry and runs that object; a BrowserType of 3 is
                                    // replaced by Settings.BrowserType.
                                    PBITestCaseBaseRunModel VisualRunModel = new PBITestCaseBaseRunModel(wb);
                                    if (VisualRunModel.BrowserType == 3)
                                    {
                                        VisualRunModel.BrowserType = Settings.BrowserType;
                                    }
                                   
                                    await VisualRunModel.ProcessRun(Task_Canceller.Token, index);

                                    // A network failure hands the user number back: it undoes both
                                    // increments and sets isReneat, so the outer loop starts this
                                    // user again once the connection check passes. DoWork is
                                    // skipped for that result, and the remaining models in this
                                    // foreach still run with the lowered index.
                                    if (VisualRunModel.final_runStatus == ArchitectedInterfaces.RunStatus.NetworkFailed)
                                    {
                                        isReneat = true;
                                        Settings.Start_user_Count--;
                                        usersRunning--;
                                        index = Settings.Start_user_Count;
                                    
                                    }
                                    else
                                    {
                                        // DoWork receives both objects: it compares the new one
                                        // and reads RunDuration and status from wb.
                                        DoWork(VisualRunModel, wb);

                                    }

                            // Cancellation stops the model loop; the throw below then ends this
                            // delegate.
                            if (Task_Canceller.Token.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                        //end of user
                        Task_Canceller.Token.ThrowIfCancellationRequested();
                        // These pauses are in seconds and block the worker thread with Wait.
                        // WaitTimeBetweenUser is only waited when WaitTimeBetweenUsers is 0, so
                        // with values of 5 and 2 only the 5-second pause happens here.
                        if (Settings.WaitTimeBetweenUsers > 0)
                        {
                            Task.Delay(Settings.WaitTimeBetweenUsers * 1000).Wait();
                        }

                        if (Settings.WaitTimeBetweenUser > 0 && Settings.WaitTimeBetweenUsers == 0)
                        {
                            Task.Delay(Settings.WaitTimeBetweenUser * 1000).Wait();
                        }

                        // A positive WaitTimeBetweenUser also triggers the WaitTimeMetaData pause,
                        // after a cancellation check, on top of the pauses above.
                        if (Settings.WaitTimeBetweenUser > 0)
                        {
                            DataTable metadata = new DataTable();
                                metadata = Settings.WaitTimeQuery_Result;
                                Task_Canceller.Token.ThrowIfCancellationRequested();
                                if (Settings.WaitTimeMetaData > 0)
                                {
                                    Task.Delay(Settings.WaitTimeMetaData * 1000).Wait();
                                }

                            if (Task_Canceller.Token.IsCancellationRequested)
                            {
                                break;
                            }
                        }


                    }
                    //end of user
                    else
                    {
                        // Reached once the shared count equals user_Count; this copy logs the
                        // final count and exits.
                        Logger4Net.Write(LogLevel.Verbose, "[LoadTest] Stopping user=" + Settings.Start_user_Count);
                        break;
                    }
                }
            };
            return action;
        }


        /// <summary>
        /// Builds the delegate used when random load is off; RunAction runs one copy per entry in
        /// Settings.userdetails. Each copy repeats passes over all users and all workspace models
        /// while at least one user is enabled.
        /// </summary>
        private Func<object, Task> GetUserRunActionDistributed()
        {
            Func<object, Task> action = async (obj) =>
            {
                int userindex = 0;
                int index = 0;

                while (Settings.userdetails.Any(item => item.isEnabled))
                {
                    Task_Canceller.Token.ThrowIfCancellationRequested();
                    // Both wait modes pause WaitTimeMetaData seconds once per pass of the outer
                    // loop, and any other value skips the pause. WaitTimeBetweenUsers then adds
                    // its own pause.
                    if (Settings.waittimemetadata == "ONCE_PER_USER")
                    {

                        if (Settings.WaitTimeMetaData > 0)
                        {
                            Task.Delay(Settings.WaitTimeMetaData * 1000).Wait();
                        }

                    }

                    if (Settings.waittimemetadata == "PER_WAIT_INTERVAL")
                    {
                        if (Settings.WaitTimeMetaData > 0)
                        {
                            Task.Delay(Settings.WaitTimeMetaData * 1000).Wait();
                        }
                    }

                    if (Settings.WaitTimeBetweenUsers > 0)
                    {
                        Task.Delay(Settings.WaitTimeBetweenUsers * 1000).Wait();
                    }

                    // ROUND_ROBIN runs every model for one user before moving to the next user.
                    // The other order runs every user for one model before moving to the next
                    // model.
                    if (Settings.executionorder == "ROUND_ROBIN")
                    {


                        foreach (UserDetails user in Settings.userdetails)
                        {
                            foreach (PBITestCaseBaseRunModel model in PBITestCaseBaseRunModel.WSModelCollection)
                            {

                                // Both refresh-token calls are made before each individual run,
                                // not once per user.
                                Settings.Apply_refreshToken(user);
                                Settings.Reset_refreshToken(user);

                                PBITestCaseBaseRunModel VisualRunModel = new PBITestCaseBaseRunModel(model);
                                if (VisualRunModel.BrowserType == 3)
                                {
                                    VisualRunModel.BrowserType = Settings.BrowserType;
                                }
                                // userindex is not advanced in this branch, so every run of a
                                // round-robin pass gets the same index.
                                await VisualRunModel.ProcessRun(Task_Canceller.Token, userindex);


                                // A network failure is not retried here. The loop waits in
                                // five-second steps until the connection is no longer
                                // NotAvailable, skips DoWork for the failed run and moves on to
                                // the next model.
                                if (VisualRunModel.final_runStatus == ArchitectedInterfaces.RunStatus.NetworkFailed)
                                {
                                    while (Util_Functions.Instance.IsconnectionAvailable() == (int)ErrorCode.NotAvailable)
                                    {
                                        Logger4Net.Write(LogLevel.Verbose, "Internet not available. Waiting for 5 seconds...");
                                        await Task.Delay(5000);
                                    }
                                }
                                else
                                {
                                    DoWork(VisualRunModel, model);

                                }
                                // This break leaves only the model loop; the user loop moves on to
                                // its next user, and the check after the branches then throws.
                                if (Task_Canceller.Token.IsCancellationRequested)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reset at the start of each pass and raised after each run, so the index
                        // counts runs across models. For example, 2 models and 3 users give
                        // indexes 0 to 5.
                        userindex = 0;
                        foreach (PBITestCaseBaseRunModel model in PBITestCaseBaseRunModel.WSModelCollection)
                        {
                            foreach (UserDetails user in Settings.userdetails)
                            {

                                Settings.Apply_refreshToken(user);
                                Settings.Reset_refreshToken(user);

                                PBITestCaseBaseRunModel VisualRunModel = new PBITestCaseBaseRunModel(model);
                                if (VisualRunModel.BrowserType == 3)
                                {
                                    VisualRunModel.BrowserType = Settings.BrowserType;
                                }
                                await VisualRunModel.ProcessRun(Task_Canceller.Token, userindex);

                                if (VisualRunModel.final_runStatus == ArchitectedInterfaces.RunStatus.NetworkFailed)
                                {
                                    while (Util_Functions.Instance.IsconnectionAvailable() == (int)ErrorCode.NotAvailable)
                                    {
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Verbose, "Internet not available. Waiting for 5 seconds...");
                                        await Task.Delay(5000);
                                    }
                                }
                                else
                                {
                                    DoWork(VisualRunModel, model);

                                }

                                if (Task_Canceller.Token.IsCancellationRequested)
                                {
                                    // Breaking before the increment leaves userindex at the value
                                    // of the cancelled run.
                                    break;
                                }

                                userindex++;
                            }
                        }
                    }
                    // Cancellation ends the delegate here with an exception, which reaches
                    // RunAction through the Wait inside Parallel.For.
                    Task_Canceller.Token.ThrowIfCancellationRequested();

                    // Apart from exceptions, the loop ends when no user is enabled. This delegate
                    // clears isEnabled only here, when user_Count is 0.
                    if (Settings.user_Count == 0)
                    {
                        foreach (UserDetails user in Settings.userdetails)
                        {
                            user.isEnabled = false;
                        }
                    }

                    // Advances the shared start counter and usersRunning once per pass until the
                    // counter equals user_Count; index is set from it.
                    if (Settings.Start_user_Count != Settings.user_Count)
                    {
                        Settings.Start_user_Count++;
                        usersRunning++;
                        index = Settings.Start_user_Count;
                    }
                }
            };

            return action;
        }


        /// <summary>
        /// Runs RunInit, then the parallel run, then the save and the notification. A worker that
        /// throws, including by ThrowIfCancellationRequested, makes Parallel.For throw an
        /// AggregateException. That exception faults the awaited task, so the save and notification
        /// steps do not run in that case.
        /// </summary>
        public async void RunAction()
        {
            RunInit();

            Func<object, Task> action = GetUserRunAction();

            Func<object, Task> action_distributed = GetUserRunActionDistributed();
            // StartNew runs Parallel.For off the UI thread; Parallel.For blocks that thread until
            // every worker action's task ends.
            await Task.Factory.StartNew(() =>
            {
                Logger4Net.Write(LogLevel.Verbose, "[LoadTest] Run started ");
                // Random load starts No_of_user copies of the counting delegate. Otherwise there
                // is one copy of the distributed delegate per configured user, and each copy walks
                // all users itself, so 3 users give 3 copies that each run every user.
                if (Settings.UseRandomload)
                {
                 Parallel.For(0, Settings.No_of_user, i => action(this).Wait());
                }
                else
                {
                 Parallel.For(0, Settings.userdetails.ToList().Count, i => action_distributed(this).Wait());
                }
            });
            // Runs only after every parallel copy has finished. In this path the collection is
            // built before SaveRunData; RunAction_new saves first.
            Selvivik.CommonControls.Model.PowerBI.PBITestCaseRunModelCollection run_Notify_Collection = await BuildRunModelCollection(PBITestCaseBaseRunModel.WSModelCollection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
            await SaveRunData(PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);

            // With random load, a notification goes out only when EMAIL_SCHEDULE is "ALWAYS" and
            // Notify is set; without random load, whenever Notify is set. An empty collection is
            // only logged.
            if (run_Notify_Collection.Count > 0)
            {
                if (!Settings.UseRandomload)
                {
                    if (Notify != null)
                    {
                        CreateAndSendNotificationData(run_Notify_Collection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
                    }
                }
                else
                {
                    if (Settings.EMAIL_SCHEDULE == "ALWAYS")
                    {
                        if (Notify != null)
                        {
                            CreateAndSendNotificationData(run_Notify_Collection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
                        }
                    }
                }
            }
            else
            {
                Logger4Net.Write(LogLevel.Error, "No Data to send email");
            }
        }


        /// <summary>
        /// Records one finished run. The first argument is marked Running, supplies BusyModel and
        /// is compared. The status and timing figures are read from the second argument and written
        /// to RunData on the UI thread, keyed by its ObjectType and model name.
        /// </summary>
        private void DoWork(PBITestCaseBaseRunModel Visual, PBITestCaseBaseRunModel runModel)
        {
            Visual.final_runStatus = ArchitectedInterfaces.RunStatus.Running;
            BusyModel = Visual.Is_BusyModel;
            Visual.Compare();
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                int runDuration = Convert.ToInt32(runModel.RunDuration);
                RunInformation runInforamtion = RunData.FirstOrDefault(d => d.ObjectType == runModel.ObjectType && d.BubbleName == runModel.Model.Name);
                if (runInforamtion != null)
                {
                    runInforamtion.Status = runModel.testVisual_runStatus.ToString();
                    // Running average weighted by No_of_user: with an average of 100, a run of 160
                    // and 3 users, the new value is 100 + (160 - 100) / 3 = 120. The difference is
                    // a double divided by an int, so a No_of_user of 0 gives infinity or NaN, not
                    // an exception.
                    runInforamtion.AvgRunTime = Convert.ToString(Utils.Util.ParseDouble(runInforamtion.AvgRunTime) + (double)((Convert.ToInt32(runModel.RunDuration) - Utils.Util.ParseDouble(runInforamtion.AvgRunTime)) / Settings.No_of_user));
                    // Min and max keep the stored value unless the new duration is strictly beyond
                    // it. The first run for a key seeds all three figures with its duration, in
                    // the else branch.
                    runInforamtion.MinRunTime = runDuration < Utils.Util.ParseDouble(runInforamtion.MinRunTime) ? Convert.ToString(runDuration) : runInforamtion.MinRunTime;
                    runInforamtion.MaxRunTime = runDuration > Utils.Util.ParseDouble(runInforamtion.MaxRunTime) ? Convert.ToString(runDuration) : runInforamtion.MaxRunTime;
                }
                else
                {
                    RunData.Add(new RunInformation() { ObjectType = runModel.ObjectType, BubbleName = runModel.Model.Name, Status = runModel.testVisual_runStatus.ToString(), AvgRunTime = Convert.ToString(runDuration), MinRunTime = Convert.ToString(runDuration), MaxRunTime = Convert.ToString(runDuration) });
                }
            });
        }

        private void CreateAndSendNotificationData_Stress( Selvivik.CommonControls.Model.PowerBI.PBITestCaseRunModelCollection pBITestCaseRunModelCollection)
        {
        }

        /// <summary>
        /// Final save for a stress run. It zeroes usersRunning and forces one refresh, then stops
        /// both timers and the stopwatch. It then writes the test plan run and the stress data and
        /// logs. A failure is logged with a coded message and, outside server mode, also shown as
        /// an alert; the busy indicator is cleared in every case.
        /// </summary>
        private void SaveRunDatas(List<PBITestCaseBaseRunModel> selectedModels,int currentRunId)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving ...");
                usersRunning = 0;
                // One refresh is triggered directly after usersRunning is zeroed and before the
                // timers stop.
                OnRefreshTimer(this, null);
                timer.Stop();
                refreshtimer.Stop();
                _stopWatch.Stop();


                DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, selectedModels, currentRunId,"","","0");

                SaveStressData();

                Logger4Net.Write(LogLevel.Info, "Stress Final save");
            }
            catch (Exception ex)
            {
                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }


        /// <summary>
        /// Sequential run path: for each workspace, run, visual and each of No_of_user users, it
        /// waits on shared statuses, runs one model on its own task and awaits it. The first
        /// configured user's result sets the workspace's userRunStatus. On success, each other
        /// user's objects under the visual pass their output streams into the inputs of that user's
        /// matching objects.
        /// </summary>
        public async void RunAction_new()
        {

            RunInit();

            await System.Threading.Tasks.Task.Run(async () =>
            {
                for (int workspaceCount = 0; workspaceCount < PBITestCaseBaseRunModel.WSModelCollection.Count; workspaceCount++)
                {
                    string status = string.Empty;
                    bool wsresult = true;
                    int runcount = 0;
                    for (runcount = 0; runcount < PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].run_count; runcount++)
                    {
                        // With PerfromFirstLogin off, run 0 is skipped entirely, so a run_count of
                        // 3 executes runs 1 and 2 only.
                        if (runcount == 0 && !Settings.PerfromFirstLogin) continue;
                        foreach (PBITestCaseBaseRunModel visualRunModel in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children)
                        {
                            // visualCount is the visual's position among the workspace's children;
                            // the waits below index sibling visuals by it.
                            int visualCount = PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children.IndexOf(visualRunModel);
                                for (int user_itr = 0; user_itr < Settings.No_of_user; user_itr++)
                                {
                                // A new model is built from the visual for each user iteration and
                                // given the visual's ObjectId, ObjectType and VisualObjectId.
                                PBITestCaseBaseRunModel runModel = new PBITestCaseBaseRunModel(visualRunModel);

                                runModel.ObjectId = visualRunModel.ObjectId;

                                runModel.ObjectType = visualRunModel.ObjectType;

                                runModel.VisualObjectId = visualRunModel.VisualObjectId;

                                // Spins without yielding until every child of this visual reports
                                // Waiting; the check is skipped when visualCount is 13.
                                while (true && visualCount != 13)
                                {
                                    if (PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount].Children.All(s => s.final_runStatus == ArchitectedInterfaces.RunStatus.Waiting))
                                    {
                                        break;
                                    }
                                }

                                // Spins until the same user's entry of the previous visual is no
                                // longer Running, and the first visual skips this. It indexes the
                                // previous visual's children by user_itr, so that visual needs at
                                // least No_of_user children.
                                while (true)
                                {
                                    if (visualCount == 0) break;
                                    else if (PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount - 1].Children[user_itr].final_runStatus != ArchitectedInterfaces.RunStatus.Running) break;
                                }

                                // When the model has a grandparent, spins until the grandparent's
                                // status is Completed; without a ParentModel or grandparent, it
                                // passes straight through.
                                while (true)
                                {
                                    if (runModel.ParentModel != null)
                                    {
                                        if (runModel.ParentModel.ParentModel != null)
                                        {
                                            if (runModel.ParentModel.ParentModel.final_runStatus != ArchitectedInterfaces.RunStatus.Completed)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    break;
                                }

                                // The user's position in Settings.userdetails by exact name match.
                                // 0 means the first configured user, whose result drives the
                                // shared status; any other user, or -1 for a name not found, takes
                                // the other branches.
                                int rescount = Settings.userdetails.ToList().FindIndex(c => string.Compare(c.username, runModel.BIModel.UserName) == 0);


                                // The run executes on its own task but is awaited right after it
                                // is created, so runs still happen one at a time.
                                System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(async () =>
                                    {
                                        // The start and end times bracket only the ProcessRun
                                        // call.
                                        runModel.startTime = DateTime.Now;
                                        await runModel.ProcessRun(Task_Canceller.Token, user_itr);
                                        runModel.endTime = DateTime.Now;

                                        // Spins while the status is still Waiting after ProcessRun
                                        // returns.
                                        while (runModel.final_runStatus == ArchitectedInterfaces.RunStatus.Waiting)
                                        {
                                        }

                                        // Returning here ends only this inner task; the check
                                        // after the user loop then returns from the whole
                                        // background loop.
                                        if (Task_Canceller.Token.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        // A failed run of the first user records false for that
                                        // user and sets status to "Fail". It then adds, for each
                                        // configured user that has a key in userRunStatus, one
                                        // NoUsers clone with the UserNoLoginRun message to this
                                        // visual's children. For any other user, the run stays
                                        // Failed.
                                        if (runModel.final_runStatus == ArchitectedInterfaces.RunStatus.Failed)
                                        {
                                            runModel.Message = ErrorCodeMessages.InnerRunException;
                                            if (rescount == 0)
                                            {
                                                PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus[runModel.BIModel.UserName] = false;
                                                status = "Fail";
                                                for (int x = 0; x < Settings.userdetails.Count; x++)
                                                {
                                                    foreach (string key in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus.Keys)
                                                    {
                                                        if (String.Compare(key, Settings.userdetails[x].username) == 0)
                                                        {
                                                            PBITestCaseBaseRunModel clone = new PBITestCaseBaseRunModel(runModel);
                                                            clone.final_runStatus = ArchitectedInterfaces.RunStatus.NoUsers;
                                                            clone.Message = ErrorCodeMessages.UserNoLoginRun;
                                                            PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount]._children.Add(clone);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                for (int x = 0; x < Settings.userdetails.Count; x++)
                                                {
                                                    foreach (string key in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus.Keys)
                                                    {
                                                        if (String.Compare(key, Settings.userdetails[x].username) == 0)
                                                        {
                                                            runModel.final_runStatus = ArchitectedInterfaces.RunStatus.Failed;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }


                                            // Failed runs go to DoWork with the workspace entry as
                                            // the second argument and are then finalised through
                                            // TaskStatus_Finalize.
                                            DoWork(runModel, PBITestCaseBaseRunModel.WSModelCollection[workspaceCount]);

                                            TaskStatus_Finalize(PBITestCaseBaseRunModel.WSModelCollection[workspaceCount]);
                                        }
                                        else
                                        {
                                            // A response status of "Network Error" with code "0"
                                            // marks the run NetworkFailed. For the first user it
                                            // records true and sets status "NetFail". For other
                                            // users it becomes Failed when any configured user has
                                            // a key in userRunStatus. Neither path calls DoWork.
                                            if (runModel.Log_Details["response_status"].ToString() == "Network Error" && runModel.Log_Details["response_status_code"].ToString() == "0")//network failure
                                            {
                                                runModel.final_runStatus = ArchitectedInterfaces.RunStatus.NetworkFailed;
                                                if (rescount == 0)
                                                {
                                                    PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus[runModel.BIModel.UserName] = true;
                                                    status = "NetFail";
                                                }
                                                else
                                                {
                                                    for (int x = 0; x < Settings.userdetails.Count; x++)
                                                    {
                                                        foreach (string key in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus.Keys)
                                                        {
                                                            if (String.Compare(key, Settings.userdetails[x].username) == 0)
                                                            {
                                                                runModel.final_runStatus = ArchitectedInterfaces.RunStatus.Failed;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A successful run of the first user records true
                                                // and "Pass" and goes to DoWork. Then, for every
                                                // other configured user, the streams of each of that
                                                // user's objects under this visual are linked as
                                                // described below.
                                                if (rescount == 0)
                                                {
                                                    PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus[runModel.BIModel.UserName] = true;
                                                    status = "Pass";
                                                    DoWork(runModel, PBITestCaseBaseRunModel.WSModelCollection[workspaceCount]);

                                                    for (int x = 0; x < Settings.userdetails.Count; x++)
                                                    {
                                                        if (Settings.userdetails[x].username.CompareTo(runModel.BIModel.UserName) != 0)
                                                        {
                                                            PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount]._children
                                                                .Where(s => s.BIModel.UserName.Equals(Settings.userdetails[x].username)).ForEach(
                                                                    v =>
                                                                        v.Model.IO_Streams._combinedStreams.Foreach(e =>
                                                                        {
                                                                            // Looks for a prompt of the same user on the same
                                                                            // visual whose ObjectId equals v.Original_ObjectId,
                                                                            // trying COLUMN PROMPT first and VALUE PROMPT
                                                                            // second.
                                                                            PBITestCaseBaseRunModel getval = null;
                                                                            getval = (from dict1 in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount]._children
                                                                                      where String.Compare(dict1.ObjectType, "COLUMN PROMPT") == 0
                                                                                      where String.Compare(dict1.BIModel.UserName, Settings.userdetails[x].username) == 0
                                                                                      where string.Compare(dict1.VisualObjectId, v.VisualObjectId) == 0
                                                                                      where String.Compare(dict1.ObjectId, v.Original_ObjectId) == 0
                                                                                      select dict1).FirstOrDefault();

                                                                            if (getval == null)
                                                                            {
                                                                                getval = (from dict1 in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount]._children
                                                                                          where String.Compare(dict1.ObjectType, "VALUE PROMPT") == 0
                                                                                          where String.Compare(dict1.BIModel.UserName, Settings.userdetails[x].username) == 0
                                                                                          where string.Compare(dict1.VisualObjectId, v.VisualObjectId) == 0
                                                                                          where String.Compare(dict1.ObjectId, v.Original_ObjectId) == 0
                                                                                          select dict1).FirstOrDefault();

                                                                            }

                                                                            // Targets are that user's objects with v's
                                                                            // ObjectType and ObjectId. When a prompt was found,
                                                                            // its ObjectId must equal their VisualObjectId;
                                                                            // otherwise v's own VisualObjectId is used. For
                                                                            // example, a prompt with ObjectId "P1" makes objects
                                                                            // with VisualObjectId "P1" the targets.
                                                                            var query = from dict1 in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount]._children
                                                                                        where String.Compare(dict1.ObjectType, v.ObjectType) == 0
                                                                                        where String.Compare(dict1.BIModel.UserName, Settings.userdetails[x].username) == 0
                                                                                        where string.Compare(dict1.VisualObjectId, getval == null ? v.VisualObjectId : getval.ObjectId) == 0
                                                                                        where String.Compare(dict1.ObjectId, v.ObjectId) == 0
                                                                                        select dict1;

                                                                            foreach (var dict2 in query)
                                                                                {
                                                                                    // Each target's first stream with the same key
                                                                                    // receives e's OutputStreams as its InputStreams;
                                                                                    // targets without that key are left unchanged.
                                                                                    var k = e.Value.OutputStreams;
                                                                                var input = dict2.Model.IO_Streams._combinedStreams.Where(stream => stream.Key.Equals(e.Key)).ToList();
                                                                                    if (input.Count > 0)
                                                                                        input.FirstOrDefault().Value.InputStreams = k;
                                                                                }
                                                                        }));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A successful run of any other user is set to
                                                    // Failed when any configured user has a key in
                                                    // userRunStatus, and is then recorded through
                                                    // DoWork.
                                                    for (int x = 0; x < Settings.userdetails.Count; x++)
                                                    {
                                                        foreach (string key in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus.Keys)
                                                        {
                                                            if (String.Compare(key, Settings.userdetails[x].username) == 0)
                                                            {
                                                                runModel.final_runStatus = ArchitectedInterfaces.RunStatus.Failed;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    DoWork(runModel, PBITestCaseBaseRunModel.WSModelCollection[workspaceCount]);
                                                }
                                            }
                                        }

                                        // runcount is inside its loop bound here, so this block
                                        // follows each run. It waits WaitTimeBetweenRuns seconds
                                        // and, when that is positive, a further WaitTimeMetaData
                                        // seconds; both waits can be cancelled. It then files the
                                        // model under its user.
                                        if (runcount != PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].run_count)
                                        {
                                            
                                            if (Settings.WaitTimeBetweenRuns > 0)
                                            {
                                                Task wait = Task.Delay(Settings.WaitTimeBetweenRuns * 1000);
                                                try
                                                {
                                                    // Wait with the token throws
                                                    // OperationCanceledException once cancellation is
                                                    // requested; returning then ends the task without
                                                    // storing the model.
                                                    wait.Wait(this.Task_Canceller.Token);
                                                }
                                                catch (OperationCanceledException)
                                                {
                                                    if (Task_Canceller.Token.IsCancellationRequested)
                                                    {
                                                        return;
                                                    }
                                                }
                                            }

                                            if (Settings.WaitTimeBetweenRuns > 0)
                                            {
                                                DataTable metadata = new DataTable();
                                                metadata = Settings.WaitTimeQuery_Result;
                                                // This throw, unlike the returns around it, faults
                                                // the inner task. Awaiting that task carries the
                                                // exception out of the background loop, and the save
                                                // and notification steps are skipped.
                                                Task_Canceller.Token.ThrowIfCancellationRequested();
                                                if (Settings.WaitTimeMetaData > 0)
                                                {
                                                    Task wait = Task.Delay(Settings.WaitTimeMetaData * 1000);
                                                    try
                                                    {
                                                        wait.Wait(this.Task_Canceller.Token);
                                                    }
                                                    catch (OperationCanceledException)
                                                    {
                                                        if (Task_Canceller.Token.IsCancellationRequested)
                                                        {
                                                            return;
                                                        }
                                                    }
                                                }
                                            }

                                            // The finished model joins the list kept for its user
                                            // under this visual, after both waits.
                                            PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].Children[visualCount].childrenModelCollection[runModel.BIModel.UserName].Add(runModel);

                                           
                                            return ;
                                        }

                                        await Task.CompletedTask;
                                    });

                                    // Awaiting here keeps the next user's run from starting until
                                    // this one and its waits are done.
                                    await task;

                                    runModel = null;

                                    // The scheduler entries for this visual's user and, after the
                                    // user loop, for the visual itself are disposed and removed
                                    // from their dictionaries.
                                    scheduler_child[visualRunModel.BIModel.UserName].Dispose();
                                    scheduler_child.Remove(visualRunModel.BIModel.UserName);
                                }

                                scheduler_parent[visualRunModel.VisualObjectId].Dispose();
                                scheduler_parent.Remove(visualRunModel.VisualObjectId);

                            // Cancellation between visuals returns from the whole background loop;
                            // the save and notification steps after it still run.
                            if (Task_Canceller.Token.IsCancellationRequested)
                            {
                                return;
                            }
                        }

                        if (wsresult)
                        {
                            PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].final_runStatus = ArchitectedInterfaces.RunStatus.Completed;
                        }
                        else
                        {
                            PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].final_runStatus = ArchitectedInterfaces.RunStatus.Failed;
                        }
                        // Before the next run, every configured user found in userRunStatus is
                        // reset to false, and status goes back to "Pass".
                        if (runcount != PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].run_count)
                        {
                            status = "Pass";
                            for (int x = 0; x < Settings.userdetails.Count; x++)
                            {
                                foreach (string key in PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus.Keys)
                                {
                                    if (String.Compare(key, Settings.userdetails[x].username) == 0)
                                    {
                                        PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].userRunStatus[Settings.userdetails[x].username] = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // The pause between runs is skipped after the last run: with a run_count
                        // of 3 it follows runs 0 and 1 only.
                        if (Settings.WaitTimeBetweenRuns > 0 && runcount != (PBITestCaseBaseRunModel.WSModelCollection[workspaceCount].run_count - 1))
                        {
                            Task wait = Task.Delay(Settings.WaitTimeBetweenRuns * 1000);
                            try
                            {
                                wait.Wait(this.Task_Canceller.Token);
                            }
                            catch (OperationCanceledException)
                            {
                                if (Task_Canceller.Token.IsCancellationRequested)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            });

            // This path saves before building the notification collection. The notification rules
            // match RunAction: with random load, only an EMAIL_SCHEDULE of "ALWAYS" sends, and an
            // empty collection is only logged.
            await SaveRunData(PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);

            PBITestCaseRunModelCollection run_Notify_Collection = await BuildRunModelCollection(PBITestCaseBaseRunModel.WSModelCollection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);

            if (run_Notify_Collection.Count > 0)
            {
                if (!Settings.UseRandomload)
                {
                    if (Notify != null)
                    {
                        CreateAndSendNotificationData(run_Notify_Collection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
                    }
                }
                else
                {
                    if (Settings.EMAIL_SCHEDULE == "ALWAYS")
                    {
                        if (Notify != null)
                        {
                            CreateAndSendNotificationData(run_Notify_Collection, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
                        }
                    }
                }
            }
            else
            {
                Logger4Net.Write(LogLevel.Error, "No Data to send email");
            }
        }


    }
}
