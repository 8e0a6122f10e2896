/*
 * Runs the selected Power BI test cases of a test plan and keeps the run view, busy indicator and
 * run record in step with the run. ExecuteRun resets the run collections, falls back to saved test
 * cases when the step parameter holds none, and builds the run tree from the selected cases. It
 * then checks the connection and creates a run record or reuses the server's run id. A stress plan
 * hands the selected models to a background thread and returns; any other plan runs its workspaces
 * one at a time on the thread pool, finalizes their status and saves run data. A cancel in either
 * phase goes to HandleCancellation, which marks unfinished test cases Aborted and sets a flag so
 * run data is saved once more after the finally block restores the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Returns early with no run when a client is already busy, when no test cases are found or
        /// selected, when no workspace is selected or when the connection check fails. The finally
        /// block still runs on each of those returns.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteRun()
        {
            // Looks up the text for the code in the shared error message collection and shows it
            // in a modal alert owned by the main window, wrapped at a width of 350.
            void ShowAlert(string code)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350d,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }

            // Only a client refuses a second start while the busy indicator is up; on a server the
            // check is skipped and the run goes ahead.
            if (!GlobalSharedData.Instance.IsServer && BusyModel.IsBusy)
            {
                ShowAlert("0xBIV273");
                return;
            }

            BusyModel.SetBusyIndicator(true, "Running...");
            RunModelCollection = new PBITestCaseRunModelCollection();
            Task_Canceller = new CancellationTokenSource();
            // These locals are declared before the try blocks so that HandleCancellation, the
            // catch blocks, the finally block and the closing save all see them. tpRunId stays 0
            // until a run record is created or taken from the server.
            int tpRunId = 0;
            bool stopped = false;
            bool stressStarted = false;

            // Shared by the inner and outer OperationCanceledException handlers, so a cancel
            // during preparation and a cancel during the run are recorded the same way.
            void HandleCancellation(OperationCanceledException ex)
            {
                if (!TestPlan.IsStressRun && RunModelCollection.Count > 0)
                {
                    // Skipped when RunModelCollection has no root yet, as when a cancel is thrown
                    // before BuildRunModelCollection fills it.
                    foreach (PBITestCaseBaseRunModel workspace in RunModelCollection[0].Children)
                    {
                        // Takes the descendants that FindItem yields through Children and keeps
                        // those that pass IsTestCaseRunModel, so grouping nodes are not marked.
                        foreach (PBITestCaseBaseRunModel runModel in workspace.Children.FindItem(c => c.Children).Where(IsTestCaseRunModel))
                        {
                            // Test cases that already completed keep their status. Both
                            // final_runStatus and RunStatus are set so the stored and displayed
                            // statuses agree, and the refresh is sent through the application
                            // dispatcher.
                            if (!runModel.run_completed)
                            {
                                runModel.final_runStatus = ArchitectedInterfaces.RunStatus.Aborted;
                                runModel.RunStatus = ArchitectedInterfaces.RunStatus.Aborted;
                                ApplicationDispatcher.Instance.Dispatch(() => RefreshStoppedRunModel(runModel));
                            }
                        }
                    }
                }
                // The flag makes the method call SaveRunData again after the finally block.
                stopped = true;
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
                // Records the run with the current report runs. If the cancel came before a run id
                // was obtained, tpRunId is still 0 here.
                Selvivik.TestPlans.Data.DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, ReportRuns(), tpRunId, "", "", "0");
                BusyModel.SetBusyIndicator(false);
            }

            try
            {
                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    IsRunEnable = false;
                    IsStopEnable = true;
                    Task_Canceller = new CancellationTokenSource();
                    // The plan's settings text is loaded here; UseRandomload and NotifyEmail are
                    // read from these settings later in the run.
                    Settings.LoadSettings(TestPlan.Settings.ToString());
                    RunModelCollection.Clear();
                    // Each collection is replaced and then announced through OnPropertyChanged, so
                    // bound views drop the rows of the previous run.
                    RunModelCollection = new PBITestCaseRunModelCollection();
                    OnPropertyChanged(() => RunModelCollection);
                    ReportRunCollection = new PBITestCaseRunModelCollection();
                    OnPropertyChanged(() => ReportRunCollection);
                    PageRunCollection = new PBITestCaseRunModelCollection();
                    OnPropertyChanged(() => PageRunCollection);
                    VisualRunCollection = new PBITestCaseRunModelCollection();
                    OnPropertyChanged(() => VisualRunCollection);
                    Report_Run_Message = string.Empty;
                    BusyModel.SetBusyIndicator(true, "Running...");

                    PBITestCaseBaseCollection testCases = new PBITestCaseBaseCollection();
                    // The empty collection made on the line above is replaced at once. testCases
                    // becomes null when the parameter is not a PBITestCaseBaseCollection.
                    testCases = CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection) as PBITestCaseBaseCollection;
                    // Fallback when the step holds no usable tree: saved test cases are loaded,
                    // and if a workspace exists each node under it is initialised and the
                    // workspaces become the test cases. The result is stored back in the step
                    // parameter. When WorkspaceCollection is empty, the stored value is the
                    // original, possibly null, testCases.
                    if (testCases == null || testCases.Count == 0 || testCases[0] == null || testCases[0].Children.Count == 0)
                    {
                        BusyModel.SetBusyIndicator(true, "Running...");
                        await LoadSavedTestCases();
                        if (WorkspaceCollection != null && WorkspaceCollection.Count > 0)
                        {
                            WorkspaceCollection[0].Children.FindItem(c => c.Children).ToList().ForEach(InitSavedTestCase);
                            WorkspaceCollection[0].IsSelected = true;
                            testCases = WorkspaceCollection;
                        }
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, testCases);
                    }

                    // With nothing to run, a client sees the alert, both client and server log the
                    // message, and the method returns; the finally block then resets the buttons
                    // and timer.
                    if (testCases == null || testCases.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ShowAlert("0xBIV330");
                        }
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                        BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    // Only cases under the first root that pass IsSelectedTestCase count. When
                    // there are none, the view, timers and buttons are reset and the user is told,
                    // without creating a run record.
                    List<PBITestCaseBase> selectedTestCases = testCases[0].Children.FindItem(c => c.Children).Where(IsSelectedTestCase).ToList();
                    if (selectedTestCases.Count == 0)
                    {
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                        RunModelCollection = new PBITestCaseRunModelCollection();
                        OnPropertyChanged(() => RunModelCollection);
                        Report_Tree_Collection = new PBITestCaseRunModelCollection();
                        OnPropertyChanged(() => Report_Tree_Collection);
                        timer.Stop();
                        refreshtimer.Stop();
                        _stopWatch.Stop();
                        IsStopEnable = false;
                        IsRunEnable = true;
                        dataSaving = false;
                        ApplicationDispatcher.Instance.Dispatch(NotifyNoTestCaseSelected);
                        BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    Logger4Net.Write(LogLevel.Info, "Creating run id...");
                    Logger4Net.Write(LogLevel.Info, string.Format("Created RunId: {0}", tpRunId));
                    Logger4Net.Write(LogLevel.Info, "Run started.");
                    // The timer runs until the finally block stops it, even on the early returns
                    // below.
                    timer.Start();
                    Logger4Net.Write(LogLevel.Info, "Timer started");
                    BusyModel.SetBusyIndicator(true, "Running ...");
                    BusyModel.SetBusyIndicator(true, "Preparing Run Collection ...");
                    Report_Tree_Collection = new PBITestCaseRunModelCollection();

                    if (testCases != null && testCases[0].Children.FindItem(c => c.Children).Where(IsSelectedTestCase).Count() > 0)
                    {
                        // BuildRunModelCollection receives tpRunId while it is still 0, because
                        // the run record is created only after the connection check.
                        RunModelCollection = await BuildRunModelCollection(testCases, tpRunId);
                        // The report tree gets its own root that copies the run root's id, model
                        // and name with ModelType Report. Its children are the run root's
                        // descendants that pass IsReportTreeNode.
                        PBITestCaseBaseRunModel reportNode = new PBITestCaseBaseRunModel
                        {
                            TestCaseId = RunModelCollection[0].TestCaseId,
                            Test_Plan = TestPlan,
                            ModelType = BIModelType.Report
                        };
                        reportNode.Model = RunModelCollection[0].Model;
                        reportNode.Name = RunModelCollection[0].Name;
                        Report_Tree_Collection.Add(reportNode);
                        Report_Tree_Collection[0].Children = new PBITestCaseRunModelCollection(RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsReportTreeNode));
                    }
                    else
                    {
                        RunModelCollection = new PBITestCaseRunModelCollection();
                    }

                    // An empty run tree ends the method the same way as an empty test case
                    // collection.
                    if (RunModelCollection == null || RunModelCollection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ShowAlert("0xBIV330");
                        }
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                        BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    // Workspaces are the direct children of the run root. If none is selected, the
                    // user is notified and nothing runs.
                    List<PBITestCaseBaseRunModel> selectedWorkspaces = RunModelCollection[0].Children.Where(IsSelectedWorkspace).ToList();
                    if (selectedWorkspaces.Count == 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(NotifyNothingToRun);
                        BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                    // The connection is checked for the software type of the plan's BI model. On
                    // failure the run tree, timers and buttons are reset and the method returns
                    // before any run record exists.
                    bool connected = await CheckConnectionSession(TestPlan.BIModel.BI_Type.softwareType);
                    if (!connected)
                    {
                        RunModelCollection = new PBITestCaseRunModelCollection();
                        OnPropertyChanged(() => RunModelCollection);
                        timer.Stop();
                        refreshtimer.Stop();
                        _stopWatch.Stop();
                        IsStopEnable = false;
                        IsRunEnable = true;
                        BusyModel.SetBusyIndicator(false);
                        dataSaving = false;
                        BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    IsRunEnable = false;
                    IsStopEnable = true;
                    Task_Canceller = new CancellationTokenSource();
                    BusyModel.SetBusyIndicator(true, "Running ...");
                    // The selected models are gathered once and passed both to the stress thread
                    // and to every workspace run.
                    List<PBITestCaseBaseRunModel> selectedModels = RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsSelectedRunModel).ToList();

                    try
                    {
                        ApplicationDispatcher.Instance.Dispatch(ClearRunView);
                        // A Server_runid of 0 means the server supplied no id, so a new test plan
                        // run is created. Otherwise that id is reused and its record updated.
                        if (GlobalSharedData.Instance.Server_runid == 0)
                        {
                            tpRunId = await Selvivik.TestPlans.Data.DBHelper.CreateTestPlanRun(TestPlan.BIModel, TestPlan);
                        }
                        else
                        {
                            tpRunId = GlobalSharedData.Instance.Server_runid;
                            Selvivik.TestPlans.Data.DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, ReportRuns(), tpRunId, "", "", "0");
                        }

                        if (TestPlan.IsStressRun)
                        {
                            if (Settings.UseRandomload)
                            {
                                // RunInit prepares the selected models under tpRunId before the
                                // load starts. Because the thread is a background thread, it does
                                // not keep the process alive, and ExecuteRun returns while it
                                // works.
                                RunInit(RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsSelectedRunModel).ToList(), tpRunId);
                                StressRunStartTime = DateTime.Now;
                                Logger4Net.Write(LogLevel.Info, string.Format("Stress run started for test plan : {0}", TestPlan.Name));
                                Thread stressThread = new Thread(() => RunRandomStressLoad(selectedModels, tpRunId)) { IsBackground = true };
                                stressThread.Start();
                                // Setting this flag makes the finally block leave the buttons,
                                // timer and IsStressRunning as they are.
                                stressStarted = true;
                            }
                            else
                            {
                                RunInit(RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsSelectedRunModel).ToList(), tpRunId);
                                StressRunStartTime = DateTime.Now;
                                Logger4Net.Write(LogLevel.Info, string.Format("Stress run started for test plan : {0}", TestPlan.Name));
                                StressRunStartTime = DateTime.Now;
                                Logger4Net.Write(LogLevel.Info, string.Format("Stress run started for test plan : {0}", TestPlan.Name));
                                Thread stressThread = new Thread(() => RunStressLoad(selectedModels, tpRunId)) { IsBackground = true };
                                stressThread.Start();
                                stressStarted = true;
                            }
                        }
                        else
                        {
                            // Saves the initial run data before any workspace starts.
                            ApplicationDispatcher.Instance.Dispatch(() => ShowRunStarted(tpRunId));
                            await SaveRunData(tpRunId);
                            int processedCount = RunModelCollection[0].Children.Where(IsProcessedRunModel).Count();
                            try
                            {
                                // The empty catch ignores the index error thrown when the root has
                                // no children.
                                RunModelCollection[0].Children[0].IsSelected = true;
                            }
                            catch
                            {
                            }
                            BusyModel.SetBusyIndicator(true, "Running ...");
                            Logger4Net.Write(LogLevel.Debug, "Running  testcases");

                            // Workspaces run one after another. RunWorkspace runs on the thread
                            // pool and is awaited. WaitForWorkspace then waits for the number of
                            // runnable test cases counted under the workspace, and only then is
                            // the workspace's status finalized.
                            foreach (PBITestCaseBaseRunModel workspace in RunModelCollection[0].Children)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => MarkWorkspaceRunning(workspace));
                                try
                                {
                                    PBI_selected = RunModelCollection[0];
                                    Change_Grid_Selection(PBI_selected);
                                }
                                catch
                                {
                                }
                                Logger4Net.Write(LogLevel.Debug, "In Running  testcases");
                                await System.Threading.Tasks.Task.Run(() => RunWorkspace(workspace, selectedModels, tpRunId));
                                Logger4Net.Write(LogLevel.Debug, "completed parallel Running  testcases");
                                int count = workspace.Children.FindItem(c => c.Children).Where(IsRunnableTestCase).Count();
                                await System.Threading.Tasks.Task.Run(() => WaitForWorkspace(workspace, count));
                                TaskStatus_Finalize(workspace);
                            }

                            // The root is finalized after all of its workspaces, and its displayed
                            // status is taken from final_runStatus.
                            TaskStatus_Finalize(RunModelCollection[0]);
                            RunModelCollection[0].RunStatus = RunModelCollection[0].final_runStatus;
                            int runCount = RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsExecutedRunModel).Count();
                            processedCount = RunModelCollection[0].Children.Where(IsProcessedRunModel).Count();
                            // The numerator counts direct children that pass IsProcessedRunModel;
                            // the denominator counts all direct children. For example, 3 processed
                            // of 4 workspaces gives "Completed 3 of 4".
                            Report_Run_Message = "Completed " + processedCount + " of " + RunModelCollection[0].Children.Count();
                            OnPropertyChanged(() => Report_Run_Message);
                            PublishLog(Report_Run_Message);
                            // WaitForRunCompletion gets the number of executed descendants and the
                            // number of processed workspaces.
                            await System.Threading.Tasks.Task.Run(() => WaitForRunCompletion(runCount, processedCount));

                            Logger4Net.Write(LogLevel.Debug, "Disposing browser pools");
                            string poolKey;
                            // Drains the queue of browser pool keys and clears each non-empty
                            // key's pool. A failure is logged and the loop continues, so the
                            // remaining pools are still cleared.
                            while (_availableKeys.TryDequeue(out poolKey))
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(poolKey))
                                    {
                                        SeleniumDriverPoolManager.Instance.ClearPool(poolKey);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }

                            Logger4Net.Write(LogLevel.Debug, "started saving run data for   testcases");
                            // This second save comes after the workspaces have been finalized, so
                            // the stored run holds their final statuses.
                            await SaveRunData(tpRunId);
                            Logger4Net.Write(LogLevel.Debug, "ended  saving run data for   testcases");
                            if (Settings.NotifyEmail)
                            {
                                Logger4Net.Write(LogLevel.Debug, "sending email for run data for   testcases");
                                // The notification covers the workspaces under the run root, with
                                // tpRunId, and is sent only when the settings ask for email.
                                CreateAndSendNotificationData(RunModelCollection[0].Children, tpRunId);
                                Logger4Net.Write(LogLevel.Debug, "sent email for run data for   testcases");
                            }
                            try
                            {
                                RunModelCollection[0].Children[0].IsSelected = true;
                                RunModelCollection[0].IsExpanded = true;
                            }
                            catch
                            {
                            }
                            IsStopEnable = false;
                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                            BusyModel.SetBusyIndicator(false);
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A cancel during the run aborts the unfinished test cases and records the
                        // run under tpRunId.
                        HandleCancellation(ex);
                    }
                    catch (Exception ex)
                    {
                        // Other failures during the run are logged and the run record is updated
                        // with the current report runs.
                        Logger4Net.WriteException(ex);
                        Selvivik.TestPlans.Data.DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, ReportRuns(), tpRunId, "", "", "0");
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // A cancel during preparation comes here. The run tree may still be empty,
                    // which HandleCancellation allows for.
                    HandleCancellation(ex);
                }
                catch (Exception ex)
                {
                    // Other failures during preparation are only logged; no run record is written.
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                // Cleanup is skipped for stress runs whose background thread was started, because
                // it is still working when this method returns.
                if (!TestPlan.IsStressRun || !stressStarted)
                {
                    // Restores the idle state of the timer, buttons and busy cursor for every path
                    // except a started stress run.
                    timer.Stop();
                    Logger4Net.Write(LogLevel.Info, "[report] Timer stopped");
                    OnPropertyChanged(() => RunModelCollection);
                    IsRunEnable = true;
                    ExplorerEventArgs explorerArgs = new ExplorerEventArgs
                    {
                        PlanId = TestPlan.Id,
                        Name = CurrentStep.Text,
                        Items = null,
                        Operation = ExplorerOperation.Refresh,
                        CanExecute = true
                    };
                    // Asks the explorer to refresh this plan's current step.
                    EventsHandler.RaiseOnManageExplorerItems(this, explorerArgs);
                    // Cleared here for non-stress runs and for stress runs whose thread never
                    // started.
                    Selvivik.Data.TestPlansData.Instance.IsStressRunning = false;
                    IsStopEnable = false;
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                }
            }

            // Runs after the finally block, so a cancelled run saves its data once more under the
            // run id obtained, which is 0 if none was.
            if (stopped)
            {
                await SaveRunData(tpRunId);
            }
        }
    }
}
