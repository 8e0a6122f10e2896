namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Selvivik.Common.Command;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.TestPlans.Data;
    using Telerik.Windows.Data;

    public partial class BIRegressionViewModel
    {
        /// <summary>
        /// Saves the plan from its properties (OnSave).
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(() => OnSave(null))); }
        }

        /// <summary>
        /// Runs the dashboards ticked on the Run screen.
        /// </summary>
        public DelegateCommand RunCommand
        {
            get { return _runCommand ?? (_runCommand = new DelegateCommand(RunCommandMethod)); }
        }

        /// <summary>
        /// Opens the dashboard browser on the plan's connection and adds and saves the pages chosen.
        /// </summary>
        public DelegateCommand<object> AddDashboardPagesCommand
        {
            get { return _addDashboardPagesCommand ?? (_addDashboardPagesCommand = new DelegateCommand<object>(CreateNewDashboard)); }
        }

        /// <summary>
        /// Benchmarks the dashboards ticked on the home panel and saves them.
        /// </summary>
        public DelegateCommand BenchmarkDashboardsCommand
        {
            get { return _benchmarkDashboardsCommand ?? (_benchmarkDashboardsCommand = new DelegateCommand(BenchmarkSelectedDashboards)); }
        }

        /// <summary>
        /// Removes the dashboards ticked on the home panel, from the plan and the repository.
        /// </summary>
        public DelegateCommand RemoveDashboardPagesCommand
        {
            get { return _removeDashboardPagesCommand ?? (_removeDashboardPagesCommand = new DelegateCommand(RemoveDashboardPages)); }
        }

        /// <summary>
        /// Stops the run or the benchmark going on.
        /// </summary>
        public DelegateCommand StopCommand
        {
            get { return _stopCommand ?? (_stopCommand = new DelegateCommand(StopAction)); }
        }

        /// <summary>
        /// Reads the plan's runs again into the run history.
        /// </summary>
        public DelegateCommand RefreshRunHistoryCommand
        {
            get { return _refreshRunHistoryCommand ?? (_refreshRunHistoryCommand = new DelegateCommand(RefreshRunHistory)); }
        }

        /// <summary>
        /// Removes the run chosen in the run history, or all the plan's runs ("All").
        /// </summary>
        public DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get { return _removeTestPlanRunsCommand ?? (_removeTestPlanRunsCommand = new DelegateCommand<object>(RemoveTestPlanRuns)); }
        }

        /// <summary>
        /// Shows the chosen run's results of the status named (All, Pass, Fail ...).
        /// </summary>
        public DelegateCommand<string> ResultsSelectionCommand
        {
            get { return _resultsSelectionCommand ?? (_resultsSelectionCommand = new DelegateCommand<string>(ResultsSelectionAction)); }
        }

        /// <summary>
        /// Opens the file a run result read from the server.
        /// </summary>
        public DelegateCommand<object> ViewResultCommand
        {
            get { return _viewResultCommand ?? (_viewResultCommand = new DelegateCommand<object>(ViewResultAction)); }
        }

        /// <summary>
        /// Opens the benchmark of a dashboard (or of a run result's dashboard).
        /// </summary>
        public DelegateCommand<object> ViewBenchmarkDataCommand
        {
            get { return _viewBenchmarkDataCommand ?? (_viewBenchmarkDataCommand = new DelegateCommand<object>(ViewBenchmarkData)); }
        }

        /// <summary>
        /// Saves the plan and stores its notification contacts.
        /// </summary>
        public DelegateCommand SaveNotifyCommand
        {
            get { return _saveNotifyCommand ?? (_saveNotifyCommand = new DelegateCommand(SaveNotify)); }
        }

        /// <summary>
        /// The plan's notification contacts, read from the repository on first use.
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    ObservableCollection<Notification> contacts = new ObservableCollection<Notification>();
                    foreach (var user in TreeModelData.Instance.GetNotificaitons(TestPlan))
                    {
                        contacts.Add(new Notification(user.NAME, user.EMAIL_ADDRESS, user.EMAIL_SUBSCRIPTION == "Y"
                            ? Notification.NotificationType.SubscriptionType
                            : Notification.NotificationType.NotificationType, user.ID, TestPlan));
                    }
                    notify = new QueryableCollectionView(contacts);
                }
                return notify;
            }
            set { notify = value; }
        }

        /// <summary>
        /// The plan is checked (its fields, and a name no other plan of its type has) and, when it
        /// passes, stored with its connection and settings: inserted while new, updated after. The
        /// dashboards stored before a new plan's first save (under no plan) are stored under it.
        /// </summary>
        private bool SaveTestPlan()
        {
            if (!SaveAction())
                return false;
            bool isNew = TestPlan.Id <= 0;
            TestPlan.BIModel = BIModel;
            TestPlan.Settings = Settings.ToString();
            TreeModelData.Instance.SaveModifiedTestPlan(TestPlan).Wait();
            if (isNew && TestPlan.Id > 0)
                DashboardCollection.Where(d => d.Id > 0).ToList().ForEach(d => DBHelper.UpdateDashboard(TestPlan, BIModel, d));
            return true;
        }

        /// <summary>
        /// Writes the slice's test cases to the run: a case not written yet is inserted, one
        /// written before is updated with its status now. A stopped run goes no further. No case of
        /// this version is left open between slices, so the slice always runs.
        /// </summary>
        private void RunNext(List<DashboardsRunModel> batch, out bool havingOpeningCase)
        {
            Task_Canceller.Token.ThrowIfCancellationRequested();
            foreach (DashboardsRunModel run in batch)
            {
                if (run.Id == 0)
                    DBHelper.SaveResultToRunHistory(run, BIModel, TestPlan, Settings);
                else
                    DBHelper.UpdateTestCaseRun(run, BIModel, TestPlan);
            }
            havingOpeningCase = false;
        }

        /// <summary>
        /// Mails the run's results to the plan's contacts.
        /// </summary>
        private void CreateAndSendNotificationData(DashboardsRunModelCollection runs)
        {
            try
            {
                TreeModelData.Instance.SendNotificationEmail(Format_Run_Data(runs), TestPlan, Notify, runs.First().TestplanRunId);
                Logger4Net.Write(LogLevel.Info, string.Format("[dashboard] {0} Email Notifications sent.", TestPlan.Name));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
