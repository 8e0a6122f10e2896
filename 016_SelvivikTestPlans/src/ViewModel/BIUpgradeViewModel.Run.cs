using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Data;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// What the plan's run (runUpgradeAsync) asks of its own class: the users of each connection,
    /// the run's id, one queued report run per ticked pair, its save, the results table and mail.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        private string _report_Run_Message;

        /// <summary>Runs the ticked report pairs against both connections.</summary>
        public DelegateCommand RunCommand
        {
            get { return _runCommand ?? (_runCommand = new DelegateCommand(() => runUpgradeAsync())); }
        }

        /// <summary>
        /// The message of the run in progress; cleared when a run starts.
        /// </summary>
        public string Report_Run_Message
        {
            get { return _report_Run_Message; }
            set
            {
                _report_Run_Message = value;
                OnPropertyChanged(() => Report_Run_Message);
            }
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
        }

        /// <summary>Saves the plan, then stores its notification contacts.</summary>
        public DelegateCommand SaveNotifyCommand
        {
            get { return _saveNotifyCommand ?? (_saveNotifyCommand = new DelegateCommand(SaveNotify)); }
        }

        private void SaveNotify()
        {
            if (!GlobalSharedData.Instance.IsServer && Savecommand())
                Selvivik.Common.Events.EventsHandler.RaiseOnNotifySave(this, new Selvivik.Common.Events.CommonEventArgs { Tag = Notify, Plan = TestPlan });
        }

        /// <summary>
        /// The users of the first connection the pairs run as, once each (by id); a pair with no
        /// user of its own runs as the connection's first user.
        /// </summary>
        private List<BIModel> GetDistinctBIUsers(List<UpgradeCompareModel> reports)
        {
            return DistinctUsers(reports.Select(r => r.ConnectionOneModel ?? BIConnectionOne.Children.FirstOrDefault()));
        }

        /// <summary>
        /// The users of the second connection the pairs run as, once each (by id).
        /// </summary>
        private List<BIModel> GetDistinctBIUsers_Two(List<UpgradeCompareModel> reports)
        {
            return DistinctUsers(reports.Select(r => r.ConnectionTwoModel ?? BIConnectionTwo.Children.FirstOrDefault()));
        }

        private static List<BIModel> DistinctUsers(IEnumerable<BIModel> users)
        {
            return users.Where(u => u != null).GroupBy(u => u.Id).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Records a new run of the plan in the repository of the first connection and gives its
        /// id (0 when it could not be recorded).
        /// </summary>
        private int GetTestRunId()
        {
            return DBHelper.CreateTestPlanRun(BIConnectionOne, TestPlan, RunModelCollection.ToList());
        }

        /// <summary>
        /// The run of one report pair in the run with the given id, Ready and queued: it loads the
        /// report from the first connection, then from the second, and compares the two.
        /// </summary>
        private UpgradeRunModel CreateRunModel(int run_id, UpgradeCompareModel report)
        {
            UpgradeRunModel model = new UpgradeRunModel
            {
                Model = report,
                Name = report.Name,
                TestPlanRunId = run_id,
                Test_Plan = TestPlan,
                Settings = Settings,
                PreRunModel = new RunModel(),
                PostRunModel = new RunModel(),
                Status = EStatus.NotStarted,
                testExecutionState = TestExecutionState.Ready
            };
            System.Threading.CancellationToken token = Task_Canceller.Token;
            TableauServiceContext.Instance.QueueRun(() => ExecuteRun(model, token));
            return model;
        }

        private static void ExecuteRun(UpgradeRunModel model, System.Threading.CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (model.testExecutionState != TestExecutionState.Ready)
                return;
            model.testExecutionState = TestExecutionState.Running;
            model.Status = EStatus.Running;
            try
            {
                model.RunPreUpgrade();
                token.ThrowIfCancellationRequested();
                model.RunPostUpgrade();
                model.CompareData();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                model.Status = EStatus.Error;
                model.Message += ex.Message;
            }
            model.testExecutionState = TestExecutionState.Completed;
        }

        /// <summary>
        /// Saves each report run (one its data compare already stored is updated with its final
        /// status) and the run's totals and tracker outcome under the given run id; nothing
        /// without a recorded run.
        /// </summary>
        private Task SaveRunData(int run_id)
        {
            return Task.Run(() =>
            {
                if (run_id <= 0)
                    return;
                List<UpgradeRunModel> runs = RunModelCollection.ToList();
                foreach (UpgradeRunModel run in runs)
                {
                    if (run.Id > 0)
                        DBHelper.UpdateTestCaseRuns(TestPlan, BIConnectionOne, run);
                    else
                        DBHelper.SaveTestCaseRuns(TestPlan, BIConnectionOne, run);
                }
                DBHelper.UpdateTestPlanRun(BIConnectionOne, TestPlan, runs, run_id, alm_status ?? string.Empty, alm_message ?? string.Empty, string.IsNullOrEmpty(alm_run_Id) ? "0" : alm_run_Id);
                Logger4Net.Write(LogLevel.Info, string.Format("[upgrade] {0} run {1} saved.", TestPlan.Name, run_id));
            });
        }

        /// <summary>
        /// Logs how many report runs could not load their report from each connection.
        /// </summary>
        private void testConnectivity()
        {
            int total = RunModelCollection.Count;
            int one = RunModelCollection.Count(r => r.PreRunModel != null && r.PreRunModel.Status == EStatus.Error);
            int two = RunModelCollection.Count(r => r.PostRunModel != null && r.PostRunModel.Status == EStatus.Error);
            Logger4Net.Write(one + two > 0 ? LogLevel.Warn : LogLevel.Info, string.Format("[upgrade] {0}: {1} of {2} reports failed on {3}, {4} of {2} on {5}.",
                TestPlan.Name, one, total, BIConnectionOne.Name, two, BIConnectionTwo.Name));
        }

        /// <summary>
        /// The run's results, one row per report run: its report, both connections, its status and
        /// message.
        /// </summary>
        private DataTable Format_Run_Data(UpgradeRunModelCollection runs)
        {
            DataTable result = new DataTable();
            result.Columns.Add("Report");
            result.Columns.Add("Connection One");
            result.Columns.Add("Connection Two");
            result.Columns.Add("Run Status");
            result.Columns.Add("Message");
            foreach (UpgradeRunModel run in runs)
            {
                result.Rows.Add(run.Model.ReportPath,
                    run.Model.ConnectionOneModel != null ? run.Model.ConnectionOneModel.Name : string.Empty,
                    run.Model.ConnectionTwoModel != null ? run.Model.ConnectionTwoModel.Name : string.Empty,
                    run.Status.ToString(), run.Message);
            }
            return result;
        }

        /// <summary>
        /// Mails the run's results to the plan's contacts.
        /// </summary>
        private void CreateAndSendNotificationData(UpgradeRunModelCollection runs)
        {
            try
            {
                TreeModelData.Instance.SendNotificationEmail(Format_Run_Data(runs), TestPlan, Notify, runs.First().TestPlanRunId);
                Logger4Net.Write(LogLevel.Info, string.Format("[upgrade] {0} Email Notifications sent.", TestPlan.Name));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
