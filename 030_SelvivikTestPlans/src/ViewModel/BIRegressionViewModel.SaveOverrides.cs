/*
 * Saves a regression test plan run, its run settings and its group selections, and verifies
 * dashboards in parallel. Save shows a busy indicator, writes the plan and run results to the
 * database on a background task, stops the timer and refreshes status. Failures show an alert only
 * on non-server instances and are always logged. SaveRunSettings and SaveGroups do nothing on a
 * server instance. DoRunDashboardsParallel verifies each selected dashboard with bounded
 * parallelism and a cancellation token, then can benchmark the dashboards that passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Lib;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Selvivik.Data;
using System.Windows.Threading;
using Selvivik.Common;
using System.Threading;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Configuration;
using System.Data;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Data;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        public override async Task Save(int currentRunId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true,"Saving ...");
                // Settings are serialized into the plan before the database update, so the stored
                // run carries the current settings.
                TestPlan.Settings = Settings.ToString();
                await Task.Run(() =>
                {
                    // Runs off the calling thread and stores the plan, the collected dashboard
                    // results and the ALM status, message and run id together.
                    DBHelper.UpdateTestPlanRun(BIModel, TestPlan, DashboardsRunResultCollection.ToList(), currentRunId, alm_status, alm_message, alm_run_Id);
                });
                Logger4Net.Write(LogLevel.Info, string.Format("{0} updated. runId:{1}", TestPlan.Name, currentRunId));
                timer.Stop();
                await Task.Run(() => UpdateStatus());
                Logger4Net.Write(LogLevel.Info, string.Format("[dashboard] Final Save {0} runId : {1}", TestPlan.Name, currentRunId));
            }
            catch (System.Exception ex)
            {
                // Server instances skip the dialog and only write the log entries below.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs in finally, so the busy indicator clears after both success and failure.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        public override async Task SaveRunSettings()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;
            TestPlan.BIModel = BIModel;
            if (!Settings.DifferentEnvironment)
                Settings.BIModel = Settings.BICollection.Where(s => s.Name == Settings.Connection_Name).FirstOrDefault();
            TestPlan.Settings = Settings.ToString();
            BICollectionOpt = Settings.BICollection;
            SelectedModelOpt = Settings.BIModel;
            // Raised only after the plan holds the new model and serialized settings.
            EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            Logger4Net.Write(LogLevel.Info, "Run settings saved.");
        }

        public override async Task SaveGroups()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;
            // Existing mappings are deleted first, then only the selected groups are written back.
            // With no group selected, the plan ends up with no mappings.
            DBManager.DeleteTPGroupMapping(TestPlan);
            var selectedGroups = GroupsCollection.Where(g => g.IsSelected).ToList();
            DBManager.SaveTPGroupMapping(TestPlan, selectedGroups);
        }

        public void DoRunDashboardsParallel(List<DashboardModel> selectedModels, bool canBenchMark)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                int count = 0;

                ParallelOptions parallelOptions = new ParallelOptions();
                // Caps concurrent verifications. For example, with ParallelReports = 3 and 10
                // models, at most 3 run at once.
                parallelOptions.MaxDegreeOfParallelism = Settings.ParallelReports;
                // Cancelling stops new iterations and throws OperationCanceledException, which is
                // logged below as an abort.
                parallelOptions.CancellationToken = Task_Canceller.Token;
                Parallel.ForEach(selectedModels, parallelOptions, model =>
                {
                    // Repeated inside the loop because iterations can run on threads other than
                    // the caller's.
                    ConfigurationHelper.SetCultureSettings();
                    model.Verify();
                    count = count + 1;

                    // The change notification is marshalled through the dispatcher after each
                    // model finishes.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        OnPropertyChanged(() => DashboardCollection);
                    });
                });
                if (canBenchMark)
                    BenchmarkSelectedModels(selectedModels.Where(d => d.Access == EStatus.Pass).ToList(), false);

            }
            catch (System.OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Info, $"{TestPlan.Name} Test Plan Execution Aborted");
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Cleared through the dispatcher, because this method can run off the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }
    };
}
