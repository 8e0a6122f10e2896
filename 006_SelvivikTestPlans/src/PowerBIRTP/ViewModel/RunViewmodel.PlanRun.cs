/*
 * Runs a Power BI test plan from start to finish. First it loads the workspace tree, taken from
 * the step parameters or reloaded from saved test cases, and builds the run collection and the
 * report tree. Next it checks the connection, then creates or reuses a database run record.
 * Workspaces are then processed one after another, with each workspace's reports run in parallel
 * up to the configured limit. Statuses are finalized, an HTML report is produced, run data is
 * saved, and a notification is sent if enabled. Nested finally blocks drain the browser pool keys
 * and restore the UI state on every exit path.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.CommonWindows;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Utils;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Utils;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using BusinessObjects.DSWS.Session;
using Selvivik.Controls.HeadlessBrowser;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        public async void Run()
        {
#pragma warning disable 0436
            // On a client instance an active busy indicator means another operation is still
            // running, so the user is alerted and nothing starts. Server instances skip this
            // check.
            if (!GlobalSharedData.Instance.IsServer && BusyModel.IsBusy)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                return;
            }

            BusyModel.SetBusyIndicator(true, "Running...");
            RunModelCollection = new PBITestCaseRunModelCollection();
            // runId stays 0 until the database record is created or taken from the server further
            // down. The log line and BuildRunModelCollection therefore see 0, and so does
            // SaveRunData after an abort that happens earlier.
            var runId = 0;
            var errorRun = false;

            try
            {
                ///256488 - Non English: Culture chnages not retained when switching.
                ConfigurationHelper.SetCultureSettings();

                IsRunEnable = false;
                IsStopEnable = true;
                this.Task_Canceller = new CancellationTokenSource();

                // Settings are reloaded from the plan on each run, so ParallelReports and
                // NotifyEmail reflect the plan as it is now.
                this.Settings.LoadSettings(this.TestPlan.Settings.ToString());

                // clean run collection
                RunModelCollection.Clear();
                RunModelCollection = new PBITestCaseRunModelCollection();
                OnPropertyChanged(() => RunModelCollection);
                this.ReportRunCollection = new PBITestCaseRunModelCollection();
                OnPropertyChanged(() => ReportRunCollection);
                this.PageRunCollection = new PBITestCaseRunModelCollection();
                OnPropertyChanged(() => PageRunCollection);
                this.VisualRunCollection = new PBITestCaseRunModelCollection();
                OnPropertyChanged(() => RunModelCollection);

                this.Report_Run_Message = string.Empty;

                BusyModel.SetBusyIndicator(true, "Running...");
                var workspaceCollection = new PBITestCaseBaseCollection();
                // The workspace tree is read from the step parameters. The check below treats a
                // null or empty collection as nothing cached.
                workspaceCollection = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection) as PBITestCaseBaseCollection;

                // A cached tree counts as missing when it is null or empty, when its first node is
                // null, or when that node has no children. In any of these cases the saved test
                // cases are loaded again.
                if (workspaceCollection == null || workspaceCollection.Count == 0 || workspaceCollection[0] == null || workspaceCollection[0].Children.Count <= 0)
                {
                    BusyModel.SetBusyIndicator(true, "Running...");
                    await this.LoadSavedTestCases();

                    if (this.WorkspaceCollection != null && this.WorkspaceCollection.Count > 0)
                    {
                        // Clears IsRunFail on every item FindItem returns from the root's children
                        // and selects the root, so an earlier run's failure flags do not carry
                        // over.
                        this.WorkspaceCollection[0].Children.FindItem(x => x.Children).ToList().ForEach(x => x.IsRunFail = false);
                        this.WorkspaceCollection[0].IsSelected = true;
                        workspaceCollection = this.WorkspaceCollection;
                    }
                    // The result is written back to the step parameters even when it is still null
                    // or empty, and the check below then stops the run.
                    this.CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, workspaceCollection);
                }

                // Each early return here, and those after it, still passes through the outer
                // finally, which re-enables Run, stops the timer and clears the busy indicator.
                if (workspaceCollection == null || workspaceCollection.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                    BusyModel.SetBusyIndicator(false);
                    return;
                }
                // This list is used only to require at least one selected, enabled workspace or
                // standalone workspace. The run loop itself walks RunModelCollection[0].Children.
                var workspaces = workspaceCollection[0].Children.FindItem(x => x.Children).Where(x => x.IsSelected == true && x.IsEnabled == true && ((x.ModelType == BIModelType.WorkSpace || x.ModelType == BIModelType.Standalone_Workspace))).ToList();

                if (workspaces.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(Messages.SelectWorkspace));
                    return;
                }

                Logger4Net.Write(LogLevel.Debug, "Creating run id...");

                Logger4Net.Write(LogLevel.Debug, $"Created RunId: {runId}");


                Logger4Net.Write(LogLevel.Debug, "Run started.");
                timer.Start();
                Logger4Net.Write(LogLevel.Debug, "Timer started");
                BusyModel.SetBusyIndicator(true, "Running ...");

                BusyModel.SetBusyIndicator(true, "Preparing Run Collection ...");
                // Builds the run tree from the workspace tree. The code below assumes the result
                // has at least one root node.
                this.RunModelCollection = await BuildRunModelCollection(workspaceCollection, runId);

                Report_Tree_Collection = new PBITestCaseRunModelCollection();

                // The report tree gets a single group node that copies the run root's id, model
                // and name. Its children are the selected, enabled nodes of the four report model
                // types found under the root.
                var ancestor = new PBITestCaseBaseRunModel
                {
                    TestCaseId = this.RunModelCollection[0].TestCaseId,
                    Test_Plan = this.TestPlan,
                    ModelType = BIModelType.Group
                };

                ancestor.Model = this.RunModelCollection[0].Model;
                ancestor.Name = this.RunModelCollection[0].Name;

                Report_Tree_Collection.Add(ancestor);

                Report_Tree_Collection[0].Children = new PBITestCaseRunModelCollection(this.RunModelCollection[0].Children.FindItem(x => x.Children).Where(x => x.IsEnabled == true && x.IsSelected == true && (x.ModelType == BIModelType.Report || x.ModelType == BIModelType.Live_Report || x.ModelType == BIModelType.PowerBI_Pixel_Report || x.ModelType == BIModelType.Web_Report)));

                BusyModel.SetBusyIndicator(true, "Loading ...");
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });

                // If the connection check for the plan's software type fails, the run collection
                // is emptied and the Run and Stop buttons are restored before returning.
                var checkConnection = await this.CheckConnectionSession(TestPlan.BIModel.BI_Type.softwareType);
                if (!checkConnection)
                {
                    this.RunModelCollection = new PBITestCaseRunModelCollection();
                    OnPropertyChanged(() => RunModelCollection);

                    timer.Stop();

                    IsStopEnable = false;
                    IsRunEnable = true;

                    BusyModel.SetBusyIndicator(false);
                    return;
                }

                BusyModel.SetBusyIndicator(true, "Running ...");


                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() => BusyModel.SetBusyIndicator(true, "Collecting Details ..."));
                    // A Server_runid of 0 means no run id was supplied, so a new database record
                    // is created. Otherwise the given id is reused and its record is updated with
                    // the current run collection.
                    if (GlobalSharedData.Instance.Server_runid == 0)
                    {
                        //create DB record
                        runId = await DBHelper.CreateTestPlanRun(TestPlan.BIModel, this.TestPlan);
                    }
                    else
                    {
                        runId = GlobalSharedData.Instance.Server_runid;
                        DBHelper.UpdateTestPlanRun(TestPlan.BIModel, this.TestPlan, this.RunModelCollection.ToList(), runId, "", "", "0");
                    }

                    var paraller_option = new ParallelOptions();
                    // A ParallelReports value of 0 is treated as 1. For example, a value of 3
                    // allows three reports at once and queues three pool keys.
                    paraller_option.MaxDegreeOfParallelism = this.Settings.ParallelReports == 0 ? 1 : this.Settings.ParallelReports;
                    paraller_option.CancellationToken = this.Task_Canceller.Token;

                    // One GUID key is queued for each parallel slot. The finally below dequeues
                    // every key and clears its Selenium pool entry.
                    for (int i = 0; i < paraller_option.MaxDegreeOfParallelism; i++)
                    {
                        var id = Guid.NewGuid();
                        _availableKeys.Enqueue(id.ToString());
                    }

                    ApplicationDispatcher.Instance.Dispatch(() => BusyModel.SetBusyIndicator(true, "Running Connectors ..."));

                    // Run data is saved once before execution and again after statuses are
                    // finalized.
                    await SaveRunData(runId);

                    // Counts the selected, enabled direct children of the root. It is used as the
                    // denominator in the per-workspace progress message.
                    var rp_count = RunModelCollection[0].Children.Where(x => x.IsEnabled == true && x.IsSelected == true).Count();

                    try
                    {
                        // Selects the first workspace. The empty catch covers a root with no
                        // children.
                        RunModelCollection[0].Children[0].IsSelected = true;
                    }
                    catch { }

                    // Workspaces run one after another. Only the reports inside a workspace run in
                    // parallel.
                    foreach (var workspace in RunModelCollection[0].Children)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            CommonWindows.SetBusyMode((PBIView)this.CurrentView, TestPlan, BusyMode.RunView, false, true);
                        });

                        // Parallel.ForEach blocks until every item is done, so it runs inside a
                        // started task and the await keeps the calling thread free.
                        await Task.Factory.StartNew(() =>
                        {
                            // Items whose TaskStatus is already Error, Failed or Passed are
                            // skipped, so only the remaining selected, enabled items run.
                            Parallel.ForEach(workspace.Children.Where(x => x.IsEnabled == true && x.IsSelected == true && x.TaskStatus != ArchitectedInterfaces.RunStatus.Error && x.TaskStatus != ArchitectedInterfaces.RunStatus.Failed && x.TaskStatus != ArchitectedInterfaces.RunStatus.Passed), paraller_option, reportTest =>
                            {
                                try
                                {
                                    // Cancellation is checked as each report begins, so a Stop
                                    // request ends the run before further reports are marked
                                    // Running.
                                    this.Task_Canceller.Token.ThrowIfCancellationRequested();

                                    reportTest.RunStatus = ArchitectedInterfaces.RunStatus.Running;
                                    reportTest.TaskStatus = ArchitectedInterfaces.RunStatus.Running;
                                    // Report and Live_Report become Informational, and Scorecard
                                    // becomes Scorecard. Other model types keep their current
                                    // Report_Type.
                                    if (reportTest.ModelType == BIModelType.Report || reportTest.ModelType == BIModelType.Live_Report)
                                    {
                                        reportTest.Report_Type = ReportType.Informational;
                                    }
                                    else if (reportTest.ModelType == BIModelType.Scorecard)
                                    {
                                        reportTest.Report_Type = ReportType.Scorecard;
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // The report's status is finalized before the exception is
                                    // rethrown, so a cancelled report does not stay marked
                                    // Running. Parallel.ForEach gathers exceptions thrown from its
                                    // body into an AggregateException.
                                    TaskStatus_Finalize(reportTest);
                                    // Allow OperationCanceledException to propagate
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    // The exception is processed, then logged with its type,
                                    // message and stack trace, and the status is finalized before
                                    // the rethrow.
                                    ex = CommonUtils.ProcessException(ex);
                                    Logger4Net.Write(LogLevel.Error, $"{ex.GetType().Name}: {ex.Message}\nStack Trace: {ex.StackTrace}");
                                    TaskStatus_Finalize(reportTest);
                                    throw;
                                }
                            });
                        });

                        var count = 0;
                        // Counts the selected, enabled items under this workspace that ended
                        // Passed, Failed or Incomplete.
                        count = workspace.Children.FindItem(x => x.Children).Where(x => x.IsEnabled == true && x.IsSelected == true && (x.TaskStatus == ArchitectedInterfaces.RunStatus.Passed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Failed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Incomplete)).Count();

                        await Task.Run(() =>
                        {
                            Report_Run_Message = $"Completed {count} of {rp_count}";
                            this.OnPropertyChanged(() => Report_Run_Message);
                        });

                        // The workspace's own status is finalized only after all of its reports
                        // have finished.
                        this.TaskStatus_Finalize(workspace);
                    }

                    // Final status determination
                    this.TaskStatus_Finalize(RunModelCollection[0]);
                    // After the root is finalized, its computed final_runStatus becomes its
                    // displayed RunStatus.
                    RunModelCollection[0].RunStatus = RunModelCollection[0].final_runStatus;

                    // calc
                    var run_count = 0;
                    run_count = RunModelCollection[0].Children.FindItem(x => x.Children).Where(x => x.IsEnabled == true && x.IsSelected == true && (x.TaskStatus == ArchitectedInterfaces.RunStatus.Passed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Failed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Incomplete)).Count();

                    // rp_count is recomputed as the number of finished selected, enabled direct
                    // children of the root. The denominator counts all direct children, so 3
                    // finished out of 4 children reads "Completed 3 of 4".
                    rp_count = RunModelCollection[0].Children.Where(x => x.IsEnabled == true && x.IsSelected == true && (x.TaskStatus == ArchitectedInterfaces.RunStatus.Passed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Failed || x.TaskStatus == ArchitectedInterfaces.RunStatus.Incomplete)).Count();

                    Report_Run_Message = $"Completed {rp_count} of {RunModelCollection[0].Children.Count()}";

                    this.OnPropertyChanged(() => Report_Run_Message);

                    // The HTML report is built on a pool thread, and the run waits for it before
                    // the final save.
                    await Task.Run(CreateHtmlReport);
                    IsStopEnable = false;

                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });

                    // calc status
                    await SaveRunData(runId);
                    // Notification data is built from the root's direct children and the run id.
                    if (this.Settings.NotifyEmail)
                    {
                        CreateAndSendNotificationData(this.RunModelCollection[0].Children, runId);
                    }

                    try
                    {
                        // Selects and shows the first workspace in the expanded root. The empty
                        // catch covers a root with no children.
                        RunModelCollection[0].Children[0].IsSelected = true;
                        RunModelCollection[0].IsExpanded = true;
                        PBI_selected = RunModelCollection[0].Children[0];
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    // Any failure during execution is logged, and the run record is updated with
                    // the collection as it stands.
                    Logger4Net.WriteException(ex);
                    DBHelper.UpdateTestPlanRun(TestPlan.BIModel, this.TestPlan, this.RunModelCollection.ToList(), runId, "", "", "0");
                }
                finally
                {
                    // Every queued pool key is drained so the browser drivers opened for this run
                    // are released, also when the run fails. One failing release does not stop
                    // the others.
                    while (_availableKeys.TryDequeue(out var key))
                    {
                        try
                        {
                            // Empty keys are skipped, and each release has its own catch so one
                            // failure does not stop the others.
                            if (!string.IsNullOrEmpty(key))
                            {
                                //quitting connection
                                SeleniumDriverPoolManager.Instance.ClearPool(key);
                            }
                        }
                        catch (Exception ex) { Logger4Net.WriteException(ex); }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // errorRun triggers a final SaveRunData after cleanup. An
                // OperationCanceledException thrown inside the inner try is handled by that try's
                // general catch, so it does not reach this branch.
                errorRun = true;
                Logger4Net.Write(LogLevel.Debug, $"{this.TestPlan.Name} Test Plan Execution Aborted");
                Logger4Net.WriteException(ex);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // This block runs on every exit path, including the early returns. It stops the
                // timer, re-enables Run, raises the TestPlanRan explorer event, disables Stop and
                // clears both busy indicators.
                timer.Stop();
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                this.OnPropertyChanged(() => RunModelCollection);
                IsRunEnable = true;
                var eventArgs = new ExplorerEventArgs
                {
                    PlanId = TestPlan.Id,
                    Name = CurrentStep.Text,
                    Items = null,
                    Operation = ExplorerOperation.TestPlanRan,
                    CanExecute = true

                };
                EventsHandler.RaiseOnManageExplorerItems(this, eventArgs);
                IsStopEnable = false;
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }

            // The save after an abort runs outside the try blocks, using whatever runId had been
            // reached, which is 0 if the abort came before the record step.
            if (errorRun)
            {
                await SaveRunData(runId);
            }
#pragma warning restore 0436
        }
    }
}
