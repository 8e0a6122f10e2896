/*
 * Loads the plan's saved test cases into a workspace tree, wires the run and stop commands, and
 * runs report test cases, either per workspace or as a stress load. RunWorkspace and RunStress
 * hand report run models to Parallel.ForEach, and each worker calls RunTestCase. RunTestCase runs
 * one report, compares its pages with their benchmark, sets its statuses and times, and saves its
 * row through SaveTestCaseRun. All parallel loops and polling waits share Task_Canceller's token,
 * so cancelling it stops new reports from starting and throws OperationCanceledException out of
 * the waits. RunStress also gathers each finished run into resultsCollection and, whatever the
 * outcome, saves the run's data and re-enables the run controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.CommonControls.PowerBI;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// The Run step: its load, its commands and the helpers ExecuteRun goes through. A run reads
    /// the plan's selected reports, runs each one against the connection, compares its pages with
    /// their benchmark and records every result under the plan's run.
    /// </summary>
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        public void OnViewModelLoaded()
        {
            LoadData();
        }

        public void DisposeViewModel()
        {
            // Detaches the handlers attached for this view model, so events raised after disposal
            // no longer reach it and the event source stops holding a reference to it.
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDescriptionSave -= EventsHandler_OnDescriptionSave;
            EventsHandler.OnStopTestRun -= EventsHandler_OnStopTestRun;
        }

        /// <summary>The Run screen's run button.</summary>
        public DelegateCommand RunCommand
        {
            get
            {
                // The command is created once and then cached, so every read of the property by a
                // binding gets the same instance.
                if (_runCommand == null)
                    _runCommand = new DelegateCommand(async () => await ExecuteRun());
                return _runCommand;
            }
        }

        /// <summary>The Run screen's stop button.</summary>
        public DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                    _stopCommand = new DelegateCommand(StopAction);
                return _stopCommand;
            }
        }

        public DateTime StressRunStartTime { get; set; }

        /// <summary>
        /// The collection is read-only so bindings keep one instance; columns are added and removed
        /// in place.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> _columnCollection = new System.Collections.ObjectModel.ObservableCollection<Selvivik.Common.Controls.ColumnDefinition>();
        /// <summary>The columns of the stress results grid, grouped by measure.</summary>
        public System.Collections.ObjectModel.ObservableCollection<Selvivik.Common.Controls.ColumnDefinition> ColumnCollection
        {
            get { return _columnCollection; }
        }

        private bool _showBiCons;
        public bool ShowBiCons
        {
            get { return _showBiCons; }
            set { _showBiCons = value; OnPropertyChanged(nameof(ShowBiCons)); }
        }

        private Visibility _showBothConnections = Visibility.Collapsed;
        public Visibility ShowBothConnections
        {
            get { return _showBothConnections; }
            set { _showBothConnections = value; OnPropertyChanged(nameof(ShowBothConnections)); }
        }

        #region Loading
        private PBITestCaseBaseCollection GetPBICollection()
        {
            PBITestCaseBaseCollection collection = Func_reportTestCases();
            // An empty plan still gets one root node named All Reports, because callers index
            // collection[0] without checking the count.
            if (collection.Count == 0)
                collection.Add(new PBIWorkspace { Name = "All Reports", ModelType = BIModelType.WorkSpace, BIModel = BIModel, TestPlan = TestPlan });
            return collection;
        }

        /// <summary>Reads the plan's saved test cases into the workspace tree.</summary>
        private async Task LoadSavedTestCases()
        {
            // The collection is built on a worker thread, and WorkspaceCollection is assigned
            // after the await.
            PBITestCaseBaseCollection collection = await Task.Run(() => GetPBICollection());
            // Every node that FindItem yields under the root is marked selected and given the
            // current Settings and TestPlan, so a later run reads them from the node.
            collection[0].Children.FindItem(p => p.Children).ToList().ForEach(p => { p.IsSelected = true; UpdateSelectedModel(p); });
            WorkspaceCollection = collection;
        }

        private void UpdateSelectedModel(PBITestCaseBase model)
        {
            model.Settings = Settings;
            model.TestPlan = TestPlan;
        }

        private void LoadReportsForSelectAll()
        {
            // The plan's collection is built again rather than read from WorkspaceCollection, and
            // only PBIReport nodes are kept, so no workspace or page nodes end up in
            // ReportsCollection.
            ReportsCollection = new PBITestCaseBaseCollection(GetPBICollection()[0].Children.FindItem(p => p.Children).Where(p => p is PBIReport));
        }

        private void LoadReportMappingsForSelectAll()
        {
            LoadReportsForSelectAll();
        }

        private void Change_Connections_Tree(BIModel connection)
        {
            if (TreeData.Collection.Count == 0)
                return;
            // Only the first root's child whose Id matches the connection stays visible, and all
            // the others are collapsed; an empty tree is left as it is.
            TreeData.Collection[0].Children.ToList().ForEach(c => c.ShowInTree = c.Id == connection.Id ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>A report of a queued job is added to the plan's tree and saved.</summary>
        private async Task AddReportsToPage(BIModel model, bool isSearch)
        {
            // Nothing can be added before the plan's tree has loaded.
            if (WorkspaceCollection == null || WorkspaceCollection.Count == 0)
                return;
            // Reports go under the first workspace below the root. A workspace is created from the
            // job's project name and group id only when the root has none.
            PBIWorkspace workspace = WorkspaceCollection[0].Children.OfType<PBIWorkspace>().FirstOrDefault();
            if (workspace == null)
            {
                workspace = new PBIWorkspace { Name = model.Project_Name, GroupId = model.Group_Id, ModelType = BIModelType.WorkSpace, TestPlan = TestPlan, BIModel = BIModel, Parent = WorkspaceCollection[0], Settings = Settings };
                WorkspaceCollection[0].Children.Add(workspace);
            }
            // AddReports receives a workspace-type holder whose only child is the job's model.
            BIModel holder = new BIModel { ModelType = BIModelType.WorkSpace };
            holder.Children.Add(model);
            // The tree is changed through the dispatcher because it is bound to the UI, and then
            // the whole root is saved on a worker thread.
            ApplicationDispatcher.Instance.Dispatch(() => workspace.AddReports(holder, isSearch, Settings.UserandRoles));
            await Task.Run(() => DBHelper.SaveTestCase(TestPlan, BIModel, WorkspaceCollection[0]));
        }
        #endregion

        #region Mapping and timers
        private void OpenConnectionMappingAction()
        {
            ConnectionMappingVisibility = Visibility.Visible;
            MappingGridVisibility = Visibility.Visible;
        }

        private void BacktoRunAction()
        {
            ConnectionMappingVisibility = Visibility.Collapsed;
        }

        private void SaveMappingAction()
        {
            // The mapping is applied before the panel is hidden.
            UpdateRunModelMapping();
            BacktoRunAction();
        }

        private void OnRefreshTimer(object sender, ElapsedEventArgs e)
        {
            // This method is also called directly with a null argument to take an immediate
            // reading; neither parameter is read.
            CheckDataCount();
        }

        /// <summary>Shows the aggregated stress results and adds the current load point.</summary>
        private void RefreshAggregateData(PBITestRunResultCollection data)
        {
            PBIRunDetails details = PBITestCaseBaseRunModel.PBIRun_Details;
            // TimeStamp is the whole number of seconds since the run started, so 95.7 s gives 95
            // after the cast. Both figures are 0 while no run details exist.
            LineChartModel point = new LineChartModel
            {
                TimeStamp = details == null ? 0 : (long)(DateTime.Now - details.StartTime).TotalSeconds,
                ActiveThreads = usersRunning,
                Response_Count = details == null ? 0 : details.Response_Counts.Count
            };
            // RunData and the chart collection are bound, so they are updated on the UI thread
            // through the dispatcher.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RunData = data;
                LineChartCollection.Add(point);
                LineChartCollection.ResumeNotifications();
            });
        }

        /// <summary>Each test case run is inserted when it has no row yet, else updated.</summary>
        private void SaveOrUpdateTcRuns()
        {
            foreach (PBITestCaseBaseRunModel run in ReportRuns())
                SaveTestCaseRun(run);
        }

        /// <summary>The report runs of the run, whose statuses make its totals.</summary>
        private List<PBITestCaseBaseRunModel> ReportRuns()
        {
            if (RunModelCollection == null || RunModelCollection.Count == 0)
                return new List<PBITestCaseBaseRunModel>();
            // Flattens the run tree below the first root and keeps only nodes whose Model is a
            // PBIReport, so workspace and page nodes are never returned. A missing or empty
            // collection gives an empty list.
            return RunModelCollection[0].Children.FindItem(c => c.Children).Where(IsTestCaseRunModel).ToList();
        }

        private void SaveOrUpdateTcRunsR()
        {
            SaveOrUpdateTcRuns();
        }

        private void SaveTestCaseRun(PBITestCaseBaseRunModel run)
        {
            // A TcRunId of 0 means no row exists yet, so one is inserted; any other value updates
            // the existing row.
            if (run.TcRunId == 0)
                DBHelper.SaveTestCaseRun(run, TestPlan.BIModel, TestPlan);
            else
                DBHelper.UpdateTestCaseRun(run, TestPlan.BIModel, TestPlan);
        }
        #endregion

        #region Run
        private static bool IsSelectedTestCase(PBITestCaseBase model)
        {
            return model.IsSelected && model is PBIReport;
        }

        private static void InitSavedTestCase(PBITestCaseBase model)
        {
            model.IsRunFail = false;
        }

        private static bool IsTestCaseRunModel(PBITestCaseBaseRunModel run)
        {
            return run.Model is PBIReport;
        }

        private static bool IsReportTreeNode(PBITestCaseBaseRunModel run)
        {
            return run.ModelType == BIModelType.Report;
        }

        private static bool IsSelectedWorkspace(PBITestCaseBaseRunModel workspace)
        {
            // A workspace counts as selected when any node anywhere below it is a report run.
            return workspace.Children.FindItem(c => c.Children).Any(IsTestCaseRunModel);
        }

        private static bool IsSelectedRunModel(PBITestCaseBaseRunModel run)
        {
            return IsTestCaseRunModel(run);
        }

        private static bool IsRunnableTestCase(PBITestCaseBaseRunModel run)
        {
            return IsTestCaseRunModel(run);
        }

        private static bool IsExecutedRunModel(PBITestCaseBaseRunModel run)
        {
            // Only finished report runs count here. The wait loops compare this count with the
            // number they expect.
            return IsTestCaseRunModel(run) && run.run_completed;
        }

        private static bool IsProcessedRunModel(PBITestCaseBaseRunModel workspace)
        {
            // Running, and any status not listed here, counts as not yet processed.
            return workspace.TaskStatus == ArchitectedInterfaces.RunStatus.Passed || workspace.TaskStatus == ArchitectedInterfaces.RunStatus.Failed || workspace.TaskStatus == ArchitectedInterfaces.RunStatus.Error || workspace.TaskStatus == ArchitectedInterfaces.RunStatus.Incomplete;
        }

        private Task<PBITestCaseRunModelCollection> BuildRunModelCollection(PBITestCaseBaseCollection testCases, int runId)
        {
            return GenerateRunDataFromPlan(testCases, runId);
        }

        /// <summary>The session of the plan's connection: Power BI signs in again when its token is not alive.</summary>
        private Task<bool> CheckConnectionSession(BISoftware softwareType)
        {
            List<BIModel> users = new List<BIModel> { TestPlan.BIModel };
            // Power BI sessions are checked on a worker thread. Other software types go through
            // the operations manager, which already returns a task.
            if (softwareType == BISoftware.POWER_BI)
                return Task.Run(() => PowerBIServiceContext.Instance.CheckBISessionNormal(users));
            return BIOperationsManager.Instance.CheckConnectionSession(softwareType, users);
        }

        private void NotifyNoTestCaseSelected()
        {
            Alert("0xBIV331");
        }

        private void NotifyNothingToRun()
        {
            Alert("0xBIV330");
        }

        private static void Alert(string code)
        {
            // Looks up the code in the shared message table and shows its text in an alert owned
            // by the main window, wrapped at 350 pixels wide.
            RadWindow.Alert(new DialogParameters { Header = "Alert", Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString() }, Owner = Application.Current.MainWindow });
        }

        private void ClearRunView()
        {
            // New empty collections replace the last run's report, page and visual results, so
            // none of them stay on screen.
            ReportRunCollection = new PBITestCaseRunModelCollection();
            PageRunCollection = new PBITestCaseRunModelCollection();
            VisualRunCollection = new PBITestCaseRunModelCollection();
            Report_Run_Message = string.Empty;
        }

        private void ShowRunStarted(int runId)
        {
            Report_Run_Message = string.Format("Run {0} started.", runId);
            OnPropertyChanged(() => Report_Run_Message);
            PublishLog(Report_Run_Message);
        }

        /// <summary>A line of the run for the plan's Log panel.</summary>
        private void PublishLog(string message)
        {
            EventsHandler.RaiseLoggingEvent(this, new CommonEventArgs { Plan = TestPlan, Name = message });
        }

        private void MarkWorkspaceRunning(PBITestCaseBaseRunModel workspace)
        {
            workspace.RunStatus = ArchitectedInterfaces.RunStatus.Running;
            workspace.TaskStatus = ArchitectedInterfaces.RunStatus.Running;
        }

        private void RefreshStoppedRunModel(PBITestCaseBaseRunModel run)
        {
            // Raises a change for the whole collection so the tree reads the stopped statuses
            // again.
            OnPropertyChanged(() => RunModelCollection);
        }

        /// <summary>Runs the workspace's selected reports, ParallelReports at a time; a stop ends it.</summary>
        private void RunWorkspace(PBITestCaseBaseRunModel workspace, List<PBITestCaseBaseRunModel> selectedModels, int runId)
        {
            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports,
                CancellationToken = Task_Canceller.Token
            };
            // Only report nodes of this workspace that are also in selectedModels are run.
            List<PBITestCaseBaseRunModel> runs = workspace.Children.FindItem(c => c.Children).Where(r => IsRunnableTestCase(r) && selectedModels.Contains(r)).ToList();
            // Blocks the calling thread until every started report has finished.
            Parallel.ForEach(runs, options, run => RunTestCase(run, runId));
        }

        /// <summary>
        /// Runs one report against the connection and compares each page's data with its
        /// benchmark; a report that cannot be read ends as Error with its message. The result (its
        /// export) is recorded under the run.
        /// </summary>
        private void RunTestCase(PBITestCaseBaseRunModel run, int runId)
        {
            // The token is checked before anything is marked, so a report that has not started
            // when Stop is pressed keeps its previous status.
            Task_Canceller.Token.ThrowIfCancellationRequested();
            PBIReport report = (PBIReport)run.Model;
            run.TestplanRunId = runId;
            run.RunStatus = ArchitectedInterfaces.RunStatus.Running;
            run.TaskStatus = ArchitectedInterfaces.RunStatus.Running;
            run.StartTime = DateTime.Now;
            try
            {
                report.Settings = Settings;
                report.TestPlan = TestPlan;
                // Blocks this worker for the whole report, and a new Guid string is passed on each
                // call. Wait wraps any failure in AggregateException, which is why the catch reads
                // GetBaseException for the message.
                report.Run(Guid.NewGuid().ToString()).Wait();
                run.TargetData = report.RunData;
                run.Message = report.Run_Message;
                // A non-empty message from the report means it could not be read, so the page
                // comparison is skipped.
                if (!string.IsNullOrEmpty(report.Run_Message))
                {
                    run.RunStatus = ArchitectedInterfaces.RunStatus.Error;
                }
                else
                {
                    run.RunStatus = ArchitectedInterfaces.RunStatus.Passed;
                    // The report starts as Passed and takes the status of every page that is not
                    // Passed, so the last such page wins. For example, pages Failed then Error
                    // leave the report at Error.
                    foreach (PBITestCaseBaseRunModel page in run.Children.Where(c => c.Model is PBIPage))
                    {
                        page.TargetData = ((PBIPage)page.Model).RunData;
                        page.CompareReportData();
                        page.final_runStatus = page.RunStatus;
                        page.run_completed = true;
                        if (page.RunStatus != ArchitectedInterfaces.RunStatus.Passed)
                            run.RunStatus = page.RunStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                run.RunStatus = ArchitectedInterfaces.RunStatus.Error;
                run.Message = ex.GetBaseException().Message;
            }
            run.EndTime = DateTime.Now;
            run.TotalTime = run.RunDuration;
            run.final_runStatus = run.RunStatus;
            // Reduces the status to three outcomes: Error and Passed are kept, and anything else,
            // such as Incomplete from a page, becomes Failed.
            run.TaskStatus = run.RunStatus == ArchitectedInterfaces.RunStatus.Error ? ArchitectedInterfaces.RunStatus.Error : run.RunStatus == ArchitectedInterfaces.RunStatus.Passed ? ArchitectedInterfaces.RunStatus.Passed : ArchitectedInterfaces.RunStatus.Failed;
            // Marks the report node itself with the outcome; InitSavedTestCase clears the mark.
            report.IsRunFail = run.RunStatus != ArchitectedInterfaces.RunStatus.Passed;
            run.run_completed = true;
            // A failed save is logged and swallowed, so one report's database error does not end
            // the parallel loop.
            try
            {
                SaveTestCaseRun(run);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void WaitForWorkspace(PBITestCaseBaseRunModel workspace, int count)
        {
            // Polls every half second until the workspace has count finished report runs. A stop
            // throws OperationCanceledException out of the loop, and otherwise only reaching count
            // ends it.
            while (workspace.Children.FindItem(c => c.Children).Count(IsExecutedRunModel) < count)
            {
                Task_Canceller.Token.ThrowIfCancellationRequested();
                Thread.Sleep(500);
            }
        }

        private void WaitForRunCompletion(int runCount, int processedCount)
        {
            // Waits the same way over the whole run tree until runCount report runs have finished.
            while (RunModelCollection[0].Children.FindItem(c => c.Children).Count(IsExecutedRunModel) < runCount)
            {
                Task_Canceller.Token.ThrowIfCancellationRequested();
                Thread.Sleep(500);
            }
        }

        /// <summary>The stress load: every selected report run by NoOfUsers users at once.</summary>
        private void RunStressLoad(List<PBITestCaseBaseRunModel> selectedModels, int runId)
        {
            RunStress(selectedModels, runId);
        }

        /// <summary>The random stress load: the same users, the reports taken in random order.</summary>
        private void RunRandomStressLoad(List<PBITestCaseBaseRunModel> selectedModels, int runId)
        {
            Random random = new Random();
            // Sorting by a random key for each element shuffles the list. For example, keys 7, 2
            // and 5 for A, B and C give the order B, C, A.
            RunStress(selectedModels.OrderBy(m => random.Next()).ToList(), runId);
        }

        private void RunStress(List<PBITestCaseBaseRunModel> selectedModels, int runId)
        {
            try
            {
                // Sets the shared static to the first root's children before any report starts.
                PBITestCaseBaseRunModel.WSModelCollection = RunModelCollection[0].Children;
                // A NoOfUsers of 0 or less runs a single user at a time. A value of 10 lets up to
                // ten reports run at once, and each report in the list still runs only once.
                int users = Settings.NoOfUsers <= 0 ? 1 : Settings.NoOfUsers;
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = users, CancellationToken = Task_Canceller.Token };
                // usersRunning is the value the chart plots as active threads.
                usersRunning = users;
                Parallel.ForEach(selectedModels, options, run =>
                {
                    RunTestCase(run, runId);
                    // The report's run is one user's run of the stress run's first round, whose
                    // figures the timers show and store.
                    lock (this)
                    {
                        resultsCollection.Add(new PBITestRunResult { TcId = run.Test_CaseId, RunId = 1, RunIndex = Selvivik.CommonControls.Model.Stress.eRun.Run1, DashboardModel = run });
                    }
                });
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so a stopped stress run still
                // saves what finished and re-enables Run. Each save blocks this thread through
                // Wait.
                SaveRunData(runId).Wait();
                SaveStressResults(runId);
                UpdateRunDataToDB(runId).Wait();
                TestPlansData.Instance.IsStressRunning = false;
                IsRunEnable = true;
                IsStopEnable = false;
                BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        #region Run settings save
        private static void Db_Helper_inner(PBITestCaseBaseRunModel visual, string dataBaseFile, PBICompareResultCollection results, bool append)
        {
            // A visual is added to the results only when it has target data or a message.
            if (visual.TargetData != null || visual.Message != null)
                results.Add(visual);
        }
        #endregion
    }

    /// <summary>The Testify result of a run: the run's result view.</summary>
    public class UCTestifyResultView : Views.RunResultView
    {
        /// <summary>
        /// Passes the run's own plan to the base view together with the run.
        /// </summary>
        public UCTestifyResultView(PBITestCaseBaseRunModel run) : base(run, run.Test_Plan)
        {
        }
    }
}
